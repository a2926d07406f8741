// Stand-in for Xamarin.Forms: cells and list views.
using System.Collections;
using System.Collections.Specialized;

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
		internal static readonly BindableProperty ViewProperty = BindableProperty.CreateChild(nameof(View), typeof(View), typeof(ViewCell));

		public View View
		{
			get => (View)GetValue(ViewProperty);
			set => SetValue(ViewProperty, value);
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

	/// <summary>A list of rows, one cell per item, following changes of the items.</summary>
	public class ListView : ItemsView<Cell>
	{
		public static readonly BindableProperty RowHeightProperty = BindableProperty.Create(nameof(RowHeight), typeof(int), typeof(ListView), -1);
		public static readonly BindableProperty SeparatorColorProperty = BindableProperty.Create("SeparatorColor", typeof(Color), typeof(ListView));
		internal static readonly BindableProperty HeaderProperty = BindableProperty.CreateChild(nameof(Header), typeof(object), typeof(ListView));
		public static readonly BindableProperty HeaderTemplateProperty = BindableProperty.Create("HeaderTemplate", typeof(DataTemplate), typeof(ListView));
		public static readonly BindableProperty FooterProperty = BindableProperty.Create("Footer", typeof(object), typeof(ListView));
		public static readonly BindableProperty FooterTemplateProperty = BindableProperty.Create("FooterTemplate", typeof(DataTemplate), typeof(ListView));
		/// <summary>
		/// SelectedItem is two-way by default in this stub, while Xamarin.Forms makes it
		/// OneWayToSource, so there a plain binding never copies the source value into the list.
		/// </summary>
		internal static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(ListView), null, BindingMode.TwoWay);

		readonly List<Cell> m_cells = new List<Cell>();
		INotifyCollectionChanged m_observed;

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

		/// <summary>The selected item; each change raises <see cref="ItemSelected"/>.</summary>
		public object SelectedItem
		{
			get => GetValue(SelectedItemProperty);
			set => SetValue(SelectedItemProperty, value);
		}

		// The cells, one per item, in the order of the items.
		internal IReadOnlyList<Cell> Cells => m_cells;

		// The row of cell was tapped: its item becomes the selected item, then ItemTapped.
		internal void TapRow(Cell cell)
		{
			var item = cell.BindingContext;
			SelectedItem = item;
			ItemTapped?.Invoke(this, new ItemTappedEventArgs(item));
		}

		internal override void OnValueChanged(BindableProperty property, object old, object value)
		{
			base.OnValueChanged(property, old, value);
			if (property == ItemsSourceProperty || property == ItemTemplateProperty)
				Reset();
			else if (property == SelectedItemProperty)
				ItemSelected?.Invoke(this, new SelectedItemChangedEventArgs(value));
		}

		void Reset()
		{
			if (m_observed != null)
				m_observed.CollectionChanged -= OnItemsChanged;
			m_observed = ItemsSource as INotifyCollectionChanged;
			if (m_observed != null)
				m_observed.CollectionChanged += OnItemsChanged;
			RemoveCells(0, m_cells.Count);
			foreach (var item in ItemsSource ?? new object[0])
				m_cells.Add(CreateCell(item));
		}

		Cell CreateCell(object item)
		{
			// With no item template this stub gives each item an empty ViewCell, while
			// Xamarin.Forms makes a TextCell whose text is the item's ToString().
			var cell = ItemTemplate?.CreateContent() as Cell ?? new ViewCell();
			cell.BindingContext = item;
			cell.Parent = this;
			return cell;
		}

		void RemoveCells(int index, int count)
		{
			foreach (var cell in m_cells.GetRange(index, count))
				cell.Parent = null;
			m_cells.RemoveRange(index, count);
		}

		void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			var oldCount = e.OldItems?.Count ?? 0;
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add when e.NewStartingIndex >= 0:
				case NotifyCollectionChangedAction.Replace when e.NewStartingIndex >= 0:
					RemoveCells(e.NewStartingIndex, e.Action == NotifyCollectionChangedAction.Replace ? oldCount : 0);
					m_cells.InsertRange(e.NewStartingIndex, e.NewItems.Cast<object>().Select(CreateCell).ToList());
					break;
				case NotifyCollectionChangedAction.Remove when e.OldStartingIndex >= 0:
					RemoveCells(e.OldStartingIndex, oldCount);
					break;
				case NotifyCollectionChangedAction.Move when e.OldStartingIndex >= 0 && e.NewStartingIndex >= 0:
					var moved = m_cells.GetRange(e.OldStartingIndex, oldCount);
					m_cells.RemoveRange(e.OldStartingIndex, oldCount);
					m_cells.InsertRange(e.NewStartingIndex, moved);
					break;
				default:
					Reset();
					break;
			}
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
		internal SelectedItemChangedEventArgs(object selectedItem)
		{
			SelectedItem = selectedItem;
		}

		public object SelectedItem { get; }
	}
}
