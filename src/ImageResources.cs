using System.Drawing;
using System.IO;

/// <summary>
/// Loads the images embedded in this assembly.
/// </summary>
internal static class ImageResources
{
	/// <summary>
	/// Returns a new copy of the embedded image with the given name; the caller disposes it.
	/// </summary>
	internal static Image LoadImage(string name)
	{
		using (Stream stream = typeof(ImageResources).Assembly.GetManifestResourceStream(name))
		using (Image image = Image.FromStream(stream))
		{
			// Copies into a new Bitmap because an image from FromStream needs its stream open, and
			// that stream is disposed here.
			return new Bitmap(image);
		}
	}
}
