using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Dundas.Olap.WinUIControls
{
	#region GridLayoutBase class
	/// <summary>
	/// Header tree of one grid axis, measured and placed in the header area.
	/// The main axis runs along the data columns (vertical layout) or rows (horizontal layout);
	/// the cross axis holds one band per level.
	/// </summary>
	[Serializable]
	internal abstract class GridLayoutBase : IDisposable
	{
		/// <summary>
		/// Placed item; IndexedHeader is its cell in the header grid (column, row):
		/// (first leaf, level) for column headers, (level, first leaf) for row headers.
		/// </summary>
		[Serializable]
		protected class LayoutRect
		{
			public Point IndexedHeader;
			public HeaderItem Item;

			public LayoutRect(HeaderItem item, Point indexedHeader)
			{
				Item = item;
				IndexedHeader = indexedHeader;
			}
		}

		protected string cssClass;
		protected OlapGridElementStyle headerStyle;
		protected LayoutRect headerRect;
		protected int headerHeight;
		protected int headerWidth;
		// root items
		protected List<HeaderItem> cells = new List<HeaderItem>();

		private IGridLayout wrapper;
		private Direction direction;
		private DataTable table;
		private List<HeaderItem> headers;
		private List<HeaderItem> items = new List<HeaderItem>();
		private List<HeaderGroup> groups = new List<HeaderGroup>();
		private List<LayoutRect> rects = new List<LayoutRect>();
		/// <summary>
		/// Cache for GetRowItems; it is reset whenever the headers change or the layout restarts.
		/// </summary>
		private List<List<HeaderItem>> rowItems;

		//Constructor
		//*************************************************************************
		protected GridLayoutBase(IGridLayout wrapper, Direction direction)
		{
			this.wrapper = wrapper;
			this.direction = direction;
		}

		//Constructor
		//*************************************************************************
		protected GridLayoutBase(Direction direction)
			: this(null, direction)
		{
		}

		#region Overridables
		protected abstract void SetMinSize(HeaderItem item, int dataIndex);
		protected abstract bool FindRects(LayoutRect rect);
		protected abstract void CalcHeaderHeight();
		protected abstract void CalcHeaderWidth();
		public abstract PointF GotoNextRow(PointF p, HeaderGroup curRow);
		public abstract PointF AdjustPoint(PointF p, Rectangle rectangle);
		public abstract PointF AdjustPoint(PointF p, HeaderItem item);
		internal abstract Size IncSize(Size size);
		internal abstract Size IncSize(Size targetSize, Size itemSize);
		protected abstract void RecalcSize(HeaderItem item, Size s);
		protected abstract Size adjustCellSize(Size cellSize, Size rowSize, bool getMax);
		protected abstract void ExchangeTotal(int oldPosition, int newPosition);
		protected abstract int GetMaxPosition();

		/// <summary>
		/// Clears only the layout results; the item tree and the leaves are kept. Overrides must
		/// call this.
		/// </summary>
		protected virtual void InitHeader()
		{
			groups = new List<HeaderGroup>();
			rects = new List<LayoutRect>();
			rowItems = null;
			headerRect = null;
			headerHeight = 0;
			headerWidth = 0;
		}

		/// <summary>
		/// Counts the leaves under the item and stores the count in it.
		/// Children are visited last to first.
		/// </summary>
		public virtual int CalcSpan(HeaderItem item)
		{
			int span = 0;
			List<HeaderItem> children = item.GetChildren();
			// Overrides that insert each visited item at the front of a list end up with that list
			// in display order.
			for (int i = children.Count - 1; i >= 0; i--)
				span += CalcSpan(children[i]);
			// A leaf counts as one, so a span is never zero.
			if (span == 0)
				span = 1;
			item.Span = span;
			return span;
		}
		#endregion

		#region Getters and setters
		protected IGridLayout AbstractAxis
		{
			get { return wrapper; }
		}

		protected DataTable Data
		{
			get { return table; }
		}

		public DataTable GetTable()
		{
			return table;
		}

		public void SetTable(DataTable value)
		{
			table = value;
		}

		public Direction GetDirection()
		{
			return direction;
		}

		public OlapGridElementStyle GetBaseStyle()
		{
			return headerStyle;
		}

		/// <summary>
		/// Gets the root items; null until set.
		/// </summary>
		public List<HeaderItem> GetHeaders()
		{
			return headers;
		}

		/// <summary>
		/// Sets the root items; the leaves follow depth first, in data order.
		/// </summary>
		public void SetHeaders(List<HeaderItem> value)
		{
			headers = value;
			// For null, GetHeaders stays null while the layout works on an empty list.
			cells = value ?? new List<HeaderItem>();
			items = new List<HeaderItem>();
			CollectLeaves(cells, items);
			rowItems = null;
		}

		/// <summary>
		/// Gets the leaves; index = data column (row).
		/// </summary>
		public List<HeaderItem> GetItems()
		{
			return items;
		}

		/// <summary>
		/// Sets flat items (each one root and leaf).
		/// </summary>
		public void SetItems(List<HeaderItem> value)
		{
			SetHeaders(value);
		}

		public List<HeaderGroup> GetGroups()
		{
			return groups;
		}

		protected List<HeaderGroup> GetHeaderColumns()
		{
			return groups;
		}

		public int GetTotalWidth()
		{
			return headerWidth;
		}

		public int GetTotalHeight()
		{
			return headerHeight;
		}

		/// <summary>
		/// Gets per leaf the items whose first leaf it is, outermost first.
		/// </summary>
		public List<List<HeaderItem>> GetRowItems()
		{
			// Built from the rects of the last CalcCoords; before any layout every list is empty,
			// and it stays cached until reset.
			if (rowItems == null)
			{
				rowItems = new List<List<HeaderItem>>();
				for (int i = 0; i < items.Count; i++)
				{
					// (i, i) matches leaf i in either direction
					headerRect = new LayoutRect(null, new Point(i, i));
					// FindRects compares against headerRect, so headerRect must be set before each
					// FindAll; afterwards it stays on the last leaf.
					rowItems.Add(rects.FindAll(FindRects).ConvertAll(r => r.Item));
				}
			}
			return rowItems;
		}
		#endregion

		#region Layout
		//
		//*************************************************************************
		public void ResetPaintedFlags()
		{
			ResetPainted(cells);
		}

		private static void ResetPainted(List<HeaderItem> list)
		{
			foreach (HeaderItem item in list)
			{
				item.SetPainted(false);
				ResetPainted(item.GetChildren());
			}
		}

		private static void CollectLeaves(List<HeaderItem> list, List<HeaderItem> leaves)
		{
			foreach (HeaderItem item in list)
			{
				if (item.GetChildren().Count == 0)
					leaves.Add(item);
				else
					CollectLeaves(item.GetChildren(), leaves);
			}
		}

		/// <summary>
		/// Main and Cross pick the axis by direction: column headers (vertical) run along the
		/// width, row headers along the height.
		/// </summary>
		private int Main(Size s)
		{
			return direction == Direction.Vertical ? s.Width : s.Height;
		}

		private int Cross(Size s)
		{
			return direction == Direction.Vertical ? s.Height : s.Width;
		}

		private Size MakeSize(int main, int cross)
		{
			return direction == Direction.Vertical ? new Size(main, cross) : new Size(cross, main);
		}

		/// <summary>
		/// Measures and places all items.
		/// </summary>
		public void CalcCoords(Graphics g)
		{
			// Measure appends to the bands, so they must be emptied first or they would pile up
			// across calls.
			InitHeader();
			items = new List<HeaderItem>();
			CollectLeaves(cells, items);
			for (int i = 0; i < items.Count; i++)
			{
				// Grid minimum sizes come only through a wrapper, and with a table only for leaves
				// that have a data index; other leaves keep their MinSize.
				if (AbstractAxis != null && (Data == null || i <= GetMaxPosition()))
					SetMinSize(items[i], i);
			}

			Font font = headerStyle.Font;
			if (font == null)
				font = AbstractAxis is Control ? ((Control)AbstractAxis).Font : Control.DefaultFont;
			OlapGrid grid = AbstractAxis as OlapGrid;
			// The totals font is used only when the wrapper is an OlapGrid whose totals style has
			// a font.
			Font totalFont = grid != null && grid.TotalsStyle.Font != null ? grid.TotalsStyle.Font : font;
			Measure(cells, 0, g, font, totalFont);

			// parents span exactly their children: grow parents, spread surplus down, grow again
			foreach (HeaderItem item in cells)
				FitUp(item);
			// FitDown can enlarge grandchildren, so the parents are grown once more after it.
			foreach (HeaderItem item in cells)
				FitDown(item);
			foreach (HeaderItem item in cells)
				FitUp(item);

			for (int i = cells.Count - 1; i >= 0; i--)
				CalcSpan(cells[i]);

			// bands: a leaf above the last level reaches across the bands below it
			int last = groups.Count - 1;
			for (int level = 0; level <= last; level++)
			{
				foreach (HeaderItem item in groups[level].GetItems())
				{
					// A leaf above the last level counts only its main extent here; its cross
					// extent may spread over the bands below and is settled next.
					Size s = level < last && item.Cells.Count == 0 ? IncSize(item.OuterMinSize) : item.OuterMinSize;
					groups[level].SetSize(IncSize(groups[level].GetSize(), s));
				}
			}
			for (int level = last - 1; level >= 0; level--)
			{
				int rest = 0;
				for (int k = level + 1; k <= last; k++)
					rest += Cross(groups[k].GetSize());
				foreach (HeaderItem item in groups[level].GetItems())
				{
					// The band keeps only what the lower bands leave uncovered. A leaf 120 wide
					// over bands of 40 and 50 needs at least 30; a negative rest changes nothing.
					if (item.Cells.Count == 0)
						groups[level].SetSize(adjustCellSize(groups[level].GetSize(), MakeSize(0, Cross(item.OuterMinSize) - rest), true));
				}
			}

			PointF p = PointF.Empty;
			// Bands are placed outermost first, because Place relies on the upper bands already
			// having locations.
			for (int level = 0; level <= last; level++)
			{
				// Counts leaves along the main axis, so each IndexedHeader holds the item's first
				// leaf.
				int index = 0;
				Place(cells, 0, level, ref p, ref index);
				p = GotoNextRow(p, groups[level]);
			}

			CalcHeaderHeight();
			CalcHeaderWidth();
		}

		// Measures the captions and files the items by level, in display order.
		private void Measure(List<HeaderItem> list, int level, Graphics g, Font font, Font totalFont)
		{
			OlapGridElementStyle style = headerStyle;
			foreach (HeaderItem item in list)
			{
				if (groups.Count <= level)
					groups.Add(new HeaderGroup());
				groups[level].GetItems().Add(item);

				SizeF text = g.MeasureString(item.ToString(), item.GetItemType() == HeaderItemType.Total ? totalFont : font);
				int border = 2 * style.BorderWidth;
				Size s = new Size(
					(int)Math.Ceiling(text.Width) + style.Padding.Left + style.Padding.Right + border + (item.GetState() != HeaderState.None ? 16 : 0),
					(int)Math.Ceiling(text.Height) + style.Padding.Top + style.Padding.Bottom + border);
				item.OuterMinSize = new Size(Math.Max(s.Width, item.MinSize.Width), Math.Max(s.Height, item.MinSize.Height));

				Measure(item.GetChildren(), level + 1, g, font, totalFont);
			}
		}

		private Size ChildrenSize(HeaderItem item)
		{
			Size s = Size.Empty;
			foreach (HeaderItem child in item.Cells)
				s = IncSize(s, child.OuterMinSize);
			return s;
		}

		private void FitUp(HeaderItem item)
		{
			if (item.Cells.Count == 0)
				return;
			foreach (HeaderItem child in item.Cells)
				FitUp(child);
			RecalcSize(item, ChildrenSize(item));
		}

		private void FitDown(HeaderItem item)
		{
			if (item.Cells.Count == 0)
				return;
			RecalcSize(item, ChildrenSize(item));
			foreach (HeaderItem child in item.Cells)
				FitDown(child);
		}

		// Walks one band along the main axis, placing its items and stepping over the leaves above it.
		private void Place(List<HeaderItem> list, int depth, int level, ref PointF p, ref int index)
		{
			foreach (HeaderItem item in list)
			{
				if (depth < level)
				{
					if (item.Cells.Count > 0)
					{
						Place(item.Cells, depth + 1, level, ref p, ref index);
					}
					else
					{
						// A leaf of an upper band still advances the point and the leaf index,
						// which keeps this band aligned below it.
						p = AdjustPoint(p, new Rectangle(item.GetLocation(), item.GetSize()));
						index++;
					}
					continue;
				}
				Size size = MakeSize(Main(item.OuterMinSize), Cross(groups[level].GetSize()));
				if (item.Cells.Count == 0)
				{
					// A leaf above the last level is stretched across all the lower bands.
					for (int k = level + 1; k < groups.Count; k++)
						size = adjustCellSize(size, groups[k].GetSize(), false);
				}
				item.SetLocation(new Point((int)p.X, (int)p.Y));
				item.SetSize(size);
				rects.Add(new LayoutRect(item, direction == Direction.Vertical ? new Point(index, level) : new Point(level, index)));
				p = AdjustPoint(p, item);
				// Advances by the leaves covered, so the next item starts at its own first leaf.
				index += item.GetSpan();
			}
		}
		#endregion

		#region IDisposable
		public void Dispose()
		{
			Dispose(true);
		}

		public virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				headers = null;
				// Lists are replaced by empty ones, so the getters return empty lists after
				// Dispose; GetHeaders returns null.
				cells = new List<HeaderItem>();
				items = new List<HeaderItem>();
				groups = new List<HeaderGroup>();
				rects = new List<LayoutRect>();
				rowItems = null;
				table = null;
			}
		}
		#endregion
	}
	#endregion
}
