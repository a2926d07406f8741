/*
 * Builds the MSN call forwarding commands sent through an ISession. One lists all forwardings as
 * JsonMsnCallForwardings wrappers; the other switches or retargets one forwarding and reduces the
 * reply to a Boolean through RequestUtils.IsSuccessful. The forwarding type is turned into its
 * wire code by a private helper before the query is assembled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Json;
using System.Linq;
using System.Text;

using Shared.Utils;

namespace Shared.Api.Requests.MsnCallForwarding
{
    class MsnCallForwardingRequests
    {
        public static SessionRequest<IEnumerable<JsonMsnCallForwardings>> RequestForwardings(
            ISession session
        )
        {
            SessionRequest<Stream>  request = session.RequestAsync(
                command: "app_msn_aws_list"
            );

            return request.Map(map: stream =>
                (stream?.LoadJson().Value as JsonArray)
                    ?.OfType<JsonObject>()
                    .Select(v => new JsonMsnCallForwardings(value: v))
            );
        }

        /// <summary>
        /// Unconditional, Busy and NoReply become "0", "1" and "2"; any other enum value gives an
        /// empty Optional. Because it is static and takes a parameter, it is an overload and does
        /// not replace object.ToString.
        /// </summary>
        private static Optional<String> ToString(MsnCallForwardingType value)
        {
            switch (value)
            {
                case MsnCallForwardingType.Unconditional:   return "0";
                case MsnCallForwardingType.Busy:            return "1";
                case MsnCallForwardingType.NoReply:         return "2";
                default:
                    return default(Optional<String>);
            }
        }

        public static SessionRequest<Boolean> RequestSetForwarding(
            ISession session,
            String msnId,
            MsnCallForwardingType type,
            Boolean? enabled,
            String number
        )
        {
            StringBuilder accumulator = new StringBuilder(value: "app_msn_aws_set");

            // msnId is wrapped with ToOptional directly, while enabled and number go through
            // NotNull and the type goes through the helper above. SelectIfSet then filters the
            // four entries before AppendHttpQuery builds the command.
            SessionRequest<Stream>  request = session.RequestAsync(command: accumulator
                .AppendHttpQuery(parameters: new[]
                {
                    KeyValuePair.Create(key: "msnId",           value: msnId).ToOptional(),
                    ToString(value: type).Map(map:
                        v => KeyValuePair.Create(key: "msnTyp", value: v)
                    ),
                    enabled.NotNull().Map(map:
                        v => KeyValuePair.Create(key: "switchOnOff", value: v.ToNumericString())
                    ),
                    number.NotNull().Map(map:
                        v => KeyValuePair.Create(key: "ziel", value: v)
                    )
                }.SelectIfSet().ToArray()).ToString()
            );

            return request.Map(map: RequestUtils.IsSuccessful);
        }
    }
}
