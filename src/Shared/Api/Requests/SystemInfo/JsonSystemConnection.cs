using System;
using System.Json;
using Shared.Api.Requests.SystemInfo;
using Shared.Utils;

namespace Shared.Api.Requests.SystemInfo
{
	/// <summary>
	/// Defines a helper class to get/set the content of a JSON instance.
	/// </summary>
	/// <remarks>This type is public for mocking purposes only.</remarks>
	public class JsonSystemConnection
	{
		/// <summary> The amtId JSON mapping</summary>
		static readonly string amtIdMapping = "amtId";
		/// <summary> The name JSON mapping</summary>
		static readonly string nameMapping = "name";

		/// <summary>   Initialises a new instance of the Shared.Api.Requests.SystemInfo.JsonSystemConnection class. </summary>
		/// <param name="value">    The JSON value. </param>
		public JsonSystemConnection(JsonObject value)
		{
			Json = value;
		}

		/// <summary>
		/// The contained JSON object.
		/// </summary>
		public JsonObject Json { get; }

		/// <summary> Gets or sets the AmtId of the MSN. </summary>
		///
		/// <value> The AmtId of the MSN. </value>
		public Optional<string> AmtId { get => Json.GetOptionalString(amtIdMapping); set => Json.SetOptionalString(amtIdMapping, value); }

		/// <summary> Gets or sets the connection name of the MSN. </summary>
		///
		/// <value> The connection name of the MSN. </value>
		public Optional<String> Name { get => Json.GetOptionalString(nameMapping); set => Json.SetOptionalString(nameMapping, value); }
	}
}
