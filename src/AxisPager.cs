using System;
using System.Windows.Forms;
using Dundas.Olap.Manager;

namespace Dundas.Olap.WinUIControls
{
    /// <summary>
    /// Pages through the tuples of a data axis when the OLAP manager pages the cell set:
    /// shows "x of y" between a previous and a next button.
    /// </summary>
    internal class AxisPager : UserControl
    {
        private OlapManager olapManager;
        private DataAxisType axisType = DataAxisType.CategoryAxis;
        private Button previousButton = new Button();
        private Button nextButton = new Button();
        private Label pageLabel = new Label();

        /// <summary>
        /// Control constructor.
        /// </summary>
        public AxisPager()
        {
            this.previousButton.Text = "<";
            this.previousButton.FlatStyle = FlatStyle.Flat;
            this.previousButton.Dock = DockStyle.Left;
            this.previousButton.Paint += delegate(object sender, PaintEventArgs e) { PaintArrow(e, this.previousButton, ScrollButton.Left); };
            // The buttons are enabled only away from the first and last page, so a click keeps the
            // index between 0 and the page count - 1.
            this.previousButton.Click += delegate { GoToPage(GetPageIndex() - 1); };
            this.nextButton.Text = ">";
            this.nextButton.FlatStyle = FlatStyle.Flat;
            this.nextButton.Dock = DockStyle.Right;
            this.nextButton.Paint += delegate(object sender, PaintEventArgs e) { PaintArrow(e, this.nextButton, ScrollButton.Right); };
            this.nextButton.Click += delegate { GoToPage(GetPageIndex() + 1); };
            this.pageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.pageLabel.Dock = DockStyle.Fill;
            this.Controls.AddRange(new Control[] { this.pageLabel, this.previousButton, this.nextButton });
        }

        /// <summary>
        /// Draws the button as an arrow: its text does not fit into the small button.
        /// </summary>
        private static void PaintArrow(PaintEventArgs e, Button button, ScrollButton direction)
        {
            ControlPaint.DrawScrollButton(e.Graphics, button.ClientRectangle, direction, button.Enabled ? ButtonState.Flat : ButtonState.Flat | ButtonState.Inactive);
        }

        internal void SetOlapManager(OlapManager manager)
        {
            // Detach from the previous manager first; otherwise its CellSetChanged would keep
            // updating this control after the switch.
            if (this.olapManager != null)
            {
                this.olapManager.CellSetChanged -= new OlapManager.CellSetChangedEventHandler(OnCellSetChanged);
            }
            this.olapManager = manager;
            if (this.olapManager != null)
            {
                this.olapManager.CellSetChanged += new OlapManager.CellSetChangedEventHandler(OnCellSetChanged);
            }
            UpdatePage();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Passing null unhooks the event from the manager before the control goes away.
                SetOlapManager(null);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The axis sizes are known only after the data is loaded: show the pages then.
        /// </summary>
        private void OnCellSetChanged(object sender, EventArgs e)
        {
            UpdatePage();
            // Visibility is changed only once the pager has a parent, and the pager is shown only
            // when there is more than one page.
            if (this.Parent != null)
            {
                this.Visible = this.HasPages;
            }
        }

        internal void SetAxisType(DataAxisType type)
        {
            this.axisType = type;
            UpdatePage();
        }

        internal void SetTop(int top)
        {
            this.Top = top;
        }

        internal int GetTop()
        {
            return this.Top;
        }

        /// <summary>
        /// True when the axis has more than one page.
        /// </summary>
        internal bool HasPages
        {
            get { return GetPageCount() > 1; }
        }

        /// <summary>
        /// Returns the number of pages of the axis; 0 when paging is off or on the slicer.
        /// </summary>
        internal int GetPageCount()
        {
            // A page size of zero or less means the cell set is not paged, and the slicer axis is
            // never paged.
            if (this.olapManager == null || this.olapManager.CellSetPaging.PageSize <= 0 || this.axisType == DataAxisType.SlicerAxis)
            {
                return 0;
            }
            int count = IsSeriesAxis() ? this.olapManager.CellSetPaging.CellSetSize.SeriesCellSetCount : this.olapManager.CellSetPaging.CellSetSize.CategoricalCellSetCount;
            // Rounds up so a partial last page still counts: 25 tuples with a page size of 10 give
            // (25 + 9) / 10 = 3 pages, 20 give 2, and an empty axis gives 0.
            return (count + this.olapManager.CellSetPaging.PageSize - 1) / this.olapManager.CellSetPaging.PageSize;
        }

        /// <summary>
        /// Sizes the buttons to the height of the pager and updates the page text.
        /// </summary>
        internal void LayoutControls()
        {
            // Square buttons: each is as wide as the pager is high.
            this.previousButton.Width = this.Height;
            this.nextButton.Width = this.Height;
            UpdatePage();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            LayoutControls();
        }

        private bool IsSeriesAxis()
        {
            return this.axisType == DataAxisType.SeriesAxis;
        }

        private int GetPageIndex()
        {
            return IsSeriesAxis() ? this.olapManager.CellSetPaging.SeriesPageIndex : this.olapManager.CellSetPaging.CategoricalPageIndex;
        }

        /// <summary>
        /// Shows the given page (0-based) of the axis.
        /// </summary>
        private void GoToPage(int page)
        {
            if (IsSeriesAxis())
            {
                this.olapManager.CellSetPaging.SeriesPageIndex = page;
            }
            else
            {
                this.olapManager.CellSetPaging.CategoricalPageIndex = page;
            }
            // The new index takes effect only when the data is loaded again.
            this.olapManager.LoadData();
        }

        /// <summary>
        /// Updates the page text and the enabled state of the buttons.
        /// </summary>
        private void UpdatePage()
        {
            int count = GetPageCount();
            // The stored index can point past the last page after the axis shrinks, so it is
            // clamped for display: index 4 with 3 pages shows "3 of 3". With no pages the text is
            // empty and both buttons end up disabled.
            int page = count > 0 ? Math.Min(GetPageIndex(), count - 1) : 0;
            this.pageLabel.Text = count > 0 ? (page + 1) + " of " + count : string.Empty;
            this.previousButton.Enabled = page > 0;
            this.nextButton.Enabled = page < count - 1;
        }
    }
}
