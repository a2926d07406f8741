// Stand-in for Xamarin.Forms: pages, navigation, dialogs and the back button.
using System.Collections.ObjectModel;
using Xamarin.Forms.StandIn;

namespace Xamarin.Forms
{
	/// <summary>Pushes and pops pages.</summary>
	public interface INavigation
	{
		IReadOnlyList<Page> NavigationStack { get; }
		IReadOnlyList<Page> ModalStack { get; }
		void InsertPageBefore(Page page, Page before);
		Task PushAsync(Page page);
		Task<Page> PopAsync();
		Task PushModalAsync(Page page);
		Task<Page> PopModalAsync();
	}

	// The navigation of a NavigationPage (its stack) or of any other element (no stack); the modal stack is app-wide.
	sealed class NavigationProxy : INavigation
	{
		internal static readonly List<Page> Modals = new List<Page>();
		readonly NavigationPage m_owner;

		internal NavigationProxy(NavigationPage owner)
		{
			m_owner = owner;
		}

		// The top modal page, else the main page.
		internal static Page Top => Modals.LastOrDefault() ?? Application.Current?.MainPage;

		public IReadOnlyList<Page> NavigationStack => m_owner?.Stack ?? new List<Page>();
		public IReadOnlyList<Page> ModalStack => Modals.ToList();

		public void InsertPageBefore(Page page, Page before)
		{
			m_owner.Insert(m_owner.Stack.IndexOf(before), page);
		}

		public Task PushAsync(Page page)
		{
			return m_owner.PushAsync(page);
		}

		public Task<Page> PopAsync()
		{
			return m_owner?.PopAsync() ?? Task.FromResult<Page>(null);
		}

		public Task PushModalAsync(Page page)
		{
			var under = Top;
			Modals.Add(page);
			page.Parent = Application.Current;
			under?.SendDisappearing();
			page.SendAppearing();
			return Task.CompletedTask;
		}

		public Task<Page> PopModalAsync()
		{
			var page = Modals.LastOrDefault();
			if (page == null)
				return Task.FromResult<Page>(null);
			Modals.Remove(page);
			page.SendDisappearing();
			Top?.SendAppearing();
			page.Parent = null;
			return Task.FromResult(page);
		}
	}

	/// <summary>A screen.</summary>
	public class Page : VisualElement
	{
		public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Page));
		internal static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(FileImageSource), typeof(Page));

		bool m_appeared;

		public Page()
		{
			Adopt(ToolbarItems);
		}

		public string Title
		{
			get => (string)GetValue(TitleProperty);
			set => SetValue(TitleProperty, value);
		}

		public FileImageSource Icon
		{
			get => (FileImageSource)GetValue(IconProperty);
			set => SetValue(IconProperty, value);
		}

		public IList<ToolbarItem> ToolbarItems { get; } = new ObservableCollection<ToolbarItem>();

		/// <summary>Shows an alert; completes when the user dismisses it.</summary>
		public Task DisplayAlert(string title, string message, string cancel)
		{
			return Open(new Dialog(title, message, cancel, new[] { cancel }, false));
		}

		/// <summary>Asks a question; true when the user pressed <paramref name="accept"/>.</summary>
		public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
		{
			return await Open(new Dialog(title, message, cancel, new[] { accept, cancel }, false)) == accept;
		}

		/// <summary>Offers a choice; gives the text of the button pressed (null when dismissed).</summary>
		public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
		{
			var all = buttons.Concat(new[] { destruction, cancel }).Where(b => b != null).ToArray();
			return Open(new Dialog(title, null, cancel, all, true));
		}

		// A page of an application that is no longer the current one (a stopped phone's) shows no dialog: it is dismissed at once.
		Task<string> Open(Dialog dialog)
		{
			Element root = this;
			while (root.Parent != null)
				root = root.Parent;
			return root is Application application && application != Application.Current ? Task.FromResult<string>(null) : Host.Open(dialog);
		}

		protected virtual void OnAppearing()
		{
		}

		protected virtual void OnDisappearing()
		{
		}

		/// <summary>The back button was pressed; true when the page handled it.</summary>
		protected virtual bool OnBackButtonPressed()
		{
			return false;
		}

		internal bool SendBackButtonPressed()
		{
			return OnBackButtonPressed();
		}

		internal bool HasAppeared => m_appeared;

		// The page shown inside this one (a navigation page's current page, a master-detail page's detail).
		internal virtual Page ShownChild => null;

		internal void SendAppearing()
		{
			if (m_appeared)
				return;
			m_appeared = true;
			OnAppearing();
			Host.OnPageAppeared(this);
			ShownChild?.SendAppearing();
		}

		internal void SendDisappearing()
		{
			if (!m_appeared)
				return;
			m_appeared = false;
			OnDisappearing();
			ShownChild?.SendDisappearing();
		}
	}

	/// <summary>A page with one content view.</summary>
	public class ContentPage : Page
	{
		internal static readonly BindableProperty ContentProperty = BindableProperty.CreateChild(nameof(Content), typeof(View), typeof(ContentPage));

		public View Content
		{
			get => (View)GetValue(ContentProperty);
			set => SetValue(ContentProperty, value);
		}
	}

	/// <summary>A stack of pages with a navigation bar.</summary>
	public class NavigationPage : Page
	{
		public static readonly BindableProperty BarBackgroundColorProperty = BindableProperty.Create("BarBackgroundColor", typeof(Color), typeof(NavigationPage));
		public static readonly BindableProperty BarTextColorProperty = BindableProperty.Create("BarTextColor", typeof(Color), typeof(NavigationPage));

		internal readonly List<Page> Stack = new List<Page>();

		public NavigationPage(Page root)
		{
			Proxy = new NavigationProxy(this);
			Insert(0, root);
		}

		internal NavigationProxy Proxy { get; }

		/// <summary>The page on top of the stack.</summary>
		public Page CurrentPage => Stack.LastOrDefault();

		internal override Page ShownChild => CurrentPage;

		internal void Insert(int index, Page page)
		{
			Stack.Insert(index, page);
			page.Parent = this;
		}

		public Task PushAsync(Page page)
		{
			var old = CurrentPage;
			Insert(Stack.Count, page);
			if (HasAppeared)
			{
				old?.SendDisappearing();
				page.SendAppearing();
			}
			return Task.CompletedTask;
		}

		public Task<Page> PopAsync()
		{
			if (Stack.Count < 2)
				return Task.FromResult<Page>(null);
			var page = CurrentPage;
			Stack.Remove(page);
			if (HasAppeared)
			{
				page.SendDisappearing();
				CurrentPage.SendAppearing();
			}
			page.Parent = null;
			return Task.FromResult(page);
		}

		/// <summary>The current page handles the back button, else the stack pops.</summary>
		protected override bool OnBackButtonPressed()
		{
			if (CurrentPage.SendBackButtonPressed())
				return true;
			if (Stack.Count < 2)
				return base.OnBackButtonPressed();
			PopAsync();
			return true;
		}
	}

	/// <summary>A page with a side menu (master) and a detail page.</summary>
	public class MasterDetailPage : Page
	{
		internal static readonly BindableProperty MasterProperty = BindableProperty.CreateChild(nameof(Master), typeof(Page), typeof(MasterDetailPage));
		internal static readonly BindableProperty DetailProperty = BindableProperty.CreateChild(nameof(Detail), typeof(Page), typeof(MasterDetailPage));
		internal static readonly BindableProperty IsPresentedProperty = BindableProperty.Create(nameof(IsPresented), typeof(bool), typeof(MasterDetailPage));

		public Page Master
		{
			get => (Page)GetValue(MasterProperty);
			set => SetValue(MasterProperty, value);
		}

		public Page Detail
		{
			get => (Page)GetValue(DetailProperty);
			set => SetValue(DetailProperty, value);
		}

		/// <summary>Whether the master (the side menu) is shown.</summary>
		public bool IsPresented
		{
			get => (bool)GetValue(IsPresentedProperty);
			set => SetValue(IsPresentedProperty, value);
		}

		internal override Page ShownChild => Detail;

		/// <summary>An open menu closes, else the detail handles the back button.</summary>
		protected override bool OnBackButtonPressed()
		{
			if (IsPresented)
			{
				IsPresented = false;
				return true;
			}
			return Detail?.SendBackButtonPressed() == true || base.OnBackButtonPressed();
		}
	}
}
