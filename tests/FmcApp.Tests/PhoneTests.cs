using Android.StandIn;
using Shared.Data;
using Shared.Utils;

namespace FmcApp.Tests
{
	/// <summary>
	/// The app on the stand-in phone, started through MainActivity as the phone starts it, driven by the user's commands; each test with its own data folder.
	/// </summary>
	[Collection("App")]
	public sealed class PhoneTests : IDisposable
	{
		readonly string m_data = Directory.CreateTempSubdirectory("phone-tests-").FullName;
		Phone m_phone;

		public void Dispose()
		{
			m_phone?.Stop();
			Directory.Delete(m_data, true);
		}

		Phone Start(string locale = "en-US", bool noDefaultDialer = false)
		{
			return m_phone = Phone.Start(new PhoneOptions { DataFolder = m_data, Locale = locale, NoDefaultDialer = noDefaultDialer });
		}

		// What a login leaves in the data folder (licence accepted, logged in, server and user); the login itself needs a PBX, which doesn't answer here (port 1).
		void PrepareLoggedIn()
		{
			var server = new ServerInfo { Host = "127.0.0.1", Port = 1, PbxName = "PBX", Folder = new RelativePath(m_data) };
			var user = new UserInfo(server) { UserName = "alice", Password = "secret1", SaveCredentials = true, Folder = server.Folder };
			server.Users.Add(user);
			server.User = user;
			var properties = new Dictionary<string, string> { ["LicenseAccepted"] = "", ["LoggedIn"] = "", ["Server"] = server.ToJson().ToString() };
			File.WriteAllText(Path.Combine(m_data, "properties.json"), System.Text.Json.JsonSerializer.Serialize(properties));
		}

		// Menu → Settings: parallel call to the mobile, call-through number and PIN; leaving the page keeps them.
		static void SetUpCallThrough(Phone phone)
		{
			phone.Do("menu");
			Assert.Contains("== Settings ==", phone.Do("tap 1"));
			Assert.Contains("[6] entry", phone.Do("tap 4"));
			phone.Do("type 2 01711234567");
			phone.Do("type 5 +49 30 1234");
			phone.Do("type 6 4711");
			Assert.Contains("Parallel Call: enabled, 01711234567", phone.Do("back"));
		}

		[Fact]
		public void FirstStartShowsTheLicence()
		{
			var screen = Start().Screen;

			Assert.StartsWith("== TAPI Mobile == [font OpenSans-Regular.ttf]", screen);
			Assert.Contains("Welcome to TAPI Mobile", screen);
			Assert.Contains("[1] button: Accept", screen);
		}

		[Fact]
		public void GermanPhoneShowsGermanTexts()
		{
			Assert.Contains("[1] button: Akzeptieren", Start("de-DE").Screen);
		}

		[Fact]
		public void DialingAsksForCallPhoneThenCallsThroughTheDefaultDialer()
		{
			PrepareLoggedIn();
			var phone = Start();
			SetUpCallThrough(phone);

			Assert.Contains("!! permission: allow TAPI Mobile to CALL_PHONE? [Allow] [Deny]", phone.Do("dial 0301234"));
			phone.Do("answer Allow");
			phone.Do("answer OK");
			Assert.Contains("calling tel:%2B49301234%2C4711*%2C0301234 (+49301234,4711*,0301234) with Phone", phone.Do("dial 0301234"));
			Assert.Equal("com.android.dialer", DeviceState.Started.Single().Package);
		}

		[Fact]
		public void WithoutDefaultDialerTheChooserLeavesOutTheAppsOwnPackages()
		{
			PrepareLoggedIn();
			var phone = Start(noDefaultDialer: true);
			SetUpCallThrough(phone);
			DeviceState.GrantedPermissions.Add(Android.Manifest.Permission.CallPhone);

			Assert.EndsWith("!! choose an app: [Phone] [Linphone]", phone.Do("dial 0301234"));
			Assert.Contains("with Linphone", phone.Do("answer Linphone"));
		}

		[Fact]
		public void PickedContactReachesTheApp()
		{
			PrepareLoggedIn();
			var phone = Start();
			SetUpCallThrough(phone);
			DeviceState.GrantedPermissions.Add(Android.Manifest.Permission.CallPhone);

			Assert.Contains("contact picker", phone.Do("tap 2"));
			Assert.Contains("(+49301234,4711*,0309999) with Phone", phone.Do("pick 0309999"));
		}
	}
}
