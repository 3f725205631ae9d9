using System.Drawing;
using System.Resources;

namespace Dundas.Olap.WinUIControls.OlapGrids
{
	/// <summary>
	/// Strongly typed access to OlapGridResource.resx: the expand/collapse glyphs and
	/// the appearance XML of each palette, stored under the palette name.
	/// </summary>
	internal static class OlapGridResource
	{
		private static ResourceManager resourceManager;

		/// <summary>
		/// Resource manager of OlapGridResource.resx.
		/// </summary>
		internal static ResourceManager ResourceManager
		{
			get
			{
				if (resourceManager == null)
				{
					// The base name must equal the namespace-qualified name of the embedded
					// resources. Otherwise the first GetObject call throws
					// MissingManifestResourceException.
					resourceManager = new ResourceManager("Dundas.Olap.WinUIControls.OlapGrids.OlapGridResource", typeof(OlapGridResource).Assembly);
				}
				return resourceManager;
			}
		}

		/// <summary>
		/// 11x11 glyph of a collapsed header.
		/// </summary>
		internal static Bitmap plus
		{
			get { return (Bitmap)ResourceManager.GetObject("plus"); }
		}

		/// <summary>
		/// 11x11 glyph of an expanded header.
		/// </summary>
		internal static Bitmap minus
		{
			get { return (Bitmap)ResourceManager.GetObject("minus"); }
		}
	}
}
