/*
 * Lists phone book entries bound from a PhoneBookListPageModel, with a search bar that a toolbar
 * button toggles. Tapping an entry runs that entry's SelectCommand. The search field writes
 * SearchText back to the page model. Hiding the bar clears the text, so SearchText is reset to an
 * empty string.
 */
using Shared.PageModels.PhoneBook;
using Shared.Utils;
using Shared.ViewModels;
using Shared.Views;
using Xamarin.Forms;

namespace Shared.Pages.PhoneBook
{
	public class PhoneBookListPage : ContentPage
	{
		public PhoneBookListPage()
		{
			var list = new ListView
			{
				ItemTemplate = new DataTemplate(() =>
				{
					var nameLabel = new Label
					{
						Margin = new Thickness(16, 0),
						HorizontalOptions = LayoutOptions.FillAndExpand,
						VerticalOptions = LayoutOptions.Center,
						BackgroundColor = Color.Transparent
					};
					// Each row shows DisplayName, then CompanyName on a new line in subtitle size;
					// blank values are skipped. Example: blank DisplayName and company "Acme"
					// gives "Acme" alone, in label size, because it becomes the first span.
					nameLabel.SetBinding(
						Label.FormattedTextProperty,
						new Binding(nameof(MultiBindingSource<string>.Values), BindingMode.OneWay)
						{
							Source = new MultiBindingSource<string>(nameLabel,
								new Binding(nameof(PhoneBookEntry.DisplayName)),
								new Binding(nameof(PhoneBookEntry.CompanyName))),
							Converter = new ValueConverter<string[], FormattedString>(value =>
							{
								var formatted = new FormattedString();
								for (int i = 0; i < value.Length; i++)
								{
									if (!string.IsNullOrWhiteSpace(value[i]))
									{
										formatted.Spans.Add(new Span
										{
											Text = formatted.Spans.Count > 0 ? "\n" + value[i] : value[i],
											FontSize = formatted.Spans.Count > 0 ? StyleManager.SubtitleFontSize : StyleManager.LabelFontSize
										});
									}
								}
								return formatted;
							})
						});

					var grid = new Grid();
					grid.Children.Add(nameLabel, 0, 0);

					return grid.ToCell();
				})
			};

			list.SetBinding(
				ItemsView<Cell>.ItemsSourceProperty,
				new Binding(nameof(PhoneBookListPageModel.Entries), BindingMode.OneWay));
			// Only items that are PhoneBookEntry run a command; any other item type is ignored.
			list.ItemTapped += (s, e) =>
			{
				if (e.Item is PhoneBookEntry entry)
				{
					entry.SelectCommand.TryExecute();
				}
			};
			// Clears the selection so no row stays highlighted after a tap.
			list.ItemSelected += (s, e) => list.SelectedItem = null;

			var content = new StackLayout();

			const int searchMargin = 5;
			var searchEntry = new Entry
			{
				Margin = new Thickness(searchMargin, 0)
			};
			// Two-way binding so typing in the field updates SearchText on the page model.
			searchEntry.SetBinding(
				Entry.TextProperty,
				new Binding(nameof(PhoneBookListPageModel.SearchText), BindingMode.TwoWay));

			// The search bar starts hidden and sits above the list inside the same StackLayout.
			var searchBar = new Grid
			{
				IsVisible = false,
				BackgroundColor = StyleManager.ThemeColor,
				Children =
				{
					new Frame
					{
						Margin = new Thickness(10, 5),
						Padding = 0,
						CornerRadius = 10,
						BackgroundColor = StyleManager.PageBackgroundColor,
						Content = searchEntry
					}
				}
			};

			content.Children.Add(searchBar);
			content.Children.Add(list);

			Content = content;

			ToolbarItems.Add(new ToolbarItem
			{
				Icon = "search_icon",
				Command = new Command(() =>
				{
					// Hiding the bar also empties the field, which resets SearchText through the
					// two-way binding; showing it keeps whatever text was there.
					if (searchBar.IsVisible)
					{
						searchBar.IsVisible = false;
						searchEntry.Text = "";
					}
					else
					{
						searchBar.IsVisible = true;
					}
				})
			});
		}
	}
}
