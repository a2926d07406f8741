using System;
using Xamarin.Forms;

namespace Shared.Views
{
	/// <summary>
	/// Places its children in a row that wraps to the next row when it is full.
	/// </summary>
	public class WrapLayout : Layout<View>
	{
		public static readonly BindableProperty ColumnSpacingProperty = BindableProperty.Create(nameof(ColumnSpacing), typeof(double), typeof(WrapLayout), 6d);
		public static readonly BindableProperty RowSpacingProperty = BindableProperty.Create(nameof(RowSpacing), typeof(double), typeof(WrapLayout), 6d);

		/// <summary>
		/// The space between two children of a row.
		/// </summary>
		public double ColumnSpacing
		{
			get => (double)GetValue(ColumnSpacingProperty);
			set => SetValue(ColumnSpacingProperty, value);
		}

		/// <summary>
		/// The space between two rows.
		/// </summary>
		public double RowSpacing
		{
			get => (double)GetValue(RowSpacingProperty);
			set => SetValue(RowSpacingProperty, value);
		}

		protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
		{
			double l_width = 0;
			double l_height = PlaceChildren(widthConstraint, (child, bounds) => l_width = Math.Max(l_width, bounds.X + bounds.Width));
			return new SizeRequest(new Size(l_width, l_height));
		}

		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			PlaceChildren(width, (child, bounds) => LayoutChildIntoBoundingRegion(child, new Rectangle(x + bounds.X, y + bounds.Y, bounds.Width, bounds.Height)));
		}

		/// <summary>
		/// Hands each visible child its place in rows of the given width, left to right.
		/// </summary>
		/// <returns>The height of all rows.</returns>
		private double PlaceChildren(double width, Action<View, Rectangle> place)
		{
			double l_left = 0;
			double l_top = 0;
			double l_rowHeight = 0;
			foreach (var l_child in Children)
			{
				if (!l_child.IsVisible)
					continue;

				var l_size = l_child.Measure(width, double.PositiveInfinity).Request;
				if (l_left > 0 && l_left + l_size.Width > width)
				{
					l_left = 0;
					l_top += l_rowHeight + RowSpacing;
					l_rowHeight = 0;
				}
				place(l_child, new Rectangle(l_left, l_top, l_size.Width, l_size.Height));
				l_left += l_size.Width + ColumnSpacing;
				l_rowHeight = Math.Max(l_rowHeight, l_size.Height);
			}
			return l_top + l_rowHeight;
		}
	}
}
