/*
 * Read-only wrapper around a JsonSystemConnection that reads its AmtId and Name from the wrapped
 * object on every access.
 */
using Shared.Api.Requests.SystemInfo;
using Shared.Utils;

namespace Shared.Api.CachedRequests.SystemInfo
{
    public class CachedSystemConnection
    {
        public CachedSystemConnection(JsonSystemConnection value)
        {
            m_value = value;
        }

        public Optional<string> AmtId => m_value.AmtId;

        public Optional<string> Name => m_value.Name;

        private readonly JsonSystemConnection m_value;
    }
}
