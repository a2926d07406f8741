/*
 * Renders a boolean setting cell as a two-column grid: title text in the wide first column and a
 * Switch in the narrow second. The template reads its text and styling from the cell through
 * template bindings, and the Switch is bound two-way, so toggling writes the new value back. A
 * subtitle label is added lazily: an observer watches the parent's Subtitle and adds the label the
 * first time it is non-blank, then stops watching.
 */
using System;
using System.Runtime.CompilerServices;
using Shared.Utils;
using Xamarin.Forms;

namespace Shared.Views
{
    /// <summary>
    /// A boolean cell whose look comes from the nested Template class.
    /// </summary>
    public class SwitchCellView : CellView<bool>
    {
        protected override ControlTemplate GetDefaultTemplate()
        {
            // Built from a type, so the template creates a new Template instance for each cell
            // that uses it.
            return new ControlTemplate(typeof(Template));
        }

        /// <summary>
        /// A Grid with row 0 only; child 0 is the text stack, which CreateSubtitleLabel later looks
        /// up by index.
        /// </summary>
        class Template : Grid
        {
            /// <summary>
            /// Watches the subtitle until it is first non-blank; set to null afterwards.
            /// </summary>
            private Bindable<string> m_subtitleObserver;

            public Template()
            {
                this.VerticalOptions = LayoutOptions.Fill;
                this.HorizontalOptions = LayoutOptions.Fill;

                // The star column takes the remaining width for text; the auto column sizes to the
                // Switch.
                ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = GridLength.Star,
                });
                ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = GridLength.Auto,
                });

                // Word wrap lets long titles grow the row instead of being cut off.
                var titleLabel = new Label
                {
                    LineBreakMode = LineBreakMode.WordWrap,
                };
                // Each TemplateBinding reads the matching Title property of the cell using this
                // template, so cell styles reach the label.
                titleLabel.SetBinding(Label.TextProperty, new TemplateBinding
                {
                    Path = CellView<bool>.TitleProperty.PropertyName,
                    Mode = BindingMode.OneWay,
                });
                titleLabel.SetBinding(Label.TextColorProperty, new TemplateBinding
                {
                    Path = CellView<bool>.TitleColorProperty.PropertyName,
                    Mode = BindingMode.OneWay,
                });
                titleLabel.SetBinding(Label.FontAttributesProperty, new TemplateBinding
                {
                    Path = CellView<bool>.TitleFontAttributesProperty.PropertyName,
                    Mode = BindingMode.OneWay,
                });
                titleLabel.SetBinding(Label.FontFamilyProperty, new TemplateBinding
                {
                    Path = CellView<bool>.TitleFontFamilyProperty.PropertyName,
                    Mode = BindingMode.OneWay,
                });
                titleLabel.SetBinding(Label.FontSizeProperty, new TemplateBinding
                {
                    Path = CellView<bool>.TitleFontSizeProperty.PropertyName,
                    Mode = BindingMode.OneWay,
                });

                // Added without row or column, so it goes into cell (0, 0). This must remain the
                // first child, because CreateSubtitleLabel reaches it as Children[0].
                Children.Add(new StackLayout
                {
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0, 10),
                    Spacing = 0,
                    Children =
                    {
                        titleLabel,
                    }
                });

                var switchControl = new Switch
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Center,
                };
                // TwoWay, so toggling the Switch writes the bool back to the cell's property named
                // by ContentPresenter.ContentProperty, and changes to that property move the
                // Switch.
                switchControl.SetBinding(Switch.IsToggledProperty, new TemplateBinding
                {
                    Path = ContentPresenter.ContentProperty.PropertyName,
                    Mode = BindingMode.TwoWay,
                });

                // Column 1, row 0: the auto-width column.
                Children.Add(switchControl, 1, 0);
                
                // The binding path goes through this template's Parent to reach Subtitle, and
                // CreateSubtitleLabel is called when the value changes.
                m_subtitleObserver = new Bindable<string>(
                    new Binding("Parent.Subtitle", BindingMode.OneWay, source: this), CreateSubtitleLabel);
            }

            /// <summary>
            /// Runs on each subtitle change until it first receives a non-blank value.
            /// </summary>
            private void CreateSubtitleLabel(Bindable<string> instance, string oldValue, string newValue)
            {
                // A null, empty or whitespace subtitle adds nothing, and the observer stays
                // attached for later changes.
                if (string.IsNullOrWhiteSpace(newValue))
                {
                    return;
                }

                // Detaching and clearing the observer means the label is added only once. After
                // that, subtitle changes reach the label through its own bindings.
                m_subtitleObserver.ValueChanged -= CreateSubtitleLabel;
                m_subtitleObserver = null;

                // A 2-unit top margin on iOS and -1 elsewhere sets the gap under the title.
                var subTitleLabel = new Label
                {
                    Margin = new Thickness(0, StyleManager.IsIOS ? 2 : -1, 0, 0)
                };
                subTitleLabel.SetBinding(Label.TextProperty, new TemplateBinding
                {
                    Path = CellView<bool>.SubtitleProperty.PropertyName,
                    Mode = BindingMode.OneWay,
                });
                subTitleLabel.SetBinding(Label.TextColorProperty, new TemplateBinding
                {
                    Path = CellView<bool>.SubtitleColorProperty.PropertyName,
                    Mode = BindingMode.OneWay,
                });
                subTitleLabel.SetBinding(Label.FontAttributesProperty, new TemplateBinding
                {
                    Path = CellView<bool>.SubtitleFontAttributesProperty.PropertyName,
                    Mode = BindingMode.OneWay,
                });
                subTitleLabel.SetBinding(Label.FontFamilyProperty, new TemplateBinding
                {
                    Path = CellView<bool>.SubtitleFontFamilyProperty.PropertyName,
                    Mode = BindingMode.OneWay,
                });
                subTitleLabel.SetBinding(Label.FontSizeProperty, new TemplateBinding
                {
                    Path = CellView<bool>.SubtitleFontSizeProperty.PropertyName,
                    Mode = BindingMode.OneWay,
                });

                // Visibility follows Subtitle, so the label hides again if the subtitle later
                // becomes blank.
                subTitleLabel.SetBinding(Label.IsVisibleProperty, new TemplateBinding
                {
                    Path = CellView<bool>.SubtitleProperty.PropertyName,
                    Converter = NotNullOrWhitespaceToBoolConverter.Instance,
                    Mode = BindingMode.OneWay,
                });

                ((StackLayout) Children[0]).Children.Add(subTitleLabel);
            }
        }
    }
}
