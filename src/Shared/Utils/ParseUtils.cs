using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Shared.Utils
{
    /// <summary>
    /// Helper functions for parsing string values to non-string types.
    /// The purpose of this class is to provide parse functions which receive nullable strings as arguments
    /// and return an optional type. This is required due to the different approaches C# and Swift handle
    /// nullability.
    /// </summary>
    public static class ParseUtils
    {
        /// <summary>
        /// Parser function of the form bool TryParse(string value, out T result).
        /// </summary>
        /// <typeparam name="T">Value type</typeparam>
        /// <param name="value">Value to be parsed</param>
        /// <param name="result">Parsed value</param>
        /// <returns>True if <paramref name="value"/> could be parsed.</returns>
        public delegate bool TryParser<T>(string value, out T result);

        /// <summary>
        /// Parses a nullable bool value.
        /// </summary>
        /// <param name="value">String value.</param>
        /// <returns>Parsed <paramref name="value"/>.</returns>
        public static Optional<bool> ParseBoolean(string value) => bool.TryParse(value, out var x) ? x.ToOptional() : new Optional<bool>();

        /// <summary>
        /// Parses a nullable integer value.
        /// </summary>
        /// <param name="value">String value.</param>
        /// <returns>Parsed value</returns>
        public static Optional<int> ParseInt(string value) => int.TryParse(value, out var x) ? x.ToOptional() : new Optional<int>();

        public static Optional<long> ParseLong(string value) => long.TryParse(value, out var x) ? x.ToOptional() : new Optional<long>();

        /// <summary>
        /// Generic type converter extension function.
        /// </summary>
        /// <typeparam name="T">Type to be converted into.</typeparam>
        /// <param name="value">String value to be parsed</param>
        /// <param name="parser">Parser function</param>
        /// <returns>Parsed <paramref name="value"/></returns>
        public static Optional<T> Parse<T>(this string value, TryParser<T> parser) => parser(value, out var result)
            ? new Optional<T>(result)
            : new Optional<T>();

        /// <summary>
        /// Generic type converter extension function.
        /// </summary>
        /// <typeparam name="T">Type to be converted into.</typeparam>
        /// <param name="value">String value to be parsed</param>
        /// <param name="parser">Parser function</param>
        /// <returns>Parsed <paramref name="value"/></returns>
        public static Optional<T> Parse<T>(this string value, Func<string, T> parser)
        {
            try
            {
                return new Optional<T>(parser(value));
            }
            catch (Exception)
            {
                return new Optional<T>();
            }
        }

        public static string ToString<V>(V value) => value == null ? null : value.ToString();
    }
}
