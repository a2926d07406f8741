using System.Text.RegularExpressions;
using Android.StandIn;
using Pbx;

namespace FmcApp.Tests
{
	/// <summary>
	/// What the main page does, from the stand-in phone against the stand-in PBX: status, settings, synchronize, system contacts, phone contacts.
	/// </summary>
	[Collection("App")]
	public sealed class MainPageTests
	{
		// Logs in and waits until the first synchronization is over; gives the main page.
		static string LogIn(PhoneSession session, string user = "alice", string password = "secret1")
		{
			session.LogIn(user, password);
			// Synchronized waits until the first sync after login is over.
			return session.Synchronized();
		}

		/// <summary>
		/// Read from the PBX state itself, so it shows what actually reached the PBX.
		/// </summary>
		static PbxSettings Settings(PhoneSession session, string user = "alice")
			=> session.Pbx.Read(s => s.Users.Single(u => u.Name == user).Settings);

		/// <summary>
		/// Multiline makes ^ and $ match at each line, so every "[n] row: text" line yields its
		/// text.
		/// </summary>
		static string[] Rows(string screen)
			=> Regex.Matches(screen, @"^\[\d+\] row: (.*)$", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray();

		// Menu → Settings: the given commands, then back; gives the main page once the change is sent.
		static string ChangeSettings(PhoneSession session, params string[] commands)
		{
			// Menu entry 1 opens Settings; going back sends the edits.
			session.Do("menu");
			session.Do("tap 1");
			foreach (var command in commands)
			{
				session.Do(command);
			}
			session.Do("back");
			return session.Synchronized();
		}

		[Fact]
		public async Task MainPageShowsWhatSynchronizeFetchesAndConnectionFailed()
		{
			using var session = PhoneSession.Start();
			var main = LogIn(session, "bob", "secret2");
			Assert.Contains("Call Forwarding: disabled", main);
			Assert.Contains("Parallel Call: enabled, 01609876543", main);

			// Changed on the PBX only; the app must fetch it through Synchronize (menu entry 2).
			session.Pbx.Change(s => s.Users.Single(u => u.Name == "bob").Settings.Cfu = new PbxForwarding { State = 1, Number = "0301111" });
			session.Do("menu");
			session.Do("tap 2");
			Assert.Contains("Parallel Call: enabled, 01609876543", session.WaitFor("Call Forwarding: enabled, 0301111"));

			// With the PBX gone, synchronizing fails, and the page keeps the last values it
			// fetched.
			await session.Pbx.DisposeAsync();
			session.Do("menu");
			session.Do("tap 2");
			Assert.Contains("Call Forwarding: enabled, 0301111", session.WaitFor("Connection failed!"));
		}

		[Fact]
		public void SettingsSendForwardingOrParallelCallOnBackAndCancelDiscards()
		{
			using var session = PhoneSession.Start();
			LogIn(session);
			session.Do("menu");
			var settings = session.Do("tap 1");
			Assert.Contains("[2] entry: 01701234567", settings);
			Assert.DoesNotContain("PIN", settings);
			// Switch 3 turns on; tapping control 4 is then expected to turn it off again.
			Assert.Contains("[3] switch: on", session.Do("tap 3"));
			settings = session.Do("tap 4");
			Assert.Contains("[3] switch: off", settings);
			Assert.Contains("[6] entry: (empty)", settings);
			session.Do("type 2 01711234567");
			session.Do("type 5 0301234");
			session.Do("type 6 99");

			// while the PBX doesn't answer the change waits
			lock (session.Pbx.Server.State)
			{
				// While this lock is held, the fixture cannot answer. The page must already show
				// the new number, marked as synchronizing with changes pending.
				var waiting = session.Do("back");
				Assert.Contains("Parallel Call: enabled, 01711234567", waiting);
				Assert.Contains("Synchronizing...", waiting);
				Assert.Contains("Pending Changes", waiting);
			}
			session.Until(s => !s.Contains("Pending Changes"), "change sent");
			var alice = Settings(session);
			// Only the parallel call changed: state 2 with the new number, and all three
			// forwardings stay at 0.
			Assert.Equal((0, 0, 0, 2, "01711234567"), (alice.Cfu.State, alice.Cfb.State, alice.Cfnr.State, alice.Par.State, alice.Par.Number));

			session.Do("menu");
			session.Do("tap 1");
			session.Do("tap 3");
			session.Do("type 2 0309999");
			// Control 1 on the settings page leaves without sending; the main page and the PBX
			// keep the parallel call.
			Assert.Contains("Parallel Call: enabled, 01711234567", session.Do("tap 1"));
			Assert.Equal(2, Settings(session).Par.State);

			// A number, and switch 3 turned on, enable call forwarding; parallel call goes off.
			var main = ChangeSettings(session, "type 2 0309999", "tap 3");
			Assert.Contains("Call Forwarding: enabled, 0309999", main);
			Assert.Contains("Parallel Call: disabled", main);
			alice = Settings(session);
			Assert.Equal((1, "0309999", 0), (alice.Cfu.State, alice.Cfu.Number, alice.Par.State));
		}

		[Fact]
		public void SystemContactsAreOneSortedRowEachFilteredAsTypedWithDetailAndCallDialog()
		{
			using var session = PhoneSession.Start(noDefaultDialer: true);
			LogIn(session);
			// With the call permission granted, calling does not stop at a permission request.
			DeviceState.GrantedPermissions.Add(Android.Manifest.Permission.CallPhone);

			// Eva Lang and Jan Novak are in two categories each
			var all = new[] { "Anna Berger / Office", "Eva Lang / Lang Papier", "Jan Novak / Office", "Post Service / Post Service", "Tom Kramer / Kramer Bau" };
			// Five rows, sorted by name; contacts found in two categories still appear once.
			Assert.Equal(all, Rows(session.Do("tap 1")));
			session.Do("tap 1");
			Assert.Equal(new[] { "Anna Berger / Office", "Jan Novak / Office" }, Rows(session.Do("type 2 off")));
			// Every typed word must match, so "off jan" keeps only Jan Novak.
			Assert.Equal(new[] { "Jan Novak / Office" }, Rows(session.Do("type 2 off jan")));
			// Typed digits filter on the contacts' numbers.
			Assert.Equal(new[] { "Tom Kramer / Kramer Bau" }, Rows(session.Do("type 2 0307")));
			Assert.Empty(Rows(session.Do("type 2 xyz")));
			Assert.Equal(all, Rows(session.Do("type 2")));

			var detail = session.Do("tap 7");
			Assert.Contains("== Tom Kramer ==", detail);
			Assert.Contains("Surname: Kramer\nGiven name: Tom\nCompany: Kramer Bau", detail);
			Assert.Equal(new[] { "Business / 0307654321", "Fax (business) / 0307654322", "Private / 0891112233" }, Rows(detail));
			Assert.Contains("Tom Kramer (Private) [Fixed Network] [Mobile network] [Cancel]", session.Do("tap 6"));
			// Calling through the fixed network goes through the PBX, and here that fails with the
			// connection warning.
			Assert.Contains("!! alert: Warning: Connection failed [OK]", session.Do("answer Fixed Network"));
			session.Do("answer OK");

			// a mobile call dials the normalized number; without a default dialer the user chooses among the other calling apps
			session.Do("back");
			Assert.Contains("[1] row: Business / +49 40 555123", session.Do("tap 4"));
			session.Do("tap 2");
			Assert.EndsWith("!! choose an app: [Phone] [Linphone]", session.Do("answer Mobile network"));
			// The number +49 40 555123 is dialled as +4940555123; in the tel URI, + is encoded as
			// %2B.
			Assert.Contains("calling tel:%2B4940555123 (+4940555123) with Linphone", session.Do("answer Linphone"));
		}

		[Fact]
		public void PickedContactIsCalledThroughThePbxOnlyWithCallThroughPinAndParallelCall()
		{
			using var session = PhoneSession.Start();
			LogIn(session);
			DeviceState.GrantedPermissions.Add(Android.Manifest.Permission.CallPhone);
			const string warning = "!! alert: Warning: Connection failed [OK]";

			Assert.Contains("contact picker", session.Do("tap 2"));
			// Picking without a number ends the picker with no alert.
			Assert.DoesNotContain("!!", session.Do("pick"));
			session.Do("tap 2");
			Assert.Contains(warning, session.Do("pick 0309999"));
			session.Do("answer OK");

			// parallel call without a target number
			ChangeSettings(session, "tap 4", "type 2", "type 5 +49 30 1234", "type 6 4711");
			session.Do("tap 2");
			Assert.Contains(warning, session.Do("pick 0309999"));
			session.Do("answer OK");

			ChangeSettings(session, "type 2 01711234567");
			session.Do("tap 2");
			// The dial string is the number from field 5, then the PIN followed by *, then the
			// picked number. The parts are joined by commas, so +49 30 9999 becomes
			// +49301234,4711*,+49309999.
			Assert.Contains("calling tel:%2B49301234%2C4711*%2C%2B49309999 (+49301234,4711*,+49309999)", session.Do("pick +49 30 9999"));
			session.Do("back");

			// Turning forwarding back on disables the parallel call, so calling through the PBX
			// fails again.
			ChangeSettings(session, "tap 3");
			session.Do("tap 2");
			Assert.Contains(warning, session.Do("pick 0309999"));
		}
	}
}
