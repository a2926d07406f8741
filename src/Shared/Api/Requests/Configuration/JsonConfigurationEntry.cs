/*
 * Wraps one configuration entry from the configuration list and maps its id, name, number and
 * enabled flag to JSON keys, reading and writing the wrapped object in place.
 */
using System.Json;
using Shared.Utils;
using Xamarin.Forms;

namespace Shared.Api.Requests.Configuration
{
    public class JsonConfigurationEntry
    {
        public JsonObject Json { get; }

        public JsonConfigurationEntry(JsonObject value)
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

        public Optional<string> Number
        {
            get { return RequestUtils.GetOptionalString(Json, numberMapping); }
            set { RequestUtils.SetOptionalString(Json, numberMapping, value); }
        }

        /// <summary>
        /// Read with GetOptionalBoolean under the key "current", unlike the message classes, which
        /// use the numeric boolean helpers.
        /// </summary>
        public Optional<bool> Enabled
        {
            get
            {
                return RequestUtils.GetOptionalBoolean(Json, enabledMapping);
            }
            set { RequestUtils.SetOptionalBoolean(Json, enabledMapping, value); }
        }

        /// <summary>
        /// JSON keys of the configuration entry; each property reads and writes exactly the key
        /// named here.
        /// </summary>
        private static readonly string idMapping = "id";

        private static readonly string nameMapping = "bezeich";

        private static readonly string numberMapping = "identnummer";

        private static readonly string enabledMapping = "current";
    }
}
