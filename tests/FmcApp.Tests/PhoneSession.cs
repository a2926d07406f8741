using System.Text.RegularExpressions;
using Android.StandIn;
using Pbx;

namespace FmcApp.Tests
{
	/// <summary>
	/// The app on the stand-in phone, on a fresh data folder, with the stand-in PBX in the test process (its search port in FMC_PBX_FINDER).
	/// Tests using it need <c>[Collection("App")]</c>; dispose it to stop the phone and the PBX and delete the folder.
	/// </summary>
	public sealed class PhoneSession : IDisposable
	{
		private readonly string m_locale;
		private readonly bool m_noDefaultDialer;

		private PhoneSession(PbxFixture pbx, string locale, bool noDefaultDialer)
		{
			Pbx = pbx;
			m_locale = locale;
			m_noDefaultDialer = noDefaultDialer;
			Environment.SetEnvironmentVariable("FMC_PBX_FINDER", $"127.0.0.1:{pbx.SearchPort}");
			Restart();
		}

		/// <summary>Starts a PBX (free ports if <paramref name="options"/> is null) and the phone on a fresh data folder.</summary>
		public static PhoneSession Start(PbxOptions options = null, string locale = "en-US", bool noDefaultDialer = false)
		{
			return new PhoneSession(Task.Run(() => PbxFixture.StartAsync(options)).GetAwaiter().GetResult(), locale, noDefaultDialer);
		}

		/// <summary>The PBX.</summary>
		public PbxFixture Pbx { get; }

		/// <summary>The running phone.</summary>
		public Phone Phone { get; private set; }

		/// <summary>The app's data folder.</summary>
		public string DataFolder { get; } = Directory.CreateTempSubdirectory("phone-session-").FullName;

		/// <summary>The screen as last shown.</summary>
		public string Screen => Phone.Screen;

		/// <summary>Runs one command as typed (e.g. "tap 3") and gives the stable screen after it.</summary>
		public string Do(string command) => Phone.Do(command);

		/// <summary>Stops the phone (if running) and starts it again on the same data folder, with a tel: intent if <paramref name="dial"/> is given; gives its first screen.</summary>
		public string Restart(string dial = null)
		{
			Phone?.Stop();
			Phone = Phone.Start(new PhoneOptions { DataFolder = DataFolder, Locale = m_locale, NoDefaultDialer = m_noDefaultDialer, Dial = dial });
			return Phone.Screen;
		}

		/// <summary>The number N of the <paramref name="nth"/> numbered item of the shown screen whose line contains <paramref name="text"/> (e.g. "button: Connect").</summary>
		public int Item(string text, int nth = 1)
		{
			var line = Screen.Split('\n').Where(l => l.StartsWith('[') && l.Contains(text)).ElementAt(nth - 1);
			return int.Parse(Regex.Match(line, @"^\[(\d+)\]").Groups[1].Value);
		}

		/// <summary>Waits (at most 15 s) until the shown screen contains <paramref name="text"/> and gives it; throws if it doesn't come.</summary>
		public string WaitFor(string text) => Until(s => s.Contains(text), text);

		/// <summary>Waits (at most 15 s) until <paramref name="done"/> holds for the shown screen and gives it; throws if it doesn't.</summary>
		public string Until(Func<string, bool> done, string what = "the awaited screen")
		{
			var end = DateTime.UtcNow.AddSeconds(15);
			while (!done(Screen))
			{
				if (DateTime.UtcNow > end)
				{
					throw new TimeoutException($"{what} not shown:\n{Screen}");
				}
				Thread.Sleep(50);
			}
			return Screen;
		}

		/// <summary>
		/// From the licence (first start) or the connection page, in any language: accepts the licence (the search finds the PBX), types the PBX's port,
		/// connects, trusts the certificate if asked, then logs in with these credentials. Gives the screen where it stopped: the page after Login
		/// (the main page when the credentials are right) or the first warning (e.g. outdated firmware, wrong password).
		/// </summary>
		public string LogIn(string user = "alice", string password = "secret1")
		{
			if (!Screen.Contains("entry:"))
			{
				Do($"tap {LastButton()}");
				Until(s => s.Contains("entry:"), "connection page");
			}
			Do($"type {Item("entry:", 2)} {Pbx.Port}");
			Do($"tap {LastButton()}");
			var screen = Until(s => s.Contains("switch:") || s.Contains("!! alert"), "login page or alert");
			var prompt = Regex.Match(screen, @"!! alert: .*? \[([^\]]+)\] \[");
			if (prompt.Success)
			{
				Do($"answer {prompt.Groups[1].Value}");
				screen = Until(s => s.Contains("switch:") || s.Contains("!! alert"), "login page or alert");
			}
			if (screen.Contains("!! alert"))
			{
				return screen;
			}
			Do($"type {Item("entry:")} {user}");
			Do($"type {Item("entry:", 2)} {password}");
			Do($"tap {LastButton()}");
			return Until(s => !s.Contains("switch:") || s.Contains("!! alert"), "main page or alert");
		}

		/// <summary>
		/// Waits until the main page shows no synchronization and no pending change, and the app has saved that it is logged in, as it does when the
		/// login's synchronization is over (while that one fetches the system info the main page shows none); gives the main page.
		/// </summary>
		public string Synchronized()
			=> Until(s => s.Contains("image: dial_icon") && !Regex.IsMatch(s, "Synchroni|Pending|Ausstehende") && LoggedInSaved(), "main page, synchronized");

		private bool LoggedInSaved()
		{
			var properties = Path.Combine(DataFolder, "properties.json");
			return File.Exists(properties) && File.ReadAllText(properties).Contains("\"LoggedIn\"");
		}

		// The number of the last enabled button shown (licence: Accept, connection page: Connect, login page: Login).
		private int LastButton() => Item("] button:", Screen.Split('\n').Count(l => l.StartsWith('[') && l.Contains("] button:")));

		/// <summary>Stops the phone and the PBX and deletes the data folder.</summary>
		public void Dispose()
		{
			Phone?.Stop();
			Task.Run(() => Pbx.DisposeAsync()).GetAwaiter().GetResult();
			Directory.Delete(DataFolder, true);
		}
	}
}
