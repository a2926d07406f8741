/*
 * Caches the system info of the connected system, refreshes it through a session request, and
 * saves it to or loads it from a stream. Each time info is stored, by a successful update or by
 * Load, its version is passed to FirmwareChecker. This keeps the checker in step with the cache. A
 * failed update keeps the earlier info.
 */
using System;
using System.IO;
using System.Json;
using System.Threading;
using System.Threading.Tasks;
using Shared.Api.Requests.SystemInfo;
using Shared.Async;
using Shared.Data;
using Shared.Utils;

namespace Shared.Api.CachedRequests.SystemInfo
{
    public class CachedSystemInfoRequests
    {
        private JsonSystemInfo m_info;

        public CachedSystemInfo Info => new CachedSystemInfo(m_info);

        public SessionRequest Update(ISession session)
        {
            return SessionRequest.Create(cancellationToken => UpdateAsync(session, cancellationToken));
        }

        private async Task<SessionResponse> UpdateAsync(ISession session, CancellationToken cancellationToken)
        {
            SessionResponse<JsonSystemInfo> response = await SystemInfoRequests.RequestInfo(session)
                                                                               .ToAwaitable(cancellationToken);
            if (response.Successful)
            {
                m_info = response.Result;
                // The version goes to the firmware checker right after the new info is stored, so
                // both see the same value.
                FirmwareChecker.SetVersion((string) m_info.Version);
                return new SessionResponse(true);
            }

            // A plain failure response is returned without touching m_info or the firmware
            // version.
            return new SessionResponse();
        }

        public CachedSystemInfoRequests()
        {
            // An empty JSON object gives Info and Save a valid object to work with before any
            // update.
            m_info = new JsonSystemInfo(new JsonObject());
        }

        public void Save(Stream target)
        {
            RequestUtils.SaveJson(target, m_info.Json);
        }

        public static CachedSystemInfoRequests Load(Stream source)
        {
            var result = new CachedSystemInfoRequests();
            // If the stream does not yield a JSON object, OrDefault keeps the empty info created
            // by the constructor.
            result.m_info = RequestUtils.LoadJson(source)
                                        .Cast<JsonObject>()
                                        .Map(v => new JsonSystemInfo(v))
                                        .OrDefault(result.m_info);
            // Load also sets the firmware version. A restored cache therefore informs the checker
            // without a network update.
            FirmwareChecker.SetVersion((string) result.m_info.Version);
            return result;
        }
    }
}
