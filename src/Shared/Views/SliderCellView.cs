namespace Shared.Views
{
	/// <summary>
	/// A <see cref="LabelCellView"/> with a slider; <see cref="StyleManager"/> styles it as one.
	/// </summary>
	public class SliderCellView : LabelCellView
	{
	}
}
