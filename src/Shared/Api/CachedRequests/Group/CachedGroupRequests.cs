/*
 * Keeps a local copy of the user's groups and a queue of group state changes that still have to
 * reach the server. SetGroupState changes the cached groups at once and queues the change. Update
 * sends the queued changes in order and then fetches the group list again. Save and Load write and
 * read both the groups and the queue as one JSON object, so changes not yet sent are kept between
 * sessions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Json;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Shared.Api.Requests.Group;
using Shared.Utils;

namespace Shared.Api.CachedRequests.Group
{
	public class CachedGroupRequests
	{
		/// <summary>
		/// Wraps the saved root object. Its getters skip any array element that is not a JSON
		/// object.
		/// </summary>
		private class JsonState
		{
			public JsonObject Json { get; }

			public JsonState(JsonObject value)
			{
				Json = value;
			}
			private static readonly string groupsMapping = "Groups";
			public Optional<IEnumerable<JsonGroupEntry>> Groups
			{
				get => Json.GetOptional(groupsMapping)
					.Cast<JsonArray>().Map(a => a.OfType<JsonObject>().Select(v => new JsonGroupEntry(v)));
				set => Json.SetOptional(groupsMapping,
					value.Map(v => new JsonArray(v.Select(e => e.Json))));
			}
			private static readonly string pendingRequestsMapping = "PendingRequests";
			public Optional<IEnumerable<JsonPendingRequest>> PendingRequests
			{
				get => Json.GetOptional(pendingRequestsMapping)
					.Cast<JsonArray>().Map(a => a.OfType<JsonObject>().Select(v => new JsonPendingRequest(v)));
				set => Json.SetOptional(pendingRequestsMapping,
					value.Map(v => new JsonArray(v.Select(e => e.Json))));
			}
		}
		private class JsonPendingRequest
		{
			public JsonObject Json { get; }

			public JsonPendingRequest(JsonObject value)
			{
				Json = value;
			}
			private static readonly string groupIdMapping = "GroupId";
			public Optional<string> GroupId
			{
				get => Json.GetOptionalString(groupIdMapping);
				set => Json.SetOptionalString(groupIdMapping, value);
			}
			private static readonly string incommingMapping = "Incomming";
			public Optional<bool> Incomming
			{
				get => Json.GetOptionalBoolean(incommingMapping);
				set => Json.SetOptionalBoolean(incommingMapping, value);
			}
			private static readonly string outgoingMapping = "Outgoing";
			public Optional<bool> Outgoing
			{
				get => Json.GetOptionalBoolean(outgoingMapping);
				set => Json.SetOptionalBoolean(outgoingMapping, value);
			}
		}
		/// <summary>
		/// Replaced as a whole by each successful refresh in Update or by Load. It is not merged.
		/// </summary>
		private IEnumerable<JsonGroupEntry> m_groups = Enumerable.Empty<JsonGroupEntry>();
		private readonly List<JsonPendingRequest> m_pendingRequests = new List<JsonPendingRequest>();
		public IEnumerable<CachedGroupEntry> Groups => m_groups.Select(v => new CachedGroupEntry(v));

		/// <summary>
		/// True while queued changes have not yet been accepted by a successful round trip.
		/// </summary>
		public bool HasPendingRequests => m_pendingRequests.Count > 0;
		public SessionRequest<bool> Update(ISession session)
		{
			async Task<SessionResponse<bool>> RequestAsync(CancellationToken cancellationToken)
			{
				var successful = true;
				var all = true;
				// Always sends the head of the queue, so changes reach the server in the order
				// they were made.
				while (m_pendingRequests.Count > 0 && successful)
				{
					var pendingRequest = m_pendingRequests[0];
					var response = (SessionResponse<JsonSetGroupStateResponse>)await GroupRequests.RequestSetGroupState(session, pendingRequest.GroupId,
						pendingRequest.Incomming.ToNullable(), pendingRequest.Outgoing.ToNullable()).
							ToAwaitable(cancellationToken);
					successful = response.Successful;
					// The request is removed even when the server reports it as unsuccessful. That
					// outcome only clears the returned flag.
					all = all && (bool?)response.Result?.Successful == true;
					if (successful)
					{
						// A transport failure keeps the request and ends the loop, so the next
						// Update retries it first.
						m_pendingRequests.Remove(pendingRequest);
					}
					// On cancellation the loop stops and the group refresh is skipped, so the call
					// counts as failed.
					successful = successful && !cancellationToken.IsCancellationRequested;
				}

				if (successful)
				{
					var groupsResponse = (SessionResponse<IEnumerable<JsonGroupEntry>>)await GroupRequests.RequestGroups(session).ToAwaitable(cancellationToken);
					successful = groupsResponse.Successful;
					if (successful)
					{
						m_groups = groupsResponse.Result;
					}
				}
				// Returns true only if every change sent in this call was accepted. A default
				// response means the queue or the refresh failed.
				return successful ? new SessionResponse<bool>(all) : default;
			}

			return SessionRequest.Create(RequestAsync);
		}
		public void SetGroupState(string groupId, bool? incoming, bool? outgoing)
		{
			// With neither value given there is nothing to send, so no entry is queued.
			if (!incoming.HasValue && !outgoing.HasValue)
			{
				return;
			}

			// Remove similar pending requests
			m_pendingRequests.RemoveAll(pendingRequest =>
				string.Equals(groupId, pendingRequest.GroupId) &&
				(incoming.HasValue || !pendingRequest.Incomming.IsSet) &&
				(outgoing.HasValue || !pendingRequest.Outgoing.IsSet));

			// The removal above drops an older entry for this group only if this call sets every
			// field the older one set. For example, an older incoming-only entry survives a new
			// outgoing-only call, and both entries stay queued.
			var json = new JsonPendingRequest(new JsonObject())
			{
				GroupId = groupId
			};

			// Holds every cached entry with this id. Each one receives the same values as the
			// queued entry.
			var entries = m_groups.Where(v => string.Equals(groupId, v.Id)).ToArray();
			if (incoming.HasValue)
			{
				json.Incomming = incoming.Value;
				foreach (var entry in entries)
				{
					entry.Incomming = incoming.Value;
				}
			}
			if (outgoing.HasValue)
			{
				json.Outgoing = outgoing.Value;
				foreach (var entry in entries)
				{
					entry.Outgoing = outgoing.Value;
				}
			}

			m_pendingRequests.Add(json);
		}
		public void Save(Stream target)
		{
			// The queue is saved even when it is empty, so Load always finds the field.
			var state = new JsonState(new JsonObject())
			{
				Groups = m_groups.ToOptional(),
				PendingRequests = m_pendingRequests
			};
			RequestUtils.SaveJson(target, state.Json);
		}
		public static CachedGroupRequests Load(Stream source)
		{
			var result = new CachedGroupRequests();

			// If the source has no JSON object, the result is an empty cache with no pending
			// changes.
			if ((JsonState)RequestUtils.LoadJson(source).Cast<JsonObject>().Map(v => new JsonState(v)) is {} json)
			{
				result.m_groups = json.Groups.OrDefault(result.m_groups);
				result.m_pendingRequests.AddRange(json.PendingRequests.OrDefault(Enumerable.Empty<JsonPendingRequest>()));
			}
			return result;
		}
	}
}
