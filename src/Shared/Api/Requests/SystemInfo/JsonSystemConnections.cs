using System.Collections.Generic;
using System.Json;
using System.Linq;

namespace Shared.Api.Requests.SystemInfo
{
	/// <summary>
	/// Defines a helper class to get/set the content of a JSON instance.
	/// </summary>
	/// <remarks>This type is public for mocking purposes only.</remarks>
	public class JsonSystemConnections
	{
		/// <summary>   Initialises a new instance of the Shared.Api.Requests.SystemInfo.JsonSystemConnections class. </summary>
		/// <param name="values">   The values. </param>
		public JsonSystemConnections(JsonArray values)
		{
			Json = values;
			ConnectionNames = new Dictionary<string, string>();
			foreach (var value in values?.OfType<JsonObject>().Select((v) => new JsonSystemConnection(v)) ?? Enumerable.Empty<JsonSystemConnection>())
			{
				this.ConnectionNames[value.AmtId.Value] = value.Name.Value;
			}
		}

		/// <summary>   Initialises a new instance of the Shared.Api.Requests.SystemInfo.JsonSystemConnections class. </summary>
		public JsonSystemConnections()
		{
			Json = new JsonArray();
			ConnectionNames = new Dictionary<string, string>();
		}


		/// <summary>
		/// The contained JSON object.
		/// </summary>
		public JsonArray Json { get; }
	
		/// <summary> Gets the connection names. </summary>
		///
		/// <value> The connection names. </value>
		public Dictionary<string, string> ConnectionNames { get; }
	}
}
