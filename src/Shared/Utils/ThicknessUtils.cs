/*
 * Derives new Thickness values from existing ones without changing them: scaling sides by factors,
 * keeping only some sides with the rest set to zero, and adding offsets. The shorter Scale
 * overloads forward to the four-factor one.
 */
using Xamarin.Forms;

namespace Shared.Utils
{
    public static class ThicknessUtils
    {
        public static Thickness Scale(this Thickness value, double factor)
        {
            return Scale(value, factor, factor, factor, factor);
        }

        /// <summary>
        /// The horizontal factor scales left and right and the vertical factor scales top and
        /// bottom; e.g. (10, 20, 10, 20) scaled by (2, 0.5) gives (20, 10, 20, 10).
        /// </summary>
        public static Thickness Scale(this Thickness value, double horizontalFactor, double verticalFactor)
        {
            return Scale(value, horizontalFactor, verticalFactor, horizontalFactor, verticalFactor);
        }

        public static Thickness Scale(this Thickness value, double leftFactor, double topFactor, double rightFactor, double bottomFactor)
        {
            return new Thickness(value.Left * leftFactor, value.Top * topFactor, value.Right * rightFactor, value.Bottom * bottomFactor);
        }

        /// <summary>
        /// Keeps left and right and zeroes top and bottom; the To methods below do the same for a
        /// single side.
        /// </summary>
        public static Thickness ToHorizontal(this Thickness value)
        {
            return new Thickness(value.Left, 0, value.Right, 0);
        }

        public static Thickness ToVertical(this Thickness value)
        {
            return new Thickness(0, value.Top, 0, value.Bottom);
        }

        public static Thickness ToLeft(this Thickness value)
        {
            return new Thickness(value.Left, 0, 0, 0);
        }

        public static Thickness ToTop(this Thickness value)
        {
            return new Thickness(0, value.Top, 0, 0);
        }

        public static Thickness ToRight(this Thickness value)
        {
            return new Thickness(0, 0, value.Right, 0);
        }

        public static Thickness ToBottom(this Thickness value)
        {
            return new Thickness(0, 0, 0, value.Bottom);
        }

        public static Thickness Add(this Thickness thickness, Thickness value)
        {
            return new Thickness(
                thickness.Left + value.Left,
                thickness.Top + value.Top,
                thickness.Right + value.Right,
                thickness.Bottom + value.Bottom
            );
        }

        /// <summary>
        /// Adds the same amount to all four sides; a negative value shrinks every side.
        /// </summary>
        public static Thickness Add(this Thickness thickness, double value)
        {
            return new Thickness(
                thickness.Left + value,
                thickness.Top + value,
                thickness.Right + value,
                thickness.Bottom + value
            );
        }

        /// <summary>
        /// Adds horizontal to left and right and vertical to top and bottom, e.g. (4, 4, 4, 4) with
        /// (2, 6) gives (6, 10, 6, 10).
        /// </summary>
        public static Thickness Add(this Thickness thickness, double horizontal, double vertical)
        {
            return new Thickness(
                thickness.Left + horizontal,
                thickness.Top + vertical,
                thickness.Right + horizontal,
                thickness.Bottom + vertical
            );
        }

        public static Thickness Add(this Thickness thickness, double left, double top, double right, double bottom)
        {
            return new Thickness(
                thickness.Left + left,
                thickness.Top + top,
                thickness.Right + right,
                thickness.Bottom + bottom
            );
        }
    }
}
