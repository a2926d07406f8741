/*
 * Checks that WrapLayout places visible children left to right with column spacing, moves a child
 * to a new row when it no longer fits, and measures the height of all rows plus row spacing.
 */
using Shared.Views;
using Xamarin.Forms;

namespace FmcApp.Tests
{
	public class WrapLayoutTests
	{
		[Fact]
		public void ChildrenWrapToTheNextRowWhenTheRowIsFull()
		{
			var first = new BoxView { WidthRequest = 100, HeightRequest = 40 };
			var hidden = new BoxView { WidthRequest = 500, HeightRequest = 500, IsVisible = false };
			var second = new BoxView { WidthRequest = 80, HeightRequest = 30 };
			var layout = new WrapLayout { ColumnSpacing = 20, RowSpacing = 10, Children = { first, hidden, second } };

			layout.Layout(new Rectangle(0, 0, 200, 100));
			Assert.Equal(new Rectangle(0, 0, 100, 40), first.Bounds);
			// The hidden child takes no space: second starts at 100 + 20 = 120.
			Assert.Equal(new Rectangle(120, 0, 80, 30), second.Bounds);

			// 100 + 20 + 80 = 200 exceeds 150, so second wraps to y = 40 + 10 = 50.
			layout.Layout(new Rectangle(0, 0, 150, 100));
			Assert.Equal(new Rectangle(0, 0, 100, 40), first.Bounds);
			Assert.Equal(new Rectangle(0, 50, 80, 30), second.Bounds);
			Assert.Equal(40 + 10 + 30, layout.Measure(150, double.PositiveInfinity).Request.Height);
		}
	}
}
