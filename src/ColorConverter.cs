using System;
using System.Drawing;

/// <summary>
/// A collection of utilities for manipulating colors.
/// </summary>
/// <remarks>
/// Makes use of the RGB and HSV color models.
/// </remarks>
internal class ColorConverter
{
	/// <summary>
	/// Scales the brightness of a color by a given factor.
	/// </summary>
	/// <param name="color">The base color to modify.</param>
	/// <param name="factor">The factor to scale the brightness by ( = 1 means no change ).</param>
	/// <returns>The modified color.</returns>
	internal static Color ScaleBrightness(Color color, float factor)
	{
		ColorConverter.Hsv hsv = ColorToHsv(color);
		// Only the value is scaled and it is not clamped here. For example, 200 * 1.5 gives 300,
		// which HsvToRgb turns into channels above 255 that the Rgb constructor clamps to 255.
		hsv.Value = (int)(hsv.Value * factor);

		return HsvToColor(hsv);
	}

	/// <summary>
	/// Converts from HSV values to RGB representation.
	/// </summary>
	/// <param name="hue">The hue, 0 to 255.</param>
	/// <param name="saturation">The saturation, 0 to 255.</param>
	/// <param name="value">The value, 0 to 255.</param>
	/// <returns>An integer triplet RGB color representation.</returns>
	internal static ColorConverter.Rgb HsvValuesToRgb(int hue, int saturation, int value)
	{
		return HsvToRgb(new ColorConverter.Hsv(hue, saturation, value));
	}

	/// <summary>
	/// Converts from HSV color representation to a color.
	/// </summary>
	/// <param name="hsv">An integer triplet HSV color representation.</param>
	/// <returns>The corresponding color.</returns>
	internal static Color HsvToColor(ColorConverter.Hsv hsv)
	{
		ColorConverter.Rgb rgb = HsvToRgb(hsv);
		return Color.FromArgb(rgb.Red, rgb.Green, rgb.Blue);
	}

	/// <summary>
	/// Converts from HSV values to a color.
	/// </summary>
	/// <param name="hue">The hue, 0 to 255.</param>
	/// <param name="saturation">The saturation, 0 to 255.</param>
	/// <param name="value">The value, 0 to 255.</param>
	/// <returns>The corresponding color.</returns>
	internal static Color HsvValuesToColor(int hue, int saturation, int value)
	{
		return HsvToColor(new ColorConverter.Hsv(hue, saturation, value));
	}

	/// <summary>
	/// Converts from a color to HSV representation.
	/// </summary>
	/// <param name="color">The color to convert.</param>
	/// <returns>An integer triplet HSV color representation.</returns>
	internal static ColorConverter.Hsv ColorToHsv(Color color)
	{
		return RgbToHsv(new ColorConverter.Rgb(color.R, color.G, color.B));
	}

	/// <summary>
	/// Converts from HSV color representation to RGB representation.
	/// </summary>
	/// <param name="hsv">An integer triplet HSV color representation.</param>
	/// <returns>An integer triplet RGB color representation.</returns>
	internal static ColorConverter.Rgb HsvToRgb(ColorConverter.Hsv hsv)
	{
		double hue, saturation, value;
		double red = 0, green = 0, blue = 0;

		// Maps the 0 to 255 hue onto degrees. The modulo folds 255 (360 degrees) back to 0, so
		// both ends give red.
		hue = (hsv.Hue / 255D * 360D % 360D);
		saturation = hsv.Saturation / 255D;
		value = hsv.Value / 255D;

		if (saturation == 0.0)
		{
			red = value;
			green = value;
			blue = value;
		}
		else
		{
			double p, q, t, fraction;
			int sector;
			// For hue in [0, 360) this gives sectors 0 to 5, each covering 60 degrees. A negative
			// hue gives a negative sector, which reaches the default case and leaves all channels
			// at 0.
			double sectorPosition = hue/60 ;

			sector = (int)Math.Floor(sectorPosition);
			fraction = sectorPosition - sector;

			// p is the smallest channel. Across a sector, q falls from value to p and t rises from
			// p to value.
			p = value * (1 - saturation);
			q = value * (1 - saturation * fraction);
			t = value * (1 - saturation * (1 - fraction));

			switch (sector)
			{
				case 0:
					red = value;
					green = t;
					blue = p;
					break;
				case 1:
					red = q;
					green = value;
					blue = p;
					break;
				case 2:
					red = p;
					green = value;
					blue = t;
					break;
				case 3:
					red = p;
					green = q;
					blue = value;
					break;
				case 4:
					red = t;
					green = p;
					blue = value;
					break;
				case 5:
					red = value;
					green = p;
					blue = q;
					break;
				default:
					break;
			}
		}
		// Truncates rather than rounds, so a round trip through RgbToHsv can drift down by one.
		return new ColorConverter.Rgb((int)(red * 255), (int)(green * 255), (int)(blue * 255));
	}

	/// <summary>
	/// Converts from RGB color representation to HSV representation.
	/// </summary>
	/// <param name="rgb">An integer triplet RGB color representation.</param>
	/// <returns>An integer triplet HSV color representation.</returns>
	internal static ColorConverter.Hsv RgbToHsv(ColorConverter.Rgb rgb)
	{
		double min, max, delta;
		double red = rgb.Red / 255D;
		double green = rgb.Green / 255D;
		double blue = rgb.Blue / 255D;

		min = Math.Min(Math.Min(red, green), blue);
		max = Math.Max(Math.Max(red, green), blue);
		double hue, saturation;
		double value = max;
		delta = max - min;

		// Greys and black have no defined hue. Testing max first also keeps delta / max from
		// dividing by zero.
		if (max == 0.0 || delta == 0.0)
		{
			saturation = 0;
			hue = 0;
		}
		else
		{
			saturation = delta / max;
			// The order matters on ties: when red and green share the maximum, the red branch
			// wins.
			if (red == max)
				hue = (green - blue) / delta;
			else if (green == max)
				hue = 2D + (blue - red) / delta;
			else
				hue = 4D + (red - green) / delta;
		}
		hue *= 60D;
		// The red branch goes negative when blue exceeds green, e.g. -1 * 60 = -60, which becomes
		// 300 degrees.
		if (hue < 0.0)
		{
			hue += 360D;
		}
		// Converts degrees back to the 0 to 255 scale, truncating, so 300 degrees becomes 212.
		return new ColorConverter.Hsv((int)(hue / 360D * 255D), (int)(saturation * 255D), (int)(value * 255D));
	}

	/// <summary>
	/// Represents an RGB color.
	/// </summary>
	internal struct Rgb
	{
		/// <summary>Constructs a color from a given RGB source triplet.</summary>
		/// <remarks>Each component is clamped to the range 0 to 255.</remarks>
		internal Rgb(int R, int G, int B)
		{
			this.Red = Math.Max(Math.Min(R, 255), 0);
			this.Green = Math.Max(Math.Min(G, 255), 0);
			this.Blue = Math.Max(Math.Min(B, 255), 0);
		}
		internal int Red;
		internal int Green;
		internal int Blue;
	}

	/// <summary>
	/// Represents an HSV color.
	/// </summary>
	internal struct Hsv
	{
		/// <summary>
		/// Construct an HSV color from a given HSV triplet.
		/// </summary>
		/// <remarks>
		/// We do not ascertain correctness of color triplet values. We assume the
		/// caller handles this.
		/// </remarks>
		internal Hsv(int H, int S, int V)
		{
			// Values are stored unchecked. HsvToRgb relies on the Rgb constructor to clamp its
			// output.
			this.Hue = H;
			this.Saturation = S;
			this.Value = V;
		}
		internal int Hue;
		internal int Saturation;
		internal int Value;
	}
}
