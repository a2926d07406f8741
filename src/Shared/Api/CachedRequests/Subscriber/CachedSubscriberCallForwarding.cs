/*
 * A read-only view of one call-forwarding entry; Enabled and Number read the wrapped JSON value on
 * each access.
 */
using Shared.Api.Requests.Subscriber;
using Shared.Utils;

namespace Shared.Api.CachedRequests.Subscriber
{
    public class CachedSubscriberCallForwarding
    {
        private readonly JsonSubscriberCallForwarding m_value;

        public CachedSubscriberCallForwarding(JsonSubscriberCallForwarding value)
        {
            m_value = value;
        }

        public Optional<bool> Enabled => m_value.Enabled;

        public Optional<string> Number => m_value.Number;
    }
}
