using System;
using System.Collections.Generic;
using System.Drawing;
using Tuple = Dundas.Olap.Data.Tuple;

namespace Dundas.Olap.WinUIControls
{
	#region HeaderItem class
	/// <summary>
	/// One node of a grid header tree: a member caption of a row or column header.
	/// </summary>
	internal class HeaderItem
	{
		private string caption;
		private HeaderState state;
		/// <summary>
		/// Adding a child here does not set its parent; Level counts only parents set through
		/// SetParent.
		/// </summary>
		private List<HeaderItem> children = new List<HeaderItem>();
		private HeaderItem parent;
		private HeaderCell totalCell;
		private string key;
		private Tuple tuple;
		// far outside the grid until the +/- glyph is painted
		private Point imageLocation = new Point(-10000, -10000);
		private Point location;
		private Size size;
		private bool painted;
		/// <summary>
		/// Starts at 1, the span of a leaf, until CalcSpan sets it.
		/// </summary>
		private int span = 1;
		private int position;

		//Constructor
		//*************************************************************************
		public HeaderItem(string caption, HeaderState state)
		{
			this.caption = caption;
			this.state = state;
		}

		public override string ToString()
		{
			// Measure sizes the item by this caption.
			return caption;
		}

		public virtual HeaderItemType GetItemType()
		{
			return HeaderItemType.Details;
		}

		/// <summary>
		/// Gets the live list of child items.
		/// </summary>
		public List<HeaderItem> GetChildren()
		{
			return children;
		}

		/// <summary>
		/// Gets the child items (the same list as GetChildren).
		/// </summary>
		public List<HeaderItem> Cells
		{
			get { return children; }
		}

		public HeaderItem GetParent()
		{
			return parent;
		}

		public void SetParent(HeaderItem value)
		{
			parent = value;
		}

		/// <summary>
		/// Gets the depth of the item: 0 for a root.
		/// </summary>
		public int Level
		{
			get
			{
				int level = 0;
				// Walks the parent chain on every read, so the cost grows with depth.
				for (HeaderItem p = parent; p != null; p = p.parent)
					level++;
				return level;
			}
		}

		public string GetKey()
		{
			return key;
		}

		public void SetKey(string value)
		{
			key = value;
		}

		public Tuple GetTuple()
		{
			return tuple;
		}

		public void SetTuple(Tuple value)
		{
			tuple = value;
		}

		public HeaderCell GetTotalCell()
		{
			return totalCell;
		}

		public void SetTotalCell(HeaderCell value)
		{
			totalCell = value;
		}

		public HeaderState GetState()
		{
			return state;
		}

		public void SetState(HeaderState value)
		{
			state = value;
		}

		public Point GetImageLocation()
		{
			return imageLocation;
		}

		public void SetImageLocation(Point value)
		{
			imageLocation = value;
		}

		/// <summary>
		/// Gets the top-left corner within the header area.
		/// </summary>
		public Point GetLocation()
		{
			return location;
		}

		internal void SetLocation(Point value)
		{
			location = value;
		}

		/// <summary>
		/// Gets the painted size.
		/// </summary>
		public Size GetSize()
		{
			return size;
		}

		/// <summary>
		/// Set by the layout: main extent as measured, cross extent of the band, stretched for
		/// short leaves.
		/// </summary>
		internal void SetSize(Size value)
		{
			size = value;
		}

		public bool IsPainted()
		{
			return painted;
		}

		public void SetPainted(bool value)
		{
			// ResetPaintedFlags clears this flag for the whole tree.
			painted = value;
		}

		/// <summary>
		/// Gets the number of leaves under the item (1 for a leaf).
		/// </summary>
		public int GetSpan()
		{
			return span;
		}

		public int Span
		{
			// Write-only; read the value through GetSpan.
			set { span = value; }
		}

		public int GetPosition()
		{
			return position;
		}

		public void SetPosition(int value)
		{
			position = value;
		}

		/// <summary>
		/// Minimal size given by the grid cell (column width or row height).
		/// </summary>
		public Size MinSize { get; set; }

		/// <summary>
		/// Measured outer size used by the layout.
		/// </summary>
		public Size OuterMinSize { get; set; }
	}
	#endregion
}
