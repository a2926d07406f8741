using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Shared.Utils
{
    /// <summary>
    /// Optional value container for an immutable value of specified type
    /// </summary>
    /// <typeparam name="T">Value type</typeparam>
    [SuppressMessage("ReSharper", "UnusedTypeParameter")]
    public struct Optional<T>
    {
        /// <summary>
        /// Returns the value stored in this optional.
        /// </summary>
        public T Value { get; private set; }

        /// <summary>
        /// Returns whether this optional contains a value or not.
        /// </summary>
        public bool IsSet { get; private set; }

        /// <summary>
        /// Returns its value or <paramref name="fallback"/> in case its value is not set.
        /// </summary>
        public T OrDefault(T fallback) => IsSet ? Value : fallback;

        public T OrDefault(Func<T> supplier) => IsSet ? Value : supplier();

        public Optional<T> OrOptionalDefault(Optional<T> fallback) => IsSet ? this : fallback;

        public Optional<T> OrOptionalDefault(Func<Optional<T>> supplier) => IsSet ? this : supplier();

        public Optional<V> Map<V>(Func<T, V> map)
        {
            return IsSet ? new Optional<V>(map(Value)) : new Optional<V>();
        }

        public Optional<V> Map<V>(Func<T, Optional<V>> map)
        {
            return IsSet ? map(Value) : new Optional<V>();
        }

        public Optional<V> Cast<V>() => IsSet && (object)Value is V value ? new Optional<V>(value) : new Optional<V>();

        public Optional<T> If(Func<T, bool> predicate)
        {
            var isSet = IsSet && predicate(Value);
            var value = isSet ? Value : default(T);

            return new Optional<T>
            {
                Value = value,
                IsSet = isSet
            };
        }

        public Optional(T value)
        {
            Value = value;
            IsSet = true;
        }

        /// <summary>
        /// Optional equals  comparison
        /// </summary>
        /// <param name="a">Optional to compare</param>
        /// <param name="b">Optional to compare</param>
        /// <returns>True if <paramref name="a"/> equals <paramref name="b"/></returns>
        public static bool operator ==(Optional<T> a, T b) => a.IsSet && Equals(a.Value, b);

        /// <summary>
        /// Optional unequal comparison
        /// </summary>
        /// <param name="a">Optional to compare</param>
        /// <param name="b">Optional to compare</param>
        /// <returns>True if <paramref name="a"/> is unequal to <paramref name="b"/></returns>
        public static bool operator !=(Optional<T> a, T b) => !(a == b);

        /// <summary>
        /// Optional equals  comparison
        /// </summary>
        /// <param name="a">Optional to compare</param>
        /// <param name="b">Optional to compare</param>
        /// <returns>True if <paramref name="a"/> equals <paramref name="b"/></returns>
        public static bool operator ==(T a, Optional<T> b) => b == a;

        /// <summary>
        /// Optional unequal comparison
        /// </summary>
        /// <param name="a">Optional to compare</param>
        /// <param name="b">Optional to compare</param>
        /// <returns>True if <paramref name="a"/> is unequal to <paramref name="b"/></returns>
        public static bool operator !=(T a, Optional<T> b) => b != a;

        /// <summary>
        /// Reads a value from the given optional
        /// </summary>
        /// <param name="value">Optional to read the value from</param>
        /// <returns>Value of the <paramref name="value"/></returns>
        public static implicit operator T(Optional<T> value) => value.Value;

        /// <summary>
        /// Stores a value into an optional
        /// </summary>
        /// <param name="value">Value to store</param>
        /// <returns>Optional containing the <paramref name="value"/></returns>
        public static implicit operator Optional<T>(T value) => new Optional<T>(value);
    }

    public static partial class Optional
    {
        public static Optional<T> ToOptional<T>(this T value) => new Optional<T>(value);

        public static Optional<T> ToOptional<T>(this Optional<T> value) => value;

        public static Optional<T> ToOptional<T>(this T? value) where T : struct => value.HasValue ? new Optional<T>(value.Value) : new Optional<T>();

        /// <summary>
        /// Filters optionals which are set but that do not contain an empty collection.
        /// </summary>
        /// <typeparam name="T">Type of the optional value</typeparam>
        /// <param name="value">Optional value</param>
        /// <returns>Returns an empty optional if the enumeration is not set or contains an empty collection.</returns>
        public static Optional<T> NotEmpty<T>(T value) where T : IEnumerable
            => value != null && value.GetEnumerator().MoveNext() ? new Optional<T>(value) : new Optional<T>();

        /// <summary>
        /// Transforms an object reference into an optional reference which evaluates to not set if
        /// the reference is null
        /// </summary>
        public static Optional<T> NotNull<T>(T value) where T : class
            => !ReferenceEquals(value, null) ? value.ToOptional() : new Optional<T>();

        public static Optional<T> NotNull<T>(T? value) where T : struct
            => !ReferenceEquals(value, null) ? value.ToOptional() : new Optional<T>();

        public static Optional<string> NotNullOrWhiteSpace(string value) => string.IsNullOrWhiteSpace(value)
            ? new Optional<string>()
            : new Optional<string>(value);

        public static T? ToNullable<T>(this Optional<T> value) where T : struct => value.IsSet ? (T?)value.Value : null;

        public static Optional<T> TryGet<T>(Func<T> supplier, params Type[] exceptions)
            => TryGet(() => supplier().ToOptional(), exceptions);

        public static IEnumerable<T> SelectIfSet<T>(this IEnumerable<Optional<T>> enumerable)
            => enumerable.Where(v => v.IsSet).Select(v => v.Value);
    }
}
