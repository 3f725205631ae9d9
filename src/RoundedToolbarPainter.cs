using System.Drawing;
using System.Drawing.Drawing2D;

/// <summary>
/// Paints rounded gradient backgrounds for toolbar elements.
/// </summary>
/// <remarks>
/// Lighter and darker shades are derived from a reference color by scaling its brightness.
/// </remarks>
internal class RoundedToolbarPainter
{
	/// <summary>
	/// Create a blend for the background item gradient.
	/// </summary>
	/// <param name="focus">Not used.</param>
	/// <param name="invert">Not used.</param>
	/// <returns>A blend with fixed positions and factors.</returns>
	internal Blend CreateBlend(float focus, bool invert)
	{
		// Positions must start at 0, end at 1 and pair one to one with Factors (six each). Each
		// factor is the share of the end color at that point, full at the middle and 0.6 at the
		// bottom.
		return new Blend() { Positions = new float[] { 0F, 0.05F, 0.13F, 0.5F, 0.95F, 1F }, Factors = new float[] { .95F, .98F, .99F, 1F, .75F, .6F } };
	}

	/// <summary>
	/// Creates a rounded rectangle path within the given rectangle.
	/// </summary>
	/// <param name="rect">The rectangle into which to fit the rounded rectangle.</param>
	/// <param name="radii">Eight corner radii, clockwise from the top left corner.</param>
	/// <returns>The rounded rectangle path.</returns>
	internal GraphicsPath CreateRoundedPath(RectangleF rect, float[] radii)
	{
		// Radii order: [0] top-left horizontal, [1] top-right horizontal, [2] top-right vertical,
		// [3] bottom-right vertical, [4] bottom-right horizontal, [5] bottom-left horizontal, [6]
		// bottom-left vertical, [7] top-left vertical. At least eight entries are read. The figure
		// is left open; FillPath closes it.
		GraphicsPath path = new GraphicsPath();
		path.AddLine(rect.X + radii[0], rect.Y, rect.Right - radii[1], rect.Y);
		path.AddArc(rect.Right - 2 * radii[1], rect.Y, 2 * radii[1], 2 * radii[2], 270, 90);
		path.AddLine(rect.Right, rect.Y + radii[2], rect.Right, rect.Bottom - radii[3]);
		path.AddArc(rect.Right - 2 * radii[4], rect.Bottom - 2 * radii[3], 2 * radii[4], 2 * radii[3], 0, 90);
		path.AddLine(rect.Right - radii[4], rect.Bottom, rect.X + radii[5], rect.Bottom);
		path.AddArc(rect.X, rect.Bottom - 2 * radii[6], 2 * radii[5], 2 * radii[6], 90, 90);
		path.AddLine(rect.X, rect.Bottom - radii[6], rect.X, rect.Y + radii[7]);
		path.AddArc(rect.X, rect.Y, 2 * radii[0], 2 * radii[7], 180, 90);
		return path;
	}

	/// <summary>
	/// Paints a rounded gradient background into a graphics object.
	/// </summary>
	/// <param name="graphics">The graphics context to paint into.</param>
	/// <param name="rect">The rectangle to paint into.</param>
	/// <param name="baseColor">The reference color from which the lighter and darker shades are derived.</param>
	/// <param name="clearColor">The color with which the graphics context is cleared first.</param>
	/// <param name="borderColor">The border color; Color.Empty uses the lighter shade of the reference color.</param>
	/// <param name="strongHighlight">Whether the gradient is shifted further down.</param>
	/// <param name="borderWidth">The width of the border; no border is painted when zero or less.</param>
	internal void DrawBackground(Graphics graphics, Rectangle rect, Color baseColor, Color clearColor, Color borderColor, bool strongHighlight, int borderWidth)
	{
		// Both shades are scaled from the same base color, so they shift together when it changes.
		Color lightColor = ColorConverter.ScaleBrightness(baseColor, 1.3f);
		Color darkColor = ColorConverter.ScaleBrightness(baseColor, 0.7f);

		graphics.SmoothingMode = SmoothingMode.HighQuality;
		// Clear fills the whole surface, not only rect, so anything drawn before is lost.
		graphics.Clear(clearColor);

		if (borderWidth > 0)
		{
			// Color.Empty equals only Color.Empty; a transparent color made from ARGB values does
			// not count as empty.
			Color borderBase = (borderColor == Color.Empty) ? lightColor : borderColor;
			Color borderLight = ColorConverter.ScaleBrightness(borderBase, 1.1f);
			Color borderDark = ColorConverter.ScaleBrightness(borderBase, 0.9f);

			// The border is a filled shape, not a stroke; the inner fill drawn after it covers all
			// but a ring of borderWidth.
			using (GraphicsPath borderPath = CreateRoundedPath(new RectangleF(rect.Location, rect.Size), new float[] { 4, 4, 4, 4, 4, 4, 4, 4 }))
			{
				using (LinearGradientBrush borderBrush = new LinearGradientBrush(rect, borderLight, borderDark, LinearGradientMode.Vertical))
				{
					borderBrush.GammaCorrection = true;
					// Integer division: a height of 24 shifts the gradient down 4 pixels when
					// strong and 2 otherwise; heights below 6 shift it by 0.
					borderBrush.TranslateTransform(0, rect.Height / (strongHighlight ? 6 : 12));
					graphics.FillPath(borderBrush, borderPath);
				}
			}

			// Shrinks each side by borderWidth. A 100x20 rect at 0,0 with width 1 becomes 98x18 at
			// 1,1.
			rect.Inflate(-borderWidth, -borderWidth);
		}

		using (GraphicsPath path = CreateRoundedPath(new RectangleF(rect.Location, rect.Size), new float[] { 4, 4, 4, 4, 4, 4, 4, 4 }))
		{
			using (LinearGradientBrush brush = new LinearGradientBrush(rect, lightColor, darkColor, LinearGradientMode.Vertical))
			{
				brush.GammaCorrection = true;
				brush.TranslateTransform(0, rect.Height / (strongHighlight ? 6 : 12));
				graphics.FillPath(brush, path);
			}
		}
	}

	/// <summary>
	/// Creates a bitmap of the given size with a painted rounded gradient background.
	/// </summary>
	/// <param name="size">The size of the bitmap.</param>
	/// <param name="baseColor">The reference color from which the lighter and darker shades are derived.</param>
	/// <param name="clearColor">The color with which the bitmap is cleared first.</param>
	/// <param name="borderColor">The border color; Color.Empty uses the lighter shade of the reference color.</param>
	/// <param name="strongHighlight">Whether the gradient is shifted further down.</param>
	/// <param name="borderWidth">The width of the border.</param>
	/// <returns>The painted bitmap.</returns>
	internal static Bitmap CreateBitmap(Size size, Color baseColor, Color clearColor, Color borderColor, bool strongHighlight, int borderWidth)
	{
		// The bitmap belongs to the caller, who must dispose it; only the Graphics is disposed
		// here.
		RoundedToolbarPainter painter = new RoundedToolbarPainter();
		// ................................................................
		// Create a bitmap image.
		Bitmap bitmap = new Bitmap(size.Width, size.Height);

		using (Graphics graphics = Graphics.FromImage(bitmap))
		{
			// ................................................................
			// Create rectangle for drawing.
			Rectangle rect = new Rectangle(0, 0, size.Width - 1, size.Height - 1);

			// Paint the background to the bitmap context.
			painter.DrawBackground(graphics, rect, baseColor, clearColor, borderColor, strongHighlight, borderWidth);
		}
		return bitmap;
	}
}
