using Xamarin.Forms;

namespace Shared.Views
{
	/// <summary>
	/// A cell view whose value, the text <see cref="CellView{V}.Content"/>, is styled by the Value* properties that <see cref="StyleManager"/> sets.
	/// </summary>
	public class LabelCellView : CellView<string>
	{
		public static readonly BindableProperty ValueColorProperty = BindableProperty.Create("ValueColor", typeof(Color), typeof(LabelCellView));
		public static readonly BindableProperty ValueFontAttributesProperty = BindableProperty.Create("ValueFontAttributes", typeof(FontAttributes), typeof(LabelCellView));
		public static readonly BindableProperty ValueFontFamilyProperty = BindableProperty.Create("ValueFontFamily", typeof(string), typeof(LabelCellView));
		public static readonly BindableProperty ValueFontSizeProperty = BindableProperty.Create("ValueFontSize", typeof(double), typeof(LabelCellView), -1d);
	}
}
