// Stand-in for Xamarin.Android: permissions, the contacts provider, typefaces, media, URIs, bundles and the file provider.
using Android.Content;
using Android.StandIn;

namespace Android
{
	/// <summary>The manifest's constants.</summary>
	public sealed class Manifest
	{
		public sealed class Permission
		{
			public const string CallPhone = "android.permission.CALL_PHONE";
		}
	}
}

namespace Android.Runtime
{
	/// <summary>Keeps a member from being linked away; here it only gives a type to the namespace that three files of the app import.</summary>
	[AttributeUsage(AttributeTargets.All)]
	public sealed class PreserveAttribute : Attribute
	{
	}
}

namespace Android.Database
{
	/// <summary>Rows answered by a content query.</summary>
	public interface ICursor : IDisposable
	{
		int Count { get; }
		int GetColumnIndex(string columnName);
		string GetString(int columnIndex);
		bool MoveToFirst();
	}
}

namespace Android.Provider
{
	/// <summary>The contacts provider's contract.</summary>
	public sealed class ContactsContract
	{
		public sealed class CommonDataKinds
		{
			public sealed class Phone
			{
				public const string Number = "data1";
				public static global::Android.Net.Uri ContentUri { get; } = global::Android.Net.Uri.Parse("content://com.android.contacts/data/phones");
			}
		}
	}
}

namespace Android.Graphics
{
	/// <summary>A font.</summary>
	public class Typeface : Java.Lang.Object
	{
		/// <summary>The asset the font was loaded from (stand-in: for the phone to show).</summary>
		public string AssetName { get; private set; }

		public static Typeface CreateFromAsset(global::Android.Content.Res.AssetManager mgr, string path)
		{
			return new Typeface { AssetName = path };
		}
	}
}

namespace Android.Media
{
	public enum Stream
	{
		Music = 3
	}

	/// <summary>Plays audio; its state is kept in <see cref="DeviceState.Players"/>.</summary>
	public class MediaPlayer : Java.Lang.Object
	{
		readonly PlayerState m_state = new PlayerState();

		public MediaPlayer()
		{
			DeviceState.Players.Add(m_state);
		}

		/// <summary>Playback never reaches its end here: nothing plays.</summary>
		public event EventHandler Completion
		{
			add { }
			remove { }
		}

		public bool IsPlaying => m_state.Playing;

		public void SetAudioStreamType(Stream streamtype)
		{
		}

		/// <summary>A path or <c>file:</c> URI must name an existing file.</summary>
		public void SetDataSource(Context context, global::Android.Net.Uri uri)
		{
			string path = uri.Scheme == null ? uri.ToString() : uri.Scheme == "file" ? "/" + uri.SchemeSpecificPart.TrimStart('/') : null;
			if (path != null && !File.Exists(path))
				throw new FileNotFoundException(path);
			m_state.DataSource = uri;
		}

		public void Prepare()
		{
			if (m_state.DataSource == null)
				throw new InvalidOperationException("no data source");
			m_state.Prepared = true;
		}

		public void Start()
		{
			if (!m_state.Prepared)
				throw new InvalidOperationException("not prepared");
			m_state.Playing = true;
		}

		public void Pause()
		{
			m_state.Playing = false;
		}

		public void Stop()
		{
			m_state.Playing = false;
			m_state.Prepared = false;
		}

		public void Reset()
		{
			m_state.Playing = m_state.Prepared = false;
			m_state.DataSource = null;
		}

		protected override void Dispose(bool disposing)
		{
			DeviceState.Players.Remove(m_state);
			base.Dispose(disposing);
		}
	}
}

namespace Android.Net
{
	/// <summary>A URI as Android parses it: the scheme ends at the first colon.</summary>
	public abstract class Uri : Java.Lang.Object
	{
		public abstract string Scheme { get; }

		/// <summary>What follows the scheme up to the fragment, %XX-decoded.</summary>
		public abstract string SchemeSpecificPart { get; }

		public static Uri Parse(string uriString)
		{
			return new StringUri(uriString);
		}

		sealed class StringUri : Uri
		{
			readonly string m_text;

			internal StringUri(string text)
			{
				m_text = text;
			}

			public override string Scheme
			{
				get
				{
					int colon = m_text.IndexOf(':');
					return colon < 0 ? null : m_text.Substring(0, colon);
				}
			}

			public override string SchemeSpecificPart
			{
				get
				{
					int start = m_text.IndexOf(':') + 1;
					int end = m_text.IndexOf('#', start);
					return System.Uri.UnescapeDataString(m_text.Substring(start, (end < 0 ? m_text.Length : end) - start));
				}
			}

			public override string ToString() => m_text;
		}
	}
}

namespace Android.OS
{
	/// <summary>Saved state handed to <c>OnCreate</c>.</summary>
	public class Bundle : Java.Lang.Object
	{
	}

	/// <summary>A handle of a window.</summary>
	public interface IBinder
	{
	}

	/// <summary>Can be put into an intent's extras.</summary>
	public interface IParcelable
	{
	}
}

namespace Android.Support.V4.Content
{
	/// <summary>Shares the app's files with other apps through <c>content:</c> URIs.</summary>
	public class FileProvider : Java.Lang.Object
	{
		/// <summary>Refuses an authority the app's manifest declares no provider for.</summary>
		public static global::Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
		{
			if (DeviceState.OwnApp?.Providers.Contains(authority) != true)
				throw new ArgumentException("no provider for " + authority);
			return global::Android.Net.Uri.Parse("content://" + authority + "/files/" + System.Uri.EscapeDataString(Path.GetFileName(file.Path)));
		}
	}
}
