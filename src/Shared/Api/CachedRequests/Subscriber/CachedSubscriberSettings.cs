/*
 * Exposes JSON subscriber settings read-only. At construction each call forwarding is wrapped in a
 * CachedSubscriberCallForwarding through ToMappedDictionary, while the timeout, call waiting and
 * call protection values are read straight through from the underlying settings.
 */
using Shared.Api.Requests.Subscriber;
using Shared.Utils;

namespace Shared.Api.CachedRequests.Subscriber
{
    public class CachedSubscriberSettings
    {
        private readonly JsonSubscriberSettings m_value;

        public CachedSubscriberSettings(JsonSubscriberSettings value)
        {
            m_value = value;
            Forwardings = new CachedSubscriberCallForwardings(value.Forwardings.ToMappedDictionary(v => new CachedSubscriberCallForwarding(v)));
        }

        public CachedSubscriberCallForwardings Forwardings { get; }
        public Optional<int> NoReplyTimeout => m_value.NoReplyTimeout;
        public Optional<bool> CallWaiting => m_value.CallWaiting;
        public Optional<bool> CallProtection => m_value.CallProtection;
    }
}
