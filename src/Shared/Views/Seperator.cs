using Xamarin.Forms;

namespace Shared.Views
{
	/// <summary>
	/// A thin horizontal line between views; its colour and height come from its style.
	/// </summary>
	public class Seperator : BoxView
	{
	}
}
