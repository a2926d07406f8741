using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Shared.Utils
{
    internal static class MappedDictionary
    {
        public static MappedDictionary<K, V, T> Create<K, V, T>(
            IReadOnlyDictionary<K, V> dictionary,
            Func<V, T> mapping) => new MappedDictionary<K, V, T>(dictionary, mapping);

        public static MappedDictionary<K, V, T> ToMappedDictionary<K, V, T>(
            this IReadOnlyDictionary<K, V> dictionary,
            Func<V, T> mapping) => new MappedDictionary<K, V, T>(dictionary, mapping);
    }

    /// <summary>
    /// Mapped view of a read-only dictionary.
    /// This class serves as a view over a given dictionary which is passed through a mapping function when read.
    /// This class is similar to the mapping operator of reactive extensions.
    /// </summary>
    /// <typeparam name="K">Key type</typeparam>
    /// <typeparam name="V">Value type</typeparam>
    /// <typeparam name="T">Mapped value type</typeparam>
    internal class MappedDictionary<K, V, T> : IReadOnlyDictionary<K, T>
    {
        private readonly IReadOnlyDictionary<K, V> m_source;
        private readonly Func<V, T> m_mapping;

        public T this[K key] => m_mapping(m_source[key]);

        public IEnumerable<K> Keys => m_source.Keys;

        public IEnumerable<T> Values => m_source.Values.Select(m_mapping);

        public int Count => m_source.Count;

        public MappedDictionary(
            IReadOnlyDictionary<K, V> dictionary,
            Func<V, T> mapping)
        {
            m_source = dictionary;
            m_mapping = mapping;
        }

        public bool ContainsKey(K key) => m_source.ContainsKey(key);

        public IEnumerator<KeyValuePair<K, T>> GetEnumerator() =>
            m_source.Select(e => KeyValuePair.Create(e.Key, m_mapping(e.Value))).GetEnumerator();

        public bool TryGetValue(K key, out T value)
        {
            if (m_source.TryGetValue(key, out V val))
            {
                value = m_mapping(val);
                return true;
            }
            value = default(T);
            return false;
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
