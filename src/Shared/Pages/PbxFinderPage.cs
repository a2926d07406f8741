/*
 * Shows a centered spinner and a searching message while a search runs elsewhere. The page has no
 * buttons and nothing in it ends the search, so the owner must navigate away when done.
 */
using Shared.Utils;
using Shared.ViewModels;
using Shared.Views;
using Xamarin.Forms;

namespace Shared.Pages
{
	public class PbxFinderPage : ContentPage
	{
		/// <summary>
		/// Returning true marks the press as handled, so the hardware back button never pops this
		/// page; removing it is up to the owner.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			// Disables back button while still searching
			return true;
		}

		public PbxFinderPage(Translations translations)
		{
			Title = translations.Title;

			Content = new StackLayout
			{
				VerticalOptions = LayoutOptions.Center,
				Padding = StyleManager.PagePadding,
				Spacing = 16,
				Children =
				{
					new ActivityIndicator
					{
						IsRunning = true
					},
					new Label
					{
						Text = translations.Searching,
						HorizontalOptions = LayoutOptions.Center
					}
				}
			};
		}

		public struct Translations
		{
			public string Title { get; set; }
			public string Searching { get; set; }
		}
	}
}
