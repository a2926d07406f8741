/*
 * A read-only dictionary of cached call-forwarding entries keyed by forwarding type. It adds named
 * shortcuts for the four known types. Every dictionary member forwards directly to the wrapped
 * dictionary. No filtering or conversion is done.
 */
using System.Collections;
using System.Collections.Generic;
using Shared.Api.Requests.Subscriber;

namespace Shared.Api.CachedRequests.Subscriber
{
    /// <summary>
    /// The dictionary is built elsewhere and handed in whole. This class only reads from it and
    /// never adds or removes keys.
    /// </summary>
    public class CachedSubscriberCallForwardings :
        IReadOnlyDictionary<SubscriberCallForwardingType, CachedSubscriberCallForwarding>
    {
        private readonly IReadOnlyDictionary<SubscriberCallForwardingType, CachedSubscriberCallForwarding>
            m_dictionary;

        public CachedSubscriberCallForwardings(
            IReadOnlyDictionary<SubscriberCallForwardingType, CachedSubscriberCallForwarding> dictionary)
        {
            // The dictionary is stored as given, not copied, so it must stay alive and unchanged
            // for as long as this view is used.
            m_dictionary = dictionary;
        }

        /// <summary>
        /// These shortcuts go through the dictionary's indexer, so each one depends on its key
        /// being present. When a type may be absent, check with ContainsKey or TryGetValue instead.
        /// </summary>
        public CachedSubscriberCallForwarding Unconditional
            => m_dictionary[SubscriberCallForwardingType.Unconditional];

        public CachedSubscriberCallForwarding Busy
            => m_dictionary[SubscriberCallForwardingType.Busy];

        public CachedSubscriberCallForwarding NoReply
            => m_dictionary[SubscriberCallForwardingType.NoReply];

        public CachedSubscriberCallForwarding Parallel
            => m_dictionary[SubscriberCallForwardingType.Parallel];

        public IEnumerator<KeyValuePair<SubscriberCallForwardingType, CachedSubscriberCallForwarding>> GetEnumerator()
        {
            return m_dictionary.GetEnumerator();
        }

        /// <summary>
        /// The non-generic enumerator is needed to satisfy IEnumerable. It is taken from the
        /// wrapped dictionary through an explicit cast, so both enumerators yield the same pairs.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable) m_dictionary).GetEnumerator();
        }

        public int Count => m_dictionary.Count;

        public bool ContainsKey(SubscriberCallForwardingType key)
        {
            return m_dictionary.ContainsKey(key);
        }

        public bool TryGetValue(SubscriberCallForwardingType key, out CachedSubscriberCallForwarding value)
        {
            return m_dictionary.TryGetValue(key, out value);
        }

        public CachedSubscriberCallForwarding this[SubscriberCallForwardingType key] => m_dictionary[key];

        public IEnumerable<SubscriberCallForwardingType> Keys => m_dictionary.Keys;

        public IEnumerable<CachedSubscriberCallForwarding> Values => m_dictionary.Values;
    }
}
