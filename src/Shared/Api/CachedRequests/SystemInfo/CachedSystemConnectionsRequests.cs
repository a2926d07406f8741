/*
 * Keeps the last fetched list of system connections, fetches it again over a session, and persists
 * it to a stream. Update returns a SessionRequest that wraps UpdateAsync. A successful response
 * replaces the stored JSON, and a failed one leaves it as it was. Save and Load write and read
 * that same JSON, so a cache can be restored without a network call.
 */
using System;
using System.IO;
using System.Json;
using System.Threading;
using System.Threading.Tasks;
using Shared.Api.Requests.SystemInfo;
using Shared.Async;
using Shared.Utils;

namespace Shared.Api.CachedRequests.SystemInfo
{
    public class CachedSystemConnectionsRequests
    {
        /// <summary>
        /// Starts as an empty connections object, and is replaced only by a successful update or by
        /// Load.
        /// </summary>
        private JsonSystemConnections m_connections;

        /// <summary>
        /// A new wrapper is built on every read, and it reflects whatever JSON is stored at that
        /// moment.
        /// </summary>
        public CachedSystemConnections Connections => new CachedSystemConnections(m_connections);

        public SessionRequest Update(ISession session)
        {
            // The lambda captures the session, so the fetch runs with this session when the
            // returned request invokes it.
            return SessionRequest.Create(cancellationToken => UpdateAsync(session, cancellationToken));
        }

        private async Task<SessionResponse> UpdateAsync(ISession session, CancellationToken cancellationToken)
        {
            SessionResponse<JsonSystemConnections> response =
                await SystemConnectionRequests.RequestSystemConnections(session)
                                              .ToAwaitable(cancellationToken);
            // On failure the field is left untouched, so callers keep seeing the previous
            // connections rather than an empty list.
            if (response.Successful)
            {
                m_connections = response.Result;
                return new SessionResponse(true);
            }

            return new SessionResponse();
        }

        public CachedSystemConnectionsRequests()
        {
            m_connections = new JsonSystemConnections();
        }

        public void Save(Stream target)
        {
            RequestUtils.SaveJson(target, m_connections.Json);
        }

        public static CachedSystemConnectionsRequests Load(Stream source)
        {
            var result = new CachedSystemConnectionsRequests();
            // The value set by the constructor is passed to OrDefault as the fallback, so a stream
            // that does not yield a JSON array leaves an empty connections object.
            result.m_connections = RequestUtils.LoadJson(source)
                                               .Cast<JsonArray>()
                                               .Map(v => new JsonSystemConnections(v))
                                               .OrDefault(result.m_connections);
            return result;
        }
    }
}
