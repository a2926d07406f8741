/*
 * Supplies a Create helper that builds a KeyValuePair with inferred type arguments.
 */
namespace System.Collections.Generic
{
    internal static class KeyValuePair
    {
        public static KeyValuePair<K, V> Create<K, V>(K key, V value)
        {
            return new KeyValuePair<K, V>(key, value);
        }
    }
}
