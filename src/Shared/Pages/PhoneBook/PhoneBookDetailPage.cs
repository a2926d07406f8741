/*
 * Shows the details of one phone book entry, which is expected as BindingContext. The title binds
 * to DisplayName. A header shows a combined name and company block, and a notice that appears only
 * when there are no numbers. The rows list each number with a call icon. Every binding resolves
 * against PhoneBookEntry property names, so renaming them breaks the page silently.
 */
using Shared.PageModels.PhoneBook;
using Shared.Utils;
using Shared.ViewModels;
using Shared.Views;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Shared.Pages.PhoneBook
{
	public class PhoneBookDetailPage : ContentPage
	{
		public PhoneBookDetailPage()
		{
			SetBinding(
				TitleProperty,
				new Binding(nameof(PhoneBookEntry.DisplayName), BindingMode.OneWay));

			var displayLabel = new Label
			{
				Margin = new Thickness(0, 0, 0, StyleManager.ContentTopMargin.Top)
			};
			// Visibility binds to the label's own FormattedText, with the label as the source. The
			// label therefore hides itself when the converter below yields no spans or null.
			displayLabel.SetBinding(
				IsVisibleProperty,
				new Binding(nameof(Label.FormattedText), BindingMode.OneWay)
				{
					Source = displayLabel,
					Converter = new ValueConverter<FormattedString, bool>(v => v?.Spans.Count > 0)
				});
			// Combines Surname, GivenName and CompanyName into one string array. The converter
			// indexes that array in the same order as its titles array.
			displayLabel.SetBinding(
				Label.FormattedTextProperty,
				new Binding(nameof(MultiBindingSource<string>.Values), BindingMode.OneWay)
				{
					Source = new MultiBindingSource<string>(displayLabel,
						new Binding(nameof(PhoneBookEntry.Surname)),
						new Binding(nameof(PhoneBookEntry.GivenName)),
						new Binding(nameof(PhoneBookEntry.CompanyName))),
					Converter = new ValueConverter<string[], FormattedString>(value =>
					{
						var formatted = new FormattedString();
						var titles = new[]
						{
							SharedTranslations.PhoneBookTitleSurname,
							SharedTranslations.PhoneBookTitleGivenName,
							SharedTranslations.PhoneBookTitleCompany
						};
						// Each non-blank field adds a colored title span and a value span, and
						// every pair after the first is preceded by a blank line. Example: Surname
						// "Smith", GivenName blank, Company "Acme" gives "Surname: Smith", a blank
						// line, then "Company: Acme".
						for (int i = 0; i < value.Length; i++)
						{
							if (!string.IsNullOrWhiteSpace(value[i]))
							{
								formatted.Spans.Add(new Span
								{
									Text = (formatted.Spans.Count > 0 ? "\n\n" : "") + titles[i] + ": ",
									TextColor = StyleManager.ThemeColor
								});
								formatted.Spans.Add(new Span
								{
									Text = value[i]
								});
							}
						}
						return formatted;
					})
				});

			var noNumbersLabel = new Label
			{
				Text = SharedTranslations.PhoneBookNoNumbers
			};
			// Shown only when Numbers is null or has no items.
			noNumbersLabel.SetBinding(
				IsVisibleProperty,
				new Binding(nameof(PhoneBookEntry.Numbers), BindingMode.OneWay)
				{
					Converter = new ValueConverter<IEnumerable<PhoneBookNumber>, bool>(v => v == null || !v.Any())
				});

			var listView = new ListView
			{
				RowHeight = 80,
				ItemTemplate = new DataTemplate(() =>
				{
					var label = new Label
					{
						WidthRequest = 125,
						VerticalOptions = LayoutOptions.Center,
						TextColor = StyleManager.ThemeColor
					};
					label.SetBinding(
						Label.TextProperty,
						new Binding(nameof(PhoneBookNumber.Type), BindingMode.OneWay));

					var numberLabel = new Label
					{
						HorizontalOptions = LayoutOptions.FillAndExpand,
						VerticalOptions = LayoutOptions.Center
					};
					numberLabel.SetBinding(
						Label.TextProperty, 
						new Binding(nameof(PhoneBookNumber.CallNumber), BindingMode.OneWay));

					// Only the call icon carries the tap gesture, so the number's Command runs
					// only when the icon is tapped, not the rest of the row.
					var clickGesture = new TapGestureRecognizer();
					clickGesture.SetBinding(
						TapGestureRecognizer.CommandProperty,
						new Binding(nameof(PhoneBookNumber.Command)));

					var callImage = new Image
					{
						Source = "call_icon.png",
						WidthRequest = 24,
						HeightRequest = 24,
						VerticalOptions = LayoutOptions.Center,
						HorizontalOptions = LayoutOptions.End,
						GestureRecognizers =
						{
							clickGesture
						},
						Aspect = Aspect.AspectFit
					};

					return new StackLayout
					{
						Padding = StyleManager.PagePadding.ToHorizontal(),
						Orientation = StackOrientation.Horizontal,
						VerticalOptions = LayoutOptions.Fill,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						Margin = new Thickness(0, 8),
						Children =
						{
							label,
							numberLabel,
							callImage
						}
					}.ToCell();
				}),
				Header = new StackLayout
				{
					Orientation = StackOrientation.Vertical,
					Padding = StyleManager.PagePadding,
					Children = 
					{
						displayLabel,
						noNumbersLabel,
						new Seperator
						{
							Margin = StyleManager.PageHorizontalPadding.Scale(-1),
							Style = StyleManager.ThinSeperatorStyle
						}
					}
				}
			};
			// The rows are the entry's Numbers; a null Numbers leaves the list empty while the
			// header still shows.
			listView.SetBinding(
				ItemsView<Cell>.ItemsSourceProperty,
				new Binding(nameof(PhoneBookEntry.Numbers), BindingMode.OneWay));
			// Clearing the selection keeps rows from staying highlighted. The resulting second
			// ItemSelected event only sets null again.
			listView.ItemSelected += (s, e) => listView.SelectedItem = null;

			Content = listView;
		}
	}
}
