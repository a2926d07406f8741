/*
 * A view cell that stores, once at construction, whether selection visuals are enabled.
 */
using Xamarin.Forms;

namespace Shared.Views
{
	public class CustomViewCell : ViewCell
	{
		public bool IsSelectionVisualEnabled { get; }

		public CustomViewCell(bool isSelectionVisualEnabled = true) : base()
		{
			IsSelectionVisualEnabled = isSelectionVisualEnabled;
		}
	}
}
