/*
 * Builds the PBX connection form, with host and port entries, a notice when no PBX was found, and
 * buttons to search again and to connect. The page holds no logic of its own. Every value and
 * action comes by binding name from whatever object is set as its BindingContext.
 */
using Xamarin.Forms;
using Shared.Utils;

namespace FmcApp.Pages
{
	class ConnectionPage : ContentPage
	{
		public ConnectionPage()
		{
			Title = Translations.SystemConfigurationTitle;

			var noPbxFoundLabel = new Label { Text = Translations.SystemConfigurationNoPbxFound };
			// PbxFound is inverted, so the notice shows only when it is false.
			noPbxFoundLabel.SetBinding(IsVisibleProperty, new Binding("PbxFound", BindingMode.OneWay, new ValueConverter<bool, bool>(v => !v)));

			var connectionButton = new CustomButton { Text = Translations.GeneralConnect, Style = Shared.Views.StyleManager.ThemeCommitButtonStyle };
			connectionButton.SetBinding(Button.CommandProperty, new Binding("ConnectCommand", BindingMode.OneWay));

			var hostEntry = new Shared.Views.EntryCellView();
			hostEntry.SetBinding(Shared.Views.CellView<string>.ContentProperty, new Binding("Host", BindingMode.TwoWay));
			// The numeric keyboard only chooses the on-screen layout. The value still binds as a
			// string to Port.
			var portEntry = new Shared.Views.EntryCellView { Keyboard = Keyboard.Numeric};
			portEntry.SetBinding(Shared.Views.CellView<string>.ContentProperty, new Binding("Port", BindingMode.TwoWay));

			var reloadPbxButton = new CustomButton { Text = Translations.SystemConfigurationSearchPbxAgain, Style = Shared.Views.StyleManager.ThemeCommitButtonStyle };
			// The search button and the connect button both forward taps to commands on the
			// binding context. Their enabled state follows those commands.
			reloadPbxButton.SetBinding(Button.CommandProperty, new Binding("PbxFinderCommand", BindingMode.OneWay));

			var activityIndicator = new ActivityIndicator();
			// Spins while Connecting is true, beside the two buttons in the right-aligned row
			// below.
			activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("Connecting", BindingMode.OneWay));

			Content = new ScrollView
			{
				Content = new StackLayout {
					Padding = Shared.Views.StyleManager.PagePadding,
					Children = {
						noPbxFoundLabel,
						new Label { Text = Translations.GeneralIPAddress, Style = Shared.Views.StyleManager.HeaderLabelStyle }, hostEntry,
						new Label { Text = Translations.GeneralPort, Style = Shared.Views.StyleManager.HeaderLabelStyle }, portEntry,
						new StackLayout { Spacing = 20, Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.End, Children = { activityIndicator, reloadPbxButton, connectionButton } }
					},
				}
			};
		}
	}
}
