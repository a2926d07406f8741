// The library's short example: syncs every request family of a PBX through CachedRequests, queues changes, plays a voicemail and shows a fax.
using System.Net;
using System.Security.Cryptography.X509Certificates;
using Shared.Api;
using Shared.Api.Requests.FaxVoiceMail;
using Shared.Api.Requests.MsnCallForwarding;
using Shared.Data;
using Shared.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace PbxSync
{
	/// <summary>
	/// Runs one pass per call: parse the arguments, sync once, queue the changes and sync again,
	/// then run the show actions and save the cache. The exit code is 0 after a full sync, 1 if a
	/// sync failed and 2 for arguments that can't be used.
	/// </summary>
	internal static class Program
	{
		/// <summary>
		/// Printed after an unknown action or an unusable HOST or PORT; it lists the forms that
		/// ParseAction accepts.
		/// </summary>
		private const string Usage = @"Usage: PbxSync HOST PORT USER PASSWORD [--trust SHA1] [--data DIR] [ACTION...]
Actions (on|off may be 1|0):
  group:ID:in|out|both:on|off          log in to / out of a group
  config:ID                            switch to a configuration
  autoswitch:on|off                    switch configurations automatically
  msn:ID:TYPE:on|off[:NUMBER]          MSN forwarding, TYPE unconditional|busy|noreply
  new:BOX:MSG  read:BOX:MSG            mark a message new / read
  delete:BOX:MSG                       delete a message on the PBX
  delete-local:BOX:MSG                 remove a message only here
  box:ID:on|off[:permanent|temporary]  a box's state
  callwaiting:on|off  protection:on|off
  noreply:on|off[:NUMBER[:SECONDS]]    no-reply forwarding and its delay
  play:BOX:MSG  view:BOX:MSG           play a voicemail / show a fax";

		/// <summary>The SHA-1 hash of the certificate to trust: given by --trust or accepted by the user.</summary>
		private static string m_trusted;

		/// <summary>
		/// False once --trust is given: Trust then refuses any other certificate instead of asking.
		/// </summary>
		private static bool m_ask = true;

		private static async Task<int> Main(string[] args)
		{
			var data = "pbxsync-data";
			var positional = new List<string>();
			for (var i = 0; i < args.Length; i++)
			{
				// --trust and --data take the next argument; given as the last argument, such a
				// flag has nothing to take and is kept as a positional word.
				if (args[i] is "--trust" or "--data" && i + 1 < args.Length)
				{
					if (args[i] == "--trust")
					{
						m_trusted = args[++i];
						m_ask = false;
					}
					else
					{
						data = args[++i];
					}
				}
				else
				{
					positional.Add(args[i]);
				}
			}
			// The first four positionals are HOST, PORT, USER and PASSWORD, and every later one is
			// an action. Actions are parsed now, so a bad one stops the run before any connection
			// is made.
			var actions = positional.Skip(4).Select(a => (Text: a, Action: ParseAction(a))).ToList();
			// ParseAction marks an action it doesn't understand with a null Run. If all are
			// understood, FirstOrDefault yields the default tuple, whose Text is null.
			var bad = actions.FirstOrDefault(a => a.Action.Run == null).Text;
			// There is no URI when fewer than four positionals are given, when PORT is not an
			// integer (e.g. "80a"), or when ServerInfo.TryGetUri gives none.
			var uri = positional.Count >= 4 && int.TryParse(positional[1], out var port) ? ServerInfo.TryGetUri(positional[0], port) : null;
			if (uri == null || bad != null)
			{
				Console.Error.WriteLine((bad != null ? $"Unknown action: {bad}\n" : "") + Usage);
				// Exit code 2: the arguments are not usable, and no folder or connection has been
				// touched yet.
				return 2;
			}

			var folder = Path.GetFullPath(data);
			var requests = new CachedRequests(new RelativePath(folder));
			// The cache is printed only when the folder already holds files, so a first run with a
			// new folder prints nothing here.
			if (Directory.Exists(folder) && Directory.EnumerateFiles(folder).Any())
			{
				Console.WriteLine($"Loaded the cache in {folder}:");
				Print(requests);
			}
			// The session is set only after the cached state is printed. Each certificate check
			// runs Trust synchronously and wraps its answer in a completed task.
			requests.Session = new Session(uri, new NetworkCredential(positional[2], positional[3]), c => Task.FromResult(Trust(c)));

			var changes = actions.Where(a => a.Action.Change).ToList();
			// Changes are queued only after a successful first sync, so they act on the PBX's
			// current state, and a second sync sends them; if the first sync fails, nothing is
			// queued.
			var synced = await SyncAsync(requests);
			if (synced && changes.Count > 0)
			{
				foreach (var change in changes)
				{
					// Changes run in command-line order; the following SyncAsync sends what they
					// queued.
					change.Action.Run(requests);
					Console.WriteLine($"Queued {change.Text}");
				}
				synced = await SyncAsync(requests);
			}
			if (synced)
			{
				// Play and view actions run only after every sync has succeeded, so they read the
				// freshly synced messages and files.
				foreach (var show in actions.Where(a => !a.Action.Change))
				{
					show.Action.Run(requests);
				}
			}
			// The cache is saved even when a sync failed, keeping what was loaded or synced so
			// far.
			requests.Save();
			Console.WriteLine($"Saved the cache in {folder}");
			return synced ? 0 : 1;
		}

		/// <summary>
		/// A certificate whose SHA-1 hash equals m_trusted, ignoring case, passes. Otherwise it is
		/// refused at once after --trust, or the user is asked; an accepted hash is kept in
		/// m_trusted, so later checks in this run pass without asking.
		/// </summary>
		private static bool Trust(X509Certificate certificate)
		{
			var hash = certificate.GetCertHashString();
			if (string.Equals(hash, m_trusted, StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
			Console.Write($"The PBX's certificate is not trusted, SHA-1 {hash}. ");
			if (!m_ask)
			{
				Console.WriteLine("It is not the one given by --trust: refused.");
				return false;
			}
			Console.Write("Trust it? [y/n] ");
			// At end of input ReadLine returns null, which counts as no; only y or yes, in any
			// case and with spaces trimmed, accept.
			var yes = Console.ReadLine()?.Trim().ToLowerInvariant() is "y" or "yes";
			// With redirected input no terminal echoes the answer, so it is written out to
			// complete the prompt line.
			if (Console.IsInputRedirected)
			{
				Console.WriteLine(yes ? "y" : "n");
			}
			// A refusal leaves m_trusted as it was.
			m_trusted = yes ? hash : m_trusted;
			return yes;
		}

		/// <summary>
		/// Updates every request family from the PBX through the session. On success it prints the
		/// whole synced state, on failure a single error line, and it returns which of the two
		/// happened.
		/// </summary>
		private static async Task<bool> SyncAsync(CachedRequests requests)
		{
			var response = await requests.Update(all: true);
			if (!response.Successful)
			{
				Console.Error.WriteLine("Sync failed: wrong user or password, untrusted certificate, or the PBX can't be reached.");
				return false;
			}
			Console.WriteLine("Synced:");
			Print(requests);
			return true;
		}

		/// <summary>Returns what an action does (Change: queues a change to sync), or no Run if the action is not understood.</summary>
		private static (bool Change, Action<CachedRequests> Run) ParseAction(string text)
		{
			// Parts are split at every colon: e.g. "msn:3:busy:on:0301234" gives five.
			var p = text.Split(':');
			// At yields null past the last part, which the optional trailing parts rely on.
			string At(int i) => i < p.Length ? p[i] : null;
			// Anything other than on, 1, off or 0 throws FormatException, which is caught below,
			// so the action counts as not understood.
			bool On(int i) => At(i) switch { "on" or "1" => true, "off" or "0" => false, _ => throw new FormatException() };
			try
			{
				// Cases match the name and the part count together, so a known name with the wrong
				// count ends at the default result. Every value is parsed here, outside the
				// lambda, so errors show up at startup.
				switch (p[0], p.Length)
				{
					// "in" sets only the first state, "out" only the second, and "both" sets both:
					// "group:5:out:on" calls SetGroupState("5", null, true).
					case ("group", 4) when p[2] is "in" or "out" or "both":
						var login = On(3);
						return (true, r => r.GroupRequests.SetGroupState(p[1], p[2] != "out" ? login : null, p[2] != "in" ? login : null));
					case ("config", 2):
						// Switching configuration leaves autoswitch unset (null), and the
						// autoswitch action below leaves the configuration unset.
						return (true, r => r.ConfigurationRequests.SetConfiguration(p[1], null));
					case ("autoswitch", 2):
						var autoswitch = On(1);
						return (true, r => r.ConfigurationRequests.SetConfiguration(null, autoswitch));
					case ("msn", 4 or 5):
						var type = p[2] switch { "unconditional" => MsnCallForwardingType.Unconditional, "busy" => MsnCallForwardingType.Busy, "noreply" => MsnCallForwardingType.NoReply, _ => throw new FormatException() };
						var forward = On(3);
						// At(4) is null when no NUMBER is given.
						return (true, r => r.MsnCallForwardingRequests.SetForwarding(p[1], type, forward, At(4)));
					case ("new" or "read", 3):
						// "read" passes false.
						return (true, r => r.FaxVoiceMailRequests.RequestSetMessageNew(p[1], p[2], p[0] == "new"));
					case ("delete" or "delete-local", 3):
						// The last argument is true only for delete-local.
						return (true, r => r.FaxVoiceMailRequests.RequestDeleteMessage(p[1], p[2], p[0] == "delete-local"));
					case ("box", 3 or 4):
						var active = On(2);
						// The mode is optional; null means it is decided when the action runs.
						var permanent = At(3) switch { null => (bool?)null, "permanent" => true, "temporary" => false, _ => throw new FormatException() };
						// Without a mode, the box keeps the permanent flag it has in the cache at
						// run time (after the first sync), or false if no box has that id.
						return (true, r => r.FaxVoiceMailRequests.RequestSetMessageBox(p[1], active,
							permanent ?? r.FaxVoiceMailRequests.MessageBoxes.FirstOrDefault(b => b.Id == p[1])?.Permanent.Value ?? false));
					case ("callwaiting", 2):
						var waiting = On(1);
						return (true, r => r.SubscriberRequests.SetCallWaiting(waiting));
					case ("protection", 2):
						var protection = On(1);
						return (true, r => r.SubscriberRequests.SetCallProtection(protection));
					case ("noreply", >= 2 and <= 4):
						var noReply = On(1);
						// "noreply:on:0301:20" gives number 0301 and delay 20, while "noreply:on"
						// gives neither. A SECONDS value that is not an int throws FormatException
						// or OverflowException, and both are caught.
						var delay = At(3) is string seconds ? int.Parse(seconds) : (int?)null;
						return (true, r => r.SubscriberRequests.SetNoReplyForwarding(noReply, delay, At(2)));
					case ("play" or "view", 3):
						// Not a change, so Main runs it only after the syncs.
						return (false, r => Show(r, p[1], p[2], p[0] == "play"));
				}
			}
			catch (Exception e) when (e is FormatException or OverflowException)
			{
				// Not understood
			}
			// default is (false, null), whose null Run marks the text as not understood; unknown
			// names end here too.
			return default;
		}

		/// <summary>
		/// Finds the message by box id and message id across all cached boxes. It also needs the
		/// message's file on disk and a type that fits the action (voicemail for play, fax for
		/// view); otherwise it only prints that nothing fitting was downloaded.
		/// </summary>
		private static void Show(CachedRequests requests, string boxId, string messageId, bool play)
		{
			var message = requests.FaxVoiceMailRequests.MessageBoxes.SelectMany(b => b.Messages).FirstOrDefault(m => m.BoxId == boxId && m.Id == messageId);
			if (message == null || !File.Exists(message.FilePath) || message.Type != (play ? MessageType.Voicemail : MessageType.Fax))
			{
				Console.WriteLine($"No downloaded {(play ? "voicemail" : "fax")} {messageId} in box {boxId}");
				return;
			}
			if (play)
			{
				// The player is disposed when Show returns; the printed line reports whether the
				// file loaded and whether playback is on.
				using var player = new AudioPlayer(new Android.App.Application());
				var loaded = player.Load(message.FilePath);
				if (loaded)
				{
					player.Play();
				}
				Console.WriteLine($"AudioPlayer: {(loaded ? "loaded" : "could not load")} {message.FileName}, playing {(player.Playing ? "on" : "off")}");
				return;
			}
			// The fax's file path goes in as Uri. After Viewer loads the page, the renderer
			// registered for PDFWebView is looked up to report what its control loaded.
			var view = new PDFWebView { Uri = message.FilePath };
			new Viewer().Show(new ContentPage { Title = message.FileName, Content = view });
			// Null if the view has no renderer or its renderer is not a WebViewRenderer.
			var control = (Platform.GetRenderer(view) as WebViewRenderer)?.Control;
			Console.WriteLine($"PDFWebView: {(control == null ? "no renderer" : "its renderer loaded " + control.Url)}");
		}

		// The activity that shows a fax: Xamarin.Forms on the Android stand-in, whose renderers follow the pages shown.
		internal sealed class Viewer : FormsAppCompatActivity
		{
			/// <summary>
			/// Forms.Init has to run before LoadApplication, which makes the given page the app's
			/// main page.
			/// </summary>
			public void Show(Page page)
			{
				Forms.Init(this, null, GetType().Assembly);
				LoadApplication(new Xamarin.Forms.Application { MainPage = page });
			}
		}

		/// <summary>
		/// Prints the cached state, one or more lines per request family; S renders every optional
		/// value, so unset ones appear as "-".
		/// </summary>
		private static void Print(CachedRequests r)
		{
			var info = r.SystemInfoRequests.Info;
			Console.WriteLine($"  System: {S(info.PbxName)}, {S(info.Type)}, {S(info.Version)}, serial {S(info.Serial)}, MAC {S(info.Mac)}");
			Console.WriteLine("  Lines: " + string.Join(", ", r.SystemConnectionsRequests.Connections.ConnectionNames.Select(l => $"{l.Key} {l.Value}")));
			var categories = r.PhoneBookRequests.Categories.ToList();
			// The entry count is summed over all categories.
			Console.WriteLine($"  Phone book: {categories.Count} categories, {categories.Sum(c => c.Entries.Count())} entries");
			var settings = r.SubscriberRequests.Settings;
			Console.WriteLine($"  Subscriber: call waiting {S(settings.CallWaiting)}, call protection {S(settings.CallProtection)}, no-reply delay {S(settings.NoReplyTimeout)} s, forwardings "
				+ string.Join(", ", settings.Forwardings.Select(f => $"{f.Key} {S(f.Value.Enabled)} {S(f.Value.Number)}")));
			foreach (var msn in r.MsnCallForwardingRequests.Forwardings)
			{
				Console.WriteLine($"  MSN {S(msn.MsnId)} {S(msn.Name)} {S(msn.Number)} (line {S(msn.AmtId)}): " + string.Join(", ", msn.Forwardings.Select(f => $"{f.Key} {S(f.Value.Enabled)} {S(f.Value.Number)}")));
			}
			foreach (var call in r.CallDataRequests.CallDataEntries)
			{
				Console.WriteLine($"  Call {S(call.Id)} {S(call.Direction)} {S(call.Date)} {S(call.Time)} {S(call.Name)} {S(call.CallNumber)}, {S(call.Duration)}, MSN {S(call.Msn)}");
			}
			var storage = r.FaxVoiceMailRequests.Info;
			Console.WriteLine($"  Storage: {S(storage.Type)} {S(storage.Status)}, {S(storage.FreeSpaceMB)} of {S(storage.TotalSpaceMB)} MB free, read-only {S(storage.Readonly)}");
			foreach (var box in r.FaxVoiceMailRequests.MessageBoxes)
			{
				Console.WriteLine($"  Box {S(box.Id)} {S(box.Name)} ({S(box.Type)}): active {S(box.Enabled)}, permanent {S(box.Permanent)}");
				foreach (var m in box.Messages)
				{
					// Gives the size of a downloaded file, or "not downloaded" when none is on
					// disk.
					var file = File.Exists(m.FilePath) ? $"{m.FileName} ({new FileInfo(m.FilePath).Length} bytes)" : "not downloaded";
					// An unset IsNew prints as read, since only true counts as new.
					Console.WriteLine($"    Message {S(m.Id)} {(m.IsNew == true ? "new" : "read")}, {S(m.DateString)} {S(m.TimeString)} from {S(m.CallerName)} {S(m.CallerNumber)}, length {S(m.Length)}, file {file}");
				}
			}
			foreach (var group in r.GroupRequests.Groups)
			{
				Console.WriteLine($"  Group {S(group.Id)} {S(group.Name)} ({S(group.Number)}): incoming {S(group.Incomming)}, outgoing {S(group.Outgoing)}");
			}
			var configurations = r.ConfigurationRequests;
			// The configuration whose Enabled is true is marked as current.
			Console.WriteLine("  Configurations: " + string.Join(", ", configurations.Configurations.Select(c => $"{S(c.Id)} {S(c.Name)}{(c.Enabled == true ? " (current)" : "")}"))
				+ $"; autoswitch {S<bool>(configurations.Autoswitch)}");
			// Only these four families are checked for pending changes, and the line appears only
			// when at least one of them has some.
			var pending = new (string Name, bool Pending)[] { ("MSN", r.MsnCallForwardingRequests.HasPendingRequests), ("subscriber", r.SubscriberRequests.HasPendingRequests), ("configuration", r.ConfigurationRequests.HasPendingRequests), ("group", r.GroupRequests.HasPendingRequests) };
			if (pending.Any(p => p.Pending))
			{
				Console.WriteLine("  Pending changes: " + string.Join(", ", pending.Where(p => p.Pending).Select(p => p.Name)));
			}
		}

		/// <summary>A value as text: on/off for flags, "-" if unset.</summary>
		private static string S<T>(Optional<T> value) => !value.IsSet ? "-" : value.Value is bool flag ? (flag ? "on" : "off") : Convert.ToString(value.Value);
	}
}
