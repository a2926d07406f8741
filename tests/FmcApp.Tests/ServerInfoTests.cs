using Shared.Data;
using Shared.Utils;

namespace FmcApp.Tests
{
	public class ServerInfoTests
	{
		[Fact]
		public void SavedServerLoadsBackWithEncryptedPasswordAndPin()
		{
			var server = new ServerInfo { Host = "127.0.0.1", Port = 8443, PbxName = "PBX", Folder = new RelativePath("work") };
			var user = new UserInfo(server) { UserName = "alice", Password = "Secret-Pass1", Pin = "4711", CallThroughNumber = "+49 30 1234", SaveCredentials = true, Folder = server.Folder };
			server.Users.Add(user);
			server.User = user;

			var text = server.ToJson().ToString();
			Assert.DoesNotContain("Secret-Pass1", text);
			Assert.DoesNotContain("4711", text);

			var loaded = ServerInfo.FromJson((System.Json.JsonObject)System.Json.JsonValue.Parse(text), "work");
			Assert.Equal("127.0.0.1", loaded.Host);
			Assert.Equal(8443, loaded.Port);
			Assert.Equal("alice", loaded.User.UserName);
			Assert.Equal("Secret-Pass1", loaded.User.Password);
			Assert.Equal("4711", loaded.User.Pin);
			Assert.True(loaded.User.SaveCredentials);
		}

		[Fact]
		public void CallThroughDialsNormalizedNumbersWithPin()
		{
			var user = new UserInfo(new ServerInfo()) { CallThroughNumber = "+49 (30) 1234-56", Pin = "4711" };
			Assert.Equal("+4930123456,4711*,017155566", user.TryGetCallThrough("0171 / 555 66"));

			user.Pin = null;
			Assert.Null(user.TryGetCallThrough("0171 / 555 66"));
		}
	}
}
