// Stand-in for the phone (Android's part): installs the apps, starts the app's main activity, runs its main thread,
// takes the user's commands and shows each screen as text once it has been stable for a moment.
using System.Globalization;
using System.Reflection;
using Android.App;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.StandIn;

namespace Android.StandIn
{
	/// <summary>A phone running the app: <see cref="Start"/> it, then <see cref="Do"/> what a user does and read what it shows.</summary>
	public sealed partial class Phone
	{
		const string Help = "commands: tap N | type N TEXT | menu | back | answer TEXT | dial NUMBER | pick [NUMBER] | pause | resume | quit";
		const int StableMilliseconds = 300;

		// the process's culture, for phones started without a locale
		static readonly CultureInfo s_culture = CultureInfo.CurrentCulture;
		static readonly CultureInfo s_uiCulture = CultureInfo.CurrentUICulture;
		static Phone s_running;

		readonly object m_lock = new object();
		Thread m_watcher;
		volatile bool m_stopped;
		string m_shown;
		List<ScreenItem> m_shownItems = new List<ScreenItem>();
		string m_front;
		bool m_paused;
		Intent m_chooser;
		int m_started;
		string m_appLabel;

		Phone()
		{
		}

		/// <summary>Raised with each text the phone shows: the screen after a command or after it changed by itself, or a help line.</summary>
		public event Action<string> Shown;

		/// <summary>The screen as last shown.</summary>
		public string Screen => m_shown;

		/// <summary>Sets the phone up (apps, data folder, language), starts the app's main-launcher activity and waits until its screen is stable.
		/// A phone started before is stopped.</summary>
		public static Phone Start(PhoneOptions options)
		{
			s_running?.Stop();
			var data = Path.GetFullPath(options.DataFolder);
			Directory.CreateDirectory(data);
			Host.DataFolder = data;
			// the app keeps its files in Environment.SpecialFolder.MyDocuments, on Android the app's own folder
			Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", data);
			if (string.IsNullOrWhiteSpace(Environment.GetEnvironmentVariable("FMC_PBX_FINDER")))
			{
				Environment.SetEnvironmentVariable("FMC_PBX_FINDER", "127.0.0.1:8719");
				options.Log?.WriteLine("FMC_PBX_FINDER is not set: the PBX search asks 127.0.0.1:8719");
			}

			DeviceState.Reset();
			DeviceState.Apps.Add(CallingApp("com.drabeno.fmcapp", "FMC App"));
			DeviceState.Apps.Add(CallingApp("de.evlador.pbxcontrol2", "PBX Control"));
			if (options.NoDefaultDialer)
				DeviceState.Defaults.Remove(Intent.ActionCall);

			var culture = options.Locale == null ? s_culture : CultureInfo.GetCultureInfo(options.Locale);
			var uiCulture = options.Locale == null ? s_uiCulture : culture;
			CultureInfo.DefaultThreadCurrentCulture = options.Locale == null ? null : culture;
			CultureInfo.DefaultThreadCurrentUICulture = options.Locale == null ? null : culture;
			MainThread.Start();
			MainThread.Invoke(() =>
			{
				CultureInfo.CurrentCulture = culture;
				CultureInfo.CurrentUICulture = uiCulture;
			});

			var phone = new Phone();
			var activity = ActivityHost.FindMainLauncher(Assembly.Load("FmcApp.Android"));
			ActivityHost.Launch(activity, options.Dial != null ? ActivityHost.DialIntent(options.Dial) : ActivityHost.LauncherIntent());
			phone.m_appLabel = DeviceState.OwnApp.Label;
			(phone.m_shown, phone.m_shownItems) = phone.Stable();
			phone.m_watcher = new Thread(phone.Watch) { IsBackground = true, Name = "phone" };
			phone.m_watcher.Start();
			s_running = phone;
			return phone;
		}

		/// <summary>Runs one command as typed (see <see cref="Help"/>) and gives the stable screen after it, or one line of help; <c>quit</c> stops the phone.</summary>
		public string Do(string command)
		{
			if (command.Trim() == "quit")
			{
				Stop();
				return "";
			}
			lock (m_lock)
			{
				var help = Run(command.Trim());
				var text = help;
				if (help == null)
				{
					(m_shown, m_shownItems) = Stable();
					text = m_shown;
				}
				Shown?.Invoke(text);
				return text;
			}
		}

		/// <summary>Waits until the screen contains <paramref name="text"/> (then it counts as shown); false after the timeout.</summary>
		public bool WaitFor(string text, int timeoutMs)
		{
			var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
			lock (m_lock)
			{
				while (true)
				{
					var screen = Render();
					if (screen.Text.Contains(text))
					{
						if (screen.Text != m_shown)
						{
							(m_shown, m_shownItems) = screen;
							Shown?.Invoke(m_shown);
						}
						return true;
					}
					if (DateTime.UtcNow > end)
						return false;
					Thread.Sleep(50);
				}
			}
		}

		/// <summary>The app goes away: open dialogs are dismissed and the activity paused.</summary>
		public void Stop()
		{
			lock (m_lock)
			{
				if (m_stopped)
					return;
				m_stopped = true;
				foreach (var dialog in Host.Dialogs)
					dialog.Answer(null);
				if (!m_paused)
					ActivityHost.Pause();
				m_paused = true;
			}
			m_watcher?.Join();
			if (s_running == this)
				s_running = null;
		}

		static InstalledApp CallingApp(string packageName, string label)
		{
			var app = new InstalledApp { PackageName = packageName, Label = label, ActivityName = packageName + ".MainActivity", VersionName = "1.0", VersionCode = 1 };
			app.Filters.Add(new IntentFilterAttribute(new[] { Intent.ActionDial, Intent.ActionCall }) { Categories = new[] { Intent.CategoryDefault }, DataScheme = "tel" });
			return app;
		}

		// Shows the screen whenever it changed by itself and then stayed the same for a moment.
		void Watch()
		{
			string last = null;
			var since = DateTime.UtcNow;
			while (!m_stopped)
			{
				Thread.Sleep(50);
				if (!Monitor.TryEnter(m_lock))
				{
					last = null;
					continue;
				}
				try
				{
					if (m_stopped)
						return;
					var screen = Render();
					if (screen.Text != last)
					{
						last = screen.Text;
						since = DateTime.UtcNow;
					}
					else if (screen.Text != m_shown && (DateTime.UtcNow - since).TotalMilliseconds >= StableMilliseconds)
					{
						(m_shown, m_shownItems) = screen;
						Shown?.Invoke(m_shown);
					}
				}
				finally
				{
					Monitor.Exit(m_lock);
				}
			}
		}

		// The screen once it has not changed for a moment (at most 10 s).
		(string Text, List<ScreenItem> Items) Stable()
		{
			var end = DateTime.UtcNow.AddSeconds(10);
			var last = Render();
			var since = DateTime.UtcNow;
			while (true)
			{
				Thread.Sleep(50);
				var screen = Render();
				if (screen.Text != last.Text)
				{
					last = screen;
					since = DateTime.UtcNow;
				}
				else if ((DateTime.UtcNow - since).TotalMilliseconds >= StableMilliseconds || DateTime.UtcNow > end)
					return screen;
			}
		}

		// Runs a command; a help line when it can't.
		string Run(string command)
		{
			var parts = command.Split(' ', 2);
			var argument = parts.Length > 1 ? parts[1].Trim() : "";
			switch (parts[0])
			{
				case "tap":
					if (Touch() is string busy)
						return busy;
					if (Item(argument) is not ScreenItem item)
						return Help;
					Host.Tap(item.Element);
					return null;
				case "type":
					var words = argument.Split(' ', 2);
					if (Touch() is string blocked)
						return blocked;
					if (Item(words[0])?.Element is not Entry entry)
						return "type N TEXT: N must be an entry";
					Host.Type(entry, words.Length > 1 ? words[1] : "");
					return null;
				case "menu":
					return Touch() ?? Menu();
				case "back":
					Back();
					return null;
				case "answer":
					return Answer(argument);
				case "dial" when argument != "":
					ActivityHost.NewIntent(ActivityHost.DialIntent(argument));
					ToFront();
					return null;
				case "pick":
					if (DeviceState.ResultRequest == null)
						return "pick: no contact picker is open";
					DeviceState.PickContact(argument == "" ? null : argument);
					ToFront();
					return null;
				case "pause":
					ToBackground(HomeScreen);
					return null;
				case "resume":
					ToFront();
					return null;
				default:
					return Help;
			}
		}

		// Why the app takes no touches now (another app in front, a dialog open), or null.
		string Touch()
		{
			if (m_front != null)
				return m_appLabel + " is not in front: back or resume";
			if (DeviceState.PermissionRequest != null || m_chooser != null || Host.Dialogs.Count > 0)
				return "a dialog is open: answer TEXT or back";
			return null;
		}

		// The numbered item N of the screen as last shown, or null.
		ScreenItem Item(string number)
		{
			return int.TryParse(number, out var n) && n >= 1 && n <= m_shownItems.Count ? m_shownItems[n - 1] : null;
		}

		string Menu()
		{
			var opened = MainThread.Invoke(() =>
			{
				if (Xamarin.Forms.Application.Current?.MainPage is not MasterDetailPage main)
					return false;
				main.IsPresented = true;
				return true;
			});
			return opened ? null : "menu: this page has no side menu";
		}

		void Back()
		{
			if (DeviceState.PermissionRequest != null)
				DeviceState.AnswerPermissionRequest(false);
			else if (m_chooser != null)
				m_chooser = null;
			else if (m_front == HomeScreen)
				return;
			else if (m_front != null)
			{
				if (DeviceState.ResultRequest != null)
					DeviceState.PickContact(null);
				ToFront();
			}
			else if (!Host.Back())
				ToBackground(HomeScreen);
		}

		string Answer(string button)
		{
			bool Is(string text) => string.Equals(text, button, StringComparison.OrdinalIgnoreCase);
			if (button == "")
				return "answer TEXT: TEXT is a button of the open dialog";
			if (DeviceState.PermissionRequest != null && (Is("Allow") || Is("Deny")))
			{
				DeviceState.AnswerPermissionRequest(Is("Allow"));
				return null;
			}
			var choice = m_chooser == null ? null : Choices(m_chooser).FirstOrDefault(c => Is(Label(c)));
			if (choice != null)
			{
				m_chooser = null;
				Started(choice);
				return null;
			}
			foreach (var dialog in Host.Dialogs.Reverse())
			{
				var pressed = dialog.Buttons.FirstOrDefault(Is);
				if (pressed != null)
				{
					dialog.Answer(pressed);
					return null;
				}
			}
			return "answer: no open dialog has a button \"" + button + "\"";
		}

		// Another app comes in front of this one (which pauses).
		void ToBackground(string screen)
		{
			m_front = screen;
			if (!m_paused)
				ActivityHost.Pause();
			m_paused = true;
		}

		// The app comes (back) in front.
		void ToFront()
		{
			m_front = null;
			if (m_paused)
				ActivityHost.Resume();
			m_paused = false;
		}

		// Android's answer to the intents the app started since the last look.
		void Update()
		{
			foreach (var intent in MainThread.Invoke(() => DeviceState.Started.Skip(m_started).ToList()))
			{
				m_started++;
				if (intent.Action == Intent.ActionChooser)
					m_chooser = intent;
				else
					Started(intent);
			}
		}

		// An activity of another app starts.
		void Started(Intent intent)
		{
			switch (intent.Action)
			{
				case Intent.ActionCall:
				case Intent.ActionDial:
					// the URI and, when it is encoded, the number it dials
					var uri = intent.Data?.ToString();
					var number = intent.Data?.SchemeSpecificPart;
					ToBackground("== " + Label(intent) + " ==\ncalling " + uri + (uri?.EndsWith(":" + number) == false ? " (" + number + ")" : "") + " with " + Label(intent) + "\n(back: hang up)");
					break;
				case Intent.ActionPick:
					ToBackground("== " + Label(intent) + " ==\ncontact picker: pick NUMBER (pick alone: cancel)");
					break;
				default:
					ToBackground("== " + Label(intent) + " ==\nstarted " + intent + "\n(back: return)");
					break;
			}
		}

		static IEnumerable<Intent> Choices(Intent chooser)
		{
			return new[] { (Intent)chooser.GetParcelableExtra(Intent.ExtraIntent) }
				.Concat(chooser.GetParcelableArrayExtra(Intent.ExtraInitialIntents)?.Cast<Intent>() ?? Enumerable.Empty<Intent>());
		}

		static string Label(Intent intent)
		{
			return DeviceState.FindApp(intent.Package)?.Label ?? intent.Package ?? "?";
		}

		string HomeScreen => "== Home ==\n" + m_appLabel + " is in the background (resume: bring it back)";
	}
}
