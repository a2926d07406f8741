/*
 * Read-only view over one MSN's forwarding data: the string fields pass straight through to the
 * wrapped JsonMsnCallForwardings, while the per-type forwardings are wrapped once when the view is
 * built.
 */
using Shared.Api.Requests.MsnCallForwarding;
using System.Collections.Generic;
using Shared.Utils;

namespace Shared.Api.CachedRequests.MsnCallForwarding
{
    public class CachedMsnCallForwardings
    {
        private readonly JsonMsnCallForwardings m_value;
        public Optional<string> MsnId => m_value.MsnId;
        public Optional<string> AmtId => m_value.AmtId;
        public Optional<string> Name => m_value.Name;
        public Optional<string> MsnName => m_value.MsnName;
        public Optional<string> Number => m_value.Number;
        public IReadOnlyDictionary<MsnCallForwardingType, CachedMsnCallForwarding> Forwardings { get; }
        public CachedMsnCallForwardings(JsonMsnCallForwardings value)
        {
            m_value = value;
            // Each forwarding type maps to a CachedMsnCallForwarding wrapping that type's entry.
            Forwardings = value.Forwardings.ToMappedDictionary(v => new CachedMsnCallForwarding(v));
        }
    }
}
