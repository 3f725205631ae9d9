using System;
using System.ComponentModel;

namespace Dundas.Olap.WinUIControls
{
	/// <summary>
	/// Padding of each side of a grid element, in pixels.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class OlapGridPadding
	{
		/// <summary>
		/// Creates a padding of 0 on all sides.
		/// </summary>
		public OlapGridPadding()
		{
		}

		/// <summary>
		/// Creates a padding with the given sides.
		/// </summary>
		public OlapGridPadding(int left, int right, int top, int bottom)
		{
			Left = left;
			Right = right;
			Top = top;
			Bottom = bottom;
		}

		/// <summary>
		/// Left padding.
		/// </summary>
		[NotifyParentProperty(true)]
		public int Left { get; set; }

		/// <summary>
		/// Right padding.
		/// </summary>
		[NotifyParentProperty(true)]
		public int Right { get; set; }

		/// <summary>
		/// Top padding.
		/// </summary>
		[NotifyParentProperty(true)]
		public int Top { get; set; }

		/// <summary>
		/// Bottom padding.
		/// </summary>
		[NotifyParentProperty(true)]
		public int Bottom { get; set; }

		/// <summary>
		/// Takes the sides that are 0 from the padding provided.
		/// </summary>
		public void Merge(OlapGridPadding padding)
		{
			// Zero means unset here, so a side set to 0 on purpose is still overwritten, and a
			// null padding throws.
			if (Left == 0)
				Left = padding.Left;
			if (Right == 0)
				Right = padding.Right;
			if (Top == 0)
				Top = padding.Top;
			if (Bottom == 0)
				Bottom = padding.Bottom;
		}

		/// <summary>
		/// Copies all sides from the padding provided.
		/// </summary>
		public void Clone(OlapGridPadding source)
		{
			Left = source.Left;
			Right = source.Right;
			Top = source.Top;
			Bottom = source.Bottom;
		}

		public override bool Equals(object obj)
		{
			OlapGridPadding p = obj as OlapGridPadding;
			// Padding values are equal only when all four sides match, the same fields the hash
			// combines.
			return p != null && p.Left == Left && p.Right == Right && p.Top == Top && p.Bottom == Bottom;
		}

		public override int GetHashCode()
		{
			// Each side shifts by 8 bits, so sides over 255 or negative overlap others; this only
			// weakens hash spread, since Equals compares exactly.
			return Left ^ (Right << 8) ^ (Top << 16) ^ (Bottom << 24);
		}
	}
}
