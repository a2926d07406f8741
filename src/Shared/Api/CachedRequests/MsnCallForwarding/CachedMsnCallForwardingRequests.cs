/*
 * Keeps a local copy of MSN call forwarding settings and a queue of set requests not yet sent to
 * the session. SetForwarding queues a change and patches the local copy at once, so readers see it
 * before the server does. Update sends the queued requests in order, removing each only after it
 * succeeds, and reloads the full list once the queue is empty. Save and Load persist both the copy
 * and the queue as JSON, so unsent changes carry over.
 */
using Shared.Api.Requests.MsnCallForwarding;
using Shared.Async;
using Shared.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Json;

namespace Shared.Api.CachedRequests.MsnCallForwarding
{
    public partial class CachedMsnCallForwardingRequests
    {
        private IEnumerable<JsonMsnCallForwardings> m_forwardings;
        private readonly List<JsonPendingRequest> m_pendingRequests;
        /// <summary>
        /// Wraps on each enumeration, so every read yields fresh CachedMsnCallForwardings objects
        /// over the same stored entries.
        /// </summary>
        public IEnumerable<CachedMsnCallForwardings> Forwardings => m_forwardings.Select(v => new CachedMsnCallForwardings(v));

        public CachedMsnCallForwardingRequests()
        {
            m_pendingRequests = new List<JsonPendingRequest>();
            m_forwardings = Enumerable.Empty<JsonMsnCallForwardings>();
        }

        public bool HasPendingRequests => m_pendingRequests.Count > 0;

        /// <summary>
        /// If any send or the final reload fails, the response is default; otherwise it carries
        /// true only when every sent request reported true.
        /// </summary>
        public SessionRequest<bool> Update(ISession session) => SessionRequest.Create(async cancellationToken =>
        {
            var successful = true;
            var allOk = true;
            // Stops at the first failed send; that request stays at the head of the queue and is
            // retried first on the next Update, which keeps the order of changes.
            while (m_pendingRequests.Count > 0 & successful)
            {
                var current = m_pendingRequests[0];
                var result = (SessionResponse<bool>)await MsnCallForwardingRequests.RequestSetForwarding(session, (string)current.Msn, (MsnCallForwardingType)current.Type, (bool)current.Enabled, (string)current.Number).ToAwaitable(cancellationToken);
                successful = result.Successful;
                allOk = allOk && result.Result;
                if (successful)
                {
                    m_pendingRequests.Remove(current);
                }
            }

            // The list is reloaded only after the whole queue has been sent, so the refreshed copy
            // already includes those changes.
            if (successful)
            {
                var response = (SessionResponse<IEnumerable<JsonMsnCallForwardings>>)await MsnCallForwardingRequests.RequestForwardings(session).ToAwaitable(cancellationToken);
                successful = response.Successful;

                if (successful)
                {
                    // A null result gives an empty list; otherwise the result is copied into a
                    // list so later reads don't re-run the query.
                    m_forwardings = response.Result?.ToList() ?? Enumerable.Empty<JsonMsnCallForwardings>();
                }
            }

            return successful ? new SessionResponse<bool>(allOk) : default(SessionResponse<bool>);
        });

        public void SetForwarding(string msnId, MsnCallForwardingType type, bool enabled, string number)
        {
            // Drops any earlier queued change for the same MSN and type, so only the latest one is
            // sent.
            m_pendingRequests.RemoveAll(r => String.Equals((string)r.Msn, msnId) && r.Type == type);
            m_pendingRequests.Add(new JsonPendingRequest(new JsonObject()) { Msn = msnId, Type = type, Enabled = enabled, Number = number });
            // Patches the matching cached entries right away; when no cached entry has this msnId,
            // only the queued request records the change.
            foreach (var forwarding in m_forwardings.Where(v => String.Equals(v.MsnId.Value, msnId)).Select(v => v.Forwardings[type]))
            {
                forwarding.Enabled = enabled;
                forwarding.Number = number;
            }
        }

        /// <summary>
        /// Writes the cached list and the unsent queue together so Load can restore both.
        /// </summary>
        public void Save(System.IO.Stream target)
        {
            var state = new JsonState(new JsonObject())
            {
                Forwardings = m_forwardings.ToOptional(),
                PendingRequests = m_pendingRequests
            };
            RequestUtils.SaveJson(target, state.Json);
        }

        public static CachedMsnCallForwardingRequests Load(System.IO.Stream source)
        {
            var instance = new CachedMsnCallForwardingRequests();
            // state is null when the loaded data gave no JSON object, and the instance is then
            // returned empty.
            var state = (JsonState)RequestUtils.LoadJson(source).Cast<JsonObject>().Map(v => new JsonState(v));
            if (state != null)
            {
                instance.m_forwardings = state.Forwardings.OrDefault(instance.m_forwardings);
                // Appended in stored order, so Update replays them in the order they were queued.
                instance.m_pendingRequests.AddRange(state.PendingRequests.OrDefault(Enumerable.Empty<JsonPendingRequest>()));
            }

            return instance;
        }

        private class JsonState
        {
            public JsonObject Json { get; }
            public JsonState(JsonObject value) { Json = value; }
            private static readonly string forwardingsMapping = "Forwardings";
            public Optional<IEnumerable<JsonMsnCallForwardings>> Forwardings
            {
                // Array items that aren't JSON objects are skipped; each read builds new wrappers
                // over the stored objects.
                get => Json.GetOptional(forwardingsMapping).Cast<JsonArray>().Map(a => a.OfType<JsonObject>().Select(v => new JsonMsnCallForwardings(v)));
                set => Json.SetOptional(forwardingsMapping, value.Map(v => new JsonArray(v.Select(e => e.Json))));
            }

            private static readonly string pendingRequestsMapping = "PendingRequests";
            public Optional<IEnumerable<JsonPendingRequest>> PendingRequests
            {
                get => Json.GetOptional(pendingRequestsMapping).Cast<JsonArray>().Map(a => a.OfType<JsonObject>().Select(v => new JsonPendingRequest(v)));
                set => Json.SetOptional(pendingRequestsMapping, value.Map(v => new JsonArray(v.Select(e => e.Json))));
            }
        }

        private partial class JsonPendingRequest
        {
            public JsonObject Json { get; }
            public JsonPendingRequest(JsonObject value) { Json = value; }
            private static readonly string msnMapping = "Msn";
            public Optional<string> Msn
            {
                get => Json.GetOptionalString(msnMapping);
                set => Json.SetOptionalString(msnMapping, value);
            }

            private static readonly string typeMapping = "Type";
            /// <summary>
            /// Table from stored type name to MsnCallForwardingType, covering three types;
            /// typeSerializer below is built by inverting it.
            /// </summary>
            private static Deferred<Dictionary<string, MsnCallForwardingType>> typeDeserializer = Deferred.Create(() =>
                new Dictionary<string, MsnCallForwardingType>
                {
                    {"Unconditional", MsnCallForwardingType.Unconditional },
                    {"Busy", MsnCallForwardingType.Busy },
                    {"NoReply", MsnCallForwardingType.NoReply }
                });
            private static Deferred<Dictionary<MsnCallForwardingType, string>> typeSerializer = Deferred.Create(() => typeDeserializer.Value.Invert());

            private static readonly string enabledMapping = "Enabled";
            public Optional<bool> Enabled
            {
                // Stored as a string written by ParseUtils.ToString and read back with
                // ParseUtils.ParseBoolean, not as a JSON boolean.
                get => Json.GetOptional(enabledMapping, ParseUtils.ParseBoolean);
                set => Json.SetOptionalString(enabledMapping, value.Map(ParseUtils.ToString));
            }

            private static readonly string numberMapping = "Number";
            public Optional<string> Number
            {
                get => Json.GetOptionalString(numberMapping);
                set => Json.SetOptionalString(numberMapping, value);
            }
        }
    }
}
