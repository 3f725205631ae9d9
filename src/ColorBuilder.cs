using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

/// <summary>
/// Color Builder class.
/// </summary>
/// <remarks>
/// This class is a helper class designed to simplify the task of color management.
/// </remarks>
[Description("Color Builder class.")]	
sealed internal class ColorBuilder
{
	#region *** Constructor ***

	/// <summary>
	/// Constructor.
	/// </summary>
	[Description("Constructor.")]	
	private ColorBuilder()
	{
	}
    
	#endregion
	#region *** Static Methods ***

	/// <summary>
	/// Builds a color from the source color and a multiplier.
	/// </summary>
	/// <param name="color">Source color</param>
	/// <param name="brightness">Color multiplier</param>
	/// <returns>new Color</returns>
	[Description("Builds a color from the source color and a multiplier.")]	
	static public  Color Scale(Color color, double brightness)
	{
		// Brightness must not be negative: only the upper bound is clamped, and Color.FromArgb
		// throws for a channel below 0. Example: R=200 at 1.5 gives 300, clamped to 255.
		int red = (int)(1.0 * color.R * brightness);
		if(red > 255) red = 255;

		int green = (int)(1.0 * color.G * brightness);
		if(green > 255) green = 255;

		int blue = (int)(1.0 * color.B * brightness);
		if(blue > 255) blue = 255;

		// Alpha from the source is dropped; this overload always returns an opaque color.
		return Color.FromArgb(red, green, blue);
	}

	/// <summary>
	/// Blends two colors with the given blend ratio.
	/// </summary>
	/// <param name="colorFront">Color 1.</param>
	/// <param name="colorBack">Color 2.</param>
	/// <param name="percentFront">Blend ratio.</param>
	/// <returns>Returns a blend color.</returns>
	[Description("Blends two colors with the given blend ratio.")]	
	static public  Color Blend(Color colorFront, Color colorBack, double percentFront)
	{
		// Keep percentFront within 0 to 1, because nothing here clamps the result. Example: 200
		// front and 100 back at 0.25 give 50 + 75 = 125.
		int red = (int)(colorFront.R * percentFront + colorBack.R * (1 - percentFront));
		int green = (int)(colorFront.G * percentFront + colorBack.G * (1 - percentFront));
		int blue = (int)(colorFront.B * percentFront + colorBack.B * (1 - percentFront));
		return Color.FromArgb(red, green, blue);
	}

	#endregion
}
