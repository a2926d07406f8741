/*
 * Wraps the subscriber settings JSON object, exposing four call-forwarding views, the no-reply
 * timeout, call waiting and call protection. Every view and property reads and writes that same
 * object in place. Flags are stored as numeric values. The timeout is kept as a string in the JSON
 * but handled as an int.
 */
using System.Collections.Generic;
using System.Json;
using Shared.Data;
using Shared.Utils;
using static Shared.Utils.ParseUtils;
using static Shared.Utils.RequestUtils;

namespace Shared.Api.Requests.Subscriber
{
    public class JsonSubscriberSettings
    {
        private static readonly string noReplyTimeoutMapping = "cfnrTime";

        public JsonObject Json { get; }

        public JsonSubscriberSettings(JsonObject value)
        {
            Json = value;

            // The key names given here match the function names that SubscriberRequests sends for
            // each type.
            Forwardings =
                new Dictionary<SubscriberCallForwardingType, JsonSubscriberCallForwarding> {
                    [SubscriberCallForwardingType.Unconditional] = new JsonSubscriberCallForwarding("cfu", Json),
                    [SubscriberCallForwardingType.NoReply] = new JsonSubscriberCallForwarding("cfnr", Json),
                    [SubscriberCallForwardingType.Busy] = new JsonSubscriberCallForwarding("cfb", Json),
                    [SubscriberCallForwardingType.Parallel] = new JsonSubscriberCallForwarding("par", Json)
                };
        }

        public IReadOnlyDictionary<SubscriberCallForwardingType, JsonSubscriberCallForwarding> Forwardings { get; }

        public Optional<int> NoReplyTimeout
        {
            // The stored string is parsed through ParseInt, so "20" becomes 20.
            get => Json.GetOptional<string, JsonValue, int>(noReplyTimeoutMapping, ParseInt);
            // Converted back with ParseUtils.ToString and stored as a string, so the getter can
            // parse it again.
            set => SetOptionalString(Json, noReplyTimeoutMapping, value.Map(ParseUtils.ToString));
        }

        private static readonly string callWaitingMapping = "cw";

        public Optional<bool> CallWaiting
        {
            get => GetOptionalNumericBoolean(Json, callWaitingMapping);
            set => SetOptionalNumericBoolean(Json, callWaitingMapping, value);
        }

        private static readonly string callProtectionMapping = "dnd";

        public Optional<bool> CallProtection
        {
            get => GetOptionalNumericBoolean(Json, callProtectionMapping);
            set => SetOptionalNumericBoolean(Json, callProtectionMapping, value);
        }
    }
}
