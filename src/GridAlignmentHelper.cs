using System;
using System.Windows.Forms;

namespace Dundas.Olap.WinUIControls
{
	/// <summary>
	/// Converts grid alignments to DataGridView alignments.
	/// </summary>
	internal static class GridAlignmentHelper
	{
		/// <summary>
		/// Combines a horizontal and a vertical alignment; Near (and Auto) is left/top, Far is right/bottom.
		/// </summary>
		internal static DataGridViewContentAlignment ToContentAlignment(OlapGridAlignment horizontal, OlapGridAlignment vertical)
		{
			// TopLeft = 1, each step right doubles, each step down multiplies by 16
			return (DataGridViewContentAlignment)(1 << (Step(horizontal) + 4 * Step(vertical)));
		}

		/// <summary>
		/// Auto and anything other than Center or Far count as step 0.
		/// </summary>
		private static int Step(OlapGridAlignment alignment)
		{
			// Example: Center with Far gives 1 << (1 + 4 * 2) = 512, which is BottomCenter.
			return alignment == OlapGridAlignment.Center ? 1 : alignment == OlapGridAlignment.Far ? 2 : 0;
		}
	}
}
