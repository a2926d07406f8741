/*
 * Builds the call-list request address from optional paging values, sends it through the session,
 * and turns the JSON array response into JsonCallDataEntry wrappers.
 */
using System.Collections.Generic;
using System.Json;
using System.Linq;
using System.Text;
using Shared.Utils;
using Xamarin.Forms;

namespace Shared.Api.Requests.CallData
{
    class CallDataRequests
    {
        public static SessionRequest<IEnumerable<JsonCallDataEntry>> RequestDataList(ISession session, int? limit = null, int? offset = null)
        {
            // Only set arguments become query parameters: limit 20 with a null offset adds just
            // limit, and two nulls leave the bare address.
            string address = StringUtils.AppendHttpQuery(new StringBuilder("app_gespr_list"), Optional.SelectIfSet(new[]
            {
                Optional.NotNull(limit).Map(v => KeyValuePair.Create("limit", v.ToString())),
                Optional.NotNull(offset).Map(v => KeyValuePair.Create("offset", v.ToString())),
            })).ToString();

            return session.RequestAsync(address).Map(stream =>
            {
                // A null stream or a body whose root is not an array yields null, not an empty
                // sequence.
                JsonArray array = stream == null ? null : RequestUtils.LoadJson(stream).Value as JsonArray;
                if (array == null)
                    return null;

                return array.OfType<JsonObject>().Select(v => new JsonCallDataEntry(v));
            });
        }
    }
}
