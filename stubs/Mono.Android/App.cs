// Stand-in for Xamarin.Android: activities, the application and the manifest attributes (Android.App, Android.Support.V7.App).
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.StandIn;
using Android.Views;

namespace Android.App
{
	/// <summary>How an activity ended that was started for a result.</summary>
	public enum Result
	{
		Canceled = 0,
		Ok = -1
	}

	/// <summary>One screen of an app; the phone drives its lifecycle (<see cref="ActivityHost"/>).</summary>
	public class Activity : ContextWrapper
	{
		public View CurrentFocus => null;
		public Intent Intent { get; set; }
		public Window Window { get; } = new Window();

		public void RequestPermissions(string[] permissions, int requestCode)
		{
			DeviceState.RequestPermissions(permissions);
		}

		public void StartActivityForResult(Intent intent, int requestCode)
		{
			DeviceState.StartForResult(this, intent, requestCode);
		}

		protected virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		protected virtual void OnNewIntent(Intent intent)
		{
		}

		protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
		}

		protected virtual void OnResume()
		{
		}

		protected virtual void OnPause()
		{
		}

		internal void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);
		internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);
		internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
		internal void PerformResume() => OnResume();
		internal void PerformPause() => OnPause();
	}

	/// <summary>The app as a whole.</summary>
	public class Application : ContextWrapper
	{
		/// <summary>The app's context.</summary>
		public static Context Context { get; internal set; }
	}

	/// <summary>Declares an activity in the manifest.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public bool MainLauncher { get; set; }
		public LaunchMode LaunchMode { get; set; }
		public ConfigChanges ConfigurationChanges { get; set; }
	}

	/// <summary>The intents an activity accepts.</summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class IntentFilterAttribute : Attribute
	{
		public IntentFilterAttribute(string[] actions)
		{
			Actions = actions;
		}

		public string[] Actions { get; }
		public string[] Categories { get; set; }
		public string DataScheme { get; set; }
	}
}

namespace Android.Support.V7.App
{
	/// <summary>An activity of the support library.</summary>
	public class AppCompatActivity : global::Android.App.Activity
	{
	}
}
