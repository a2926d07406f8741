// Stand-in for Xamarin.Forms: the controls (labels, buttons, images, entries, switches...).
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Xamarin.Forms
{
	/// <summary>Shows a text, plain or formatted.</summary>
	public class Label : View
	{
		public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Label));
		public static readonly BindableProperty FormattedTextProperty = BindableProperty.Create(nameof(FormattedText), typeof(FormattedString), typeof(Label));
		public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(Label));
		public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(Label), -1d);
		public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create("FontFamily", typeof(string), typeof(Label));
		public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create("FontAttributes", typeof(FontAttributes), typeof(Label));
		/// <summary>
		/// Internal in this stub, whereas Xamarin.Forms makes Label.HorizontalTextAlignmentProperty
		/// and Label.LineBreakModeProperty public. Code outside this assembly therefore cannot
		/// style or bind them here.
		/// </summary>
		internal static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Create(nameof(HorizontalTextAlignment), typeof(TextAlignment), typeof(Label));
		internal static readonly BindableProperty LineBreakModeProperty = BindableProperty.Create(nameof(LineBreakMode), typeof(LineBreakMode), typeof(Label), LineBreakMode.WordWrap);

		public string Text
		{
			get => (string)GetValue(TextProperty);
			set => SetValue(TextProperty, value);
		}

		public FormattedString FormattedText
		{
			get => (FormattedString)GetValue(FormattedTextProperty);
			set => SetValue(FormattedTextProperty, value);
		}

		public Color TextColor
		{
			get => (Color)GetValue(TextColorProperty);
			set => SetValue(TextColorProperty, value);
		}

		public double FontSize
		{
			get => (double)GetValue(FontSizeProperty);
			set => SetValue(FontSizeProperty, value);
		}

		public TextAlignment HorizontalTextAlignment
		{
			get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty);
			set => SetValue(HorizontalTextAlignmentProperty, value);
		}

		public LineBreakMode LineBreakMode
		{
			get => (LineBreakMode)GetValue(LineBreakModeProperty);
			set => SetValue(LineBreakModeProperty, value);
		}
	}

	/// <summary>A text in a <see cref="FormattedString"/>.</summary>
	public class Span
	{
		/// <summary>
		/// These are plain auto-properties in this stub. In Xamarin.Forms, Span is a bindable
		/// object and these are bindable properties, so setting one there raises property changes
		/// and here it does not.
		/// </summary>
		public string Text { get; set; }
		public Color TextColor { get; set; }
		public double FontSize { get; set; } = -1;

		/// <summary>The old name of <see cref="TextColor"/>.</summary>
		public Color ForegroundColor
		{
			get => TextColor;
			set => TextColor = value;
		}
	}

	/// <summary>A text made of spans.</summary>
	public class FormattedString
	{
		public IList<Span> Spans { get; } = new ObservableCollection<Span>();
	}

	/// <summary>Runs its command when pressed.</summary>
	public class Button : View
	{
		/// <summary>
		/// Internal in this stub, whereas Xamarin.Forms exposes Button.TextProperty publicly.
		/// </summary>
		internal static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Button));
		public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(Button));
		public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(Button));
		public static readonly BindableProperty FontSizeProperty = BindableProperty.Create("FontSize", typeof(double), typeof(Button), -1d);
		public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create("CornerRadius", typeof(int), typeof(Button), -1);
		public static readonly BindableProperty PaddingProperty = BindableProperty.Create("Padding", typeof(Thickness), typeof(Button));

		public string Text
		{
			get => (string)GetValue(TextProperty);
			set => SetValue(TextProperty, value);
		}

		public ICommand Command
		{
			get => (ICommand)GetValue(CommandProperty);
			set => SetValue(CommandProperty, value);
		}

		// Enabled, and its command (if any) can execute.
		internal bool CanPress => IsEnabled && (Command?.CanExecute(null) ?? true);
	}

	/// <summary>Shows an image.</summary>
	public class Image : View
	{
		public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(Image));
		public static readonly BindableProperty AspectProperty = BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(Image));

		public ImageSource Source
		{
			get => (ImageSource)GetValue(SourceProperty);
			set => SetValue(SourceProperty, value);
		}

		public Aspect Aspect
		{
			get => (Aspect)GetValue(AspectProperty);
			set => SetValue(AspectProperty, value);
		}
	}

	/// <summary>A coloured rectangle.</summary>
	public class BoxView : View
	{
	}

	/// <summary>An on/off switch.</summary>
	public class Switch : View
	{
		public static readonly BindableProperty IsToggledProperty = BindableProperty.Create("IsToggled", typeof(bool), typeof(Switch), false, BindingMode.TwoWay);
		public static readonly BindableProperty OnColorProperty = BindableProperty.Create("OnColor", typeof(Color), typeof(Switch));

		public bool IsToggled
		{
			get => (bool)GetValue(IsToggledProperty);
			set => SetValue(IsToggledProperty, value);
		}
	}

	/// <summary>A slider.</summary>
	public class Slider : View
	{
		/// <summary>
		/// This stub's Slider has only the track and thumb colours. The Xamarin.Forms Slider also
		/// has Value, Minimum and Maximum.
		/// </summary>
		public static readonly BindableProperty MinimumTrackColorProperty = BindableProperty.Create("MinimumTrackColor", typeof(Color), typeof(Slider));
		public static readonly BindableProperty MaximumTrackColorProperty = BindableProperty.Create("MaximumTrackColor", typeof(Color), typeof(Slider));
		public static readonly BindableProperty ThumbColorProperty = BindableProperty.Create("ThumbColor", typeof(Color), typeof(Slider));
	}

	/// <summary>Shows that something is going on.</summary>
	public class ActivityIndicator : View
	{
		public static readonly BindableProperty IsRunningProperty = BindableProperty.Create(nameof(IsRunning), typeof(bool), typeof(ActivityIndicator));

		public bool IsRunning
		{
			get => (bool)GetValue(IsRunningProperty);
			set => SetValue(IsRunningProperty, value);
		}
	}

	/// <summary>Shows a web page.</summary>
	public class WebView : View
	{
	}

	/// <summary>A one-line text input.</summary>
	public class Entry : InputView
	{
		public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Entry), null, BindingMode.TwoWay);
		public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create("FontFamily", typeof(string), typeof(Entry));
		public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(Entry));
		public static readonly BindableProperty IsPasswordProperty = BindableProperty.Create(nameof(IsPassword), typeof(bool), typeof(Entry));

		public string Text
		{
			get => (string)GetValue(TextProperty);
			set => SetValue(TextProperty, value);
		}

		public string Placeholder
		{
			get => (string)GetValue(PlaceholderProperty);
			set => SetValue(PlaceholderProperty, value);
		}

		public bool IsPassword
		{
			get => (bool)GetValue(IsPasswordProperty);
			set => SetValue(IsPasswordProperty, value);
		}
	}

	/// <summary>The kind of keyboard an input asks for.</summary>
	public class Keyboard
	{
		Keyboard()
		{
		}

		public static Keyboard Numeric { get; } = new Keyboard();
	}
}
