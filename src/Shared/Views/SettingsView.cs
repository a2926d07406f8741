using Xamarin.Forms;

namespace Shared.Views
{
	/// <summary>
	/// A column of setting cells, padded by its implicit style.
	/// </summary>
	public class SettingsView : StackLayout
	{
	}
}
