// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init, ExportRenderer, the AppCompat activity and the renderers the app derives from.
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using Android.StandIn;
using Xamarin.Forms.StandIn;

namespace Xamarin.Forms
{
	/// <summary>Sets Xamarin.Forms up on Android.</summary>
	public static class Forms
	{
		/// <summary>The activity Xamarin.Forms runs in.</summary>
		public static global::Android.Content.Context Context { get; private set; }

		/// <summary>Keeps <paramref name="activity"/> and starts the main thread (unless it runs already).</summary>
		public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle, Assembly resourceAssembly)
		{
			Context = activity;
			MainThread.Start();
		}
	}

	/// <summary>Registers a platform renderer for an element type.</summary>
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class ExportRendererAttribute : Attribute
	{
		public ExportRendererAttribute(Type handler, Type target)
		{
			Handler = handler;
			Target = target;
		}

		public Type Handler { get; }
		public Type Target { get; }
	}
}

namespace Xamarin.Forms.Platform.Android
{
	/// <summary>The element a renderer shows has changed.</summary>
	public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
	{
		public ElementChangedEventArgs(TElement newElement)
		{
			NewElement = newElement;
		}

		public TElement NewElement { get; }
	}

	/// <summary>Shows a Xamarin.Forms view through a native control.</summary>
	public abstract class ViewRenderer<TView, TNativeView> : global::Android.Views.ViewGroup, IElementRenderer
		where TView : View
		where TNativeView : global::Android.Views.View
	{
		public TView Element { get; private set; }
		public TNativeView Control { get; private set; }

		protected void SetNativeControl(TNativeView control)
		{
			Control = control;
			AddView(control);
		}

		void IElementRenderer.SetElement(Element element)
		{
			var oldElement = Element;
			if (oldElement != null)
				oldElement.PropertyChanged -= ElementPropertyChanged;
			Element = (TView)element;
			if (Element != null)
				Element.PropertyChanged += ElementPropertyChanged;
			OnElementChanged(new ElementChangedEventArgs<TView>(Element));
		}

		void ElementPropertyChanged(object sender, PropertyChangedEventArgs e) => OnElementPropertyChanged(sender, e);

		protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
		{
		}

		protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
		}
	}

	/// <summary>Shows a <see cref="WebView"/> in an Android web view.</summary>
	public class WebViewRenderer : ViewRenderer<WebView, global::Android.Webkit.WebView>
	{
		protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
		{
			if (Control == null)
				SetNativeControl(new global::Android.Webkit.WebView());
			base.OnElementChanged(e);
		}
	}

	/// <summary>The renderers made for the elements shown.</summary>
	public static class Platform
	{
		/// <summary>The renderer made for <paramref name="element"/>, or null.</summary>
		public static global::Android.Views.View GetRenderer(VisualElement element)
		{
			return Renderers.s_made.TryGetValue(element, out var renderer) ? renderer : null;
		}
	}

	/// <summary>The activity that hosts a Xamarin.Forms application.</summary>
	public class FormsAppCompatActivity : global::Android.Support.V7.App.AppCompatActivity
	{
		Application m_application;

		public static int TabLayoutResource { get; set; }
		public static int ToolbarResource { get; set; }

		/// <summary>Makes <paramref name="application"/> current and starts it (OnStart, its main page appears); renderers follow the pages that appear.</summary>
		protected void LoadApplication(Application application)
		{
			m_application = application;
			Renderers.Follow(application);
			Host.Start(application);
		}

		/// <summary>Back from the background: the application's OnResume.</summary>
		protected override void OnResume()
		{
			base.OnResume();
			if (m_application != null)
				Host.Resume();
		}

		/// <summary>To the background: the application's OnSleep.</summary>
		protected override void OnPause()
		{
			base.OnPause();
			if (m_application != null)
				Host.Sleep();
		}
	}
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
	/// <summary>Shows a <see cref="NavigationPage"/>: a toolbar (with its title view) above the current page.</summary>
	public class NavigationPageRenderer : global::Android.Views.ViewGroup, IElementRenderer
	{
		public NavigationPage Element { get; private set; }

		void IElementRenderer.SetElement(Element element)
		{
			Element = (NavigationPage)element;
			var toolbar = new global::Android.Support.V7.Widget.Toolbar();
			AddView(toolbar);
			toolbar.AddView(new global::Android.Support.V7.Widget.AppCompatTextView());
		}
	}
}

namespace Android.StandIn
{
	// Implemented by the renderers: they get the element they show.
	interface IElementRenderer
	{
		void SetElement(Xamarin.Forms.Element element);
	}

	/// <summary>The renderers registered with <c>[assembly: ExportRenderer]</c> and the ones made for elements.</summary>
	public static class Renderers
	{
		static List<Xamarin.Forms.ExportRendererAttribute> s_exports;
		static bool s_following;
		internal static readonly ConditionalWeakTable<Xamarin.Forms.Element, global::Android.Views.View> s_made = new ConditionalWeakTable<Xamarin.Forms.Element, global::Android.Views.View>();

		/// <summary>The font asset of a navigation page's title view, or null.</summary>
		public static string TitleFont(Xamarin.Forms.VisualElement navigationPage)
		{
			return Xamarin.Forms.Platform.Android.Platform.GetRenderer(navigationPage) is global::Android.Views.ViewGroup renderer && renderer.ChildCount > 0
				&& renderer.GetChildAt(0) is global::Android.Support.V7.Widget.Toolbar toolbar && toolbar.ChildCount > 0
				&& toolbar.GetChildAt(0) is global::Android.Widget.TextView title ? title.Typeface?.AssetName : null;
		}

		/// <summary>Makes a renderer for each of <paramref name="elements"/> that has none yet and whose type (or a base type) has one registered; the most derived registration wins.</summary>
		internal static void Attach(IEnumerable<Xamarin.Forms.Element> elements)
		{
			s_exports ??= AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetCustomAttributes<Xamarin.Forms.ExportRendererAttribute>()).ToList();
			foreach (var element in elements)
			{
				if (s_made.TryGetValue(element, out _))
					continue;
				var export = s_exports.Where(x => x.Handler.IsInstanceOfType(element)).OrderByDescending(x => Depth(x.Handler)).FirstOrDefault();
				if (export == null)
					continue;
				var renderer = (global::Android.Views.View)Activator.CreateInstance(export.Target);
				s_made.Add(element, renderer);
				((IElementRenderer)renderer).SetElement(element);
			}
		}

		// Makes renderers for the application's pages now and for each page that appears later.
		internal static void Follow(Xamarin.Forms.Application application)
		{
			if (!s_following)
				Host.PageAppeared += page => Attach(Host.Descendants(page));
			s_following = true;
			if (application.MainPage != null)
				Attach(Host.Descendants(application.MainPage));
		}

		static int Depth(Type type) => type == null ? 0 : 1 + Depth(type.BaseType);
	}
}
