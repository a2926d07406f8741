// Stand-in for Xamarin.Forms: what the platform (Android stand-in, phone, tests) does with the app; host side, not part of Xamarin.Forms.
using System.Windows.Input;

namespace Xamarin.Forms.StandIn
{
	/// <summary>The app's data folder, its dialogs, its screen and the user's touches. Members that touch elements run on the main thread.</summary>
	public static class Host
	{
		static readonly List<Dialog> s_dialogs = new List<Dialog>();

		/// <summary>The folder whose properties.json holds <see cref="Application.Properties"/>; set it before the app is created (null: not kept).</summary>
		public static string DataFolder { get; set; }

		/// <summary>Raised on the main thread after a page's OnAppearing (a navigation or master-detail page, then the page it shows).</summary>
		public static event Action<Page> PageAppeared;

		/// <summary>The open dialogs, oldest first.</summary>
		public static IReadOnlyList<Dialog> Dialogs
		{
			get
			{
				lock (s_dialogs)
					return s_dialogs.ToList();
			}
		}

		/// <summary>The page the user sees: the top modal page, else the main page; inside it the menu (when presented) or the detail, a navigation page's current page.</summary>
		public static Page VisiblePage => MainThread.Invoke(() =>
		{
			var page = NavigationProxy.Top;
			while (true)
			{
				if (page is NavigationPage navigation)
					page = navigation.CurrentPage;
				else if (page is MasterDetailPage masterDetail)
					page = masterDetail.IsPresented ? masterDetail.Master : masterDetail.Detail;
				else
					return page;
			}
		});

		/// <summary>Makes <paramref name="app"/> current and starts it: OnStart, its main page appears.</summary>
		public static void Start(Application app)
		{
			MainThread.Invoke(() =>
			{
				Application.Current = app;
				app.SendStart();
				app.MainPage?.SendAppearing();
			});
		}

		/// <summary>The app goes to the background: OnSleep.</summary>
		public static void Sleep()
		{
			MainThread.Invoke(() => Application.Current?.SendSleep());
		}

		/// <summary>The app comes back from the background: OnResume (only after <see cref="Sleep"/>).</summary>
		public static void Resume()
		{
			MainThread.Invoke(() => Application.Current?.SendResume());
		}

		/// <summary>The hardware back button: closes a dialog, else the top modal page or the main page handles it (popping a page).
		/// False when nothing handled it: the app then goes to the background.</summary>
		public static bool Back()
		{
			var dialog = Dialogs.LastOrDefault();
			if (dialog != null)
			{
				dialog.Answer(null);
				return true;
			}
			return MainThread.Invoke(() =>
			{
				var modal = NavigationProxy.Modals.LastOrDefault();
				if (modal == null)
					return Application.Current?.MainPage?.SendBackButtonPressed() ?? false;
				if (!modal.SendBackButtonPressed())
					modal.Navigation.PopModalAsync();
				return true;
			});
		}

		/// <summary>Taps the element: a button (if enabled and its command can execute), a toolbar item, a switch (toggles it),
		/// a list row (a cell: ItemSelected and ItemTapped), a view with a tap gesture. False when the tap did nothing.</summary>
		public static bool Tap(Element element)
		{
			return MainThread.Invoke(() =>
			{
				switch (element)
				{
					case Button button when button.CanPress:
						button.Command?.Execute(null);
						return true;
					case MenuItem item:
						return Run(item.Command);
					case Switch toggle when toggle.IsEnabled:
						toggle.IsToggled = !toggle.IsToggled;
						return true;
					case Cell cell when cell.Parent is ListView list:
						list.TapRow(cell);
						return true;
					case View view when view.IsEnabled:
						return view.GestureRecognizers.OfType<TapGestureRecognizer>().Any(gesture => Run(gesture.Command));
					default:
						return false;
				}
			});
		}

		/// <summary>Types <paramref name="text"/> into the entry (replacing its text); false when it is disabled.</summary>
		public static bool Type(Entry entry, string text)
		{
			return MainThread.Invoke(() =>
			{
				if (!entry.IsEnabled)
					return false;
				entry.Text = text;
				return true;
			});
		}

		/// <summary>What the page (default: <see cref="VisiblePage"/>) shows, in order: its toolbar items, then each visible label, entry, switch,
		/// button, image, running activity indicator and list row (with the entries, switches, buttons and images inside the row).</summary>
		public static IReadOnlyList<ScreenItem> Screen(Page page = null)
		{
			return MainThread.Invoke(() =>
			{
				var items = new List<ScreenItem>();
				page ??= VisiblePage;
				if (page != null)
				{
					foreach (var item in page.ToolbarItems)
						items.Add(new ScreenItem(item, 0, "Toolbar", item.Text ?? item.Icon?.File, item.Command != null));
					Walk(page, 0, items);
				}
				return items;
			});
		}

		/// <summary>The element and all the elements it holds, at any depth (content, children, list cells, template roots, toolbar items, pages...).</summary>
		public static IEnumerable<Element> Descendants(Element element)
		{
			return MainThread.Invoke(() =>
			{
				var all = new List<Element>();
				for (var stack = new Stack<Element>(new[] { element }); stack.Count > 0;)
				{
					var next = stack.Pop();
					all.Add(next);
					foreach (var child in next.LogicalChildren)
						stack.Push(child);
				}
				return all;
			});
		}

		internal static void OnPageAppeared(Page page)
		{
			PageAppeared?.Invoke(page);
		}

		internal static Task<string> Open(Dialog dialog)
		{
			lock (s_dialogs)
				s_dialogs.Add(dialog);
			return dialog.Result;
		}

		internal static void Close(Dialog dialog)
		{
			lock (s_dialogs)
				s_dialogs.Remove(dialog);
		}

		static bool Run(ICommand command)
		{
			if (command == null || !command.CanExecute(null))
				return false;
			command.Execute(null);
			return true;
		}

		static void Walk(Element element, int rows, List<ScreenItem> items)
		{
			if (element == null || element is VisualElement visual && !visual.IsVisible)
				return;
			var item = Describe(element, rows);
			if (item != null)
				items.Add(item);
			if (element is ListView list)
			{
				Walk(list.Header as View, rows, items);
				foreach (var cell in list.Cells)
				{
					var labels = new List<string>();
					Labels(cell, labels);
					items.Add(new ScreenItem(cell, rows, "Row", labels.Count > 0 ? string.Join(" / ", labels).Replace("\n", " / ") : cell.BindingContext?.ToString(), true));
					Walk(cell, rows + 1, items);
				}
			}
			foreach (var child in Children(element))
				Walk(child, rows, items);
		}

		static IEnumerable<Element> Children(Element element)
		{
			switch (element)
			{
				case ContentPage page:
					return new[] { page.Content };
				case ScrollView scroll:
					return new[] { scroll.Content };
				case TemplatedView templated when templated.TemplateRoot != null:
					return new[] { templated.TemplateRoot };
				case ContentView content:
					return new[] { content.Content };
				case Layout<View> layout:
					return layout.Children;
				case ViewCell cell:
					return new[] { cell.View };
				default:
					return new Element[0];
			}
		}

		static void Labels(Element element, List<string> labels)
		{
			if (element == null || element is VisualElement visual && !visual.IsVisible)
				return;
			if (element is Label label && !string.IsNullOrWhiteSpace(Text(label)))
				labels.Add(Text(label));
			foreach (var child in Children(element))
				Labels(child, labels);
		}

		static string Text(Label label)
		{
			return label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
		}

		// Labels inside list rows are part of the row's text.
		static ScreenItem Describe(Element element, int rows)
		{
			switch (element)
			{
				case Label label when rows == 0 && !string.IsNullOrWhiteSpace(Text(label)):
					return new ScreenItem(label, rows, "Label", Text(label), false);
				case Entry entry:
					var text = string.IsNullOrEmpty(entry.Text) ? "" : entry.IsPassword ? new string('*', entry.Text.Length) : entry.Text;
					return new ScreenItem(entry, rows, "Entry", text == "" && entry.Placeholder != null ? "[" + entry.Placeholder + "]" : text, false);
				case Switch toggle:
					return new ScreenItem(toggle, rows, "Switch", toggle.IsToggled ? "on" : "off", toggle.IsEnabled);
				case Button button:
					return new ScreenItem(button, rows, "Button", button.Text + (button.CanPress ? "" : " (disabled)"), button.CanPress);
				case Image image:
					var tappable = image.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
					return new ScreenItem(image, rows, "Image", (image.Source as FileImageSource)?.File, tappable);
				case ActivityIndicator indicator when indicator.IsRunning:
					return new ScreenItem(indicator, rows, "Busy", "...", false);
				default:
					return null;
			}
		}
	}

	/// <summary>An alert or action sheet that the app opened and waits on.</summary>
	public sealed class Dialog
	{
		readonly TaskCompletionSource<string> m_answer = new TaskCompletionSource<string>();

		internal Dialog(string title, string message, string cancel, string[] buttons, bool isActionSheet)
		{
			Title = title;
			Message = message;
			Cancel = cancel;
			Buttons = buttons;
			IsActionSheet = isActionSheet;
		}

		public string Title { get; }
		public string Message { get; }

		/// <summary>The buttons in the order shown (an alert: accept, cancel; an action sheet: the choices, then destruction and cancel).</summary>
		public IReadOnlyList<string> Buttons { get; }

		/// <summary>The text of the cancel button.</summary>
		public string Cancel { get; }

		public bool IsActionSheet { get; }

		internal Task<string> Result => m_answer.Task;

		/// <summary>Presses <paramref name="button"/> (null dismisses the dialog); the app goes on on the main thread.</summary>
		public void Answer(string button)
		{
			if (button != null && !Buttons.Contains(button))
				throw new ArgumentException("No button \"" + button + "\" in this dialog", nameof(button));
			Host.Close(this);
			MainThread.Post(() => m_answer.TrySetResult(button ?? (IsActionSheet ? null : Cancel)));
		}

		public override string ToString()
		{
			return (Title + " " + Message).Trim() + " [" + string.Join("] [", Buttons) + "]";
		}
	}

	/// <summary>One thing shown on the screen (see <see cref="Host.Screen"/>).</summary>
	public sealed class ScreenItem
	{
		internal ScreenItem(Element element, int depth, string kind, string text, bool tappable)
		{
			Element = element;
			Depth = depth;
			Kind = kind;
			Text = text;
			Tappable = tappable;
		}

		/// <summary>The element: pass it to <see cref="Host.Tap"/>, or to <see cref="Host.Type"/> when it is an <see cref="Entry"/>.</summary>
		public Element Element { get; }

		/// <summary>How many list rows hold it (0 outside lists).</summary>
		public int Depth { get; }

		/// <summary>Toolbar, Label, Entry, Switch, Button, Image, Busy or Row.</summary>
		public string Kind { get; }

		/// <summary>What it shows: a text (of a row: its labels joined by " / "), an entry's text (stars for a password, [placeholder] when empty), on/off, an image file.</summary>
		public string Text { get; }

		/// <summary>Whether <see cref="Host.Tap"/> does something.</summary>
		public bool Tappable { get; }

		public override string ToString()
		{
			return Kind + ": " + Text;
		}
	}
}
