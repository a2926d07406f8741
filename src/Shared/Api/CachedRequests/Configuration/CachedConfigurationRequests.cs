/*
 * Keeps a local copy of the configuration list and the autoswitch flag, and queues configuration
 * changes to send to the device later. SetConfiguration merges each change into the request at the
 * head of the queue. Update takes an ISession, sends the queued requests in order, and then
 * refreshes the list and the flag from the session. Save and Load write the list, the flag and the
 * unsent requests to a stream as one JSON object, so queued changes are kept across restarts.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Json;
using System.Linq;
using System.Threading.Tasks;

using Shared.Async;
using Shared.Utils;
using Shared.Api.Requests.Configuration;

namespace Shared.Api.CachedRequests.Configuration
{
	public class CachedConfigurationRequests
	{
		// Constants //

		private static readonly TimeSpan updateDelay = TimeSpan.FromSeconds(1);

		// Types //

		private class JsonState
		{
			/// <summary>
			/// JSON keys for the saved state; Load reads the same keys that Save writes.
			/// </summary>
			private static readonly string configurationsMapping = "Configurations";
			private static readonly string autoswitchMapping = "autoswitch";
			private static readonly string pendingRequestsMapping = "PendingRequests";

			// Constructors //

			public JsonState(JsonObject value)
			{
				Json = value;
			}

			// Properties //

			public JsonObject Json { get; }

			/// <summary>
			/// Reading gives a lazy sequence of wrappers over the stored objects, and array items
			/// that are not objects are skipped; writing stores the wrappers' own JsonObjects.
			/// </summary>
			public Optional<IEnumerable<JsonConfigurationEntry>> Configurations
			{
				get => Json.GetOptional(configurationsMapping).Cast<JsonArray>().Map((a) => a.OfType<JsonObject>().Select((v) => new JsonConfigurationEntry(v)));
				set => Json.SetOptional(configurationsMapping, value.Map((v) => new JsonArray(v.Select((e) => e.Json))));
			}

			/// <summary>
			/// Stored as a string through ParseUtils.ToString and read back with
			/// ParseUtils.ParseBoolean, so both must agree on the text form.
			/// </summary>
			public Optional<bool> Autoswitch
			{
				get => Json.GetOptional(autoswitchMapping, ParseUtils.ParseBoolean);
				set => Json.SetOptionalString(autoswitchMapping, value.Map(ParseUtils.ToString));
			}

			public Optional<IEnumerable<JsonPendingRequest>> PendingRequests
			{
				get => Json.GetOptional(pendingRequestsMapping).Cast<JsonArray>().Map((a) => a.OfType<JsonObject>().Select((v) => new JsonPendingRequest(v)));
				set => Json.SetOptional(pendingRequestsMapping, value.Map((v) => new JsonArray(v.Select((e) => e.Json))));
			}
		}

		/// <summary>
		/// A queued change; the id, the autoswitch value or both may be set.
		/// </summary>
		private class JsonPendingRequest
		{
			private static readonly string idMapping = "configId";
			private static readonly string autoswitchMapping = "autoswitch";

			// Constructors //

			public JsonPendingRequest(JsonObject value)
			{
				Json = value;
			}

			// Properties //

			public JsonObject Json { get; }

			public Optional<string> Id { get => Json.GetOptionalString(idMapping); set => Json.SetOptionalString(idMapping, value); }
			public Optional<bool> Autoswitch
			{
				get => Json.GetOptional(autoswitchMapping, ParseUtils.ParseBoolean);
				set => Json.SetOptionalString(autoswitchMapping, value.Map(ParseUtils.ToString));
			}
		}

		// State //

		private IEnumerable<JsonConfigurationEntry> m_configurations;
		/// <summary>
		/// Requests are sent from index 0 in order. SetConfiguration only ever edits index 0, while
		/// Load can restore several requests.
		/// </summary>
		private readonly List<JsonPendingRequest> m_pendingRequests;

		// Properties //

		public IEnumerable<CachedConfigurationEntry> Configurations => m_configurations.Select((v) => new CachedConfigurationEntry(v));
		public bool Autoswitch { get; private set; }

		// Constructors //

		public CachedConfigurationRequests()
		{
			m_configurations = Enumerable.Empty<JsonConfigurationEntry>();
			m_pendingRequests = new List<JsonPendingRequest>();
		}

		// Methods //

		public bool HasPendingRequests => m_pendingRequests.Count > 0;

		public SessionRequest<bool> Update(ISession session) => SessionRequest.Create(async (cancellationToken) =>
		{
			bool successful = true;
			bool result = true;

			// Stops at the first failed send or after cancellation; a failed request stays queued
			// for the next Update.
			while (m_pendingRequests.Count > 0 && successful)
			{
				var pendingRequest = m_pendingRequests[0];

				// Performing request

				var setConfigurationResponse = (SessionResponse<bool>)await ConfigurationRequests.RequestSetConfiguration(session, pendingRequest.Id.Value, pendingRequest.Autoswitch.ToNullable()).ToAwaitable(cancellationToken);
				// Successful means the call went through, while Result is the device's answer.
				// With two queued requests whose results are false and then true, both are removed
				// but result ends as false.
				successful = setConfigurationResponse.Successful;
				result &= setConfigurationResponse.Result;

				// Check if request successful

				if (successful)
				{
					// Remove request from queue

					m_pendingRequests.Remove(pendingRequest);

					// Wait

					try { await Task.Delay(updateDelay, cancellationToken); }
					catch { }
				}

				// Task.Delay's cancellation exception is swallowed above, so cancellation is
				// picked up here and stops both the loop and the refresh.
				successful &= !cancellationToken.IsCancellationRequested;
			}

			if (successful)
			{
				// Request configuration list and autoswitch

				var configurationsTask = ConfigurationRequests.RequestConfigurations(session).ToAwaitable(cancellationToken);
				// Both requests are created before either is awaited. The cached data is replaced
				// only if both succeed, so the list and the flag are never updated one without the
				// other.
				var autoswitchTask = ConfigurationRequests.RequestAutoswitch(session).ToAwaitable(cancellationToken);

				var configurationsResponse = (SessionResponse<IEnumerable<JsonConfigurationEntry>>)await configurationsTask;
				successful = configurationsResponse.Successful;

				var autoswitchResponse = (SessionResponse<Optional<bool>>)await autoswitchTask;
				successful &= autoswitchResponse.Successful;

				// Update data

				if (successful)
				{
					m_configurations = configurationsResponse.Result;
					Autoswitch = autoswitchResponse.Result.Value;
				}
			}

			// On failure the default response is returned. When nothing was queued, a successful
			// refresh returns true.
			return successful ? new SessionResponse<bool>(result) : default(SessionResponse<bool>);
		});

		// Controller management

		public void SetConfiguration(string configurationId, bool? autoswitch)
		{
			// With neither an id nor a flag there is nothing to send, so no empty request is
			// queued.
			if (configurationId == null && !autoswitch.HasValue)
				return;

			// Calls merge into one request. For example, ("3", null) followed by (null, true)
			// leaves one request with configId "3" and autoswitch true. Update removes the request
			// by reference, so if index 0 is swapped for a copy during a send, the copy stays
			// queued and is sent on the next pass.
			if (m_pendingRequests.Count == 0)
				m_pendingRequests.Add(new JsonPendingRequest(new JsonObject()));
			else // a copy, so that a request being sent keeps its values
				m_pendingRequests[0] = new JsonPendingRequest(new JsonObject(m_pendingRequests[0].Json));

			if (configurationId != null)
				m_pendingRequests[0].Id = configurationId;

			if (autoswitch.HasValue)
				m_pendingRequests[0].Autoswitch = autoswitch.Value;
		}

		// Storage

		public void Save(Stream target)
		{
			// Pending requests are saved as their own JsonObjects, so the saved data holds their
			// fields exactly as queued.
			var newJson = new JsonState(new JsonObject())
			{
				Configurations = m_configurations.ToOptional(),
				Autoswitch = Autoswitch,
				PendingRequests = m_pendingRequests
			};

			target.SaveJson(newJson.Json);
		}
		public static CachedConfigurationRequests Load(Stream source)
		{
			var result = new CachedConfigurationRequests();
			// Yields null when the stream holds no JSON object, and Load then returns an empty
			// instance with autoswitch false.
			var json = (JsonState)source.LoadJson().Cast<JsonObject>().Map((v) => new JsonState(v));

			if (json != null)
			{
				// A missing key keeps the constructor's default: an empty list, or no pending
				// requests.
				result.m_configurations = json.Configurations.OrDefault(result.m_configurations);
				result.Autoswitch = json.Autoswitch.Value;
				result.m_pendingRequests.AddRange(json.PendingRequests.OrDefault(Enumerable.Empty<JsonPendingRequest>()));
			}

			return result;
		}
	}
}
