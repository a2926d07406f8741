/*
 * Wraps one MSN's JSON object, exposing MsnId, AmtId, Name and Number as Optional properties that
 * read and write the object in place. It also exposes three call-forwarding views in Forwardings.
 * Each view holds the same JsonObject rather than a copy, so reading or changing a forwarding
 * reads or edits this object directly, and Json reflects every change.
 */
using System.Collections.Generic;
using System.Json;
using Shared.Data;
using Shared.Utils;
using static Shared.Utils.RequestUtils;

namespace Shared.Api.Requests.MsnCallForwarding
{
    public class JsonMsnCallForwardings
    {
        /// <summary>
        /// Plain field with no JSON key behind it, so setting it leaves Json unchanged and it is
        /// never filled from a reply.
        /// </summary>
        public Optional<string> MsnName;

        public JsonObject Json { get; }

        public JsonMsnCallForwardings(JsonObject value)
        {
            Json = value;

            // Each forwarding type gets its key prefix here; Unconditional, for example, reads
            // "awssoforttyp" and "awssofortziel" from the shared object.
            Forwardings = new Dictionary<MsnCallForwardingType, JsonMsnCallForwarding> {
                [MsnCallForwardingType.Unconditional] = new JsonMsnCallForwarding("sofort", Json),
                [MsnCallForwardingType.NoReply] = new JsonMsnCallForwarding("nr", Json),
                [MsnCallForwardingType.Busy] = new JsonMsnCallForwarding("bs", Json)
            };
        }

        public Optional<string> MsnId
        {
            get => GetOptionalString(Json, msnIdMapping);
            set => SetOptionalString(Json, msnIdMapping, value);
        }

        private static readonly string msnIdMapping = "msnId";

        public Optional<string> AmtId
        {
            get => GetOptionalString(Json, amtIdMapping);
            set => SetOptionalString(Json, amtIdMapping, value);
        }

        private static readonly string amtIdMapping = "amtId";

        public Optional<string> Name
        {
            get => GetOptionalString(Json, nameMapping);
            set => SetOptionalString(Json, nameMapping, value);
        }

        private static readonly string nameMapping = "name";

        public Optional<string> Number
        {
            get => GetOptionalString(Json, numberMapping);
            set => SetOptionalString(Json, numberMapping, value);
        }

        private static readonly string numberMapping = "rufNummer";

        /// <summary>
        /// Holds exactly the three entries added in the constructor.
        /// </summary>
        public IReadOnlyDictionary<MsnCallForwardingType, JsonMsnCallForwarding> Forwardings { get; }
    }
}
