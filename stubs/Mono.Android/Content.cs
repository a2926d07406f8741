// Stand-in for Xamarin.Android: contexts, intents, the content resolver and the package manager (Android.Content, Android.Content.PM, Android.Content.Res).
using Android.Content.PM;
using Android.Content.Res;
using Android.Database;
using Android.OS;
using Android.StandIn;
using Uri = Android.Net.Uri;

namespace Android.Content
{
	/// <summary>What the app can reach of the phone: its package, permissions, other apps, contacts.</summary>
	public abstract class Context : Java.Lang.Object
	{
		public const string InputMethodService = "input_method";

		public virtual Context ApplicationContext => global::Android.App.Application.Context;
		public virtual AssetManager Assets { get; } = new AssetManager();
		public virtual ContentResolver ContentResolver { get; } = new ContentResolver();
		public virtual PackageManager PackageManager { get; } = new PackageManager();
		public virtual string PackageName => DeviceState.OwnApp?.PackageName;

		public virtual Permission CheckSelfPermission(string permission)
		{
			return DeviceState.GrantedPermissions.Contains(permission) ? Permission.Granted : Permission.Denied;
		}

		public virtual Java.Lang.Object GetSystemService(string name)
		{
			// Only the input method service is served here, and any other name gives null; Android
			// returns its system service for each known name.
			return name == InputMethodService ? new global::Android.Views.InputMethods.InputMethodManager() : null;
		}

		public virtual void StartActivity(Intent intent)
		{
			// The intent is only recorded in DeviceState.Started, even when no installed app
			// accepts it; Android throws ActivityNotFoundException in that case.
			DeviceState.Start(intent);
		}
	}

	/// <summary>A context that hands its calls on to another.</summary>
	public class ContextWrapper : Context
	{
	}

	[Flags]
	public enum ActivityFlags
	{
		GrantReadUriPermission = 1
	}

	/// <summary>A request to another activity: an action on some data, with extras.</summary>
	public class Intent : Java.Lang.Object, IParcelable
	{
		public const string ActionMain = "android.intent.action.MAIN";
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionDial = "android.intent.action.DIAL";
		public const string ActionCall = "android.intent.action.CALL";
		public const string ActionPick = "android.intent.action.PICK";
		public const string ActionChooser = "android.intent.action.CHOOSER";
		public const string CategoryDefault = "android.intent.category.DEFAULT";
		public const string CategoryLauncher = "android.intent.category.LAUNCHER";
		public const string ExtraIntent = "android.intent.extra.INTENT";
		public const string ExtraInitialIntents = "android.intent.extra.INITIAL_INTENTS";

		readonly Dictionary<string, object> m_extras = new Dictionary<string, object>();
		readonly List<string> m_categories = new List<string>();

		public Intent()
		{
		}

		public Intent(string action)
		{
			Action = action;
		}

		public Intent(string action, Uri uri)
		{
			Action = action;
			Data = uri;
		}

		public string Action { get; private set; }
		public Uri Data { get; private set; }
		public string Scheme => Data?.Scheme;
		public string Package { get; private set; }
		public ICollection<string> Categories => m_categories;
		public ActivityFlags Flags { get; private set; }
		internal string ClassName { get; private set; }

		public Intent AddCategory(string category)
		{
			m_categories.Add(category);
			return this;
		}

		public Intent SetData(Uri data)
		{
			Data = data;
			return this;
		}

		public Intent SetPackage(string packageName)
		{
			Package = packageName;
			return this;
		}

		public Intent SetClassName(string packageName, string className)
		{
			Package = packageName;
			ClassName = className;
			return this;
		}

		public Intent SetFlags(ActivityFlags flags)
		{
			Flags = flags;
			return this;
		}

		public Intent PutExtra(string name, IParcelable value)
		{
			m_extras[name] = value;
			return this;
		}

		public Intent PutExtra(string name, IParcelable[] value)
		{
			m_extras[name] = value;
			return this;
		}

		public Intent PutExtra(string name, string value)
		{
			m_extras[name] = value;
			return this;
		}

		public IParcelable GetParcelableExtra(string name)
		{
			return m_extras.TryGetValue(name, out var value) ? value as IParcelable : null;
		}

		public IParcelable[] GetParcelableArrayExtra(string name)
		{
			return m_extras.TryGetValue(name, out var value) ? value as IParcelable[] : null;
		}

		public Java.Lang.Object Clone()
		{
			var clone = new Intent(Action, Data) { Package = Package, ClassName = ClassName, Flags = Flags };
			clone.m_categories.AddRange(m_categories);
			foreach (var extra in m_extras)
				clone.m_extras[extra.Key] = extra.Value;
			return clone;
		}

		/// <summary>An intent that lets the user choose which app serves <paramref name="target"/>.</summary>
		public static Intent CreateChooser(Intent target, string title)
		{
			// The title is ignored here, while Android also stores it in the chooser intent as its
			// title extra.
			return new Intent(ActionChooser).PutExtra(ExtraIntent, target);
		}

		public override string ToString()
		{
			return $"Intent {{ act={Action}{(Data != null ? " dat=" + Data : "")}{(Package != null ? " pkg=" + Package : "")} }}";
		}
	}

	/// <summary>Answers queries on content URIs (here: the contacts provider).</summary>
	public class ContentResolver : Java.Lang.Object
	{
		/// <summary>A picked contact's row (column <c>data1</c>: its number); an empty cursor for any other URI.</summary>
		public ICursor Query(Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
		{
			// The projection, selection, selection arguments and sort order are ignored: the
			// lookup goes by the URI text alone, and the row always has just the number column.
			return DeviceState.Contacts.TryGetValue(uri.ToString(), out var number)
				? new Cursor(new[] { global::Android.Provider.ContactsContract.CommonDataKinds.Phone.Number }, new[] { number })
				: new Cursor(new string[0], null);
		}
	}

	// A cursor over one row (or none).
	sealed class Cursor : Java.Lang.Object, ICursor
	{
		readonly string[] m_columns;
		readonly string[] m_row;

		internal Cursor(string[] columns, string[] row)
		{
			m_columns = columns;
			m_row = row;
		}

		public int Count => m_row == null ? 0 : 1;
		public int GetColumnIndex(string columnName) => Array.IndexOf(m_columns, columnName);
		public string GetString(int columnIndex) => m_row[columnIndex];
		public bool MoveToFirst() => Count > 0;
	}
}

namespace Android.Content.Res
{
	/// <summary>The app's assets.</summary>
	public class AssetManager : Java.Lang.Object
	{
	}
}

namespace Android.Content.PM
{
	[Flags]
	public enum PackageInfoFlags
	{
		MatchDefaultOnly = 0x10000
	}

	public enum Permission
	{
		Denied = -1,
		Granted = 0
	}

	public enum LaunchMode
	{
		SingleTop = 1
	}

	[Flags]
	public enum ConfigChanges
	{
		Orientation = 0x80,
		ScreenSize = 0x400
	}

	/// <summary>Names a component of a package.</summary>
	public class PackageItemInfo : Java.Lang.Object
	{
		public string Name { get; set; }
		public string PackageName { get; set; }
	}

	/// <summary>An activity of an installed app.</summary>
	public class ActivityInfo : PackageItemInfo
	{
	}

	/// <summary>An activity that serves an intent.</summary>
	public class ResolveInfo : Java.Lang.Object
	{
		public ActivityInfo ActivityInfo { get; set; }
	}

	/// <summary>An installed package and its version.</summary>
	public class PackageInfo : Java.Lang.Object
	{
		public string PackageName { get; set; }
		public int VersionCode { get; set; }
		public string VersionName { get; set; }
	}

	/// <summary>Answers from the phone's installed apps.</summary>
	public class PackageManager : Java.Lang.Object
	{
		public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
		{
			var app = DeviceState.Apps.FirstOrDefault(a => a.PackageName == packageName) ?? throw new NameNotFoundException(packageName);
			return new PackageInfo { PackageName = app.PackageName, VersionCode = app.VersionCode, VersionName = app.VersionName };
		}

		/// <summary>The activities whose intent filters accept <paramref name="intent"/>.</summary>
		public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags)
		{
			return DeviceState.Handlers(intent, flags).Select(Info).ToList();
		}

		/// <summary>The default activity for <paramref name="intent"/> (or its only one); null when the user has to choose.</summary>
		public ResolveInfo ResolveActivity(Intent intent, PackageInfoFlags flags)
		{
			var apps = DeviceState.Handlers(intent, flags);
			var app = apps.FirstOrDefault(a => DeviceState.Defaults.TryGetValue(intent.Action, out var name) && a.PackageName == name);
			// When several apps match and none is the default, this stub gives null; Android
			// instead returns the system's resolver activity and gives null only when nothing
			// matches.
			return Info(app ?? (apps.Count == 1 ? apps[0] : null));
		}

		static ResolveInfo Info(InstalledApp app)
		{
			return app == null ? null : new ResolveInfo { ActivityInfo = new ActivityInfo { PackageName = app.PackageName, Name = app.ActivityName } };
		}

		/// <summary>No such package is installed.</summary>
		public class NameNotFoundException : Exception
		{
			public NameNotFoundException(string name) : base(name)
			{
			}
		}
	}
}
