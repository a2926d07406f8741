// Stand-in for Xamarin.Forms: layouts, templated views and grid definitions.
using System.Collections.ObjectModel;

namespace Xamarin.Forms
{
	/// <summary>A view that holds other views.</summary>
	public abstract class Layout : View
	{
		public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Layout));

		public Thickness Padding
		{
			get => (Thickness)GetValue(PaddingProperty);
			set => SetValue(PaddingProperty, value);
		}

		/// <summary>Places the children in the given area; only a layout that places its own children overrides it.</summary>
		protected internal virtual void LayoutChildren(double x, double y, double width, double height)
		{
		}

		public static void LayoutChildIntoBoundingRegion(VisualElement child, Rectangle region)
		{
			child.Layout(region);
		}
	}

	/// <summary>A layout with a list of children.</summary>
	public abstract class Layout<T> : Layout where T : View
	{
		protected Layout() : this(new ObservableCollection<T>())
		{
		}

		internal Layout(IList<T> children)
		{
			Children = children;
			Adopt(children);
		}

		public IList<T> Children { get; }
	}

	/// <summary>Stacks its children in a row or a column.</summary>
	public class StackLayout : Layout<View>
	{
		public static readonly BindableProperty SpacingProperty = BindableProperty.Create(nameof(Spacing), typeof(double), typeof(StackLayout), 6d);
		internal static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(StackOrientation), typeof(StackLayout));

		public double Spacing
		{
			get => (double)GetValue(SpacingProperty);
			set => SetValue(SpacingProperty, value);
		}

		public StackOrientation Orientation
		{
			get => (StackOrientation)GetValue(OrientationProperty);
			set => SetValue(OrientationProperty, value);
		}
	}

	/// <summary>Places its children in rows and columns.</summary>
	public class Grid : Layout<View>
	{
		internal static readonly BindableProperty RowProperty = BindableProperty.Create("Row", typeof(int), typeof(Grid));
		internal static readonly BindableProperty RowSpanProperty = BindableProperty.Create("RowSpan", typeof(int), typeof(Grid), 1);
		internal static readonly BindableProperty ColumnProperty = BindableProperty.Create("Column", typeof(int), typeof(Grid));
		internal static readonly BindableProperty ColumnSpanProperty = BindableProperty.Create("ColumnSpan", typeof(int), typeof(Grid), 1);

		public Grid() : base(new GridList())
		{
		}

		public new IGridList<View> Children => (IGridList<View>)base.Children;
		public RowDefinitionCollection RowDefinitions { get; set; } = new RowDefinitionCollection();
		public ColumnDefinitionCollection ColumnDefinitions { get; set; } = new ColumnDefinitionCollection();
		public double RowSpacing { get; set; } = 6;
		public double ColumnSpacing { get; set; } = 6;

		/// <summary>The children of a grid, added at a cell.</summary>
		public interface IGridList<T> : IList<T> where T : View
		{
			void Add(View view, int left, int top);
			void Add(View view, int left, int right, int top, int bottom);
		}

		sealed class GridList : ObservableCollection<View>, IGridList<View>
		{
			public void Add(View view, int left, int top)
			{
				Add(view, left, left + 1, top, top + 1);
			}

			public void Add(View view, int left, int right, int top, int bottom)
			{
				view.SetValue(ColumnProperty, left);
				view.SetValue(ColumnSpanProperty, right - left);
				view.SetValue(RowProperty, top);
				view.SetValue(RowSpanProperty, bottom - top);
				Add(view);
			}
		}
	}

	/// <summary>The height of a grid row.</summary>
	public sealed class RowDefinition : BindableObject
	{
		internal static readonly BindableProperty HeightProperty = BindableProperty.Create(nameof(Height), typeof(GridLength), typeof(RowDefinition), GridLength.Star);

		public GridLength Height
		{
			get => (GridLength)GetValue(HeightProperty);
			set => SetValue(HeightProperty, value);
		}
	}

	/// <summary>The width of a grid column.</summary>
	public sealed class ColumnDefinition : BindableObject
	{
		internal static readonly BindableProperty WidthProperty = BindableProperty.Create(nameof(Width), typeof(GridLength), typeof(ColumnDefinition), GridLength.Star);

		public GridLength Width
		{
			get => (GridLength)GetValue(WidthProperty);
			set => SetValue(WidthProperty, value);
		}
	}

	public sealed class RowDefinitionCollection : List<RowDefinition>
	{
	}

	public sealed class ColumnDefinitionCollection : List<ColumnDefinition>
	{
	}

	/// <summary>Scrolls one view.</summary>
	public class ScrollView : Layout
	{
		internal static readonly BindableProperty ContentProperty = BindableProperty.CreateChild(nameof(Content), typeof(View), typeof(ScrollView));

		public View Content
		{
			get => (View)GetValue(ContentProperty);
			set => SetValue(ContentProperty, value);
		}
	}

	/// <summary>Shows the content of a templated view inside its template.</summary>
	public class ContentPresenter : Layout
	{
		public static readonly BindableProperty ContentProperty = BindableProperty.Create("Content", typeof(View), typeof(ContentPresenter));
	}

	/// <summary>A view whose look comes from a <see cref="Xamarin.Forms.ControlTemplate"/>.</summary>
	public class TemplatedView : Layout
	{
		internal static readonly BindableProperty ControlTemplateProperty = BindableProperty.Create(nameof(ControlTemplate), typeof(ControlTemplate), typeof(TemplatedView));

		/// <summary>The template; setting it makes the template's root view, whose parent is this view.</summary>
		public ControlTemplate ControlTemplate
		{
			get => (ControlTemplate)GetValue(ControlTemplateProperty);
			set
			{
				SetValue(ControlTemplateProperty, value);
				if (TemplateRoot != null)
					TemplateRoot.Parent = null;
				TemplateRoot = value?.CreateContent() as View;
				if (TemplateRoot != null)
					TemplateRoot.Parent = this;
			}
		}

		internal View TemplateRoot { get; private set; }
	}

	/// <summary>A view with one content view.</summary>
	public class ContentView : TemplatedView
	{
		internal static readonly BindableProperty ContentProperty = BindableProperty.CreateChild(nameof(Content), typeof(View), typeof(ContentView));

		public View Content
		{
			get => (View)GetValue(ContentProperty);
			set => SetValue(ContentProperty, value);
		}
	}

	/// <summary>A framed content view.</summary>
	public class Frame : ContentView
	{
		internal static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(float), typeof(Frame), -1f);

		public float CornerRadius
		{
			get => (float)GetValue(CornerRadiusProperty);
			set => SetValue(CornerRadiusProperty, value);
		}
	}
}
