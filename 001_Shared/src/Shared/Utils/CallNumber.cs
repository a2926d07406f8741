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
		/// Keeps the digits, a leading '+' and the dial characters '*', '#' and ','.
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
				if ((c >= '0' && c <= '9') || c == '*' || c == '#' || c == ',' || (c == '+' && builder.Length == 0))
				{
					builder.Append(c);
				}
			}

			return builder.ToString();
		}
	}
}
