// Stand-in for Xamarin.Android: views, the window, the keyboard, the web view and the support library's toolbar views.
using Android.OS;

namespace Android.Views
{
	/// <summary>A native view; it lays out and draws nothing.</summary>
	public class View : Java.Lang.Object
	{
		public IBinder WindowToken => null;

		public void ClearFocus()
		{
		}
	}

	/// <summary>A view holding child views.</summary>
	public abstract class ViewGroup : View
	{
		readonly List<View> m_children = new List<View>();

		public event EventHandler<ChildViewAddedEventArgs> ChildViewAdded;

		public int ChildCount => m_children.Count;

		public View GetChildAt(int index) => m_children[index];

		public void AddView(View child)
		{
			m_children.Add(child);
			OnViewAdded(child);
			ChildViewAdded?.Invoke(this, new ChildViewAddedEventArgs(this, child));
		}

		public virtual void OnViewAdded(View child)
		{
		}

		public class ChildViewAddedEventArgs : EventArgs
		{
			public ChildViewAddedEventArgs(View parent, View child)
			{
				Parent = parent;
				Child = child;
			}

			public View Parent { get; }
			public View Child { get; }
		}
	}

	/// <summary>The activity's window.</summary>
	public class Window : Java.Lang.Object
	{
		public View DecorView { get; } = new View();
	}
}

namespace Android.Views.InputMethods
{
	public enum HideSoftInputFlags
	{
		None = 0
	}

	/// <summary>The soft keyboard.</summary>
	public class InputMethodManager : Java.Lang.Object
	{
		public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
		{
			return windowToken != null;
		}
	}
}

namespace Android.Widget
{
	/// <summary>Shows a text.</summary>
	public class TextView : global::Android.Views.View
	{
		public global::Android.Graphics.Typeface Typeface { get; set; }
	}
}

namespace Android.Webkit
{
	/// <summary>Shows web pages; remembers the URL it was told to load.</summary>
	public class WebView : global::Android.Views.ViewGroup
	{
		public WebSettings Settings { get; } = new WebSettings();
		public string Url { get; private set; }

		public void LoadUrl(string url)
		{
			Url = url;
		}
	}

	/// <summary>A web view's settings.</summary>
	public class WebSettings : Java.Lang.Object
	{
		public bool AllowUniversalAccessFromFileURLs { get; set; }
	}
}

namespace Android.Support.V7.Widget
{
	/// <summary>The navigation bar; its children are the title and the action menu.</summary>
	public class Toolbar : global::Android.Views.ViewGroup
	{
	}

	/// <summary>The toolbar's action items.</summary>
	public class ActionMenuView : global::Android.Views.ViewGroup
	{
	}

	/// <summary>A text view of the support library.</summary>
	public class AppCompatTextView : global::Android.Widget.TextView
	{
	}
}

namespace Android.Support.V7.View.Menu
{
	/// <summary>One action item of a toolbar.</summary>
	public class ActionMenuItemView : global::Android.Support.V7.Widget.AppCompatTextView
	{
	}
}
