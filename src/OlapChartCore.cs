/*
 * Turns an OLAP cell set into chart series and builds nested, drillable category labels for the
 * row axis on the chart's X axis. OlapDataBind and PopulateChartData call EnsureInitialized, then
 * PrepareChartForData (clears generated series, annotations, areas, titles and zoom), then
 * BindCellSet. BindCellSet hides row tuples, adds one series per visible column tuple with one
 * point per visible row tuple, and then builds labels through ProcessYAxisTuples, AddYAxisLabel,
 * RemoveDuplicateYAxisLabels and AddYAxisLabelImages. Several fields carry state between these
 * steps: the hidden-tuple list, the level-to-row list, the per-row label lists and the colour
 * table keyed by series-name hash. Command handling, template save/load and series-property
 * serialization reuse the same series marker attribute and naming prefixes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;

using Dundas.Charting.WinControl;
using Dundas.Charting.WinControl.Utilities;
using Dundas.Olap.Data;
using Dundas.Olap.Manager;

using Tuple = Dundas.Olap.Data.Tuple;

namespace Dundas.Olap.WinUIControls
{
	#region OlapChart Class

    /// <summary>
	/// OLAP chart/graph control.
	/// </summary>
	[ToolboxItem(false)]
	[DisplayName("OlapChart")]
    public class OlapChartCore : Chart
	{
		#region Fields

		/// <summary>
		/// Keys under which EnsureImages registers the plus and minus bitmaps. The plus key goes on
		/// labels of members that have children, and the minus key goes on the parent labels built
		/// by AddYAxisLabelImages.
		/// </summary>
		protected const string axisLabelPlusImage = "AXIS_LABEL_PLUS";
		protected const string axisLabelMinusImage = "AXIS_LABEL_MINUS";

		/// <summary>
		/// Recomputed on every population from the chart type of the first previously generated
		/// series. When true, each series gets its own chart area and legend entries are built from
		/// point keys instead of series.
		/// </summary>
		private bool b_MultiSeriesChart = false;
		/// <summary>
		/// Guard used only by EnsureInitialized. LoadTemplateFromString calls OnInitializeChart
		/// directly and ignores it.
		/// </summary>
		private bool m_DidInitializeChart = false;
		/// <summary>
		/// Set by SetupYAxisLabels before ProcessYAxisTuples runs. When false, levels belonging to
		/// measure dimensions get no label row, so labels for measure members are dropped.
		/// </summary>
		private bool b_YAxisShowsAllLevels = false;
		/// <summary>
		/// One-shot flag: PrepareChartForData keeps the current X view instead of resetting it,
		/// then clears the flag, so it affects only the next population.
		/// </summary>
		protected bool doNotResetZoom;
		/// <summary>
		/// Lets PopulateFromCurrentData(false) skip work once a population has completed
		/// successfully.
		/// </summary>
		private bool b_DataWasPopulated = false;

		/// <summary>
		/// Semicolon-separated settings written by SaveSeriesProperties and applied to each new
		/// series by LoadSeriesProperties. An empty value leaves new series at library defaults.
		/// </summary>
		protected string seriesProperties = string.Empty;

		/// <summary>
		/// Holds one LevelEntry per level that gets a label row. ProcessYAxisTuples sorts the
		/// entries and renumbers their positions 0..n-1, and GetYAxisLabelRowFromLevel maps a
		/// position to a row index.
		/// </summary>
		private ArrayList YAxisLabelProcessingList = new ArrayList();
		/// <summary>
		/// Holds one ArrayList of CustomLabel per entry of YAxisLabelProcessingList. The list index
		/// is the label's RowIndex, so both lists must be rebuilt together.
		/// </summary>
		private ArrayList YAxisCustomLabels = new ArrayList();
		/// <summary>
		/// Holds the ToUniqueString values of row tuples that UpdateYAxisGridStripLineInfo chose to
		/// skip. YAxisTupleIsVisible returns true for these, and every row loop then skips them.
		/// </summary>
		private ArrayList _yAxisOutlineNodeVisible = new ArrayList();

		/// <summary>
		/// Maps a series-name hash code to a colour. GetSeriesColor keeps a series' colour stable
		/// across repopulation, and names with equal hash codes share one entry.
		/// </summary>
		protected Hashtable seriesColorTable = new Hashtable();
		/// <summary>
		/// Keyed by series-name hash code. AddOlapChartSeries moves a series to the secondary Y
		/// axis when its name is present.
		/// </summary>
		protected Hashtable seriesUsingSecondaryYAxis = new Hashtable();

		/// <summary>
		/// Chart state serialized on first initialization, before OnInitializeChart changes any
		/// axes. LoadTemplateFromString falls back to it when given an empty template.
		/// </summary>
		internal string savedTemplate = string.Empty;

		/// <summary>
		/// Base vertical anchor offset given to every KPI image annotation in AddOlapChartSeries.
		/// </summary>
		private int AnnotationSpacingY = 5;

		#endregion Fields

		#region Constructors, Destructors

		/// <summary>
		/// Initializes a new instance of the <see cref="OlapChartCore"/> class.
		/// </summary>
		public OlapChartCore() : base()
		{
            // Routes the base chart's command events into OnCommandFired, which fixes up areas,
            // titles and legend items after palette or chart-type commands.
            base.CommandFired += new CommandFiredEventHandler( OlapChartCore_CommandFired );
		}

		#endregion Constructors, Destructors

		#region Public Properties

        void OlapChartCore_CommandFired(object sender, CommandFiredArgs e)
        {
            this.OnCommandFired(e);
        }


        /// <summary>
        /// Applied, together with ErrorMarkerSize, ErrorMarkerColor and ErrorTooltipText, to points
        /// whose cell carries the property AddOlapChartSeries looks up by name.
        /// </summary>
        private MarkerStyle _errorMarkerStyle = MarkerStyle.Diamond;
		/// <summary>
		/// Gets or sets the style of the error marker.
		/// </summary>
		/// <value>A <see cref="MarkerStyle"/> enum value.</value>
		public MarkerStyle ErrorMarkerStyle
		{
			get
			{
				return this._errorMarkerStyle;
			}			
			set
			{
				this._errorMarkerStyle = value;
			}
		}


        /// <summary>
        /// When a cell is flagged as an error, this text replaces the whole tooltip built by
        /// GetOlapSeriesPointTooltip.
        /// </summary>
        private string _errorTooltipText = StringDecoder.Decode("ᒿᓊᓕᓞᓎᒉᓒᓜᒉᓞᓗᓊᓟᓊᓒᓕᓊᓋᓕᓎᒗ");
		/// <summary>
		/// Gets or sets the error Tooltip text.
		/// </summary>
		/// <value>String.</value>
		public string ErrorTooltipText
		{
			get
			{
				return this._errorTooltipText;
			}			
			set
			{
				this._errorTooltipText = value;
			}
		}


        private int _errorMarkerSize = 5;
		/// <summary>
		/// Gets or sets the size of the error marker in pixels.
		/// </summary>
		/// <value>Integer number of pixels.</value>
		public int ErrorMarkerSize
		{
			get
			{
				return this._errorMarkerSize;
			}			
			set
			{
				this._errorMarkerSize = value;
			}
		}


        private Color _errorMarkerColor = Color.Red;
		/// <summary>
		/// Gets or sets the color of the error marker.
		/// </summary>
		/// <value>Color value.</value>
		public Color ErrorMarkerColor
		{
			get
			{
				return this._errorMarkerColor;
			}			
			set
			{
				this._errorMarkerColor = value;
			}
		}


		/// <summary>
		/// Read only when the chart is not in multi-series mode. A cell with a KPI image then
		/// becomes an empty point with an image annotation instead of a plotted value.
		/// </summary>
		private bool _showKpiImages = true;
		/// <summary>
		/// Get or sets a boolean value which determines whether KPI images will be shown.
		/// </summary>
        [
        Description("Enables KPI images."),
        Category("Appearance"),
        DefaultValue(true),
        ]
        public bool ShowKpiImages
		{
			get
			{
				return this._showKpiImages;
			}			
			set
			{
                this._showKpiImages = value;
			}
		}

        /// <summary>
        /// Supplies the cell set, schema, report descriptors and error reporting. Most methods skip
        /// their work or return early when it is null.
        /// </summary>
        private OlapManager _olapManager = null;
        /// <summary>
        /// Gets or sets the Olap Manager object.
        /// </summary>
        [
        DefaultValue(null),
        Description("Gets or sets the Olap Manager object."),
        SerializationVisibilityAttribute(SerializationVisibility.Hidden)
        ]
        public virtual OlapManager OlapManager
        {
            get
            {
                return _olapManager;
            }
            set
            {
                this._olapManager = value;
            }
        }



		/// <summary>
		/// Combined with OlapManager.CanDrillDownMembers in SetupYAxisLabels. When false, no plus
		/// or minus images are put on category labels.
		/// </summary>
		private bool _enableMemberDrillDown = true;
		/// <summary>
		/// Enables individual, member-based drill down on the categorical axis of the chart.
		/// </summary>
		[
		DefaultValue(true), 
		Description("Enables individual, member-based drill down on the categorical axis of the chart.")
		]
        public virtual bool EnableMemberDrillDown
		{
			get
			{
				return this._enableMemberDrillDown;
			}			
			set
			{
				this._enableMemberDrillDown = value;
			}
		}



		/// <summary>
		/// Used by LimitMaxNumberOfPointsInView; zero or less turns view limiting off. Example:
		/// with the default 16, three series of 10 points count as 30 points, so the view is
		/// narrowed to 16/3 = 5 categories.
		/// </summary>
		private int _maxNumberOfPointsInView = 16;
		/// <summary>
		/// Gets or sets maximum number of data points displayed in the chart view.
		/// </summary>
        [
        Description("Gets or sets maximum number of data points displayed in the chart view."), 
        DefaultValue(16)
        ]
        public virtual int MaxNumberOfPointsInView
		{
			get
			{
				return this._maxNumberOfPointsInView;
			}
			set
			{
				this._maxNumberOfPointsInView = value;
			}
		}


		/// <summary>
		/// Written into each series' custom attributes at the end of PopulateChartData, so a change
		/// takes effect on the next population.
		/// </summary>
		private BarDrawingStyle _barDrawingStyle = BarDrawingStyle.Cylinder;
		/// <summary>
		/// Gets or sets the bar/column drawing style.  Applies to bar and column chart types only.
		/// </summary>
		[
		Category("Chart Drawing Styles"),
		DefaultValue(BarDrawingStyle.Cylinder),
		Description("Gets or sets the bar/column drawing style.  Applies to bar and column chart types only.")
		]
		public BarDrawingStyle BarDrawingStyle
		{
			get
			{
				return this._barDrawingStyle;
			}
			set
			{
				this._barDrawingStyle = value;
			}
		}



		/// <summary>
		/// Also applied per series at the end of PopulateChartData, after the bar style.
		/// </summary>
		private PieDrawingStyle _pieDrawingStyle = PieDrawingStyle.Concave;
		/// <summary>
		/// Gets or sets the pie and doughnut drawing style.  Applies to pie and doughnut chart types only.
		/// </summary>
		[
		DefaultValue(PieDrawingStyle.Concave), 
		Category("Chart Drawing Styles"),
		Description("Gets or sets the pie and doughnut drawing style.  Applies to pie and doughnut chart types only.")
		]
		public PieDrawingStyle PieDrawingStyle
		{
			get
			{
				return this._pieDrawingStyle;
			}
			set
			{
				this._pieDrawingStyle = value;
			}
		}



		/// <summary>
		/// Caps how many series ShowMultiChartAreaResults spreads into separate areas. Zero means
		/// no cap, and negative values are rejected by the setter.
		/// </summary>
		private int _maximumNumberOfSeries = 4;
		/// <summary>
		/// Gets or sets the maximum number of series that can be drawn on the chart.  Applies to 
		/// Accumulative chart types (Pie, Doughnut, Funnel and Pyramid) only.
		/// </summary>
		[
		DefaultValue(4), 
		Category("Accumulative"),
		Description("Gets or sets the maximum number of series that can be drawn on the chart.  Applies to Accumulative chart types (Pie, Doughnut, Funnel and Pyramid) only.")
		]
		public int MaxNumberOfSeries
		{
			get
			{
				return this._maximumNumberOfSeries;
			}
			set
			{
				// The exception message comes from StringDecoder. The previous value is kept when
				// the setter throws.
				if(value < 0)
				{
					throw(new ArgumentOutOfRangeException(StringDecoder.Decode("ᒿᓊᓕᓞᓎᒉᓜᓑᓘᓞᓕᓍᒉᓋᓎᒉᓐᓛᓎᓊᓝᓎᓛᒉᓝᓑᓊᓗᒉᒙᒗ")));
				}

				this._maximumNumberOfSeries = value;
			}
		}


		/// <summary>
		/// Written as a custom attribute onto each series placed in its own area by
		/// ShowMultiChartAreaResults.
		/// </summary>
		private int _seriesWidth = 10;
		internal int SeriesWidth
		{
			get
			{
				return this._seriesWidth;
			}
			set
			{
				// Accepts only values from 10 to 70 inclusive. For example, 9 or 71 throws and
				// leaves the old width in place.
				if(value > 70 || value < 10)
				{
					throw(new ArgumentOutOfRangeException(StringDecoder.Decode("ᒹᓛᓘᓙᓎᓛᓝᓢᒉᒿᓊᓕᓞᓎᒉᒪᓕᓕᓘᓠᓎᓍᒉᓟᓊᓕᓞᓎᓜᒉᓊᓛᓎᒉᓋᓎᓝᓠᓎᓎᓗᒉᒚᒙᒉᓊᓗᓍᒉᒠᒙᒗ")));
				}
				
				this._seriesWidth = value;
			}
		}

        #endregion Public Properties

		#region Public Methods

        #region Initialization and Reset

        #region AddImage Method
        /// <summary>
        /// Adds an image to the chart from an embedded resource.
        /// </summary>
        /// <param name="imageName">Name of the embedded image resource to add to the control.</param>
        private void AddImage( string imageName )
        {
            // Bitmap(Type, string) loads an embedded resource from the namespace of OlapChartCore.
            // The image is registered under the resource name itself, so label and annotation code
            // must refer to it by that exact name. A missing resource makes the Bitmap constructor
            // throw.
            this.Images.Add(imageName, new Bitmap(typeof(OlapChartCore), imageName));
        }
        #endregion

        #region SetupImages Method
        /// <summary>
        /// Sets up string images for later use in the chart.
        /// </summary>
        private void SetupImages()
        {
            // Registers twelve embedded bitmaps under their resource names. EnsureImages is the
            // only caller, so these are added together with the plus and minus images.
            this.AddImage(StringDecoder.Decode("ᓔᓙᓒᒖᓜᓝᓊᓝᓞᓜᒖᓏᓊᓌᓎᓜᒖᓑᓊᓙᓙᓢᒗᓐᓒᓏ"));
            this.AddImage(StringDecoder.Decode("ᓔᓙᓒᒖᓜᓝᓊᓝᓞᓜᒖᓏᓊᓌᓎᓜᒖᓗᓘᓛᓖᓊᓕᒗᓐᓒᓏ"));
            this.AddImage(StringDecoder.Decode("ᓔᓙᓒᒖᓜᓝᓊᓝᓞᓜᒖᓏᓊᓌᓎᓜᒖᓜᓊᓍᒗᓐᓒᓏ"));
            this.AddImage(StringDecoder.Decode("ᓔᓙᓒᒖᓜᓝᓊᓝᓞᓜᒖᓕᓒᓐᓑᓝᓜᒖᓐᓛᓎᓎᓗᒗᓐᓒᓏ"));
            this.AddImage(StringDecoder.Decode("ᓔᓙᓒᒖᓜᓝᓊᓝᓞᓜᒖᓕᓒᓐᓑᓝᓜᒖᓛᓎᓍᒗᓐᓒᓏ"));
            this.AddImage(StringDecoder.Decode("ᓔᓙᓒᒖᓜᓝᓊᓝᓞᓜᒖᓕᓒᓐᓑᓝᓜᒖᓢᓎᓕᓕᓘᓠᒗᓐᓒᓏ"));
            this.AddImage(StringDecoder.Decode("ᓔᓙᓒᒖᓜᓝᓊᓝᓞᓜᒖᓛᓘᓊᓍᒖᒚᒗᓐᓒᓏ"));
            this.AddImage(StringDecoder.Decode("ᓔᓙᓒᒖᓜᓝᓊᓝᓞᓜᒖᓛᓘᓊᓍᒚᒗᓐᓒᓏ"));
            this.AddImage(StringDecoder.Decode("ᓔᓙᓒᒖᓜᓝᓊᓝᓞᓜᒖᓛᓘᓊᓍᒙᒗᓐᓒᓏ"));
            this.AddImage(StringDecoder.Decode("ᓔᓙᓒᒖᓝᓛᓎᓗᓍᒖᓊᓛᓛᓘᓠᒖᒚᒗᓐᓒᓏ"));
            this.AddImage(StringDecoder.Decode("ᓔᓙᓒᒖᓝᓛᓎᓗᓍᒖᓊᓛᓛᓘᓠᒚᒗᓐᓒᓏ"));
            this.AddImage(StringDecoder.Decode("ᓔᓙᓒᒖᓝᓛᓎᓗᓍᒖᓊᓛᓛᓘᓠᒙᒗᓐᓒᓏ"));
        }
        #endregion

        #region EnsureImages Method
        /// <summary>
        /// Sets up Axis Label Images
        /// </summary>
        internal void EnsureImages()
        {
            // Only the plus image is checked. Its presence is taken to mean that the minus image
            // and the twelve SetupImages bitmaps are registered too, which holds because all of
            // them are added in this one block.
            if (this.Images.GetIndex(axisLabelPlusImage) == -1)
            {
                // The plus and minus bitmaps are stored under the constant keys rather than their
                // resource names, because AddYAxisLabel and GetImageFromMember assign those keys
                // to label images.
                this.Images.Add(axisLabelPlusImage, new Bitmap(typeof(OlapChartCore), StringDecoder.Decode("ᒹᓕᓞᓜᒗᓋᓖᓙ")));
                this.Images.Add(axisLabelMinusImage, new Bitmap(typeof(OlapChartCore), StringDecoder.Decode("ᒶᓒᓗᓞᓜᒗᓋᓖᓙ")));

                this.SetupImages();
            }
        }
        #endregion

        #region InitializeChart Method
        /// <summary>
		/// Executes once before the chart is populated.
		/// </summary>
		protected virtual void OnInitializeChart()
		{
			// Captured before any of the settings below are applied, so LoadTemplateFromString("")
			// can restore the chart as it was before this control changed it. Later calls keep the
			// first capture.
			if(this.savedTemplate.Length == 0)
			{
				this.savedTemplate = this.SaveTemplateIntoString();
			}
            
			// Everything below, and PrepareChartForData, indexes ChartAreas[0], so an area with
			// the StringDecoder default name is created when none exists.
			if(this.ChartAreas.Count == 0)
			{
				this.ChartAreas.Add(StringDecoder.Decode("ᒭᓎᓏᓊᓞᓕᓝ"));
			}

			// Setup chart images
			this.EnsureImages();

			// Customizes the axis label fitting.
			foreach(Dundas.Charting.WinControl.Axis a in this.ChartAreas[0].Axes)
			{
				// Applies to every axis of the first area only. Areas added later by
				// ShowMultiChartAreaResults do not get this fitting style.
				a.LabelsAutoFitStyle = LabelsAutoFitStyle.DecreaseFont | 
					LabelsAutoFitStyle.LabelsAngleStep90 | LabelsAutoFitStyle.WordWrap;
			}

			// Hides the X axis tick marks.
			this.ChartAreas[0].AxisX.MajorTickMark.Enabled = false;
			// Show the X axis minor tick marks for grouping.
			this.ChartAreas[0].AxisX.MinorTickMark.Enabled = true;
			
			// Hides the minor tick marks (to show them but have them invisible to result in spacing for grouping).
			this.ChartAreas[0].AxisX.MinorTickMark.LineColor = Color.Transparent;
			// Sets the minimum font size of tick labels in pixels.
			this.ChartAreas[0].AxisX.LabelsAutoFitMinFontSize = 7;
			// Sets the interval size auto mode to calculate the Y axis label interval size.
			this.ChartAreas[0].AxisY.IntervalAutoMode = IntervalAutoMode.VariableCount;
			// Sets the X axis scroll bar to be outside the chart.
			this.ChartAreas[0].AxisX.ScrollBar.PositionInside = false;
			// Sets which buttons are displayed on the X axis scroll bar.
			this.ChartAreas[0].AxisX.ScrollBar.Buttons = ScrollBarButtonStyle.SmallScroll;
			// Sets the background color of the axis scroll bar.
			this.ChartAreas[0].AxisX.ScrollBar.BackColor = SystemColors.Control;

			
			
			// Adds the hidden title that UpdateDataTitle fills in. The IndexOf check prevents
			// duplicates, because LoadTemplateFromString reruns this method after each template
			// load.
			if (this.Titles.IndexOf(StringDecoder.Decode("ᒶᓊᓒᓗᒽᓒᓝᓕᓎ")) < 0)
			{
				Title t = this.Titles.Add("");
				t.Name = StringDecoder.Decode("ᒶᓊᓒᓗᒽᓒᓝᓕᓎ");
				t.Font = new Font(t.Font.FontFamily, 12f, FontStyle.Regular);
				t.Visible = false;
			}



			// Adds the hidden title that SetupChartTitle shows when no series has points. It is
			// docked inside the top of the first area, and its text comes from the manager's
			// localizable strings when a manager is set, otherwise from a fixed StringDecoder
			// string.
			if(this.Titles.IndexOf(StringDecoder.Decode("ᒷᓘᒭᓊᓝᓊ")) < 0)
			{
				if(this.OlapManager != null)
				{
					Title t = this.Titles.Add(this.OlapManager.LocalizableStrings.NoDataChartTitle);
					t.Name = StringDecoder.Decode("ᒷᓘᒭᓊᓝᓊ");
					t.Docking = Docking.Top;
					t.DockToChartArea = this.ChartAreas[0].Name;
					t.DockInsideChartArea = true;
					t.Visible = false;
				}
				else
				{
					Title t = this.Titles.Add(StringDecoder.Decode("ᒷᓘᒉᒭᓊᓝᓊᒉᒪᓟᓊᓒᓕᓊᓋᓕᓎ"));
					t.Name = StringDecoder.Decode("ᒷᓘᒭᓊᓝᓊ");
					t.Docking = Docking.Top;
					t.DockToChartArea = this.ChartAreas[0].Name;
					t.DockInsideChartArea = true;
					t.Visible = false;
				}
			}
		}

		/// <summary>
		/// Executes once before the chart is populated.
		/// </summary>
		internal void EnsureInitialized()
		{
			// The flag is set before the call, so a re-entrant EnsureInitialized from inside
			// OnInitializeChart does not run it twice.
			if(!this.m_DidInitializeChart )
			{
				this.m_DidInitializeChart = true;
				this.OnInitializeChart();
			}
		}
        #endregion

        #region SetupYAxisLabels Method
        /// <summary>
		/// Sets up Y axis labels
		/// </summary>
		/// <param name="cellSet">The Cell Set.</param>
		/// <param name="yaxisIndex">Y axis index, usually 0 or 1 for 2 axis cube.</param>		
		private void SetupYAxisLabels(CellSet cellSet, int yaxisIndex)
		{
			// A negative index means no row axis, and then the existing X-axis labels are left as
			// they are. BindCellSet always passes 0.
			if(yaxisIndex >= 0)
			{
                // Calculate the max number of members in any one tuple.  
                // Needed to determine if the axis shows all values or not.
				int maxNumberOfMembers = this.GetMaxTupleSize(cellSet.Axes[yaxisIndex].TupleSet);

				// GetMaxTupleSize actually returns the number of distinct measure members on
				// visible rows. Example: rows (Sales) and (Cost) give 2, so measure levels get a
				// label row. Rows (Bikes, Sales) and (Cars, Sales) give 1, so the measure level
				// gets no row.
				this.b_YAxisShowsAllLevels = (maxNumberOfMembers > 1);
				// Single-measure exception: when the first row tuple consists of just one member,
				// the measure is the only thing on the axis, so its level still gets a row and
				// labels do not vanish.
				if(maxNumberOfMembers == 1 && cellSet.Axes[yaxisIndex].TupleSet.Count > 0 && 
					cellSet.Axes[yaxisIndex].TupleSet[0].Members.Count == 1)
				{
					this.b_YAxisShowsAllLevels = true;
				}
			
				// Saves the current axis tuples in a list to be able to lookup the members for any value.
				this.ProcessYAxisTuples(cellSet.Axes[yaxisIndex].TupleSet);
			


				// Determines if the axis supports member-based drill down: OLAP cube is open, the 
				// allow drill down option is selected, and there are hierarchies that can be drilled
				// down on the Y axis.
				bool allowDrillDown = (this.OlapManager != null && this.OlapManager.CanDrillDownMembers());
				
				if(!this.EnableMemberDrillDown)
				{
					allowDrillDown = false;
				}


				// i counts only visible tuples, matching the index of the point AddOlapChartSeries
				// adds for that row. A tuple's labels therefore span i..i+1, which AddYAxisLabel
				// shifts to i+0.5..i+1.5.
				int i = 0;				
				foreach(Tuple t in cellSet.Axes[yaxisIndex].TupleSet)
				{
					if(this.YAxisTupleIsVisible(t))
					{
						continue;
					}

					// Emits one label per member prefix. For tuple (A, B, C) it adds (A), (A, B)
					// and (A, B, C), each on the row of its last member's level. A level without a
					// row drops its label.
					foreach(Member m in t.Members)
					{
						// Create a tuple with the members up to the current one.
						Tuple t1 = new Tuple();
						foreach(Member m1 in t.Members)
						{
							t1.Members.Add(m1);

							// Reference comparison against the outer member ends the prefix
							// exactly at the current member.
							if(m1 == m)
							{
								break;
							}
						}

						this.AddYAxisLabel(i, (i+1), t1, String.Empty, true, allowDrillDown);
					}
					++i;
				}

	
				// Removes the double Y axis labels, those which appear if the Y axis contains multiple levels.
				this.RemoveDuplicateYAxisLabels();

				// Must follow the first dedupe, because AddYAxisLabelImages groups adjacent,
				// already merged labels by parent member.
				this.AddYAxisLabelImages(allowDrillDown);

				if(allowDrillDown)
				{
					this.ShowHierarchyGroupingMarks();
				}

				// Copies the label rows onto the axis, stopping once 10 non-empty rows have been
				// copied. Empty rows do not count toward the limit.
				int numProcessedLabels = 0;
				this.ChartAreas[0].AxisX.CustomLabels.Clear();
				for(int indexRow = 0; indexRow < this.YAxisCustomLabels.Count && 
						numProcessedLabels < 10; ++indexRow)
				{
					ArrayList labelRow = (ArrayList)this.YAxisCustomLabels[indexRow];
					if(labelRow.Count > 0)
					{
						++numProcessedLabels;
					}

					foreach(CustomLabel cl in labelRow)
					{
						this.ChartAreas[0].AxisX.CustomLabels.Add(cl);
                        // Each label is already on the axis when the hook runs, so a subclass may
                        // change it but must not remove it from the collection here.
                        this.CustomizeCustomLabel(cl);
					}
				}
			}
		}



		/// <summary>
		/// Hides summary labels for multiple selected rows in the same hierarchy.
		/// </summary>
		private void ShowHierarchyGroupingMarks()
		{
			// For each label row, the last member of the first label's tuple stands for the whole
			// row's level. If that member's dimension, and its hierarchy when several hierarchies
			// per dimension are allowed, matches no descriptor on any report axis, every label in
			// the row loses its image.
			for(int labelRowIndex = 0; labelRowIndex < this.YAxisCustomLabels.Count; ++labelRowIndex)
			{
				ArrayList labelRow = (ArrayList)this.YAxisCustomLabels[labelRowIndex];
				if(labelRow.Count > 0 && labelRow[0] is CustomLabel)
				{
					CustomLabel firstLabel = (CustomLabel)labelRow[0];
					if(firstLabel.Tag is Tuple && ((Tuple)(firstLabel.Tag)).Members.Count > 0)
					{
						Member m = ((Tuple)(firstLabel.Tag)).Members[((Tuple)(firstLabel.Tag)).Members.Count - 1];

						if(this.OlapManager != null && m.ParentLevel != null && m.ParentLevel.ParentHierarchy != null && 
							m.ParentLevel.ParentHierarchy.ParentDimension != null)
						{
							
							Dimension d = m.ParentLevel.ParentHierarchy.ParentDimension;
							DimensionDescriptor dDescriptor = null;

							// The inner break leaves only the inner loop, so a later axis may
							// overwrite dDescriptor. Only whether it stays null is used below.
							foreach(AxisDescriptor axisDescriptor in this.OlapManager.CurrentOlapReport.AxisDescriptors)
							{
								foreach(DimensionDescriptor dimension in axisDescriptor.Dimensions)
								{
									if(dimension.DimensionName == d.Name || dimension.DimensionName == d.UniqueName)
									{
										if(this.OlapManager.CubeBrowserSettings.AllowMultipleHierarchiesFromSameDimensionOnAxis)
										{
											Hierarchy yAxisHierarchy = this.GetHierarchyFromDimension(dimension);
											Hierarchy currentHierarchy = null;
											if(m.ParentLevel != null)
											{
												currentHierarchy = m.ParentLevel.ParentHierarchy;
											}

											// A descriptor for a different hierarchy of the same
											// dimension is skipped, so it cannot make this row
											// look drillable.
											if(yAxisHierarchy != null && currentHierarchy != null && yAxisHierarchy.UniqueName != currentHierarchy.UniqueName)
											{
												continue;
											}
										}

										dDescriptor = dimension;
										break;
									}
								}
							}

							if(dDescriptor == null)
							{
								foreach(CustomLabel cl in labelRow)
								{
									cl.Image = String.Empty;
								}
							}
						}
					}
				}
			}
		}

        /// <summary>
        /// Opportunity for a developer who subclasses OlapChart to customize custom labels before they are 
        /// added to the chart control.
        /// </summary>
        /// <param name="customLabel"></param>
        protected virtual void CustomizeCustomLabel(CustomLabel customLabel)
        {
        }



        #region ShowAllLevels

		/// <summary>
		/// Adds additional labels to show the parent levels if necessary.
		/// </summary>
		/// <param name="allowDrillDown"></param>
		private void AddYAxisLabelImages(bool allowDrillDown)
		{
			// Builds parent labels row by row. Consecutive labels whose last members share a
			// parent and whose leading members match are merged into one span, and a label for
			// that parent, with the minus image, is added to the parent's level row. Example: Jan
			// at 0.5–1.5 and Feb at 1.5–2.5, both under Q1, produce Q1 at 0.5–2.5.
			if(this.OlapManager == null)
			{
				return;
			}

			AxisDescriptor yAxisDescriptor = OlapManager.GetAxisDescriptor(DataAxisType.Row);
			if(yAxisDescriptor == null)
			{
				// Labels whose level has no label row are skipped below (a single measure on the axis has no row).
				return;
			}

			

			bool didAddAdditionalYLabels = false;
			// The Count is re-read on every pass, and labels added for parents land in rows with a
			// higher index. Those rows are visited later in this same loop, so they in turn
			// produce grandparent labels.
			for(int customLabelRowNumber = 0; customLabelRowNumber < YAxisCustomLabels.Count; ++customLabelRowNumber)
			{
				CustomLabel lastCl = null;
				double componentFrom = Double.NaN;
				double componentTo = Double.NaN;
				Member componentParentMember = null;

				ArrayList customLabelList = (ArrayList)YAxisCustomLabels[customLabelRowNumber];
                
				foreach(CustomLabel cl in customLabelList)
				{
					Tuple t = cl.Tag as Tuple;
					Member m = this.YAxisGetLastMemberFromTuple(t);
					if(m != null)
					{
						Member parent = null;
						// A failed parent lookup is reported, and the member is treated as having
						// no parent, so it starts no group.
						try
						{
							parent = m.ParentMember;
						}
						catch(Exception ex)
						{
							OlapManager.OnErrorDetected(ex);
						}
						if(componentParentMember == null)	
						{
							componentParentMember = parent;

							lastCl = cl;
							componentFrom = cl.From;
							componentTo = cl.To;
						} 
						else if (parent == null  || componentParentMember.UniqueName != parent.UniqueName || !this.ShouldConsiderCustomLabelsConsecutive(cl, lastCl))
						{
							Tuple tempTuple = lastCl.Tag as Tuple;
							
							this.AddYAxisLabel(
								componentFrom, 
								componentTo, 
								this.GetTupleWithDifferentMember(tempTuple, componentParentMember), 
								axisLabelMinusImage, 
								false, 
								allowDrillDown);

							didAddAdditionalYLabels = true;
							componentParentMember = parent;

							lastCl = cl;
							componentFrom = cl.From;
							componentTo = cl.To;
						} 
						else if (componentParentMember.UniqueName == parent.UniqueName)
						{
							lastCl = cl;
							// Same parent and consecutive tuples: the group's span grows to cover
							// this label.
							componentFrom = Math.Min(componentFrom, cl.From);
							componentTo = Math.Max(componentTo, cl.To);
						}
					}
					
				}

				// Emits the group that is still open at the end of the row.
				if(lastCl != null && componentParentMember != null)
				{
					Tuple lastClTag = lastCl.Tag as Tuple;
					this.AddYAxisLabel(componentFrom, componentTo, this.GetTupleWithDifferentMember(lastClTag, componentParentMember), axisLabelMinusImage,  false, allowDrillDown);
					didAddAdditionalYLabels = true;
					lastCl = null;
					componentParentMember = null;
				}
			}

			// Parent labels come from separate groups and may repeat, for example when a parent's
			// children are interrupted by another member. They are sorted and merged again.
			if(didAddAdditionalYLabels)
			{
				this.RemoveDuplicateYAxisLabels();
			}
		}

		/// <summary>
		/// Returns a copy of t with its last member replaced by m. Example: (Bikes, Jan) with Q1
		/// gives (Bikes, Q1). Returns null for a null or empty tuple, and AddYAxisLabel ignores
		/// null tuples.
		/// </summary>
		private Tuple GetTupleWithDifferentMember(Tuple t, Member m)
		{
			if(t != null && t.Members.Count > 0)
			{
				Tuple retVal = new Tuple();
				foreach(Member currentMember in t.Members)
				{
					retVal.Members.Add(currentMember);
				}

				retVal.Members[retVal.Members.Count - 1] = m;
				return retVal;
			}
			return null;
		}

		private Member YAxisGetLastMemberFromTuple(Tuple t)
		{
			if(t != null && t.Members.Count > 0)
			{
				return t.Members[t.Members.Count - 1];
			}
			return null;
		}

		/// <summary>
		/// Returns the shortest prefix of t whose last member is drilled down, or whose unique
		/// string is in the current report's expanded tuples. Returns null when none matches or no
		/// manager is set.
		/// </summary>
		private Tuple YAxisGetFirstDrilledDownTuple(Tuple t)
		{
			if(this.OlapManager == null)
			{
				return null;
			}

			Tuple tempTuple = new Tuple();
			foreach(Member m in t.Members)
			{
				tempTuple.Members.Add(m);

				if(m.DrilledDown)
				{
					return tempTuple;
				}
				else
				{
					string value = tempTuple.ToUniqueString();

					if(this.OlapManager.CurrentOlapReport.ExpandedTuples.Contains(value))
					{
						return tempTuple;
					}
				}
			}
			return null;
		}




		
		/// <summary>
		/// Returns true for tuples to skip: those whose Visible flag is false and those listed by
		/// UpdateYAxisGridStripLineInfo. Point creation, level collection and label creation all
		/// use it, so their row counts stay in step.
		/// </summary>
		private bool YAxisTupleIsVisible(Tuple t)
		{
			if(!t.Visible)
            {
				return true;
			}

			return _yAxisOutlineNodeVisible.Contains(t.ToUniqueString());
		}
		

		
		/// <summary>
		/// Sorts every label row with CustomLabelComparer. RemoveDuplicateYAxisLabels depends on
		/// this because it only compares each label with its predecessor in that order.
		/// </summary>
		private void SortLabelLists()
		{
			for(int indexRow = 0; indexRow < this.YAxisCustomLabels.Count; ++indexRow)
			{
				ArrayList labelRow = (ArrayList)YAxisCustomLabels[indexRow];
				labelRow.Sort(new CustomLabelComparer());
			}
		}

		/// <summary>
		/// Sorts the labels and merges consecutive labels of the same member.
		/// </summary>
		private void RemoveDuplicateYAxisLabels()
		{
			// Two neighbouring labels merge only when text, last-member unique name and leading
			// members all match. The earlier label widens to the union of both spans and the later
			// one is removed. Example: (A) at 0.5–1.5 and (A) at 1.5–2.5 become one (A) at
			// 0.5–2.5.
			this.SortLabelLists();

			// For each label, check the below label to see if the text matches.
			// Don't simply compare index, because there may be Empty labels in between.
			for(int indexRow = this.YAxisCustomLabels.Count - 1; indexRow >= 0; indexRow--)
			{
				CustomLabel lastCl = null;
				ArrayList labelRow = (ArrayList)this.YAxisCustomLabels[indexRow];
				for(int indexLabel = 0; indexLabel < labelRow.Count; ++indexLabel)
				{
					CustomLabel cl = (CustomLabel)labelRow[indexLabel];
					if(lastCl != null)
					{
						if(lastCl.Text == cl.Text)
						{
							Member m1 = this.YAxisGetLastMemberFromTuple(lastCl.Tag as Tuple);
							Member m2 = this.YAxisGetLastMemberFromTuple(cl.Tag as Tuple);
						
							if(m1 != null && m2 != null && m1.UniqueName == m2.UniqueName)
							{
								if(this.ShouldConsiderCustomLabelsConsecutive(lastCl, cl))
								{
									lastCl.From = Math.Min(lastCl.From, cl.From);
									lastCl.To = Math.Max(lastCl.To, cl.To);

									// Decrementing the index re-examines the label that slid into
									// this slot, comparing it against the widened label, so runs
									// of three or more collapse into one.
									labelRow.RemoveAt(indexLabel);
									--indexLabel;
								}
								else
								{
									lastCl = cl;
								}
							}
							else
							{
								lastCl = cl;
							}
						}
						else
						{
							lastCl = cl;
						}
					}
					else
					{
						lastCl = cl;
					}
				}
			}
		}

		

		private bool ShouldConsiderCustomLabelsConsecutive(CustomLabel cl1, CustomLabel cl2)
		{
			Tuple t1 = cl1.Tag as Tuple;
			Tuple t2 = cl2.Tag as Tuple;
			return this.ShouldConsiderTuplesConsecutive(t1, t2);
		}

		/// <summary>
		/// True when both tuples have the same length and every member except the last matches by
		/// unique name. Example: (Bikes, Jan) and (Bikes, Feb) give true, (Bikes, Jan) and (Cars,
		/// Jan) give false. Single-member tuples always give true.
		/// </summary>
		private bool ShouldConsiderTuplesConsecutive(Tuple t1, Tuple t2)
		{
			if(t1.Members.Count == t2.Members.Count)
			{
				for(int i = 0; i < t1.Members.Count - 1; ++i)
				{
					if(t1.Members[i].UniqueName != t2.Members[i].UniqueName)
					{
						return false;
					}
				}
				return true;
			}
			return false;
		}


		/// <summary>
		/// Row index is Count - Position - 1, using the renumbered positions. With three entries at
		/// positions 0, 1 and 2, the rows are 2, 1 and 0, so the highest position sits in row 0
		/// next to the axis. A level with no entry gives -1, and callers drop the label.
		/// </summary>
		private int GetYAxisLabelRowFromLevel(Member m)
		{
			if (m == null)
			{
				OlapManager.OnErrorDetected(new NullReferenceException(StringDecoder.Decode("ᒲᓗᓝᓎᓛᓗᓊᓕᒉᓎᓛᓛᓘᓛᒗᒉᒶᓎᓖᓋᓎᓛᒉᓙᓊᓛᓊᓖᓎᓝᓎᓛᒉᓒᓜᒉᒷᒾᒵᒵᒗ")));
			}
			// A null member is only reported, so the lookup below still runs with it.
			foreach(LevelEntry r in this.YAxisLabelProcessingList)
			{
				if(r.LevelName == m.LevelUniqueName)
				{
					return this.YAxisLabelProcessingList.Count - r.Position - 1;				
				}
			}

			return -1;
		}

		/// <summary>
		/// Each dimension, or dimension-plus-hierarchy key, gets a base of 100, 200 and so on in
		/// first-seen order, and each level's position is base + LevelDepth. Example: Product first
		/// seen with a depth-2 member gives 102, its depth-1 parent gives 101, and a later
		/// Geography member at depth 1 gives 201. The result is sorted, renumbered and given one
		/// empty label list per level.
		/// </summary>
		private int ProcessYAxisTuples(TupleCollection tuples)
		{
			Hashtable dimensionSortIndex = new Hashtable();

			int currentSortIndex = 100;

			this.YAxisLabelProcessingList.Clear();

			if(this.OlapManager != null)
			{
				CubeDataSchema cds = this.OlapManager.GetDataSchema();

				foreach(Tuple t in tuples)
				{
					if(this.YAxisTupleIsVisible(t))
					{
						continue;
					}

					foreach(Member m in t.Members)
					{
						// Process YAxis tuple.
						LevelEntry cmp = new LevelEntry(m.LevelUniqueName, 0);
						
						// The new entry is checked by level name before its position is set. A
						// level already collected keeps the position from its first occurrence,
						// and its parents are not walked again.
						if(!this.YAxisLabelProcessingList.Contains(cmp))
						{
							Level l = cds.FindLevelByUniqueName(m.LevelUniqueName);

							if(l != null && l.ParentHierarchy != null && l.ParentHierarchy.ParentDimension != null)
							{
								Dimension d = l.ParentHierarchy.ParentDimension;

								// Measure levels get a row only when b_YAxisShowsAllLevels is
								// true. The b_YAxisShowsAllLevels field therefore has to be set
								// before this method runs.
								if(this.b_YAxisShowsAllLevels || d.DimensionType != DimensionType.Measure)
								{
									string uniqueDimensionName = d.UniqueName;

									if(this.OlapManager.CubeBrowserSettings.AllowMultipleHierarchiesFromSameDimensionOnAxis)
									{
										Hierarchy currentHierarchy = l.ParentHierarchy;
										if(m.ParentLevel != null)
										{
											currentHierarchy = m.ParentLevel.ParentHierarchy;
										}

										// Joins the dimension and hierarchy unique names, so two
										// hierarchies of one dimension get separate position bases
										// and do not interleave their levels.
										uniqueDimensionName = uniqueDimensionName + StringDecoder.Decode("ᒉᒘᒉ") + currentHierarchy.UniqueName;
									}



									int topIndexRow = 0;
									if(dimensionSortIndex.ContainsKey(uniqueDimensionName))
									{
										topIndexRow = (int)dimensionSortIndex[uniqueDimensionName];
									}
									else
									{
										topIndexRow = currentSortIndex;
										currentSortIndex += 100;
										dimensionSortIndex[uniqueDimensionName] = topIndexRow;
									}

									cmp.Position = topIndexRow + m.LevelDepth;
									this.YAxisLabelProcessingList.Add(cmp);

									bool stopAfterTopLevel = false;


									// Determine if the dimension shows all parent levels.
									string topLevel = String.Empty;

									AxisDescriptor yAxisDescriptor = this.OlapManager.GetAxisDescriptor(DataAxisType.Row);
									if(yAxisDescriptor != null)
									{
										foreach(DimensionDescriptor dd in yAxisDescriptor.Dimensions)
										{
											if(dd.DimensionName == d.Name || dd.DimensionName == d.UniqueName)
											{

												if(this.OlapManager.CubeBrowserSettings.AllowMultipleHierarchiesFromSameDimensionOnAxis)
												{
													Hierarchy yAxisHierarchy = this.GetHierarchyFromDimension(dd);
													Hierarchy currentHierarchy = l.ParentHierarchy;
													if(m.ParentLevel != null)
													{
														currentHierarchy = m.ParentLevel.ParentHierarchy;
													}

													if(yAxisHierarchy != null && currentHierarchy != null && yAxisHierarchy.UniqueName != currentHierarchy.UniqueName)
													{
														continue;
													}
												}

												// When the descriptor does not show all parent
												// levels, its level name becomes the top of the
												// parent walk. If the member itself is already on
												// that level, no parents are added at all.
												if(dd.ShowAllParentLevels == false)
												{
													topLevel = dd.LevelName;
													// If it doesn't show all parent levels, then keep the info.
													if(m.ParentLevel != null && topLevel.Length > 0)
													{
														if(m.ParentLevel.Name == topLevel || m.ParentLevel.UniqueName == topLevel)
														{
															stopAfterTopLevel = true;
														}
													}
												}
											}
										}
									}

									Member parent = null;
									try
									{
										parent = m.ParentMember;
									}
									catch(Exception ex)
									{
										OlapManager.OnErrorDetected(ex);
									}

									// Walks up the parent chain, adding a row entry for each
									// ancestor level. The walk stops at the descriptor's top level
									// (which still gets its entry), at a missing parent, or at a
									// lookup failure.
									while(parent != null && !stopAfterTopLevel)
									{
										// If the label has no level or if it's not top level member, then 
										// add an additional label.
										if(parent.ParentLevel == null && parent.LevelUniqueName.Length > 0)
										{
											// Fills in the parent's level from the schema when it
											// is missing. This changes the member object, and
											// later calls see the resolved level.
											parent.ParentLevel = cds.FindLevelByUniqueName(parent.LevelUniqueName);
										}

										// Top-level members get no row. A parent whose level still
										// cannot be resolved is added anyway.
										if(parent.ParentLevel == null || !parent.IsTopLevelMember)
										{
											LevelEntry cmp2 = new LevelEntry(parent.LevelUniqueName, 0);
											cmp2.Position = topIndexRow + parent.LevelDepth;
											if(!this.YAxisLabelProcessingList.Contains(cmp2))
											{
												this.YAxisLabelProcessingList.Add(cmp2);
											}
										}

										if(parent.ParentLevel != null && topLevel.Length > 0)
										{
											// If it doesn't show all parent levels, then keep the info.
											if(parent.ParentLevel.Name == topLevel || parent.ParentLevel.UniqueName == topLevel)
											{
												stopAfterTopLevel = true;
											}
										}

										try
										{
											parent = parent.ParentMember;
										}
										catch(Exception ex)
										{
											parent = null;
											OlapManager.OnErrorDetected(ex);
										}
									}
								}
							}
							else
							{
								// A level that is missing from the schema, or that has no parent
								// hierarchy or dimension, is reported, and the member gets no row,
								// so its labels are dropped.
								OlapManager.OnErrorDetected(new NullReferenceException(StringDecoder.Decode("ᒲᓗᓝᓎᓛᓗᓊᓕᒉᓎᓛᓛᓘᓛᒗᒉᒭᓒᓖᓎᓗᓜᓒᓘᓗᒉᓕᓎᓟᓎᓕᒉᓘᓛᒉᓒᓝᒐᓜᒉᓙᓊᓛᓎᓗᓝᒉᓒᓜᒉᒷᒾᒵᒵᒗ")));
							}
						}
					}
				}
			}

			// Sorting uses LevelEntry's own ordering. Positions are then replaced by the 0-based
			// order that GetYAxisLabelRowFromLevel relies on.
			this.YAxisLabelProcessingList.Sort();
			this.YAxisCustomLabels.Clear();

			int index = 0;
			foreach(LevelEntry co in this.YAxisLabelProcessingList)
			{
				co.Position = index++;
				this.YAxisCustomLabels.Add(new ArrayList());
			}

			return this.YAxisLabelProcessingList.Count;
		}

		
		/// <summary>
		/// Counts the distinct unique names of measure members on visible row tuples. If a member
		/// does not know its dimension, the dimension is found through the schema level of the same
		/// name.
		/// </summary>
		private int GetMaxTupleSize(TupleCollection tuples)
		{
			ArrayList measureDimensions = new ArrayList();

			foreach(Tuple t in tuples)
			{
				if(this.YAxisTupleIsVisible(t))
				{
					continue;
				}

				foreach(Member m in t.Members)
				{
					Dimension memberDim = m.GetDimension();
	
					if(memberDim == null && this.OlapManager != null && m.LevelUniqueName.Length > 0)
					{
						CubeDataSchema schema = this.OlapManager.GetDataSchema();
						Level level = schema.FindLevelByUniqueName(m.LevelUniqueName);
						if(level != null && level.ParentHierarchy != null && level.ParentHierarchy.ParentDimension != null)
						{
							memberDim = level.ParentHierarchy.ParentDimension;
						}
					}

					if(memberDim != null && memberDim.DimensionType == DimensionType.Measure)
					{
						if(!measureDimensions.Contains(m.UniqueName))
						{
							measureDimensions.Add(m.UniqueName);
						}
					}
				}
			}

			return measureDimensions.Count;
		}
		/// <summary>
		/// Places a label with the last member's caption on that member's level row and stores the
		/// whole tuple in Tag for merging and for GetDataPointCategoricalTuple. A null tuple, an
		/// empty tuple or a level without a row adds nothing.
		/// </summary>
		private void AddYAxisLabel(double from, double to, Tuple t, string image, bool noImage, bool allowDrillDown)
		{
			if(t != null && t.Members.Count > 0)
			{
				Member toMember = t.Members[t.Members.Count - 1];
				int labelRow = this.GetYAxisLabelRowFromLevel(toMember);
	
				if(labelRow >= 0)
				{
					CustomLabel cl = new CustomLabel(from,
						to, 
						toMember.Caption, 
						labelRow,
						LabelMark.Box);
					
					cl.Tag = t;
					// Spans built from visible-row indices i..i+1 move to i+0.5..i+1.5, which is
					// the range GetDataPointCategoricalTuple tests with pointIndex + 1. Parent
					// labels pass false because their spans were copied from labels already
					// shifted.
					if(noImage)
					{
						cl.From += 0.5;
						cl.To += 0.5;
					}
					// An explicit image such as the minus image wins; otherwise members with
					// children get the plus image. Without drill-down, labels carry no image.
					if(allowDrillDown)
					{
						if(image.Length > 0)
						{
							cl.Image = image;
						}
						else if(toMember.HasChildMembers)
						{
							cl.Image = this.GetImageFromMember(toMember);
						}


						cl.ImageTranspColor = Color.Red;
					}

					((ArrayList)this.YAxisCustomLabels[labelRow]).Add(cl);
				}
			}
		}




		
		/// <summary>
		/// Returns the plus key for any non-null member. The only caller checks HasChildMembers
		/// first.
		/// </summary>
		private string GetImageFromMember(Member m)
		{		
			if(m != null)
			{
				return axisLabelPlusImage;
			}
			return string.Empty;
		}
		#endregion
        
        #endregion

        #region SetupChartTitle Method
        /// <summary>
		/// Displays or hides the 'No data' chart title.
		/// </summary>
		/// <param name="noData">If true, display the 'No data' chart title.</param>
		private void SetupChartTitle(bool noData)
		{
			// Setup the chart title.
			if(this.Titles.IndexOf(StringDecoder.Decode("ᒷᓘᒭᓊᓝᓊ")) >= 0)
			{
				// The title is shown when no series has points. Its text is refreshed from the
				// manager each time, so localized text follows the current manager.
				this.Titles[StringDecoder.Decode("ᒷᓘᒭᓊᓝᓊ")].Visible = noData;
                if (this.OlapManager != null)
				{
					this.Titles[StringDecoder.Decode("ᒷᓘᒭᓊᓝᓊ")].Text = this.OlapManager.LocalizableStrings.NoDataChartTitle;
				}
			}
		}

		/// <summary>
		/// Displays the title of the data being shown in the chart.
		/// </summary>
		internal void UpdateDataTitle()
		{
			// Does nothing when the title is absent, for example after a template that removed it.
			// The title is hidden whenever the text is empty, including when no manager is set.
			if(this.Titles.IndexOf(StringDecoder.Decode("ᒶᓊᓒᓗᒽᓒᓝᓕᓎ")) >= 0)
			{
				string s = String.Empty;
				if(this.OlapManager != null)
				{
					s = this.OlapManager.GetDataTitle();

					// Example: a 250-character title keeps its first 200 characters followed by
					// the StringDecoder suffix.
					if(s.Length > 200)
					{
						s = s.Substring(0, 200) + StringDecoder.Decode("ᒉᒗᒗᒗ");
					}
				}
				this.Titles[StringDecoder.Decode("ᒶᓊᓒᓗᒽᓒᓝᓕᓎ")].Text = s;
				this.Titles[StringDecoder.Decode("ᒶᓊᓒᓗᒽᓒᓝᓕᓎ")].Visible = (s.Length > 0);
			}
		}


		#endregion

		#region OlapDataBind

		/// <summary>
		/// Populates the chart with the current OLAP data.
		/// </summary>
		public void OlapDataBind()
		{
			this.PopulateFromCurrentData(true);
		}

		/// <summary>
		/// Populates the chart with the current OLAP data.
		/// </summary>
		[Obsolete("Use OlapDataBind instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void PopulateChartData()
		{
			this.PopulateFromCurrentData(true);
		}


		
		/// <summary>
		/// Populates the chart with the current OLAP data, if forced or not yet populated.
		/// </summary>
		internal void PopulateFromCurrentData(bool populateChart)
		{
			// Passing false populates only when no population has completed yet. Errors from
			// fetching or binding are reported to the manager rather than thrown, and the flag
			// then stays unchanged.
			if(populateChart || !this.b_DataWasPopulated)
			{
				if(this.OlapManager != null)
				{
					try
					{
						CellSet cellSet = this.OlapManager.GetCurrentData();
					
						if(cellSet != null)
						{
							this.PopulateChartData(cellSet);
						}
					}
					catch(Exception ex)
					{
						this.OlapManager.OnErrorDetected(ex);
					}
				}
			}
		}
		
		/// <summary>
		/// Populates the OLAP chart with the data from the given cell set.
		/// </summary>
        /// <param name="cellSet">A <see cref="CellSet"/> object returned by the <see cref="OlapManager"/> object.</param>
		public virtual void OlapDataBind(CellSet cellSet)
		{
			this.PopulateChartData(cellSet);
		}

		/// <summary>
		/// Populates the OLAP chart with the data from the given cell set.
		/// </summary>
		/// <param name="cellSet">The <see cref="CellSet"/> object.</param>
		[Obsolete("Use OlapDataBind instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void PopulateChartData(CellSet cellSet)
		{
			// A null cell set throws before any chart state is changed.
			if(cellSet == null)
			{
				throw(new ArgumentNullException(StringDecoder.Decode("ᓌᓎᓕᓕᒼᓎᓝ")));
			}

			// Chart types of the previously generated series are captured before
			// PrepareChartForData removes them, so a user's type choice survives repopulation.
			// They are reapplied cyclically below: old types [Line, Column] on three new series
			// give Line, Column, Line.
			string chartType = string.Empty;
			List<Series> seriesArray = new List<Series>();
			foreach(Series series in this.Series)
			{
				if( series.IsAttributeSet( StringDecoder.Decode("ᓈᒸᓕᓊᓙᒭᓊᓝᓊᒼᓎᓛᓒᓎᓜᓈ") ) )
				{
					seriesArray.Add( series );
				}
			}
			if( seriesArray.Count > 0 )
			{
				chartType = seriesArray[0].ChartType;
			}

			// Initialization must come first, because PrepareChartForData and the code below index
			// ChartAreas[0], which OnInitializeChart creates when missing.
			this.EnsureInitialized();

			// Remove the series and generated elements from the previous data set.
			this.PrepareChartForData();

			// Must be set before BindCellSet, because AddOlapChartSeries reads it to hide legend
			// entries and to skip KPI images.
			this.b_MultiSeriesChart = this.IsOlapChartTypeMultiSeries(chartType);

			// Populate the chart.
			this.BindCellSet(cellSet);

			if(seriesArray.Count > 0)
			{
				int i1 = 0;

				foreach(Series series in this.Series)
				{
					if( series.IsAttributeSet( StringDecoder.Decode("ᓈᒸᓕᓊᓙᒭᓊᓝᓊᒼᓎᓛᓒᓎᓜᓈ") ) )
					{
						series.ChartType = seriesArray[i1 % seriesArray.Count].ChartType;
						i1++;
					}
				}
			}

			// X axis view points exist (already zoomed in to some degree)
			if (!double.IsNaN(this.ChartAreas[0].AxisX.View.Position) && !double.IsNaN(this.ChartAreas[0].AxisX.View.Size))
			{
				// ReCalc updates AxisX.Maximum for the new points before the kept zoom is checked
				// against it.
				this.ChartAreas[0].ReCalc();
				// Don't zoom in too far on too small of a data set
				if (this.ChartAreas[0].AxisX.View.Size >= this.ChartAreas[0].AxisX.Maximum)
				{
					this.ChartAreas[0].AxisX.View.Position = double.NaN;
					this.ChartAreas[0].AxisX.View.Size = double.NaN;
				}
				// While zoomed in, don't give the option to scroll past the end.
				else if (this.ChartAreas[0].AxisX.View.Position + this.ChartAreas[0].AxisX.View.Size >= this.ChartAreas[0].AxisX.Maximum)
				{
					// Example: with maximum 10, position 8 and size 5, the position becomes 5 so
					// the view ends at the last category.
					this.ChartAreas[0].AxisX.View.Position = this.ChartAreas[0].AxisX.Maximum - this.ChartAreas[0].AxisX.View.Size;
				}
			}
			
			// More than 50 labels turn word wrap off; the XOR only runs after the bit is confirmed
			// set, so it always clears it. Otherwise the bit is set again.
			if(this.ChartAreas[0].AxisX.CustomLabels.Count > 50)
			{
				if((this.ChartAreas[0].AxisX.LabelsAutoFitStyle & LabelsAutoFitStyle.WordWrap) == LabelsAutoFitStyle.WordWrap)
				{
					this.ChartAreas[0].AxisX.LabelsAutoFitStyle = this.ChartAreas[0].AxisX.LabelsAutoFitStyle ^ LabelsAutoFitStyle.WordWrap;
				}
			}
			else
			{
				if((this.ChartAreas[0].AxisX.LabelsAutoFitStyle & LabelsAutoFitStyle.WordWrap) != LabelsAutoFitStyle.WordWrap)
				{
					this.ChartAreas[0].AxisX.LabelsAutoFitStyle = this.ChartAreas[0].AxisX.LabelsAutoFitStyle  | LabelsAutoFitStyle.WordWrap;
				}
			}

			this.UpdateDataTitle();

			// In multi-series mode, series are first spread into areas, and styles go to series in
			// generated areas or the first area. Otherwise the view is limited first, and styles
			// go to series in the first area or the area with the StringDecoder default name.
			if(this.b_MultiSeriesChart)
			{
				this.ShowMultiChartAreaResults();

				foreach(ChartArea chartArea in this.ChartAreas)
				{
					if(this.IsMultiChartArea(chartArea) || chartArea == this.ChartAreas[0])
					{
						foreach(Series series in this.Series)
						{
							if(series.ChartArea == chartArea.Name)
							{
								series[StringDecoder.Decode("ᒹᓒᓎᒭᓛᓊᓠᓒᓗᓐᒼᓝᓢᓕᓎ")] = this.PieDrawingStyle.ToString();
								series[StringDecoder.Decode("ᒭᓛᓊᓠᓒᓗᓐᒼᓝᓢᓕᓎ")] = this.BarDrawingStyle.ToString();
							}
						}
					}
				}
			}
			else
			{
				this.LimitMaxNumberOfPointsInView(chartType);

				foreach(Series series in this.Series)
				{
					if(series.ChartArea == this.ChartAreas[0].Name || series.ChartArea == StringDecoder.Decode("ᒭᓎᓏᓊᓞᓕᓝ"))
					{
						series[StringDecoder.Decode("ᒭᓛᓊᓠᓒᓗᓐᒼᓝᓢᓕᓎ")] = this.BarDrawingStyle.ToString();
						series[StringDecoder.Decode("ᒹᓒᓎᒭᓛᓊᓠᓒᓗᓐᒼᓝᓢᓕᓎ")] = this.PieDrawingStyle.ToString();
					}
				}
			}

			// Reached only when everything above succeeded. An exception skips both the event and
			// the populated flag.
			this.OnOlapDataPopulated();
            this.b_DataWasPopulated = true;
		}

		/// <summary>
		/// Responds to a chart command.
		/// </summary>
		protected void OnCommandFired(CommandFiredArgs e)
		{
            // The command type is formatted as its enum name using the StringDecoder format
            // specifier. Commands are then told apart by substring tests on that name.
            string commandType = Enum.Format(typeof(ChartCommandType), e.Command.CommandType, StringDecoder.Decode("ᓐ"));
            if (commandType.Contains(StringDecoder.Decode("ᒼᓎᓕᓎᓌᓝᒹᓊᓕᓎᓝᓝᓎ")))
            {
                // the palette's colours stay with the series when the data is repopulated
                this.CollectSeriesColors();

                foreach (ChartArea chartArea in this.ChartAreas)
                {
                    chartArea.AxisX.MinorTickMark.LineColor = Color.Transparent;
                }

                // Legend items are recoloured only when the first series is a generated one in a
                // multi-series chart type, since only that mode builds legend items from point
                // keys.
                if (this.Series.Count > 0)
                {
                    if (!this.Series[0].IsAttributeSet(StringDecoder.Decode("ᓈᒸᓕᓊᓙᒭᓊᓝᓊᒼᓎᓛᓒᓎᓜᓈ")))
                    {
                        return;
                    }

                    if (!this.IsOlapChartTypeMultiSeries(this.Series[0].ChartType))
                    {
                        return;
                    }

                    this.UpdateLegendItemColors();
                }
                return;
            }

            // Every other command must contain the second StringDecoder fragment, or it is
            // ignored.
            if (!commandType.Contains(StringDecoder.Decode("ᒼᓎᓕᓎᓌᓝᒬᓑᓊᓛᓝ")))
            {
                return;
            }

            // Auto titles and legend items from the previous mode are removed before deciding
            // whether the new type spreads series over areas.
            this.RemoveAutoCreatedTitles();

            this.Legend.CustomItems.Clear();
            bool isMultipleDrawingStyle = IsMultipleDrawingStyleSwitch(e.Command.CommandType);

            if (isMultipleDrawingStyle)
            {
                this.ShowMultiChartAreaResults();
                return;
            }

            // For a single-area type, every series returns to the first area and the legend. The
            // generated areas are then deleted, and the index advances only when nothing was
            // removed.
            foreach (Series s in this.Series)
            {
                s.ChartArea = this.ChartAreas[0].Name;
                s.ShowInLegend = true;
            }

            if (this.ChartAreas.Count > 1)
            {
                int i = 0;
                while (this.ChartAreas.Count > i)
                {
                    if (this.IsMultiChartArea(this.ChartAreas[i]))
                    {
                        this.ChartAreas.RemoveAt(i);
                    }
                    else
                    {
                        i++;
                    }
                }
            }
		}

        /// <summary>
        /// Identifies areas created by GetUniqueChartAreaName by the prefix that method puts into
        /// their names.
        /// </summary>
        private bool IsMultiChartArea(ChartArea area)
        {
            return area.Name.IndexOf(StringDecoder.Decode("ᓈᓈᒹᓒᓎᒬᓑᓊᓛᓝᒪᓛᓎᓊᓈᓈ")) > -1;
        }

        /// <summary>
        /// ApplyPaletteColors runs before point colours are read, so legend items named by each
        /// point's key get the colour the palette assigns.
        /// </summary>
        private void UpdateLegendItemColors()
        {
            foreach (Series series in this.Series)
            {
                this.ApplyPaletteColors();
                
                foreach (DataPoint point in series.Points)
                {
                    if (point[StringDecoder.Decode("ᓈᓈᓈᒵᓎᓐᓎᓗᓍᒪᓝᓝᓛᓈᓈᓈ")] != null)
                    {
                        string key = point[StringDecoder.Decode("ᓈᓈᓈᒵᓎᓐᓎᓗᓍᒪᓝᓝᓛᓈᓈᓈ")];
                        this.SetLegendColor(key, point.Color);
                    }
                }
            }
        }

        /// <summary>
        /// Updates every legend item whose name matches the key, not just the first one.
        /// </summary>
        private void SetLegendColor(string key, Color col)
        {
            foreach (LegendItem item in this.Legend.CustomItems)
            {
                if (key == item.Name)
                {
                    item.Color = col;
                }
            }
        }

        /// <summary>
        /// True only for names that start with the second OnCommandFired fragment and end with one
        /// of the comma-separated names. The same list decides multi-series mode in
        /// IsOlapChartTypeMultiSeries.
        /// </summary>
        private bool IsMultipleDrawingStyleSwitch(ChartCommandType command)
        {
            string commandType = Enum.Format(typeof(ChartCommandType), command, StringDecoder.Decode("ᓐ"));

            string[] arr = StringDecoder.Decode("ᒹᓒᓎᒕᒭᓘᓞᓐᓑᓗᓞᓝᒕᒯᓞᓗᓗᓎᓕᒕᒹᓢᓛᓊᓖᓒᓍ").Split(new char[] { ',' });
        
            if (!commandType.StartsWith(StringDecoder.Decode("ᒼᓎᓕᓎᓌᓝᒬᓑᓊᓛᓝ")))
            {
                return false;
            }

            for (int i = 0; i < arr.Length; i++)
            {
                if (commandType.EndsWith(arr[i]))
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsOlapChartTypeMultiSeries(string chartType)
        {
            // Substring containment in the StringDecoder list: any chart type name that occurs
            // inside that list matches, and an empty type never matches.
            if (string.Empty != chartType && StringDecoder.Decode("ᒹᓒᓎᒕᒭᓘᓞᓐᓑᓗᓞᓝᒕᒯᓞᓗᓗᓎᓕᒕᒹᓢᓛᓊᓖᓒᓍ").Contains(chartType))
            {
                return true;
            }

            return false;
        }
		
		/// <summary>
		/// Chart types whose name lacks the StringDecoder fragment count longest series × series
		/// count and divide the view by the series count. Example: 3 series of 10 points with limit
		/// 16 give 30 &gt; 16, so size = max(1, 16 / 3) = 5 by integer division. With the fragment,
		/// 10 ≤ 16, so the full range is shown.
		/// </summary>
		private void LimitMaxNumberOfPointsInView(string chartType)
		{
			if(this._maxNumberOfPointsInView > 0)
			{
				int maxNumberOfPoints = 0;
				int numberOfSeries = 0;

				foreach(Series series in this.Series)
				{
					if(series.IsAttributeSet(StringDecoder.Decode("ᓈᒸᓕᓊᓙᒭᓊᓝᓊᒼᓎᓛᓒᓎᓜᓈ")))
					{
						maxNumberOfPoints = Math.Max(maxNumberOfPoints, series.Points.Count);
						++numberOfSeries;
					}
				}

				if(numberOfSeries > 0)
				{
					if(chartType.IndexOf(StringDecoder.Decode("ᒼᓝᓊᓌᓔᓎᓍ")) == -1)
					{
						maxNumberOfPoints *= numberOfSeries;
					}

					if(maxNumberOfPoints > this._maxNumberOfPointsInView)
					{
						// The position is set only when unzoomed, so an existing scroll position
						// is kept.
						if(Double.IsNaN(this.ChartAreas[0].AxisX.View.Position))
						{
							this.ChartAreas[0].AxisX.View.Position = 0;
						}

						if(chartType.IndexOf(StringDecoder.Decode("ᒼᓝᓊᓌᓔᓎᓍ")) == -1)
						{
							this.ChartAreas[0].AxisX.View.Size = Math.Max(1, this._maxNumberOfPointsInView / numberOfSeries);
						}
						else
						{
							this.ChartAreas[0].AxisX.View.Size = this._maxNumberOfPointsInView;
						}
					}
					else
					{
						this.ChartAreas[0].AxisX.View.Size = Double.NaN;
						this.ChartAreas[0].AxisX.View.Position = Double.NaN;
					}
					
				}
			}
		}

		/// <summary>
		/// Removes generated series and every other series bound to the main area or to the area
		/// with the StringDecoder default name. Series in other areas survive. The index is
		/// decremented so the element that shifted into the slot is checked.
		/// </summary>
		private void RemoveOlapChartSeries()
		{
			string mainChartAreaName = this.ChartAreas.Count > 0 ? this.ChartAreas[0].Name : StringDecoder.Decode("ᒭᓎᓏᓊᓞᓕᓝ");
			for (int i = 0; i < this.Series.Count; ++i)
			{
				if(this.Series[i].IsAttributeSet(StringDecoder.Decode("ᓈᒸᓕᓊᓙᒭᓊᓝᓊᒼᓎᓛᓒᓎᓜᓈ")))
				{
					this.Series.RemoveAt(i);
					--i;
				}
				else if(this.Series[i].ChartArea == mainChartAreaName || this.Series[i].ChartArea == StringDecoder.Decode("ᒭᓎᓏᓊᓞᓕᓝ"))
				{
					this.Series.RemoveAt(i);
					--i;
				}
			}
		}

		/// <summary>
		/// The row axis (axis 0) is evaluated for hidden tuples first, because AddOlapChartSeries
		/// and the label code both skip tuples by that result.
		/// </summary>
		internal void BindCellSet(CellSet cellSet)
		{
			this.RemoveOlapChartSeries();

			if(cellSet.Axes.Count == 1 || cellSet.Axes.Count == 2)
			{
				this.UpdateYAxisGridStripLineInfo(cellSet.Axes[0].TupleSet);
			}

			// Each position holds an index into one cell-set axis. For two axes, position 1 is
			// fixed per series and position 0 is stepped over rows by AddOlapChartSeries.
			int[] cellCoords = new int[cellSet.Axes.Count];

			if(cellSet.Axes.Count == 1)
			{
				// A single-axis cell set yields one series with no column tuple and no name, so
				// the library's default naming applies.
				this.AddOlapChartSeries(cellSet, null, string.Empty, cellCoords, 0);
			}
			else if(cellSet.Axes.Count == 2)
			{
				int columnIndex = 0;
				foreach(Tuple columnTuple in cellSet.Axes[1].TupleSet)
				{
					if(columnTuple.Visible)
					{
						// Build series name.
						string seriesName = String.Empty;

						bool showSeries = true;
						// A column tuple with any empty caption or any top-level member produces
						// no series. The name joins member strings with the StringDecoder
						// separator.
						foreach(Member m1 in columnTuple.Members)
						{
							if(seriesName.Length > 0)
							{
								seriesName += StringDecoder.Decode("ᒉᒖᒉ");
							}

							string seriesMemberCaption = m1.ToString();

							seriesName += seriesMemberCaption;

							if(seriesMemberCaption.Length == 0)
							{
								showSeries = false;
								break;
							}

							if(m1.IsTopLevelMember)
							{
								showSeries = false;
								break;
							}
						}


						if(showSeries)
						{
							cellCoords[1] = columnIndex;
							this.AddOlapChartSeries(cellSet, columnTuple, seriesName.Trim(), cellCoords, 0);
						}
					}
					// Counts every column tuple, hidden ones included, because it is a cell-set
					// coordinate and not a series index.
					columnIndex++;
				}
			}
			else if(cellSet.Axes.Count > 2)
			{
				// Cell sets with more than two axes are reported to the manager and get no series,
				// so the no-data title is shown.
				OlapManager.OnErrorDetected(new System.InvalidOperationException(StringDecoder.Decode("ᒸᓕᓊᓙᒉᒬᓑᓊᓛᓝᒉᓍᓘᒉᓗᓘᓝᒉᓜᓞᓙᓙᓘᓛᓝᒉᓛᓎᓜᓞᓕᓝᒉᓌᓎᓕᓕᒉᓜᓎᓝᓜᒉᓠᓒᓝᓑᒉᓖᓘᓛᓎᒉᓝᓑᓊᓗᒉᒛᒉᓊᓡᓎᓜᒗ")));
			}

			// Any series with points, including series that are not generated, counts as data.
			// Labels are then built and the no-data title hidden.
			if(!this.AllSeriesAreEmpty())
			{
				this.SetupYAxisLabels(cellSet, 0);
				this.SetupChartTitle(false);
				return;
			}

			this.SetupChartTitle(true);
		}

		private bool AllSeriesAreEmpty()
		{
			foreach(Series s in this.Series)
			{
				if(s.Points.Count > 0)
				{
					return false;
				}
			}
			return true;
		}

        /// <summary>
        /// Collects the colors of the series in the Series collection and adds them to the 
        /// series color table for preservation of series colors when the data is repopulated.
        /// </summary>
        protected internal void CollectSeriesColors()
        {
            // Rebuilt from scratch from generated series that have an explicit colour, so names no
            // longer present lose their entry.
            this.seriesColorTable.Clear();

            foreach (Series s in this.Series)
            {
                if (s.Color != Color.Empty && s.IsAttributeSet(StringDecoder.Decode("ᓈᒸᓕᓊᓙᒭᓊᓝᓊᒼᓎᓛᓒᓎᓜᓈ")))
                {
                    this.seriesColorTable.Add(s.Name.GetHashCode(), s.Color);
                }
            }
        }

        protected Color GetSeriesColor(Tuple seriesTuple, string seriesName)
        {
            // A name seen before keeps its colour. A new name takes the palette entry at table
            // count modulo palette length. Example: a 10-colour palette with 12 stored names gives
            // index 2. Custom palette colours take precedence over the named palette.
            if (this.seriesColorTable.ContainsKey(seriesName.GetHashCode()))
            {
                return (Color)this.seriesColorTable[seriesName.GetHashCode()];
            }
            else
            {
                Color[] paletteColors;
                if (this.PaletteCustomColors.Length > 0)
                {
                    paletteColors = this.PaletteCustomColors;
                }
                else
                {
                    paletteColors = Dundas.Charting.WinControl.Utilities.ChartPaletteColors.GetPaletteColors(this.Palette);
                }

                int colorIndex = this.seriesColorTable.Count;

                while (colorIndex >= paletteColors.Length)
                {
                    colorIndex -= paletteColors.Length;
                }

                Color c = paletteColors[colorIndex];

                this.seriesColorTable.Add(seriesName.GetHashCode(), c);

                return c;
            }
        }

		private void AddOlapChartSeries(CellSet cellSet, Tuple seriesTuple, string seriesName, int[] cellCoords, int axisIndex)
		{
			// Create new series
			Series olapSeries = new Series();
            // The saved settings are applied before the marker attribute is set, so custom
            // attributes from the saved settings cannot drop that marker.
            LoadSeriesProperties( olapSeries );
			// The marker attribute is how RemoveOlapChartSeries, CollectSeriesColors and the
			// chart-type logic recognize series created here.
			olapSeries[StringDecoder.Decode("ᓈᒸᓕᓊᓙᒭᓊᓝᓊᒼᓎᓛᓒᓎᓜᓈ")] = StringDecoder.Decode("ᓝᓛᓞᓎ");

			// Indexed X values place points at consecutive category slots, so label spans computed
			// from visible-row counts line up with points.
			olapSeries.XValueIndexed = true;

			// Set series name
			if(seriesName.Length > 0)
			{
				olapSeries.LegendText = seriesName;
				string seriesUniqueName = seriesName;
				int nameAppendNumber = 1;
				// Example: if a series named Sales exists, the new one becomes Sales1, then
				// Sales2, while LegendText stays Sales.
				while(this.Series.GetIndex(seriesUniqueName) >= 0)
				{
					seriesUniqueName = seriesName + nameAppendNumber.ToString();
					++nameAppendNumber;
				}

				olapSeries.Name = seriesUniqueName;
			}
			this.Series.Add(olapSeries);
			
			if(this.b_MultiSeriesChart)
				olapSeries.ShowInLegend = false;

            if (this.seriesUsingSecondaryYAxis.ContainsKey(olapSeries.Name.GetHashCode()))
            {
                olapSeries.YAxisType = AxisType.Secondary;
            }

			// Populate each series with data
			//
			if(axisIndex >= 0)
			{
				// rowIndex counts every tuple because it is the cell coordinate. Points are added
				// only for visible rows, so hidden rows take up no category slot.
				int rowIndex = 0;
				foreach(Tuple rowTuple in cellSet.Axes[axisIndex].TupleSet)
				{
					if(!this.YAxisTupleIsVisible(rowTuple))
					{
						ImageAnnotation image = null;
						cellCoords[axisIndex] = rowIndex;

						// Get cell data value
						Cell c = cellSet.GetCell(cellCoords);

						// Create new data point
						DataPoint point = new DataPoint();
						bool drawStatus = false;
			
                        // Looks up a KPI image for the cell value only in single-area charts with
                        // KPI images enabled. A non-empty path switches the point to an image
                        // annotation.
                        if (!this.b_MultiSeriesChart && this.ShowKpiImages)
                        {
                            // If the cell has a KPI status image, display it in an annotation anchored to the point.
                            string returnedImageName = String.Empty;
                            string imagePath = OlapHelper.GetKpiImageForMember(this.OlapManager, seriesTuple, 1, c.Value, out returnedImageName);
                            if (!String.IsNullOrEmpty(imagePath))
                            {
                                drawStatus = true;
                                string annotationImageName = imagePath;

                                #region Add annotation
                                // Each image is registered once under its path. A file on disk
                                // wins over an embedded resource looked up relative to the
                                // OlapChart type.
                                if (Images.GetIndex(annotationImageName) == -1)
                                {
                                    // Use the file if it exists, otherwise the embedded resource.
                                    System.Drawing.Bitmap resourceBitmap = null;
                                    if (File.Exists(imagePath))
                                    {
                                        resourceBitmap = new Bitmap(imagePath);
                                    }
                                    else
                                    {
                                        resourceBitmap = new Bitmap(typeof(OlapChart), imagePath);
                                    }

                                    this.Images.Add(annotationImageName, resourceBitmap);
                                }

                                int annotationImageHeight = this.Images[annotationImageName].Image.Height;


                                image = new ImageAnnotation();
                                // The name starts with the prefix RemoveOlapImageAnnotations looks
                                // for. The current annotation count is formatted into the rest of
                                // it.
                                image.Name = string.Format(StringDecoder.Decode("ᓈᓈᓘᓕᓊᓙᓈᓒᓖᓊᓐᓎᓤᒙᓦᓈᓈ"), this.Annotations.Count);
                                image.Image = annotationImageName;
                                image.AllowAnchorMoving = false;
                                image.AllowMoving = false;
                                image.AllowResizing = true;
                                image.AllowSelecting = false;
                                image.AllowTextEditing = false;
                                this.Annotations.Add(image);


                                // Image height as a percentage of the control height minus one.
                                // Example: a 20-pixel image in a 401-pixel control gives 5, so the
                                // offset is 5 + 5 = 10. It stays 0 when the control is not taller
                                // than the image. Images returned under the StringDecoder name get
                                // only the base spacing.
                                float divider = 0;
                                if ((this.Height - 1) > annotationImageHeight)
                                {
                                    divider = ((float)annotationImageHeight * 100) / ((float)this.Height - 1);
                                }
                                

                                if (returnedImageName == StringDecoder.Decode("ᓝᓛᓎᓗᓍ"))
                                {
                                    image.AnchorOffsetY = AnnotationSpacingY;
                                }
                                else
                                {
                                    image.AnchorOffsetY = AnnotationSpacingY + divider;
                                }
                                #endregion  
                            }
                        }   
						

						// The point is added before its tooltip and label are set, so the
						// annotation below can anchor to a point already in the series.
						olapSeries.Points.Add(point);

						point.ToolTip = GetOlapSeriesPointTooltip(c, rowTuple, seriesTuple);
						point.Label = GetOlapSeriesPointlabel(c, rowTuple, seriesTuple);
                        if (drawStatus)
                        {
                            // KPI points get no Y value. The annotation carries the point's
                            // tooltip, and the whole series leaves the legend.
                            point.Empty = true; //empty this data point so that it is not shown
                            if (image != null)
                            {
                                image.AnchorDataPoint = point;
                                image.ToolTip = point.ToolTip;
                            }
                            olapSeries.ShowInLegend = false;
                        }
                        else
                        {
                            // Save y value
                            //
                            point.SetValueY(c.Value);
                        }


						// Save point attributes
						//
						StringBuilder sb = new StringBuilder();
						// The row member captions, formatted with the StringDecoder pattern, form
						// the key under which ShowMultiChartAreaResults and UpdateLegendItemColors
						// create and colour legend items.
						foreach(Member m in rowTuple.Members)
						{
							sb.AppendFormat(StringDecoder.Decode("ᓤᒙᓦᒉ"), m.Caption);
						}

						point[StringDecoder.Decode("ᓈᓈᓈᒵᓎᓐᓎᓗᓍᒪᓝᓝᓛᓈᓈᓈ")] = sb.ToString();

                        #region error handling
                        // Error cells keep their value but get the error marker, and their tooltip
                        // is replaced.
                        if (c.Properties.FindByName(StringDecoder.Decode("ᓎᓛᓛᓘᓛᒬᓘᓍᓎ")) != null)
                        {
                            point.MarkerColor = this._errorMarkerColor;
                            point.MarkerStyle = this._errorMarkerStyle;
                            point.MarkerSize = this._errorMarkerSize;
                            point.ToolTip = _errorTooltipText;
                        }
                        #endregion
					}
					++rowIndex;
				}
			}

			// Save color
			olapSeries.Color = GetSeriesColor(seriesTuple, olapSeries.Name);

			// Customization
			olapSeries.BorderColor = Color.FromArgb(64, 64, 64);
			olapSeries.BorderWidth = 1;
			olapSeries.BackGradientType = GradientType.None;
			olapSeries.BackHatchStyle = ChartHatchStyle.None;
		}

		private void ShowMultiChartAreaResults()
		{
			// The first area's background and border are saved so every area created below copies
			// them.
			ChartArea chartArea = this.ChartAreas[0];
			// save the background settings of the main chart ChartArea
			Color color = chartArea.BackColor;
			GradientType backgroundGradientType = chartArea.BackGradientType;
			Color backgroundGradientEndColor = chartArea.BackGradientEndColor;
			ChartHatchStyle backHatchStyle = chartArea.BackHatchStyle;
			Color borderColor = chartArea.BorderColor;
			ChartDashStyle borderStyle = chartArea.BorderStyle;
			int borderWidth = chartArea.BorderWidth;

			// Put each series in its own ChartArea
			for (int i = 0; i < this.Series.Count && (MaxNumberOfSeries == 0 ? true : i < MaxNumberOfSeries); ++i)
			{
				Series s = this.Series[i];
				
				if (this.ChartAreas.Count <= i)
				{
					chartArea = new ChartArea();
					chartArea.Name = this.GetUniqueChartAreaName();
					chartArea.BackColor = color;
					chartArea.BackGradientType = backgroundGradientType;
					chartArea.BackGradientEndColor = backgroundGradientEndColor;
					chartArea.BackHatchStyle = backHatchStyle;
					chartArea.BorderColor = borderColor;
					chartArea.BorderStyle = borderStyle;
					chartArea.BorderWidth = borderWidth;
					this.ChartAreas.Add(chartArea);
				}
				else
					chartArea = this.ChartAreas[i];

				s.ChartArea = chartArea.Name;
				s.ShowInLegend = false;

				if (this._seriesWidth != 0)
				{
					s[StringDecoder.Decode("ᒶᓒᓗᓒᓖᓞᓖᒻᓎᓕᓊᓝᓒᓟᓎᒹᓒᓎᒼᓒᓣᓎ")] = string.Format(StringDecoder.Decode("ᓤᒙᓦ"), this._seriesWidth);
				}

				// Palette colours are applied before point colours are read for the legend items
				// below.
				this.ApplyPaletteColors();

				bool titleFound = false;
				for (int k = 0; k < this.Titles.Count; k++)
				{
					Title t = this.Titles[k];

					// A title is added only when no auto-created title already carries this
					// series' name, so repeated calls do not stack titles.
					if (this.IsMultipleChartAreaTitle(t) && t.Text == s.Name)
					{
						titleFound = true;
						break;
					}
				}

				if (!titleFound)
				{
					this.Titles.Add(s.Name, Docking.Bottom);
					this.Titles[this.Titles.Count - 1].DockToChartArea = chartArea.Name;
					this.Titles[this.Titles.Count - 1].DockInsideChartArea = false;
					this.Titles[this.Titles.Count - 1].Name = this.GetUniqueTitleName();
				}
				
				// One legend item per distinct point key, so categories shared by several areas
				// appear once with the first colour seen.
				foreach (DataPoint dp in s.Points)
				{
                    if (dp[StringDecoder.Decode("ᓈᓈᓈᒵᓎᓐᓎᓗᓍᒪᓝᓝᓛᓈᓈᓈ")] != null)
                    {
                        string key = dp[StringDecoder.Decode("ᓈᓈᓈᒵᓎᓐᓎᓗᓍᒪᓝᓝᓛᓈᓈᓈ")];
                        this.SetNewLegendItem(key, dp.Color);
                    }
				}
			}
			
			// Add title for overflow series.
			if (this.MaxNumberOfSeries != 0 && this.Series.Count > this.MaxNumberOfSeries)
			{
				Title t = new Title(StringDecoder.Decode("ᒗᒗᒗ"), Docking.Bottom);
				t.Name = this.GetUniqueTitleName();
				
				Font f = new Font(t.Font.FontFamily, 16f, FontStyle.Bold);
				t.Font = f;
				this.Titles.Add(t);
			}
		}

		private string GetUniqueChartAreaName()
		{
			// The prefix lets IsMultiChartArea recognize the area later, and the hash of a new
			// GUID varies the suffix.
			return string.Format(StringDecoder.Decode("ᓤᒙᓦᓤᒚᓦ"), StringDecoder.Decode("ᓈᓈᒹᓒᓎᒬᓑᓊᓛᓝᒪᓛᓎᓊᓈᓈ"), Guid.NewGuid().GetHashCode());
		}

		private string GetUniqueTitleName()
		{
			return string.Format(StringDecoder.Decode("ᓤᒙᓦᓤᒚᓦ"), StringDecoder.Decode("ᓈᓈᒹᓒᓎᒽᓒᓝᓕᓎᓈᓈ"), Guid.NewGuid().GetHashCode());
		}

		/// <summary>
		/// Keeps the first item for a key; later points with the same key do not change its colour.
		/// </summary>
		private void SetNewLegendItem(string key, Color col)
		{
			foreach (LegendItem i in this.Legend.CustomItems)
			{
				if (i.Name == key)
				{
					return;
				}
			}

			LegendItem item = new LegendItem(key, col, "");
			item.MarkerStyle = MarkerStyle.Square;
			this.Legend.CustomItems.Add(item);
		}

		private string GetOlapSeriesPointTooltip(Cell cell, Tuple rowTuple, Tuple seriesTuple)
		{
			string s = string.Empty;
			// The tooltip starts with a value line: the formatted value, otherwise the raw value,
			// otherwise a StringDecoder fallback. One line per row member and column member full
			// caption follows, joined by the StringDecoder line break, and a final Replace
			// rewrites one StringDecoder fragment.
			string lineBreak = StringDecoder.Decode("ᑶᑳ");

			s += StringDecoder.Decode("ᒿᓊᓕᓞᓎᒣᒉ");

			if(cell.FormattedValue != null && cell.FormattedValue.Length > 0)
			{
				s += cell.FormattedValue;
			}
			else if(cell.Value != null)
			{
				s += cell.Value.ToString();
			}
			else
			{
				s += StringDecoder.Decode("ᒷᓞᓕᓕ");
			}

				

			if(this.OlapManager != null)
			{
				CubeDataSchema schema = this.OlapManager.GetDataSchema();

				foreach(Member m in rowTuple.Members)
				{
					s = s + lineBreak + m.GetFullCaption(schema, false);
				}
				if(seriesTuple != null)
				{
					foreach(Member m in seriesTuple.Members)
					{
						s = s + lineBreak + m.GetFullCaption(schema, false);
					}
				}
			}

			return s.Replace(StringDecoder.Decode("ᒶᓎᓊᓜᓞᓛᓎᓜᒣ"), StringDecoder.Decode("ᒶᓎᓊᓜᓞᓛᓎᒣ"));
		}

		private string GetOlapSeriesPointlabel(Cell cell, Tuple rowTuple, Tuple seriesTuple)
		{
            return string.Empty;
		}


		/// <summary>
		/// Rebuilds the skip list for row tuples. A tuple is skipped when any member is invisible,
		/// has an empty caption or is a top-level member. Tuples under a collapsed prefix are also
		/// skipped, and a tuple whose first drilled-down prefix the manager reports as drilled down
		/// is skipped itself.
		/// </summary>
		private void UpdateYAxisGridStripLineInfo(TupleCollection tuples)
		{
			this._yAxisOutlineNodeVisible.Clear();

			bool levelSkipped = false;
			bool firstMatch = false;
			Tuple testTuple = null;

			foreach(Tuple t in tuples)
			{
				bool skip = false;
				foreach(Member m in t.Members)
				{
					if(!m.Visible || m.Caption.Length == 0)
					{
						this._yAxisOutlineNodeVisible.Add(t.ToUniqueString());
						skip = true;
						break;
					}
				}
				if(!skip)
				{	
					for(int i = 0; i < t.Members.Count; ++i)
					{
						if(t.Members[i].IsTopLevelMember)
						{
							this._yAxisOutlineNodeVisible.Add(t.ToUniqueString());
							skip = true;
							break;
						}
					}
					if(!skip)
					{
						// After a collapsed prefix, the next tuple is skipped unconditionally.
						// Later tuples are skipped while they lie below that prefix, and the first
						// one that does not ends the run and is evaluated normally.
						if(levelSkipped && testTuple != null)
						{
							if(firstMatch || this.IsTupleBelowTuple(testTuple, t))
							{
								this._yAxisOutlineNodeVisible.Add(t.ToUniqueString());
								firstMatch = false;
								continue;
							}

							levelSkipped = false;									
							testTuple = null;
							firstMatch = false;
						}
				
						// A collapsed prefix keeps the current tuple visible but starts a run that
						// hides the tuples after it.
						Tuple drilledDownTuple = this.YAxisGetFirstDrilledDownTuple(t);
						
						if(drilledDownTuple != null)
						{
							if(this.OlapManager.IsMemberDrilledDown(drilledDownTuple))
							{
								this._yAxisOutlineNodeVisible.Add(t.ToUniqueString());
							}
							else
							{
								levelSkipped = true;
								firstMatch = true;
								testTuple = drilledDownTuple;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// True when t is at least as long as the parent, the member at the parent's last position
		/// is on a deeper level, and all earlier members match. Example: (Bikes, Q1 depth 1) and
		/// (Bikes, Jan depth 2) give true, (Cars, Jan) gives false.
		/// </summary>
		private bool IsTupleBelowTuple(Tuple parentTuple, Tuple t)
		{
			int count = parentTuple.Members.Count;
			if(count > 0 && count <= t.Members.Count && parentTuple.Members[count - 1].LevelDepth < t.Members[count - 1].LevelDepth)
			{
				bool result = true;
				if(count > 1)
				{
					for(int i = 0; i < count - 1; ++i)
					{
						if(parentTuple.Members[i].UniqueName != t.Members[i].UniqueName)
						{
							result = false;
							break;
						}
					}
				}
				return result;
			}
			return false;
		}
		#endregion OlapDataBind


		#region Chart Population Methods

		// Removes the generated chart elements and resets the axes before populating the chart.
		private void PrepareChartForData()
		{
            // Exceptions from the chart are suppressed from here on. Generated series and KPI
            // annotations are removed before areas, so no series is left pointing at a deleted
            // area.
            this.SuppressExceptions = true;
            this.RemoveOlapChartSeries();
            this.RemoveOlapImageAnnotations();

            int i = 0;
            while (i < this.ChartAreas.Count)
            {
                if (this.IsMultiChartArea(this.ChartAreas[i]))
                {
                    this.ChartAreas.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }

            // Zoom is read before ResetAutoValues so doNotResetZoom can restore it afterwards.
            ChartArea mainArea = this.ChartAreas[0];
            double zoomPosition = mainArea.AxisX.View.Position;
            double zoomSize = mainArea.AxisX.View.Size;

            this.ResetAutoValues();
            
            // Populate the labels for the bottom axis.
            //
            mainArea.AxisX.CustomLabels.Clear();
            // Interval 1 on labels and tick marks keeps one slot per category, matching the custom
            // labels built later.
            mainArea.AxisX.LabelStyle.Interval = 1;
            mainArea.AxisX.MajorTickMark.Interval = 1;
            mainArea.AxisX.MajorGrid.Enabled = false;
            
            mainArea.AxisX2.CustomLabels.Clear();
            mainArea.AxisX2.LabelStyle.Interval = 1;
            mainArea.AxisX2.MajorTickMark.Interval = 1;
            mainArea.AxisX2.MajorGrid.Enabled = false;
            if (!this.doNotResetZoom)
            {
                mainArea.AxisX.View.Position = double.NaN;
                mainArea.AxisX.View.Size = double.NaN;
            }
            else
            {
                mainArea.AxisX.View.Position = zoomPosition;
                mainArea.AxisX.View.Size = zoomSize;
                this.doNotResetZoom = false;
            }
			
            // Legend items and auto titles from the previous population are cleared, since
            // ShowMultiChartAreaResults recreates them.
            this.Legend.CustomItems.Clear();

            this.RemoveAutoCreatedTitles();
		}

        //Removes all images from the Annotations Collection that were added by the chart. This was added for the KPI images.
        private void RemoveOlapImageAnnotations()
        {
            for (int i = 0; i < this.Annotations.Count; i++)
            {
                Annotation annotation = this.Annotations[i];

                if (annotation.Name.StartsWith(StringDecoder.Decode("ᓈᓈᓘᓕᓊᓙᓈᓒᓖᓊᓐᓎ")))
                {
                    // The post-decrement keeps the index on the element that slid into the removed
                    // slot.
                    this.Annotations.RemoveAt(i--);
                }
            }
        }

		/// <summary>
		/// Removes every title whose name has the auto-title prefix, including per-series and
		/// overflow titles. The index advances only when nothing was removed.
		/// </summary>
		private void RemoveAutoCreatedTitles()
		{
			int i = 0;
			while (i < this.Titles.Count)
			{
				Title t = this.Titles[i];
				if (this.IsMultipleChartAreaTitle(t))
				{
					this.Titles.RemoveAt(i);
				}
				else
				{
					i++;
				}
			}
		}

		private bool IsMultipleChartAreaTitle(Title t)
		{
			if (t.Name.IndexOf(StringDecoder.Decode("ᓈᓈᒹᓒᓎᒽᓒᓝᓕᓎᓈᓈ")) > -1)
			{
				return true;
			}

			return false;
		}
		#endregion

        #region Save & Load Template
        /// <summary>
        /// Loads the chart template from the given string. 
        /// The given string must be in the Charting Template format.
        /// </summary>
        /// <param name="templateData">The formatted string containing the chart template info.</param>
        public virtual void LoadTemplateFromString(string templateData)
        {
            // If a blank template is loaded, then load the stored initial template.
            // Otherwise load the given template.
            if (templateData.Length > 0 || this.savedTemplate.Length > 0)
            {
                // An empty template falls back to savedTemplate. If both are empty, nothing is
                // loaded and only OnInitializeChart runs.
                StringReader sw = new StringReader(templateData.Length > 0 ? templateData : this.savedTemplate);

                // Chart Serializer Serializable and Non-Serializable Content Property Settings
                this.Serializer.SerializableContent = StringDecoder.Decode("ᒓᒗᒓ");
                // Content filters are set just for this load and reset afterwards, so other
                // serializer uses are not affected.
                this.Serializer.NonSerializableContent = this.GetNonSerializableContent();

                // Loads the chart template.
                this.Serializer.Load(sw);

                // Reset the Serializable/Non-serializable content properties.
                this.Serializer.SerializableContent = string.Empty;
                this.Serializer.NonSerializableContent = string.Empty;

                sw.Close();
            }

            // Runs even without a load, re-adding the first area, titles and axis settings that a
            // template may have replaced. It bypasses m_DidInitializeChart.
            this.OnInitializeChart();
        }

        /// <summary>
        /// Saves the chart to a template string in the Charting Template format.
        /// </summary>
        /// <param name="serializeName"></param>
        /// <returns></returns>
        internal virtual string SaveTemplateIntoString(bool serializeName)
        {
            StringWriter sw = new StringWriter();

            // Chart Serializer Serializable and Non-Serializable Content Property Settings
            this.Serializer.SerializableContent = StringDecoder.Decode("ᒓᒗᒓ");
            this.Serializer.NonSerializableContent = this.GetNonSerializableContent();

            this.Serializer.Save(sw);

            // Reset the Serializable/Non-serializable content properties.
            this.Serializer.SerializableContent = string.Empty;
            this.Serializer.NonSerializableContent = string.Empty;

            string returnString = sw.ToString();

            sw.Close();

            return returnString;
        }

        /// <summary>
        /// Saves the chart to a template string in the Charting Template format.
        /// </summary>
        /// <returns>A formatted string containing the chart template info, in Chart Serialization format.</returns>
        public virtual string SaveTemplateIntoString()
        {
            return this.SaveTemplateIntoString(false);
        }

        internal virtual string GetNonSerializableContent()
        {
            // Lists, as one comma-separated string of StringDecoder parts, the properties excluded
            // from templates in both save and load.
            string s = StringDecoder.Decode("ᒸᓕᓊᓙᒬᓑᓊᓛᓝᒗᓀᓒᓍᓝᓑᒕᒉᒸᓕᓊᓙᒬᓑᓊᓛᓝᒗᒱᓎᓒᓐᓑᓝᒕᒉᒸᓕᓊᓙᒬᓑᓊᓛᓝᒗᒼᓒᓣᓎᒕᒉᒸᓕᓊᓙᒬᓑᓊᓛᓝᒗᒶᓊᓡᒷᓞᓖᓋᓎᓛᒸᓏᒹᓘᓒᓗᓝᓜᒲᓗᒿᓒᓎᓠ");
            s += StringDecoder.Decode("ᒕᒉᒓᒗᒶᓊᓙᒪᓛᓎᓊᓜᒕᒉᒶᓊᓙᒪᓛᓎᓊᒗᒓᒕᒉᒪᓡᓒᓜᒭᓊᓝᓊᒿᓒᓎᓠᒗᒓᒕᒉᒪᓡᓒᓜᒗᒶᓒᓗᓒᓖᓞᓖᒕᒉᒪᓡᓒᓜᒗᒶᓊᓡᓒᓖᓞᓖᒕᒉᒓᒗᒲᓖᓊᓐᓎᓜᒕᒉᒷᓊᓖᓎᓍᒲᓖᓊᓐᓎᒗᒓ");
            s += StringDecoder.Decode("ᒕᒉᒼᓎᓛᓒᓎᓜᒗᒹᓘᓒᓗᓝᓜᒕᒉᒭᓊᓝᓊᒹᓘᓒᓗᓝᒗᒓᒕᒉᒭᓊᓝᓊᒹᓘᓒᓗᓝᒪᓝᓝᓛᓒᓋᓞᓝᓎᓜᒗᒓ");
            s += StringDecoder.Decode("ᒕᒉᒓᒗᒬᓘᓖᓖᓊᓗᓍᓜᒕᒉᒬᓘᓖᓖᓊᓗᓍᒗᒓᒕᒉᒬᓘᓖᓖᓊᓗᓍᒾᒲᒲᓝᓎᓖᒗᒓ");
            s += StringDecoder.Decode("ᒕᒉᒬᓘᓗᓝᓎᓡᓝᒶᓎᓗᓞᒪᓝᓝᓛᓒᓋᓞᓝᓎᓜᒗᒲᓝᓎᓖᓜᒕᒉᒽᓘᓘᓕᓋᓊᓛᒪᓝᓝᓛᓒᓋᓞᓝᓎᓜᒗᒲᓝᓎᓖᓜ");
            s += StringDecoder.Decode("ᒕᒉᒓᒗᒬᓞᓜᓝᓘᓖᒵᓊᓋᓎᓕᓜᒕᒉᒬᓞᓜᓝᓘᓖᒵᓊᓋᓎᓕᒗᒓ");
            s += StringDecoder.Decode("ᒕᒉᒓᒗᒹᓊᓐᓎᒬᓘᓕᓘᓛᒕᒉᒸᓕᓊᓙᒬᓑᓊᓛᓝᒗᒲᓖᓊᓐᓎᒾᓛᓕ");
            return s;
        }
        #endregion

        #region Public Helper Methods

        /// <summary>
        /// Finds the dimension by unique name, then by name. Without a level name, the default
        /// hierarchy is returned; otherwise it is a hierarchy containing a level that matches by
        /// unique name or name, with later hierarchies replacing earlier matches. Returns null
        /// without a manager or dimension.
        /// </summary>
        private Hierarchy GetHierarchyFromDimension(DimensionDescriptor dimensionDescriptor)
        {
            Hierarchy result = null;
            if (this.OlapManager != null)
            {
                CubeDataSchema schema = this.OlapManager.GetDataSchema();
                Dimension d = schema.Dimensions.FindByUniqueName(dimensionDescriptor.DimensionName);
                if (d == null)
                {
                    d = schema.Dimensions.FindByName(dimensionDescriptor.DimensionName);
                }

                if (d != null)
                {
                    if (dimensionDescriptor.LevelName.Length == 0)
                    {
                        result = d.GetDefaultHierarchy();
                    }
                    else
                    {
                        foreach (Hierarchy h in d.Hierarchies)
                        {
                            foreach (Level l in h.Levels)
                            {
                                if (l.UniqueName == dimensionDescriptor.LevelName || l.Name == dimensionDescriptor.LevelName)
                                {
                                    result = h;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the categorical tuple of the data point with the given index.
        /// </summary>
        /// <param name="pointIndex">Index of the data point.</param>
        /// <returns>The tuple, or null if no label covers the point.</returns>
        public Tuple GetDataPointCategoricalTuple(int pointIndex)
        {
            // Scans labels on row 0 first, also finding the highest row index, then rows 1 to that
            // index. It returns the tuple of the first label covering pointIndex + 1: point 0 maps
            // to 1, which lies in a shifted span such as 0.5–1.5.
            int maxRowIndex = 1;
            for (int rowIndex = 0; rowIndex <= maxRowIndex; rowIndex++)
            {
                for (int labelIndex = 0; labelIndex < this.ChartAreas[0].AxisX.CustomLabels.Count; labelIndex++)
                {
                    CustomLabel cl = this.ChartAreas[0].AxisX.CustomLabels[labelIndex];
                    if (rowIndex == 0)
                    {
                        maxRowIndex = Math.Max(maxRowIndex, cl.RowIndex);
                    }

                    if (cl.RowIndex == rowIndex && pointIndex + 1 >= cl.From && pointIndex + 1 <= cl.To)
                    {
                        return cl.Tag as Tuple;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Opportunity for a developer who subclasses the chart to update a categorical label.
        /// </summary>
        /// <param name="customLabel"></param>
        protected virtual void UpdateCategoricalLabelsCommands(CustomLabel customLabel)
        {
        }

        /// <summary>
        /// Returns the row axis dimension descriptor of the last member of the given tuple.
        /// </summary>
        protected DimensionDescriptor GetDimensionDescriptorFromTuple(Tuple tuple)
        {
            // Matches the last member's dimension against row-axis descriptors by name. With
            // several hierarchies allowed, a descriptor for another hierarchy is skipped.
            if (this.OlapManager != null)
            {
                Member m = this.YAxisGetLastMemberFromTuple(tuple);
                Dimension d = m.GetDimension(this.OlapManager.GetDataSchema());
                if (d != null)
                {
                    AxisDescriptor axisDescriptor = this.OlapManager.GetAxisDescriptor(DataAxisType.Row);
                    if (axisDescriptor == null)
                    {
                        return null;
                    }
                    foreach (DimensionDescriptor dd in axisDescriptor.Dimensions)
                    {
                        if (dd.DimensionName == d.Name)
                        {
                            if (this.OlapManager.CubeBrowserSettings.AllowMultipleHierarchiesFromSameDimensionOnAxis)
                            {
                                Hierarchy axisHierarchy = this.GetHierarchyFromDimension(dd);
                                Hierarchy currentHierarchy = null;
                                if (m.ParentLevel != null)
                                {
                                    currentHierarchy = m.ParentLevel.ParentHierarchy;
                                }

                                if (currentHierarchy != null && axisHierarchy != null && currentHierarchy.UniqueName != axisHierarchy.UniqueName)
                                {
                                    continue;
                                }
                            }
                            return dd;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Occurs after the chart has been populated with OLAP data.
        /// </summary>
        public event OlapDataPopulatedEventHandler OlapDataPopulated;

        /// <summary>
        /// Raises the <see cref="OlapDataPopulated"/> event.
        /// </summary>
        public virtual void OnOlapDataPopulated()
        {
            // Raised only when there are subscribers. PopulateChartData calls it after all series,
            // labels and styles are in place.
            if (this.OlapDataPopulated != null)
            {
                this.OlapDataPopulated(this, EventArgs.Empty);
            }
        }
        #endregion

        #region Olap Series Attributes
        internal void LoadSeriesProperties(Series s)
        {
            // Fewer than eight fields, including the empty default, leave the series untouched.
            // Field 6 is ignored, matching the empty value SaveSeriesProperties writes there.
            // Malformed values make the Parse calls throw.
            string[] properties = this.seriesProperties.Split(new char[]{';'});
            if (properties.Length < 8)
            {
                return;
            }

            s.ShowLabelAsValue = bool.Parse(properties[0]);
            s.SmartLabels.Enabled = bool.Parse(properties[1]);
            s.FontAngle = int.Parse(properties[2]);
            // Fields 3 and 5 are Base64 of UTF-8 text, so label formats and custom attributes
            // containing semicolons cannot break the split.
            s.LabelFormat = new string(System.Text.Encoding.UTF8.GetChars(Convert.FromBase64String(properties[3])));
            s.FontColor = Color.FromArgb(int.Parse(properties[4]));
            s.CustomAttributes = new string(System.Text.Encoding.UTF8.GetChars(Convert.FromBase64String(properties[5])));
            s.Font = DeserializeFont(properties[7]);
        }

        /// <summary>
        /// Saves the properties of the first series.
        /// </summary>
        internal void SaveSeriesProperties()
        {
            // Only the first series is read, even when it is not a generated one. Its eight
            // values, indices 0 to 7, are what LoadSeriesProperties applies to every new series.
            if (this.Series.Count == 0)
            {
                return;
            }
            Series s = this.Series[0];
            
            this.seriesProperties = string.Format(StringDecoder.Decode("ᓤᒙᓦᒤᓤᒚᓦᒤᓤᒛᓦᒤᓤᒜᓦᒤᓤᒝᓦᒤᓤᒞᓦᒤᓤᒟᓦᒤᓤᒠᓦ"), 
                s.ShowLabelAsValue, s.SmartLabels.Enabled, s.FontAngle, 
                Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(s.LabelFormat.ToCharArray())),
                s.FontColor.ToArgb(), 
                Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(s.CustomAttributes)),
                string.Empty,
                SerializeFont(s.Font));
        }

        internal static string SerializeFont(Font font)
        {
            System.Drawing.FontConverter converter = new System.Drawing.FontConverter();
            // The converter string does not carry the GDI charset or vertical flag, so both are
            // appended as suffixes that DeserializeFont reads back. 1 is GDI's default charset and
            // is omitted.
            string resultStr = converter.ConvertToInvariantString(font);

            if (font.GdiCharSet != 1)
            {
                resultStr = resultStr + StringDecoder.Decode("ᒕᒉᒰᓍᓒᒬᓑᓊᓛᒼᓎᓝᒦ") + font.GdiCharSet.ToString(CultureInfo.InvariantCulture);
            }
            if (font.GdiVerticalFont)
            {
                resultStr += StringDecoder.Decode("ᒕᒉᒰᓍᓒᒿᓎᓛᓝᓒᓌᓊᓕᒯᓘᓗᓝ");
            }

            return resultStr;
        }

        internal static Font DeserializeFont(String fontString)
        {
            string trimmed = fontString;
            byte gdiCharSet = 1;
            bool gdiVerticalFont = false;
            
            // The charset value starts after the 13-character suffix marker and runs to the next
            // StringDecoder separator. The (byte) cast keeps only the low 8 bits in an unchecked
            // context, so 300 becomes 44.
            int pos = fontString.IndexOf(StringDecoder.Decode("ᒕᒉᒰᓍᓒᒬᓑᓊᓛᒼᓎᓝᒦ"));
            if (pos >= 0)
            {
                string charSetStr = fontString.Substring(pos + 13);
                int ind = charSetStr.IndexOf(StringDecoder.Decode("ᒕ"));
                if (ind >= 0)
                {
                    charSetStr = charSetStr.Substring(0, ind);
                }

                gdiCharSet = (byte)int.Parse(charSetStr, CultureInfo.InvariantCulture);
                // The suffixes are cut off before parsing, leaving a string the font converter
                // understands. The vertical-font cut is skipped when the charset cut already
                // shortened the string.
                if (trimmed.Length > pos)
                {
                    trimmed = trimmed.Substring(0, pos);
                }
            }
            pos = fontString.IndexOf(StringDecoder.Decode("ᒕᒉᒰᓍᓒᒿᓎᓛᓝᓒᓌᓊᓕᒯᓘᓗᓝ"));
            if (pos >= 0)
            {
                gdiVerticalFont = true;
                if (trimmed.Length > pos)
                {
                    trimmed = trimmed.Substring(0, pos);
                }
            }

            System.Drawing.FontConverter converter = new System.Drawing.FontConverter();
            Font fnt = (Font)converter.ConvertFromInvariantString(trimmed);

            if (gdiVerticalFont || gdiCharSet != 1)
            {
                // The font is rebuilt with the charset and vertical flag, which the converter
                // cannot set. The temporary font is disposed so its handle is not leaked.
                Font res = new Font(fnt.Name, fnt.SizeInPoints, fnt.Style, GraphicsUnit.Point, gdiCharSet, gdiVerticalFont);
                fnt.Dispose();

                return res;
            }

            return fnt;
        }
        #endregion

        #endregion

        #endregion

        /// <summary>
        /// Represents the method that handles the <see cref="OlapDataPopulated"/> event.
        /// </summary>
        public delegate void OlapDataPopulatedEventHandler(object sender, EventArgs e);
    }
    #endregion
}
