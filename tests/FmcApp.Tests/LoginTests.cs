using System.Net.Sockets;
using Pbx;

namespace FmcApp.Tests
{
	/// <summary>
	/// Search, connect and login from the stand-in phone against the stand-in PBX in the test process, with their warnings.
	/// </summary>
	[Collection("App")]
	public sealed class LoginTests
	{
		[Fact]
		public void SearchConnectAndLoginReachTheMainPage()
		{
			using var session = PhoneSession.Start();
			Assert.StartsWith("== TAPI Mobile == [font OpenSans-Regular.ttf]\nWelcome to TAPI Mobile", session.Screen);
			Assert.Contains("[1] button: Accept", session.Screen);

			session.Do("tap 1");
			// The search fills in the loopback address; the port must be typed in because the
			// fixture listens on its own port.
			Assert.Contains("[1] entry: 127.0.0.1", session.WaitFor("button: Connect"));
			session.Do($"type 2 {session.Pbx.Port}");
			session.Do("tap 4");
			// On the first connection, the PBX's certificate is not yet known, so the app asks.
			Assert.Contains("!! alert: Warning: The certificate of the server is invalid. [OK] [Cancel]", session.WaitFor("!! alert"));
			session.Do("answer OK");
			session.WaitFor("Connecting to Office PBX...");
			session.Do("type 1 alice");
			session.Do("type 2 secret1");
			session.Do("tap 4");
			var main = session.WaitFor("User: alice");
			Assert.Contains("Call Forwarding: disabled", main);
			var properties = Path.Combine(session.DataFolder, "properties.json");
			// Accepting the certificate must write its hash to properties.json. The file is polled
			// for up to 5 seconds rather than checked once.
			Assert.True(SpinWait.SpinUntil(() => File.Exists(properties) && File.ReadAllText(properties).Contains(session.Pbx.CertificateHash), 5000), "certificate pinned");
		}

		[Fact]
		public void RefusedCertificateFailsTheConnection()
		{
			using var session = PhoneSession.Start();
			session.Do("tap 1");
			session.WaitFor("button: Connect");
			session.Do($"type 2 {session.Pbx.Port}");
			session.Do("tap 4");
			session.WaitFor("The certificate of the server is invalid.");

			// Refusing makes the connection fail. Because nothing was pinned, the next Connect
			// asks about the certificate again.
			session.Do("answer Cancel");
			Assert.Contains("!! alert: Warning: Connection failed [OK]", session.WaitFor("!! alert"));
			session.Do("answer OK");
			session.Do("tap 4");
			session.WaitFor("The certificate of the server is invalid.");
			session.Do("answer OK");
			session.WaitFor("Connecting to Office PBX...");
		}

		[Fact]
		public void WrongPasswordShowsTheWarning()
		{
			using var session = PhoneSession.Start();

			Assert.Contains("your credentials are not correct. [OK]", session.LogIn("alice", "wrong"));
		}

		[Fact]
		public void OnlyOutdatedFirmwareShowsItsWarning()
		{
			using (var session = PhoneSession.Start(new PbxOptions { Port = 0, SearchPort = 0, Firmware = "Version 6.8A - Build 000" }))
			{
				Assert.Contains("!! alert: Warning: Your TK-Anlage is running an outdated software v6.8A. The Fixed Mobile Convergence support will work properly starting with v7.1A. [OK]", session.LogIn());
			}

			// a later firmware with a two-digit major version: no warning, and the parallel call's "2" of the FMC firmware reads as enabled
			using (var session = PhoneSession.Start(new PbxOptions { Port = 0, SearchPort = 0, Firmware = "Version 10.0A - Build 001" }))
			{
				// Parallel call state 2 is set on the PBX; the app must show it as enabled.
				session.Pbx.Change(s => s.Users.Single(u => u.Name == "alice").Settings.Par = new PbxForwarding { State = 2, Number = "01701234567" });
				Assert.Contains("User: alice", session.LogIn());
				Assert.Contains("Parallel Call: enabled, 01701234567", session.Synchronized());
			}
		}

		[Fact]
		public void SearchAgainAndAddressWarnings()
		{
			// A UDP socket on a free loopback port that never answers, so the search pointed at it
			// finds no PBX.
			using var silent = new UdpClient(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 0));
			using var session = PhoneSession.Start();
			Environment.SetEnvironmentVariable("FMC_PBX_FINDER", $"127.0.0.1:{((System.Net.IPEndPoint)silent.Client.LocalEndPoint).Port}");

			session.Do("tap 1");
			var screen = session.WaitFor("button: Connect");
			Assert.Contains("No PBX found", screen);
			Assert.Contains("[1] entry: (empty)", screen);
			Assert.Contains("!! alert: Warning: You need a valid IP or FQDN address. [OK]", session.Do("tap 4"));
			session.Do("answer OK");
			// 99999 lies outside 1–65535, so the port warning is expected.
			session.Do("type 2 99999");
			Assert.Contains("!! alert: Warning: You need a valid port value within the range 1-65535. [OK]", session.Do("tap 4"));
			session.Do("answer OK");

			// Points the search at the fixture's search port before searching again.
			Environment.SetEnvironmentVariable("FMC_PBX_FINDER", $"127.0.0.1:{session.Pbx.SearchPort}");
			session.Do("tap 3");
			screen = session.Until(s => s.Contains("entry: 127.0.0.1"), "the found PBX");
			Assert.DoesNotContain("No PBX found", screen);
		}
	}
}
