// Stand-in for Xamarin.Forms: pages and navigation.
using System.Collections.ObjectModel;

namespace Xamarin.Forms
{
	/// <summary>Pushes and pops pages.</summary>
	public interface INavigation
	{
		IReadOnlyList<Page> NavigationStack { get; }
		IReadOnlyList<Page> ModalStack { get; }
		void InsertPageBefore(Page page, Page before);
		Task<Page> PopAsync();
		Task PushModalAsync(Page page);
		Task<Page> PopModalAsync();
	}

	// The navigation of a NavigationPage (its stack) or of any other element (an empty stack); the modal stack is app-wide.
	sealed class NavigationProxy : INavigation
	{
		static readonly List<Page> m_modalStack = new List<Page>();
		readonly List<Page> m_stack = new List<Page>();
		readonly NavigationPage m_owner;

		internal NavigationProxy(NavigationPage owner)
		{
			m_owner = owner;
		}

		public IReadOnlyList<Page> NavigationStack => m_stack;
		public IReadOnlyList<Page> ModalStack => m_modalStack;

		internal void Insert(int index, Page page)
		{
			page.Parent = m_owner;
			page.Navigation = this;
			m_stack.Insert(index, page);
		}

		public void InsertPageBefore(Page page, Page before)
		{
			Insert(m_stack.IndexOf(before), page);
		}

		public Task<Page> PopAsync()
		{
			if (m_stack.Count < 2)
				return Task.FromResult<Page>(null);
			var page = m_stack[m_stack.Count - 1];
			m_stack.RemoveAt(m_stack.Count - 1);
			return Task.FromResult(page);
		}

		public Task PushModalAsync(Page page)
		{
			m_modalStack.Add(page);
			return Task.CompletedTask;
		}

		public Task<Page> PopModalAsync()
		{
			if (m_modalStack.Count == 0)
				return Task.FromResult<Page>(null);
			var page = m_modalStack[m_modalStack.Count - 1];
			m_modalStack.RemoveAt(m_modalStack.Count - 1);
			return Task.FromResult(page);
		}
	}

	/// <summary>A screen.</summary>
	public class Page : VisualElement
	{
		public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Page));
		internal static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(FileImageSource), typeof(Page));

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

		public Task DisplayAlert(string title, string message, string cancel)
		{
			return Task.CompletedTask;
		}

		/// <summary>Asks a question; true when the user pressed <paramref name="accept"/>.</summary>
		public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
		{
			return Task.FromResult(false);
		}

		/// <summary>Offers a choice; gives the text of the button pressed.</summary>
		public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
		{
			return Task.FromResult(cancel);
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
	}

	/// <summary>A page whose look can come from a template.</summary>
	public class TemplatedPage : Page
	{
	}

	/// <summary>A page with one content view.</summary>
	public class ContentPage : TemplatedPage
	{
		internal static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPage));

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

		readonly NavigationProxy m_navigation;

		public NavigationPage(Page root)
		{
			Navigation = m_navigation = new NavigationProxy(this);
			m_navigation.Insert(0, root);
		}

		public Task PushAsync(Page page)
		{
			m_navigation.Insert(m_navigation.NavigationStack.Count, page);
			return Task.CompletedTask;
		}
	}

	/// <summary>A page with a side menu (master) and a detail page.</summary>
	public class MasterDetailPage : Page
	{
		Page m_master;
		Page m_detail;
		bool m_isPresented;

		public Page Master
		{
			get => m_master;
			set
			{
				m_master = value;
				value.Parent = this;
				OnPropertyChanged(nameof(Master));
			}
		}

		public Page Detail
		{
			get => m_detail;
			set
			{
				m_detail = value;
				value.Parent = this;
				OnPropertyChanged(nameof(Detail));
			}
		}

		public bool IsPresented
		{
			get => m_isPresented;
			set
			{
				m_isPresented = value;
				OnPropertyChanged(nameof(IsPresented));
			}
		}
	}
}
