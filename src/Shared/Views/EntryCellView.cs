using Xamarin.Forms;

namespace Shared.Views
{
	/// <summary>
	/// A cell view with an entry whose text is the two-way <see cref="CellView{V}.Content"/>; the title is its placeholder.
	/// </summary>
	public class EntryCellView : CellView<string>
	{
		public static readonly BindableProperty IsPasswordProperty = BindableProperty.Create(nameof(IsPassword), typeof(bool), typeof(EntryCellView));
		public static readonly BindableProperty KeyboardProperty = BindableProperty.Create(nameof(Keyboard), typeof(Keyboard), typeof(EntryCellView));

		/// <summary>
		/// Whether the entry hides what is typed.
		/// </summary>
		public bool IsPassword
		{
			get
			{
				return (bool)GetValue(IsPasswordProperty);
			}
			set
			{
				SetValue(IsPasswordProperty, value);
			}
		}

		/// <summary>
		/// The keyboard the entry asks for.
		/// </summary>
		public Keyboard Keyboard
		{
			get
			{
				return (Keyboard)GetValue(KeyboardProperty);
			}
			set
			{
				SetValue(KeyboardProperty, value);
			}
		}

		protected override ControlTemplate GetDefaultTemplate()
		{
			return new ControlTemplate(typeof(Template));
		}

		private class Template : Grid
		{
			public Template()
			{
				VerticalOptions = LayoutOptions.Fill;
				HorizontalOptions = LayoutOptions.Fill;

				var entry = new Entry
				{
					HorizontalOptions = LayoutOptions.Fill,
					VerticalOptions = LayoutOptions.Center
				};
				entry.SetBinding(Entry.TextProperty, new TemplateBinding(ContentPresenter.ContentProperty.PropertyName, BindingMode.TwoWay));
				entry.SetBinding(Entry.PlaceholderProperty, new TemplateBinding(nameof(Title), BindingMode.OneWay));
				entry.SetBinding(Entry.IsPasswordProperty, new TemplateBinding(nameof(IsPassword), BindingMode.OneWay));
				entry.SetBinding(InputView.KeyboardProperty, new TemplateBinding(nameof(Keyboard), BindingMode.OneWay));

				Children.Add(entry, 0, 0);
				Children.Add(CreateTemplateLabel(nameof(Subtitle), nameof(Subtitle)), 0, 1);
			}
		}
	}
}
