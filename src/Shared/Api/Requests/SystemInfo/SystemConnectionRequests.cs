/*
 * Requests "app_amt_list" on a session and wraps a JSON array reply in JsonSystemConnections; a
 * null stream or a non-array reply yields null.
 */
using System.Json;
using static Shared.Utils.RequestUtils;

namespace Shared.Api.Requests.SystemInfo
{
    public class SystemConnectionRequests
    {
        public static SessionRequest<JsonSystemConnections> RequestSystemConnections(ISession session) =>
            session.RequestAsync("app_amt_list")
                   .Map(
                        stream => (stream != null ? stream.LoadJson().Value : null) is JsonArray json
                            ? new JsonSystemConnections(json)
                            : null);
    }
}
