/*
 * Builds the subscriber settings queries on a session. There is one read of "app_tn_get", whose
 * reply is wrapped as JsonSubscriberSettings, and several writes that all go through RequestSet.
 * Each write assembles key/value pairs: a "function" name, an optional "switchOnOff" flag, and an
 * optional number or timeout, dropping any that are unset. It appends them as an HTTP query to
 * "app_tn_set" and maps the reply through IsSuccessful. Settings are thus changed one function per
 * call rather than by sending the settings JSON back.
 */
using System.Collections.Generic;
using System.IO;
using System.Json;
using System.Linq;
using System.Text;
using Shared.Data;
using Shared.Utils;
using static Shared.Utils.RequestUtils;
using static Shared.Utils.StringUtils;

namespace Shared.Api.Requests.Subscriber
{
    internal class SubscriberRequests
    {
        /// <summary>
        /// A null stream, or a reply that is not a JSON object, yields null rather than an empty
        /// settings wrapper.
        /// </summary>
        public static SessionRequest<JsonSubscriberSettings> RequestSettings(ISession session) =>
            session.RequestAsync("app_tn_get")
                   .Map(
                        s => (s != null ? s.LoadJson().Value : null) is JsonObject json
                           ? new JsonSubscriberSettings(json)
                           : null);

        /// <summary>
        /// Sends function "cw" with switchOnOff from ToNumericString; no firmware flag takes part
        /// here, unlike the forwarding setters.
        /// </summary>
        public static SessionRequest<bool> RequestSetCallWaiting(ISession session, bool enabled) =>
            RequestSet(
                    session,
                    new[] {
                        KeyValuePair.Create("function", "cw"),
                        KeyValuePair.Create("switchOnOff", enabled.ToNumericString())
                    }
                 );

        /// <summary>
        /// Same shape as call waiting, with function "dnd".
        /// </summary>
        public static SessionRequest<bool> RequestSetCallProtection(ISession session, bool enabled) =>
            RequestSet(
                    session,
                    new[] {
                        KeyValuePair.Create("function", "dnd"),
                        KeyValuePair.Create("switchOnOff", enabled.ToNumericString())
                    }
                 );

        /// <summary>
        /// A null enabled, timeout or number leaves that parameter out, so a call with only timeout
        /// 30 sends function "cfnr" and cfnrTime "30". The timeout pair follows the forwarding
        /// pairs, and the firmware flag is always false here.
        /// </summary>
        public static SessionRequest<bool> RequestSetNoReplyForwarding(
                ISession session,
                bool? enabled,
                int? timeout,
                string number
             ) =>
            RequestSet(
                    session,
                    GetForwardingCommandParameters(SubscriberCallForwardingType.NoReply, enabled, number, false)
                            .Concat(
                                     new Optional<KeyValuePair<string, string>>[] {
                                         Optional.NotNull(timeout)
                                                 .Map(v => KeyValuePair.Create("cfnrTime", v.ToString()))
                                     }.SelectIfSet()
                                   )
                 );

        /// <summary>
        /// The firmware-specific switchOnOff encoding is chosen only for the Parallel type and only
        /// when FirmwareChecker.IsNewFirmware is true. Every other case calls ToNumericString with
        /// false.
        /// </summary>
        public static SessionRequest<bool> RequestSetForwarding(
                ISession session,
                SubscriberCallForwardingType type,
                bool? enabled,
                string number
             ) =>
            RequestSet(
                    session,
                    GetForwardingCommandParameters(
                            type,
                            enabled,
                            number,
                            FirmwareChecker.IsNewFirmware && type == SubscriberCallForwardingType.Parallel
                         )
                 );

        /// <summary>
        /// An enum value outside these four gives an empty Optional, so the "function" pair is left
        /// out of the query instead of throwing.
        /// </summary>
        private static Optional<string> ToString(SubscriberCallForwardingType value)
        {
            switch(value) {
                case SubscriberCallForwardingType.Unconditional:
                    return "cfu";

                case SubscriberCallForwardingType.Busy:
                    return "cfb";

                case SubscriberCallForwardingType.NoReply:
                    return "cfnr";

                case SubscriberCallForwardingType.Parallel:
                    return "par";

                default:
                    return new Optional<string>();
            }
        }

        /// <summary>
        /// Pairs come out in the order function, switchOnOff, number, each only when set. For
        /// example, Busy with enabled true and a null number gives function "cfb" and switchOnOff
        /// only.
        /// </summary>
        private static IEnumerable<KeyValuePair<string, string>> GetForwardingCommandParameters(
                SubscriberCallForwardingType type,
                bool? enabled,
                string number,
                bool useNewFirmwareSetup
             ) =>
            new Optional<KeyValuePair<string, string>>[] {
                ToString(type).Map(v => KeyValuePair.Create("function", v)),
                Optional.NotNull(enabled)
                        .Map(
                             v =>
                                     KeyValuePair.Create(
                                             "switchOnOff",
                                             v.ToNumericString(useNewFirmwareSetup))
                            ),
                Optional.NotNull(number).Map(v => KeyValuePair.Create("number", v))
            }.SelectIfSet();

        /// <summary>
        /// AppendHttpQuery adds the pairs to the "app_tn_set" path. The boolean result is
        /// IsSuccessful applied to the reply.
        /// </summary>
        private static SessionRequest<bool> RequestSet(
                ISession session,
                IEnumerable<KeyValuePair<string, string>> parameters
             )
        {
            var query = new StringBuilder("app_tn_set").AppendHttpQuery(parameters);

            return session.RequestAsync(query.ToString()).Map(IsSuccessful);
        }
    }
}
