using Xamarin.Forms;

namespace Shared.Views
{
	/// <summary>
	/// A <see cref="LabelCellView"/> with a slider below its title and value.
	/// </summary>
	public class SliderCellView : LabelCellView
	{
		protected override ControlTemplate GetDefaultTemplate()
		{
			return new ControlTemplate(typeof(SliderTemplate));
		}

		private class SliderTemplate : Template
		{
			public SliderTemplate()
			{
				Children.Add(new Slider(), 0, 2, 1, 2);
			}
		}
	}
}
