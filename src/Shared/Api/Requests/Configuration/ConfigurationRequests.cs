/*
 * Wraps three configuration calls on a session: listing configurations, reading the autoswitch
 * flag, and setting the active configuration and autoswitch in one request. Each maps the
 * session's response stream into its result and returns null or a parsed value when the body is
 * missing or is the wrong kind of JSON.
 */
using System.Collections.Generic;
using System.Json;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Shared.Utils;

namespace Shared.Api.Requests.Configuration
{
    class ConfigurationRequests
    {
        public static SessionRequest<IEnumerable<JsonConfigurationEntry>> RequestConfigurations(ISession session)
        {
            return session.RequestAsync("app_konfig_get?configs").Map(stream =>
            {
                JsonArray array = stream == null ? null : RequestUtils.LoadJson(stream).Value as JsonArray;
                if (array == null)
                    return null;

                return array.OfType<JsonObject>().Select(v => new JsonConfigurationEntry(v));
            });
        }

        public static SessionRequest<Optional<bool>> RequestAutoswitch(ISession session)
        {
            return session.RequestAsync("app_konfig_get?autoswitch").Map(stream =>
            {
                // A null stream, a body that is not an object, or a missing key all reach
                // ParseBoolean as a null string.
                JsonObject obj = stream == null ? null : RequestUtils.LoadJson(stream).Value as JsonObject;
                string value = obj == null ? null : RequestUtils.GetOptionalString(obj, "autoswitch").Value;
                return ParseUtils.ParseBoolean(value);
            });
        }

        public static SessionRequest<bool> RequestSetConfiguration(ISession session, string configurationId, bool? autoswitch)
        {
            // With nothing to change, no request is sent and success is reported at once.
            if (configurationId == null && !autoswitch.HasValue)
                return new SessionRequest<bool>(Task.FromResult(new SessionResponse<bool>(true)));

            string address = StringUtils.AppendHttpQuery(new StringBuilder("app_konfig_set"), Optional.SelectIfSet(new[]
            {
                Optional.NotNull(configurationId).Map(v => KeyValuePair.Create("configId", v)),
                Optional.NotNull(autoswitch).Map(v => KeyValuePair.Create("autoswitch", RequestUtils.ToNumericString(v))),
            })).ToString();

            // The response body is reduced to a success flag by RequestUtils.IsSuccessful.
            return session.RequestAsync(address).Map(RequestUtils.IsSuccessful);
        }
    }
}
