/*
 * Builds the group commands sent through an ISession. One lists the groups with their incoming and
 * outgoing flags; the other changes those flags for a single group. RequestSetGroupState checks
 * its arguments first and may answer without contacting the session. Otherwise it builds an HTTP
 * query from the grpId and the supplied flags, then wraps a JSON object reply in
 * JsonSetGroupStateResponse, or yields null for any other reply.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Json;
using System.Linq;
using System.Text;

using Shared.Utils;

namespace Shared.Api.Requests.Group
{
    class GroupRequests
    {
        public static SessionRequest<IEnumerable<JsonGroupEntry>> RequestGroups(
            ISession session
        )
        {
            return session.RequestAsync(command: "app_group_logstate").Map(map: stream =>
                (stream?.LoadJson().Value as JsonArray)
                    ?.OfType<JsonObject>()
                    .Select(v => new JsonGroupEntry(value: v))
            );
        }

        public static SessionRequest<JsonSetGroupStateResponse> RequestSetGroupState(
            ISession session,
            String groupId,
            Boolean? incomming,
            Boolean? outgoing
        )
        {
            // Nothing is sent when there is no group or no flag to change. The request completes
            // at once with an empty response whose Successful is false for a null groupId and true
            // otherwise. For example, ("7", null, null) reports success, while (null, true, false)
            // reports failure.
            if (groupId == null || (!incomming.HasValue && !outgoing.HasValue))
            {
                return new SessionRequest<JsonSetGroupStateResponse>(
                    responseAsync: System.Threading.Tasks.Task.FromResult(result: new SessionResponse<JsonSetGroupStateResponse>(
                        content: new JsonSetGroupStateResponse(
                            value: new JsonObject())
                        {
                            Successful = groupId != null,
                        }))
                );
            }

            StringBuilder accumulator = new StringBuilder(value: "app_group_logchange");

            String command = accumulator
                .AppendHttpQuery(parameters: new[]
                {
                    KeyValuePair.Create(key: "grpId", value: groupId).ToOptional(),
                    incomming.NotNull().Map(map:
                        v => KeyValuePair.Create(key: "kommend", value: v.ToNumericString()) 
                    ),
                    outgoing.NotNull().Map(map:
                        v => KeyValuePair.Create(key: "gehend", value: v.ToNumericString()) 
                    ),
                }.SelectIfSet().ToArray()).ToString();

            
            SessionRequest<Stream>  request = session.RequestAsync(command: command);

            return request.Map(map: stream =>
                stream?.LoadJson().Value is JsonObject v
                    ? new JsonSetGroupStateResponse(value: v)
                    : null
            );
        }
    }
}
