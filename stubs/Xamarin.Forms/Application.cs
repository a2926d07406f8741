// Stand-in for Xamarin.Forms: the application and the device.
using System.Text.Json;
using Xamarin.Forms.StandIn;

namespace Xamarin.Forms
{
	/// <summary>The app: its main page, its resources and its saved properties.</summary>
	public class Application : Element
	{
		const string PropertiesFile = "properties.json";

		internal static readonly BindableProperty MainPageProperty = BindableProperty.CreateChild(nameof(MainPage), typeof(Page), typeof(Application));

		bool m_sleeping;
		readonly string m_folder = Host.DataFolder;

		/// <summary>Makes this the current application (an earlier one's dialogs are dismissed); loads <see cref="Properties"/> from the host's data folder.</summary>
		public Application()
		{
			Current = this;
			NavigationProxy.Modals.Clear();
			foreach (var dialog in Host.Dialogs)
				dialog.Answer(null);
			var file = m_folder == null ? null : Path.Combine(m_folder, PropertiesFile);
			if (file != null && File.Exists(file))
				foreach (var pair in JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)))
					Properties[pair.Key] = pair.Value;
		}

		/// <summary>The running application.</summary>
		public static Application Current { get; set; }

		/// <summary>The root page; a new one appears in place of the old one.</summary>
		public Page MainPage
		{
			get => (Page)GetValue(MainPageProperty);
			set
			{
				var old = MainPage;
				SetValue(MainPageProperty, value);
				if (old == value)
					return;
				old?.SendDisappearing();
				value?.SendAppearing();
			}
		}

		public ResourceDictionary Resources { get; set; }

		/// <summary>Values kept between runs of the app (strings).</summary>
		public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();

		/// <summary>Writes <see cref="Properties"/> to the host's data folder.</summary>
		public Task SavePropertiesAsync()
		{
			if (m_folder != null)
			{
				Directory.CreateDirectory(m_folder);
				var values = Properties.ToDictionary(p => p.Key, p => p.Value as string ?? p.Value?.ToString());
				File.WriteAllText(Path.Combine(m_folder, PropertiesFile), JsonSerializer.Serialize(values));
			}
			return Task.CompletedTask;
		}

		protected virtual void OnStart()
		{
		}

		protected virtual void OnSleep()
		{
		}

		protected virtual void OnResume()
		{
		}

		internal void SendStart()
		{
			OnStart();
		}

		internal void SendSleep()
		{
			if (m_sleeping)
				return;
			m_sleeping = true;
			OnSleep();
		}

		internal void SendResume()
		{
			if (!m_sleeping)
				return;
			m_sleeping = false;
			OnResume();
		}
	}

	/// <summary>The device the app runs on.</summary>
	public static class Device
	{
		public static string RuntimePlatform => "Android";

		/// <summary>Posts <paramref name="action"/> to the main thread (runs it at once when the host runs no main thread).</summary>
		public static void BeginInvokeOnMainThread(Action action)
		{
			MainThread.Post(action);
		}
	}
}
