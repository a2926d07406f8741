/*
 * Supplies string and StringBuilder extensions for building URL query strings, whitespace-aware
 * replacement and appending, joining character or string sequences, and turning Span sequences
 * into a FormattedString. FormatFormatted works like string.Format but for styled text, splitting
 * a format string at {0}, {1} placeholders and inserting whole Span sequences in their place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xamarin.Forms;

namespace Shared.Utils
{
    public static class StringUtils
    {
        /// <summary>
        /// When escape is true each key and value is percent-escaped and a null value becomes "";
        /// with escape false, pairs go in verbatim. Example: [(a, "x y"), (b, null)] gives
        /// "?a=x%20y&amp;b=".
        /// </summary>
        public static string ToHttpQuery(this IEnumerable<KeyValuePair<string, string>> parameters, bool escape = true)
        {
            if (escape)
                parameters = parameters?.Select(v => new KeyValuePair<string, string>(Uri.EscapeDataString(v.Key), Uri.EscapeDataString(v.Value ?? "")));
            return AppendHttpQuery(new StringBuilder(), parameters).ToString();
        }

        public static StringBuilder AppendHttpQuery(this StringBuilder stringBuilder, IEnumerable<KeyValuePair<string, string>> parameters)
        {
            stringBuilder.Append('?');

            foreach (var keyValuePair in parameters ?? Enumerable.Empty<KeyValuePair<string, string>>())
                stringBuilder.Append(keyValuePair.Key).Append('=').Append(keyValuePair.Value).Append('&');

            // Drops the trailing '&'; with no parameters it drops the '?' just appended instead,
            // so an empty or null list adds nothing.
            return stringBuilder.Remove(stringBuilder.Length - 1, 1);
        }

        public static string[] Split(this string value, params string[] seperator)
        {
            return value.Split(seperator, StringSplitOptions.None);
        }

        public static string ReplaceNullOrWhitespace(this string value, string replacement)
        {
            return string.IsNullOrWhiteSpace(value) ? replacement : value;
        }

        public static StringBuilder AppendNotNullOrWhitespace(this StringBuilder builder, string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
                builder.Append(value);
            return builder;
        }

        public static string AggregateToString(this IEnumerable<char> values)
        {
            var builder = new StringBuilder();

            foreach (var value in values)
                builder.Append(value);

            return builder.ToString();
        }

        public static string AggregateToString(this IEnumerable<string> values)
        {
            var builder = new StringBuilder();

            foreach (var value in values)
                builder.Append(value);

            return builder.ToString();
        }

        public static FormattedString ToFormatedString(this IEnumerable<Span> values)
        {
            var formattedString = new FormattedString();

            foreach (var value in values)
                formattedString.Spans.Add(value);

            return formattedString;
        }

        public static FormattedString FormatFormatted(string format, params Span[] args)
        {
            return FormatFormatted(format, args.Select(arg => new[] { arg }).ToArray<Span[]>());
        }

        /// <summary>
        /// Every occurrence of each "{i}" is recorded, and placeholders with no matching argument
        /// stay as plain text. Example: "Hi {0}, see {1}" with [A] and [B, C] gives spans "Hi ", A,
        /// ", see ", B, C.
        /// </summary>
        public static FormattedString FormatFormatted(string format, params IEnumerable<Span>[] args)
        {
            var formatArgs = new List<FormatArg>();

            for (var i = 0; i < args.Length; i++)
            {
                var start = 0;
                var arg = "{" + i + "}";

                while (start < format.Length)
                {
                    var index = format.IndexOf(arg, start);

                    if (index < 0)
                        break;

                    formatArgs.Add(
                        new FormatArg
                        {
                            Index = index,
                            Length = arg.Length,
                            Value = args[i]
                        }
                    );

                    // Advancing by one rather than by the placeholder length still finds the next
                    // occurrence, since a placeholder cannot begin inside another copy of itself.
                    start = index + 1;
                }
            }

            var startIndex = 0;
            var formatted = new FormattedString();

            // Matches were gathered argument by argument, so sorting by position restores document
            // order before the spans are built.
            formatArgs.Sort((a, b) => a.Index - b.Index);

            for (var i = 0; i < formatArgs.Count; i++)
            {
                var textLength = formatArgs[i].Index - startIndex;

                if (textLength > 0)
                {
                    formatted.Spans.Add(
                        new Span
                        {
                            Text = format.Substring(
                                startIndex,
                                textLength
                            )
                        }
                    );
                }

                foreach (var value in formatArgs[i].Value)
                    formatted.Spans.Add(value);

                // Skips past the placeholder text so it never appears in the output.
                startIndex = formatArgs[i].Index + formatArgs[i].Length;
            }

            // Appends any literal text after the last placeholder, or the whole format when
            // nothing matched.
            var restLength = format.Length - startIndex;

            if (restLength > 0)
            {
                formatted.Spans.Add(
                    new Span
                    {
                        Text = format.Substring(startIndex, restLength)
                    }
                );
            }

            return formatted;
        }

        struct FormatArg
        {
            public int Index { get; set; }

            public int Length { get; set; }

            public IEnumerable<Span> Value { get; set; }
        }
    }
}
