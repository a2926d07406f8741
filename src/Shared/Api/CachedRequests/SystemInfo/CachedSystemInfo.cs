/*
 * A read-only view over system info JSON. Each property reads the matching field of the wrapped
 * value on access, as an Optional.
 */
using Shared.Api.Requests.SystemInfo;
using Shared.Utils;

namespace Shared.Api.CachedRequests.SystemInfo
{
    public class CachedSystemInfo
    {
        /// <summary>
        /// The wrapped value is not copied, so a later replacement of the source object is not seen
        /// by this instance.
        /// </summary>
        private readonly JsonSystemInfo m_value;

        public CachedSystemInfo(JsonSystemInfo value)
        {
            m_value = value;
        }

        public Optional<string> PbxName => m_value.PbxName;

        public Optional<PbxType> Type => m_value.Type;

        public Optional<string> Version => m_value.Version;

        public Optional<string> Serial => m_value.Serial;

        public Optional<string> Date => m_value.Date;

        public Optional<string> Mac => m_value.Mac;

        public Optional<string> Svn => m_value.Svn;

        public Optional<string> Dongle => m_value.Dongle;
    }
}
