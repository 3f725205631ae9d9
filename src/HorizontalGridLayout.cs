/*
 * Lays out a header whose groups run left to right. Within a group, each item is placed below the
 * one before it by adding that item's outer height to Y. Each new group starts back at the top,
 * with X moved right by the previous group's width. Sizes follow the same rule: heights add up and
 * the width takes the largest value. Minimum heights come from the axis row height for each data
 * index. CalcSpan records every item by level in cellStack, which InitHeader empties before each
 * new pass and GetRowGroups hands out. Moving a total moves a row of the bound data table.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data ;
using System.Collections.Generic;

namespace Dundas.Olap.WinUIControls {
    #region Horizontal row class
    [Serializable]
    internal class HorizontalGridLayout : GridLayoutBase {

        /// <summary>
        /// The outer index is the item level, and each inner list holds that level's items. Because
        /// CalcSpan inserts at the front, the newest item in a level comes first.
        /// </summary>
        private List<List<HeaderItem>> cellStack = new List<List<HeaderItem>>();

        //Constructor
        //**************************************************************************
        public HorizontalGridLayout(IGridLayout aWrapper) : base (aWrapper, Direction.Horizontal) {
            headerStyle = new OlapGridElementStyle("OlapGridHorizontalRow.headerStyle");
            cssClass = "OlapGridHorizontalRow";
        }

        //Constructor
        //**************************************************************************
        public HorizontalGridLayout() : base (Direction.Horizontal) {
            cssClass = "OlapGridHorizontalRow";
            headerStyle = new OlapGridElementStyle("OlapGridHorizontalRow.headerStyle");
        }

        //PointF
        //*************************************************************************
        internal PointF OffsetX(PointF p, Size itemSize) {

            //go to position to col
            p.X += itemSize.Width;
            return p;
        }

        //bool
        //*************************************************************************
        protected override bool FindRects(GridLayoutBase.LayoutRect rect) {
            // Two rects match when they share the same Y index, that is, when they sit in the same
            // row of the header.
            return headerRect.IndexedHeader.Y == rect.IndexedHeader.Y;
        }

        //
        //*************************************************************************
        protected override void SetMinSize(HeaderItem item, int dataIndex) {

            //because we do not map metrics{width}from width
            Size s = new Size();

            //get value for dataIndex
            s.Height = AbstractAxis.GetRowHeight(dataIndex);
            // The width stays 0; only the height is taken from the axis for this data index.
            item.MinSize = s;
        }

        //
        //*************************************************************************
        protected override void CalcHeaderHeight() {

            // The header height is the sum of the outer heights of all cells.
            headerHeight = 0;
            foreach (HeaderItem cell in cells) 
                headerHeight += cell.OuterMinSize.Height;
            
        }

        //
        //*************************************************************************
        protected override void CalcHeaderWidth() {
            // The header width is the sum of the widths of all header groups, because the groups
            // sit side by side.
            headerWidth = 0;

            foreach (HeaderGroup group in GetHeaderColumns())
                headerWidth += group.Extent.Width ;

        }

        //Size
        //*************************************************************************
        internal override Size IncSize(Size size) {
            // Keeps only the height, so (40, 20) becomes (0, 20).
            return new Size(0, size.Height);
        }

        //
        //*************************************************************************
        protected override void InitHeader() {
           // Cleared before the base init so that levels left from an earlier pass do not mix with
           // the new one.
           cellStack.Clear();
           base.InitHeader(); 
        }

        //Size
        //*************************************************************************
        internal override Size IncSize(Size targetSize, Size itemSize) {

            // Items stack downward, so heights add while the width only grows to the widest item:
            // (30, 10) plus (50, 12) gives (50, 22).
            targetSize.Height += itemSize.Height;
            //Height{Width} is max
	        targetSize.Width = Math.Max(targetSize.Width, itemSize.Width);
            return targetSize;
        }

        //
        //*************************************************************************
        protected override void RecalcSize(HeaderItem item,Size s){
 
          Size size = item.OuterMinSize;
          //if current height is less then wanted
          //just set to wanted direction size 
	      if(item.OuterMinSize.Height < s.Height) {
		    // The item is shorter than wanted, so only the item grows and its children keep their
		    // sizes.
		    size.Height = s.Height;
	      }
          //we need to expand lower levels to cover current item
          else {
            //delta to divide on number of children
            int cellDelta = Convert.ToInt32(Math.Ceiling(Convert.ToDecimal(item.OuterMinSize.Height - s.Height) /  Convert.ToDecimal(item.Cells.Count)));
            
            // The extra height is shared among the children and rounded up, so the item can end up
            // taller than before. For outer 10, wanted 3 and two children, delta is ceil(7 / 2) =
            // 4, the item becomes 3 + 8 = 11 high, and each child grows by 4.
            size.Height = s.Height + cellDelta * item.Cells.Count;

            // Each child grows by the same delta, so together the lower level covers the item's
            // new height.
            foreach(HeaderItem child in item.Cells) {
                Size cellSize = child.OuterMinSize;
                cellSize.Height += cellDelta;
                child.OuterMinSize = cellSize;
            }
          }
          // Only the height may have changed; the width of OuterMinSize is kept.
          item.OuterMinSize = size;
        }

        //
        //*************************************************************************
        protected override Size adjustCellSize(Size cellSize, Size rowSize, bool getMax) {
            // With getMax the wider width wins; otherwise the widths are added. For 30 and 50 this
            // gives 50 or 80.
            cellSize.Width = getMax ? Math.Max(cellSize.Width, rowSize.Width) : cellSize.Width + rowSize.Width;
            return cellSize;
        }

        //
        //*************************************************************************
        public override PointF GotoNextRow(PointF p, HeaderGroup curRow) {
            // Moves right past the current group and back to the top, where the next group begins.
            p.X = p.X + curRow.Extent.Width;
            p.Y = 0;
            return p;
        }

        //
        //*************************************************************************
        public override PointF AdjustPoint(PointF p, Rectangle rectangle){

            // Only Y moves, down by the rectangle height, so the next item sits below it.
            p.Y += rectangle.Height;
            return p;
        }

        //
        //*************************************************************************
        public override PointF AdjustPoint(PointF p, HeaderItem item){

            // The next item is placed directly under this one.
            p.Y = p.Y + item.OuterMinSize.Height;
            return p;
        }

        //
        //*************************************************************************
        public override int CalcSpan(HeaderItem item) {
            // The base span is both stored on the item and returned.
            int span = base.CalcSpan(item);
            item.Span = span;
            // Adds empty lists until index item.Level exists. Level 2 on an empty stack adds three
            // lists; if the stack is already deep enough, n is zero or less and nothing is added.
            for (int i = 0, n = item.Level - cellStack.Count + 1; i < n; i++) {
                cellStack.Add(new List<HeaderItem>());
            }
            List<HeaderItem> levelCells = cellStack[item.Level];
            // Inserted at the front, so within a level the last item passed in comes first.
            levelCells.Insert(0, item);
            return span;

        }

        //
        //*************************************************************************
        protected override void ExchangeTotal(int oldPosition, int newPosition) {

            //because we propagate changes to forward
            //we are ignore Total change 
            if (oldPosition < 0)
                return;

            // A new row of the same table takes a copy of the old row's values, because the old
            // row is removed from the collection below.
            DataRow tempRow = Data.NewRow();

            tempRow.ItemArray = Data.Rows[oldPosition].ItemArray ;          
            
            // The row error is saved before removal so it can be restored on the moved row.
            string err =Data.Rows[oldPosition].RowError;
            Data.Rows.RemoveAt(oldPosition);
            // newPosition counts rows after the removal; the error is copied back only if that
            // index is within the table.
            Data.Rows.InsertAt(tempRow, newPosition);

            //set RowError if needed from old row 
            if(err != String.Empty && Data.Rows.Count > newPosition)
            	Data.Rows[newPosition].RowError = err;
        }
        
        //
        //*************************************************************************
        protected override int GetMaxPosition() {
            // The highest valid row index, which is -1 for an empty table.
            return Data.Rows.Count - 1;
        }
        
        #region Row groups. Getter
        //Row groups
        //*************************************************************************
        internal List<List<HeaderItem>> GetRowGroups() {
            // Returns the live list, not a copy, so changes made by callers change this layout's
            // state.
            return cellStack ;
        }

		#region HeaderStyle. Getter and setter
		/// <summary>
		/// Gets the header style.
		/// </summary>
		public OlapGridElementStyle GetStyle()
		{
			return headerStyle;
		}

		/// <summary>
		/// Sets the header style.
		/// </summary>
		public void SetStyle(OlapGridElementStyle value)
		{
			headerStyle = value;
		}
		#endregion

        #endregion

        public override void Dispose(bool disposing)
        {
            // The base is disposed first, then each level list and the stack itself are emptied.
            // The null check covers only the outer list.
            base.Dispose(disposing);
            if (cellStack != null)
            {
                foreach (var list in cellStack)
                {
                    list.Clear();
                }
                cellStack.Clear();
            }
        }

    }
    #endregion 
}
