// Stand-in for Xamarin.Android: the phone's side (namespace Android.StandIn, which the app never imports).
// DeviceState keeps what the phone holds and what the app asked of it; ActivityHost plays Android's part in the activity lifecycle.
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Xamarin.Forms.StandIn;

namespace Android.StandIn
{
	/// <summary>An app installed on the phone: its package, its activity and the intents that activity accepts.</summary>
	public sealed class InstalledApp
	{
		public string PackageName { get; set; }
		public string Label { get; set; }
		public string ActivityName { get; set; }
		public string VersionName { get; set; }
		public int VersionCode { get; set; }
		public List<IntentFilterAttribute> Filters { get; } = new List<IntentFilterAttribute>();
		/// <summary>The permissions its manifest declares.</summary>
		public List<string> Permissions { get; } = new List<string>();
		/// <summary>The authorities of its content providers.</summary>
		public List<string> Providers { get; } = new List<string>();

		internal bool Accepts(Intent intent, PackageInfoFlags flags)
		{
			return (intent.Package == null || intent.Package == PackageName) && Filters.Any(f =>
				f.Actions.Contains(intent.Action) && f.DataScheme == intent.Scheme &&
				intent.Categories.All(c => f.Categories?.Contains(c) == true) &&
				(!flags.HasFlag(PackageInfoFlags.MatchDefaultOnly) || f.Categories?.Contains(Intent.CategoryDefault) == true));
		}

		/// <summary>Reads an app's <c>AndroidManifest.xml</c> (package, version, permissions, providers).</summary>
		public static InstalledApp FromManifest(string path)
		{
			XNamespace android = "http://schemas.android.com/apk/res/android";
			var manifest = XDocument.Load(path).Root;
			var app = new InstalledApp
			{
				PackageName = (string)manifest.Attribute("package"),
				VersionName = (string)manifest.Attribute(android + "versionName"),
				VersionCode = (int?)manifest.Attribute(android + "versionCode") ?? 0
			};
			app.Permissions.AddRange(manifest.Elements("uses-permission").Select(e => (string)e.Attribute(android + "name")));
			app.Providers.AddRange(manifest.Descendants("provider").Select(e => (string)e.Attribute(android + "authorities")));
			return app;
		}
	}

	/// <summary>A permission prompt the app asked for.</summary>
	public sealed class PermissionRequest
	{
		public string[] Permissions { get; internal set; }
	}

	/// <summary>An activity waiting for the result of an activity it started (the contact picker).</summary>
	public sealed class ResultRequest
	{
		public Activity Activity { get; internal set; }
		public Intent Intent { get; internal set; }
		public int RequestCode { get; internal set; }
	}

	/// <summary>A media player's state.</summary>
	public sealed class PlayerState
	{
		public Android.Net.Uri DataSource { get; internal set; }
		public bool Prepared { get; internal set; }
		public bool Playing { get; internal set; }
	}

	/// <summary>What the phone holds and what the app asked of it. Calls into the app run on its main thread.</summary>
	public static class DeviceState
	{
		static DeviceState()
		{
			Reset();
		}

		/// <summary>Installed apps, the app itself included once started.</summary>
		public static List<InstalledApp> Apps { get; } = new List<InstalledApp>();
		/// <summary>The default app (package name) for an intent action.</summary>
		public static Dictionary<string, string> Defaults { get; } = new Dictionary<string, string>();
		/// <summary>The app whose activity runs.</summary>
		public static InstalledApp OwnApp { get; internal set; }
		public static HashSet<string> GrantedPermissions { get; } = new HashSet<string>();
		/// <summary>The open permission prompt, or null.</summary>
		public static PermissionRequest PermissionRequest { get; private set; }
		/// <summary>Every intent the app started, in order (a chooser's choices are its <c>ExtraIntent</c> and <c>ExtraInitialIntents</c>).</summary>
		public static List<Intent> Started { get; } = new List<Intent>();
		/// <summary>The activity waiting for a result, or null.</summary>
		public static ResultRequest ResultRequest { get; private set; }
		/// <summary>Contacts-provider rows: URI → phone number.</summary>
		public static Dictionary<string, string> Contacts { get; } = new Dictionary<string, string>();
		public static List<PlayerState> Players { get; } = new List<PlayerState>();

		/// <summary>A phone with a dialer (the default for calls), a VoIP dialer, the contacts app and a music player; nothing granted or started.</summary>
		public static void Reset()
		{
			Apps.Clear();
			Defaults.Clear();
			GrantedPermissions.Clear();
			Started.Clear();
			Contacts.Clear();
			Players.Clear();
			PermissionRequest = null;
			ResultRequest = null;
			OwnApp = null;
			Apps.Add(SystemApp("com.android.dialer", "Phone", "tel", Intent.ActionDial, Intent.ActionCall));
			Apps.Add(SystemApp("org.linphone", "Linphone", "tel", Intent.ActionDial, Intent.ActionCall));
			Apps.Add(SystemApp("com.android.contacts", "Contacts", "content", Intent.ActionPick));
			Apps.Add(SystemApp("com.android.music", "Music", "content", Intent.ActionView));
			Defaults[Intent.ActionDial] = Defaults[Intent.ActionCall] = "com.android.dialer";
		}

		static InstalledApp SystemApp(string packageName, string label, string scheme, params string[] actions)
		{
			var app = new InstalledApp { PackageName = packageName, Label = label, ActivityName = packageName + ".MainActivity", VersionName = "1.0", VersionCode = 1 };
			app.Filters.Add(new IntentFilterAttribute(actions) { Categories = new[] { Intent.CategoryDefault }, DataScheme = scheme });
			return app;
		}

		/// <summary>The app with <paramref name="packageName"/>, or null.</summary>
		public static InstalledApp FindApp(string packageName) => Apps.FirstOrDefault(a => a.PackageName == packageName);

		/// <summary>The user answers the open permission prompt.</summary>
		public static void AnswerPermissionRequest(bool grant)
		{
			var request = PermissionRequest ?? throw new InvalidOperationException("no permission prompt is open");
			PermissionRequest = null;
			if (grant)
				GrantedPermissions.UnionWith(request.Permissions.Where(p => OwnApp?.Permissions.Contains(p) == true));
		}

		/// <summary>The activity started for a result ends: the waiting activity gets <c>OnActivityResult</c>.</summary>
		public static void DeliverResult(Result resultCode, Intent data)
		{
			var request = ResultRequest ?? throw new InvalidOperationException("no activity waits for a result");
			ResultRequest = null;
			MainThread.Invoke(() => request.Activity.PerformActivityResult(request.RequestCode, resultCode, data));
		}

		/// <summary>The user picks a contact's <paramref name="number"/> in the contacts app (null: cancels).</summary>
		public static void PickContact(string number)
		{
			if (number == null)
			{
				DeliverResult(Result.Canceled, null);
				return;
			}
			var uri = global::Android.Net.Uri.Parse("content://com.android.contacts/data/" + (Contacts.Count + 1));
			Contacts[uri.ToString()] = number;
			DeliverResult(Result.Ok, new Intent().SetData(uri));
		}

		internal static List<InstalledApp> Handlers(Intent intent, PackageInfoFlags flags)
		{
			return Apps.Where(a => a.Accepts(intent, flags)).ToList();
		}

		internal static void Start(Intent intent)
		{
			Started.Add(intent);
		}

		internal static void StartForResult(Activity activity, Intent intent, int requestCode)
		{
			Started.Add(intent);
			ResultRequest = new ResultRequest { Activity = activity, Intent = intent, RequestCode = requestCode };
		}

		// A prompt opens for the permissions that the manifest declares and that are not granted yet; the others are denied at once.
		internal static void RequestPermissions(string[] permissions)
		{
			if (permissions.Any(p => OwnApp?.Permissions.Contains(p) == true && !GrantedPermissions.Contains(p)))
				PermissionRequest = new PermissionRequest { Permissions = permissions };
		}
	}

	/// <summary>Android's part in the activity lifecycle; each call runs on the app's main thread (started by <see cref="Launch"/>).</summary>
	public static class ActivityHost
	{
		/// <summary>The running activity.</summary>
		public static Activity Current { get; private set; }

		/// <summary>The activity marked <c>[Activity(MainLauncher = true)]</c> in <paramref name="assembly"/>.</summary>
		public static Type FindMainLauncher(Assembly assembly)
		{
			return assembly.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
		}

		/// <summary>The intent the home screen sends when the user taps the app's icon.</summary>
		public static Intent LauncherIntent() => new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher);

		/// <summary>The intent another app sends to dial <paramref name="number"/>.</summary>
		public static Intent DialIntent(string number) => new Intent(Intent.ActionDial, global::Android.Net.Uri.Parse("tel:" + number));

		/// <summary>Installs the app (its <c>AndroidManifest.xml</c> beside the activity's assembly), starts the main thread,
		/// creates the activity with <paramref name="intent"/>, then <c>OnCreate(null)</c> and <c>OnResume()</c>.</summary>
		public static Activity Launch(Type activityType, Intent intent)
		{
			var app = InstalledApp.FromManifest(Path.Combine(Path.GetDirectoryName(activityType.Assembly.Location), "AndroidManifest.xml"));
			app.ActivityName = activityType.FullName;
			app.Label = activityType.GetCustomAttribute<ActivityAttribute>()?.Label ?? app.PackageName;
			app.Filters.AddRange(activityType.GetCustomAttributes<IntentFilterAttribute>());
			if (activityType.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
				app.Filters.Add(new IntentFilterAttribute(new[] { Intent.ActionMain }) { Categories = new[] { Intent.CategoryLauncher } });
			DeviceState.Apps.RemoveAll(a => a.PackageName == app.PackageName);
			DeviceState.Apps.Add(app);
			DeviceState.OwnApp = app;
			Application.Context = new Application();

			MainThread.Start();
			return MainThread.Invoke(() =>
			{
				var activity = (Activity)Activator.CreateInstance(activityType);
				activity.Intent = intent;
				Current = activity;
				activity.PerformCreate(null);
				activity.PerformResume();
				return activity;
			});
		}

		/// <summary>Another intent reaches the running (single-top) activity: <c>OnNewIntent</c>.</summary>
		public static void NewIntent(Intent intent) => MainThread.Invoke(() => Current.PerformNewIntent(intent));

		/// <summary>The app goes to the background: <c>OnPause</c>.</summary>
		public static void Pause() => MainThread.Invoke(() => Current.PerformPause());

		/// <summary>The app comes back: <c>OnResume</c>.</summary>
		public static void Resume() => MainThread.Invoke(() => Current.PerformResume());
	}
}
