// Stand-in for Xamarin.Forms: the application and the device.
namespace Xamarin.Forms
{
	/// <summary>The app: its main page, its resources and its saved properties.</summary>
	public class Application : Element
	{
		Page m_mainPage;

		/// <summary>The running application.</summary>
		public static Application Current { get; set; }

		public Page MainPage
		{
			get => m_mainPage;
			set
			{
				m_mainPage = value;
				if (value != null)
					value.Parent = this;
				OnPropertyChanged(nameof(MainPage));
			}
		}

		public ResourceDictionary Resources { get; set; }

		/// <summary>Values kept between runs of the app.</summary>
		public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();

		public Task SavePropertiesAsync()
		{
			return Task.CompletedTask;
		}

		protected virtual void OnResume()
		{
		}
	}

	/// <summary>The device the app runs on.</summary>
	public static class Device
	{
		public static string RuntimePlatform => "Android";

		/// <summary>Runs <paramref name="action"/> on the main thread.</summary>
		public static void BeginInvokeOnMainThread(Action action)
		{
			action();
		}
	}
}
