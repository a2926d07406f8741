/*
 * Holds a title and a subtitle, each with color, font attributes, font family and font size as
 * bindable properties, and takes its control template from GetDefaultTemplate when it is
 * constructed. Subclasses override GetDefaultTemplate and fill the template with views such as
 * those from CreateTemplateLabel. Their template bindings read this view's properties by name, so
 * the property names and the path strings must stay in step.
 */
using Shared.Utils;
using Xamarin.Forms;

namespace Shared.Views
{
	/// <summary>
	/// Base of the cell views: a templated view with a title and a subtitle, whose look comes from <see cref="GetDefaultTemplate"/>.
	/// </summary>
	public class CellView : TemplatedView
	{
		/// <summary>
		/// Each property is registered under its CLR property name, and the templates bind to these
		/// names as strings, so renaming one needs the same change in those strings.
		/// </summary>
		public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(CellView));
		public static readonly BindableProperty TitleColorProperty = BindableProperty.Create(nameof(TitleColor), typeof(Color), typeof(CellView));
		public static readonly BindableProperty TitleFontAttributesProperty = BindableProperty.Create(nameof(TitleFontAttributes), typeof(FontAttributes), typeof(CellView));
		public static readonly BindableProperty TitleFontFamilyProperty = BindableProperty.Create(nameof(TitleFontFamily), typeof(string), typeof(CellView));
		/// <summary>
		/// Font sizes default to -1 rather than 0 because the template binding passes the value
		/// into the label's FontSize unchanged.
		/// </summary>
		public static readonly BindableProperty TitleFontSizeProperty = BindableProperty.Create(nameof(TitleFontSize), typeof(double), typeof(CellView), -1d);
		public static readonly BindableProperty SubtitleProperty = BindableProperty.Create(nameof(Subtitle), typeof(string), typeof(CellView));
		public static readonly BindableProperty SubtitleColorProperty = BindableProperty.Create(nameof(SubtitleColor), typeof(Color), typeof(CellView));
		public static readonly BindableProperty SubtitleFontAttributesProperty = BindableProperty.Create(nameof(SubtitleFontAttributes), typeof(FontAttributes), typeof(CellView));
		public static readonly BindableProperty SubtitleFontFamilyProperty = BindableProperty.Create(nameof(SubtitleFontFamily), typeof(string), typeof(CellView));
		public static readonly BindableProperty SubtitleFontSizeProperty = BindableProperty.Create(nameof(SubtitleFontSize), typeof(double), typeof(CellView), -1d);

		public CellView()
		{
			// This virtual call runs before any subclass constructor body, so overrides must not
			// depend on fields that such a body sets. The base version returns null, which leaves
			// a plain CellView without a template.
			ControlTemplate = GetDefaultTemplate();
		}

		public string Title
		{
			get => (string)GetValue(TitleProperty);
			set => SetValue(TitleProperty, value);
		}

		public Color TitleColor
		{
			get => (Color)GetValue(TitleColorProperty);
			set => SetValue(TitleColorProperty, value);
		}

		public FontAttributes TitleFontAttributes
		{
			get => (FontAttributes)GetValue(TitleFontAttributesProperty);
			set => SetValue(TitleFontAttributesProperty, value);
		}

		public string TitleFontFamily
		{
			get => (string)GetValue(TitleFontFamilyProperty);
			set => SetValue(TitleFontFamilyProperty, value);
		}

		public double TitleFontSize
		{
			get => (double)GetValue(TitleFontSizeProperty);
			set => SetValue(TitleFontSizeProperty, value);
		}

		public string Subtitle
		{
			get => (string)GetValue(SubtitleProperty);
			set => SetValue(SubtitleProperty, value);
		}

		public Color SubtitleColor
		{
			get => (Color)GetValue(SubtitleColorProperty);
			set => SetValue(SubtitleColorProperty, value);
		}

		public FontAttributes SubtitleFontAttributes
		{
			get => (FontAttributes)GetValue(SubtitleFontAttributesProperty);
			set => SetValue(SubtitleFontAttributesProperty, value);
		}

		public string SubtitleFontFamily
		{
			get => (string)GetValue(SubtitleFontFamilyProperty);
			set => SetValue(SubtitleFontFamilyProperty, value);
		}

		public double SubtitleFontSize
		{
			get => (double)GetValue(SubtitleFontSizeProperty);
			set => SetValue(SubtitleFontSizeProperty, value);
		}

		/// <summary>
		/// The template that the cell view is shown with.
		/// </summary>
		protected virtual ControlTemplate GetDefaultTemplate()
		{
			return null;
		}

		/// <summary>
		/// Creates a label for a template that shows the templated parent's property <paramref name="textPath"/>
		/// (hidden while it is empty), styled by its properties <paramref name="stylePrefix"/>Color, …FontAttributes, …FontFamily and …FontSize.
		/// </summary>
		protected static Label CreateTemplateLabel(string textPath, string stylePrefix)
		{
			// Word wrap lets a long title or subtitle take more lines instead of being cut at the
			// cell's width.
			var label = new Label
			{
				LineBreakMode = LineBreakMode.WordWrap
			};
			// One-way template bindings read from the CellView that uses the template and never
			// write back into it.
			label.SetBinding(Label.TextProperty, new TemplateBinding(textPath, BindingMode.OneWay));
			label.SetBinding(VisualElement.IsVisibleProperty, new TemplateBinding(textPath, BindingMode.OneWay, NotNullOrWhitespaceToBoolConverter.Instance));
			// The prefix is joined with fixed suffixes. For "Subtitle", the label binds
			// SubtitleColor, SubtitleFontAttributes, SubtitleFontFamily and SubtitleFontSize,
			// which all exist above. A prefix without those four properties leaves these bindings
			// with nothing to read.
			label.SetBinding(Label.TextColorProperty, new TemplateBinding(stylePrefix + "Color", BindingMode.OneWay));
			label.SetBinding(Label.FontAttributesProperty, new TemplateBinding(stylePrefix + "FontAttributes", BindingMode.OneWay));
			label.SetBinding(Label.FontFamilyProperty, new TemplateBinding(stylePrefix + "FontFamily", BindingMode.OneWay));
			label.SetBinding(Label.FontSizeProperty, new TemplateBinding(stylePrefix + "FontSize", BindingMode.OneWay));
			return label;
		}
	}
}
