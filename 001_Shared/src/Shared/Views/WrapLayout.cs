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
	}
}
