using Xamarin.Forms;

namespace Shared.Views
{
	/// <summary>
	/// A cell view that shows its title and, beside it, the text <see cref="CellView{V}.Content"/> styled by the Value* properties.
	/// </summary>
	public class LabelCellView : CellView<string>
	{
		public static readonly BindableProperty ValueColorProperty = BindableProperty.Create(nameof(ValueColor), typeof(Color), typeof(LabelCellView));
		public static readonly BindableProperty ValueFontAttributesProperty = BindableProperty.Create(nameof(ValueFontAttributes), typeof(FontAttributes), typeof(LabelCellView));
		public static readonly BindableProperty ValueFontFamilyProperty = BindableProperty.Create(nameof(ValueFontFamily), typeof(string), typeof(LabelCellView));
		public static readonly BindableProperty ValueFontSizeProperty = BindableProperty.Create(nameof(ValueFontSize), typeof(double), typeof(LabelCellView), -1d);

		public Color ValueColor
		{
			get => (Color)GetValue(ValueColorProperty);
			set => SetValue(ValueColorProperty, value);
		}

		public FontAttributes ValueFontAttributes
		{
			get => (FontAttributes)GetValue(ValueFontAttributesProperty);
			set => SetValue(ValueFontAttributesProperty, value);
		}

		public string ValueFontFamily
		{
			get => (string)GetValue(ValueFontFamilyProperty);
			set => SetValue(ValueFontFamilyProperty, value);
		}

		public double ValueFontSize
		{
			get => (double)GetValue(ValueFontSizeProperty);
			set => SetValue(ValueFontSizeProperty, value);
		}

		protected override ControlTemplate GetDefaultTemplate()
		{
			return new ControlTemplate(typeof(Template));
		}

		/// <summary>
		/// The title in the first column, the value in the second.
		/// </summary>
		protected class Template : Grid
		{
			public Template()
			{
				VerticalOptions = LayoutOptions.Fill;
				HorizontalOptions = LayoutOptions.Fill;

				ColumnDefinitions.Add(new ColumnDefinition
				{
					Width = GridLength.Star
				});
				ColumnDefinitions.Add(new ColumnDefinition
				{
					Width = GridLength.Auto
				});

				var valueLabel = CreateTemplateLabel(ContentPresenter.ContentProperty.PropertyName, "Value");
				valueLabel.VerticalOptions = LayoutOptions.Center;

				Children.Add(CreateTemplateTitle(), 0, 0);
				Children.Add(valueLabel, 1, 0);
			}
		}
	}
}
