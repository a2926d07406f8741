using System.Collections.Generic;

namespace Shared.Utils
{
    /// <summary>
    /// Reads and writes dictionary entries as optionals.
    /// </summary>
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Returns the value stored under <paramref name="key"/>, or an unset optional if there is none (or the key is null).
        /// </summary>
        public static Optional<V> GetOptional<K, V>(this IDictionary<K, V> instance, K key)
            => key != null && instance.TryGetValue(key, out var value) ? new Optional<V>(value) : new Optional<V>();

        /// <summary>
        /// Stores the value of <paramref name="value"/> under <paramref name="key"/>, or removes the key if it is not set.
        /// </summary>
        public static void SetOptional<K, V, T>(this IDictionary<K, V> instance, K key, Optional<T> value) where T : V
        {
            if (value.IsSet)
            {
                instance[key] = value.Value;
            }
            else
            {
                instance.Remove(key);
            }
        }

        /// <summary>
        /// Returns a dictionary mapping the values of <paramref name="instance"/> to their keys.
        /// </summary>
        public static Dictionary<V, K> Invert<K, V>(this Dictionary<K, V> instance)
        {
            var inverted = new Dictionary<V, K>();

            foreach (var entry in instance)
            {
                inverted[entry.Value] = entry.Key;
            }

            return inverted;
        }
    }
}
