/*
 * Hosts a DataGridView inside a user control and renders an OLAP cell set held by an
 * OlapGridModel. The model exports a DataTable that RebuildGrid binds to the grid. Custom cell
 * painting then draws the multi-level row and column headers over the grid's own header cells.
 * RebuildGrid sizes columns and rows from the header geometry, and ResizeWorkspace places four
 * scroll bars of the control's own: two scroll the data and two shift the header bands. Header
 * clicks drill members up or down or open a context menu that edits the OlapManager's axis
 * descriptors, and drag and drop adds dimensions, levels, measures and named sets to the axis
 * under the drop point. Printing copies the settings into a hidden grid whose page handler walks
 * the exported table, and Copy puts spreadsheet XML, CSV and tab-separated text on the clipboard.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Security;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Dundas.Olap.Data;
using Dundas.Olap.Manager;
using Dundas.Olap.WinUIControls.OlapGrids;

namespace Dundas.Olap.WinUIControls
{
	///<include file='Doc.xml' path='Manual/OlapGrid/Class/*'/> 
	[ToolboxBitmap(typeof(Dundas.Olap.WinUIControls.OlapGrid), "OLAPGrid.ico")]
	[Description("Dundas OLAP Grid UI control.")]
	[ToolboxItem(true)]
    public class OlapGrid:
        UserControl,
        IGridLayout,
        IToolbarClient,
        ISupportInitialize,
        ILocalizableControl
	{
		#region Private Members

		/// <summary>
		/// Back color that grid_CellPainting puts in place of the style's back color for cells the
		/// model flags as errors. An empty color turns that replacement off.
		/// </summary>
		private Color errBack= Color.Red;

		/// <summary>
		/// Scrolls the data columns by setting the grid's horizontal pixel offset. It sits to the
		/// right of the row header band.
		/// </summary>
		private HScrollBar hScrollBar1;
		/// <summary>
		/// Shifts the painted row header band sideways when the headers are wider than the room
		/// left for them. Its negated value is kept in scrollY2.
		/// </summary>
		private HScrollBar hScrollBar2;
		/// <summary>
		/// Scrolls the rows by making its value the first displayed row index, so its steps are
		/// whole rows.
		/// </summary>
		private VScrollBar vScrollBar1;
		/// <summary>
		/// Shifts the painted column header band up when the headers are taller than the room left
		/// for them. Its negated value is kept in scrollX2.
		/// </summary>
		private VScrollBar vScrollBar2;

		/// <summary>
		/// Negated header scroll bar values, used only by on-screen header painting: scrollY2 is
		/// the horizontal shift of row headers and scrollX2 the vertical shift of column headers.
		/// RebuildGrid resets both to zero.
		/// </summary>
		private int scrollY2;
		private int scrollX2;

		/// <summary>
		/// scrollX1 is the summed width of the columns that have a column header item, and scrollY1
		/// the summed height of the rows that have a row header item. RebuildGrid fills both, and
		/// ResizeWorkspace compares the visible space against them to decide whether the data
		/// scroll bars appear.
		/// </summary>
		private int scrollX1;
		private int scrollY1;

		/// <summary>
		/// Title height in pixels, rounded up. It is zero while the title is hidden, because
		/// getTitleSize then returns an empty size. The grid's top edge and the drop hit test are
		/// offset by it.
		/// </summary>
		private int titleHeight;

		/// <summary>
		/// Flags limiting what grid_CellPainting draws. The header scroll handlers and headerClick
		/// narrow them around a synchronous Refresh and set them back to All straight after, so any
		/// other paint draws everything.
		/// </summary>
		private GridPaintMode gridPaintMode=GridPaintMode.All;
		/// <summary>
		/// Region of the last drop, set by DefineDropArea. OnDragDrop reads it to send dropped
		/// measures to the axis that already holds measures.
		/// </summary>
		private DropArea dropArea;

		/// <summary>
		/// Templates for the drill menu texts, with a placeholder for the level name. They are kept
		/// apart from the items because UpdateContextMenu overwrites the item texts on every popup.
		/// </summary>
		private string drillUpTextFormat = String.Empty;
		private string drillDownTextFormat = String.Empty;

		/// <summary>
		/// Header item chosen by the last right click, already resolved to the nested parent under
		/// the mouse. The context menu handlers read its tuple to find the dimension descriptor.
		/// </summary>
		private HeaderItem currentHeader;
		/// <summary>
		/// Axis that drops and menu commands act on. headerClick, DefineDropArea and
		/// FindMeasuresAxis set it, and OnDragEnter uses the value left by the previous action.
		/// </summary>
		private DataAxisType dropAxis;
		/// <summary>
		/// Last mouse point in grid client coordinates. headerClick shifts it into header band
		/// coordinates for the right-click hit test.
		/// </summary>
		private Point dropPoint;

		/// <summary>
		/// Insertion index passed to AddAxisDimensionDescriptor. It is 0 for drops on a header band
		/// and the axis's current dimension count for drops on the data area or after the dimension
		/// browser, which appends at the end.
		/// </summary>
		private int dimCount;

		/// <summary>
		/// Model holding the exported table, the header layouts, the styles and the manager link.
		/// Nearly every member reads it.
		/// </summary>
		private OlapGridModel ctrl;

		/// <summary>
		/// Set when the model changes. If RebuildGrid returned early because the control was
		/// hidden, OnVisibleChanged uses this flag to rebuild once it shows.
		/// </summary>
		private bool rebuildRequested;
		/// <summary>
		/// True between ISupportInitialize.BeginInit and EndInit. While true, RebuildGrid does
		/// nothing, so designer property assignments do not each trigger a rebuild.
		/// </summary>
		private bool suspended;
		private bool isAsync;

        /// <summary>
        /// Backing delegates for the public paint and populate events. The custom accessors add and
        /// remove handlers here, and the Invoke helpers raise them.
        /// </summary>
        private DataCellPaintEventHandler m_dataCellPaintEvent;
        private HeaderCellPaintEventHandler m_headerCellPaintEvent;
        private CellPaintEventHandler m_titlePaintEvent;
		private EventHandler m_olapDataPopulated;

        /// <summary>
        /// Localization info for the context menu items, filled in the constructor and applied by
        /// OnLocalized.
        /// </summary>
        private List<LocalizationInfo> itemsTypeInfo = new List<LocalizationInfo>();

        /// <summary>
        /// Toolbar settings object. Each IToolbarClient member forwards to it.
        /// </summary>
        private OlapToolbarGridSettings m_settings;

        /// <summary>
        /// Current paint objects shared by the painting helpers instead of being passed as
        /// parameters. prepareHelperDataForPainting builds them for one style and DisposeHelperData
        /// frees them, so the two calls must be paired and never nested.
        /// </summary>
        Font defaultFont;
        Color foreColor;
        Brush textBrush;
        Color borderColor;
        Brush outlineBrush;

        Brush bgColor;
        Pen bordersPen;

        /// <summary>
        /// Row header width and column header height as summed from the header groups in the last
        /// rebuild.
        /// </summary>
        Size gridHeaderSize;

		// Saved GDI objects while a paint event overrides them
		Font helperFont;
		/// <summary>
		/// Each saved object is null when no override replaced it. That tells
		/// UnprepareHelperDataAfterPainting which objects to restore.
		/// </summary>
		Brush helperTextBrush;
		Brush helperBkBrush;

		// The images shown in image cells by cell value: a cell formats its value again on each paint
		Dictionary<string, Bitmap> cellImages = new Dictionary<string, Bitmap>();

		#region Printing state

		/// <summary>
		/// One-based page counter. CreatePrintDocument resets it to 1, and page 1 triggers
		/// measuring, the title and the layout setup.
		/// </summary>
		int pageNumber;
		/// <summary>
		/// First row and first column the next page starts from, set by DrawGrid when a page
		/// overflows.
		/// </summary>
		int printStartRow;
		int printStartColumn;
		/// <summary>
		/// Width and height of the table already printed to the left of and above the current page.
		/// DrawGrid shifts header painting back by them so headers line up with the data.
		/// </summary>
		int prevXLocation;
		int prevYLocation;

		/// <summary>
		/// True on the hidden printing grid. It makes RebuildGrid and OnLoad skip screen work and
		/// makes the row and column size getters return measured print sizes.
		/// </summary>
		internal bool isPrinting;

		/// <summary>
		/// Set by DrawGrid after each page. A page that cut off columns or rows sends headers to
		/// the next page as well.
		/// </summary>
		bool columnHeadersPrinted;
		bool rowHeadersPrinted;

		/// <summary>
		/// Step by which dataBounds moves for the next page, right or down, in table pixels.
		/// </summary>
		int horizontalOffset;
		int verticalOffset;

		/// <summary>
		/// dataBounds is the window of the full table printed on the current page, printBounds the
		/// whole table's extent including the title, and pageNumbersBounds the footer strip for the
		/// page number.
		/// </summary>
		Rectangle dataBounds;
		Rectangle printBounds;
		Rectangle pageNumbersBounds;

		#endregion

		/// <summary>
		/// Placeholder header texts that AddTheSourceColumns uses outside design mode. The
		/// localization setters below replace them.
		/// </summary>
		string defaultHeaderText = StringDecoder.Decode("ᒥᒭᓛᓘᓙᒉᓌᓘᓕᓞᓖᓗᓜᒉᓑᓎᓛᓎᒧ");
		string defaultRowText = StringDecoder.Decode("ᒥᒭᓛᓘᓙᒉᓛᓘᓠᓜᒉᓑᓎᓛᓎᒧ");

        internal GridLocalizationParams localizationParams = new GridLocalizationParams();

		private IContainer components;
		private ContextMenu contextMenu;
		private MenuItem miAddDimension;
		private MenuItem miSortAndFilter;
		private MenuItem miRemove;
		private MenuItem miDrillUp;
		private MenuItem menuSeparator2;
		private MenuItem miDrillDown;
		private MenuItem miShowAllParentLevels;
		private MenuItem menuSeparator3;
		private MenuItem menuSeparator1;
		private MenuItem menuSeparator4;
		private MenuItem miSortAndFilter2;
		private ImageList imageList;
		/// <summary>
		/// Shows images from imageList next to the context menu items. The constructor attaches it
		/// and assigns each item's image index.
		/// </summary>
		private MenuOrganizer menuOrganizer;
		private DataGridView grid;
		private ToolTip toolTip;

		#endregion

		#region Events

        /// <summary>
        /// Fires when cell in Data Area is painting.
        /// </summary>
		///<include file='Doc.xml' path='Manual/OlapGrid/Events/*'/> 
        [Category("Action"),
        Description("Fires when cell in Data Area is painting."), 
        Browsable(true)]
        public event DataCellPaintEventHandler DataCellPaint
        {
            // Handlers are raised through DataCellPaintInvoke for each data cell painted on screen
            // and for each cell printed.
            add
            {
                m_dataCellPaintEvent += value;
            }
            remove
            {
                m_dataCellPaintEvent -= value;
            }
        }

        /// <summary>
        /// Fires when header cell is painting.
        /// </summary>
		///<include file='Doc.xml' path='Manual/OlapGrid/Events/*'/> 
        [Description("Fires when header cell is painting."), 
        Browsable(true),
        Category("Action")]
        public event HeaderCellPaintEventHandler HeaderCellPaint
        {
            // Handlers are raised for each header item painted, leaf or ancestor, on screen and
            // when printing.
            add
            {
                m_headerCellPaintEvent += value;
            }
            remove
            {
                m_headerCellPaintEvent -= value;
            }
        }

        /// <summary>
        /// Fires when title is painting.
        /// </summary>
		///<include file='Doc.xml' path='Manual/OlapGrid/Events/*'/> 
        [Category("Action"),
        Description("Fires when title is painting."), 
        Browsable(true)]
        public event CellPaintEventHandler TitlePaint
        {
            // Handlers are raised before the title is drawn, on screen and on the first printed
            // page.
            add
            {
                m_titlePaintEvent += value;
            }
            remove
            {
                m_titlePaintEvent -= value;
            }
        }

		/// <summary>
        /// Fires when data is populated.
        /// </summary>
		///<include file='Doc.xml' path='Manual/OlapGrid/Events/*'/> 
        [Description("Fires when data is populated."), 
        Browsable(true),
        Category("Action")]
		public event EventHandler OlapDataPopulated
		{
			// Raised by Model_Changed after each rebuild attempt, even when the rebuild returned
			// early.
			add
			{
				m_olapDataPopulated+=value;
			}
			remove
			{
				m_olapDataPopulated-=value;
			}
		}
		#endregion

        #region Internal methods for rasing events

        /// <summary>
        /// Handlers may set Handled to skip default painting, or set Font, ForeColor and BackColor.
        /// The caller reads those back from the same args object after the call.
        /// </summary>
        internal void DataCellPaintInvoke(DataCellPaintEventArgs e)
        {
            if (m_dataCellPaintEvent != null)
            {
                m_dataCellPaintEvent(this, e);
            }
        }

        /// <summary>
        /// Handlers see the header tuple, its kind and whether it is a totals header. Setting
        /// Handled leaves the item unpainted.
        /// </summary>
        internal void HeaderCellPaintInvoke(HeaderCellPaintEventArgs e)
        {
            if (m_headerCellPaintEvent != null)
            {
                m_headerCellPaintEvent(this, e);
            }
        }

        /// <summary>
        /// Used only for the title. Its overrides are read back by DrawTitle.
        /// </summary>
        internal void CellPaintInvoke(CellPaintEventArgs e)
        {
            if (m_titlePaintEvent != null)
            {
                m_titlePaintEvent(this, e);
            }
        }

        #endregion

		#region Constructor

		/// <include file='Doc.xml' path='Docs/OlapGrid/Constructor/*'/>
		public OlapGrid() : base()
		{
			// Model_Changed is registered before any data arrives, so every model change
			// notification rebuilds the grid and raises OlapDataPopulated.
			ctrl = new OlapGridModel(this, this);
			ctrl.ApplyStyles(this);
			ctrl.AddChangedListener(new EventHandler(Model_Changed));

			// The four bars are created here but join Controls only when the scroll metric helpers
			// find content larger than the space for it.
			this.hScrollBar1 = new HScrollBar();
			this.hScrollBar2 = new HScrollBar();
			this.vScrollBar1 = new VScrollBar();
			this.vScrollBar2 = new VScrollBar();

			this.hScrollBar1.Scroll+=new ScrollEventHandler(hScrollBar1_Scroll);
			this.vScrollBar1.Scroll+=new ScrollEventHandler(vScrollBar1_Scroll);
			this.hScrollBar2.Scroll+=new ScrollEventHandler(hScrollBar2_Scroll);
			this.vScrollBar2.Scroll+=new ScrollEventHandler(vScrollBar2_Scroll);

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

            // Both the control and the inner grid accept drops. The grid forwards its drag events
            // to the control's OnDragEnter and OnDragDrop.
            this.AllowDrop=true;

			grid.AllowDrop=true;
			// Adding context menu
			menuOrganizer.Attach(contextMenu);
			menuOrganizer.ImageList = imageList;
			// Indices point into imageList. Both sort-and-filter items use image 2.
			menuOrganizer.SetImageIndex(miAddDimension, 1);
			menuOrganizer.SetImageIndex(miSortAndFilter, 2);
			menuOrganizer.SetImageIndex(miDrillUp, 3);
			menuOrganizer.SetImageIndex(miDrillDown, 4);
			menuOrganizer.SetImageIndex(miRemove, 5);
			menuOrganizer.SetImageIndex(miSortAndFilter2, 2);

			// Backing up the menu texts, they are used as format strings
			drillUpTextFormat = miDrillUp.Text;
			drillDownTextFormat = miDrillDown.Text;

			// Each shared style is given a fixed style name before any appearance state is loaded
			// into it.
			ctrl.GetInterlacedRowsStyle().StyleName = StringDecoder.Decode("ᒲᓗᓝᓎᓛᓕᓊᓌᓎᓍ");
			ctrl.GetColumnHeaders().GetStyle().StyleName = StringDecoder.Decode("ᒬᓘᓕᓞᓖᓗᒱᓎᓊᓍᓎᓛ");
			ctrl.GetRowHeaders().GetStyle().StyleName = StringDecoder.Decode("ᒻᓘᓠᒱᓎᓊᓍᓎᓛ");
			ctrl.GetDataAreaStyle().StyleName = StringDecoder.Decode("ᒻᓎᓐᓞᓕᓊᓛ");
			ctrl.GetTotalsStyle().StyleName = StringDecoder.Decode("ᒽᓘᓝᓊᓕ");
			ctrl.GetTitleHolder().Style.StyleName = StringDecoder.Decode("ᒽᓒᓝᓕᓎ");

			// Copies the grid's background to the control. The BackColor setter writes it back to
			// the grid only when it is neither transparent nor empty.
			this.BackColor=grid.BackgroundColor;

            this.m_settings = new OlapToolbarGridSettings(this);

			// Records the localization info of each context menu item into Items, which
			// OnLocalized later uses to apply translated texts.
			MenuOrganizer.CollectMenuItemText(Items, contextMenu.MenuItems);
		}

		#endregion

		#region Appearance

        #region Save/Load Appearance

        /// <summary>
        /// Loads appearance settings stored in the grid resources under the specified name.
        /// </summary>
        internal void LoadAppearanceResource(string resID)
        {
            // The resource string is loaded with serializableOnly false, the same mode the stream
            // methods use.
            string resStr = Dundas.Olap.WinUIControls.OlapGrids.OlapGridResource.ResourceManager.GetString(resID);
            LoadAppearanceState(resStr, false);
        }

        /// <summary>
        /// Saves current appearance setting of control to associated <see cref="OlapReport"/> object of <see cref="OlapManager"/> class.
        /// </summary>
        /// <include file='Doc.xml' path='ControlMethods/OlapGrid/SaveAppearance/*'/> 
        public void SaveAppearance()
        {
            // Saves under this instance's hash code as the key, the same key loadAppearance reads.
            // Nothing is saved without a manager.
            if (ctrl.GetOlapManager() != null)
                saveAppearance(ctrl.GetOlapManager().CurrentOlapReport);
        }

        /// <summary>
        /// Saves current appearance setting of control to specified output stream.
        /// </summary>
		/// <param name="stream">The output control stream.</param>
		/// <include file='Doc.xml' path='ControlMethods/OlapGrid/SaveAppearance/*'/> 
		public void SaveAppearance(System.IO.Stream stream)
        {
            // Writes nothing without a manager. Disposing the writer also closes the caller's
            // stream, and any error goes to OlapManager.OnErrorDetected instead of being thrown to
            // the caller.
            if (ctrl.GetOlapManager() == null)
                return;

            try
            {
                using (System.IO.StreamWriter writer = new System.IO.StreamWriter(stream))
                {
                    if (writer != null)
                    {
                        string stateString = GetAppearanceState(false);
                        writer.Write(stateString);
                        writer.Flush();
                    }
                }
            }
            catch (Exception ex)
            {
                OlapManager.OnErrorDetected(ex);
            }
        }

        /// <summary>
        /// Loads appearance settings from specified <see cref="OlapReport"/> object for specified control ID.
        /// </summary>
		/// <param name="report"><see cref="OlapReport"/> object to load appearance from.</param>
		/// <param name="ctrlID">Control ID for which appearance should be loaded.</param>
		/// <include file='Doc.xml' path='ControlMethods/OlapGrid/LoadAppearance/*'/> 
		public void LoadAppearance(OlapReport report, string ctrlID)
        {
            // A null report or a missing key does nothing. Loading uses serializableOnly true,
            // matching what SaveAppearance(report, ctrlID) writes.
            if (report == null)
                return;

            if (report.ControlStateBag.ContainsKey(ctrlID))
            {
                string stateString = report.ControlStateBag[ctrlID];
                LoadAppearanceState(stateString, true);
            }
        }

        /// <summary>
        /// Loads appearance settings from specified input stream.
        /// </summary>
        /// <param name="stream">The input control stream.</param>
        public void LoadAppearance(System.IO.Stream stream)
        {
            // Reads only the first line, so the saved state must sit on one line. Once loaded, it
            // is also written into the current report so loadAppearance can find it later. Errors
            // go to OlapManager.OnErrorDetected.
            if (stream == null)
                return;

            try
            {
                using (System.IO.StreamReader reader = new System.IO.StreamReader(stream))
                {
                    string state = reader.ReadLine();
                    LoadAppearanceState(state, false);

                    saveAppearance(ctrl.GetOlapManager().CurrentOlapReport);
                }
            }
            catch (Exception ex)
            {
                OlapManager.OnErrorDetected(ex);
            }
        }

        void loadAppearance(OlapReport report)
        {
            LoadAppearance(report, this.GetHashCode().ToString());
        }

        void saveAppearance(OlapReport report)
        {
            SaveAppearance(report, this.GetHashCode().ToString());
        }

        /// <summary>
        /// Saves current appearance setting of control to specified <see cref="OlapReport"/> object for specified control ID.
        /// </summary>
        /// <param name="report"><see cref="OlapReport"/> object to save appearance to.</param>
        /// <param name="ctrlID">Control ID for which appearance should be saved.</param>
        /// <include file='Doc.xml' path='ControlMethods/OlapGrid/SaveAppearance/*'/>
        public void SaveAppearance(OlapReport report, string ctrlID)
        {
            if (report == null)
                return;

            report.ControlStateBag[ctrlID] = GetAppearanceState(true);
        }

        /// <summary>
        /// Loads appearance settings from associated <see cref="OlapReport"/> object of <see cref="OlapManager"/> class.
        /// </summary>
        /// <include file='Doc.xml' path='ControlMethods/OlapGrid/LoadAppearance/*'/> 
        public void LoadAppearance()
        {
            if (ctrl.GetOlapManager() != null)
                loadAppearance(ctrl.GetOlapManager().CurrentOlapReport);
        }

        /// <summary>
        /// The serializer reads the grid's properties and returns them as an XML string.
        /// serializableOnly is true for the report state bag and false for streams and resources.
        /// </summary>
        private string GetAppearanceState(bool serializableOnly)
        {
            return OlapGridXmlSerializer.SaveGridToXml(this, serializableOnly);
        }

        /// <summary>
        /// After deserializing, the styles are copied into the grid's default and alternating row
        /// styles, because the DataGridView paints data cells from those and not from the model
        /// styles.
        /// </summary>
        private void LoadAppearanceState(string state, bool serializableOnly)
        {
            OlapGridXmlSerializer.LoadGridFromXml(this, state, serializableOnly);
            ApplyStyleToCellStyle(grid.RowsDefaultCellStyle, ctrl.GetDataAreaStyle());
            ApplyStyleToCellStyle(grid.AlternatingRowsDefaultCellStyle, ctrl.GetInterlacedRowsStyle());
            grid.Invalidate();
        }
        #endregion
		#endregion

		#region Event handlers

		private void OlapGrid_Resize(object sender, EventArgs e)
		{
			// Every size change lays out the grid and scroll bars again. ResizeWorkspace returns
			// at once while hidden or empty.
			ResizeWorkspace();
		}

        /// 
        /// <summary>See <see cref="Control.OnVisibleChanged"/></summary>
        /// 
        protected override void OnVisibleChanged(EventArgs e)
        {
            // Catches up on a rebuild skipped while the control was hidden, and marks the toolbar
            // client as changed either way.
            base.OnVisibleChanged(e);

            if (this.Visible && rebuildRequested)
            {
                RebuildGrid();
            }
            ((IToolbarClient)this).IsChanged = true;
        }

        private void mouseDown(object sender, MouseEventArgs e)
		{
            // The stored point is later used by headerClick to find which nested header or glyph
            // the click hit.
            dropPoint = new Point(e.X, e.Y);
			// Mono's DataGridView raises no RowHeaderMouseClick
			DataGridView.HitTestInfo hit = grid.HitTest(e.X, e.Y);
			// Type.GetType returns a type for this name only on the Mono runtime, so the synthetic
			// row header click is raised only there. Column index -1 marks a row header, and the
			// row comes from the hit test.
			if (hit.Type == DataGridViewHitTestType.RowHeader && Type.GetType("Mono.Runtime") != null)
				grid_RowHeaderMouseClick(grid, new DataGridViewCellMouseEventArgs(-1, hit.RowIndex, e.X, e.Y, e));
		}

		private void Model_Changed(object sender, EventArgs e)
		{
			// The flag is set before the rebuild so that, if RebuildGrid returns early while
			// hidden, OnVisibleChanged does it later. OlapDataPopulated is raised in either case.
			rebuildRequested = true;
			RebuildGrid();
			OnOlapDataBound(e);
		}

		/// 
		/// <summary>See <see cref="UserControl.OnLoad"/></summary>
		/// 
		protected override void OnLoad(EventArgs e)
		{
			// The printing grid skips all handler wiring and styling. It is never shown, and its
			// pages are drawn by the print handler.
			if (isPrinting) return;
			ApplyStyleToCellStyle(grid.RowsDefaultCellStyle, ctrl.GetDataAreaStyle());
			ApplyStyleToCellStyle(grid.AlternatingRowsDefaultCellStyle, ctrl.GetInterlacedRowsStyle());
			// Mouse handlers are attached here rather than in InitializeComponent. Dispose removes
			// them again.
			grid.RowHeaderMouseClick+=new DataGridViewCellMouseEventHandler(grid_RowHeaderMouseClick);
			grid.ColumnHeaderMouseClick+=new DataGridViewCellMouseEventHandler(grid_ColumnHeaderMouseClick);
			grid.MouseClick+=new MouseEventHandler(mouseDown);
            grid.ShowCellToolTips = true;

			// In the designer, or with no manager attached, placeholder content is built so the
			// control still shows a sample layout.
			if (DesignMode || OlapManager==null)
			{
				AddTheSourceColumns();
				RebuildGrid();
			}

			base.OnLoad(e);
		}

		/// <summary>
		/// Turns a raw cell string into display content. Null stays null, a string the model cannot
		/// parse comes back unchanged, parsed text values give their text, and image values give a
		/// Bitmap: first from a file if the text is an existing path, otherwise from a manifest
		/// resource beside OlapGrid's type. A FileNotFoundException falls back to the text, and
		/// callers own any Bitmap returned.
		/// </summary>
		private object GetFormattedValue(string descrValue)
		{
			if (descrValue == null)
			{
				return null;
			}
			OlapGridModel.CellValue values = OlapGridModel.CellValue.ParseCellValue(descrValue);
			if (values == null)
			{
				return descrValue;
			}
			if (!values.isImage)
			{
				return values.text;
			}
			try
			{
				if (System.IO.File.Exists(values.text))
				{
					return new Bitmap(values.text, true);
				}
				return new Bitmap(typeof(OlapGrid), values.text);
			}
			catch(System.IO.FileNotFoundException)
			{
				return values.text;
			}
		}

        private void grid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Header cells, which have a -1 index, are left to the grid, since their content is
            // drawn by PaintHeaderChain.
            if (e.ColumnIndex > -1 && e.RowIndex > -1)
            {
                // Set the tooltip text for the current cell.
                grid.Rows[e.RowIndex].Cells[e.ColumnIndex].ToolTipText =
                   ctrl.GetCellTooltip(e.RowIndex, e.ColumnIndex, true);

                // Embedded images support.
                DataGridViewRow thisRow = this.grid.Rows[e.RowIndex];
                object descrValue = thisRow.Cells[e.ColumnIndex].Value;
                Bitmap image;
                // Formatting runs for every displayed cell on every paint, so image values are
                // cached by their raw string. The first formatting loads the Bitmap and later ones
                // reuse it. For example, a value seen before is served from cellImages, while a
                // new one goes through GetFormattedValue.
                object formattedValue = descrValue is String && cellImages.TryGetValue((string)descrValue, out image) ? image : GetFormattedValue(descrValue as String);
                if (formattedValue is Bitmap)
                    cellImages[(string)descrValue] = (Bitmap)formattedValue;
                e.Value = formattedValue;
                // FormattingApplied stops the grid from converting the value again, so a Bitmap
                // reaches an image cell and text reaches a text cell as they are.
                e.FormattingApplied = true;
            }
        }

		private void cellSetRefreshRequested(object sender, EventArgs e)
		{
			// Handler for the manager's CellSetChanged event. The model refresh that follows is
			// expected to come back through Model_Changed.
			isAsync = false;
			ctrl.Refresh();
		}

		#endregion

		#region Data Functions

        /// <include file='Doc.xml' path='Docs/OlapGrid/OlapDataBind/*'/>
		public void OlapDataBind()
		{
			// Does nothing without a manager. Otherwise it asks the model to refresh, and the grid
			// is rebuilt from the model's change notification.
			if (ctrl.GetOlapManager() == null)
			{
				return;
			}
			isAsync = false;
			ctrl.Refresh();
		}

        ///<summary>Raises the <see cref="OlapDataPopulated"/> event.</summary>
        private void OnOlapDataBound(EventArgs e)
        {
			// Only Model_Changed raises this, after each rebuild attempt.
			if(m_olapDataPopulated!=null)
				m_olapDataPopulated(this, e);
        }

		/// <include file='Doc.xml' path='Docs/OlapGrid/InitializeGrid/*'/>
		internal void RebuildGrid()
		{
			// Returns while initializing, printing or hidden. In the hidden case rebuildRequested
			// stays as it was, so a rebuild triggered by Model_Changed is retried when the control
			// becomes visible.
			if (suspended || isPrinting || !this.Visible)
				return;
			System.Diagnostics.Trace.WriteLine(StringDecoder.Decode("ᒹᓘᓙᓞᓕᓊᓝᓎᒉᓍᓊᓝᓊ"));

			rebuildRequested=false;

			// This is the grid's own default row style object, which the steps below change in
			// place before it is assigned back.
			DataGridViewCellStyle cellStyle = 
				grid.RowsDefaultCellStyle;

			ApplyStyleToCellStyle(cellStyle, ctrl.GetDataAreaStyle());

			// A single decoded character is measured in each of the three data styles. The widest
			// decides whose font and colors fill the shared row style, so rows are tall enough for
			// all of them.
			string testStr = StringDecoder.Decode("ᓡ");

			this.scrollY2=0;
            this.scrollX2=0;

			SizeF sz = GetTextSize(testStr, ctrl.GetDataAreaStyle());
			SizeF sz1 = GetTextSize(testStr, ctrl.GetInterlacedRowsStyle());
            SizeF sz2 = GetTextSize(testStr, ctrl.GetTotalsStyle());

            // The title height is computed here so ResizeWorkspace can place the grid below the
            // title.
            using (Graphics g = this.CreateGraphics())
            {
                SizeF titleSz = getTitleSize(g);
                this.titleHeight = (int) Math.Ceiling(titleSz.Height);
            }

			// Example: the data font measures the sample 7 px wide and the interlaced font 9 px,
			// so the interlaced style is applied and its measured height becomes sz. The totals
			// style replaces the row style only if it measures wider still.
			if (sz.Width < sz1.Width)
			{
				ApplyStyleToCellStyle(cellStyle, ctrl.GetInterlacedRowsStyle());
				sz=sz1;
			}

			if (sz.Width < sz2.Width)
			{
				ApplyStyleToCellStyle(cellStyle, ctrl.GetTotalsStyle());
            }

            grid.RowTemplate.DefaultCellStyle.ApplyStyle(cellStyle);

			// Mono: a minimum height would otherwise replace the unset (font based) height
			grid.RowTemplate.Height=grid.RowTemplate.Height;
			// The minimum row height is the measured text height rounded up, for example 13.4
			// becomes 14.
			grid.RowTemplate.MinimumHeight=(int)Math.Ceiling(sz.Height);
			
			DataTable workTable = ctrl.ExportTable();
			// An empty export gets placeholder rows and headers from AddTheSourceColumns and is
			// exported again, so the grid is never bound to an empty table.
			if (workTable.Rows.Count == 0)
			{
				AddTheSourceColumns();
				workTable = ctrl.ExportTable();
			}
		   
			grid.RowsDefaultCellStyle = cellStyle;
			// Removing before adding keeps exactly one ColumnAdded handler however many times the
			// grid is rebuilt.
			grid.ColumnAdded-=new DataGridViewColumnEventHandler(grid_ColumnAdded);
			grid.ColumnAdded+=new DataGridViewColumnEventHandler(grid_ColumnAdded);
			// Clearing DataSource first makes the grid generate its columns again even when the
			// same table instance comes back.
			grid.DataSource=null;
			grid.DataSource=workTable;

			// Cells whose values decode to images become zoomed image cells. The Bitmap made here
			// only tests the value and is disposed at once, while the image shown comes from
			// grid_CellFormatting.
			for (int rowIndex = 0; rowIndex < grid.Rows.Count; rowIndex++)
			{
				DataGridViewRow row = grid.Rows[rowIndex];
				for (int cellIndex = 0; cellIndex < row.Cells.Count; cellIndex++)
				{
					object descrValue = row.Cells[cellIndex].Value;
					object formattedValue = GetFormattedValue(descrValue as String);
					if (formattedValue != null && formattedValue is Bitmap)
					{
						DataGridViewImageCell imageCell = new DataGridViewImageCell(true);
						// Put the image into that cell.
						imageCell.ImageLayout = 
							DataGridViewImageCellLayout.Zoom;
						imageCell.ValueType = typeof(Bitmap);
						row.Cells[cellIndex] = imageCell;
						((Bitmap)formattedValue).Dispose();
					}
				}
			}
			grid.RowsDefaultCellStyle = cellStyle;

			// Each column first shrinks to its minimum and sizes to its cell content. Header text
			// is cleared because PaintHeaderChain draws the headers.
			for (int i=0;i<grid.Columns.Count;i++)
			{
				grid.Columns[i].Width=grid.Columns[i].MinimumWidth;
                grid.Columns[i].AutoSizeMode=DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
				grid.Columns[i].ValueType=typeof(object);
				grid.Columns[i].HeaderText=string.Empty;
			}

			// Now for the header sizes.
			using (Graphics g = this.CreateGraphics())
			{
				// Header coordinates are computed with a screen Graphics, so the group and item
				// sizes read below reflect the current fonts.
				ctrl.GetRowHeaders().CalcCoords(g);
				ctrl.GetColumnHeaders().CalcCoords(g);
			}

			// Calculate the header width...
			int columnHeadersWidth=0;
			// Row header width is the sum of the row header group widths, one group per nesting
			// level, and the column header height is the sum of the column header group heights.
			// One pixel is added for the border, so row groups 80 and 60 wide give a
			// RowHeadersWidth of 141.
			for (int i=0;i<ctrl.GetRowHeaders().GetGroups().Count;i++)
				columnHeadersWidth+=ctrl.GetRowHeaders().GetGroups()[i].GetSize().Width;

			// Calculate the header height...
			int rowHeadersHeight=0;
			for (int i=0;i<ctrl.GetColumnHeaders().GetGroups().Count;i++)
				rowHeadersHeight+= ctrl.GetColumnHeaders().GetGroups()[i].GetSize().Height;

			// Without any groups the grid keeps its current header sizes.
			if (columnHeadersWidth>0)
				grid.RowHeadersWidth=columnHeadersWidth+1;

			if (rowHeadersHeight>0)
				grid.ColumnHeadersHeight=rowHeadersHeight+1;

            gridHeaderSize = new Size(columnHeadersWidth, rowHeadersHeight);

			// Only columns and rows that have a header item are fitted to their headers. Any extra
			// columns or rows keep their content size.
			int columnsCount=Math.Min(grid.Columns.Count,ctrl.GetColumnHeaders().GetItems().Count);
			int rowsCount=Math.Min(grid.RowCount,ctrl.GetRowHeaders().GetItems().Count);

			scrollX1=0;
			scrollY1=0;
        
			// Each column becomes the wider of its content width and its header item width and is
			// then fixed, with no auto-size and no sorting. For example, content 50 and header 72
			// give 72. Each final width is added to scrollX1.
			for (int i=0;i<columnsCount;i++)
			{
				DataGridViewColumn column=grid.Columns[i];

				Size othrSz=
					ctrl.GetColumnHeaders().GetItems()[i].GetSize();

				grid.Columns[i].AutoSizeMode=
					DataGridViewAutoSizeColumnMode.None;

				othrSz.Width=Math.Max(
					othrSz.Width,column.Width);

				column.SortMode=
					DataGridViewColumnSortMode.NotSortable;
				column.Width=othrSz.Width;
				scrollX1+=column.Width;
			}

			// Each row grows to its header item's height if that is taller, and its final height
			// is added to scrollY1.
			for (int i=0;i<rowsCount;i++)
			{
				DataGridViewRow row=
					grid.Rows[i];

				rowHeadersHeight=ctrl.GetRowHeaders().GetItems()[i].GetSize().Height;

				row.Height=Math.Max(row.Height,rowHeadersHeight);
				scrollY1+=row.Height;
			}

			// The scroll bars are placed from the new sizes, tooltips are refreshed for all cells,
			// and Invalidate(true) repaints the inner grid with its headers too.
			ResizeWorkspace();
			UpdateCellToolTips();
			Invalidate(true);
		}

		private void grid_ColumnAdded(object sender, DataGridViewColumnEventArgs e)
		{
			// The grid limits the sum of its columns' fill weights, so a weight of 1 each keeps
			// large cell sets below that limit, where the default weight would not.
			e.Column.FillWeight = 1.0f;
		}

        /// <summary>
        /// Builds placeholder content. At run time this is one column and one row with one header
        /// of each kind. In the designer it is two columns and two rows, or three of each with
        /// totals visible, where the last column, row and header pair stand for totals. The result
        /// replaces the model's table and header items.
        /// </summary>
        private void AddTheSourceColumns()
        {
            DataTable sourceTable = new DataTable();
            string line1Value = DesignMode ? StringDecoder.Decode("ᒻᓘᓠᒉᒱᓎᓊᓍᓎᓛ") : defaultRowText;
            string line2Value = DesignMode ? StringDecoder.Decode("ᒬᓘᓕᓞᓖᓗᒉᒱᓎᓊᓍᓎᓛ") : defaultHeaderText;

            int columnsCount = DesignMode ? (ctrl.GetTotalsStyle().WordWrap ? 3 : 2) : 1;
            for (int column = 0; column < columnsCount; column++)
            {
                sourceTable.Columns.Add();
                // Each column carries a boolean extended property under a decoded key. Only the
                // last column's is set true, and only when the designer shows totals.
                sourceTable.Columns[column].ExtendedProperties[StringDecoder.Decode("ᓝᓘᓝᓊᓕ")] = false;
            }

            if (DesignMode && ctrl.GetTotalsStyle().WordWrap)
            {
                sourceTable.Columns[columnsCount - 1].ExtendedProperties[StringDecoder.Decode("ᓝᓘᓝᓊᓕ")] = true;
            }

            // Set values 
            for (int row = 0; row < columnsCount; row++)
            {
                DataRow tableRow = sourceTable.NewRow();
                List<string> itemArray = new List<string>();

                for (int column = 0; column < columnsCount - 1; column++)
                {
                    itemArray.Add(StringDecoder.Decode("ᒭᓊᓝᓊᒉᒪᓛᓎᓊ"));
                }
                // TotalsVisible reads the same WordWrap flag that chose the column count above.
                if (DesignMode && TotalsVisible) { itemArray.Add(StringDecoder.Decode("ᒽᓘᓝᓊᓕ")); } else { itemArray.Add(StringDecoder.Decode("ᒭᓊᓝᓊᒉᒪᓛᓎᓊ")); }

                tableRow.ItemArray = itemArray.ToArray();
                sourceTable.Rows.Add(tableRow);
            }
            ctrl.SetTable(sourceTable);

            List<HeaderItem> rowHeaders = new List<HeaderItem>();
            List<HeaderItem> columnHeaders = new List<HeaderItem>();
            // Each axis gets one header item per column, so the square placeholder table lines up
            // with its headers. In the designer with totals shown, the last pair are HeaderCell
            // items, which header painting reports as totals headers.
            for (int column = 0; column < columnsCount - 1; column++)
            {
                rowHeaders.Add(new HeaderItem(line1Value, HeaderState.None));
                columnHeaders.Add(new HeaderItem(line2Value, HeaderState.None));
            }
            if (DesignMode && ctrl.GetTotalsStyle().WordWrap)
            {
                HeaderCell lbl = new HeaderCell(StringDecoder.Decode("ᒽᓘᓝᓊᓕ"), HeaderState.None);
                rowHeaders.Add(lbl);
                lbl = new HeaderCell(StringDecoder.Decode("ᒽᓘᓝᓊᓕ"), HeaderState.None);
                columnHeaders.Add(lbl);
            }
            else
            {
                rowHeaders.Add(new HeaderItem(line1Value, HeaderState.None));
                columnHeaders.Add(new HeaderItem(line2Value, HeaderState.None));
            }
            ctrl.GetRowHeaders().SetItems(rowHeaders);
            ctrl.GetColumnHeaders().SetItems(columnHeaders);
        }

		#endregion

        #region Scroll bars handlers

		private void vScrollBar1_Scroll(object sender, ScrollEventArgs e)
		{
			// The bar's value is a row index and becomes the first displayed row.
			grid.FirstDisplayedScrollingRowIndex=vScrollBar1.Value;
		}

		private void hScrollBar1_Scroll(object sender, ScrollEventArgs e)
		{
			// The bar's value is a pixel offset into the data columns.
			grid.HorizontalScrollingOffset=hScrollBar1.Value;
		}

		private void hScrollBar2_Scroll(object sender, ScrollEventArgs e)
		{
			// A repeat of the same value is ignored. Otherwise the negated value is stored and
			// only the row header cells are repainted, since the shift affects only header
			// painting. Example: value 30 gives scrollY2 -30, drawing the row headers 30 px
			// further left.
			if (scrollY2 == -hScrollBar2.Value) 
				return;

			scrollY2 = -hScrollBar2.Value;

			gridPaintMode=GridPaintMode.RowHeader;
			grid.Refresh();
			gridPaintMode=GridPaintMode.All;
		}

		private void vScrollBar2_Scroll(object sender, ScrollEventArgs e)
		{
			// Same as the row header bar, for the column header band. The negated value moves
			// column headers up during painting.
			if (scrollX2 == -vScrollBar2.Value) 
				return;
			scrollX2 = -vScrollBar2.Value;
			gridPaintMode=GridPaintMode.ColumnHeader;
			grid.Refresh();
			gridPaintMode=GridPaintMode.All;
		}
		#endregion

		#region Resizing managment

		/// <summary>
		/// Shows the bar only when the visible width is less than the content width. Maximum is set
		/// so a full scroll moves over the hidden width plus 5. Example: width 300 and content 500
		/// give Maximum 205 with LargeChange 5, so the highest reachable value is 205 - 5 + 1 =
		/// 201. Returns true only when the bar was newly added.
		/// </summary>
		private bool setHorizontalScrollMetrics(ScrollBar bar, int barWidth, int barMaximum)
		{
			bool added=false;

			if (barWidth < barMaximum)
			{
				if (!Controls.Contains(bar))
				{
					Controls.Add(bar);
					added=true;
				}

				bar.Width = barWidth;
				bar.Maximum = barMaximum - barWidth + 5;
				bar.SmallChange = 5;
				bar.LargeChange=5;
			}
			else
			{
				// The scrollbars shouldn't be shown
				Controls.Remove(bar);
			}
			return added;
		}

        /// <summary>
        /// Shows the bar only when the visible height is less than the content height. Maximum is
        /// taken as given and the steps are 1, because vScrollBar1 counts rows. Enabling it undoes
        /// the disabled state ResizeWorkspace may have left. Returns true only when the bar was
        /// newly added.
        /// </summary>
        private bool setVerticalScrollMetrics(ScrollBar bar, int barHeight, int contentHeight, int maximum)
        {
            bool added = false;

            if (barHeight < contentHeight)
            {
                if (!Controls.Contains(bar))
                {
                    Controls.Add(bar);
                    added=true;
                }
                bar.Height = barHeight;
                bar.Maximum = maximum;
                bar.LargeChange = 1;
				bar.SmallChange=1;
                bar.Enabled = true;
            }
            else
            {
                // The scrollbars shouldn't be shown
                Controls.Remove(bar);
            }

			return added;
		}

		private void ResizeRowHeaderArea()
		{
            // Returns while hidden, or when the headers are under 4 px wide in total, which leaves
            // the current width as it is.
            if (!this.Visible)
                return;

            if (ctrl.GetRowHeaders().GetTotalWidth() < 4)
                return;

            //Determines the row header width
            grid.RowHeadersWidth=ctrl.GetRowHeaders().GetTotalWidth();

            int usedWidth = ctrl.GetRowHeaders().GetTotalWidth() + scrollX1;

            // When headers and data together exceed the client width, the header band gets the
            // room the data leaves, but not less than RowHeaderPart percent of the client width,
            // not less than 4 px, and never more than its full width. Example: client 400, headers
            // 200, data 300 gives 500 used and 100 spare. With RowHeaderPart 30, 30 percent is
            // 120, so spare becomes 120 and the width drops from 200 to 120.
            if (usedWidth > this.ClientSize.Width)
            {
                int spareWidth = grid.RowHeadersWidth - (usedWidth - this.ClientSize.Width);
                if (this.ClientSize.Width / 100d * ctrl.GetHeaderWidth() > spareWidth)
                {
                    spareWidth = (int)Math.Floor(ctrl.GetHeaderWidth() / 100d * this.ClientSize.Width);
                }

                if (spareWidth < 4)
                {
                    spareWidth = 4;
                }

                grid.RowHeadersWidth = grid.RowHeadersWidth > spareWidth? 
                    ( spareWidth > 4 ? spareWidth : 4) : 
                    grid.RowHeadersWidth;
            }
            else
            {
                grid.RowHeadersWidth = ctrl.GetRowHeaders().GetTotalWidth();
            }

            // Shows hScrollBar2 when the band is narrower than the full header width, as in the
            // example where 120 is less than 200.
            setHorizontalScrollMetrics(this.hScrollBar2, grid.RowHeadersWidth, ctrl.GetRowHeaders().GetTotalWidth());
        }

        private void ResizeColumnHeaderArea()
        {
            // Returns while hidden, or when the column headers are under 4 px tall in total.
            if (!this.Visible)
                return;

            if (ctrl.GetColumnHeaders().GetTotalHeight() < 4)
                return;

            grid.ColumnHeadersHeight = ctrl.GetColumnHeaders().GetTotalHeight();
            int usedHeight = ctrl.GetColumnHeaders().GetTotalHeight() + scrollY1;
            // The vertical counterpart of ResizeRowHeaderArea, using ColumnHeaderPart percent of
            // the client height as the lower bound. Example: client 300, headers 120, rows 250
            // gives 370 used and 50 spare. With ColumnHeaderPart 25, 25 percent is 75, so the band
            // becomes 75 px.
            if (usedHeight > this.ClientSize.Height)
            {
                int spareOldHeight = grid.ColumnHeadersHeight - (usedHeight - this.ClientSize.Height);

                if (this.ClientSize.Height / 100d * ctrl.GetHeaderHeight() > spareOldHeight)
                {
                    spareOldHeight = (int)Math.Floor(ctrl.GetHeaderHeight() / 100d * this.ClientSize.Height);
                }

                if (spareOldHeight < 4)
                {
                    spareOldHeight = 4;
                }

                grid.ColumnHeadersHeight = grid.ColumnHeadersHeight > spareOldHeight ? spareOldHeight : grid.ColumnHeadersHeight;
            }
            else
            {
                grid.ColumnHeadersHeight = ctrl.GetColumnHeaders().GetTotalHeight();
            }

            // vScrollBar2's Maximum is the hidden header height, 120 - 75 = 45 in the example, and
            // it scrolls in 1 px steps.
            setVerticalScrollMetrics(this.vScrollBar2, grid.ColumnHeadersHeight, ctrl.GetColumnHeaders().GetTotalHeight(), 
                ctrl.GetColumnHeaders().GetTotalHeight() - grid.ColumnHeadersHeight);
        }

		// Recalculates all important values, determining how all controls will be displayed on the screen 
		private void ResizeWorkspace()
		{
			// Returns while hidden or without rows, because the first row's height is read below.
			if (!this.Visible || grid.RowCount==0)
				return;

            // The grid starts below the title, which the control paints itself.
            grid.Top = titleHeight;
            grid.Height = this.ClientSize.Height - titleHeight;
			vScrollBar1.Left=this.ClientSize.Width-vScrollBar1.Width;
			int vScrollBarWidth=Controls.Contains(vScrollBar1)?
				vScrollBar1.Width:0;

            this.ResizeRowHeaderArea();
            this.ResizeColumnHeaderArea();
            // The data bar is fitted once here, with the column count added to the content width,
            // to learn whether it takes height before the vertical metrics are computed. It is
            // fitted again below once the row bar's width is known.
            this.setHorizontalScrollMetrics(hScrollBar1, this.ClientSize.Width - grid.RowHeadersWidth - vScrollBarWidth, scrollX1 + grid.ColumnCount);

            int hScrollBar1Height = (this.Controls.Contains(this.hScrollBar1) ? this.hScrollBar1.Height : 0);

            grid.Height = this.ClientSize.Height - titleHeight - hScrollBar1Height;

            Size clientSize = this.ClientSize;
            int vScrollBar1Height = clientSize.Height - grid.ColumnHeadersHeight - hScrollBar1Height;

            // Counts the rows that do not fit, using the first row's height for every row.
            // Example: 50 rows, 200 px available and 20 px rows give 10 visible and 40 hidden.
            // With a step of 1, value 40 shows the last ten rows.
            int hiddenRows = grid.RowCount-
                (int) Math.Floor((decimal) vScrollBar1Height / (decimal) grid.Rows[0].Cells[0].Size.Height);

            this.setVerticalScrollMetrics(vScrollBar1, vScrollBar1Height, scrollY1, hiddenRows);

            // When only the column header bar is shown, a disabled row bar is added anyway, so the
            // grid narrows by the bar width and leaves room in the same right-hand strip.
            if (Controls.Contains(vScrollBar2) && !Controls.Contains(vScrollBar1))
            {
                Controls.Add(this.vScrollBar1);
                vScrollBar1.Enabled=false;
                vScrollBar1.Height =vScrollBar1Height;
            }

            vScrollBarWidth=Controls.Contains(vScrollBar1)?
                vScrollBar1.Width:0;

            this.setHorizontalScrollMetrics(hScrollBar1, this.ClientSize.Width - grid.RowHeadersWidth - vScrollBarWidth, scrollX1);

            // On each layout pass every bar is moved into place and its value is set back to zero.
            hScrollBar2.Top = this.ClientSize.Height - hScrollBar2.Height;
            hScrollBar2.Left = 0;
            hScrollBar2.Value = 0;
            grid.Width = this.ClientSize.Width - vScrollBarWidth;

			hScrollBar1.Top=this.ClientSize.Height-hScrollBar1.Height;
			hScrollBar1.Left=grid.RowHeadersWidth;
			hScrollBar1.Value=0;

			vScrollBar1.Left = this.ClientSize.Width - vScrollBar1.Width;
			// The row bar starts below the title and column header band, and the column header bar
			// starts just below the title, beside the column headers.
			vScrollBar1.Top = grid.ColumnHeadersHeight + titleHeight;
			vScrollBar1.Value = 0;

            vScrollBar2.Top = titleHeight;
            vScrollBar2.Left = this.ClientSize.Width - vScrollBar1.Width;
            vScrollBar2.Value = 0;
 
			grid.Width=this.ClientSize.Width-vScrollBarWidth;

			// Refresh paints synchronously, so the new layout shows before the method returns.
			this.Refresh();
		}

		#endregion

		#region Appearance Properties

		/// <summary>
		/// Gets or sets how much of the sum of the rows and columns
		/// header sizes should be the row header size.
		/// </summary>
		/// <include file='Doc.xml' path='Docs/OlapGrid/RowHeaderPart/*'/>
		public int RowHeaderPart
		{
			get
			{
				// Percentage of the client width that ResizeRowHeaderArea keeps for row headers
				// when space is short.
				return ctrl.GetHeaderWidth();
			}

			set
			{
				ctrl.SetHeaderWidth(value);
			}
		}

		/// <summary>
		/// Gets or sets how much of the sum of the rows and columns
		/// header sizes should be the column header size.
		/// </summary>
		/// <include file='Doc.xml' path='Docs/OlapGrid/ColumnHeaderPart/*'/>
		public int ColumnHeaderPart
		{
			get
			{
				// Percentage of the client height that ResizeColumnHeaderArea keeps for column
				// headers when space is short.
				return ctrl.GetHeaderHeight();
			}

			set
			{
				ctrl.SetHeaderHeight(value);
			}
		}

		internal string GetTitleText()
		{
			return ctrl.GetTitleHolder().Text;
		}

		internal void SetTitleText(string value)
		{
			ctrl.GetTitleHolder().Text = value;
		}

		/// <include file='Doc.xml' path='Docs/OlapGrid/BackColor/*'/>
		[Description("Gets or sets a value representing whether the grid totals are visible.")] 
		[RefreshProperties(RefreshProperties.All)]
		[Category("Appearance")]
		public override Color BackColor
		{
			get
			{
				return base.BackColor;
			}
			set
			{
				base.BackColor = value;
				// Transparent and empty colors are kept away from the DataGridView, whose
				// BackgroundColor rejects them. The control itself still takes them.
				if (value != System.Drawing.Color.Transparent && !value.IsEmpty)
				{
					grid.BackgroundColor = value;
				}
			}
		}

		/// <include file='Doc.xml' path='UI/GridControls/Common/TotalsVisible/*'/>
		[Description("Gets or sets a value representing whether the grid totals are visible.")]
		[Category("Appearance")]
		[DefaultValue(true)]
		[RefreshProperties(RefreshProperties.All)]
		public bool TotalsVisible
		{
			get
			{
				// Totals visibility is stored in the totals style's WordWrap flag.
				return ctrl.GetTotalsStyle().WordWrap;
			}
			set
			{
				// Setting the current value does nothing. A change reloads data from the manager
				// at run time, or rebuilds the placeholder table in the designer, and then
				// rebuilds the grid.
				if (ctrl.GetTotalsStyle().WordWrap==value)
					return;

				ctrl.GetTotalsStyle().WordWrap=value;

				if (!this.DesignMode)
				{
					if (ctrl.GetOlapManager() != null)
						ctrl.GetOlapManager().LoadData();
				}
				else
				{
					AddTheSourceColumns();
				}
				RebuildGrid();
			}
		}

		/// <include file='Doc.xml' path='UI/GridControls/Common/InterlacedRows/*'/>
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(true)]
		[Description("Gets or sets a value representing whether grid rows will be drawn with interlaced background color.")] 
		[Category("Appearance")]
		public bool InterlacedRows
		{
			get
			{
				return ctrl.GetShowAlternateRows();
			}
	
			set
			{
				ctrl.SetShowAlternateRows(value);
			}
		}

		/// <include file='Doc.xml' path='UI/GridControls/Common/EmptyCellValue/*'/>
		[DefaultValue("")]
		[Description("Gets or sets a string that represents an empty cell in the grid.")]
		[Category("Appearance")]
		[RefreshProperties(RefreshProperties.All)]
		public string EmptyCellValue
		{
			get
			{
				return ctrl.GetEmptyCellValue();
			}
			set
			{
				ctrl.SetEmptyCellValue(value);
			}
		}

		internal OlapGridElementStyle GetTitleStyle()
		{
			return ctrl.GetTitleHolder().Style;
		}

		internal void SetTitleStyle(OlapGridElementStyle style)
		{
			// The new style's Grid is pointed back at this control, as in each style setter below.
			ctrl.GetTitleHolder().Style = style;
			ctrl.GetTitleHolder().Style.Grid = this;
		}

		/// <summary>
		/// Gets or sets style of the Rows Header Cells.
		/// </summary>
		/// <include file='Doc.xml' path='PropsMethods/OlapGrid/Style/*'/>
		[Category("Appearance")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[RefreshProperties(RefreshProperties.All)]
		public OlapGridElementStyle RowsHeaderStyle
		{
			get
			{
				return ctrl.GetRowHeaders().GetStyle();
			}
			set
			{
				// As with the other style setters, the model takes the new object itself and its
				// Grid is pointed at this control. PreparePrintingGrid relies on this when it
				// hands its style objects to the printing grid.
				ctrl.GetRowHeaders().SetStyle(value);
				ctrl.GetRowHeaders().GetStyle().Grid = this;
			}
		}

		/// <summary>
		/// Gets or sets style of the Columns Header Cells.
		/// </summary>
		/// <include file='Doc.xml' path='PropsMethods/OlapGrid/Style/*'/>
		[Category("Appearance")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[RefreshProperties(RefreshProperties.All)]
		public OlapGridElementStyle ColumnsHeaderStyle
		{
			get
			{
				return ctrl.GetColumnHeaders().GetStyle();
			}
			set
			{
				ctrl.GetColumnHeaders().SetStyle(value);
				ctrl.GetColumnHeaders().GetStyle().Grid = this;
			}
		}

		/// <summary>
		/// Gets or sets style of the Data Area Cells.
		/// </summary>
		/// <include file='Doc.xml' path='PropsMethods/OlapGrid/Style/*'/>
		[Category("Appearance")]
		[RefreshProperties(RefreshProperties.All)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public OlapGridElementStyle DataAreaStyle
		{
			get
			{
				return ctrl.GetDataAreaStyle();
			}
			set
			{
				ctrl.SetDataAreaStyle(value);
				ctrl.GetDataAreaStyle().Grid = this;
			}
		}

		/// <summary>
		/// Gets or sets style of the Interlaced Rows in the Data Area.
		/// </summary>
		/// <include file='Doc.xml' path='PropsMethods/OlapGrid/Style/*'/>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Appearance")]
		[RefreshProperties(RefreshProperties.All)]
		public OlapGridElementStyle InterlacedRowsStyle
		{
			get
			{
				return ctrl.GetInterlacedRowsStyle();
			}
			set
			{
				ctrl.SetInterlacedRowsStyle(value);
				ctrl.GetInterlacedRowsStyle().Grid = this;
			}
		}

		/// <summary>
		/// Gets or sets Data Area Totals Cells style.
		/// </summary>
		/// <include file='Doc.xml' path='PropsMethods/OlapGrid/Style/*'/>
		[RefreshProperties(RefreshProperties.All)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Appearance")]
		public OlapGridElementStyle TotalsStyle
		{
			get
			{
				return ctrl.GetTotalsStyle();
			}
			set
			{
				ctrl.SetTotalsStyle(value);
				ctrl.GetTotalsStyle().Grid = this;
			}
		}

		/// <include file='Doc.xml' path='UI/GridControls/Common/TitleText/*'/>
		[RefreshProperties(RefreshProperties.All)]
		[Category("Title")]
		[Description("Gets or sets the title text of the grid.")]
		public string TitleText
		{
			get
			{
				return ctrl.GetTitleHolder().Text;
			}
			set
			{
				// Invalidate repaints the title area drawn by OlapGrid_Paint.
				ctrl.GetTitleHolder().Text=value;
				this.Invalidate();
			}
		}

		/// <include file='Doc.xml' path='UI/GridControls/Common/TitleColor/*'/>
		[Category("Title")]
		[DefaultValue(typeof(Color), "Grey")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Gets or sets the title color of the grid.")]
		public Color TitleColor
		{
			get
			{
				return ctrl.GetTitleHolder().Style.ForeColor;
			}
			set
			{
				ctrl.GetTitleHolder().Style.ForeColor=value;
			}
		}

		/// <include file='Doc.xml' path='UI/GridControls/Common/TitleBackColor/*'/>
		[Description("Gets or sets the title back color of the grid.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Title")]
		public Color TitleBackColor
		{
			get
			{
				return ctrl.GetTitleHolder().Style.BackColor;
			}
			set
			{
				ctrl.GetTitleHolder().Style.BackColor=value;
			}
		}

		/// <include file='Doc.xml' path='UI/GridControls/Common/TitleAlignment/*'/>
		[Category("Title")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Gets or sets the title alignment of the grid.")]
		[DefaultValue(OlapGridAlignment.Center)]
		public OlapGridAlignment TitleAlignment
		{
			get
			{                
				return ctrl.GetTitleHolder().Style.Alignment;
			}
			set
			{
                ctrl.GetTitleHolder().Style.Alignment = value;
			}
		}

		/// <include file='Doc.xml' path='UI/GridControls/Common/TitleFont/*'/>
		[Description("Gets or sets the title font of the grid.")] 
		[RefreshProperties(RefreshProperties.All)]
		[Category("Title")]
		public Font TitleFont
		{
			get
			{
				return ctrl.GetTitleHolder().Style.Font;
			}
			set
			{
				ctrl.GetTitleHolder().Style.Font=value;
			}
		}

		/// <include file='Doc.xml' path='UI/GridControls/Common/TitleVisible/*'/>
		[Description("Gets or sets a value representing whether the grid title is visible.")] 
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Title")]
		[DisplayName("(TitleVisible)")]
		public bool TitleVisible
		{
			get
			{
				// Title visibility is stored in the title style's WordWrap flag. getTitleSize,
				// DrawTitle and printing all test that flag.
				return ctrl.GetTitleHolder().Style.WordWrap;
			}
			set
			{
				ctrl.GetTitleHolder().Style.WordWrap=value;
				this.Invalidate();
			}
		}
		#endregion

		#region Behavior

		/// <summary>
		/// Gets or sets an associated <see cref="OlapManager"/> component that provides OLAP data.
		/// </summary>
		/// <remarks>
		/// <para>Setting this property to <c>null</c> (<b>Nothing</b>) clears state of the grid.</para>
		/// </remarks>
		[Category("Olap")]
		[DefaultValue(null)]
		public Dundas.Olap.Manager.OlapManager OlapManager
		{
			get
			{
				// Null before construction finishes or after Dispose has released the model.
				if (ctrl==null)
					return null;
				return ctrl.GetOlapManager();
			}

			set
			{
				if (ctrl==null)
					return;
				// The old manager's CellSetChanged handler and toolbar registration are removed
				// first, so it stops notifying this grid. The new manager gets localization, KPI
				// image and toolbar registration. A null manager leaves placeholder content.
				// Dispose uses this setter with null to detach.
				if (ctrl.GetOlapManager()!=null)
				{
					ctrl.GetOlapManager().CellSetChanged-=new Dundas.Olap.Manager.OlapManager.CellSetChangedEventHandler(cellSetRefreshRequested);
					ctrl.GetOlapManager().UnRegisterToolbarClient(this);
				}

				ctrl.SetOlapManager(value);

				if (ctrl.GetOlapManager()!=null)
				{
                    ctrl.GetOlapManager().LocalizationManager.RegisterLocalizableControl(this);
					OlapHelper.RegisterKpiImages(OlapManager);
					ctrl.GetOlapManager().CellSetChanged+=new Dundas.Olap.Manager.OlapManager.CellSetChangedEventHandler(cellSetRefreshRequested);
					ctrl.GetOlapManager().RegisterToolbarClient(this);
				}

				if (ctrl.GetOlapManager()==null)
				{
					AddTheSourceColumns();
				}
			}
		}

		/// <include file='Doc.xml' path='PropsMethods/OlapGrid/Orientation/*'/>
		[NotifyParentProperty(true)]
		[Description("Gets or sets the orientation of the grid.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Olap")]
		[DefaultValue(OlapGridOrientation.Vertical)]
		public OlapGridOrientation Orientation
		{
			get
			{
				// A swapped-axes model reads as Vertical and an unswapped one as Horizontal.
				if (ctrl.GetSwapAxes())
					return OlapGridOrientation.Vertical;
				return OlapGridOrientation.Horizontal;
			}

			set
			{
				// Setting the current orientation returns without a rebuild.
				if (!ctrl.GetSwapAxes() && OlapGridOrientation.Horizontal==value ||
					ctrl.GetSwapAxes() && value==OlapGridOrientation.Vertical)
					return;

				if (OlapGridOrientation.Horizontal==value)
				{
					ctrl.SetSwapAxes(false);
				}
				else
				{
					ctrl.SetSwapAxes(true);
				}

				RebuildGrid();
			}
		}

		/// <include file='Doc.xml' path='PropsMethods/OlapGrid/EnableMemberDrillDown/*'/>
		[Description("Gets or sets a value that represents whether individual, member-based drill down is enabled.")]
		[Category("Olap")]
		[DefaultValue(true)]
		public bool EnableMemberDrillDown
		{
			get
			{
				return ctrl.GetAllowDrillDown();
			}
			set
			{
				ctrl.SetAllowDrillDown(value);
			}
		}

		/// <include file='Doc.xml' path='PropsMethods/OlapGrid/SubTotalsVisible/*'/>
		[Description("Indicates that grid will include subtotals")]
		[Category("Olap")]
		[DefaultValue(true)]
		public bool SubTotalsVisible
		{
			get
			{
				return ctrl.GetShowSubTotals();
			}
			set
			{
				ctrl.SetShowSubTotals(value);
			}
		}

        /// <include file='Doc.xml' path='PropsMethods/OlapGrid/AddContextMenu/*'/>
        [Description("Gets or sets a value of context menu is added to the grid")]
        [DefaultValue(true)]
        [Category("UI")]
		public bool AddContextMenu
		{
			get
			{
			    // Stored in the model's IsReady flag.
			    return ctrl.GetIsReady();
			}
			set
			{
				ctrl.SetIsReady(value);
			}
		}

        /// <summary>
        /// Localization information of the context menu items.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public List<LocalizationInfo> Items
        {
            get
            {
                return itemsTypeInfo;
            }
        }

        /// <summary>
        /// Gets or sets background color for cell with error value.
        /// </summary>
        /// <include file='Doc.xml' path='Docs/OlapGrid/errBack/*'/>
        [DefaultValue(typeof(Color), "Red")]
        [Category("Appearance")]
        [Description("Gets or sets background color for cell with error value.")]
        public Color ErrorBackColor
        {
            get
            {
                return errBack;
            }

            set
            {
                errBack = value;
            }
        }

        /// <summary>
        /// Gets or sets the text message displayed in tooltip for a cell having error value.
        /// </summary>
        /// <include file='Doc.xml' path='Docs/OlapGrid/errBack/*'/>
        [DefaultValue("Value is unavailable.")]
        [Description("Gets or sets background color for cell with error value.")]
        [Category("Appearance")]
        public string ErrorTooltipText
        {
            get
            {
                return ctrl.GetErrorTooltipText();
            }

            set
            {
                ctrl.SetErrorTooltipText(value);
            }
        }

        ///<include file='Toolbar.xml' path='Toolbar/NotifyParentProperty/*'/>
        [NotifyParentProperty(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("Exposes olap toolbar serrings and commands.")]
        public OlapToolbarGridSettings ToolbarSettings
        {
            get { return m_settings; }
        }

		#endregion

        #region Public methods to comply to layout requirement

        /// <summary>
        /// Provides access to underlying DataGridView.
        /// </summary>
        /// <returns>Underlying <see cref="DataGridView"/>.</returns>
        /// <include file='Doc.xml' path='Docs/OlapGrid/GetGridView/*'/>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
		public DataGridView GetGridView()
		{
			return grid;
		}

        /// <summary>
        /// Get current width of the grid in pixels.
        /// </summary>
        /// <returns>Current width of the grid in pixels.</returns>
		public int GetWidth()
		{
			return this.Width;
		}

        /// <summary>
        /// Get current size of border adjanced with datagrid in pixels.
        /// </summary>
		public int GetBorderSize()
		{
			return 1;
		}

        /// <summary>
        /// Gets current height of specified row.
        /// </summary>
        /// <param name="rowNumber">Row number (zero-based) to get height for.</param>
        /// <returns>Current height of specified row.</returns>
        public int GetRowHeight(int rowNumber)
        {
			// On screen this is the live row height. While printing it parses the height that
			// calculateValues stored as text in the row's RowError. Any failure, such as a bad
			// index or text that is not a number, returns 0.
			try
			{
				if (!this.isPrinting)
				{
					return grid.Rows[rowNumber].Height;
				}
				return int.Parse(ctrl.ExportTable().Rows[rowNumber].RowError);
			}
			catch
			{
				return 0;
			}
        }

        /// <summary>
        /// Gets current width of specified column.
        /// </summary>
        /// <param name="columnNumber">Column number (zero-based) to get width for.</param>
        /// <returns>Current width of specified column.</returns>
        public int GetColumnWidth(int columnNumber)
        {
			// On screen this is the live column width. While printing it is the float width
			// calculateValues stored in the column's extended properties, rounded up, so 72.3
			// gives 73.
			if (!this.isPrinting)
			{
				return grid.Columns[columnNumber].Width;
			}
			return (int)Math.Ceiling((float) ctrl.ExportTable().Columns[columnNumber].ExtendedProperties[StringDecoder.Decode("ᓀᓒᓍᓝᓑ")]);
        }

        /// <summary>
        /// Sets height of specified row.
        /// </summary>
        public void SetRowHeight(int rowNumber, int height)
        {
			grid.Rows[rowNumber].Height = height;
		}

        /// <summary>
        /// Sets width of specified column.
        /// </summary>
        public void SetColumnWidth(int columnNumber, int width)
        {
			grid.Columns[columnNumber].Width = width;
		}

		private SizeF GetTextSize(String text, OlapGridElementStyle gridStyle)
		{
			// Builds the helper paint objects only to resolve the style's font, with the control
			// font as fallback, and frees them straight after measuring.
			using (Graphics graphics = this.CreateGraphics())
			{
				prepareHelperDataForPainting(gridStyle);
				SizeF size = graphics.MeasureString(
					text, 
					defaultFont
					);
				DisposeHelperData();
				return size;
			}
		}
        #endregion

		#region Painting

		private void DisposeHelperData()
		{
			// The font is not disposed, because defaultFont always belongs to a style, the control
			// or a paint handler.
			textBrush.Dispose();
			outlineBrush.Dispose();
			bgColor.Dispose();
			bordersPen.Dispose();
		}

		private void paintHeaderImages(
			Graphics graphics,
			object obj,
			OlapGridElementStyle style,
			ref int x,
			ref int y
			)
		{
			// Items whose state is not None get an 11 by 11 plus glyph when collapsed or minus
			// glyph when expanded, centered on the text height. Its location is recorded for
			// locateNodeHeader, and x moves 16 px right so the text follows the glyph. Example:
			// text 13 px tall at y 40 puts the glyph at y 41. Items with state None leave x
			// unchanged.
			HeaderItem localLabel = (HeaderItem) obj;
			if (HeaderState.None!=localLabel.GetState())
			{
				SizeF hz = graphics.MeasureString(localLabel.ToString(), defaultFont);
				Size sz = new Size((int) hz.Width, (int) hz.Height);
				Image img=localLabel.GetState()==HeaderState.Collapsed?
					OlapGridResource.plus:OlapGridResource.minus;

				int titleYPosition = y + (sz.Height - 11)/2;

				Rectangle rec = new Rectangle(x,titleYPosition,11,11);
				graphics.DrawImageUnscaledAndClipped(
					img,
					rec
					);

				localLabel.SetImageLocation(new Point(x, titleYPosition));
                x = x + 16;
			}
		}

		/// <summary>
		/// Fills the cell, draws its border by style, then aligns and draws the text trimmed to the
		/// cell. The helper paint objects must already be prepared.
		/// </summary>
		private void paintSingleCell(Graphics graphics, string text, Size widthSize, OlapGridElementStyle style,
			Point point, CellContentPainter contentPainter, object obj)
		{
			Rectangle r=new Rectangle(point, widthSize);

			// Painting the bg color
			graphics.FillRectangle(bgColor, r);

			// Paint the borders
			if (style.BorderStyle != DataGridViewCellBorderStyle.None)
			{
				// pens[i] draws subLines[i] as consecutive point pairs. List 0 is the outer
				// rectangle as four segments.
				List<Pen> pens = new List<Pen>();
				List<List<Point>> subLines = new List<List<Point>>();

				int borderWidth = style.BorderWidth;

				pens.Add(bordersPen);
				subLines.Add(new List<Point>());
				// Index of the bottom-left corner in the rectangle's point list.
				const int bottomLeft=6;

				// pure rectangle
				subLines[0].Add(new Point(point.X, point.Y));
				subLines[0].Add(new Point(point.X+widthSize.Width, point.Y));
				subLines[0].Add(new Point(point.X+widthSize.Width, point.Y));
				subLines[0].Add(new Point(point.X+widthSize.Width, point.Y+widthSize.Height));
				subLines[0].Add(new Point(point.X+widthSize.Width, point.Y+widthSize.Height));
				subLines[0].Add(new Point(point.X, point.Y+widthSize.Height));
				subLines[0].Add(new Point(point.X, point.Y+widthSize.Height));
				subLines[0].Add(new Point(point.X, point.Y));

				switch (style.BorderStyle)
				{
					// Raised and Custom add a white highlight inside the border, offset by the
					// border width. The top line runs from (x+b, y+b) to (x+w, y+b) and the left
					// line from (x+b, y+b) to (x+b, y+h-b). The white pen comes last, so it draws
					// over the outer border.
					case DataGridViewCellBorderStyle.Custom:
					case DataGridViewCellBorderStyle.Raised:
					{
						Pen p=new Pen(Color.White, borderWidth);
						p.EndCap = System.Drawing.Drawing2D.LineCap.Square;
						p.StartCap = System.Drawing.Drawing2D.LineCap.Square;
						pens.Add(p);
						subLines.Add(new List<Point>());

						// upper horizontal line
						Point subLine1 = subLines[0][0];
						subLine1.Offset(borderWidth, borderWidth);
						subLines[1].Add(subLine1);

						Point subLine2 = subLines[0][1];
						subLine2.Offset(0, borderWidth);
						subLines[1].Add(subLine2);

						// left vertical line
						Point subLine3 = subLines[0][0];
						subLine3.Offset(borderWidth, borderWidth);
						subLines[1].Add(subLine3);

						Point subLine4 = subLines[0][bottomLeft];
						subLine4.Offset(borderWidth, -borderWidth);
						subLines[1].Add(subLine4);
						break;
					}
					// Inserting the white pen first pairs it with the outer rectangle, and the
					// border pen with the inner top and left lines, which reverses the raised
					// shading.
					case DataGridViewCellBorderStyle.Sunken:
					{
						Pen p=new Pen(Color.White, borderWidth);
						p.EndCap = System.Drawing.Drawing2D.LineCap.Square;
						p.StartCap = System.Drawing.Drawing2D.LineCap.Square;
						pens.Insert(0, p);
						subLines.Add(new List<Point>());

						// upper horizontal line
						Point subLine1 = subLines[0][0];
						subLine1.Offset(borderWidth, borderWidth);
						subLines[1].Add(subLine1);

						Point subLine2 = subLines[0][1];
						subLine2.Offset(-borderWidth, borderWidth);
						subLines[1].Add(subLine2);

						// left vertical line
						Point subLine3 = subLines[0][0];
						subLine3.Offset(borderWidth, borderWidth);
						subLines[1].Add(subLine3);

						Point subLine4 = subLines[0][bottomLeft];
						subLine4.Offset(borderWidth, -borderWidth);
						subLines[1].Add(subLine4);
						break;
					}
				}

				for (int index = 0; index<pens.Count; index++)
				{
					for (int n = 0; n<subLines[index].Count; n+=2)
					{
						graphics.DrawLine(pens[index], subLines[index][n], subLines[index][n+1]);
					}
				}
				// the white pen is this cell's own, bordersPen the style's
				pens.Remove(bordersPen);
				pens.ForEach(pen => pen.Dispose());
			}

			// correct the start point, to meet borders
			point.X += style.Padding.Left + style.BorderWidth;
			point.Y += style.Padding.Top;

			// The measured text size is clipped to the cell, so alignment never starts the text
			// before the cell's left or top edge.
			Size objectSize = graphics.MeasureString(text, defaultFont).ToSize();
			if (objectSize.Height > widthSize.Height)
			{
				objectSize.Height = widthSize.Height;
			}

			if (objectSize.Width > widthSize.Width)
			{
				objectSize.Width = widthSize.Width;
			}
            int xPos = point.X;
            int yPos = point.Y;

            // Near alignment keeps the padded start. Example for Center: a 20 px tall cell with 14
            // px text moves the text down 3 px.
            switch (style.AlignmentVertical)
			{
				case OlapGridAlignment.Center:
                    yPos += (widthSize.Height - objectSize.Height)/2;
					break;
				case OlapGridAlignment.Far:
					yPos = yPos + widthSize.Height -
						objectSize.Height -
						style.Padding.Bottom -
						style.BorderWidth;
					break;
			}

            // Initialize string format objects to enable string trimming
            StringFormat stf = new StringFormat();
            stf.Trimming = StringTrimming.Character;

			// Example for Center: a 100 px wide cell with 40 px text and border 1 starts the text
			// at 1 + 30 = 31 px past the padded start. Far starts it 40 px plus right padding and
			// border before the cell's right edge.
			switch (style.Alignment)
			{
				case OlapGridAlignment.Center:
                    xPos = xPos + style.BorderWidth + (widthSize.Width - objectSize.Width)/2;
					break;
				case OlapGridAlignment.Far:
                    xPos = xPos + widthSize.Width - objectSize.Width - style.Padding.Right - style.BorderWidth;
					break;
			}

            // For headers, paintHeaderImages draws the drill glyph here and moves xPos past it
            // before the text is drawn.
            if (contentPainter != null)
            {
                contentPainter(graphics, obj, style, ref xPos, ref yPos);
            }

            graphics.DrawString(text,defaultFont, textBrush, 
                new RectangleF(
                xPos, yPos,
                    widthSize.Width,widthSize.Height),
                    stf);
            stf.Dispose();
		}

        /// <summary>
        /// Same border and alignment layout as the text overload, but sized by the image clipped to
        /// the cell. The image is drawn at its own size from the aligned point.
        /// </summary>
        private void paintSingleCell(Graphics graphics, Bitmap image, Size widthSize, OlapGridElementStyle style,
                            Point point, CellContentPainter contentPainter, object obj)
        {
            Rectangle r = new Rectangle(point, widthSize);

            // Painting the bg color
            graphics.FillRectangle(bgColor, r);

            // Paint the borders
            if (style.BorderStyle != DataGridViewCellBorderStyle.None)
            {
                List<Pen> pens = new List<Pen>();
                List<List<Point>> subLines = new List<List<Point>>();

                int borderWidth = style.BorderWidth;

                pens.Add(bordersPen);
                subLines.Add(new List<Point>());
                const int bottomLeft = 6;

                // pure rectangle
                subLines[0].Add(new Point(point.X, point.Y));
                subLines[0].Add(new Point(point.X + widthSize.Width, point.Y));
                subLines[0].Add(new Point(point.X + widthSize.Width, point.Y));
                subLines[0].Add(new Point(point.X + widthSize.Width, point.Y + widthSize.Height));
                subLines[0].Add(new Point(point.X + widthSize.Width, point.Y + widthSize.Height));
                subLines[0].Add(new Point(point.X, point.Y + widthSize.Height));
                subLines[0].Add(new Point(point.X, point.Y + widthSize.Height));
                subLines[0].Add(new Point(point.X, point.Y));

                switch (style.BorderStyle)
                {
                    case DataGridViewCellBorderStyle.Custom:
                    case DataGridViewCellBorderStyle.Raised:
                        {
                            Pen p = new Pen(Color.White, borderWidth);
                            p.EndCap = System.Drawing.Drawing2D.LineCap.Square;
                            p.StartCap = System.Drawing.Drawing2D.LineCap.Square;
                            pens.Add(p);
                            subLines.Add(new List<Point>());

                            Point subLine1 = subLines[0][0];
                            subLine1.Offset(borderWidth, borderWidth);
                            subLines[1].Add(subLine1);

                            Point subLine2 = subLines[0][1];
                            subLine2.Offset(0, borderWidth);
                            subLines[1].Add(subLine2);

                            Point subLine3 = subLines[0][0];
                            subLine3.Offset(borderWidth, borderWidth);
                            subLines[1].Add(subLine3);

                            Point subLine4 = subLines[0][bottomLeft];
                            subLine4.Offset(borderWidth, -borderWidth);
                            subLines[1].Add(subLine4);
                            break;
                        }
                    case DataGridViewCellBorderStyle.Sunken:
                        {
                            Pen p = new Pen(Color.White, borderWidth);
                            p.EndCap = System.Drawing.Drawing2D.LineCap.Square;
                            p.StartCap = System.Drawing.Drawing2D.LineCap.Square;
                            pens.Insert(0, p);
                            subLines.Add(new List<Point>());

                            Point subLine1 = subLines[0][0];
                            subLine1.Offset(borderWidth, borderWidth);
                            subLines[1].Add(subLine1);

                            Point subLine2 = subLines[0][1];
                            subLine2.Offset(-borderWidth, borderWidth);
                            subLines[1].Add(subLine2);

                            Point subLine3 = subLines[0][0];
                            subLine3.Offset(borderWidth, borderWidth);
                            subLines[1].Add(subLine3);

                            Point subLine4 = subLines[0][bottomLeft];
                            subLine4.Offset(borderWidth, -borderWidth);
                            subLines[1].Add(subLine4);
                            break;
                        }
                }

                for (int index = 0; index < pens.Count; index++)
                {
                    for (int n = 0; n < subLines[index].Count; n += 2)
                    {
                        graphics.DrawLine(pens[index], subLines[index][n], subLines[index][n + 1]);
                    }
                }
                pens.Remove(bordersPen);
                pens.ForEach(pen => pen.Dispose());
            }

            // correct the start point, to meet borders
            point.X += style.Padding.Left + style.BorderWidth;
            point.Y += style.Padding.Top;

            Size objectSize = image.Size;

            if (objectSize.Height > widthSize.Height)
            {
                objectSize.Height = widthSize.Height;
            }

            if (objectSize.Width > widthSize.Width)
            {
                objectSize.Width = widthSize.Width;
            }
            int xPos = point.X;
            int yPos = point.Y;

            switch (style.AlignmentVertical)
            {
                case OlapGridAlignment.Center:
                    yPos += (widthSize.Height - objectSize.Height) / 2;
                    break;
                case OlapGridAlignment.Far:
                    yPos = yPos + widthSize.Height -
                        objectSize.Height -
                        style.Padding.Bottom -
                        style.BorderWidth;
                    break;
            }

            StringFormat stf = new StringFormat();
            stf.Trimming = StringTrimming.Character;

            switch (style.Alignment)
            {
                case OlapGridAlignment.Center:
                    xPos = xPos + style.BorderWidth + (widthSize.Width - objectSize.Width) / 2;
                    break;
                case OlapGridAlignment.Far:
                    xPos = xPos + widthSize.Width - objectSize.Width - style.Padding.Right - style.BorderWidth;
                    break;
            }

            if (contentPainter != null)
            {
                contentPainter(graphics, obj, style, ref xPos, ref yPos);
            }

            graphics.DrawImage(image, new Point(xPos,yPos));
            stf.Dispose();
        }

		private void paintHeaderLabel(
			HeaderItem label,
			OlapGridElementStyle cellStyle, 
			Graphics graphics,
			Point locationPoint,
			Direction direction
			)
		{
			// Parent items span several leaves, so PaintHeaderChain reaches them once per child.
			// The painted flag makes each one draw once per screen pass, while printing draws them
			// every time.
			if (label.IsPainted() && !isPrinting)
			{
				return;
			}

			label.SetPainted(true);

            HeaderCellPaintEventArgs e = new HeaderCellPaintEventArgs();

            e.backColorOverride = Color.Empty;
            e.foreColorOverride = Color.Empty;
            e.Font = null;
            e.paintGraphics = graphics;
            e.headerTuple = label.GetTuple();
			// A Horizontal layout is the row header band, and any other direction is reported as
			// column headers.
			e.headerKind = direction != Direction.Horizontal ?
				HeaderType.Columns:
				HeaderType.Rows;
			e.isTotalsHeader = label is HeaderCell;

			// The clip rectangle handed to handlers is in grid coordinates. Row headers move below
			// the column header band and column headers move right of the row header band.
			Point clipLocation = new Point(label.GetLocation().X, label.GetLocation().Y);
			if (direction == Direction.Horizontal)
			{
				clipLocation.Y += grid.ColumnHeadersHeight - 1;
			}
			else
			{
				clipLocation.X += grid.RowHeadersWidth;
			}
			e.clipRectangle = new Rectangle(clipLocation, label.GetSize());

            this.HeaderCellPaintInvoke(e);

            // A handled item is left unpainted, with its painted flag still set for this pass.
            if (e.isHandled)
                return;

            //Determine the current location of the painting point.
            Point locationPointWithOffset = label.GetLocation();
			Size locationSize = label.GetSize();

			locationPointWithOffset.Offset(locationPoint);

			// On screen, column headers follow the grid's horizontal scroll and the vScrollBar2
			// shift, and row headers follow the hScrollBar2 shift and the grid's vertical scroll.
			if (!isPrinting)
			{
				if (direction != Direction.Horizontal)
				{
					locationPointWithOffset.Offset(-grid.HorizontalScrollingOffset, scrollX2);
				}
				else
				{
					locationPointWithOffset.Offset(scrollY2, -grid.VerticalScrollingOffset);
				}
			}

			// Overrides replace the helper paint objects for this label only, and
			// UnprepareHelperDataAfterPainting puts the originals back.
			ApplyCellPaintOverrides(e);

			this.paintSingleCell(
                graphics, 
                label.ToString(), 
				locationSize,
                cellStyle, 
				locationPointWithOffset,
				new CellContentPainter(paintHeaderImages),
				label
                );

            // Remove GDI resources if something was added in paint event
            UnprepareHelperDataAfterPainting();
		}

        private void ApplyCellPaintOverrides(CellPaintEventArgs e)
        {
            // Each replaced helper object is saved in its helper field before the override goes
            // in, and a null helper marks that nothing was replaced. The pairing call must run
            // before DisposeHelperData, so that DisposeHelperData frees the style's objects and
            // not the overrides.
            if (e.fontOverride != null)
            {
                helperFont = defaultFont;
                defaultFont = e.fontOverride;
            }
            else
            {
                helperFont = null;
            }

            if (!e.foreColorOverride.IsEmpty)
            {
                helperTextBrush = textBrush;
                textBrush = new SolidBrush(e.foreColorOverride);
            }
            else
            {
                helperTextBrush = null;
            }

            if (!e.backColorOverride.IsEmpty)
            {
                helperBkBrush = bgColor;
                bgColor = new SolidBrush(e.backColorOverride);
                return;
            }
            helperBkBrush = null;
        }

		/// <include file='Doc.xml' path='Docs/OlapGrid/UnprepareHelperDataAfterPainting/*'/> 
        private void UnprepareHelperDataAfterPainting()
        {
            // Override brushes created in ApplyCellPaintOverrides are disposed here, and the style
            // brushes saved earlier are put back.
            if (helperBkBrush != null) // bg
            {
                bgColor.Dispose();
                bgColor = helperBkBrush;
            }

            if (helperTextBrush != null) // fore brush
            {
                textBrush.Dispose();
                textBrush = helperTextBrush;
            }

            if (helperFont != null) // font: the handler's own, it may use it again
            {
                defaultFont = helperFont;
            }
        }

        private void grid_Paint(object sender, PaintEventArgs e)
        {
			// Clearing the flags on each grid paint lets the next pass draw each shared parent
			// header again.
			ctrl.GetColumnHeaders().ResetPaintedFlags();
			ctrl.GetRowHeaders().ResetPaintedFlags();
		}

		private void prepareHelperDataForPainting(OlapGridElementStyle styleToPrepare)
		{
			// Creates fresh brushes and a pen for the style. An empty font, fore color or back
			// color falls back to the control's own, and an empty border color falls back to
			// ForeColor. Every call must be followed by DisposeHelperData.
			defaultFont = styleToPrepare.Font==null?this.Font:styleToPrepare.Font;
			foreColor = styleToPrepare.ForeColor.IsEmpty?this.ForeColor:styleToPrepare.ForeColor;
			textBrush = new SolidBrush(foreColor);
			borderColor = styleToPrepare.BorderColor.IsEmpty?this.ForeColor:styleToPrepare.BorderColor;
			outlineBrush = new SolidBrush(borderColor);
            bgColor = new SolidBrush(styleToPrepare.BackColor.IsEmpty ? BackColor : styleToPrepare.BackColor);
            bordersPen = new Pen(outlineBrush, styleToPrepare.BorderWidth);
            bordersPen.EndCap = System.Drawing.Drawing2D.LineCap.Square;
            bordersPen.StartCap = System.Drawing.Drawing2D.LineCap.Square;
        }

		// Helper function that construct label styles according
		// to label type, mainly used when totals item with
		// non standard font
		private OlapGridElementStyle constructLabelStyle(
			OlapGridElementStyle baseStyle,
			HeaderItem label
			)
		{
			// A copy is made so that giving totals items the totals font never changes the
			// layout's shared base style.
			OlapGridElementStyle ret=new OlapGridElementStyle();

			ret.CopyFrom(baseStyle);

			if (HeaderItemType.Total==label.GetItemType())
				ret.Font=ctrl.GetTotalsStyle().Font;
			
			return ret;
		}

		private void PaintHeaderChain(int index, GridLayoutBase layout, Graphics graphics, Point locationPoint)
		{
			// Paints the leaf header at index and then each ancestor up to the top level, each
			// with its own style and helper objects.
			HeaderItem label = layout.GetItems()[index];

			RectangleF savedClip = default(RectangleF);
			// On screen the clip is narrowed to the header band, so scrolled headers do not spill
			// over the data or the corner. Printing sets its own clip in DrawGrid.
			if (!isPrinting)
			{
				savedClip = graphics.ClipBounds;
			}

			RectangleF headerClip = default(RectangleF);
			if (!isPrinting)
			{
				if (layout.GetDirection() != Direction.Horizontal)
				{
					// The column band starts right of the row headers and is as wide as all column
					// headers plus one pixel. The row band starts one pixel above the data rows
					// and is as tall as all row headers plus one.
					headerClip.X = grid.RowHeadersWidth;
					headerClip.Y = 0f;
					headerClip.Width = ctrl.GetColumnHeaders().GetTotalWidth() + 1;
					headerClip.Height = grid.ColumnHeadersHeight;
				}
				else
				{
					headerClip.Y = grid.ColumnHeadersHeight - 1;
					headerClip.X = 0f;
					headerClip.Width = grid.RowHeadersWidth;
					headerClip.Height = ctrl.GetRowHeaders().GetTotalHeight() + 1;
				}
				graphics.SetClip(headerClip);
			}

			do
			{
				OlapGridElementStyle labelStyle = constructLabelStyle(layout.GetBaseStyle(), label);
				prepareHelperDataForPainting(labelStyle);
				paintHeaderLabel(label, labelStyle, graphics, locationPoint, layout.GetDirection());
				DisposeHelperData();
				label = label.GetParent();
			}
			while (label != null);

			// Only the leaf's flag is cleared afterwards, so ancestors stay marked for the rest of
			// the pass while the same leaf can paint again on a partial repaint.
			layout.GetItems()[index].SetPainted(false);

			if (!isPrinting)
			{
				graphics.SetClip(savedClip);
			}
		}

		private void grid_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{
			// The corner cell where the two header bands meet is filled with the grid background
			// only.
			if (-1 == e.RowIndex && -1 == e.ColumnIndex)
			{
				using (Brush backBrush = new SolidBrush(grid.BackgroundColor))
				{
					e.Graphics.FillRectangle(backBrush, e.ClipBounds);
				}
				e.Handled = true;
				return;
			}

			// Column header cells that have an item paint their whole chain. Cells beyond the
			// items get background only, and the grid's own header painting is always suppressed.
			if ((gridPaintMode & GridPaintMode.ColumnHeader) == GridPaintMode.ColumnHeader && -1 == e.RowIndex)
			{
				// The one-pixel overlap aligns the first column header with the row header band's
				// border.
				Point offset = new Point(grid.RowHeadersWidth - 1, 0);
				if (ctrl.GetColumnHeaders().GetItems().Count > e.ColumnIndex)
				{
					PaintHeaderChain(e.ColumnIndex, ctrl.GetColumnHeaders(), e.Graphics, offset);
				}
				else
				{
					using (Brush backBrush = new SolidBrush(grid.BackgroundColor))
					{
						e.Graphics.FillRectangle(backBrush, e.CellBounds);
					}
				}
				e.Handled = true;
				return;
			}

			// Row header cells are painted the same way, starting below the column header band.
			if ((gridPaintMode & GridPaintMode.RowHeader) == GridPaintMode.RowHeader && -1 == e.ColumnIndex)
			{
				Point offset = new Point(0, grid.ColumnHeadersHeight);
				if (ctrl.GetRowHeaders().GetItems().Count > e.RowIndex)
				{
					// Mono clears each row's header before painting it: the parents are painted again
					ctrl.GetRowHeaders().ResetPaintedFlags();
					PaintHeaderChain(e.RowIndex, ctrl.GetRowHeaders(), e.Graphics, offset);
				}
				else
				{
					using (Brush backBrush = new SolidBrush(grid.BackgroundColor))
					{
						e.Graphics.FillRectangle(backBrush, e.CellBounds);
					}
				}
				e.Handled = true;
				return;
			}

			// In a header-only mode the data cells are skipped and keep their previous pixels. The
			// header scroll handlers and headerClick use these modes.
			if (gridPaintMode != GridPaintMode.All)
			{
				e.Handled = true;
				return;
			}

			DataCellPaintEventArgs de = new DataCellPaintEventArgs();
			de.columnNumber = e.ColumnIndex;
			de.rowNumber = e.RowIndex;
			// With swapped axes the column index picks the series tuple and the row index the
			// category tuple. Otherwise the two indices swap roles.
			if (ctrl.GetSwapAxes())
			{
				de.seriesTupleValue = ctrl.GetColumnTuple(e.ColumnIndex);
				de.categoryTuple = ctrl.GetRowTuple(e.RowIndex);
			}
			else
			{
				de.seriesTupleValue = ctrl.GetColumnTuple(e.RowIndex);
				de.categoryTuple = ctrl.GetRowTuple(e.ColumnIndex);
			}

			bool totalsRow = false;
			// A row is a totals row when its row header item is a total in the model.
			if (e.RowIndex < ctrl.GetRowHeaders().GetItems().Count)
			{
				HeaderItem rowHeader = ctrl.GetRowHeaders().GetItems()[e.RowIndex];
				totalsRow = ctrl.IsTotalHeader(rowHeader);
			}

			// The handler gets the parsed text when the model can parse the value, and the raw
			// string otherwise.
			OlapGridModel.CellValue cellValue = OlapGridModel.CellValue.ParseCellValue(e.Value as string);
			string text = string.Empty;
			if (cellValue != null)
			{
				text = cellValue.text;
			}
			else
			{
				text = e.Value as string;
			}

			de.clipRectangle = e.CellBounds;
			de.cellText = text;
			de.paintGraphics = e.Graphics;
			de.totalsFlag = totalsRow;
			de.errorFlag = ctrl.IsCellError(e.ColumnIndex, e.RowIndex);
			// Column totals are checked only when the row is not already a totals row.
			if (!totalsRow)
			{
				de.totalsFlag = ctrl.IsTotalColumn(ctrl.ExportTable().Columns[e.ColumnIndex]);
			}

			this.DataCellPaintInvoke(de);
			// A handled cell is left to the handler, and the grid skips painting it.
			if (de.Handled)
			{
				e.Handled = true;
				return;
			}

			// Totals rows use the totals style, with the interlaced back color on alternate rows.
			// The error back color wins, and the method returns before the handler's font and
			// color overrides below.
			if (totalsRow)
			{
				OlapGridElementStyle totalsStyle = CreateTotalsStyle(e.RowIndex);
				ApplyStyleToCellStyle(e.CellStyle, totalsStyle);
				if (de.errorFlag && !errBack.IsEmpty)
				{
					e.CellStyle.BackColor = errBack;
				}
				return;
			}

			if (ctrl.IsTotalColumn(ctrl.ExportTable().Columns[e.ColumnIndex]))
			{
				OlapGridElementStyle totalsStyle = CreateTotalsStyle(e.RowIndex);
				ApplyStyleToCellStyle(e.CellStyle, totalsStyle);
			}
			else
			{
				// Other cells use the totals style in totals columns, and otherwise the interlaced
				// or data area style depending on whether the row is an alternate one. The grid
				// then paints with the adjusted CellStyle.
				ApplyStyleToCellStyle(e.CellStyle, ctrl.IsAlternateRow(e.RowIndex) ? InterlacedRowsStyle : DataAreaStyle);
			}

			if (de.fontOverride != null)
			{
				e.CellStyle.Font = de.Font;
			}

			if (de.foreColorOverride != Color.Empty)
			{
				e.CellStyle.ForeColor = de.foreColorOverride;
			}

			// The error back color takes precedence over a handler's back color.
			if (de.errorFlag && !errBack.IsEmpty)
			{
				e.CellStyle.BackColor = errBack;
				return;
			}

			if (de.backColorOverride != Color.Empty)
			{
				e.CellStyle.BackColor = de.backColorOverride;
			}
		}

		private OlapGridElementStyle CreateTotalsStyle(int rowIndex)
		{
			// A copy of the totals style, so giving it the interlaced back color on alternate rows
			// leaves the shared totals style untouched.
			OlapGridElementStyle style = new OlapGridElementStyle();
			style.CopyFrom(ctrl.GetTotalsStyle());
			if (ctrl.IsAlternateRow(rowIndex))
			{
				style.BackColor = ctrl.GetInterlacedRowsStyle().BackColor;
			}
			return style;
		}

		private void ApplyStyleToCellStyle(DataGridViewCellStyle cellStyle, OlapGridElementStyle style)
		{
			// Copies alignment, converted to a content alignment, plus colors, font and padding
			// into the grid cell style. Border settings are not copied.
			cellStyle.Alignment = GridAlignmentHelper.ToContentAlignment(style.Alignment, style.AlignmentVertical);
			cellStyle.BackColor = style.BackColor;
			cellStyle.Font = style.Font;
			cellStyle.ForeColor = style.ForeColor;
			cellStyle.Padding = new Padding(style.Padding.Left, style.Padding.Top, style.Padding.Right, style.Padding.Bottom);
		}

        private void DrawTitle(Graphics graphics, SizeF titleSize, Point locationPoint, int width)
        {
			// Nothing is drawn while the title is hidden. Otherwise handlers may override the font
			// and the back and fore colors.
			if (!ctrl.GetTitleHolder().Style.WordWrap)
			{
				return;
			}

			CellPaintEventArgs e = new CellPaintEventArgs();
			e.paintGraphics = graphics;
			e.clipRectangle = new Rectangle(new Point(0, 0), titleSize.ToSize());
			this.CellPaintInvoke(e);

			OlapGridElementStyle titleStyle = ctrl.GetTitleHolder().Style;
			Font titleFont = e.fontOverride == null ?
				(titleStyle.Font == null ? this.Font : titleStyle.Font) :
				e.fontOverride;

			float x = 0f;
			// Example with width 400 and a 100 px title: Center starts at 150, Far at 300, and
			// Near at 0, each shifted by locationPoint.X.
			switch (titleStyle.Alignment)
			{
				case OlapGridAlignment.Center:
					x = width / 2f - titleSize.Width / 2f;
					break;
				case OlapGridAlignment.Far:
					x = width - titleSize.Width;
					break;
			}
			x += locationPoint.X;

			// The background fills the whole width, with the title height rounded down.
			using (Brush backBrush = new SolidBrush(e.backColorOverride.IsEmpty ? titleStyle.BackColor : e.backColorOverride))
			{
				graphics.FillRectangle(backBrush, new Rectangle(0, 0, width, (int)Math.Floor(titleSize.Height)));
			}

			// The fore color falls back from the override to TitleColor and then to the control's
			// ForeColor.
			using (Brush foreBrush = new SolidBrush(e.foreColorOverride.IsEmpty ?
				(TitleColor.IsEmpty ? this.ForeColor : TitleColor) :
				e.foreColorOverride))
			{
				graphics.DrawString(ctrl.GetDisplayTitle(), titleFont, foreBrush, new PointF(x, locationPoint.Y));
			}
        }

		/// <summary>
		/// Calculate size of title label in form region.
		/// </summary>
		/// <param name="g">Graphics context.</param>
		/// <returns>Size of title label in form region.</returns>
		private SizeF getTitleSize(Graphics g)
		{
			// Returns an empty size while the title is hidden, which makes titleHeight zero.
			SizeF titleSz = default(SizeF);
			Font titleFont = ctrl.GetTitleHolder().Style.Font == null ?
				this.Font : ctrl.GetTitleHolder().Style.Font;

			if (ctrl.GetTitleHolder().Style.WordWrap)
			{
				titleSz = g.MeasureString(ctrl.GetDisplayTitle(), titleFont);
			}

			return titleSz;
		}

		private void OlapGrid_Paint(object sender, PaintEventArgs e)
		{
			// titleHeight is recomputed on each paint, so a change of title font or visibility
			// shows up in the next layout.
			SizeF titleSz = getTitleSize(e.Graphics);
			titleHeight = (int)Math.Ceiling(titleSz.Height);
			if (!ctrl.GetTitleHolder().Style.WordWrap)
			{
				return;
			}
			DrawTitle(e.Graphics, titleSz, new Point(0, 0), this.Width);
		}

		private void UpdateCellToolTips()
		{
			// Sets each cell's tooltip from the model once per rebuild. grid_CellFormatting also
			// refreshes the tooltip of each displayed cell.
			for (int rowIndex = 0; rowIndex < grid.Rows.Count; rowIndex++)
			{
				DataGridViewRow row = grid.Rows[rowIndex];
				for (int cellIndex = 0; cellIndex < row.Cells.Count; cellIndex++)
				{
					DataGridViewCell cell = row.Cells[cellIndex];
					cell.ToolTipText = ctrl.GetCellTooltip(rowIndex, cellIndex, true);
				}
			}
		}

		#endregion

		#region Label popup menu

		private void grid_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			// Both header click handlers hand the layout and the clicked index to headerClick.
			headerClick(ctrl.GetColumnHeaders(), e.Button,e.ColumnIndex);
		}

		private void grid_RowHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			headerClick(ctrl.GetRowHeaders(), e.Button,e.RowIndex);
		}

		private HeaderItem locateNodeHeader(Point p, HeaderItem myHeader)
		{
			// Walks from the clicked leaf up through its parents and returns the first whose 11 by
			// 11 glyph contains the point, edges included. The glyph location is the one recorded
			// when it was last painted. Returns null when no glyph is hit.
			HeaderItem next=myHeader;

			do
			{
				Point curr=next.GetImageLocation();

				if (curr.X<=p.X && curr.X+11>=p.X &&
					curr.Y<=p.Y && curr.Y+11>=p.Y)
					return next;

				next=next.GetParent();
			}
			while (next!=null);

			return null;
		}

		private HeaderItem locateNodeHeaderByLocation(Point p, HeaderItem h)
		{
			// Rectangle hit test from the clicked leaf up through its parents, edges included,
			// returning the first item that contains the point or null. Each check is traced.
			do
			{
				System.Diagnostics.Trace.WriteLine(string.Format(StringDecoder.Decode("ᒹᓘᓒᓗᓝᒣᒑᓡᒦᓤᒙᓦᒕᓢᒦᓤᒚᓦᒒᒉᒲᓝᓎᓖᒣᒉᒑᓝᓘᓙᒦᓤᒛᓦᒉᓕᓎᓏᓝᒦᓤᒜᓦᒉᓛᓒᓐᓑᓝᒦᓤᒝᓦᒉᓋᓘᓝᓝᓘᓖᒦᓤᒞᓦ"), 
					p.X, p.Y, h.GetLocation().X, h.GetLocation().Y, h.GetLocation().X + h.GetSize().Width, h.GetLocation().Y + h.GetSize().Height));
				if (h.GetLocation().X <= p.X &&
					h.GetLocation().X + h.GetSize().Width >= p.X &&
					h.GetLocation().Y <= p.Y &&
					h.GetLocation().Y + h.GetSize().Height >= p.Y)
					return h;
				h = h.GetParent();
			}
			while (h != null);
			return null;
		}

		private void headerClick(GridLayoutBase table, MouseButtons button, int clickedIndex)
		{
			// Headers are repainted synchronously first, so the glyph locations used by the hit
			// test below match the current scroll.
			gridPaintMode=GridPaintMode.ColumnHeader | GridPaintMode.RowHeader;

			this.Refresh();

			gridPaintMode=GridPaintMode.All;

			// A right click on an existing item shifts the point into header band coordinates,
			// picks the axis (swapping if the model swaps axes), finds the nested header under the
			// point and opens the context menu. When no header is found, no menu opens.
			if (button==MouseButtons.Right 
				&& 
				table.GetItems().Count>clickedIndex)
			{
				currentHeader=table.GetItems()[clickedIndex];

				if (Direction.Vertical==table.GetDirection())
				{
					// A Vertical layout is the column header band, whose item locations start
					// right of the row headers.
					dropPoint.X-=grid.RowHeadersWidth;
					dropAxis=ctrl.GetSwapAxes()?DataAxisType.DataAxisRows:DataAxisType.DataAxisColumns;
				}
				else
				{
					dropPoint.Y-=grid.ColumnHeadersHeight;
					dropAxis=ctrl.GetSwapAxes()?DataAxisType.DataAxisColumns:DataAxisType.DataAxisRows;
				}

				// locating the node using the coordinates as at first node can't be uppermost
				currentHeader=locateNodeHeaderByLocation(dropPoint,currentHeader);

				if (currentHeader==null)
					return;
				contextMenu.Show(this,dropPoint);
				return;
			}

			// A left click on a glyph toggles the member: collapsed drills down, expanded drills
			// up, and items with state None or clicks beside any glyph do nothing.
			if (button != MouseButtons.Left)
				return;

			if (clickedIndex >= table.GetItems().Count || clickedIndex < 0)
				return;

			HeaderItem clickedHeader = table.GetItems()[clickedIndex];
			// Glyph locations are recorded in painting coordinates, which match the grid click
			// point, so no shift is needed here.
			Point clickPoint = new Point(dropPoint.X, dropPoint.Y);
			clickedHeader = locateNodeHeader(clickPoint, clickedHeader);
			if (clickedHeader == null)
				return;

			if (clickedHeader.GetState() == HeaderState.None)
				return;

			if (clickedHeader.GetState() == HeaderState.Collapsed)
			{
				DrillDown(clickedHeader.GetTuple());
				return;
			}
			DrillUp(clickedHeader.GetTuple());
		}

		private void DrillDown(Dundas.Olap.Data.Tuple tuple)
		{
			// The model performs the drill and is expected to announce the change, which leads
			// back to RebuildGrid.
			ctrl.DrillDownMember(tuple);
		}

		private void DrillUp(Dundas.Olap.Data.Tuple tuple)
		{
			ctrl.DrillUpMember(tuple);
		}

		private void SortAndFilter_Click(object sender, EventArgs e)
		{
			// Edits the sorting and filtering of the axis chosen by the last header right click.
			// On OK it installs the new settings, tells the manager the axis changed and reloads
			// data.
			if (ctrl.GetOlapManager() != null)
			{
				AxisDescriptor axisDescriptor = ctrl.GetOlapManager().GetAxisDescriptor(dropAxis);
				if (axisDescriptor != null)
				{
					SortingAndFilteringEditor editor = new SortingAndFilteringEditor();
					editor.Initialize(OlapManager, axisDescriptor.SortingAndFiltering, dropAxis);
					if (editor.ShowDialog(this) == DialogResult.OK)
					{
						MemberSortingAndFiltering sortingAndFiltering = editor.GetChangedSortingAndFiltering();
						axisDescriptor.SortingAndFiltering = sortingAndFiltering;
						OlapManager.OnDataAxisDimensionsChanged(dropAxis);
						OlapManager.LoadData();
					}
				}
			}
		}

		private void AddDimension_Click(object sender, EventArgs e)
		{
			// dimCount becomes the axis's current dimension count, so the drop appends at the end.
			// Each choice goes through OnDragDrop as a synthetic drop and follows the same path as
			// dragging. A chosen measure is always dropped, followed by at most one of level,
			// dimension or named set, in that order of preference.
			CubeDimensionsBrowserForm browser = new CubeDimensionsBrowserForm(OlapManager, dropAxis);
			if (browser.ShowDialog(this) == DialogResult.OK)
			{
				dimCount = OlapManager.GetAxisDescriptor(dropAxis).Dimensions.Count;

				if (browser.SelectedMeasure != null)
				{
					DataObject data = new DataObject(browser.SelectedMeasure);
					OnDragDrop(new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.Copy));
				}

				if (browser.SelectedLevel != null)
				{
					DataObject data = new DataObject(browser.SelectedLevel);
					OnDragDrop(new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.Copy));
					return;
				}

				if (browser.SelectedDimension != null)
				{
					DataObject data = new DataObject(browser.SelectedDimension);
					OnDragDrop(new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.Copy));
					return;
				}

				if (browser.SelectedNamedSet != null)
				{
					DataObject data = new DataObject(browser.SelectedNamedSet);
					OnDragDrop(new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.Copy));
				}
			}
		}

		private void FindMeasuresAxis()
		{
			// Points dropAxis at the first axis, in enum order, that holds a dimension found by a
			// decoded name. dropAxis is left unchanged when none does.
			foreach (DataAxisType axis in Enum.GetValues(typeof(DataAxisType)))
			{
				AxisDescriptor axisDescriptor = OlapManager.GetAxisDescriptor(axis);
				DimensionDescriptor measures = axisDescriptor.Dimensions.FindByName(StringDecoder.Decode("ᒶᓎᓊᓜᓞᓛᓎᓜ"));
				if (null != measures)
				{
					dropAxis = axis;
					return;
				}
			}
		}

		private void miDrillUp_Click(object sender, EventArgs e)
		{
			// The level change is made on the descriptor, and only when DrillUpLevel reports a
			// change is the descriptor handed back to the manager for the axis.
			if (OlapManager!=null && currentHeader!=null)
			{
				DimensionDescriptor descriptor = getDescriptor(currentHeader);
				if (null==descriptor)
					return;

				if (descriptor.DrillUpLevel(OlapManager.GetDataSchema()))
				{
					ctrl.GetOlapManager().SetAxisDimensionDescriptor(this.dropAxis, descriptor);
				}
			}
		}

		private void miDrillDown_Click(object sender, EventArgs e)
		{
			// Same as drilling up, one level deeper.
			if (OlapManager!=null && currentHeader!=null)
			{
				DimensionDescriptor descriptor = getDescriptor(currentHeader);
				if (null==descriptor)
					return;

				if (descriptor.DrillDownLevel(OlapManager.GetDataSchema()))
				{
					ctrl.GetOlapManager().SetAxisDimensionDescriptor(this.dropAxis, descriptor);
				}
			}
		}

        private void miAddDimension_Click(object sender, EventArgs e)
        {
            AddDimension_Click(sender, e);
        }

		private void miRemove_Click(object sender, EventArgs e)
		{
			// Removes the dimension behind the right-clicked header from the manager's axes. A
			// header without a resolvable descriptor does nothing.
			if (ctrl.GetOlapManager()!=null && currentHeader!=null)
			{
				DimensionDescriptor descriptor = getDescriptor(currentHeader);

				if (descriptor != null)
				{
					ctrl.GetOlapManager().RemoveAxisDimensionDescriptor(descriptor);
				}
			}
		}

		private void miShowAllParentLevels_Click(object sender, EventArgs e)
		{	
			// Flips the descriptor's ShowAllParentLevels flag and reloads data so the axis is
			// queried again.
			if (ctrl.GetOlapManager()!=null && currentHeader!=null)
			{
				DimensionDescriptor descriptor = getDescriptor(currentHeader);

				if (descriptor != null)
				{
					descriptor.ShowAllParentLevels=!descriptor.ShowAllParentLevels;
					ctrl.GetOlapManager().LoadData();
				}
			}
		}

		private void miSortAndFilter2_Click(object sender, EventArgs e)
		{
			SortAndFilter_Click(sender, e);
		}

        private DimensionDescriptor getDescriptor(HeaderItem header)
        {
            // Finds the dimension of the last member in the header's tuple in the model's name
            // map, trying the unique name first and then the plain name. Returns null for a
            // missing or empty tuple or an unknown dimension.
            if (header.GetTuple() == null || header.GetTuple().Members.Count == 0)
            {
                return null;
            }
            Member tempMem = header.GetTuple().Members[currentHeader.GetTuple().Members.Count - 1];

            DimensionDescriptor reqdDim;
            if (!ctrl.GetDimensionsByName().TryGetValue(tempMem.ParentLevel.ParentHierarchy.ParentDimension.UniqueName, out reqdDim) &&
                !ctrl.GetDimensionsByName().TryGetValue(tempMem.ParentLevel.ParentHierarchy.ParentDimension.Name, out reqdDim))
            {
                return null;
            }
            return reqdDim;
        }

		private void UpdateContextMenu(object sender, EventArgs e)
		{
			// Recomputed on each popup from currentHeader and dropAxis, so the items always
			// reflect the header just right-clicked.
			if (ctrl.GetOlapManager() == null && currentHeader == null)
				return;

			// getting desired dimension descriptor
			DimensionDescriptor dim = getDescriptor(currentHeader);

			if (null == dim)
				return;

			// Remove is disabled for a dimension whose name matches the same decoded constant that
			// FindMeasuresAxis searches for.
			miRemove.Enabled = !(dim.DimensionName == StringDecoder.Decode("ᒶᓎᓊᓜᓞᓛᓎᓜ"));
			miDrillDown.Visible = !(dropAxis == DataAxisType.DataAxisSlicer);
			miDrillUp.Visible = !(dropAxis == DataAxisType.DataAxisSlicer);
			menuSeparator2.Visible = !(dropAxis == DataAxisType.DataAxisSlicer);
			// Sort and filter items and their separators are hidden on the slicer and when each
			// dimension on the axis matches that constant.
			miSortAndFilter.Visible = dropAxis != DataAxisType.DataAxisSlicer && !IsOnlyMeasuresOnDropAxis();
			miSortAndFilter2.Visible = dropAxis != DataAxisType.DataAxisSlicer && !IsOnlyMeasuresOnDropAxis();
			menuSeparator1.Visible = dropAxis != DataAxisType.DataAxisSlicer && !IsOnlyMeasuresOnDropAxis();
			menuSeparator4.Visible = dropAxis != DataAxisType.DataAxisSlicer && !IsOnlyMeasuresOnDropAxis();
			miShowAllParentLevels.Visible = dropAxis == DataAxisType.DataAxisColumns;
			menuSeparator3.Visible = dropAxis == DataAxisType.DataAxisColumns;

			if (dropAxis != DataAxisType.DataAxisSlicer &&
				dim != null)
			{
				CubeDataSchema schema = OlapManager.GetDataSchema();
				string drillDownLevel = string.Empty;
				string drillUpLevel = string.Empty;
				// The schema fills the unique names of the neighbouring levels. An empty name
				// means there is no level that way and disables the item.
				dim.GetPrevNextLevelNames(schema,
					true,
					ref drillDownLevel, ref drillUpLevel);
				miDrillDown.Enabled = (drillDownLevel.Length > 0);
				miDrillUp.Enabled = (drillUpLevel.Length > 0);

				// Unique names are turned into display names when the schema knows the level, and
				// kept as they are otherwise.
				Level v = (drillDownLevel.Length == 0 ? null : schema.FindLevelByUniqueName(drillDownLevel));
				Level h = (drillUpLevel.Length == 0 ? null : schema.FindLevelByUniqueName(drillUpLevel));
				if (v != null)
					drillDownLevel = v.ToString();
				if (h != null)
					drillUpLevel = h.ToString();
				// A found level name is wrapped on both sides in a decoded delimiter before going
				// into the template. An empty one leaves the placeholder empty.
				string drillUpText = drillUpLevel;
				if (drillUpText.Length > 0)
				{
					drillUpText = string.Concat(StringDecoder.Decode("ᒐ"), drillUpText, StringDecoder.Decode("ᒐ"));
				}
				string drillDownText = drillDownLevel;
				if (drillDownText.Length > 0)
				{
					drillDownText = string.Concat(StringDecoder.Decode("ᒐ"), drillDownText, StringDecoder.Decode("ᒐ"));
				}
				miDrillUp.Text = string.Format(drillUpTextFormat, drillUpText);
				miDrillDown.Text = string.Format(drillDownTextFormat, drillDownText);

                miShowAllParentLevels.Checked = dim.ShowAllParentLevels;
			}

			contextMenu.MenuItems.Add(StringDecoder.Decode("ᒽᓎᓜᓝ"));
			contextMenu.MenuItems.RemoveAt(contextMenu.MenuItems.Count - 1);
		}

		private bool IsOnlyMeasuresOnDropAxis()
		{
			// False without a manager. An axis with no dimensions gives true, because the loop
			// then finds nothing to reject.
			if (OlapManager == null)
			{
				return false;
			}
			foreach (DimensionDescriptor dimDescriptor in OlapManager.GetAxisDescriptor(dropAxis).Dimensions)
			{
				if (dimDescriptor.DimensionName != StringDecoder.Decode("ᒶᓎᓊᓜᓞᓛᓎᓜ"))
				{
					return false;
				}
			}
			return true;
		}

		private void ctxMenu_Popup(object sender, EventArgs e)
		{
			UpdateContextMenu(sender, e);
		}

		#endregion

		#region Drag 'n' Drop

		/// <summary>
		/// Rejects dropping on the title.
		/// </summary>
		protected override void OnDragOver(DragEventArgs drgevent)
		{
			// The point is converted from screen to client coordinates, and any point inside the
			// title band refuses the drop.
			if (this.PointToClient(new Point(drgevent.X, drgevent.Y)).Y < titleHeight)
			{// in title
				drgevent.Effect = DragDropEffects.None;
			}

			base.OnDragOver(drgevent);
		}

		/// <summary>
		/// called when dragged Dimension enters the control
		/// </summary>
		/// <param name="e">parameter containing dragging info.</param>
		protected override void OnDragEnter(DragEventArgs e)
		{
			// keep by default
			e.Effect = DragDropEffects.None;

            // Dimensions, levels and hierarchies copy. Measures copy unless dropAxis is the
            // slicer. Dragged descriptors move, except that one named as in FindMeasuresAxis is
            // refused on the slicer. Named sets copy unless the target is the slicer and the
            // manager allows only single slicer selection. Later checks override earlier ones, and
            // dropAxis is the one left by the previous action, since DefineDropArea runs only on
            // drop.
            if (OlapManager != null)
            {
                if (e.Data.GetDataPresent(typeof(Dimension)) ||
                    e.Data.GetDataPresent(typeof(Level)) ||
                    e.Data.GetDataPresent(typeof(Hierarchy)))
                {
                    e.Effect = DragDropEffects.Copy;
                }
                if (e.Data.GetDataPresent(typeof(Measure)) && dropAxis!=DataAxisType.DataAxisSlicer)
                {
                    e.Effect = DragDropEffects.Copy;
                }
                else if (e.Data.GetDataPresent(typeof(DimensionDescriptor)))
                {
                    DimensionDescriptor desc = (DimensionDescriptor)e.Data.GetData(typeof(DimensionDescriptor));
                    if (desc.DimensionName == StringDecoder.Decode("ᒶᓎᓊᓜᓞᓛᓎᓜ"))
                    {
                        e.Effect = (dropAxis != DataAxisType.DataAxisSlicer) ? DragDropEffects.Move : DragDropEffects.None;
                    }
                    else
                    {
                        e.Effect = DragDropEffects.Move;
                    }
                }

                if (e.Data.GetDataPresent(typeof(NamedSet)))
                {
                    if (dropAxis != DataAxisType.DataAxisSlicer ||
                        OlapManager.IsMultipleSlicerMemberSelectionAllowed())
                    {
                        e.Effect = DragDropEffects.Copy;
                    }
                }
            }
		}

		/// <summary>
		/// called when selected Dimension is dropped on the control
		/// </summary>
		/// <param name="e">parameter containing dropping info.</param>
		protected override void OnDragDrop(DragEventArgs e)
		{
			// The grid's scroll offsets are added before converting to client coordinates, so the
			// drop point is measured against the unscrolled layout. DefineDropArea then sets
			// dropAxis and dimCount from it.
			dropPoint = this.PointToClient(new Point(e.X+grid.HorizontalScrollingOffset,e.Y+grid.VerticalScrollingOffset));

			DefineDropArea();

			int dim = dimCount;
			bool isEmpty = (OlapManager.GetAxisDescriptor(dropAxis).Dimensions.Count == 0);
			if (null == OlapManager)
				return;

			// Measures are allowed to be added to empty control
			if (dim < 0 && !isEmpty)
				return;

			if (e.Data.GetDataPresent(typeof(Dimension)))
			{// if a dimension is being dropped
				Dimension currentDim = (Dimension)(e.Data.GetData(typeof(Dimension)));
				string levelName = String.Empty;

				Level defaultLevel = currentDim.GetDefaultLevel();
				if (defaultLevel != null)
				{
					// The default level is named by its unique name, or by its plain name when the
					// unique name is empty. A dimension without a default level is added with an
					// empty level name.
					levelName = ((defaultLevel.UniqueName.Length > 0) ? defaultLevel.UniqueName : defaultLevel.Name);
				}

				OlapManager.AddAxisDimensionDescriptor(dropAxis,
					new DimensionDescriptor(currentDim.Name, levelName),
					dim);
				return;
			}

			if (e.Data.GetDataPresent(typeof(Hierarchy)))
			{// if a hierarchy is being dropped
				Hierarchy h = (Hierarchy)e.Data.GetData(typeof(Hierarchy));
				if (h.ParentDimension != null)
				{
					string levelName = String.Empty;

					Level defaultLevel = h.GetDefaultLevel();
					if (defaultLevel != null)
					{
						levelName = ((defaultLevel.UniqueName.Length > 0) ? defaultLevel.UniqueName : defaultLevel.Name);
					}
					OlapManager.AddAxisDimensionDescriptor(dropAxis,
						new DimensionDescriptor(h.ParentDimension.Name, levelName),
						dim);
				}
				return;
			}

			if (e.Data.GetDataPresent(typeof(Level)))
			{// if a hierarchy level is being dropped
				Level l = (Level)e.Data.GetData(typeof(Level));
				OlapManager.AddAxisDimensionDescriptor(dropAxis,
					new DimensionDescriptor(l.ParentHierarchy.ParentDimension.Name,
					l.UniqueName.Length > 0 ? l.UniqueName : l.Name), dim);
				return;
			}

			if (e.Data.GetDataPresent(typeof(Measure)))
			{// if a measure is being dropped
				Measure column = (Measure)e.Data.GetData(typeof(Measure));
				// Measures are added as a descriptor named by the same decoded constant, holding
				// the dropped measure as its one member.
				DimensionDescriptor tmpDim = new DimensionDescriptor(StringDecoder.Decode("ᒶᓎᓊᓜᓞᓛᓎᓜ"));

				tmpDim.Members.Add(column.Name, column.UniqueName);
				if (DropArea.DataArea == dropArea || DropArea.EmptyCell == dropArea)
				{
					// measures go to the axis that already holds them
					FindMeasuresAxis();
				}

                OlapManager.AddAxisDimensionDescriptor(dropAxis, tmpDim, dim);
				return;
			}

			if (e.Data.GetDataPresent(typeof(NamedSet)))
			{// if a named set is being dropped
                NamedSet namedSet = (NamedSet)(e.Data.GetData(typeof(NamedSet)));
                DimensionDescriptor tmpDim = new DimensionDescriptor(string.Empty);
                tmpDim.NamedSetName = namedSet.Name;
                OlapManager.AddAxisDimensionDescriptor(dropAxis, tmpDim, dim);
				return;
			}

			if (e.Data.GetDataPresent(typeof(DimensionDescriptor)))
			{// if a dimension descriptor is being dropped
				DimensionDescriptor currentDim = (DimensionDescriptor)(e.Data.GetData(typeof(DimensionDescriptor)));
                // A descriptor dragged off the slicer, found by reference comparison, loses its
                // level and member selection before it lands on the new axis.
                foreach (DimensionDescriptor dimDescriptor in OlapManager.CurrentOlapReport.AxisDescriptorSlicer.Dimensions)
                {
                    if ((object)dimDescriptor == (object)currentDim)
                    {
                        currentDim.LevelName = string.Empty;
                        currentDim.Members.Clear();
                        break;
                    }
                }
				OlapManager.AddAxisDimensionDescriptor(dropAxis, currentDim, dim);
			}
		}

		private void grid_DragDrop(object sender, DragEventArgs e)
		{
			OnDragDrop(e);
		}

        private void grid_DragEnter(object sender, DragEventArgs e)
		{
			OnDragEnter(e);
		}

		/// <summary>
		/// Calculate where drop action is perfomed.
		/// </summary>
        private void DefineDropArea()
        {
            // The column band targets the columns axis, or rows when swapped, inserting at 0. The
            // row band targets rows, or columns when swapped, also at 0. The data area and corner
            // target rows, or columns when swapped, appending after the existing dimensions. A
            // drop on the title leaves both values unchanged.
            dropArea = GetActualDropArea();
            switch (dropArea)
            {
                case DropArea.ColumnHeader:
					// vertical swapping exchanges the 
					// meaning of row and column headers.
                    dropAxis = ctrl.GetSwapAxes() ? DataAxisType.DataAxisRows : DataAxisType.DataAxisColumns;
                    dimCount = 0;
                    break;
                case DropArea.DataArea:
                case DropArea.EmptyCell:
                    dropAxis = ctrl.GetSwapAxes() ? DataAxisType.DataAxisColumns : DataAxisType.DataAxisRows;
                    AxisDescriptor ad = OlapManager.GetAxisDescriptor(dropAxis);
                    dimCount = ad.Dimensions.Count;
                    break;
                case DropArea.RowHeader:
                    dropAxis = ctrl.GetSwapAxes() ? DataAxisType.DataAxisColumns : DataAxisType.DataAxisRows;
                    dimCount = 0;
                    break;
                default:
                    break;
            }
        }

        private DropArea GetActualDropArea()
        {
            // The comparisons are strict, so points exactly on a band edge fall through to
            // DataArea. Example with RowHeadersWidth 120, ColumnHeadersHeight 40 and a 20 px title
            // shown: (50,30) is EmptyCell, (200,30) ColumnHeader, (50,100) RowHeader and (200,100)
            // DataArea.
            int titleOffset = TitleVisible ? titleHeight : 0;

            if (dropPoint.Y < titleOffset)
            {
                return DropArea.Title;
            }

            if (dropPoint.X < grid.RowHeadersWidth &&
                dropPoint.Y < (grid.ColumnHeadersHeight + titleOffset))
            {// if drop in the empty cell that is in the left top corner of the grid.
                return DropArea.EmptyCell;
            }

            if (dropPoint.X > grid.RowHeadersWidth &&
                dropPoint.Y < (grid.ColumnHeadersHeight + titleOffset))
            {// if drop in the Column header place
                return DropArea.ColumnHeader;
            }

            if (dropPoint.X < grid.RowHeadersWidth &&
                dropPoint.Y > (grid.ColumnHeadersHeight + titleOffset))
            {// if drop in the Row header place
                return DropArea.RowHeader;
            }

            return DropArea.DataArea;
        }

		#endregion

        #region Print methods

		/// <include file='Docs.xml' path='Docs/OlapGrid/Member[@name="Print"]/*'/>
		public void Print()
		{
			// Prints from a hidden copy of this grid, which is disposed once the document has
			// printed.
			using (OlapGrid olapGrid = this.PreparePrintingGrid())
			{
				olapGrid.CreatePrintDocument().Print();
			}
		}

		/// <include file='Doc.xml' path='Docs/OlapGrid/PrintPaint/*'/> 
        public void PrintPaint(Graphics g, Rectangle position)
        {
            // Draws only the first page onto the given Graphics. The origin is moved to the
            // position, both the page and margin bounds are the position rectangle, and the
            // Graphics state is restored afterwards.
            System.Drawing.Drawing2D.GraphicsState save = g.Save();
            g.TranslateTransform(position.X, position.Y);
            PageSettings ps = new PageSettings();
            PrintPageEventArgs ev = 
				new PrintPageEventArgs(g, position, position, ps);

            using (OlapGrid olapGrid = this.PreparePrintingGrid())
            {
                olapGrid.pageNumber = 1;
                olapGrid.OnPrintPageEventHandler(this, ev);
            }
            g.Restore(save);
		}

        private OlapGrid PreparePrintingGrid()
        {
            // Builds a hidden grid that shares this grid's manager and style objects. isPrinting
            // is set before the refresh and rebuild, so both skip screen layout. Setting the
            // manager also registers the copy with it, and disposing the copy unregisters it.
            OlapGrid olapGrid = new OlapGrid();
            olapGrid.OlapManager = this.OlapManager;
            olapGrid.TotalsStyle = this.TotalsStyle;
            olapGrid.ColumnsHeaderStyle = this.ColumnsHeaderStyle;
            olapGrid.RowsHeaderStyle = this.RowsHeaderStyle;
            olapGrid.DataAreaStyle = this.DataAreaStyle;
            olapGrid.EmptyCellValue = this.EmptyCellValue;
            olapGrid.EnableMemberDrillDown = this.EnableMemberDrillDown;
            olapGrid.Font = this.Font;
            olapGrid.ForeColor = this.ForeColor;
            olapGrid.InterlacedRows = this.InterlacedRows;
            olapGrid.InterlacedRowsStyle = this.InterlacedRowsStyle;
            olapGrid.Orientation = this.Orientation;
            olapGrid.Padding = this.Padding;
            olapGrid.SetTitleStyle(this.GetTitleStyle());
            olapGrid.TitleText = this.TitleText;
			olapGrid.isPrinting = true;
            olapGrid.TitleVisible = this.TitleVisible;
            olapGrid.isAsync = false;
            olapGrid.ctrl.Refresh();
            olapGrid.RebuildGrid();
            // the shared styles lay out this grid again, not the printing grid that is disposed after printing
            ctrl.ApplyStyles(this);
            return olapGrid;
        }

		/// <include file='Docs.xml' path='Docs/OlapGrid/Member[@name="PrintPreview"]/*'/>
		public void PrintPreview()
		{
			using (OlapGrid olapGrid = this.PreparePrintingGrid())
			{
				PrintPreviewDialog previewDialog = new PrintPreviewDialog();
				previewDialog.Document = olapGrid.CreatePrintDocument();
				previewDialog.ShowDialog();
				previewDialog.Dispose();
			}
		}

		internal PrintDocument CreatePrintDocument()
		{
			PrintDocument printDoc = new PrintDocument();

			// The document is named after the title when it is visible, and after a decoded
			// default otherwise.
			if (TitleVisible)
			{
                printDoc.DocumentName = ctrl.GetDisplayTitle();
			}
			else
			{
				printDoc.DocumentName = StringDecoder.Decode("ᒰᓛᓒᓍ");
			}

			// Resetting the counter makes the first PrintPage call measure the table and lay out
			// the pages.
			pageNumber = 1;
			printDoc.PrintPage+=new PrintPageEventHandler(OnPrintPageEventHandler);
			return printDoc;
		}

        private void calculateValues(PrintPageEventArgs ev)
        {
            DataTable workTable = ctrl.ExportTable();
            // The font used for measuring is the one whose decoded sample character measures
            // widest among the data, interlaced and totals styles.
            Font dataArFont = ctrl.GetDataAreaStyle().Font;

            // found the maximum font size for each element
            SizeF sz = ev.Graphics.MeasureString(StringDecoder.Decode("ᓁ"), dataArFont);
            float cellHeight = sz.Width;
            if (cellHeight < ev.Graphics.MeasureString(StringDecoder.Decode("ᓁ"), ctrl.GetInterlacedRowsStyle().Font).Width)
            {
                dataArFont = ctrl.GetInterlacedRowsStyle().Font;
                SizeF sz2 = ev.Graphics.MeasureString(StringDecoder.Decode("ᓁ"), ctrl.GetInterlacedRowsStyle().Font);
                cellHeight = sz2.Width;
            }

            if (cellHeight < ev.Graphics.MeasureString(StringDecoder.Decode("ᓁ"), ctrl.GetTotalsStyle().Font).Width)
            {
                dataArFont = ctrl.GetTotalsStyle().Font;
            }

            // as the padding is maximal size per element
            OlapGridPadding padding = new OlapGridPadding(
                Math.Max(Math.Max(ctrl.GetDataAreaStyle().Padding.Left, ctrl.GetInterlacedRowsStyle().Padding.Left), ctrl.GetTotalsStyle().Padding.Left),
                Math.Max(Math.Max(ctrl.GetDataAreaStyle().Padding.Right, ctrl.GetInterlacedRowsStyle().Padding.Right), ctrl.GetTotalsStyle().Padding.Right),
                Math.Max(Math.Max(ctrl.GetDataAreaStyle().Padding.Top, ctrl.GetInterlacedRowsStyle().Padding.Top), ctrl.GetTotalsStyle().Padding.Top),
                Math.Max(Math.Max(ctrl.GetDataAreaStyle().Padding.Bottom, ctrl.GetInterlacedRowsStyle().Padding.Bottom), ctrl.GetTotalsStyle().Padding.Bottom));

            int cellBorderSize = ctrl.GetDataAreaStyle().BorderWidth;

            // Go over all data, remember the maximum height and width of the cells.
            for (int j = 0; j < workTable.Columns.Count; j++)
            {
                DataColumn workCol = workTable.Columns[j];
                float cellWidth = 0;
                for (int i = 0; i < workTable.Rows.Count; i++)
                {
                    DataRow workRow = workTable.Rows[i];
                    object value = GetFormattedValue(workRow.ItemArray[j] as string);
                    SizeF szMeasured = default(SizeF);
                    if (value is string)
                    {
                        szMeasured = ev.Graphics.MeasureString((string)value, dataArFont == null ? this.Font : dataArFont);
                    }
                    else if (value is Bitmap)
                    {
                        szMeasured.Height = ((Bitmap)value).Height;
                        szMeasured.Width = ((Bitmap)value).Width;
                        ((Bitmap)value).Dispose();
                    }

                    // cell borders + cell padding
                    szMeasured.Width += cellBorderSize * 2 + padding.Left + padding.Right;
                    szMeasured.Height += cellBorderSize * 2 + padding.Top + padding.Bottom;

                    // RowError holds the row's largest height so far as text, carried from column
                    // to column. Text that is not a number counts as 0.
                    int oldHeight = 0;
                    if (!int.TryParse(workRow.RowError, out oldHeight))
                    {
                        oldHeight = 0;
                    }

                    oldHeight = (int)Math.Max(oldHeight, szMeasured.Height);
                    workRow.RowError = string.Format(StringDecoder.Decode("ᓤᒙᓦ"), oldHeight);

                    cellWidth = Math.Max(cellWidth, szMeasured.Width);
                }
                // The column's largest width is stored as a float under a decoded key, which
                // GetColumnWidth and DrawGrid read back.
                workCol.ExtendedProperties[StringDecoder.Decode("ᓀᓒᓍᓝᓑ")] = cellWidth;
            }

            // Header coordinates are recomputed with the printer Graphics, so header sizes match
            // the printed fonts.
            ctrl.GetColumnHeaders().CalcCoords(ev.Graphics);
            ctrl.GetRowHeaders().CalcCoords(ev.Graphics);
        }

        private void OnPrintPageEventHandler(object sender, PrintPageEventArgs ev)
		{
			// Each page draws the current window of the table plus the page number. After each
			// page the window moves right while columns remain, and otherwise back to the left
			// edge and down. After the last page all paging state is reset.
			ev.Graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
			ev.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
			ev.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
			ev.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
			isPrinting = true;
            Size printTitleSize = getTitleSize(ev.Graphics).ToSize();
			// Page 1 measures the table, sets the full extent and the first window, draws the
			// title and measures the footer.
			if (1 == pageNumber)
			{
                this.calculateValues(ev);
				//Initializing all variables for smart printing...
				Rectangle marginBounds = ev.MarginBounds;
                int titleWidth = marginBounds.Right - ev.MarginBounds.Left;
                int tableWidth = ctrl.GetRowHeaders().GetTotalWidth() + ctrl.GetColumnHeaders().GetTotalWidth();

				// The table is treated as at least as wide as the margins, so a narrow table
				// finishes its horizontal pass on the first page.
				tableWidth = tableWidth < ev.MarginBounds.Width ? ev.MarginBounds.Width : tableWidth;

                // The full height is all row and column header heights plus the title and one
                // pixel.
                printBounds = new Rectangle(0, 0, tableWidth, ctrl.GetRowHeaders().GetTotalHeight() + ctrl.GetColumnHeaders().GetTotalHeight() + printTitleSize.Height + 1);

                dataBounds = new Rectangle(0, 0, ev.MarginBounds.Width, ev.MarginBounds.Height);

                this.DrawTitle(ev.Graphics, printTitleSize, new Point(ev.MarginBounds.X, ev.MarginBounds.Y), titleWidth);

				columnHeadersPrinted = false;
				rowHeadersPrinted = false;

				Size pageNumbersBoundsSize = ev.Graphics.MeasureString(StringDecoder.Decode("ᒹᓊᓐᓎᒉᒚ"), this.Font).ToSize();

				pageNumbersBounds = new Rectangle(
					ev.MarginBounds.X, 
					ev.MarginBounds.Y+ev.MarginBounds.Height-pageNumbersBoundsSize.Height, 
					ev.MarginBounds.Width, pageNumbersBoundsSize.Height);
			}

			Rectangle printArea = new Rectangle(ev.MarginBounds.Location, ev.MarginBounds.Size);

			// The page number footer is taken off the bottom of the print area.
			printArea.Height-=pageNumbersBounds.Height;

			// Only page 1 shifts the grid below the title.
			ev.HasMorePages = this.DrawGrid(
                ev.Graphics, 
                printArea, 
                1 == pageNumber ?
				printTitleSize.Height : 0 
				);

			this.DrawPageNumbers(ev.Graphics);

			pageNumber++;

			// Columns are paged before rows: the window moves right until it covers the full
			// width, then returns to the left edge one page lower.
			if (dataBounds.Right < printBounds.Width)
			{
				dataBounds.Offset(horizontalOffset, 0);
				return;
			}

			if (dataBounds.Bottom < printBounds.Height)
			{
				dataBounds.Offset(-dataBounds.X, verticalOffset);
				return;
			}

			if (!ev.HasMorePages)
			{
				// Restore default values
				pageNumber = 1;
				columnHeadersPrinted = false;
				rowHeadersPrinted = false;
				prevYLocation = 0;
				prevXLocation = 0;
				printStartRow = 0;
				printStartColumn = 0;
				isPrinting = false;
			}
		}

		private bool DrawGrid(Graphics graphics, Rectangle printArea, int titleYPosition)
		{
			// Paints rows from printStartRow and columns from printStartColumn until a cell would
			// cross the window. Returns true when anything was cut off, so more pages follow.
			RectangleF currentClip = graphics.ClipBounds;
			graphics.SetClip(printArea);

			DataTable workTable = ctrl.ExportTable();
			// Data starts right of and below the headers while the window still overlaps them, and
			// 1 px in otherwise.
			Point indentPoint = new Point(
                dataBounds.X > ctrl.GetRowHeaders().GetTotalWidth() ?
                1 : ctrl.GetRowHeaders().GetTotalWidth()+1,
                dataBounds.Y > ctrl.GetColumnHeaders().GetTotalHeight() + titleYPosition ?
				1 : ctrl.GetColumnHeaders().GetTotalHeight() + 1);

            Point location = 
                new Point(printArea.Left + indentPoint.X, titleYPosition + printArea.Top);

			Point position = new Point(printArea.Left, titleYPosition + printArea.Top + indentPoint.Y);

			Point workPoint = new Point(location.X + 1, position.Y + 1);

			Point currentTextPosition = new Point(workPoint.X, workPoint.Y);

			// Header chains are shifted back by what earlier pages printed, so they line up with
			// the data on this page.
			location.Offset(-prevXLocation, 0);
			position.Offset(0, -prevYLocation);

			int firstRow = printStartRow;
			int firstColumn = printStartColumn;
			int currentX = prevXLocation;
			int currentY = prevYLocation;

			bool rowsOverflow = false;
			bool columnsOverflow = false;
			verticalOffset = 0;

			for (int rowNumber = firstRow; rowNumber < workTable.Rows.Count; rowNumber++)
			{
				currentX = prevXLocation;
				DataRow workRow = workTable.Rows[rowNumber];
				bool alternateRow = ctrl.IsAlternateRow(rowNumber);
				bool totalsRow = false;
				int calculatedHeight = 0;
				// The row height is the measured height, raised to its header item's height if
				// that is taller.
				int.TryParse(workRow.RowError, out calculatedHeight);

				if (rowNumber < ctrl.GetRowHeaders().GetItems().Count)
				{
					HeaderItem nodeRow = ctrl.GetRowHeaders().GetItems()[rowNumber];
					totalsRow = nodeRow.GetItemType() == HeaderItemType.Total;
					calculatedHeight = Math.Max(calculatedHeight, nodeRow.GetSize().Height);

					// Row headers are painted only while the window still covers the row header
					// band, clipped to exclude the column header band and the title.
					if (!rowHeadersPrinted && dataBounds.X < ctrl.GetRowHeaders().GetTotalWidth())
					{
						Rectangle rect = new Rectangle(
							printArea.X,
							printArea.Y + indentPoint.Y + titleYPosition,
							printArea.Width,
							printArea.Height - (indentPoint.Y + titleYPosition));
						graphics.SetClip(rect);

						this.PaintHeaderChain(rowNumber, ctrl.GetRowHeaders(), graphics, position);

						graphics.SetClip(printArea);
					}
				}

				bool totalsCell = false;
				for(int colNumber = firstColumn; colNumber < workTable.Columns.Count; colNumber++)
				{
                    object value = GetFormattedValue(workRow[colNumber] as string);

                    OlapGridElementStyle cellStyle = new OlapGridElementStyle();

					float calculatedWidth = (float)workTable.Columns[colNumber].ExtendedProperties[StringDecoder.Decode("ᓀᓒᓍᓝᓑ")];
					horizontalOffset += (int)calculatedWidth;

                    if (colNumber < ctrl.GetColumnHeaders().GetItems().Count)
                    {
                        HeaderItem nodeColumn = ctrl.GetColumnHeaders().GetItems()[colNumber];
                        totalsCell = totalsRow | nodeColumn.GetItemType() == HeaderItemType.Total;

                        calculatedWidth = Math.Max(calculatedWidth, nodeColumn.GetSize().Width);

                        // Column headers are painted only while the window still covers the column
                        // header band, clipped to exclude the row header band.
                        if (!columnHeadersPrinted && dataBounds.Y < ctrl.GetColumnHeaders().GetTotalHeight() + titleYPosition)
                        {
                            Rectangle rect = new Rectangle(
                                printArea.X + indentPoint.X,
					            printArea.Y + titleYPosition,
					            printArea.Width - indentPoint.X,
					            printArea.Height - titleYPosition);

							graphics.SetClip(rect);

							this.PaintHeaderChain(colNumber, ctrl.GetColumnHeaders(), graphics, location);

							graphics.SetClip(printArea);
						}
                    }

					// Alternate totals cells use the totals style with the interlaced back color.
					// Other alternate cells use the interlaced style, other totals cells the
					// totals style, and all remaining cells the data area style.
					if (alternateRow)
					{
						if (totalsCell)
						{
							cellStyle.CopyFrom(ctrl.GetTotalsStyle());
							cellStyle.BackColor = ctrl.GetInterlacedRowsStyle().BackColor;
						}
						else
						{
							cellStyle.CopyFrom(ctrl.GetInterlacedRowsStyle());
						}
					}
					else if (totalsCell)
					{
						cellStyle.CopyFrom(ctrl.GetTotalsStyle());
					}
					else
					{
						cellStyle.CopyFrom(ctrl.GetDataAreaStyle());
					}

					Size calculatedSize = new Size(
							(int)Math.Ceiling(calculatedWidth),
							calculatedHeight
							);

                    this.prepareHelperDataForPainting(cellStyle);

					DataCellPaintEventArgs de = new DataCellPaintEventArgs();
                    de.categoryTuple = ctrl.GetRowTuple(rowNumber);
                    de.seriesTupleValue = ctrl.GetColumnTuple(colNumber);
					de.rowNumber = rowNumber;
					de.columnNumber = colNumber;

					// Handlers see the tuples and indices of each printed cell. A handled cell is
					// not drawn, and the helper objects are freed either way.
					this.DataCellPaintInvoke(de);
					if (!de.Handled)
					{
						this.ApplyCellPaintOverrides(de);
						if (value is string)
						{
							this.paintSingleCell(graphics, (string)value, calculatedSize, cellStyle, currentTextPosition, null, null);
						}
						else if (value is Bitmap)
						{
							this.paintSingleCell(graphics, (Bitmap)value, calculatedSize, cellStyle, currentTextPosition, null, null);
							((Bitmap)value).Dispose();
						}
						this.UnprepareHelperDataAfterPainting();
					}
					this.DisposeHelperData();

					// A cell that would cross the right edge is still drawn, clipped, and becomes
					// the first column of the next page.
					if (currentTextPosition.X + calculatedWidth > dataBounds.Width + printArea.X)
					{
						columnsOverflow = true;
						printStartColumn = colNumber;
						break;
					}

					currentX += (int)Math.Ceiling(calculatedWidth);
					currentTextPosition.X += (int)Math.Ceiling(calculatedWidth);
				}

				currentTextPosition.X = workPoint.X;

				// A row that would cross the bottom edge is drawn clipped and becomes the first
				// row of the next downward page. When columns also overflowed, the start row is
				// kept, so the next page to the right repeats the same rows.
				if (currentTextPosition.Y + calculatedHeight > dataBounds.Height + printArea.Y)
				{
					rowsOverflow = true;
					if (columnsOverflow)
					{
						break;
					}
					printStartRow = rowNumber;
					printStartColumn = 0;
					prevXLocation = 0;
					break;
				}

				verticalOffset += calculatedHeight;
				currentY += calculatedHeight;
				currentTextPosition.Y += calculatedHeight;
			}

			bool isLongTable = rowsOverflow | columnsOverflow;
			columnHeadersPrinted = !columnsOverflow;
			rowHeadersPrinted = !rowsOverflow;
			// The next horizontal step is the width printed on this page plus the header indent.
			// The vertical step is fixed only once a row band has finished all its columns.
			horizontalOffset = currentX - prevXLocation + indentPoint.X;
			if (!columnsOverflow)
			{
				verticalOffset = currentY - prevYLocation + indentPoint.Y;
				prevYLocation = currentY;
			}
			prevXLocation = currentX;

			graphics.SetClip(currentClip);
			
			return isLongTable;
		}

		private void DrawPageNumbers(Graphics graphics)
		{
			// The page number is written with a decoded format string in black, in the footer
			// strip measured on page 1.
			string numbers = String.Format(StringDecoder.Decode("ᒹᓊᓐᓎᒣᓤᒙᓦ"), pageNumber);

			using (Brush textBrush = new SolidBrush(Color.Black))
			{
				graphics.DrawString(numbers, this.Font, textBrush, new RectangleF(
					pageNumbersBounds.X, pageNumbersBounds.Y, 
					pageNumbersBounds.Width, pageNumbersBounds.Height));
			}
		}

        #endregion

		#region Clipboard

		internal void CopyOnRequest(string commandName)
		{
			// The command name is not used, and every command copies the whole grid.
			Copy();
		}

		/// <summary>
		/// Copies the grid content to the clipboard as spreadsheet XML, CSV and plain text.
		/// </summary>
		public void Copy()
		{
			// Passing true keeps the data on the clipboard after the application exits.
			Clipboard.SetDataObject(CreateDataObject(), true);
		}

		private DataObject CreateDataObject()
		{
			// The same grid goes on the clipboard in three formats, so each target can pick the
			// one it reads.
			DataObject data = new DataObject();
			AddXmlSpreadsheet(ref data);
			AddDelimitedText(ref data, DataFormats.CommaSeparatedValue);
			AddDelimitedText(ref data, DataFormats.Text);
			return data;
		}

		private string GetCellText(object value)
		{
			// Image cells give empty text, and their temporary Bitmap is disposed.
			object formatted = GetFormattedValue(value as string);
			string text = string.Empty;
			if (formatted is Bitmap)
			{
				((Bitmap)formatted).Dispose();
			}
			else
			{
				text = formatted as string;
			}
			return text;
		}

		private void AddXmlSpreadsheet(ref DataObject data)
		{
			StringBuilder xml = new StringBuilder();
			// Writes a decoded spreadsheet XML prologue and styles, then one row per column header
			// level and one per data row, with the row header items followed by the values. Item
			// and cell texts are escaped with SecurityElement.Escape.
			xml.Append(StringDecoder.Decode("ᒥᒨᓡᓖᓕᒉᓟᓎᓛᓜᓒᓘᓗᒦᒋᒚᒗᒙᒋᒨᒧ") + Environment.NewLine);
			xml.Append(StringDecoder.Decode("ᒥᓀᓘᓛᓔᓋᓘᓘᓔᒉᓡᓖᓕᓗᓜᒦᒋᓞᓛᓗᒣᓜᓌᓑᓎᓖᓊᓜᒖᓖᓒᓌᓛᓘᓜᓘᓏᓝᒖᓌᓘᓖᒣᓘᓏᓏᓒᓌᓎᒣᓜᓙᓛᓎᓊᓍᓜᓑᓎᓎᓝᒋ") + Environment.NewLine);
			xml.Append(StringDecoder.Decode("ᒉᓡᓖᓕᓗᓜᒣᓘᒦᒋᓞᓛᓗᒣᓜᓌᓑᓎᓖᓊᓜᒖᓖᓒᓌᓛᓘᓜᓘᓏᓝᒖᓌᓘᓖᒣᓘᓏᓏᓒᓌᓎᒣᓘᓏᓏᓒᓌᓎᒋ") + Environment.NewLine);
			xml.Append(StringDecoder.Decode("ᒉᓡᓖᓕᓗᓜᒣᓡᒦᒋᓞᓛᓗᒣᓜᓌᓑᓎᓖᓊᓜᒖᓖᓒᓌᓛᓘᓜᓘᓏᓝᒖᓌᓘᓖᒣᓘᓏᓏᓒᓌᓎᒣᓎᓡᓌᓎᓕᒋ") + Environment.NewLine);
			xml.Append(StringDecoder.Decode("ᒉᓡᓖᓕᓗᓜᒣᓜᓜᒦᒋᓞᓛᓗᒣᓜᓌᓑᓎᓖᓊᓜᒖᓖᓒᓌᓛᓘᓜᓘᓏᓝᒖᓌᓘᓖᒣᓘᓏᓏᓒᓌᓎᒣᓜᓙᓛᓎᓊᓍᓜᓑᓎᓎᓝᒋ") + Environment.NewLine);
			xml.Append(StringDecoder.Decode("ᒉᓡᓖᓕᓗᓜᒣᓑᓝᓖᓕᒦᒋᓑᓝᓝᓙᒣᒘᒘᓠᓠᓠᒗᓠᒜᒗᓘᓛᓐᒘᒽᒻᒘᒻᒮᒬᒖᓑᓝᓖᓕᒝᒙᒋᒧ") + Environment.NewLine);
			xml.Append(StringDecoder.Decode("ᒉᒥᒼᓝᓢᓕᓎᓜᒧ") + Environment.NewLine);
			xml.Append(StringDecoder.Decode("ᒉᒉᒥᒼᓝᓢᓕᓎᒉᓜᓜᒣᒲᒭᒦᒋᒭᓎᓏᓊᓞᓕᓝᒋᒉᓜᓜᒣᒷᓊᓖᓎᒦᒋᒷᓘᓛᓖᓊᓕᒋᒧ") + Environment.NewLine);
			xml.Append(StringDecoder.Decode("ᒉᒉᒉᒥᒪᓕᓒᓐᓗᓖᓎᓗᓝᒉᓜᓜᒣᒿᓎᓛᓝᓒᓌᓊᓕᒦᒋᒬᓎᓗᓝᓎᓛᒋᒘᒧ") + Environment.NewLine);
			xml.Append(StringDecoder.Decode("ᒉᒉᒉᒥᒫᓘᓛᓍᓎᓛᓜᒧ") + Environment.NewLine);
			xml.Append(StringDecoder.Decode("ᒉᒉᒉᒉᒥᒫᓘᓛᓍᓎᓛᒉᓜᓜᒣᒹᓘᓜᓒᓝᓒᓘᓗᒦᒋᒵᓎᓏᓝᒋᒉᓜᓜᒣᒵᓒᓗᓎᒼᓝᓢᓕᓎᒦᒋᒬᓘᓗᓝᓒᓗᓞᓘᓞᓜᒋᒉᓜᓜᒣᓀᓎᓒᓐᓑᓝᒦᒋᒛᒋᒉᒘᒧ") + Environment.NewLine);
			xml.Append(StringDecoder.Decode("ᒉᒉᒉᒉᒥᒫᓘᓛᓍᓎᓛᒉᓜᓜᒣᒹᓘᓜᓒᓝᓒᓘᓗᒦᒋᒽᓘᓙᒋᒉᓜᓜᒣᒵᓒᓗᓎᒼᓝᓢᓕᓎᒦᒋᒬᓘᓗᓝᓒᓗᓞᓘᓞᓜᒋᒉᓜᓜᒣᓀᓎᓒᓐᓑᓝᒦᒋᒛᒋᒉᒘᒧ") + Environment.NewLine);
			xml.Append(StringDecoder.Decode("ᒉᒉᒉᒉᒥᒫᓘᓛᓍᓎᓛᒉᓜᓜᒣᒹᓘᓜᓒᓝᓒᓘᓗᒦᒋᒻᓒᓐᓑᓝᒋᒉᓜᓜᒣᒵᓒᓗᓎᒼᓝᓢᓕᓎᒦᒋᒬᓘᓗᓝᓒᓗᓞᓘᓞᓜᒋᒉᓜᓜᒣᓀᓎᓒᓐᓑᓝᒦᒋᒛᒋᒉᒘᒧ") + Environment.NewLine);
			xml.Append(StringDecoder.Decode("ᒉᒉᒉᒉᒥᒫᓘᓛᓍᓎᓛᒉᓜᓜᒣᒹᓘᓜᓒᓝᓒᓘᓗᒦᒋᒫᓘᓝᓝᓘᓖᒋᒉᓜᓜᒣᒵᓒᓗᓎᒼᓝᓢᓕᓎᒦᒋᒬᓘᓗᓝᓒᓗᓞᓘᓞᓜᒋᒉᓜᓜᒣᓀᓎᓒᓐᓑᓝᒦᒋᒛᒋᒉᒘᒧ") + Environment.NewLine);
			xml.Append(StringDecoder.Decode("ᒉᒉᒉᒥᒘᒫᓘᓛᓍᓎᓛᓜᒧ") + Environment.NewLine);
			xml.Append(StringDecoder.Decode("ᒉᒉᒥᒘᒼᓝᓢᓕᓎᒧ") + Environment.NewLine);
			xml.Append(StringDecoder.Decode("ᒉᒥᒘᒼᓝᓢᓕᓎᓜᒧ") + Environment.NewLine);
			xml.Append(StringDecoder.Decode("ᒉᒥᓀᓘᓛᓔᓜᓑᓎᓎᓝᒉᓜᓜᒣᒷᓊᓖᓎᒦᒋᒼᓑᓎᓎᓝᒚᒋᒧ") + Environment.NewLine);
			xml.Append(StringDecoder.Decode("ᒉᒉᒥᒽᓊᓋᓕᓎᒧ") + Environment.NewLine);

			if (ctrl.ExportTable().Rows.Count > 0)
			{
				List<HeaderGroup> columnGroups = ctrl.GetColumnHeaders().GetGroups();
				List<HeaderGroup> rowGroups = ctrl.GetRowHeaders().GetGroups();

				for (int level = 0; level < columnGroups.Count; level++)
				{
					xml.Append(StringDecoder.Decode("ᒉᒉᒉᒥᒻᓘᓠᒧ") + Environment.NewLine);
					// The leading cell of each header row takes one less than the row group count
					// as its argument.
					xml.AppendFormat(StringDecoder.Decode("ᒉᒉᒉᒉᒥᒬᓎᓕᓕᒉᓜᓜᒣᒲᓗᓍᓎᓡᒦᒋᒚᒋᒉᓜᓜᒣᒶᓎᓛᓐᓎᒪᓌᓛᓘᓜᓜᒦᒋᓤᒙᓦᒋᒧᒥᒭᓊᓝᓊᒉᓜᓜᒣᒽᓢᓙᓎᒦᒋᒼᓝᓛᓒᓗᓐᒋᒧᒥᒘᒭᓊᓝᓊᒧᒥᒘᒬᓎᓕᓕᒧ") + Environment.NewLine, rowGroups.Count - 1);

					int position = 0;
					for (int index = 0; index < columnGroups[level].GetItems().Count; index++)
					{
						HeaderItem item = columnGroups[level].GetItems()[index];
						// Each item's position is the index just past its columns, that is start
						// plus span. Example: with 2 row groups, the first top-level item starts
						// at 3 and, spanning 3 columns, stores position 6, where the next
						// top-level item starts.
						int cellIndex = rowGroups.Count + 1;
						if (index == 0)
						{
							if (level == 0)
							{
								item.SetPosition(item.GetSpan() + rowGroups.Count + 1);
							}
							else
							{
								HeaderItem parent = item.GetParent();
								if (parent != null)
								{
									// A lower-level item starts at the position of its parent's
									// predecessor plus its own index among the parent's children.
									// Under the first parent, the first child starts after the row
									// header columns and later children start at their previous
									// sibling's position.
									int parentIndex = columnGroups[level - 1].GetItems().IndexOf(parent);
									if (parentIndex > 0)
									{
										HeaderItem previous = columnGroups[level - 1].GetItems()[parentIndex - 1];
										position = previous.GetPosition() + parent.GetChildren().IndexOf(item);
									}
									else
									{
										position = rowGroups.Count + 1;
									}
									cellIndex = position;
									item.SetPosition(position + item.GetSpan());
								}
							}
						}
						else
						{
							item.SetPosition(0);
							if (level != 0)
							{
								HeaderItem parent = item.GetParent();
								if (parent != null)
								{
									int parentIndex = columnGroups[level - 1].GetItems().IndexOf(parent);
									if (parentIndex > 0)
									{
										HeaderItem previous = columnGroups[level - 1].GetItems()[parentIndex - 1];
										position = previous.GetPosition() + parent.GetChildren().IndexOf(item);
									}
									else
									{
										position = columnGroups[level].GetItems()[index - 1].GetPosition();
									}
									cellIndex = position;
									item.SetPosition(position + item.GetSpan());
								}
							}
							else
							{
								position = columnGroups[level].GetItems()[index - 1].GetPosition();
								cellIndex = position;
								item.SetPosition(position + item.GetSpan());
							}
						}

						// Leaf items take mergeDown as the number of header levels below them. The
						// second format argument is one less than the item's child count, or 0 for
						// leaves.
						int mergeDown = 0;
						if (item.GetChildren().Count == 0)
						{
							mergeDown = columnGroups.Count - level - 1;
						}
						string cell = string.Format(StringDecoder.Decode("ᒉᒉᒉᒉᒥᒬᓎᓕᓕᒉᓜᓜᒣᒲᓗᓍᓎᓡᒦᒋᓤᒙᓦᒋᒉᓜᓜᒣᒶᓎᓛᓐᓎᒪᓌᓛᓘᓜᓜᒦᒋᓤᒚᓦᒋᒉᓜᓜᒣᒶᓎᓛᓐᓎᒭᓘᓠᓗᒦᒋᓤᒛᓦᒋᒧᒥᒭᓊᓝᓊᒉᓜᓜᒣᒽᓢᓙᓎᒦᒋᒼᓝᓛᓒᓗᓐᒋᒧᓤᒜᓦᒥᒘᒭᓊᓝᓊᒧᒥᒘᒬᓎᓕᓕᒧ"),
							cellIndex.ToString(CultureInfo.InvariantCulture),
							item.GetChildren().Count == 0 ? 0 : item.GetChildren().Count - 1,
							mergeDown,
							SecurityElement.Escape(item.ToString()));
						xml.Append(cell);
						xml.Append(Environment.NewLine);
					}
					xml.Append(StringDecoder.Decode("ᒉᒉᒉᒥᒘᒻᓘᓠᒧ") + Environment.NewLine);
				}

				for (int rowIndex = 0; rowIndex < ctrl.ExportTable().Rows.Count; rowIndex++)
				{
					xml.Append(StringDecoder.Decode("ᒉᒉᒉᒥᒻᓘᓠᒧ") + Environment.NewLine);
					// Each row header item's level is its group index plus one, or 0 if it is in
					// no group. Leaves get mergeAcross as the levels to their right, and parents
					// get mergeDown as their child count minus one.
					for (int index = 0; index < ctrl.GetRowHeaders().GetRowItems()[rowIndex].Count; index++)
					{
						HeaderItem rowItem = ctrl.GetRowHeaders().GetRowItems()[rowIndex][index];
						int level = 0;
						for (int groupIndex = 0; groupIndex < rowGroups.Count; groupIndex++)
						{
							if (rowGroups[groupIndex].GetItems().IndexOf(rowItem) > -1)
							{
								level = groupIndex + 1;
								break;
							}
						}

						int mergeDown;
						int mergeAcross;
						if (rowItem.GetChildren().Count > 0)
						{
							mergeDown = rowItem.GetChildren().Count - 1;
							mergeAcross = 0;
						}
						else
						{
							mergeDown = 0;
							mergeAcross = rowGroups.Count - level;
						}
						string cell = string.Format(StringDecoder.Decode("ᒉᒉᒉᒉᒥᒬᓎᓕᓕᒉᓜᓜᒣᒲᓗᓍᓎᓡᒦᒋᓤᒙᓦᒋᒉᓜᓜᒣᒶᓎᓛᓐᓎᒪᓌᓛᓘᓜᓜᒦᒋᓤᒚᓦᒋᒉᓜᓜᒣᒶᓎᓛᓐᓎᒭᓘᓠᓗᒦᒋᓤᒛᓦᒋᒧᒥᒭᓊᓝᓊᒉᓜᓜᒣᒽᓢᓙᓎᒦᒋᒼᓝᓛᓒᓗᓐᒋᒧᓤᒜᓦᒥᒘᒭᓊᓝᓊᒧᒥᒘᒬᓎᓕᓕᒧ"),
							level,
							mergeAcross.ToString(CultureInfo.InvariantCulture),
							mergeDown.ToString(CultureInfo.InvariantCulture),
							SecurityElement.Escape(rowItem.ToString()));
						xml.Append(cell);
						xml.Append(Environment.NewLine);
					}

					// Value cells sit right after the row header columns, at index rowGroups.Count
					// + columnIndex + 1, with a decoded data type.
					for (int columnIndex = 0; columnIndex < ctrl.GetColumnHeaders().GetItems().Count; columnIndex++)
					{
						object value = ctrl.ExportTable().Rows[rowIndex].ItemArray[columnIndex];
						string dataType = StringDecoder.Decode("ᒼᓝᓛᓒᓗᓐ");
						string text = GetCellText(value);
						string cell = string.Format(StringDecoder.Decode("ᒉᒉᒉᒉᒥᒬᓎᓕᓕᒉᓜᓜᒣᒲᓗᓍᓎᓡᒦᒋᓤᒙᓦᒋᒧᒥᒭᓊᓝᓊᒉᓜᓜᒣᒽᓢᓙᓎᒦᒋᓤᒛᓦᒋᒧᓤᒚᓦᒥᒘᒭᓊᓝᓊᒧᒥᒘᒬᓎᓕᓕᒧ"),
							rowGroups.Count + columnIndex + 1, SecurityElement.Escape(text), dataType);
						xml.Append(cell);
						xml.Append(Environment.NewLine);
					}
					xml.Append(StringDecoder.Decode("ᒉᒉᒉᒥᒘᒻᓘᓠᒧ") + Environment.NewLine);
				}
			}

			xml.Append(StringDecoder.Decode("ᒉᒉᒥᒘᒽᓊᓋᓕᓎᒧ") + Environment.NewLine);
			xml.Append(StringDecoder.Decode("ᒉᒥᒘᓀᓘᓛᓔᓜᓑᓎᓎᓝᒧ") + Environment.NewLine);
			xml.Append(StringDecoder.Decode("ᒥᒘᓀᓘᓛᓔᓋᓘᓘᓔᒧ") + Environment.NewLine);

			// The XML goes on the clipboard as UTF-8 bytes in a memory stream, under a decoded
			// format name.
			byte[] bytes = Encoding.UTF8.GetBytes(xml.ToString());
			System.IO.MemoryStream stream = new System.IO.MemoryStream(bytes);
			data.SetData(StringDecoder.Decode("ᓁᒶᒵᒉᒼᓙᓛᓎᓊᓍᓜᓑᓎᓎᓝ"), stream);
		}

		private string Repeat(char symbol, int count)
		{
			return new string(symbol, count);
		}

		// A text that holds the separator, a quote or a line break is quoted, as CSV quotes it.
		private string Quote(string text, char separator)
		{
			// Null passes through unchanged. Example: a,b becomes "a,b", and say "x" becomes "say
			// ""x""".
			if (text == null || text.IndexOfAny(new char[] { separator, '"', '\r', '\n' }) < 0)
			{
				return text;
			}
			return '"' + text.Replace("\"", "\"\"") + '"';
		}

		private void AddDelimitedText(ref DataObject data, string format)
		{
			// Only CSV and plain text are accepted, and any other format throws.
			if (format != DataFormats.CommaSeparatedValue && format != DataFormats.Text)
			{
				throw new ArgumentException(StringDecoder.Decode("ᒲᓗᓟᓊᓕᓒᓍᒉᓍᓊᓝᓊᒉᓏᓘᓛᓖᓊᓝᒉᓛᓎᓚᓞᓎᓜᓝᓎᓍᒗ"));
			}

			StringBuilder text = new StringBuilder();
			// Plain text is tab-separated and CSV comma-separated. Cell positions follow the same
			// scheme as the spreadsheet export.
			char separator = format == DataFormats.Text ? '\t' : ',';

			if (ctrl.ExportTable().Rows.Count > 0)
			{
				List<HeaderGroup> columnGroups = ctrl.GetColumnHeaders().GetGroups();
				List<HeaderGroup> rowGroups = ctrl.GetRowHeaders().GetGroups();
				int lastIndex = 0;

				for (int level = 0; level < columnGroups.Count; level++)
				{
					// lastIndex restarts at 1 on each line, so the first cell is preceded by as
					// many separators as it stands after column 1.
					lastIndex = 1;
					int position = 0;
					for (int index = 0; index < columnGroups[level].GetItems().Count; index++)
					{
						HeaderItem item = columnGroups[level].GetItems()[index];
						int cellIndex = rowGroups.Count + 1;
						if (index == 0)
						{
							if (level == 0)
							{
								item.SetPosition(item.GetSpan() + rowGroups.Count + 1);
							}
							else
							{
								HeaderItem parent = item.GetParent();
								if (parent != null)
								{
									int parentIndex = columnGroups[level - 1].GetItems().IndexOf(parent);
									if (parentIndex > 0)
									{
										HeaderItem previous = columnGroups[level - 1].GetItems()[parentIndex - 1];
										position = previous.GetPosition() + parent.GetChildren().IndexOf(item);
									}
									else
									{
										position = rowGroups.Count + 1;
									}
									cellIndex = position;
									item.SetPosition(position + item.GetSpan());
								}
							}
						}
						else
						{
							item.SetPosition(0);
							if (level != 0)
							{
								HeaderItem parent = item.GetParent();
								if (parent != null)
								{
									int parentIndex = columnGroups[level - 1].GetItems().IndexOf(parent);
									if (parentIndex > 0)
									{
										HeaderItem previous = columnGroups[level - 1].GetItems()[parentIndex - 1];
										position = previous.GetPosition() + parent.GetChildren().IndexOf(item);
									}
									else
									{
										position = columnGroups[level].GetItems()[index - 1].GetPosition();
									}
									cellIndex = position;
									item.SetPosition(position + item.GetSpan());
								}
							}
							else
							{
								position = columnGroups[level].GetItems()[index - 1].GetPosition();
								cellIndex = position;
								item.SetPosition(position + item.GetSpan());
							}
						}

						// Separators move from the previous cell's index to this one's. Example:
						// with 2 row groups the first header cell is at 3, and with lastIndex 1 it
						// gets 2 separators first.
						text.Append(string.Format(StringDecoder.Decode("ᓤᒙᓦᓤᒚᓦ"), Repeat(separator, cellIndex - lastIndex), Quote(item.ToString(), separator)));
						lastIndex = cellIndex;
					}
					text.Append(Environment.NewLine);
				}

				for (int rowIndex = 0; rowIndex < ctrl.ExportTable().Rows.Count; rowIndex++)
				{
					lastIndex = 1;
					for (int index = 0; index < ctrl.GetRowHeaders().GetRowItems()[rowIndex].Count; index++)
					{
						HeaderItem rowItem = ctrl.GetRowHeaders().GetRowItems()[rowIndex][index];
						int level = 0;
						for (int groupIndex = 0; groupIndex < rowGroups.Count; groupIndex++)
						{
							if (rowGroups[groupIndex].GetItems().IndexOf(rowItem) > -1)
							{
								level = groupIndex + 1;
								break;
							}
						}
						// A row header item at level 2 after one at level 1 gets a single
						// separator.
						text.Append(string.Format(StringDecoder.Decode("ᓤᒙᓦᓤᒚᓦ"), Repeat(separator, level - lastIndex), Quote(rowItem.ToString(), separator)));
						lastIndex = level;
					}

					for (int columnIndex = 0; columnIndex < ctrl.GetColumnHeaders().GetItems().Count; columnIndex++)
					{
						object value = ctrl.ExportTable().Rows[rowIndex].ItemArray[columnIndex];
						string cellText = GetCellText(value);
						// A value's index is rowGroups.Count + columnIndex + 1, so adjacent values
						// are one separator apart.
						text.Append(string.Format(StringDecoder.Decode("ᓤᒙᓦᓤᒚᓦ"), Repeat(separator, rowGroups.Count + columnIndex - lastIndex + 1), Quote(cellText, separator)));
						lastIndex = rowGroups.Count + columnIndex + 1;
					}
					text.Append(Environment.NewLine);
				}
			}

			// Plain text goes on as a string and CSV as a UTF-8 byte stream.
			if (format == DataFormats.Text)
			{
				data.SetData(format, text.ToString());
				return;
			}

			byte[] bytes = Encoding.UTF8.GetBytes(text.ToString());
			System.IO.MemoryStream stream = new System.IO.MemoryStream(bytes);
			data.SetData(format, stream);
		}

		#endregion

		#region Dispose

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Event handlers are detached only when the designer container exists. The manager is
			// detached through the OlapManager setter, which also unregisters the toolbar client.
			// Cached bitmaps and the model are then disposed.
			if (disposing && components != null)
			{
				hScrollBar1.Scroll -= new ScrollEventHandler(hScrollBar1_Scroll);
				vScrollBar1.Scroll -= new ScrollEventHandler(vScrollBar1_Scroll);
				hScrollBar2.Scroll -= new ScrollEventHandler(hScrollBar2_Scroll);
				vScrollBar2.Scroll -= new ScrollEventHandler(vScrollBar2_Scroll);
				grid.RowHeaderMouseClick -= new DataGridViewCellMouseEventHandler(grid_RowHeaderMouseClick);
				grid.ColumnHeaderMouseClick -= new DataGridViewCellMouseEventHandler(grid_ColumnHeaderMouseClick);
				grid.MouseClick -= new MouseEventHandler(mouseDown);
				contextMenu.Popup -= new EventHandler(ctxMenu_Popup);
				miAddDimension.Click -= new EventHandler(miAddDimension_Click);
				miSortAndFilter.Click -= new EventHandler(SortAndFilter_Click);
				miDrillUp.Click -= new EventHandler(miDrillUp_Click);
				miDrillDown.Click -= new EventHandler(miDrillDown_Click);
				miShowAllParentLevels.Click -= new EventHandler(miShowAllParentLevels_Click);
				miRemove.Click -= new EventHandler(miRemove_Click);
				miSortAndFilter2.Click -= new EventHandler(miSortAndFilter2_Click);
				grid.CellFormatting -= new DataGridViewCellFormattingEventHandler(grid_CellFormatting);
				grid.CellPainting -= new DataGridViewCellPaintingEventHandler(grid_CellPainting);
				grid.DragEnter -= new DragEventHandler(grid_DragEnter);
				grid.DataError -= new DataGridViewDataErrorEventHandler(grid_DataError);
				grid.Paint -= new PaintEventHandler(grid_Paint);
				grid.DragDrop -= new DragEventHandler(grid_DragDrop);
				this.Paint -= new PaintEventHandler(OlapGrid_Paint);
				this.DragDrop -= new DragEventHandler(grid_DragDrop);
				this.Resize -= new EventHandler(OlapGrid_Resize);
				this.DragEnter -= new DragEventHandler(grid_DragEnter);
				components.Dispose();
			}
			if (disposing)
			{
				OlapManager = null;
				m_dataCellPaintEvent = null;
				m_headerCellPaintEvent = null;
				m_titlePaintEvent = null;
				m_olapDataPopulated = null;
				foreach (Bitmap image in cellImages.Values)
					image.Dispose();
				if (ctrl != null)
				{
					ctrl.Dispose();
					ctrl = null;
				}
			}
			base.Dispose(disposing);
		}

		#endregion

        #region IToolbarClient implementation

        string IToolbarClient.ToolbarClientID
        {
            // Each IToolbarClient member forwards to the toolbar settings object.
            get { return ((IToolbarClient)m_settings).ToolbarClientID; }
        }

        IEnumerable<ICommand> IToolbarClient.Commands
        {
            get { return ((IToolbarClient)ToolbarSettings).Commands; }
        }

        int IToolbarClient.GroupOrderBase
        {
            get { return ((IToolbarClient)m_settings).GroupOrderBase; }
        }

        bool IToolbarClient.IsChanged
        {
            get { return ((IToolbarClient)m_settings).IsChanged; }
            set { ((IToolbarClient)m_settings).IsChanged = value; }
        }

        #endregion

		#region ISupportInitialize implementation

		void ISupportInitialize.BeginInit()
		{
			// Suspends RebuildGrid while designer-generated code sets properties. EndInit only
			// clears the flag, and the next rebuild comes from a later trigger.
			suspended = true;
		}

		void ISupportInitialize.EndInit()
		{
			suspended = false;
		}

		#endregion

		#region Localization

		internal string GetDefaultHeaderText()
		{
			// Placeholder texts read and replaced by the localization code and used by
			// AddTheSourceColumns.
			return defaultHeaderText;
		}

		internal void SetDefaultHeaderText(string value)
		{
			defaultHeaderText = value;
		}

		internal string GetDefaultRowText()
		{
			return defaultRowText;
		}

		internal void SetDefaultRowText(string value)
		{
			defaultRowText = value;
		}

		/// <summary>
		/// Localization parameters of the control.
		/// </summary>
		public LocalizationParams Parameters
		{
			get
			{
				return localizationParams;
			}
		}

		/// <summary>
		/// Saves localizable texts of the control.
		/// </summary>
		public void SaveLocalization(XmlElement dialogs)
		{
			// Needs an attached manager, whose localization manager writes this control's texts
			// into the given element.
			OlapManager.LocalizationManager.SaveControl(dialogs, this);
		}

		/// <summary>
		/// Applies localized texts to the context menu.
		/// </summary>
		public void OnLocalized(object sender, EventArgs e)
		{
			// The templates are put back into the drill items before localizing, so the
			// translation replaces the templates rather than the last formatted texts. Afterwards
			// the translated texts are read back as the new templates.
			miDrillUp.Text = drillUpTextFormat;
			miDrillDown.Text = drillDownTextFormat;
			MenuOrganizer.LocalizeMenuItems(Items, contextMenu.MenuItems);
			drillUpTextFormat = miDrillUp.Text;
			drillDownTextFormat = miDrillDown.Text;
		}

		#endregion

		/// <summary>
		/// Handling DataError with an empty body stops the DataGridView from showing its default
		/// error dialog.
		/// </summary>
		private void grid_DataError(object sender, DataGridViewDataErrorEventArgs e)
		{
		}

		#region Component Designer generated code

		/// <summary>
		/// Designer layout. The grid's own scroll bars are off, user resizing, adding and deleting
		/// of rows and columns are off, editing is programmatic only, and error icons and tooltips
		/// are hidden, with OnLoad turning tooltips back on. The order in the context menu gives
		/// the items indices 0 to 10.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OlapGrid));
			DataGridViewCellStyle columnHeadersCellStyle = new DataGridViewCellStyle();
			this.contextMenu = new ContextMenu();
			this.miAddDimension = new MenuItem();
			this.menuSeparator1 = new MenuItem();
			this.miSortAndFilter = new MenuItem();
			this.miDrillUp = new MenuItem();
			this.miDrillDown = new MenuItem();
			this.menuSeparator2 = new MenuItem();
			this.miShowAllParentLevels = new MenuItem();
			this.menuSeparator3 = new MenuItem();
			this.miRemove = new MenuItem();
			this.menuSeparator4 = new MenuItem();
			this.miSortAndFilter2 = new MenuItem();
			this.imageList = new ImageList(this.components);
			this.grid = new DataGridView();
			this.toolTip = new ToolTip(this.components);
			this.menuOrganizer = new MenuOrganizer();
			((ISupportInitialize)(this.grid)).BeginInit();
			this.SuspendLayout();
			// 
			// contextMenu
			// 
			this.contextMenu.MenuItems.AddRange(new MenuItem[] {
				this.miAddDimension,
				this.menuSeparator1,
				this.miSortAndFilter,
				this.miDrillUp,
				this.miDrillDown,
				this.menuSeparator2,
				this.miShowAllParentLevels,
				this.menuSeparator3,
				this.miRemove,
				this.menuSeparator4,
				this.miSortAndFilter2});
			this.contextMenu.Popup += new EventHandler(this.ctxMenu_Popup);
			// 
			// miAddDimension
			// 
			this.miAddDimension.Index = 0;
			this.miAddDimension.Text = StringDecoder.Decode("ᒏᒪᓍᓍᒉᒭᓒᓖᓎᓗᓜᓒᓘᓗᒗᒗᒗ");
			this.miAddDimension.Click += new EventHandler(this.miAddDimension_Click);
			// 
			// menuSeparator1
			// 
			this.menuSeparator1.Index = 1;
			this.menuSeparator1.Text = StringDecoder.Decode("ᒖ");
			// 
			// miSortAndFilter
			// 
			this.miSortAndFilter.Index = 2;
			this.miSortAndFilter.Text = StringDecoder.Decode("ᒏᒼᓘᓛᓝᒉᓊᓗᓍᒉᒯᓒᓕᓝᓎᓛᒗᒗᒗ");
			this.miSortAndFilter.Visible = false;
			this.miSortAndFilter.Click += new EventHandler(this.SortAndFilter_Click);
			// 
			// miDrillUp
			// 
			this.miDrillUp.Index = 3;
			this.miDrillUp.Text = StringDecoder.Decode("ᒭᓛᓒᓕᓕᒉᒏᒾᓙᒉᓝᓘᒉᒵᓎᓟᓎᓕᒉᓤᒙᓦ");
			this.miDrillUp.Click += new EventHandler(this.miDrillUp_Click);
			// 
			// miDrillDown
			// 
			this.miDrillDown.Index = 4;
			this.miDrillDown.Text = StringDecoder.Decode("ᒭᓛᓒᓕᓕᒉᒏᒭᓘᓠᓗᒉᓝᓘᒉᒵᓎᓟᓎᓕᒉᓤᒙᓦ");
			this.miDrillDown.Click += new EventHandler(this.miDrillDown_Click);
			// 
			// menuSeparator2
			// 
			this.menuSeparator2.Index = 5;
			this.menuSeparator2.Text = StringDecoder.Decode("ᒖ");
			// 
			// miShowAllParentLevels
			// 
			this.miShowAllParentLevels.Index = 6;
			this.miShowAllParentLevels.Text = StringDecoder.Decode("ᒼᓑᓘᓠᒉᒏᒪᓕᓕᒉᒹᓊᓛᓎᓗᓝᒉᒵᓎᓟᓎᓕᓜ");
			this.miShowAllParentLevels.Click += new EventHandler(this.miShowAllParentLevels_Click);
			// 
			// menuSeparator3
			// 
			this.menuSeparator3.Index = 7;
			this.menuSeparator3.Text = StringDecoder.Decode("ᒖ");
			// 
			// miRemove
			// 
			this.miRemove.Index = 8;
			this.miRemove.Text = StringDecoder.Decode("ᒏᒻᓎᓖᓘᓟᓎᒉᒭᓒᓖᓎᓗᓜᓒᓘᓗ");
			this.miRemove.Click += new EventHandler(this.miRemove_Click);
			// 
			// menuSeparator4
			// 
			this.menuSeparator4.Index = 9;
			this.menuSeparator4.Text = StringDecoder.Decode("ᒖ");
			// 
			// miSortAndFilter2
			// 
			this.miSortAndFilter2.Index = 10;
			this.miSortAndFilter2.Text = StringDecoder.Decode("ᒼᒏᓘᓛᓝᒉᓊᓗᓍᒉᒯᓒᓕᓝᓎᓛᒗᒗᒗ");
			this.miSortAndFilter2.Click += new EventHandler(this.miSortAndFilter2_Click);
			// 
			// imageList
			// 
			this.imageList.ImageStream = ((ImageListStreamer)(resources.GetObject(StringDecoder.Decode("ᓒᓖᓊᓐᓎᒵᓒᓜᓝᒗᒲᓖᓊᓐᓎᒼᓝᓛᓎᓊᓖ"))));
			this.imageList.TransparentColor = System.Drawing.Color.Red;
			this.imageList.Images.SetKeyName(0, string.Empty);
			this.imageList.Images.SetKeyName(1, string.Empty);
			this.imageList.Images.SetKeyName(2, string.Empty);
			this.imageList.Images.SetKeyName(3, string.Empty);
			this.imageList.Images.SetKeyName(4, string.Empty);
			this.imageList.Images.SetKeyName(5, string.Empty);
			// 
			// grid
			// 
			this.grid.AllowDrop = true;
			this.grid.AllowUserToAddRows = false;
			this.grid.AllowUserToDeleteRows = false;
			this.grid.AllowUserToResizeColumns = false;
			this.grid.AllowUserToResizeRows = false;
			this.grid.BorderStyle = BorderStyle.None;
			this.grid.ClipboardCopyMode = DataGridViewClipboardCopyMode.Disable;
			this.grid.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
			columnHeadersCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
			columnHeadersCellStyle.BackColor = System.Drawing.SystemColors.Control;
			columnHeadersCellStyle.Font = new System.Drawing.Font(StringDecoder.Decode("ᒶᓒᓌᓛᓘᓜᓘᓏᓝᒉᒼᓊᓗᓜᒉᒼᓎᓛᓒᓏ"), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			columnHeadersCellStyle.ForeColor = System.Drawing.SystemColors.WindowText;
			columnHeadersCellStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			columnHeadersCellStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			this.grid.ColumnHeadersDefaultCellStyle = columnHeadersCellStyle;
			this.grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			this.grid.EditMode = DataGridViewEditMode.EditProgrammatically;
			this.grid.Location = new System.Drawing.Point(0, 0);
			this.grid.MultiSelect = false;
			this.grid.Name = StringDecoder.Decode("ᓍᓊᓝᓊᒰᓛᓒᓍᒿᓒᓎᓠᒚ");
			this.grid.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
			this.grid.RowTemplate.Resizable = DataGridViewTriState.False;
			this.grid.ScrollBars = ScrollBars.None;
			this.grid.SelectionMode = DataGridViewSelectionMode.CellSelect;
			this.grid.ShowCellErrors = false;
			this.grid.ShowCellToolTips = false;
			this.grid.ShowEditingIcon = false;
			this.grid.ShowRowErrors = false;
			this.grid.Size = new System.Drawing.Size(347, 259);
			this.grid.TabIndex = 3;
			this.grid.CellFormatting += new DataGridViewCellFormattingEventHandler(this.grid_CellFormatting);
			this.grid.CellPainting += new DataGridViewCellPaintingEventHandler(this.grid_CellPainting);
			this.grid.DragEnter += new DragEventHandler(this.grid_DragEnter);
			this.grid.DataError += new DataGridViewDataErrorEventHandler(this.grid_DataError);
			this.grid.Paint += new PaintEventHandler(this.grid_Paint);
			this.grid.DragDrop += new DragEventHandler(this.grid_DragDrop);
			// 
			// toolTip
			// 
			this.toolTip.ShowAlways = true;
			this.toolTip.ToolTipIcon = ToolTipIcon.Info;
			// 
			// menuOrganizer
			// 
			this.menuOrganizer.ImageList = this.imageList;
			// 
			// OlapGrid
			// 
			this.AllowDrop = true;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.grid);
			this.Name = StringDecoder.Decode("ᒸᓕᓊᓙᒰᓛᓒᓍ");
			this.Size = new System.Drawing.Size(350, 262);
			this.Paint += new PaintEventHandler(this.OlapGrid_Paint);
			this.DragDrop += new DragEventHandler(this.grid_DragDrop);
			this.Resize += new EventHandler(this.OlapGrid_Resize);
			this.DragEnter += new DragEventHandler(this.grid_DragEnter);
			((ISupportInitialize)(this.grid)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		#region Nested types

		/// <summary>
		/// Arguments of the cell painting events.
		/// </summary>
		public class CellPaintEventArgs : EventArgs
		{
			/// <summary>
			/// The grid fills and reads these internal fields, and the public properties expose
			/// them to handlers. Empty colors and a null font mean no override.
			/// </summary>
			internal Font fontOverride;
			internal Color backColorOverride;
			internal Color foreColorOverride;
			internal bool isHandled;
			internal Graphics paintGraphics;
			internal Rectangle clipRectangle;

			/// <summary>Font used to paint the cell.</summary>
			public Font Font
			{
				get { return fontOverride; }
				set { fontOverride = value; }
			}

			/// <summary>Back color used to paint the cell.</summary>
			public Color BackColor
			{
				get { return backColorOverride; }
				set { backColorOverride = value; }
			}

			/// <summary>Fore color used to paint the cell.</summary>
			public Color ForeColor
			{
				get { return foreColorOverride; }
				set { foreColorOverride = value; }
			}

			/// <summary>Set to true to skip default painting.</summary>
			public bool Handled
			{
				get { return isHandled; }
				set { isHandled = value; }
			}

			/// <summary>Graphics to paint on.</summary>
			public Graphics Graphics
			{
				get { return paintGraphics; }
			}

			/// <summary>Bounds of the painted cell.</summary>
			public Rectangle ClipBounds
			{
				get { return clipRectangle; }
			}

			public CellPaintEventArgs()
			{
			}
		}

		/// <summary>
		/// Arguments of the header cell painting event.
		/// </summary>
		public class HeaderCellPaintEventArgs : CellPaintEventArgs
		{
			/// <summary>
			/// Header-specific data filled by paintHeaderLabel before HeaderCellPaint is raised.
			/// </summary>
			internal Dundas.Olap.Data.Tuple headerTuple;
			internal HeaderType headerKind;
			internal bool isTotalsHeader;

			/// <summary>Tuple of the header cell.</summary>
			public Dundas.Olap.Data.Tuple Tuple
			{
				get { return headerTuple; }
			}

			/// <summary>Kind of the header.</summary>
			public HeaderType HeaderType
			{
				get { return headerKind; }
			}

			/// <summary>True for totals headers.</summary>
			public bool IsTotals
			{
				get { return isTotalsHeader; }
			}

			public HeaderCellPaintEventArgs()
			{
			}
		}

		/// <summary>
		/// Arguments of the data cell painting event.
		/// </summary>
		public class DataCellPaintEventArgs : CellPaintEventArgs
		{
			/// <summary>
			/// Data-cell-specific data filled by grid_CellPainting and DrawGrid. Only the screen
			/// path sets the text, error and totals fields.
			/// </summary>
			internal int columnNumber;
			internal int rowNumber;
			internal Dundas.Olap.Data.Tuple categoryTuple;
			internal Dundas.Olap.Data.Tuple seriesTupleValue;
			internal string cellText;
			internal bool errorFlag;
			internal bool totalsFlag;

			/// <summary>Column index of the cell.</summary>
			public int ColumnIndex
			{
				get { return columnNumber; }
			}

			/// <summary>Row index of the cell.</summary>
			public int RowIndex
			{
				get { return rowNumber; }
			}

			/// <summary>Categorical tuple of the cell.</summary>
			public Dundas.Olap.Data.Tuple CategoricalTuple
			{
				get { return categoryTuple; }
			}

			/// <summary>Series tuple of the cell.</summary>
			public Dundas.Olap.Data.Tuple SeriesTuple
			{
				get { return seriesTupleValue; }
			}

			/// <summary>Text of the cell.</summary>
			public string Value
			{
				get { return cellText; }
			}

			/// <summary>True if the cell holds an error value.</summary>
			public bool IsError
			{
				get { return errorFlag; }
			}

			/// <summary>True for totals cells.</summary>
			public bool IsTotals
			{
				get { return totalsFlag; }
			}

			public DataCellPaintEventArgs()
			{
			}
		}

		public delegate void CellPaintEventHandler(object sender, CellPaintEventArgs e);

		public delegate void DataCellPaintEventHandler(object sender, DataCellPaintEventArgs e);

        /// <summary>
        /// Regions a drop point can fall in, as classified by GetActualDropArea.
        /// </summary>
        private enum DropArea { RowHeader, ColumnHeader, DataArea, EmptyCell, Title };

		public delegate void HeaderCellPaintEventHandler(object sender, HeaderCellPaintEventArgs e);

		/// <summary>
		/// Receives the aligned position by ref, so it can draw before the content and move where
		/// the content starts.
		/// </summary>
		private delegate void CellContentPainter(Graphics graphics, object obj, OlapGridElementStyle style, ref int x, ref int y);

		#endregion
	}
}
