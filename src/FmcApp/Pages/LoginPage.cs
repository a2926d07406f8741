/*
 * Builds the login form, which binds username, password and a save-credentials switch two-way to
 * the BindingContext. It shows which PBX is being connected to and starts login through
 * LoginCommand. A warning is displayed whenever credentials are not to be saved.
 */
using Xamarin.Forms;
using Shared.Utils;

namespace FmcApp.Pages
{
	class LoginPage : ContentPage
	{
		public LoginPage()
		{
			Title = Translations.AuthenticationTitle;

			var connectionStateLabel = new Label();
			// The PBX name is placed into the translated connecting message. A null name is
			// replaced by the translated unknown text, so the label always has a readable value.
			connectionStateLabel.SetBinding(Label.TextProperty, new Binding("PbxName",  BindingMode.OneWay, new ValueConverter<string, string>(v => string.Format(Translations.AuthenticationConnectingTo, v ?? Translations.GeneralUnknown))));

			var discardDataWarningLabel = new Label { Text = Translations.AuthenticationDiscardDataWarning, TextColor = Shared.Views.StyleManager.ErrorTextColor};
			// SaveCredentials is inverted, so the warning appears only while the switch is off.
			discardDataWarningLabel.SetBinding(IsVisibleProperty, new Binding("SaveCredentials", BindingMode.OneWay, new ValueConverter<bool, bool>(v => !v)));

			var loginButton = new CustomButton { Text = Translations.GeneralLogin, Style = Shared.Views.StyleManager.ThemeCommitButtonStyle };
			loginButton.SetBinding(Button.CommandProperty, new Binding("LoginCommand", BindingMode.OneWay));

			var activityIndicator = new ActivityIndicator();
			// Spins while Connecting is true, next to the login button.
			activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("Connecting", BindingMode.OneWay));

			var stackLayout = new StackLayout {
				Children = {
					connectionStateLabel,
					new Label { Text = Translations.GeneralUsername, Style = Shared.Views.StyleManager.HeaderLabelStyle },
					new Shared.Views.EntryCellView { ContentBinding = new Binding ("Username", BindingMode.TwoWay) },
					new Label { Text = Translations.GeneralPassword, Style = Shared.Views.StyleManager.HeaderLabelStyle },
					new Shared.Views.EntryCellView { ContentBinding = new Binding ("Password", BindingMode.TwoWay), IsPassword = true },
					new Shared.Views.SwitchCellView
					{
						Title = Translations.GeneralSaveCredentials, 
						ContentBinding = new Binding("SaveCredentials", BindingMode.TwoWay)
					},
					discardDataWarningLabel,
					new StackLayout { Spacing = 20, Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.End, Children = { activityIndicator, loginButton } }
				}
			};

			// Padding sits on the ScrollView here rather than on the inner StackLayout.
			Content = new ScrollView {
				Padding = Shared.Views.StyleManager.PagePadding,
				Content = stackLayout
			};
		}

	}
}
