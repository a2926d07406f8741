// Stand-in for Xamarin.Forms: cells and list views.
using System.Collections;

namespace Xamarin.Forms
{
	/// <summary>A row of a list.</summary>
	public abstract class Cell : Element
	{
		public double Height { get; set; } = -1;
	}

	/// <summary>A row that shows a view.</summary>
	public class ViewCell : Cell
	{
		View m_view;

		public View View
		{
			get => m_view;
			set
			{
				m_view = value;
				if (value != null)
					value.Parent = this;
				OnPropertyChanged(nameof(View));
			}
		}
	}

	/// <summary>A view that makes one visual per item of <see cref="ItemsSource"/>.</summary>
	public abstract class ItemsView<TVisual> : View where TVisual : BindableObject
	{
		public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ItemsView<TVisual>));
		internal static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ItemsView<TVisual>));

		internal ItemsView()
		{
		}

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
	}

	/// <summary>A list of rows, one cell per item.</summary>
	public class ListView : ItemsView<Cell>
	{
		public static readonly BindableProperty RowHeightProperty = BindableProperty.Create(nameof(RowHeight), typeof(int), typeof(ListView), -1);
		public static readonly BindableProperty SeparatorColorProperty = BindableProperty.Create("SeparatorColor", typeof(Color), typeof(ListView));
		internal static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(object), typeof(ListView));
		public static readonly BindableProperty HeaderTemplateProperty = BindableProperty.Create("HeaderTemplate", typeof(DataTemplate), typeof(ListView));
		public static readonly BindableProperty FooterProperty = BindableProperty.Create("Footer", typeof(object), typeof(ListView));
		public static readonly BindableProperty FooterTemplateProperty = BindableProperty.Create("FooterTemplate", typeof(DataTemplate), typeof(ListView));
		internal static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(ListView), null, BindingMode.TwoWay);

		public event EventHandler<ItemTappedEventArgs> ItemTapped;
		public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;

		public int RowHeight
		{
			get => (int)GetValue(RowHeightProperty);
			set => SetValue(RowHeightProperty, value);
		}

		public object Header
		{
			get => GetValue(HeaderProperty);
			set => SetValue(HeaderProperty, value);
		}

		public object SelectedItem
		{
			get => GetValue(SelectedItemProperty);
			set => SetValue(SelectedItemProperty, value);
		}

		// The row of item was tapped: it becomes the selected item.
		internal void SendItemTapped(object item)
		{
			SelectedItem = item;
			ItemSelected?.Invoke(this, new SelectedItemChangedEventArgs());
			ItemTapped?.Invoke(this, new ItemTappedEventArgs(item));
		}
	}

	/// <summary>Tells which item was tapped.</summary>
	public class ItemTappedEventArgs : System.EventArgs
	{
		internal ItemTappedEventArgs(object item)
		{
			Item = item;
		}

		public object Item { get; }
	}

	/// <summary>Tells that the selected item changed.</summary>
	public class SelectedItemChangedEventArgs : System.EventArgs
	{
	}
}
