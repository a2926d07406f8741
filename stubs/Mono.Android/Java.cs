// Stand-in for Xamarin.Android: the Java classes the app uses (Java.Lang, Java.IO, Java.Net).
using System.Text;

namespace Java.Lang
{
	/// <summary>Root of every Android class.</summary>
	public class Object : IDisposable
	{
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
		}
	}
}

namespace Java.IO
{
	/// <summary>A file path.</summary>
	public class File : Java.Lang.Object
	{
		public File(string pathname)
		{
			Path = pathname;
		}

		public string Path { get; }
	}
}

namespace Java.Net
{
	/// <summary>Encodes text for HTML forms and URIs.</summary>
	public class URLEncoder : Java.Lang.Object
	{
		/// <summary>Java's rules: letters, digits and <c>. - * _</c> stay, a space becomes <c>+</c>, every other byte <c>%XX</c>.</summary>
		public static string Encode(string s, string charsetName)
		{
			var sb = new StringBuilder();
			foreach (byte b in Encoding.GetEncoding(charsetName).GetBytes(s))
			{
				char c = (char)b;
				if (c is >= 'a' and <= 'z' or >= 'A' and <= 'Z' or >= '0' and <= '9' or '.' or '-' or '*' or '_')
					sb.Append(c);
				else if (c == ' ')
					sb.Append('+');
				else
					sb.Append('%').Append(b.ToString("X2"));
			}
			return sb.ToString();
		}
	}
}
