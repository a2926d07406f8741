/*
 * Views one subscriber call-forwarding kind inside the settings JsonObject. The state is stored
 * under the kind's short name, and the target number under that name plus "Nr". Reading the state
 * decodes an integer, with special handling of one value that depends on the firmware. Writing the
 * state goes through SetOptionalNumericBoolean.
 */
using System.Json;
using Shared.Data;
using Shared.Utils;
using static Shared.Utils.ParseUtils;
using static Shared.Utils.RequestUtils;

namespace Shared.Api.Requests.Subscriber
{
    public class JsonSubscriberCallForwarding
    {
        private readonly JsonObject m_json;
        private readonly string m_name;
        private readonly string m_enabledMapping;
        private readonly string m_numberMapping;

        public JsonSubscriberCallForwarding(string name, JsonObject value)
        {
            m_name = name;
            m_json = value;
            m_enabledMapping = name;
            // For "cfnr" the number key becomes "cfnrNr".
            m_numberMapping = name + "Nr";
        }

        public Optional<bool> Enabled
        {
            // Maps 0 to false and 1 to true. Any other integer gives an empty Optional, apart from
            // the handling of 2 below.
            get => GetOptionalInt(m_json, m_enabledMapping)
                    .Map(
                            v => {
                                switch(v) {
                                    case 0:
                                        return new Optional<bool>(false);

                                    case 1:
                                        return new Optional<bool>(true);

                                    // Value 2 counts as enabled only for the "par" kind when
                                    // FirmwareChecker.IsNewFirmware is true; otherwise it is left
                                    // unset like any other unknown value.
                                    case 2:
                                        /* new firmware: default setup */
                                        return m_name == "par" && FirmwareChecker.IsNewFirmware
                                               ? new Optional<bool>(true)
                                               : new Optional<bool>();

                                    default:
                                        return new Optional<bool>();
                                }
                            }
                         );
            set => SetOptionalNumericBoolean(m_json, m_enabledMapping, value);
        }

        public Optional<string> Number
        {
            get => GetOptionalString(m_json, m_numberMapping);
            set => SetOptionalString(m_json, m_numberMapping, value);
        }
    }
}
