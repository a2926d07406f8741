// Stand-in for Xamarin.Forms: visual elements, views, gesture recognizers and menu items.
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

namespace Xamarin.Forms
{
	/// <summary>An element with a size, a colour and a visibility.</summary>
	public class VisualElement : NavigableElement
	{
		public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(VisualElement));
		public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create(nameof(HeightRequest), typeof(double), typeof(VisualElement), -1d);
		internal static readonly BindableProperty WidthRequestProperty = BindableProperty.Create(nameof(WidthRequest), typeof(double), typeof(VisualElement), -1d);
		public static readonly BindableProperty MinimumHeightRequestProperty = BindableProperty.Create("MinimumHeightRequest", typeof(double), typeof(VisualElement), -1d);
		public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(VisualElement), true);
		/// <summary>
		/// This stub stores Opacity as given, with no clamping, while Xamarin.Forms coerces it into
		/// the range 0 to 1.
		/// </summary>
		public static readonly BindableProperty OpacityProperty = BindableProperty.Create(nameof(Opacity), typeof(double), typeof(VisualElement), 1d);
		internal static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(VisualElement), true);

		public Color BackgroundColor
		{
			get => (Color)GetValue(BackgroundColorProperty);
			set => SetValue(BackgroundColorProperty, value);
		}

		public double HeightRequest
		{
			get => (double)GetValue(HeightRequestProperty);
			set => SetValue(HeightRequestProperty, value);
		}

		public double WidthRequest
		{
			get => (double)GetValue(WidthRequestProperty);
			set => SetValue(WidthRequestProperty, value);
		}

		public bool IsVisible
		{
			get => (bool)GetValue(IsVisibleProperty);
			set => SetValue(IsVisibleProperty, value);
		}

		public double Opacity
		{
			get => (double)GetValue(OpacityProperty);
			set => SetValue(OpacityProperty, value);
		}

		public bool IsEnabled
		{
			get => (bool)GetValue(IsEnabledProperty);
			set => SetValue(IsEnabledProperty, value);
		}

		/// <summary>The place its layout gave it.</summary>
		public Rectangle Bounds { get; private set; }

		/// <summary>Places the element; a layout then places its children, relative to itself.</summary>
		public void Layout(Rectangle bounds)
		{
			Bounds = bounds;
			(this as Layout)?.LayoutChildren(0, 0, bounds.Width, bounds.Height);
		}

		/// <summary>The size it asks for within the constraints.</summary>
		public SizeRequest Measure(double widthConstraint, double heightConstraint)
		{
			return OnMeasure(widthConstraint, heightConstraint);
		}

		/// <summary>A view asks for its requested size: nothing is drawn to measure.</summary>
		protected virtual SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
		{
			// This stub ignores both constraints and gives -1 by -1 when no size was requested,
			// while Xamarin.Forms asks the platform for the control's native size and only then
			// applies WidthRequest and HeightRequest.
			return new SizeRequest(new Size(WidthRequest, HeightRequest));
		}
	}

	/// <summary>A visual element placed by a layout.</summary>
	public class View : VisualElement
	{
		public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create(nameof(HorizontalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
		public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create(nameof(VerticalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
		public static readonly BindableProperty MarginProperty = BindableProperty.Create(nameof(Margin), typeof(Thickness), typeof(View));

		public View()
		{
			Adopt(GestureRecognizers);
		}

		public IList<IGestureRecognizer> GestureRecognizers { get; } = new ObservableCollection<IGestureRecognizer>();

		public LayoutOptions HorizontalOptions
		{
			get => (LayoutOptions)GetValue(HorizontalOptionsProperty);
			set => SetValue(HorizontalOptionsProperty, value);
		}

		public LayoutOptions VerticalOptions
		{
			get => (LayoutOptions)GetValue(VerticalOptionsProperty);
			set => SetValue(VerticalOptionsProperty, value);
		}

		public Thickness Margin
		{
			get => (Thickness)GetValue(MarginProperty);
			set => SetValue(MarginProperty, value);
		}
	}

	/// <summary>Base of views that take typed input.</summary>
	public class InputView : View
	{
		public static readonly BindableProperty KeyboardProperty = BindableProperty.Create(nameof(Keyboard), typeof(Keyboard), typeof(InputView));

		public Keyboard Keyboard
		{
			get => (Keyboard)GetValue(KeyboardProperty);
			set => SetValue(KeyboardProperty, value);
		}
	}

	/// <summary>Recognizes a gesture on a view.</summary>
	public interface IGestureRecognizer : INotifyPropertyChanged
	{
	}

	/// <summary>Base of the gesture recognizers.</summary>
	public class GestureRecognizer : Element, IGestureRecognizer
	{
	}

	/// <summary>Runs its command when the view is tapped.</summary>
	public sealed class TapGestureRecognizer : GestureRecognizer
	{
		/// <summary>
		/// The stub recognizer has only a command, while the Xamarin.Forms one also has a Tapped
		/// event, CommandParameter and NumberOfTapsRequired.
		/// </summary>
		public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TapGestureRecognizer));

		public ICommand Command
		{
			get => (ICommand)GetValue(CommandProperty);
			set => SetValue(CommandProperty, value);
		}
	}

	/// <summary>A menu entry with a text, an icon and a command.</summary>
	public class MenuItem : Element
	{
		public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(MenuItem));
		internal static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(MenuItem));
		internal static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(FileImageSource), typeof(MenuItem));

		public ICommand Command
		{
			get => (ICommand)GetValue(CommandProperty);
			set => SetValue(CommandProperty, value);
		}

		public string Text
		{
			get => (string)GetValue(TextProperty);
			set => SetValue(TextProperty, value);
		}

		public FileImageSource Icon
		{
			get => (FileImageSource)GetValue(IconProperty);
			set => SetValue(IconProperty, value);
		}
	}

	/// <summary>An item of a page's toolbar.</summary>
	public class ToolbarItem : MenuItem
	{
	}
}
