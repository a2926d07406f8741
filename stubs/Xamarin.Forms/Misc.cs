// Stand-in for Xamarin.Forms: value types, enums and image sources.
namespace Xamarin.Forms
{
	/// <summary>A colour (red, green, blue, alpha from 0 to 1).</summary>
	public struct Color
	{
		internal Color(double r, double g, double b, double a)
		{
			R = r;
			G = g;
			B = b;
			A = a;
		}

		internal double R { get; }
		internal double G { get; }
		internal double B { get; }
		internal double A { get; }

		public static readonly Color Red = new Color(1, 0, 0, 1);
		public static readonly Color White = new Color(1, 1, 1, 1);
		public static readonly Color Transparent = new Color(1, 1, 1, 0);

		public static Color FromRgb(int r, int g, int b)
		{
			// This stub does not clamp the components, so a value outside 0 to 255 gives one
			// outside 0 to 1; Xamarin.Forms clamps each to that range.
			return new Color(r / 255.0, g / 255.0, b / 255.0, 1);
		}
	}

	/// <summary>Space around the four sides.</summary>
	public struct Thickness
	{
		public Thickness(double uniformSize) : this(uniformSize, uniformSize)
		{
		}

		public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize)
		{
		}

		public Thickness(double left, double top, double right, double bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public double Left { get; set; }
		public double Top { get; set; }
		public double Right { get; set; }
		public double Bottom { get; set; }

		public static implicit operator Thickness(double uniformSize)
		{
			return new Thickness(uniformSize);
		}
	}

	public struct Size
	{
		public Size(double width, double height)
		{
			Width = width;
			Height = height;
		}

		public double Width { get; }
		public double Height { get; }
	}

	/// <summary>The size a view asks for.</summary>
	public struct SizeRequest
	{
		public SizeRequest(Size request)
		{
			Request = request;
		}

		public Size Request { get; }
	}

	/// <summary>A view's place in its parent.</summary>
	public struct Rectangle
	{
		public Rectangle(double x, double y, double width, double height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}

		public double X { get; }
		public double Y { get; }
		public double Width { get; }
		public double Height { get; }
	}

	public enum GridUnitType
	{
		Absolute,
		Star,
		Auto
	}

	/// <summary>The height of a grid row or the width of a column.</summary>
	public struct GridLength
	{
		public GridLength(double value) : this(value, GridUnitType.Absolute)
		{
		}

		public GridLength(double value, GridUnitType type)
		{
			// This stub keeps a negative or NaN value without a check, while Xamarin.Forms throws
			// an ArgumentException for it.
			Value = value;
			GridUnitType = type;
		}

		internal double Value { get; }
		internal GridUnitType GridUnitType { get; }

		public static GridLength Auto { get; } = new GridLength(1, GridUnitType.Auto);
		public static GridLength Star { get; } = new GridLength(1, GridUnitType.Star);
	}

	public enum LayoutAlignment
	{
		Start,
		Center,
		End,
		Fill
	}

	/// <summary>How a view is placed in the space its layout gives it.</summary>
	public struct LayoutOptions
	{
		public LayoutOptions(LayoutAlignment alignment, bool expands)
		{
			Alignment = alignment;
			Expands = expands;
		}

		internal LayoutAlignment Alignment { get; }
		internal bool Expands { get; }

		public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
		public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
		public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
		public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
		public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
		public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
		public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
		public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
	}

	public enum StackOrientation
	{
		Vertical,
		Horizontal
	}

	public enum Aspect
	{
		AspectFit
	}

	[Flags]
	public enum FontAttributes
	{
		None = 0
	}

	public enum TextAlignment
	{
		Center
	}

	public enum LineBreakMode
	{
		WordWrap,
		MiddleTruncation
	}

	/// <summary>Where an image comes from; a string names a file.</summary>
	public abstract class ImageSource
	{
		public static implicit operator ImageSource(string source)
		{
			// Every string becomes a file source in this stub; Xamarin.Forms turns an absolute URI
			// whose scheme is not file into a URI image source.
			return (FileImageSource)source;
		}
	}

	/// <summary>An image from a file of the app.</summary>
	public sealed class FileImageSource : ImageSource
	{
		internal string File { get; set; }

		public static implicit operator FileImageSource(string file)
		{
			return file == null ? null : new FileImageSource { File = file };
		}
	}
}
