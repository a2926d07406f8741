/*
 * Drives CachedRequests, the request families' cache, against a PbxFixture running in the process.
 * Each test opens the requests over its own temporary folder and syncs with Update(all: true). It
 * then checks the PBX's state through m_pbx.Read and reopens the saved cache to check what was
 * persisted. RecordingSession sits between the requests and the fixture's session: it records
 * every command string and can make one change while a command is in flight. This lets the
 * expected command lists pin down where a change made during a send is placed. InitializeAsync
 * must run before Open, since the session comes from the started fixture. LibraryPlayAndViewTests
 * reuses a LibrarySyncTests instance only for that fixture and folder.
 */
using System.Net;
using System.Text;
using Android.StandIn;
using Shared.Api;
using Shared.Api.Requests.CallData;
using Shared.Api.Requests.FaxVoiceMail;
using Shared.Api.Requests.MsnCallForwarding;
using Shared.Api.Requests.SystemInfo;
using Shared.Data;
using Shared.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace FmcApp.Tests
{
	/// <summary>
	/// Every request family through CachedRequests against the stand-in PBX: synced, changed on the PBX, and loaded again from the saved cache.
	/// </summary>
	public sealed class LibrarySyncTests : IAsyncLifetime
	{
		/// <summary>
		/// Started in InitializeAsync and disposed before the folder is deleted.
		/// </summary>
		private readonly PbxFixture m_pbx = new PbxFixture();

		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets a fresh folder and starts
		/// with an empty cache.
		/// </summary>
		private readonly DirectoryInfo m_folder = Directory.CreateTempSubdirectory("library-sync-");

		public Task InitializeAsync() => m_pbx.InitializeAsync();

		public async Task DisposeAsync()
		{
			await m_pbx.DisposeAsync();
			// Recursive, so the message files that were downloaded into the cache folder go too.
			m_folder.Delete(true);
		}

		// The requests cached in the test's folder (loading what was saved there).
		internal CachedRequests Open(ISession session = null) => new CachedRequests(new RelativePath(m_folder.FullName)) { Session = session ?? m_pbx.CreateSession() };

		/// <summary>
		/// Saves, then opens a new CachedRequests over the same folder with a new fixture session,
		/// not the session the first instance used. Assertions on the result therefore see only
		/// what was written to disk.
		/// </summary>
		private CachedRequests Reload(CachedRequests requests)
		{
			requests.Save();
			return Open();
		}

		/// <summary>
		/// Fails the calling test unless the whole update reports success.
		/// </summary>
		internal static async Task Sync(CachedRequests requests) => Assert.True((await requests.Update(all: true)).Successful);

		[Fact]
		public async Task ReadOnlyFamiliesSyncAndLoadFromTheSavedCache()
		{
			var requests = Open();
			await Sync(requests);
			// The same assertions run on the synced instance and on one loaded back from the saved
			// cache.
			foreach (var r in new[] { requests, Reload(requests) })
			{
				Assert.Equal(("Office PBX", PbxType.COMpact5500R), (r.SystemInfoRequests.Info.PbxName.Value, r.SystemInfoRequests.Info.Type.Value));
				Assert.Equal("Line 2", r.SystemConnectionsRequests.Connections.ConnectionNames["2"]);
				Assert.Equal(new[] { 2, 3, 2 }, r.PhoneBookRequests.Categories.Select(c => c.Entries.Count()));
				var call = r.CallDataRequests.CallDataEntries.Single(c => c.Id == "2");
				Assert.Equal((CallDirection.Outgoing, "Eva Lang", "00:00:48"), (call.Direction.Value, call.Name.Value, call.Duration.Value));
				Assert.Equal((FaxVoiceMailStorageStatus.Available, "7360"), (r.FaxVoiceMailRequests.Info.Status.Value, r.FaxVoiceMailRequests.Info.FreeSpaceMB.Value));
			}
		}

		[Fact]
		public async Task SubscriberSetsAreMergedAndReplayedInOrder()
		{
			var session = new RecordingSession(m_pbx.CreateSession());
			var requests = Open(session);
			requests.SubscriberRequests.SetNoReplyForwarding(true, 30, "0309999");
			requests.SubscriberRequests.SetCallWaiting(false);
			requests.SubscriberRequests.SetCallProtection(true);
			requests.SubscriberRequests.SetNoReplyForwarding(null, null, "0308888");
			// set again while the first set is being sent: sent after the others, which are all sent
			session.Once("app_tn_set", () => requests.SubscriberRequests.SetCallWaiting(true));
			await Sync(requests);

			// The merged no-reply forwarding keeps enabled and 30 from the first call and takes
			// 0308888 from the second. It is expected third, after cw and dnd, where its second
			// call stands. The cw set made in the hook follows all of them, and the read-back
			// app_tn_get comes last.
			Assert.Equal(new[] { "app_tn_set?function=cw&switchOnOff=0", "app_tn_set?function=dnd&switchOnOff=1", "app_tn_set?function=cfnr&switchOnOff=1&number=0308888&cfnrTime=30", "app_tn_set?function=cw&switchOnOff=1", "app_tn_get" },
				session.Commands.Where(c => c.StartsWith("app_tn_")));
			var alice = m_pbx.Read(s => s.Users[0].Settings);
			// Cfnr.State 1 on the PBX side is what the reloaded cache reads as NoReply enabled.
			Assert.Equal((true, true, 1, "0308888", 30), (alice.Cw, alice.Dnd, alice.Cfnr.State, alice.Cfnr.Number, alice.CfnrTime));
			var settings = Reload(requests).SubscriberRequests.Settings;
			Assert.Equal((true, true, true, "0308888", 30), (settings.CallWaiting.Value, settings.CallProtection.Value, settings.Forwardings.NoReply.Enabled.Value, settings.Forwardings.NoReply.Number.Value, settings.NoReplyTimeout.Value));
		}

		[Fact]
		public async Task MsnForwardingOfAFailedSyncIsKeptForTheNextSync()
		{
			// The wrong password makes the update fail, and the forwarding must stay pending
			// rather than be dropped.
			var requests = Open(m_pbx.CreateSession("alice", "wrong"));
			requests.MsnCallForwardingRequests.SetForwarding("11", MsnCallForwardingType.Unconditional, true, "0171999");
			Assert.False((await requests.Update(all: true)).Successful);
			Assert.True(requests.MsnCallForwardingRequests.HasPendingRequests);

			// Saving with the request still pending lets a new instance, with valid credentials,
			// send it.
			requests.Save();
			var session = new RecordingSession(m_pbx.CreateSession());
			var retried = Open(session);
			retried.MsnCallForwardingRequests.SetForwarding("12", MsnCallForwardingType.Busy, true, "0172000");
			// set again while the first set is being sent: sent after the other one, which is sent too
			session.Once("app_msn_aws_set", () => retried.MsnCallForwardingRequests.SetForwarding("11", MsnCallForwardingType.Unconditional, true, "0171888"));
			await Sync(retried);
			Assert.False(retried.MsnCallForwardingRequests.HasPendingRequests);
			// The forwarding carried over from the failed sync (11) goes first, then 12, then the
			// change made during the first send. So 11 finally holds 0171888.
			Assert.Equal(new[] { "app_msn_aws_set?msnId=11&msnTyp=0&switchOnOff=1&ziel=0171999", "app_msn_aws_set?msnId=12&msnTyp=1&switchOnOff=1&ziel=0172000", "app_msn_aws_set?msnId=11&msnTyp=0&switchOnOff=1&ziel=0171888" },
				session.Commands.Where(c => c.StartsWith("app_msn_aws_set")));
			// The fixture's first two MSNs are read here as 11 and 12.
			var (unconditional, busy) = m_pbx.Read(s => (s.Msns[0].Unconditional, s.Msns[1].Busy));
			Assert.Equal((1, "0171888", 1, "0172000"), (unconditional.State, unconditional.Number, busy.State, busy.Number));
			var forwarding = Reload(retried).MsnCallForwardingRequests.Forwardings.Single(m => m.MsnId == "11").Forwardings[MsnCallForwardingType.Unconditional];
			Assert.Equal((true, "0171888"), (forwarding.Enabled.Value, forwarding.Number.Value));
		}

		[Fact]
		public async Task GroupLogInAndOutReachThePbx()
		{
			var session = new RecordingSession(m_pbx.CreateSession());
			var requests = Open(session);
			await Sync(requests);
			// The assertion below checks only the incoming state of the second group.
			requests.GroupRequests.SetGroupState("31", true, false);
			requests.GroupRequests.SetGroupState("32", true, null);
			// set again while the first set is being sent: sent after the other one, which is sent too
			session.Once("app_group_logchange", () => requests.GroupRequests.SetGroupState("31", false, true));
			await Sync(requests);

			// Group 31 ends with the hooked call's values (false, true), not the first call's
			// (true, false).
			Assert.Equal((false, true, true), m_pbx.Read(s => (s.Groups[0].Incoming, s.Groups[0].Outgoing, s.Groups[1].Incoming)));
			var group = Reload(requests).GroupRequests.Groups.Single(g => g.Id == "31");
			Assert.Equal((false, true), (group.Incomming.Value, group.Outgoing.Value));
		}

		[Fact]
		public async Task ConfigurationSwitchLeavesAutoswitchAndAutoswitchSwitchesAlone()
		{
			var requests = Open();
			await Sync(requests);
			// Only the configuration id is given; autoswitch, on in the fixture, must stay on.
			requests.ConfigurationRequests.SetConfiguration("2", null);
			await Sync(requests);
			Assert.Equal(("2", true), m_pbx.Read(s => (s.Configurations.Single(c => c.Current).Id, s.Autoswitch)));

			// Left pending before Reload, so the change must survive Save and be sent by the
			// loaded instance.
			requests.ConfigurationRequests.SetConfiguration(null, false);
			var loaded = Reload(requests);
			await Sync(loaded);
			Assert.Equal(("2", false), m_pbx.Read(s => (s.Configurations.Single(c => c.Current).Id, s.Autoswitch)));
			loaded = Reload(loaded);
			// In the loaded cache, the current configuration is the one whose Enabled is true.
			Assert.Equal("2", loaded.ConfigurationRequests.Configurations.Single(c => c.Enabled == true).Id.Value);
			Assert.False(loaded.ConfigurationRequests.Autoswitch);

			// autoswitch set while a switch is being sent: sent after it
			var session = new RecordingSession(m_pbx.CreateSession());
			var changed = Open(session);
			changed.ConfigurationRequests.SetConfiguration("3", null);
			// Turning autoswitch back on while the switch to 3 is in flight must not undo that
			// switch.
			session.Once("app_konfig_set", () => changed.ConfigurationRequests.SetConfiguration(null, true));
			await Sync(changed);
			Assert.Equal(("3", true), m_pbx.Read(s => (s.Configurations.Single(c => c.Current).Id, s.Autoswitch)));
		}

		[Fact]
		public async Task MessagesDownloadTheirFilesAndTheirChangesReplayInOrder()
		{
			var session = new RecordingSession(m_pbx.CreateSession());
			var requests = Open(session);
			await Sync(requests);
			// Message ids mapped to the local paths of their downloaded files.
			var files = requests.FaxVoiceMailRequests.MessageBoxes.SelectMany(b => b.Messages).ToDictionary(m => m.Id.Value, m => m.FilePath);
			// <box>/<date as yyyyMMddHHmmss>-<id>.wav|.pdf
			var folder = Path.Combine(m_folder.FullName, "FaxVoiceMailRequestsData");
			Assert.Equal(Path.Combine(folder, "21", "20250303172011-501.wav"), files["501"]);
			Assert.Equal(Path.Combine(folder, "22", "20250304100544-601.pdf"), files["601"]);
			// The first four bytes must be the WAV and PDF file signatures, RIFF and %PDF.
			Assert.Equal(("RIFF", "%PDF"), (Encoding.ASCII.GetString(File.ReadAllBytes(files["501"]), 0, 4), Encoding.ASCII.GetString(File.ReadAllBytes(files["601"]), 0, 4)));

			requests.FaxVoiceMailRequests.RequestSetMessageBox("21", false, true);
			requests.FaxVoiceMailRequests.RequestDeleteMessage("21", "502");
			requests.FaxVoiceMailRequests.RequestSetMessageNew("21", "501", false);
			// set again while the first set is being sent: sent after it, and the others are sent too
			session.Once("app_set_msg_state", () => requests.FaxVoiceMailRequests.RequestSetMessageNew("21", "501", true));
			// Drops the first sync's commands, so only this sync's commands are compared.
			session.Commands.Clear();
			await Sync(requests);

			// The hooked set goes out right after the first set of 501, ahead of the delete and
			// the box change, which are still sent.
			Assert.Equal(new[] { "app_set_msg_state?boxId=21&msgId=501&msgStatus=0", "app_set_msg_state?boxId=21&msgId=501&msgStatus=1", "app_delete_msg?boxId=21&msgId=502", "app_vmf_box_state?boxId=21&activate=0&permanent=1" },
				session.Commands.Where(c => c.StartsWith("app_set_msg_state") || c.StartsWith("app_delete_msg") || c.StartsWith("app_vmf_box_state")));
			Assert.Equal((true, false, false, true), m_pbx.Read(s => (s.Messages.Single(m => m.Id == "501").IsNew, s.Messages.Any(m => m.Id == "502"), s.Boxes[0].Active, s.Boxes[0].Permanent)));
			// Deleting a message on the PBX also removes its downloaded file.
			Assert.False(File.Exists(files["502"]));
			var box = Reload(requests).FaxVoiceMailRequests.MessageBoxes.Single(b => b.Id == "21");
			// After the delete, box 21 holds only 501, disabled but permanent as set.
			Assert.Equal((false, true, "501", true), (box.Enabled.Value, box.Permanent.Value, box.Messages.Single().Id.Value, box.Messages.Single().IsNew.Value));
		}

		[Fact]
		public async Task LocallyRemovedMessageStaysRemovedWhileThePbxKeepsIt()
		{
			var requests = Open();
			await Sync(requests);
			var file = requests.FaxVoiceMailRequests.MessageBoxes.SelectMany(b => b.Messages).Single(m => m.Id == "601").FilePath;
			// With onlyLocal, the message is dropped only from the cache; no delete is sent to the
			// PBX.
			requests.FaxVoiceMailRequests.RequestDeleteMessage("22", "601", onlyLocal: true);

			var loaded = Reload(requests);
			await Sync(loaded);
			Assert.True(m_pbx.Read(s => s.Messages.Any(m => m.Id == "601")));
			// The PBX still has 601, yet syncing does not bring it back into the cache.
			Assert.Empty(Reload(loaded).FaxVoiceMailRequests.MessageBoxes.Single(b => b.Id == "22").Messages);
			Assert.False(File.Exists(file));
		}

		// Forwards to a session and records the commands sent.
		private sealed class RecordingSession : ISession
		{
			private readonly ISession m_session;

			public RecordingSession(ISession session)
			{
				m_session = session;
			}

			public List<string> Commands { get; } = new List<string>();

			private Action<string> m_requested;

			/// <summary>
			/// The command is recorded before it is forwarded. The hook then runs after the request
			/// has started but before the caller gets it, so the change lands while the command is
			/// in flight.
			/// </summary>
			public SessionRequest<Stream> RequestAsync(string command)
			{
				Commands.Add(command);
				var request = m_session.RequestAsync(command);
				m_requested?.Invoke(command);
				return request;
			}

			// Makes a change once the next command starting with this text is sent, before its reply comes.
			public void Once(string command, Action change)
			{
				// Replaces any earlier hook, so only one change can be pending. The hook clears
				// itself before running the change, so commands that the change sends do not
				// trigger it again.
				m_requested = c =>
				{
					if (c.StartsWith(command))
					{
						m_requested = null;
						change();
					}
				};
			}

			public Task Close(bool cancel) => m_session.Close(cancel);
		}
	}

	/// <summary>
	/// Downloaded messages played through AudioPlayer and shown through PDFWebView and its renderer on the Android stand-in.
	/// </summary>
	[Collection("App")]
	public sealed class LibraryPlayAndViewTests : IAsyncLifetime
	{
		/// <summary>
		/// Supplies the fixture and cache folder; both lifecycle calls are forwarded to it.
		/// </summary>
		private readonly LibrarySyncTests m_library = new LibrarySyncTests();

		public Task InitializeAsync() => m_library.InitializeAsync();

		public Task DisposeAsync() => m_library.DisposeAsync();

		[Fact]
		public async Task DownloadedVoicemailPlaysAndFaxShowsInThePdfViewer()
		{
			var requests = m_library.Open();
			await LibrarySyncTests.Sync(requests);
			var files = requests.FaxVoiceMailRequests.MessageBoxes.SelectMany(b => b.Messages).ToDictionary(m => m.Id.Value, m => m.FilePath);

			using var player = new AudioPlayer(new Android.App.Application());
			Assert.True(player.Load(files["501"]));
			player.Play();
			Assert.True(player.Playing);
			Assert.Equal(files["501"], DeviceState.Players.Last().DataSource.ToString());

			var view = new PDFWebView { Uri = files["601"] };
			// Showing the page is what creates the renderer that Platform.GetRenderer returns for
			// the view.
			new PbxSync.Program.Viewer().Show(new ContentPage { Content = view });
			var control = ((WebViewRenderer)Platform.GetRenderer(view)).Control;
			// The fax opens in the bundled pdf.js viewer, with the file URL of the local path
			// URL-encoded into its file parameter.
			Assert.Equal("file:///android_asset/pdfjs/web/viewer.html?file=file:///" + WebUtility.UrlEncode(files["601"]), control.Url);
			Assert.True(control.Settings.AllowUniversalAccessFromFileURLs);
		}
	}
}
