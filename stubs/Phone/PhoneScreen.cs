// Stand-in for the phone (Android's part): the screen as text.
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.StandIn;

namespace Android.StandIn
{
	public sealed partial class Phone
	{
		const int LabelLines = 3;
		const int LineLength = 160;

		// The screen: another app in front, else the app's visible page (title, numbered interactive items), its dialogs and the prompts over it.
		(string Text, List<ScreenItem> Items) Render()
		{
			Update();
			var text = new StringBuilder();
			var numbered = new List<ScreenItem>();
			if (m_front != null)
				text.AppendLine(m_front);
			else
			{
				var (title, font, items) = MainThread.Invoke(() =>
				{
					var page = Host.VisiblePage;
					var font = page?.Parent is NavigationPage navigation ? Renderers.TitleFont(navigation) : null;
					return (page?.Title, font, Host.Screen(page));
				});
				text.AppendLine("== " + title + " ==" + (font != null ? " [font " + font + "]" : ""));
				foreach (var item in items)
				{
					// Images that cannot be tapped are left off this text screen, though a real
					// Android screen draws them.
					if (item.Kind == "Image" && !item.Tappable)
						continue;
					var line = new string(' ', 2 * item.Depth);
					if (item.Tappable || item.Kind == "Entry")
					{
						numbered.Add(item);
						line += "[" + numbered.Count + "] ";
					}
					line += item.Kind switch
					{
						"Label" => Cut(item.Text),
						"Busy" => "(busy)",
						"Entry" when item.Text == "" => "entry: (empty)",
						_ => item.Kind.ToLowerInvariant() + ": " + Cut(item.Text)
					};
					text.AppendLine(line);
				}
				foreach (var dialog in Host.Dialogs)
					text.AppendLine("!! " + (dialog.IsActionSheet ? "action sheet: " : "alert: ") + Cut(string.Join(": ", new[] { dialog.Title, dialog.Message }.Where(t => !string.IsNullOrEmpty(t))))
						+ " " + Buttons(dialog.Buttons));
			}
			var request = DeviceState.PermissionRequest;
			if (request != null)
				text.AppendLine("!! permission: allow " + m_appLabel + " to " + string.Join(", ", request.Permissions.Select(p => p.Replace("android.permission.", ""))) + "? " + Buttons(new[] { "Allow", "Deny" }));
			if (m_chooser != null)
				text.AppendLine("!! choose an app: " + Buttons(Choices(m_chooser).Select(Label)));
			return (text.ToString().TrimEnd(), numbered);
		}

		static string Buttons(IEnumerable<string> buttons)
		{
			return string.Concat(buttons.Select(b => "[" + b + "] ")).TrimEnd();
		}

		// Long texts (the licence) shortened to a few lines.
		static string Cut(string text)
		{
			var lines = (text ?? "").Split('\n').Select(l => l.TrimEnd()).Where(l => l != "").Select(l => l.Length > LineLength ? l.Substring(0, LineLength) + "…" : l).ToList();
			var shown = string.Join("\n", lines.Take(LabelLines));
			return lines.Count > LabelLines ? shown + "\n… (" + (lines.Count - LabelLines) + " more lines)" : shown;
		}
	}
}
