/*
 * Builds the call forwarding form, whose cells bind two-way by property name to a
 * CallForwardingPageModel set as BindingContext. The edits are committed when the page disappears,
 * by running the model's OKCommand through CommandUtils.TryExecute. The Cancel toolbar item sets a
 * flag before popping so that this commit is skipped. OnAppearing clears the flag, so each showing
 * of the page starts out saving.
 */
using Shared.Utils;
using Shared.Views;
using Xamarin.Forms;
using FmcApp.PageModels;

namespace FmcApp.Pages
{
	/// <summary>
	/// ContentPage which displays and allows modifing call forwarding information.
	/// </summary>
	class CallForwardingPage : ContentPage
	{
		/// <summary>
		/// Set only by the Cancel command and cleared on every appearance; OnDisappearing reads it
		/// to choose between saving and discarding.
		/// </summary>
		private bool m_canceled;

		public CallForwardingPage()
		{
			Title = Translations.CallForwardingTitle;

			var targetNumber = new EntryCellView ();
			targetNumber.SetBinding(CellView<string>.ContentProperty, new Binding("TargetNumber", BindingMode.TwoWay));
			var callForwarding = new SwitchCellView ()
			{
				Title = Translations.CallForwardingCallForwarding
			};
			callForwarding.SetBinding(CellView<bool>.ContentProperty, new Binding("CallForwarding", BindingMode.TwoWay));
			var parallelCall = new SwitchCellView ()
			{
				Title = Translations.CallForwardingParallelCall
			};
			parallelCall.SetBinding(CellView<bool>.ContentProperty, new Binding("ParallelCall", BindingMode.TwoWay));

			var callThroughNumber = new EntryCellView ();
			callThroughNumber.SetBinding(CellView<string>.ContentProperty, new Binding("CallThroughNumber", BindingMode.TwoWay));

			var pin = new EntryCellView
			{
				IsPassword = true
			};
			pin.SetBinding(CellView<string>.ContentProperty, new Binding ("Pin", BindingMode.TwoWay));

			var callThroughLayout = new StackLayout {
				Children = {
					new Label { Text = Translations.CallForwardingCallThrough, Style = StyleManager.HeaderLabelStyle }, callThroughNumber,
					new Label { Text = Translations.CallForwardingPin, Style = StyleManager.HeaderLabelStyle }, pin
				}
			};
			// The call-through number and PIN are shown only while ParallelCall is true, so
			// toggling the parallel call switch shows or hides them at once.
			callThroughLayout.SetBinding(IsVisibleProperty, new Binding("ParallelCall", BindingMode.OneWay));

			Content = new ScrollView {
				Content = new StackLayout {
					Padding = StyleManager.PagePadding,
					Children = {
						new Label { Text = Translations.CallForwardingPleaseSetTarget },
						new Label { Text = Translations.CallForwardingTarget, Style = StyleManager.HeaderLabelStyle }, targetNumber,
						callForwarding,
						parallelCall,
						callThroughLayout
					}
				}
			};

			ToolbarItems.Add (new ToolbarItem {
				Text = Translations.GeneralCancel,
				Command = new Command (delegate {
					// The flag must be set before PopAsync, because popping makes the page
					// disappear, and OnDisappearing would otherwise commit the edits being
					// cancelled.
					m_canceled = true;
					Navigation.PopAsync ();
				})
			});
		}

		protected override void OnAppearing ()
		{
			// Clears a cancel from an earlier showing, so the next disappearance saves again.
			m_canceled = false;
			base.OnAppearing ();
		}

		protected override void OnDisappearing ()
		{
			// Any disappearance not preceded by Cancel commits. A binding context of another type,
			// or a null OKCommand, leaves nothing to run.
			if (m_canceled == false) {
				var pageModel = BindingContext as CallForwardingPageModel;
				if (pageModel != null) {
					var command = pageModel.OKCommand;
					if (command != null)
						CommandUtils.TryExecute (command);
				}
			}

			base.OnDisappearing ();
		}

	}
}
