using System.Text;

namespace Shared.Utils
{
    /// <summary>
    /// Helper functions for phone numbers.
    /// </summary>
    public static class CallNumber
    {
        /// <summary>
        /// Removes the formatting of a phone number (spaces, dashes, slashes, brackets, ...) before it is dialed.
        /// Keeps the digits, the dial characters '*', '#' and ',' and a '+' that begins a number (also after a ',', as in a call-through string).
        /// </summary>
        /// <returns>The number to dial, or null if <paramref name="number"/> is null.</returns>
        public static string Normalize(string number)
        {
            if (number == null)
            {
                return null;
            }

            var builder = new StringBuilder(number.Length);

            foreach (var c in number)
            {
                if ((c >= '0' && c <= '9') || c == '*' || c == '#' || c == ',' || (c == '+' && (builder.Length == 0 || builder[builder.Length - 1] == ',')))
                {
                    builder.Append(c);
                }
            }

            return builder.ToString();
        }
    }
}
