using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Shared.Utils
{
    public static partial class Optional
    {
        /// <summary>
        /// Returns the optional made by <paramref name="supplier"/>, or an unset optional if it throws an exception
        /// of one of the types in <paramref name="exceptions"/> (of any type if none is given).
        /// </summary>
        public static Optional<T> TryGet<T>(Func<Optional<T>> supplier, params Type[] exceptions)
        {
            try
            {
                return supplier();
            }
            catch (Exception e) when (exceptions.Length == 0 || exceptions.Any(t => t.IsInstanceOfType(e)))
            {
                return new Optional<T>();
            }
        }

        /// <summary>
        /// Calls <paramref name="action"/> with the value if it is set.
        /// </summary>
        public static void Apply<T>(this Optional<T> value, Action<T> action)
        {
            if (value.IsSet)
            {
                action(value.Value);
            }
        }

        // Plain forms of extension methods, for callers importing this class with `using static`
        // (which brings no extension method into scope).

        /// <summary>
        /// Transforms a nullable value into an optional which is not set if the value is null.
        /// </summary>
        public static Optional<int> ToOptional(int? value) => value.ToOptional<int>();

        /// <summary>
        /// Returns the values of the optionals which are set.
        /// </summary>
        public static IEnumerable<T> SelectIfSet<T>(Optional<T>[] values) => values.SelectIfSet<T>();
    }

    /// <summary>
    /// Extension forms of the <see cref="Optional"/> helpers which <see cref="Optional"/> offers as plain static methods.
    /// </summary>
    public static class OptionalExtensions
    {
        /// <summary>
        /// Transforms an object reference into an optional which is not set if the reference is null.
        /// </summary>
        public static Optional<T> NotNull<T>(this T value) where T : class => Optional.NotNull(value);

        /// <summary>
        /// Transforms a nullable value into an optional which is not set if the value is null.
        /// </summary>
        public static Optional<T> NotNull<T>(this T? value) where T : struct => Optional.NotNull(value);

        /// <summary>
        /// Transforms a collection into an optional which is not set if the collection is null or empty.
        /// </summary>
        public static Optional<T> NotEmpty<T>(this T value) where T : IEnumerable => Optional.NotEmpty(value);

        /// <summary>
        /// Returns the value, or <paramref name="replacement"/> if it is not set, null or white space.
        /// </summary>
        public static string ReplaceNullOrWhitespace(this Optional<string> value, string replacement)
            => StringUtils.ReplaceNullOrWhitespace(value.Value, replacement);
    }
}
