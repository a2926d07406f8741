/*
 * Converts between System.Json values and Optional results, so that keys which are missing, of the
 * wrong type or unparsable come back as unset optionals instead of throwing. Readers first turn a
 * JsonValue into its text with ToString and then parse that text, so a number sent as a JSON
 * string still reads as a number. Dictionary getters look the key up and map the found value
 * through these converters, and setters wrap optional values as JsonPrimitive before handing them
 * to SetOptional. The stream helpers dispose the stream or writer they are given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Json;

namespace Shared.Utils
{
    /// <summary>
    /// RequestUtils helper static class providing request-specific extensions such as
    /// building and parsing json requests having equal attribute keys and value types.
    /// </summary>
    public static class RequestUtils
    {
        /// <summary>
        /// A string primitive is cast to get its raw content, because JsonValue.ToString()
        /// serializes it as quoted JSON text; other types use their JSON text, and null stays null.
        /// </summary>
        public static string ToString(JsonValue value) => value == null
            ? null
            : value.JsonType == JsonType.String
                ? (string)value
                : value.ToString();

        public static Optional<string> ToOptionalString(this JsonValue value) => new Optional<string>(ToString(value));

        /// <summary>
        /// A JSON boolean is cast directly; anything else goes through ParseBoolean on its text, so
        /// the string "TRUE" gives true, while the number 1 gives "1" and stays unset.
        /// </summary>
        public static Optional<bool> ToOptionalBoolean(this JsonValue value) => value != null && value.JsonType == JsonType.Boolean
            ? new Optional<bool>((bool)value)
            : ToString(value).ParseBoolean();

        public static Optional<int> ToOptionalInt(this JsonValue value)
        {
            // Numbers are cast directly; if the cast throws, or the value is another type such as
            // the string "42", the text form is parsed instead.
            if (value != null && value.JsonType == JsonType.Number)
            {
                try
                {
                    return new Optional<int>((int)value);
                }
                catch (Exception)
                {
                    // Fall back to parsing the string representation
                }
            }

            return ParseUtils.ParseInt(ToString(value));
        }

        public static Optional<long> ToOptionalLong(this JsonValue value)
        {
            if (value != null && value.JsonType == JsonType.Number)
            {
                try
                {
                    return new Optional<long>((long)value);
                }
                catch (Exception)
                {
                    // Fall back to parsing the string representation
                }
            }

            return ParseUtils.ParseLong(ToString(value));
        }

        public static Optional<string> GetOptionalString<K, V>(this IDictionary<K, V> instance, K key) where V : JsonValue => instance.GetOptional(key)
            .Map(ToString);

        public static Optional<bool> GetOptionalBoolean<K, V>(this IDictionary<K, V> instance, K key) where V : JsonValue => instance.GetOptional(key)
            .Map(ToOptionalBoolean);

        /// <summary>
        /// Reads the key as an int and keeps only 0 and 1: 0 gives false, 1 gives true, and any
        /// other number, such as 2, or a missing key gives an unset result.
        /// </summary>
        public static Optional<bool> GetOptionalNumericBoolean<K, V>(this IDictionary<K, V> instance, K key) where V : JsonValue => instance.GetOptionalInt(key).Map(
            v => v == 0
                ? new Optional<bool>(false)
                : v == 1
                    ? new Optional<bool>(true)
                    : new Optional<bool>());

        public static Optional<int> GetOptionalInt<K, V>(this IDictionary<K, V> instance, K key) where V : JsonValue => instance.GetOptional(key).Map(ToOptionalInt);

        public static Optional<long> GetOptionalLong<K, V>(this IDictionary<K, V> instance, K key) where V : JsonValue => instance.GetOptional(key).Map(ToOptionalLong);

        public static Optional<T> GetOptional<K, V, T>(this IDictionary<K, V> instance, K key, Func<string, Optional<T>> deserializer)
            where V : JsonValue => instance.GetOptionalString(key).Map(deserializer);

        public static void SetOptionalString<K>(this IDictionary<K, JsonValue> instance, K key, Optional<string> value) => instance.SetOptional(key, value.Map(s => new JsonPrimitive(s)));

        public static void SetOptionalBoolean<K>(this IDictionary<K, JsonValue> instance, K key, Optional<bool> value) => instance.SetOptional(key, value.Map(b => new JsonPrimitive(b)));

        /// <summary>
        /// Writes true as the number 1 and false as 0, matching what GetOptionalNumericBoolean
        /// reads back.
        /// </summary>
        public static void SetOptionalNumericBoolean<K>(this IDictionary<K, JsonValue> instance, K key, Optional<bool> value) => instance.SetOptional(key, value.Map(b => new JsonPrimitive(b ? 1 : 0)));

        public static void SetOptionalInt<K>(this IDictionary<K, JsonValue> instance, K key, Optional<int> value) => instance.SetOptional(key, value.Map(v => new JsonPrimitive(v)));

        public static void SetOptionalLong<K>(this IDictionary<K, JsonValue> instance, K key, Optional<long> value) => instance.SetOptional(key, value.Map(v => new JsonPrimitive(v)));

        // Plain forms of the extension methods above, for callers importing this class with `using static`
        // (which brings no extension method into scope).
        public static Optional<string> GetOptionalString(JsonObject instance, string key) => instance.GetOptionalString<string, JsonValue>(key);

        public static void SetOptionalString(JsonObject instance, string key, Optional<string> value) => instance.SetOptionalString<string>(key, value);

        public static Optional<int> GetOptionalInt(JsonObject instance, string key) => instance.GetOptionalInt<string, JsonValue>(key);

        public static void SetOptionalInt(JsonObject instance, string key, Optional<int> value) => instance.SetOptionalInt<string>(key, value);

        public static Optional<bool> GetOptionalNumericBoolean(JsonObject instance, string key) => instance.GetOptionalNumericBoolean<string, JsonValue>(key);

        public static void SetOptionalNumericBoolean(JsonObject instance, string key, Optional<bool> value) => instance.SetOptionalNumericBoolean<string>(key, value);

        public static Optional<bool> ParseNumericBoolean(this string value) => string.Equals(value, "1") ? new Optional<bool>(true) :
            string.Equals(value, "0") ? new Optional<bool>(false) :
            new Optional<bool>();

        public static string ToNumericString(this bool value) => value ? "1" : "0";

        /// <summary>
        /// True becomes "2" when newFirmware is set and "1" otherwise; false is always "0".
        /// </summary>
        public static string ToNumericString(this bool value, bool newFirmware) => value
            ? newFirmware ? "2" : "1"
            : "0";

        /// <summary>
        /// bool.ToString() yields "True" and "False", and the comparison ignores case, so "true"
        /// and "FALSE" both parse; null or any other text is unset.
        /// </summary>
        public static Optional<bool> ParseBoolean(this string value) => string.Equals(value, true.ToString(), StringComparison.OrdinalIgnoreCase) ? new Optional<bool>(true)
            : string.Equals(value, false.ToString(), StringComparison.OrdinalIgnoreCase) ? new Optional<bool>(false)
            : new Optional<bool>();

        public static bool SaveJson(this Stream target, JsonValue value)
        {
            if (target == null)
            {
                return false;
            }

            using (var disposables = new DependentDisposables())
            {
                // The stream is pushed before the null check, so it is handed to the disposables
                // whether or not anything gets written.
                disposables.Push(target);

                if (value != null)
                {
                    // The writer is pushed after the stream it wraps; the result is true only when
                    // a value was saved.
                    var writer = disposables.Push(new StreamWriter(target));
                    value.Save(writer);
                    return true;
                }
            }

            return false;
        }

        public static bool SaveJson(this StreamWriter target, JsonValue value)
        {
            if (target == null)
            {
                return false;
            }

            // The writer is disposed on both paths, even when value is null and false is returned.
            using (target)
            {
                if (value != null)
                {
                    value.Save(target);
                    return true;
                }
            }

            return false;
        }

        public static Optional<JsonValue> ParseJson(this string source)
        {
            try
            {
                if (source != null)
                {
                    // The parsed JsonValue converts to a set optional through the implicit
                    // conversion; null input gives an unset result, and only ArgumentException is
                    // caught, so other exceptions propagate.
                    return JsonValue.Parse(source);
                }
            }
            catch (ArgumentException)
            {
                // Ignore
            }

            return new Optional<JsonValue>();
        }

        /// <summary>
        /// Cast leaves the result unset when the parsed value is not a T, so asking for a
        /// JsonObject from "[1]" gives an unset optional.
        /// </summary>
        public static Optional<T> ParseJson<T>(this string source) where T : JsonValue => source.ParseJson().Cast<T>();

        public static Optional<JsonValue> LoadJson(this Stream source)
        {
            try
            {
                if (source != null)
                {
                    // The source stream is disposed after loading, so callers cannot read from it
                    // again.
                    using (source)
                    {
                        return JsonValue.Load(source);
                    }
                }
            }
            catch (ArgumentException)
            {
                // Ignore
            }

            return new Optional<JsonValue>();
        }

        public static bool IsSuccessful(Stream source)
        {
            // Value of an unset optional is null, which fails the JsonObject pattern, so
            // unreadable or non-object input returns false.
            if (source?.LoadJson().Value is JsonObject json)
            {
                // A missing or unparsable "successful" key gives an unset optional whose Value is
                // false; the text "true" also counts as true.
                return json.GetOptionalBoolean("successful").Value;
            }

            return false;
        }
    }
}
