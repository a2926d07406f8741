/*
 * Supplies the default control template for a boolean cell: a title label beside a checkmark image
 * that shows while Content is true, with text and styling taken from template bindings to the
 * cell. The subtitle label is built lazily: an observer watches the parent's Subtitle, and on the
 * first non-blank value it adds the label under the title and stops observing.
 */
using System;
using Xamarin.Forms;
using Shared.Utils;

namespace Shared.Views
{
	internal class CheckmarkCellView : CellView<bool>
	{
		protected override ControlTemplate GetDefaultTemplate()
		{
			return new ControlTemplate(typeof(Template));
		}

		private class Template : Grid
		{
			private Bindable<string> m_subtitleObserver;

			public Template()
			{
				VerticalOptions = LayoutOptions.Fill;
				HorizontalOptions = LayoutOptions.Fill;

				// Column 0 stretches for the text, and column 1 takes only the width the checkmark
				// image needs.
				ColumnDefinitions.Add(new ColumnDefinition
				{
					Width = GridLength.Star
				});
				ColumnDefinitions.Add(new ColumnDefinition
				{
					Width = GridLength.Auto
				});
				var l_titleLabel = new Label
				{
					LineBreakMode = LineBreakMode.WordWrap
				};
				l_titleLabel.SetBinding(Label.TextProperty, new TemplateBinding("Title", BindingMode.OneWay));
				l_titleLabel.SetBinding(Label.TextColorProperty, new TemplateBinding("TitleColor", BindingMode.OneWay));
				l_titleLabel.SetBinding(Label.FontAttributesProperty, new TemplateBinding("TitleFontAttributes", BindingMode.OneWay));
				l_titleLabel.SetBinding(Label.FontFamilyProperty, new TemplateBinding("TitleFontFamily", BindingMode.OneWay));
				l_titleLabel.SetBinding(Label.FontSizeProperty, new TemplateBinding("TitleFontSize", BindingMode.OneWay));

				Children.Add(new StackLayout
				{
					VerticalOptions = LayoutOptions.Center,
					Margin = new Thickness(0, 10),
					Spacing = 0,
					Children =
					{
						l_titleLabel
					}
				});

				var l_checkmarkImage = new Image
				{
					Source = "cell_check.png"
				};
				// Content is a bool here, so the image's visibility tracks it directly.
				l_checkmarkImage.SetBinding(VisualElement.IsVisibleProperty, new TemplateBinding("Content", BindingMode.OneWay));
				Children.Add(l_checkmarkImage, 1, 0);

				// The source is the template itself, so the path reaches its parent's Subtitle;
				// the field lets the handler detach later.
				m_subtitleObserver = new Bindable<string>(new Binding("Parent.Subtitle", BindingMode.OneWay, source: this), CreateSubtitleLabel);
			}

			private void CreateSubtitleLabel(Bindable<string> instance, string oldValue, string newValue)
			{
				// Blank values keep the observer alive, so no label is built until a real subtitle
				// appears.
				if (string.IsNullOrWhiteSpace(newValue))
					return;

				// Detaching here means the label is added at most once; later subtitle changes
				// reach it through its own template bindings.
				m_subtitleObserver.ValueChanged -= CreateSubtitleLabel;
				m_subtitleObserver = null;

				var l_subtitleLabel = new Label
				{
					Margin = new Thickness(0, StyleManager.IsIOS ? 2 : -1, 0, 0)
				};
				l_subtitleLabel.SetBinding(Label.TextProperty, new TemplateBinding("Subtitle", BindingMode.OneWay));
				l_subtitleLabel.SetBinding(Label.TextColorProperty, new TemplateBinding("SubtitleColor", BindingMode.OneWay));
				l_subtitleLabel.SetBinding(Label.FontAttributesProperty, new TemplateBinding("SubtitleFontAttributes", BindingMode.OneWay));
				l_subtitleLabel.SetBinding(Label.FontFamilyProperty, new TemplateBinding("SubtitleFontFamily", BindingMode.OneWay));
				l_subtitleLabel.SetBinding(Label.FontSizeProperty, new TemplateBinding("SubtitleFontSize", BindingMode.OneWay));
				// Visibility still follows Subtitle, so clearing it later hides the label rather
				// than removing it.
				l_subtitleLabel.SetBinding(VisualElement.IsVisibleProperty, new TemplateBinding
				{
					Path = "Subtitle",
					Mode = BindingMode.OneWay,
					Converter = NotNullOrWhitespaceToBoolConverter.Instance
				});

				(Children[0] as Layout<View>).Children.Add(l_subtitleLabel);
			}
		}
	}
}
