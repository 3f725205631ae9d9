/*
 * Lays out a header whose groups run top to bottom. Within a group, each item is placed to the
 * right of the one before it by adding that item's outer width to X. Each new group starts back at
 * the left edge, with Y moved down by the previous group's height. Widths add up and the height
 * takes the largest value. Minimum widths come from the axis column width for each data index.
 * Moving a total moves a column of the bound data table and, when not printing, also moves the
 * grid view column's display position.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data ;

namespace Dundas.Olap.WinUIControls {
    #region vertical bar class
    [Serializable]
    internal class VerticalGridLayout : GridLayoutBase {

        //Constructor
        //*************************************************************************
        public VerticalGridLayout(IGridLayout aWrapper) : base (aWrapper,Direction.Vertical) {
            cssClass = "OlapGridVerticalRow";
            headerStyle = new OlapGridElementStyle("OlapGridVerticalRow.headerStyle");
            // The wrapper must be an OlapGrid or the cast throws; the parameterless constructor
            // leaves Grid unset.
            headerStyle.Grid = (OlapGrid)aWrapper;
        }

        //Constructor
        //**************************************************************************
        public VerticalGridLayout() : base(Direction.Vertical) {
            cssClass = "OlapGridVerticalRow";
            headerStyle = new OlapGridElementStyle("OlapGridVerticalRow.headerStyle");
        }

        //PointF
        //*************************************************************************
        internal PointF OffsetY(PointF p, Size itemSize) {

            //go to position to row
            p.Y += itemSize.Height;
            // Only Y changes, moving down by the item height.
            return p;
        }

        //
        //*************************************************************************
        protected override void SetMinSize(HeaderItem item,int dataIndex){

            //because we do not map height to height
            Size s = new Size();

            //get value for dataIndex
            s.Width = AbstractAxis.GetColumnWidth(dataIndex);
            // The height stays 0; only the width is taken from the axis for this data index.
            item.MinSize = s;

        }

        //
        //*************************************************************************
        protected override bool FindRects(GridLayoutBase.LayoutRect rect) {
            // Two rects match when they share the same X index, that is, when they sit in the same
            // column.
            return headerRect.IndexedHeader.X == rect.IndexedHeader.X;
        }

        //
        //*************************************************************************
        protected override void CalcHeaderHeight(){

            // Groups are stacked downward, so their heights add up.
            headerHeight = 0;

            foreach (HeaderGroup group in GetHeaderColumns())
                headerHeight += group.Extent.Height ;
        }

        //
        //*************************************************************************
        protected override void CalcHeaderWidth(){

            headerWidth = 0;

            // Cells sit side by side, so their outer widths add up.
            foreach (HeaderItem cell in cells)
                headerWidth += cell.OuterMinSize.Width;

        }


        //
        //*************************************************************************
        public override PointF GotoNextRow(PointF p,HeaderGroup curRow) {

            // Moves down past the current group and back to the left edge, where the next group
            // begins.
            p.Y = p.Y + curRow.Extent.Height;
            p.X = 0;

            return p;
        }

        //
        //*************************************************************************
        public override PointF AdjustPoint(PointF p, System.Drawing.Rectangle rectangle){

            // Only X moves, right by the rectangle width.
            p.X += rectangle.Width;
            return p;

        }

        //
        //*************************************************************************
        public override PointF AdjustPoint(PointF p, HeaderItem item){

            p.X = p.X + item.OuterMinSize.Width;
            return p;

        }

        //Size
        //*************************************************************************
        internal override Size IncSize(Size size) {
            // Keeps only the width, so (40, 20) becomes (40, 0).
            return new Size(size.Width, 0);
        }

        //Size
        //*************************************************************************
        internal override Size IncSize(Size targetSize, Size itemSize) {
	        // Items line up sideways, so widths add while the height takes the largest value: (30,
	        // 10) plus (50, 12) gives (80, 12).
	        targetSize.Height = Math.Max(targetSize.Height, itemSize.Height);
            targetSize.Width += itemSize.Width;
            return targetSize;
        }

        //
        //*************************************************************************
        protected override void RecalcSize(HeaderItem item,Size s){

          	Size size = item.OuterMinSize;
          	//if current width is less then wanted
          	//just set to wanted direction size 
	        if(item.OuterMinSize.Width < s.Width) {
		       	// The item is narrower than wanted, so only the item widens and its children keep
		       	// their sizes.
		       	size.Width = s.Width;
          	}
            //we need to expand lower levels to cover current item
          	else {		
			  	//delta to divide on number of children
          		int cellDelta = Convert.ToInt32(Math.Ceiling(Convert.ToDecimal(item.OuterMinSize.Width - s.Width) / Convert.ToDecimal(item.Cells.Count)));
                
				// For outer width 9, wanted 4 and three children, delta is ceil(5 / 3) = 2. The
				// item becomes 4 + 6 = 10 wide and each child grows by 2.
				size.Width = s.Width + cellDelta * item.Cells.Count;

	        	foreach(HeaderItem child in item.Cells) {
		        	Size cellSize = child.OuterMinSize;
			    	cellSize.Width += cellDelta;
			    	child.OuterMinSize = cellSize;
		        }
    	    }
          // Only the width may have changed; the height is kept.
          item.OuterMinSize = size;
        }

        //
        //*************************************************************************
        protected override Size adjustCellSize(Size cellSize, Size rowSize, bool getMax) {
            // With getMax the taller height wins; otherwise the heights are added. For 10 and 12
            // this gives 12 or 22.
            cellSize.Height = getMax ? Math.Max(cellSize.Height, rowSize.Height) : cellSize.Height + rowSize.Height;
            return cellSize;
        }

        //oldPosition, newPosition
        //*************************************************************************
        protected override void ExchangeTotal(int oldPosition, int newPosition) {

            //because we propagate changes to forward
            //we are ignore Total change 
            if (oldPosition < 0)
                return;

            // The grid view column's display order changes only when not printing; the data column
            // is reordered either way.
            if (!((OlapGrid)AbstractAxis).isPrinting) {
                AbstractAxis.GetGridView().Columns[oldPosition].DisplayIndex = newPosition;
            }

            DataColumn dataCol = Data.Columns[oldPosition];
            // SetOrdinal moves the column to newPosition and shifts the columns in between.
            dataCol.SetOrdinal(newPosition);
            dataCol.ExtendedProperties["FFF"] = true;            
        }

        //
        //*************************************************************************
        protected override int GetMaxPosition() {
            // The highest valid column index, which is -1 when there are no columns.
            return Data.Columns.Count - 1;
        }
        #region HeaderStyle: Getter and Setter
		//HeaderStyle
		//*************************************************************************		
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
			// The style is replaced as given; the Grid set by the wrapper constructor is not
			// carried over to the new style.
			headerStyle = value;
		}
		#endregion
	}
    #endregion
}
