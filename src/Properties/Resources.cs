/*
 * Exposes bitmaps embedded in this assembly, under the resource set
 * Dundas.Olap.WinUIControls.Properties.Resources, as static read-only properties. One
 * ResourceManager is built on first use and then reused. Each bitmap property passes its own name
 * to GetBitmap, which looks the object up through that manager and casts it to Bitmap. Nothing is
 * cached per bitmap, so each property read does a fresh lookup.
 */
using System.Drawing;
using System.Resources;

namespace Dundas.Olap.WinUIControls.Properties
{
	/// <summary>
	/// Strongly typed access to the bitmaps of Resources.resx.
	/// </summary>
	internal static class Resources
	{
		/// <summary>
		/// Stays null until the ResourceManager getter first runs; after that it holds the single
		/// manager that every lookup shares.
		/// </summary>
		private static ResourceManager resourceManager;

		/// <summary>
		/// Resource manager of Resources.resx.
		/// </summary>
		internal static ResourceManager ResourceManager
		{
			get
			{
				if (resourceManager == null)
				{
					// The base name must match the embedded resource's full name, which is the
					// namespace plus the file name without .resx. If it does not, lookups throw
					// MissingManifestResourceException.
					resourceManager = new ResourceManager("Dundas.Olap.WinUIControls.Properties.Resources", typeof(Resources).Assembly);
				}
				return resourceManager;
			}
		}

		private static Bitmap GetBitmap(string name)
		{
			// GetObject returns null for a name with no entry, and the cast passes that null
			// through. An entry that is not a Bitmap makes the cast throw InvalidCastException.
			return (Bitmap)ResourceManager.GetObject(name);
		}

		/// <summary>
		/// Each property passes its own name as the resource key. If the key is renamed in the
		/// .resx and not here, the getter returns null.
		/// </summary>
		internal static Bitmap icon_GridCopy { get { return GetBitmap("icon_GridCopy"); } }
		internal static Bitmap icon_GridPrint { get { return GetBitmap("icon_GridPrint"); } }
		internal static Bitmap icon_GridPrintPreview { get { return GetBitmap("icon_GridPrintPreview"); } }
		internal static Bitmap icon_TopGridOrientation { get { return GetBitmap("icon_TopGridOrientation"); } }
		internal static Bitmap icon_orientationHORZ { get { return GetBitmap("icon_orientationHORZ"); } }
		internal static Bitmap icon_orientationVERT { get { return GetBitmap("icon_orientationVERT"); } }
		internal static Bitmap olap_gridshowtotal { get { return GetBitmap("olap_gridshowtotal"); } }
		internal static Bitmap icon_SelectPalette { get { return GetBitmap("icon_SelectPalette"); } }
		internal static Bitmap icon_SelectChartType { get { return GetBitmap("icon_SelectChartType"); } }
		internal static Bitmap icon_Properties { get { return GetBitmap("icon_Properties"); } }
		internal static Bitmap icon_SaveChartImage { get { return GetBitmap("icon_SaveChartImage"); } }
		internal static Bitmap icon_Legend { get { return GetBitmap("icon_Legend"); } }
		internal static Bitmap icon_ChartCopy { get { return GetBitmap("icon_ChartCopy"); } }
		internal static Bitmap icon_ChartPrint { get { return GetBitmap("icon_ChartPrint"); } }
		internal static Bitmap icon_ChartPrintPreview { get { return GetBitmap("icon_ChartPrintPreview"); } }
		internal static Bitmap olap_newreport { get { return GetBitmap("olap_newreport"); } }
		internal static Bitmap olap_removereport { get { return GetBitmap("olap_removereport"); } }
		internal static Bitmap olap_revertreport1 { get { return GetBitmap("olap_revertreport1"); } }
		internal static Bitmap olap_renamereport { get { return GetBitmap("olap_renamereport"); } }
		internal static Bitmap olap_savereport { get { return GetBitmap("olap_savereport"); } }
		internal static Bitmap olap_openreport { get { return GetBitmap("olap_openreport"); } }
		internal static Bitmap ax_button1a_l { get { return GetBitmap("ax_button1a_l"); } }
		internal static Bitmap ax_button1a_c { get { return GetBitmap("ax_button1a_c"); } }
		internal static Bitmap ax_button1a_r { get { return GetBitmap("ax_button1a_r"); } }
		internal static Bitmap ax_button2a_l { get { return GetBitmap("ax_button2a_l"); } }
		internal static Bitmap ax_button2a_c { get { return GetBitmap("ax_button2a_c"); } }
		internal static Bitmap ax_button2a_r { get { return GetBitmap("ax_button2a_r"); } }
	}
}
