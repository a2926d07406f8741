/*
 * Builds the side menu page: a logo image above a ListView. The ListView is exposed through
 * ItemListView so the owner can fill it and handle its selections.
 */
using Shared.Utils;
using Shared.ViewModels;
using Shared.Views;
using Xamarin.Forms;

namespace Shared.Pages
{
	public class MenuPage : ContentPage
	{
		public ListView ItemListView { get; }

		public MenuPage()
		{
			ItemListView = new ListView();

			// On iOS the logo gets 24 above it and 24 - 16 = 8 below it; on other platforms both
			// margins are 0.
			int topPaddingMain = StyleManager.IsIOS ? 24 : 0;
			int topPaddingSecondary = StyleManager.IsIOS ? 16 : 0;

			Title = SharedTranslations.MenuTitle;
			BackgroundColor = StyleManager.ThemeColor;
			Icon = "menu_icon.png";
			Content = new StackLayout
			{
				Children =
				{
					new Image
					{
						Margin = new Thickness(0, topPaddingMain, 0, topPaddingMain - topPaddingSecondary),
						Source = "menu_logo.png",
						Aspect = Aspect.AspectFit,
						BackgroundColor = StyleManager.ThemeColor
					},
					ItemListView
				},
			};
		}
	}
}
