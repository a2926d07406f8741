/*
 * Wraps one call-log JSON object and exposes its fields as Optional properties whose getters and
 * setters read and write the wrapped object in place through RequestUtils, keyed by the static
 * mapping names at the bottom. Direction is the one field translated between a code and the
 * CallDirection enum, by ParseCallDirection on read and ToJson on write.
 */
using System.Json;
using Shared.Utils;
using Xamarin.Forms;

namespace Shared.Api.Requests.CallData
{
    public class JsonCallDataEntry
    {
        /// <summary>
        /// Held by reference, so every setter changes the same JsonObject that was passed to the
        /// constructor.
        /// </summary>
        public JsonObject Json { get; }

        public JsonCallDataEntry(JsonObject value)
        {
            Json = value;
        }

        public Optional<string> Id
        {
            get { return RequestUtils.GetOptionalString(Json, idMapping); }
            set { RequestUtils.SetOptionalString(Json, idMapping, value); }
        }

        public Optional<string> Name
        {
            get { return RequestUtils.GetOptionalString(Json, nameMapping); }
            set { RequestUtils.SetOptionalString(Json, nameMapping, value); }
        }

        public Optional<string> CallNumber
        {
            get { return RequestUtils.GetOptionalString(Json, callNumberMapping); }
            set { RequestUtils.SetOptionalString(Json, callNumberMapping, value); }
        }

        public Optional<string> Date
        {
            get { return RequestUtils.GetOptionalString(Json, dateMapping); }
            set { RequestUtils.SetOptionalString(Json, dateMapping, value); }
        }

        public Optional<string> Time
        {
            get { return RequestUtils.GetOptionalString(Json, timeMapping); }
            set { RequestUtils.SetOptionalString(Json, timeMapping, value); }
        }

        public Optional<string> Duration
        {
            get { return RequestUtils.GetOptionalString(Json, durationMapping); }
            set { RequestUtils.SetOptionalString(Json, durationMapping, value); }
        }

        public Optional<string> Msn
        {
            get { return RequestUtils.GetOptionalString(Json, msnMapping); }
            set { RequestUtils.SetOptionalString(Json, msnMapping, value); }
        }

        public Optional<CallDirection> Direction
        {
            // The raw value reaches ParseCallDirection as a string, so only the codes "0" and "1"
            // yield a direction.
            get { return RequestUtils.GetOptional(Json, directionMapping, ParseCallDirection); }
            // Writes the direction as a JSON number rather than as a string.
            set { Json.SetOptional(directionMapping, value.Map(ToJson)); }
        }

        private static Optional<CallDirection> ParseCallDirection(string value)
        {
            switch (value)
            {
                case "0":
                    return CallDirection.Incomming;
                case "1":
                    return CallDirection.Outgoing;
                default:
                    // Any other code gives an empty Optional instead of throwing.
                    return new Optional<CallDirection>();
            }
        }

        private static Optional<JsonValue> ToJson(CallDirection value)
        {
            switch (value)
            {
                case CallDirection.Incomming:
                    return new JsonPrimitive(0);

                case CallDirection.Outgoing:
                    return new JsonPrimitive(1);

                // Enum values other than the two known directions produce an empty Optional, not a
                // number.
                default:
                    return new Optional<JsonValue>();
            }
        }

        /// <summary>
        /// JSON keys of the call entry; each property reads and writes exactly the key named here,
        /// so these must match the key names in the response.
        /// </summary>
        private static readonly string idMapping = "id";

        private static readonly string nameMapping = "extName";

        private static readonly string callNumberMapping = "extRufNr";

        private static readonly string dateMapping = "datum";

        private static readonly string timeMapping = "startZeit";

        private static readonly string durationMapping = "dauer";

        private static readonly string msnMapping = "msn";

        private static readonly string directionMapping = "dir";
    }
}
