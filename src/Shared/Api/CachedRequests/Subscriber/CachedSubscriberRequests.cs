/*
 * Keeps a local copy of subscriber settings and an ordered queue of pending change requests, so
 * edits show up at once and reach the server later. Each Set method updates m_settings right away
 * and appends a request, first dropping any queued request of the same kind. Update replays the
 * queue in order against a session, removing each request only after it succeeds, and stops at the
 * first failure or on cancellation. Only when the whole queue drains does it fetch fresh settings
 * from the server to replace the local copy. Save and Load keep both the settings and the queue as
 * one JSON object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Json;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Shared.Api.Requests.Subscriber;
using Shared.Utils;

namespace Shared.Api.CachedRequests.Subscriber
{
    public partial class CachedSubscriberRequests
    {
        private JsonSubscriberSettings m_settings = new JsonSubscriberSettings(new JsonObject());
        private readonly List<JsonPendingRequest> m_pendingRequests = new List<JsonPendingRequest>();

        public CachedSubscriberSettings Settings => new CachedSubscriberSettings(m_settings);

        public bool HasPendingRequests => m_pendingRequests.Count > 0;

        public SessionRequest<bool> Update(ISession session)
        {
            return SessionRequest.Create(async cancellationToken =>
            {
                // successful decides whether to keep going; result ANDs every response's Result,
                // so with responses true then false the method still succeeds but reports false.
                bool successful = true;
                bool result = true;
                // A failed request stays at the head of the queue, so the next Update retries it
                // first and keeps the original order.
                while (m_pendingRequests.Count > 0 && successful)
                {
                    var request = m_pendingRequests[0];
                    // A request with no RequestType, or one the switch doesn't match, sends
                    // nothing but is still removed below because successful stays true.
                    if (request.RequestType.IsSet)
                    {
                        SessionRequest<bool> sessionRequest = null;

                        switch (request.RequestType.Value)
                        {
                            case RequestType.SetCallProtection:
                                sessionRequest = SubscriberRequests.RequestSetCallProtection(session, (bool)request.Enabled);
                                break;
                            case RequestType.SetCallWaiting:
                                sessionRequest = SubscriberRequests.RequestSetCallWaiting(session, (bool)request.Enabled);
                                break;
                            case RequestType.SetForwarding:
                                // No-reply forwarding uses its own call because only it carries a
                                // timeout.
                                if (request.ForwardingType.Value == SubscriberCallForwardingType.NoReply)
                                {
                                    sessionRequest = SubscriberRequests.RequestSetNoReplyForwarding(session, request.Enabled.ToNullable(), request.Timeout.ToNullable(), (string)request.Number);
                                }
                                else
                                {
                                    sessionRequest = SubscriberRequests.RequestSetForwarding(session, request.ForwardingType.Value, request.Enabled.ToNullable(), (string)request.Number);
                                }
                                break;
                        }

                        if (sessionRequest != null)
                        {
                            var response = (SessionResponse<bool>)await sessionRequest.ToAwaitable(cancellationToken);
                            successful = response.Successful;
                            result = result && response.Result;
                        }
                    }

                    if (successful)
                    {
                        // Removal happens only after a successful response, so a failed request is
                        // kept for a retry.
                        m_pendingRequests.Remove(request);
                    }

                    // The cancellation check runs after the current request is removed. If
                    // cancellation arrives after the last request, the loop ends with successful
                    // false, so settings are not refreshed and the default is returned even though
                    // the queue is empty.
                    successful = successful && !cancellationToken.IsCancellationRequested;
                }

                if (successful)
                {
                    // The server's settings replace the locally edited copy only once every queued
                    // change is through.
                    var settingsResult = (SessionResponse<JsonSubscriberSettings>)await SubscriberRequests.RequestSettings(session).ToAwaitable(cancellationToken);
                    successful = settingsResult.Successful;
                    if (successful)
                    {
                        m_settings = settingsResult.Result;
                    }
                }

                // Any failed step gives the default value instead of a response.
                return successful ? new SessionResponse<bool>(result) : default;
            });
        }

        public void SetCallWaiting(bool enabled)
        {
            // Removing first keeps at most one call-waiting request in the queue, and the newest
            // value goes to the end.
            m_pendingRequests.RemoveAll(r => r.RequestType == RequestType.SetCallWaiting);
            m_pendingRequests.Add(new JsonPendingRequest(new JsonObject()) { RequestType = RequestType.SetCallWaiting, Enabled = enabled });

            // The local setting changes at once, so Settings shows it before Update sends it.
            m_settings.CallWaiting = enabled;
        }

        public void SetCallProtection(bool enabled)
        {
            m_pendingRequests.RemoveAll(r => r.RequestType == RequestType.SetCallProtection);
            m_pendingRequests.Add(new JsonPendingRequest(new JsonObject()) { RequestType = RequestType.SetCallProtection, Enabled = enabled });

            m_settings.CallProtection = enabled;
        }

        public void SetNoReplyForwarding(bool? enabled, int? timeout, string number)
        {
            // A null enabled or timeout reaches the private overload as an Optional, where an
            // unset value keeps whatever an earlier queued request had.
            SetForwarding(SubscriberCallForwardingType.NoReply, enabled.ToOptional(), timeout.ToOptional(), number);
        }

        public void SetForwarding(SubscriberCallForwardingType type, bool? enabled, string number)
        {
            // Non-no-reply forwarding passes an unset timeout.
            SetForwarding(type, enabled.ToOptional(), default, number);
        }

        private void SetForwarding(SubscriberCallForwardingType type, Optional<bool> enabled, Optional<int> timeout, string number)
        {
            var thisRequest = new JsonPendingRequest(new JsonObject()) { RequestType = RequestType.SetForwarding, ForwardingType = type, Number = number };

            // The predicate has a side effect: while removing an earlier request for the same
            // forwarding type, it copies that request's Enabled and Timeout onto the new one.
            m_pendingRequests.RemoveAll(r =>
            {
                if (r.RequestType == RequestType.SetForwarding && r.ForwardingType == type)
                {
                    thisRequest.Enabled = r.Enabled.OrOptionalDefault(thisRequest.Enabled);
                    thisRequest.Timeout = r.Timeout.OrOptionalDefault(thisRequest.Timeout);
                    return true;
                }
                return false;
            });
            // Values given in this call win over the ones carried over. For example, enabled true
            // with timeout 20, then a later call with null enabled, no timeout and number "x",
            // leaves one request with Enabled true, Timeout 20 and Number "x". Number is always
            // taken from the latest call.
            thisRequest.Enabled = enabled.OrOptionalDefault(thisRequest.Enabled);
            thisRequest.Timeout = timeout.OrOptionalDefault(thisRequest.Timeout);

            m_pendingRequests.Add(thisRequest);

            // The local forwarding always takes the new number, but its enabled flag changes only
            // when one was given.
            var forwarding = m_settings.Forwardings[type];
            forwarding.Number = number;
            forwarding.Enabled = enabled.OrOptionalDefault(forwarding.Enabled);

            // The shared no-reply timeout is changed only by no-reply calls that pass one.
            if (type == SubscriberCallForwardingType.NoReply && timeout.IsSet)
            {
                m_settings.NoReplyTimeout = timeout;
            }
        }

        public void Save(Stream target)
        {
            var state = new JsonState(new JsonObject());
            state.Settings = m_settings;
            state.PendingRequests = m_pendingRequests;
            RequestUtils.SaveJson(target, state.Json);
        }

        public static CachedSubscriberRequests Load(Stream source)
        {
            var result = new CachedSubscriberRequests();
            // The explicit cast yields null when the stream doesn't hold a JSON object, and then
            // an empty instance is returned.
            var state = (JsonState)RequestUtils.LoadJson(source).Cast<JsonObject>().Map(v => new JsonState(v));
            if (state != null)
            {
                // Missing parts fall back to empty settings and an empty queue.
                result.m_settings = state.Settings.OrDefault(result.m_settings);
                result.m_pendingRequests.AddRange(state.PendingRequests.OrDefault(Enumerable.Empty<JsonPendingRequest>()));
            }
            return result;
        }

        /// <summary>
        /// Wraps the top-level saved JSON object.
        /// </summary>
        private class JsonState
        {
            /// <summary>
            /// Keys come from nameof, so renaming a property changes the stored format and older
            /// saved data would no longer load into it.
            /// </summary>
            private static readonly string settingsMapping = nameof(Settings);
            private static readonly string pendingRequestsMapping = nameof(PendingRequests);

            public JsonObject Json { get; }

            public JsonState(JsonObject value)
            {
                Json = value;
            }

            public Optional<JsonSubscriberSettings> Settings
            {
                get => Json.GetOptional(settingsMapping).Cast<JsonObject>().Map(v => new JsonSubscriberSettings(v));
                set => Json.SetOptional(settingsMapping, value.Map(v => v.Json));
            }

            public Optional<IEnumerable<JsonPendingRequest>> PendingRequests
            {
                // Array items that are not JSON objects are skipped when reading.
                get => Json.GetOptional(pendingRequestsMapping).Cast<JsonArray>().Map(a => a.OfType<JsonObject>().Select(v => new JsonPendingRequest(v)));
                set => Json.SetOptional(pendingRequestsMapping, value.Map(v => new JsonArray(v.Select(e => e.Json))));
            }
        }

        private partial class JsonPendingRequest
        {
            private static readonly string forwardingTypeMapping = nameof(ForwardingType);
            private static readonly string enabledMapping = nameof(Enabled);
            private static readonly string numberMapping = nameof(Number);
            private static readonly string timeoutMapping = nameof(Timeout);
            private static readonly string requestTypeMapping = nameof(RequestType);

            public JsonObject Json { get; }

            public JsonPendingRequest(JsonObject value)
            {
                Json = value;
            }

            public Optional<bool> Enabled
            {
                // Booleans and integers are stored as strings and parsed back with ParseUtils when
                // read.
                get => Json.GetOptional(enabledMapping, ParseUtils.ParseBoolean);
                set => Json.SetOptionalString(enabledMapping, value.Map(ParseUtils.ToString));
            }

            public Optional<string> Number
            {
                get => Json.GetOptionalString(numberMapping);
                set => Json.SetOptionalString(numberMapping, value);
            }

            public Optional<int> Timeout
            {
                get => Json.GetOptional(timeoutMapping, ParseUtils.ParseInt);
                set => Json.SetOptionalString(timeoutMapping, value.Map(ParseUtils.ToString));
            }

            /// <summary>
            /// Maps stored forwarding-type strings to enum values; a new
            /// SubscriberCallForwardingType member needs an entry here to round-trip.
            /// </summary>
            private static Deferred<Dictionary<string, SubscriberCallForwardingType>> forwardingTypeDeserializer
                = Deferred.Create(() => new Dictionary<string, SubscriberCallForwardingType>
                {
                    { "Unconditional", SubscriberCallForwardingType.Unconditional },
                    { "Busy", SubscriberCallForwardingType.Busy },
                    { "NoReply", SubscriberCallForwardingType.NoReply },
                    { "Parallel", SubscriberCallForwardingType.Parallel }
                });

            /// <summary>
            /// The serializer is this dictionary inverted on first use, so both directions stay in
            /// step.
            /// </summary>
            private static Deferred<Dictionary<SubscriberCallForwardingType, string>> forwardingTypeSerializer
                = Deferred.Create(() => forwardingTypeDeserializer.Value.Invert());

            /// <summary>
            /// Maps stored request-type names to RequestType values; this also needs an entry for
            /// each new member, and its inverse below is built on first use.
            /// </summary>
            private static Deferred<Dictionary<string, RequestType>> requestTypeDeserializer
                = Deferred.Create(() => new Dictionary<string, RequestType>
                {
                    {"SetCallWaiting", CachedSubscriberRequests.RequestType.SetCallWaiting},
                    {"SetCallProtection", CachedSubscriberRequests.RequestType.SetCallProtection},
                    {"SetForwarding", CachedSubscriberRequests.RequestType.SetForwarding}
                });

            private static Deferred<Dictionary<RequestType, string>> requestTypeSerializer
                = Deferred.Create(() => requestTypeDeserializer.Value.Invert());
        }

        /// <summary>
        /// The kinds of change the queue can hold. Update dispatches on this value, and its stored
        /// names come from requestTypeDeserializer.
        /// </summary>
        private enum RequestType
        {
            SetCallWaiting,
            SetCallProtection,
            SetForwarding
        }
    }
}
