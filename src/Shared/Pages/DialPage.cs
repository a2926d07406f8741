/*
 * Builds a phone keypad page whose digit label is two-way bound to DialPageModel.Number. Tapping a
 * digit image appends that digit to the label text, and the binding's converters keep the model
 * holding only digits or an empty string while the label shows a single space when empty. A bottom
 * row of delete, call and clear images edits the same label or, for call, runs the model's
 * CallCommand; the toolbar item and the hardware back button both go through BackCommand.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Shared.PageModels;
using Shared.Utils;
using Shared.Views;
using Xamarin.Forms;

namespace Shared.Pages
{
    public class DialPage : ContentPage
    {
        public DialPage()
        {
            Title = SharedTranslations.AppTitleFull;

            // Outer padding is 64 on iOS and 52 elsewhere; the top inset and the stack spacing use
            // half of it (32 or 26), while the bottom keeps the full value.
            var gridPadding = StyleManager.IsIOS ? 64 : 52;
            var gridVerticalPadding = gridPadding / 2;
            var numberLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.MiddleTruncation,
                FontSize = 24,
            };
            // Model to label strips every non-digit and shows " " when nothing remains, e.g.
            // "12a3" shows "123" and null shows " "; label to model turns blank text back into "",
            // so the placeholder space never reaches the model.
            numberLabel.SetBinding(
                Label.TextProperty,
                new Binding(
                    nameof(DialPageModel.Number),
                    BindingMode.TwoWay,
                    new ValueConverter<string, string>(
                        value => StringUtils.ReplaceNullOrWhitespace(value == null ? "" : value.Where(c => c >= '0' && c <= '9').AggregateToString(), " "),
                        value => StringUtils.ReplaceNullOrWhitespace(value, "")
                    )
                )
            );
            var dialLayout = new StackLayout
            {
                Padding = new Thickness(gridPadding, gridVerticalPadding, gridPadding, gridPadding),
                Spacing = gridVerticalPadding,
                Children =
                {
                    numberLabel,
                    new Grid
                    {
                       VerticalOptions = LayoutOptions.FillAndExpand,
                       HorizontalOptions = LayoutOptions.FillAndExpand,
                       RowDefinitions = new RowDefinitionCollection(),
                       ColumnDefinitions = new ColumnDefinitionCollection(),
                       RowSpacing = 16,
                       ColumnSpacing = 24
                    }
                }
            };

            // Five equal star rows by three star columns: rows 0 to 2 hold 1 to 9, row 3 holds 0
            // in the middle column, and row 4 is filled by AddBottomButtons.
            var rows = 5;
            var columns = 3;

            for(var i = 0 ; i < rows; ++i)
                ((Grid)dialLayout.Children[1]).RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            for (var i = 0; i < columns; ++i)
                ((Grid)dialLayout.Children[1]).ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var numberIndex = 1;

            for (var row = 0; row < rows - 1; ++row)
            {
                for (var column = 0; column < columns; ++column)
                {
                    // Row 3 keeps only the middle column, so 0 sits centered under 8.
                    if (row == rows - 2 && column != 1)
                        continue;

                    var numberString = numberIndex.ToString();
                    var numberImage = new Image
                    {
                        BackgroundColor = Color.Transparent,
                        Source = "dial_" + numberString,
                        Aspect = Aspect.AspectFit,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        GestureRecognizers =
                        {
                            new TapGestureRecognizer
                            {
                                // numberString is declared inside the loop, so each closure
                                // captures its own digit rather than the last one.
                                Command = new Command(() => { numberLabel.Text = numberLabel.Text + numberString; }),
                            }
                        }
                    };

                    ((Grid)dialLayout.Children[1]).Children.Add(numberImage, column, row);

                    // Counts 1 through 9 and then wraps: after 9 the pre-increment gives 10, and
                    // 10 % 10 is 0, the digit placed in row 3.
                    numberIndex = ++numberIndex % 10;
                }
            }

            AddBottomButtons((Grid)dialLayout.Children[1], numberLabel);

            Content = dialLayout;

            ToolbarItem toolbarItem = new ToolbarItem { Icon = "cancel_icon" };
            toolbarItem.SetBinding(ToolbarItem.CommandProperty, nameof(DialPageModel.BackCommand));
            ToolbarItems.Add(toolbarItem);
        }

        /// <summary>
        /// Builds a nested grid for the last keypad row and spans it across all three columns. Its
        /// star rows are weighted 24, 4, 48, 4, where 4 is half the difference between the icon
        /// height 56 and the text height 48; delete and clear span rows 1 to 3 while call sits only
        /// in row 2.
        /// </summary>
        void AddBottomButtons(Grid phoneGrid, Label numberLabel)
        {
            int iconHeight = 56;
            int textHeight = 48;
            int margin = (iconHeight - textHeight) / 2;

            var bottomGrid = new Grid
            {
                RowDefinitions =
                {
                    {new RowDefinition {Height = new GridLength(24, GridUnitType.Star)}},
                    {new RowDefinition {Height = new GridLength(margin, GridUnitType.Star)}},
                    {new RowDefinition {Height = new GridLength(textHeight, GridUnitType.Star)}},
                    {new RowDefinition {Height = new GridLength(margin, GridUnitType.Star)}},
                },
                ColumnSpacing = 24,
                RowSpacing = 0
            };

            AddBottomButton(bottomGrid, 0, 1, 3, "delete_icon", new Command(() =>
            {
                // Removes the last character, or resets to the " " placeholder when one or zero
                // characters remain, so the label never becomes empty; a null Text also takes the
                // placeholder path.
                numberLabel.Text = numberLabel.Text?.Length > 1 ? numberLabel.Text.Remove(numberLabel.Text.Length - 1) : " ";
            }));

            AddBottomButton(bottomGrid, 1, 2, 1, StyleManager.IsIOS ? "call_icon" : "dial_call", new Command(() =>
            {
                // The placeholder space counts as blank, so call does nothing until at least one
                // digit is entered.
                if(!string.IsNullOrWhiteSpace(numberLabel.Text))
                    (BindingContext as DialPageModel)?.CallCommand?.TryExecute();
            }));

            AddBottomButton(bottomGrid, 2, 1, 3, "clear_icon", new Command(() =>
            {
                numberLabel.Text = " ";
            }));

            // Placed in the last row (index 4, span 1) across columns 0 to 3.
            phoneGrid.Children.Add(bottomGrid, 0, 3, phoneGrid.RowDefinitions.Count - 1, phoneGrid.RowDefinitions.Count);
        }

        void AddBottomButton(Grid grid, int column, int row, int rowSpan, string icon, ICommand command)
        {
            var button = new Image
            {
                BackgroundColor = Color.Transparent,
                Source = icon,
                Aspect = Aspect.AspectFit,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                GestureRecognizers =
                {
                    new TapGestureRecognizer
                    {
                        Command = command
                    }
                }
            };

            // Dims each bottom image to half opacity while Number is null or blank, and shows it
            // fully once a digit is present.
            button.SetBinding(Image.OpacityProperty, new Binding(nameof(DialPageModel.Number), converter: new ValueConverter<string, double>((value) => string.IsNullOrWhiteSpace(value) ? 0.5 : 1.0)));

            grid.Children.Add(button, column, column + 1, row, row + rowSpan);
        }

        protected override bool OnBackButtonPressed()
        {
            // Returns true when BackCommand's TryExecute reports true; otherwise falls back to the
            // base handling.
            return (BindingContext as DialPageModel)?.BackCommand?.TryExecute() == true || base.OnBackButtonPressed();
        }
    }
}
