using Xamarin.Forms;

namespace Shared.Views
{
	/// <summary>
	/// A view whose items are placed in the layout made by its ItemsPanelTemplate, which <see cref="StyleManager"/> sets.
	/// </summary>
	public class ItemsView : ContentView
	{
		public static readonly BindableProperty ItemsPanelTemplateProperty = BindableProperty.Create("ItemsPanelTemplate", typeof(DataTemplate), typeof(ItemsView));
	}
}
