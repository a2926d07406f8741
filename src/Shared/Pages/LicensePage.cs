/*
 * Builds the license acceptance screen in code. Static texts come from the Translations struct
 * passed in, while the license text and accept command are bound by name to a LicensePageModel.
 * The page sets no BindingContext itself, so the caller must assign one for those two bindings to
 * resolve.
 */
using Shared.PageModels;
using Shared.Utils;
using Shared.ViewModels;
using Shared.Views;
using Xamarin.Forms;

namespace Shared.Pages
{
	public class LicensePage : ContentPage
	{
		public LicensePage(Translations translations)
		{
			Title = translations.AppTitle;

			var acceptButton = new CustomButton
			{
				Text = translations.Accept,
				Style = StyleManager.ThemeCommitButtonStyle	
			};
			acceptButton.SetBinding(
				Button.CommandProperty,
				new Binding(nameof(LicensePageModel.AcceptLicenseCommand), BindingMode.OneWay));

			// The license label sits inside a ScrollView so long license text can scroll while the
			// accept button stays below it.
			var licenseText = new Label();
			licenseText.SetBinding(
				Label.TextProperty,
				new Binding(nameof(LicensePageModel.License), BindingMode.OneWay));

			Content = new StackLayout
			{
				Padding = StyleManager.PagePadding,
				Children =
				{
					new Label
					{
						Text = translations.Welcome
					},
					new Label
					{
						Text = translations.PleaseAccept,
						Margin = StyleManager.ContentTopMargin
					},
					new Seperator
					{
						Margin = StyleManager.ContentTopMargin
					},
					new ScrollView
					{
						Padding = StyleManager.ContentVerticalMargin,
						Content = licenseText
					},
					new Seperator(),
					acceptButton
				}
			};
		}

		/// <summary>
		/// Caller-supplied strings for the fixed texts; any unset field stays null and shows as an
		/// empty label or title.
		/// </summary>
		public struct Translations
		{
			public string AppTitle { get; set; }
			public string Accept { get; set; }
			public string Welcome { get; set; }
			public string PleaseAccept { get; set; }
		}
	}
}
