using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using Android.StandIn;
using Pbx;

namespace FmcApp.Tests
{
	/// <summary>
	/// What the app does in a session, from the stand-in phone against the stand-in PBX: texts, dial pad, calls asked by other apps, logout and reset,
	/// app info, resume, restart while logged in, dialing on Android.
	/// </summary>
	[Collection("App")]
	public sealed class SessionTests
	{
		// the call-through dial string of SetUpCallThrough for a number, as the dialer gets it
		static string CallThrough(string number) => "calling tel:%2B49301234%2C4711*%2C" + number + " (+49301234,4711*," + number + ") with Phone";

		// Logs in and waits until the first synchronization is over; gives the main page.
		static string LogIn(PhoneSession session)
		{
			session.LogIn();
			return session.Synchronized();
		}

		// Menu → Settings: parallel call to the shown target, call-through number and PIN; back sends it.
		static string SetUpCallThrough(PhoneSession session)
		{
			session.Do("menu");
			session.Do("tap 1");
			session.Do("tap 4");
			session.Do("type 5 +49 30 1234");
			session.Do("type 6 4711");
			session.Do("back");
			return session.Synchronized();
		}

		// Taps the dial pad's keys: 1–9 are items 2–10, 0 is item 11.
		static string Keys(PhoneSession session, string digits)
		{
			foreach (var digit in digits)
			{
				session.Do("tap " + (digit == '0' ? 11 : digit - '0' + 1));
			}
			return session.Screen;
		}

		static string[] Files(PhoneSession session) => Directory.GetFiles(session.DataFolder).Select(Path.GetFileName).Order(StringComparer.Ordinal).ToArray();

		static string Properties(PhoneSession session) => File.ReadAllText(Path.Combine(session.DataFolder, "properties.json"));

		[Fact]
		public void GermanPhoneShowsGermanTexts()
		{
			using var session = PhoneSession.Start(locale: "de-DE");
			Assert.Contains("Willkommen bei ICS Mobile", session.Screen);
			var main = LogIn(session);
			Assert.Contains("Benutzer: alice\n[1] button: System\n[2] button: Telefonbuch\nRufumleitung: deaktiviert\nParallelruf: deaktiviert", main);
			Assert.Equal(new[] { "Einstellungen", "Synchronisieren", "Abmelden", "App reset", "Info" },
				Regex.Matches(session.Do("menu"), @"row: (.*)").Select(m => m.Groups[1].Value));
			Assert.Contains("== Info == [font OpenSans-Regular.ttf]\nVersion\n1.0\nLizenz", session.Do("tap 5"));
			session.Do("back");
			session.Do("menu");
			Assert.Contains("Zielrufnummer", session.Do("tap 1"));
			Assert.Contains("Rückruf", session.Do("tap 4"));
			session.Do("back");
			Assert.Contains("Parallelruf: aktiviert, 01701234567", session.Synchronized());
		}

		[Fact]
		public void DialPadCallsThroughTheFixedNetwork()
		{
			using var session = PhoneSession.Start();
			LogIn(session);
			DeviceState.GrantedPermissions.Add(Android.Manifest.Permission.CallPhone);

			Assert.Contains("== TAPI Mobile == [font OpenSans-Regular.ttf]\n[1] toolbar: cancel_icon\n[2] image: dial_1", session.Do("tap 3"));
			Assert.DoesNotContain("!!", session.Do("tap 13"));
			Assert.Contains("\n0309\n", Keys(session, "0309"));
			Assert.Contains("\n030\n", session.Do("tap 12"));
			Assert.Contains("cancel_icon\n[2] image: dial_1", session.Do("tap 14"));
			Keys(session, "0301");
			// no call-through set up yet
			Assert.Contains("!! alert: Warning: Connection failed [OK]", session.Do("tap 13"));
			session.Do("answer OK");
			session.Do("back");

			SetUpCallThrough(session);
			session.Do("tap 3");
			Keys(session, "0301");
			Assert.Contains(CallThrough("0301"), session.Do("tap 13"));
			Assert.Contains("[1] toolbar: cancel_icon", session.Do("back"));
			Assert.Contains("User: alice", session.Do("back"));
		}

		[Fact]
		public void CallsAskedByOtherAppsGoThroughTheFixedNetworkOnceLoggedIn()
		{
			using var session = PhoneSession.Start();
			// asked before the login: the call waits for it
			Assert.Contains("Welcome to TAPI Mobile", session.Do("dial 0309999"));
			session.LogIn();
			Assert.Contains("!! alert: Warning: Connection failed [OK]", session.WaitFor("!! alert"));
			session.Do("answer OK");

			SetUpCallThrough(session);
			DeviceState.GrantedPermissions.Add(Android.Manifest.Permission.CallPhone);
			Assert.Contains(CallThrough("03055566"), session.Do("dial 030 555-66"));
			session.Do("back");

			session.Do("menu");
			session.Do("tap 3");
			Assert.Contains("[4] button: Login", session.Do("answer OK"));
			Assert.DoesNotContain("calling", session.Do("dial 0301234"));
			session.Do("tap 4");
			session.WaitFor(CallThrough("0301234"));
			session.Do("back");
			// the settings reach the phone's storage once the login's synchronization is over
			session.Synchronized();

			// a restart with a tel: intent while logged in dials at once: a new phone asks for the permission first, then the
			// default dialer calls through with the number and PIN read back from the settings
			Assert.Contains("User: alice", session.Restart("0302222"));
			session.WaitFor("!! permission: allow TAPI Mobile to CALL_PHONE? [Allow] [Deny]");
			session.Do("answer Allow");
			session.Do("answer OK");
			Assert.Contains(CallThrough("0302222"), session.Do("dial 0302222"));
			Assert.Equal("com.android.dialer", DeviceState.Started.Single().Package);
			session.Do("back");
			session.Synchronized();
		}

		[Fact]
		public void LogoutKeepsThePasswordOnlyWithSaveCredentialsAndResetForgetsAll()
		{
			using var session = PhoneSession.Start();
			LogIn(session);

			// synchronized, no call-through: no warning
			session.Do("menu");
			var login = session.Do("tap 3");
			Assert.Contains("[2] entry: *******\nSave Credentials\n[3] switch: on", login);
			Assert.Equal(new[] { "properties.json", "settings.key" }, Files(session));
			Assert.Contains("Password", Properties(session));
			Assert.DoesNotContain("LoggedIn", Properties(session));
			Assert.DoesNotContain("data loss", login);

			// the settings alone don't give the password back: its key is this installation's own, in a file of its own
			var copy = Directory.CreateTempSubdirectory("phone-copy-").FullName;
			File.WriteAllText(Path.Combine(copy, "properties.json"), Properties(session));
			Assert.Contains("[1] entry: alice\nPassword\n[2] entry: (empty)", Phone.Start(new PhoneOptions { DataFolder = copy }).Screen);
			Assert.Contains("[2] entry: *******", session.Restart());
			Directory.Delete(copy, true);

			Assert.Contains("[3] switch: off\nGoing back to this dialog will result in data loss.", session.Do("tap 3"));
			session.Do("tap 4");
			session.Synchronized();
			SetUpCallThrough(session);
			Assert.DoesNotContain("Password", Properties(session));
			session.Do("menu");
			Assert.Contains("!! alert: Warning: Do you want to logout? [OK] [Cancel]", session.Do("tap 3"));
			Assert.Contains("User: alice", session.Do("answer Cancel"));
			session.Do("menu");
			session.Do("tap 3");
			Assert.Contains("[2] entry: (empty)\nSave Credentials\n[3] switch: off", session.Do("answer OK"));

			session.Do("type 2 secret1");
			session.Do("tap 4");
			session.Synchronized();
			session.Do("menu");
			Assert.Contains("!! alert: Warning: Resetting TAPI Mobile will delete any authentication data and settings. [OK] [Cancel]", session.Do("tap 4"));
			Assert.Contains("User: alice", session.Do("answer Cancel"));
			session.Do("menu");
			session.Do("tap 4");
			Assert.Contains("Welcome to TAPI Mobile", session.Do("answer OK"));
			Assert.Equal(new[] { "properties.json", "settings.key" }, Files(session));
			Assert.DoesNotMatch("alice|Pin|LicenseAccepted|LoggedIn|TrustedCertificates", Properties(session));
			Assert.Contains("Welcome to TAPI Mobile", session.Restart());
		}

		[Fact]
		public async Task ResumeAfterAFailedSyncSyncsAgain()
		{
			using var session = PhoneSession.Start();
			LogIn(session);
			var (port, certificate) = (session.Pbx.Port, session.Pbx.Server.Certificate);
			await session.Pbx.DisposeAsync();
			session.Do("menu");
			session.Do("tap 2");
			Assert.Contains("Call Forwarding: disabled", session.WaitFor("Connection failed!"));

			session.Do("pause");
			await using var pbx = await PbxFixture.StartAsync(new PbxOptions { Port = port, SearchPort = null, Certificate = certificate });
			pbx.Change(s => s.Users.Single(u => u.Name == "alice").Settings.Cfu = new PbxForwarding { State = 1, Number = "0301111" });
			session.Do("resume");
			var main = session.WaitFor("Call Forwarding: enabled, 0301111");
			Assert.DoesNotContain("Connection failed!", main);
			Assert.DoesNotContain("!!", main);
		}

		[Fact]
		public async Task RestartWhileLoggedInShowsTheCachedSettingsAndContacts()
		{
			using var session = PhoneSession.Start();
			LogIn(session);
			SetUpCallThrough(session);

			var restarted = session.Restart();
			Assert.Contains("User: alice", restarted);
			Assert.Contains("Parallel Call: enabled, 01701234567", restarted);
			Assert.DoesNotContain("!!", restarted);

			// without the PBX all comes from the data folder, read by a new process as after a reboot (parallel call: the PBX's "2"
			// of the FMC firmware, known from the cached system info)
			await session.Pbx.DisposeAsync();
			session.Phone.Stop();
			var output = new StringBuilder();
			using var phone = Process.Start(new ProcessStartInfo("dotnet") { ArgumentList = { Path.Combine(AppContext.BaseDirectory, "Phone.dll"), "--data", session.DataFolder }, RedirectStandardInput = true, RedirectStandardOutput = true });
			phone.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
			phone.BeginOutputReadLine();
			Assert.True(SpinWait.SpinUntil(() => { lock (output) return output.ToString().Contains("Connection failed!"); }, 20000), "Connection failed! not shown");
			phone.StandardInput.WriteLine("tap 1");
			phone.StandardInput.WriteLine("quit");
			phone.WaitForExit();
			var shown = output.ToString();
			Assert.Contains("Parallel Call: enabled, 01701234567", shown);
			Assert.Equal(5, Regex.Matches(shown.Substring(shown.IndexOf("> tap 1")), @"\] row: ").Count);
			Assert.Equal(new[] { "PhoneBookRequests", "SubscriberRequests", "SystemInfoRequests", "properties.json", "settings.key" }, Files(session));
			Assert.All(Files(session), f => Assert.DoesNotMatch("secret1|4711", File.ReadAllText(Path.Combine(session.DataFolder, f))));
		}
	}
}
