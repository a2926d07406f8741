/*
 * Requests "app_about" on a session and wraps a JSON object reply in JsonSystemInfo; a null stream
 * or any other reply shape yields null.
 */
using System.Json;
using static Shared.Utils.RequestUtils;

namespace Shared.Api.Requests.SystemInfo
{
    public class SystemInfoRequests
    {
        public static SessionRequest<JsonSystemInfo> RequestInfo(ISession session) =>
            session.RequestAsync("app_about")
                   .Map(
                        s => (s != null ? s.LoadJson().Value : null) is JsonObject json
                           ? new JsonSystemInfo(json)
                           : null);
    }
}
