using System;
using System.Collections.Generic;
using System.Drawing;

namespace Dundas.Olap.WinUIControls
{
	/// <summary>
	/// One level (band) of a header: the items of the same depth in display order.
	/// </summary>
	internal class HeaderGroup
	{
		private List<HeaderItem> items = new List<HeaderItem>();
		private Size size;

		public List<HeaderItem> GetItems()
		{
			return items;
		}

		/// <summary>
		/// Gets the band size: the height of a column-header level, the width of a row-header level.
		/// </summary>
		public Size GetSize()
		{
			return size;
		}

		internal void SetSize(Size value)
		{
			// During CalcCoords the band only grows, starting from 0 x 0.
			size = value;
		}

		/// <summary>
		/// Gets the band extent (same as GetSize).
		/// </summary>
		public Size Extent
		{
			// Extent is what HorizontalGridLayout reads for the band widths.
			get { return size; }
		}
	}
}
