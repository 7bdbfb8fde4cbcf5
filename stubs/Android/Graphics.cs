// Stand-in for Mono.Android's Android.Graphics and Android.Graphics.Drawables: colours (ARGB, parsed from
// "#RRGGBB"/"#AARRGGBB") and drawables that only hold their colours.
using System;
using System.Globalization;

namespace Android.Graphics
{
	public struct Color
	{
		public Color(int argb) { A = (byte)(argb >> 24); R = (byte)(argb >> 16); G = (byte)(argb >> 8); B = (byte)argb; }
		public Color(int r, int g, int b, int a) { R = (byte)r; G = (byte)g; B = (byte)b; A = (byte)a; }

		public byte A { get; }
		public byte R { get; }
		public byte G { get; }
		public byte B { get; }

		public static Color Black => new Color(0, 0, 0, 255);
		public static Color White => new Color(255, 255, 255, 255);
		public static Color Magenta => new Color(255, 0, 255, 255);
		public static Color Transparent => new Color(0, 0, 0, 0);

		/// <summary>
		/// Only "#RRGGBB" and "#AARRGGBB" parse here. Android also accepts colour names such as
		/// "red" or "gray", which throw ArgumentException in this stub.
		/// </summary>
		public static Color ParseColor(string colorString)
		{
			if (colorString.StartsWith("#") && (colorString.Length == 7 || colorString.Length == 9)
				&& uint.TryParse(colorString.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v))
				return new Color(colorString.Length == 7 ? (int)(v | 0xFF000000) : (int)v);
			throw new ArgumentException("Unknown color");
		}

		public int ToArgb() => (A << 24) | (R << 16) | (G << 8) | B;
		public static explicit operator int(Color c) => c.ToArgb();
		public override string ToString() => "#" + ToArgb().ToString("X8");
	}

	public static class PorterDuff
	{
		public enum Mode { Multiply = 13 }
	}
}

namespace Android.Graphics.Drawables
{
	public class Drawable : Java.Lang.Object
	{
		public Color? ColorFilter { get; private set; }
		public PorterDuff.Mode FilterMode { get; private set; }
		public void SetColorFilter(Color color, PorterDuff.Mode mode) { ColorFilter = color; FilterMode = mode; }
		/// <summary>Where the image came from (nothing is decoded).</summary>
		public string Source { get; private set; }
		public static Drawable CreateFromStream(System.IO.Stream stream, string srcName) => new Drawable { Source = srcName };
	}

	public class ColorDrawable : Drawable
	{
		public ColorDrawable(Color color) { Color = color; }
		public Color Color { get; }
		public override string ToString() => Color.ToString();
	}

	public class GradientDrawable : Drawable
	{
		public enum Orientation { TopBottom, BottomTop }
		public GradientDrawable(Orientation orientation, int[] colors) { GradientOrientation = orientation; Colors = colors; }
		public Orientation GradientOrientation { get; }
		public int[] Colors { get; }
	}
}
