/*
 * Builds a page that shows the app version and the license text, both read through bindings from
 * whatever object is set as the page's BindingContext. The constructor stacks a version row, a
 * Seperator, a scrolling license label and a second Seperator, taking padding and margins from
 * StyleManager; the version row comes from CreateAppVersionView.
 */
using Shared.Views;
using Xamarin.Forms;

namespace Shared.Pages
{
    public class AppInfoPage : ContentPage
    {
        public AppInfoPage()
        {
            Title = SharedTranslations.AppInfoTitle;

            var licenseLabel = new Label();
            // Bound by path only, so the label stays empty until a BindingContext with a License
            // property is assigned; the ScrollView around it lets long text scroll instead of
            // stretching the page.
            licenseLabel.SetBinding(Label.TextProperty, new Binding("License"));

            Content = new StackLayout
            {
                Padding = StyleManager.PagePadding,
                Children =
                {
                    CreateAppVersionView(),
                    new Seperator
                    {
                        Margin = StyleManager.ContentTopMargin
                    },
                    new ScrollView
                    {
                        Padding = StyleManager.ContentVerticalMargin,
                        Content = licenseLabel
                    },
                    new Seperator
                    {
                        Margin = StyleManager.ContentBottomMargin
                    }
                }
            };
        }

        /// <summary>
        /// Returns a two-column grid with the translated caption in the star-width left column and
        /// the bound version in the auto-width right column, so the version is sized to its content
        /// and the caption is truncated in the middle when space runs short.
        /// </summary>
        static View CreateAppVersionView()
        {
            var appVersionNameLabel = new Label
            {
                BackgroundColor = Color.Transparent,
                LineBreakMode = LineBreakMode.MiddleTruncation,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,

                Text = SharedTranslations.AppInfoAppVersion
            };

            var appVersionValueLabel = new Label
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Opacity = 0.7,
                FontSize = 15
            };

            appVersionValueLabel.SetBinding(Label.TextProperty, new Binding("AppVersion"));

            // The second row has an absolute height of 0.5 and no child, leaving a thin fixed
            // strip under the labels; children are placed as (view, column, row).
            return new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition {Height = GridLength.Auto},
                    new RowDefinition {Height = new GridLength(0.5)}
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition {Width = GridLength.Star},
                    new ColumnDefinition {Width = GridLength.Auto}
                },
                Children =
                {
                    {appVersionNameLabel, 0, 0},
                    {appVersionValueLabel, 1, 0}
                }
            };
        }
    }
}
