using System.Collections;
using Xamarin.Forms;

namespace Shared.Views
{
	/// <summary>
	/// Repeats <see cref="ItemTemplate"/> for each item of <see cref="ItemsSource"/> inside the layout made by <see cref="ItemsPanelTemplate"/>.
	/// </summary>
	public class ItemsView : ContentView
	{
		public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ItemsView));
		public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ItemsView));
		public static readonly BindableProperty ItemsPanelTemplateProperty = BindableProperty.Create(nameof(ItemsPanelTemplate), typeof(DataTemplate), typeof(ItemsView));

		public IEnumerable ItemsSource
		{
			get => (IEnumerable)GetValue(ItemsSourceProperty);
			set => SetValue(ItemsSourceProperty, value);
		}

		public DataTemplate ItemTemplate
		{
			get => (DataTemplate)GetValue(ItemTemplateProperty);
			set => SetValue(ItemTemplateProperty, value);
		}

		public DataTemplate ItemsPanelTemplate
		{
			get => (DataTemplate)GetValue(ItemsPanelTemplateProperty);
			set => SetValue(ItemsPanelTemplateProperty, value);
		}
	}
}
