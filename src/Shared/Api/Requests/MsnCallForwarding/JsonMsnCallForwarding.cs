/*
 * Presents one call-forwarding variant of an MSN as typed properties over a JsonObject shared with
 * its owner. The constructor builds both key names from the given name, and every getter and
 * setter goes straight to that object, so writes land in the owner's JSON.
 */
using System.Json;
using Shared.Utils;
using static Shared.Utils.RequestUtils;

namespace Shared.Api.Requests.MsnCallForwarding
{
    public class JsonMsnCallForwarding
    {
        private readonly JsonObject m_json;
        private readonly string m_enabledMapping;
        private readonly string m_numberMapping;

        public JsonMsnCallForwarding(string name, JsonObject value)
        {
            m_json = value;
            // For name "nr" the keys become "awsnrtyp" and "awsnrziel".
            m_enabledMapping = "aws" + name + "typ";
            m_numberMapping = "aws" + name + "ziel";
        }

        public Optional<bool> Enabled
        {
            get => GetOptionalNumericBoolean(m_json, m_enabledMapping);
            set => SetOptionalNumericBoolean(m_json, m_enabledMapping, value);
        }

        public Optional<string> Number
        {
            get => GetOptionalString(m_json, m_numberMapping);
            set => SetOptionalString(m_json, m_numberMapping, value);
        }
    }
}
