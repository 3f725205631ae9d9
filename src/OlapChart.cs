/*
 * Turns a chart control into an OLAP view that is driven by an OlapManager. The OlapManager setter
 * subscribes to the manager's cell-set, schema, cube and report events: cell-set changes
 * repopulate the chart, and report changes save or restore chart templates. OnInitializeChart adds
 * numbered custom commands (pivot, secondary Y axis, a zoom group, drill up/down, free draw, show
 * parent levels) to the toolbar and context menu. OnCommandFiring and OnCommandFired carry those
 * commands out, while OnMouseDown and UpdateCategoricalLabelsCommands set their state from the
 * element that was right-clicked. Schema objects dropped on the chart become dimension descriptors
 * on the manager's axes. The Copy command builds XML, CSV, tab-text and bitmap clipboard data from
 * the series and the X-axis custom labels that carry Tuples.
 */
#region Imports

using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Data;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Globalization;
using System.IO;
using System.Text;

using Dundas.Charting.WinControl;
using Dundas.Olap.Manager;
using Dundas.Olap.Data;

using Tuple = Dundas.Olap.Data.Tuple;

#endregion

namespace Dundas.Olap.WinUIControls
{
	#region Control

	/// <summary> 
	/// OLAP Chart .NET custom windows control
	/// </summary>
	[ToolboxItem(true), ToolboxBitmap(typeof(OlapChart),"ChartOLAP.ico"), Description("Dundas OLAP Chart UI control.")]
	public class OlapChart :

		OlapChartCore, IToolbarClient, ILocalizableControl
	{
		/// <summary>
		/// OnCommandFired sets these flags for commands 108 and 109, and never both at once.
		/// OnChartMouseUp reads them to decide what a click does; Escape and a report change clear
		/// both.
		/// </summary>
		private bool							zoomInModeOn = false;
		private bool							zoomOutModeOn = false;
		/// <summary>
		/// Pixel where the last press began. It stays Point.Empty when the press landed on a scroll
		/// bar part, and OnChartMouseUp then ignores the release.
		/// </summary>
		private Point							startMousePosition = Point.Empty;
		/// <summary>
		/// Page color saved while Copy or Print renders with a white page. Copy restores it at
		/// once; Print restores it in OnCommandFired after the command has run.
		/// </summary>
		private Color							previousPageColor = Color.Empty;

		/// <summary>
		/// Both cursors are loaded from resources the first time their zoom mode is toggled on, and
		/// are freed in Dispose.
		/// </summary>
		private System.Windows.Forms.Cursor		zoomOutCursor;
		private System.Windows.Forms.Cursor		zoomInCursor;

		/// <summary>
		/// Holds the 16x16 images created in InitializeComponent. OnInitializeChart copies entries
		/// 0 to 5 into the chart's named Images, and every custom command takes its transparent
		/// color from here.
		/// </summary>
		private System.Windows.Forms.ImageList	commandImages;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Every IToolbarClient member of this class forwards to this object, so it must exist
		/// before the control is registered with a manager.
		/// </summary>
		private OlapChartToolbarSettings		toolbarSettings;

		#region Constructor
		/// <summary>
		/// OlapChart constructor
		/// </summary>
		public OlapChart():base()
		{
			//
			// Required for Windows Form Designer support
			//
			this.InitializeComponent();
			// OnDragEnter and OnDragDrop only receive drag events while AllowDrop is on.
			this.AllowDrop = true;

			//
			// Event handlers
			//
			this.CommandFired += new CommandFiredEventHandler(OnCommandFired);
			// Dispose removes these handlers, together with the CommandFired handler above. The
			// key and mouse handlers are attached in InitializeComponent instead.
			this.CommandFiring += new CommandFiringEventHandler(OnCommandFiring);
			this.GetToolTipText += new ToolTipEventHandler(OnGetToolTipText);
			this.AnnotationPlaced += new AnnotationPlacedEventHandler(OnAnnotationPlaced);

			// Created after InitializeComponent, so the toolbar client members have a target from
			// the first time they are read.
			this.toolbarSettings = new OlapChartToolbarSettings( this );
		}
		#endregion

		#region Public Events
		/// <summary>
		/// Gets or sets the Olap Manager object.
		/// </summary>
		[DefaultValue(null), Description("Gets or sets the Olap Manager object.")]
		public override OlapManager OlapManager
		{
			get
			{
				return base.OlapManager;
			}
			set
			{
				// The equality test stops a repeated assignment of the same manager from
				// subscribing each handler a second time.
				if(base.OlapManager != value)
				{
					// The old manager loses this control's handlers and its toolbar registration
					// first, so it no longer drives this chart.
					if(base.OlapManager != null)
					{
						base.OlapManager.CellSetChanged -= new OlapManager.CellSetChangedEventHandler(OnDataChanged);
						base.OlapManager.DataSchemaChanged -= new OlapManager.DataSchemaChangedEventHandler(OnDataSchemaChanged);
						base.OlapManager.CurrentCubeChanged -= new OlapManager.CurrentCubeChangedEventHandler(OnCurrentCubeChanged);
						base.OlapManager.CurrentOlapReportChanged -= new OlapManager.CurrentOlapReportChangedEventHandler(OnCurrentOlapReportChanged);
						base.OlapManager.CurrentOlapReportUpdate -= new OlapManager.CurrentOlapReportUpdateEventHandler(OnCurrentOlapReportUpdate);
						base.OlapManager.UnRegisterToolbarClient(this);
					}

					base.OlapManager = value;
					if(base.OlapManager != null)
					{
						base.OlapManager.CellSetChanged += new OlapManager.CellSetChangedEventHandler(OnDataChanged);
						base.OlapManager.DataSchemaChanged += new OlapManager.DataSchemaChangedEventHandler(OnDataSchemaChanged);
						base.OlapManager.CurrentCubeChanged += new OlapManager.CurrentCubeChangedEventHandler(OnCurrentCubeChanged);
						base.OlapManager.CurrentOlapReportChanged += new OlapManager.CurrentOlapReportChangedEventHandler(OnCurrentOlapReportChanged);
						base.OlapManager.CurrentOlapReportUpdate +=new OlapManager.CurrentOlapReportUpdateEventHandler(OnCurrentOlapReportUpdate);
						// Registration makes the manager read this control's commands through the
						// IToolbarClient members at the end of the class.
						base.OlapManager.RegisterToolbarClient(this);

						// Register localizable control on Manager object
						base.OlapManager.LocalizationManager.RegisterLocalizableControl(this);

						OlapHelper.RegisterKpiImages( this.OlapManager );
					}
				}
			}
		}

        /// <summary>
        /// Gets the Olap chart toolbar settings.
        /// </summary>
        [NotifyParentProperty(true), 
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        Description("Exposes olap toolbar settings and commands.")]
		public OlapChartToolbarSettings ToolbarSettings
		{
			get
			{
				return toolbarSettings;
			}
		}

        /// <summary>
        /// Gets or sets the user interface setting.
        /// </summary>
        [Browsable( false )]
		public new ChartUI UI
		{
			// The property is hidden from the property grid, but reads and writes go straight to
			// the base UI.
			set { base.UI = value; }
			get { return base.UI; }
		}

		#endregion

		#region Public Overridden Events Methods
		/// <summary>
		/// See parent class.
		/// </summary>
		/// <param name="disposing">See parent class.</param>
		protected override void Dispose( bool disposing )
		{
			// Handlers on the manager and on this control are detached before the base dispose
			// runs. The chart events match those added in the constructor, and the key and mouse
			// events match InitializeComponent.
			if(this.OlapManager != null)
			{
				this.OlapManager.CellSetChanged -= new OlapManager.CellSetChangedEventHandler(OnDataChanged);
				this.OlapManager.DataSchemaChanged -= new OlapManager.DataSchemaChangedEventHandler(OnDataSchemaChanged);
				this.OlapManager.CurrentCubeChanged -= new OlapManager.CurrentCubeChangedEventHandler(OnCurrentCubeChanged);
				this.OlapManager.CurrentOlapReportChanged -= new OlapManager.CurrentOlapReportChangedEventHandler(OnCurrentOlapReportChanged);
				this.OlapManager.CurrentOlapReportUpdate -= new OlapManager.CurrentOlapReportUpdateEventHandler(OnCurrentOlapReportUpdate);
				this.OlapManager.UnRegisterToolbarClient(this);
			}
			this.CommandFired -= new CommandFiredEventHandler(OnCommandFired);
			this.CommandFiring -= new CommandFiringEventHandler(OnCommandFiring);
			this.GetToolTipText -= new ToolTipEventHandler(OnGetToolTipText);
			this.AnnotationPlaced -= new AnnotationPlacedEventHandler(OnAnnotationPlaced);
			this.KeyDown -= new KeyEventHandler(OnKeyDown);
			this.MouseDown -= new MouseEventHandler(OnChartMouseDown);
			this.MouseUp -= new MouseEventHandler(OnChartMouseUp);
			// The zoom cursors exist only if a zoom mode was ever turned on. They are released
			// whatever the value of disposing.
			if(this.zoomInCursor != null)
			{
				this.zoomInCursor.Dispose();
				this.zoomInCursor = null;
			}
			if(this.zoomOutCursor != null)
			{
				this.zoomOutCursor.Dispose();
				this.zoomOutCursor = null;
			}
			// components owns commandImages, so disposing it frees the image list.
			if(disposing && this.components != null)
			{
				this.components.Dispose();
			}

			// General clean up
			base.Dispose( disposing );
		}
		

		/// <summary>
		/// OnDragEnter event.
		/// </summary>
		/// <param name="e">Standard DragEnter event args</param>
		protected override void OnDragEnter(DragEventArgs e)
		{
			// The default is no drop. A copy effect is offered only when a manager is set and the
			// payload holds one of the six schema types that OnDragDrop handles.
			e.Effect = DragDropEffects.None;
			if(this.OlapManager != null)
			{
                if ( e.Data.GetDataPresent( typeof(Dimension) ) 
                    || e.Data.GetDataPresent( typeof(Level) ) 
                    || e.Data.GetDataPresent( typeof(NamedSet) ) 
                    || e.Data.GetDataPresent( typeof(Measure) ) 
                    || e.Data.GetDataPresent( typeof(Hierarchy) )
                    || e.Data.GetDataPresent( typeof(Kpi) )
                    )
				{
					e.Effect = DragDropEffects.Copy;
				}
			}
		}

		/// <summary>
		/// OnDragDrop event.
		/// </summary>
		/// <param name="e">Standard DragDrop event args</param>
		protected override void OnDragDrop(DragEventArgs e)
		{
			bool	dropOnYAxis = false;
			// Drag coordinates arrive in screen space, so they are converted to client coordinates
			// before hit testing.
			Point chartPoint = this.PointToClient( new Point( e.X, e.Y ) );
			HitTestResult result = this.HitTest( chartPoint.X, chartPoint.Y );
			if(result != null)
			{
				// A drop on the legend area or a legend item sends dimensions, hierarchies and
				// levels to the Z axis instead of X. Measure, NamedSet and Kpi drops ignore this
				// and use fixed axes.
				if(result.ChartElementType == ChartElementType.LegendArea || result.ChartElementType == ChartElementType.LegendItem)
				{
					dropOnYAxis = true;
				}
			}

			if(this.OlapManager != null)
			{
				// The type checks run in this order, so a payload carrying several of these
				// formats is handled only by the first match.
				if ( e.Data.GetDataPresent( typeof(Dimension) ) )
				{
					Dimension dimension = (Dimension) e.Data.GetData( typeof(Dimension) );
					DataAxisType axis = DataAxisType.X;

					if(dropOnYAxis)
					{
						axis = DataAxisType.Z;
					}
					string memberUniqueName = String.Empty;
					// The descriptor names the dimension's default level by its unique name, or by
					// its plain name when the unique name is empty. With no default level, an
					// empty string is passed.
					Level level = dimension.GetDefaultLevel();
					if(level != null)
					{
						memberUniqueName = (level.UniqueName.Length > 0)? level.UniqueName : level.Name;
					}
					this.OlapManager.AddAxisDimensionDescriptor(axis, new DimensionDescriptor( dimension.Name,  memberUniqueName ));
				}
				else if(e.Data.GetDataPresent( typeof(Hierarchy)))
				{
					Hierarchy hierarchy = (Hierarchy) e.Data.GetData( typeof(Hierarchy) );
					// A hierarchy without a parent dimension is skipped, because the descriptor is
					// keyed by that dimension's name.
					if(hierarchy.ParentDimension != null)
					{
						DataAxisType axis = DataAxisType.X;

						if(dropOnYAxis)
						{
							axis = DataAxisType.Z;
						}

						// Get default level
						string memberUniqueName = String.Empty;
						Level level = hierarchy.GetDefaultLevel();
						if(level != null)
						{
							memberUniqueName = (level.UniqueName.Length > 0)? level.UniqueName : level.Name;
						}

						this.OlapManager.AddAxisDimensionDescriptor(axis, new DimensionDescriptor( hierarchy.ParentDimension.Name,  memberUniqueName ));
					}
				}
				else if(e.Data.GetDataPresent(typeof(Level)))
				{
					Level level = (Level) e.Data.GetData( typeof(Level) );
					DataAxisType axis = DataAxisType.X;

					if(dropOnYAxis)
					{
						axis = DataAxisType.Z;
					}
					// The dimension is reached through the level's hierarchy. The level's unique
					// name, or its name when the unique name is empty, becomes the member.
					this.OlapManager.AddAxisDimensionDescriptor(axis, new DimensionDescriptor( level.ParentHierarchy.ParentDimension.Name,  (level.UniqueName.Length > 0)? level.UniqueName : level.Name ));
				}
				else if(e.Data.GetDataPresent(typeof(Measure)))
				{
					Measure measure = (Measure) e.Data.GetData( typeof(Measure) );
					// A measure always goes to Z as the single member of a descriptor with a fixed
					// decoded dimension name. The measure's name is the key and its unique name
					// the value.
					DimensionDescriptor descriptor = new DimensionDescriptor( StringDecoder.Decode("ᒶᓎᓊᓜᓞᓛᓎᓜ") );
					descriptor.Members.Add(measure.Name, measure.UniqueName);
					DataAxisType axis = DataAxisType.Z;
					this.OlapManager.AddAxisDimensionDescriptor(axis, descriptor);
				}
				else if(e.Data.GetDataPresent(typeof(NamedSet)) )
				{
					NamedSet set = (NamedSet) e.Data.GetData( typeof(NamedSet));
					// A named set gets a descriptor with an empty dimension name that carries only
					// NamedSetName, and it always lands on X.
					DimensionDescriptor descriptor = new DimensionDescriptor( string.Empty );
					descriptor.NamedSetName = set.Name;
					DataAxisType axis = DataAxisType.X;
					this.OlapManager.AddAxisDimensionDescriptor(axis, descriptor);
				}
				else if(e.Data.GetDataPresent(typeof(Kpi)) )
				{
					Kpi kpi = (Kpi) e.Data.GetData( typeof(Kpi) );
					// Each KPI expression becomes a member under OlapManager.KpisName, mapping the
					// expression's name to its string form. The descriptor always goes to Z.
					DimensionDescriptor descriptor = new DimensionDescriptor( OlapManager.KpisName );

					foreach(KpiExpression exp in kpi.Methods)
					{
						descriptor.Members.Add(exp.Name, exp.ToString());
					}

					DataAxisType axis = DataAxisType.Z;

					this.OlapManager.AddAxisDimensionDescriptor(axis, descriptor);
				}
			}
		}

		/// <summary>
		/// OnVisibleChanged event.
		/// </summary>
		/// <param name="e">.NET standard element</param>
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged (e);
			// Each visibility change marks this toolbar client as changed.
			this.EnsureInitialized();
		}

		/// <summary>
		/// See parent class.
		/// </summary>
		protected override void OnInitializeChart()
		{
			// Tooltip parameters are provided so chart can trigger tooltip events
			this.UI.Commands.FindCommand( ChartCommandType.Tooltip ).Parameters = StringDecoder.Decode("ᒭᓒᓜᓊᓋᓕᓎᒽᓊᓋᒹᓊᓐᓎᒦᒛᒕᒭᓒᓜᓊᓋᓕᓎᒽᓊᓋᒹᓊᓐᓎᒦᒡ");

			//
			// Customize specific commands
			//
			this.UI.Commands.FindCommand( ChartCommandType.Palette ).Visible = false;
			// Together with Palette above, the built-in series, label and style commands listed
			// here are hidden from the user.
			this.UI.Commands.FindCommand( ChartCommandType.ChartType ).Visible = false;
			this.UI.Commands.FindCommand( ChartCommandType.SeriesYAxisType ).Visible = false;
			this.UI.Commands.FindCommand( ChartCommandType.ShadowIntensity ).Visible = false;
			this.UI.Commands.FindCommand( ChartCommandType.LineTension ).Visible = false;
			this.UI.Commands.FindCommand( ChartCommandType.SeriesMarkersStyle ).Visible = false;
			this.UI.Commands.FindCommand( ChartCommandType.SeriesMarkerSize ).Visible = false;
			this.UI.Commands.FindCommand( ChartCommandType.SeriesLine ).Visible = false;
			this.UI.Commands.FindCommand( ChartCommandType.SeriesShadowIntensity ).Visible = false;
			this.UI.Commands.FindCommand( ChartCommandType.SeriesFillColor ).Visible = false;
			this.UI.Commands.FindCommand( ChartCommandType.SeriesBorder ).Visible = false;
			this.UI.Commands.FindCommand( ChartCommandType.BarLabelStyle ).Visible = false;
			this.UI.Commands.FindCommand( ChartCommandType.GridTickMarksAppearance ).Visible = false;
			this.UI.Commands.FindCommand( ChartCommandType.PieLabelStyle ).Visible = false;
			this.UI.Commands.FindCommand( ChartCommandType.BubbleSize ).Visible = false;
			this.UI.Commands.FindCommand( ChartCommandType.ZOrdering ).Visible = false;
			this.UI.Commands.FindCommand( ChartCommandType.PieDrawingStyle ).Visible = false;
			this.UI.Commands.FindCommand( ChartCommandType.BarDrawingStyle ).Visible = false;
			this.UI.Commands.FindCommand( ChartCommandType.DoughnutRadius ).Visible = false;

			//
			// Add new commands
			//

			// Secondary Y axis command
			if(this.UI.Commands.FindCommand(102) == null)
			{
				// Each block first looks up its numeric ID, so calling OnInitializeChart again
				// adds no duplicates. IDs 100 to 109 are the ones matched in OnCommandFiring,
				// OnCommandFired, OnMouseDown, OnKeyDown and UpdateCategoricalLabelsCommands.
				Command yAxisTypeCommand = new Command();
				yAxisTypeCommand.CommandID = 102;
				yAxisTypeCommand.Text = StringDecoder.Decode("ᒾᓜᓎᒉᒼᓎᓌᓘᓗᓍᓊᓛᓢᒉᓂᒉᒪᓡᓒᓜ");
				yAxisTypeCommand.Description = StringDecoder.Decode("ᒼᓎᓕᓎᓌᓝᓜᒉᓙᓛᓒᓖᓊᓛᓢᒉᓘᓛᒉᓜᓎᓌᓘᓗᓍᓊᓛᓢᒉᓊᓡᓒᓜᒉᓏᓘᓛᒉᓝᓑᓎᒉᓜᓎᓛᓒᓎᓜ");
				yAxisTypeCommand.Image = StringDecoder.Decode("ᒑᓗᓘᓗᓎᒒ");
				yAxisTypeCommand.ImageTranspColor = commandImages.TransparentColor;
				// This command is offered only on a right-clicked series. OnMouseDown sets its
				// toggle from that series' current Y axis type.
				yAxisTypeCommand.SupportedElements = ContextElementType.Series;
				yAxisTypeCommand.ToggleStyle = ToggleStyle.RadioButton;
				this.UI.Commands.Add( yAxisTypeCommand );
				// This command goes into the context menu after a separator, not into the toolbar.
				this.UI.ContextMenu.Items.Add( this.UI.Commands.FindCommand( ChartCommandType.Separator ) );
				this.UI.ContextMenu.Items.Add( yAxisTypeCommand );
			}

			// Pivot command
			if(this.UI.Commands.FindCommand(100) == null)
			{
				Command cmd = new Command();
				cmd.CommandID = 100;
				cmd.Text = StringDecoder.Decode("ᒹᓒᓟᓘᓝᒉᒭᓊᓝᓊ");
				cmd.Description = StringDecoder.Decode("ᒹᓒᓟᓘᓝᒉᒭᓊᓝᓊ");
				// The image is added to the chart's shared Images under a decoded key only when
				// that key is absent, so repeated initialization never adds it twice.
				if(this.Images.GetIndex(StringDecoder.Decode("ᒹᓒᓟᓘᓝᒭᓊᓝᓊ")) == -1)
				{
					this.Images.Add(StringDecoder.Decode("ᒹᓒᓟᓘᓝᒭᓊᓝᓊ"), commandImages.Images[0]);
				}
				cmd.Image = StringDecoder.Decode("ᒹᓒᓟᓘᓝᒭᓊᓝᓊ");
				cmd.ImageTranspColor = commandImages.TransparentColor;
				this.UI.Commands.Add( cmd );
				this.UI.Toolbar.Items.Add( this.UI.Commands.FindCommand( ChartCommandType.Separator ) );
				this.UI.Toolbar.Items.Add( cmd );
			}
			
			// Zoom commands
			if(this.UI.Commands.FindCommand(107) == null)
			{
				Command zoomCommand = new Command();
				zoomCommand.CommandID = 107;
				zoomCommand.Text = StringDecoder.Decode("ᓃᓘᓘᓖᒉᒲᓗᒘᒸᓞᓝ");
				zoomCommand.Description = StringDecoder.Decode("ᓃᓘᓘᓖᒉᒲᓗᒘᒸᓞᓝ");
				zoomCommand.ToggleStyle = ToggleStyle.RadioButton;
				if(this.Images.GetIndex(StringDecoder.Decode("ᓃᓘᓘᓖᒲᓗ")) == -1)
				{
					this.Images.Add(StringDecoder.Decode("ᓃᓘᓘᓖᒲᓗ"), commandImages.Images[4]);
				}
				zoomCommand.Image = StringDecoder.Decode("ᓃᓘᓘᓖᒲᓗ");
				zoomCommand.ImageTranspColor = commandImages.TransparentColor;
				this.UI.Commands.Add(zoomCommand);
				// Finds the slot just after the Print item. i is raised before the test, so it
				// ends one past Print's zero-based index. For example, Print at index 3 gives 4,
				// so the separator lands at 4 and the zoom button at 5. With no Print item, both
				// are appended.
				int beginIndex = -1;
				int i = 0;
				foreach(CommandUIItem item in this.UI.Toolbar.Items)
				{
					i++;
					if(item.Command.CommandType == ChartCommandType.Print)
					{
						beginIndex = i;
						break;
					}
				}
				if(beginIndex == -1)
				{
					this.UI.Toolbar.Items.Add(this.UI.Commands.FindCommand(ChartCommandType.Separator));
					this.UI.Toolbar.Items.Add(zoomCommand);
				}
				else
				{
					this.UI.Toolbar.Items.Insert(beginIndex, this.UI.Commands.FindCommand(ChartCommandType.Separator));
					this.UI.Toolbar.Items.Insert(beginIndex + 1, zoomCommand);
				}

				// Zoom In
				Command zoomInCommand = new Command();
				// Zoom In and Zoom Out are sub-commands of 107, with Zoom In as the default.
				// OnCommandFired copies the chosen sub-command's image and description onto 107.
				zoomInCommand.CommandID = 108;
				zoomInCommand.Text = StringDecoder.Decode("ᓃᓘᓘᓖᒉᒲᓗ");
				zoomInCommand.Description = StringDecoder.Decode("ᓃᓘᓘᓖᒉᒲᓗ");
				zoomInCommand.ToggleStyle = ToggleStyle.RadioButton;
				if(this.Images.GetIndex(StringDecoder.Decode("ᓃᓘᓘᓖᒲᓗ")) == -1)
				{
					this.Images.Add(StringDecoder.Decode("ᓃᓘᓘᓖᒲᓗ"), commandImages.Images[4]);
				}
				zoomInCommand.Image = StringDecoder.Decode("ᓃᓘᓘᓖᒲᓗ");
				zoomInCommand.ImageTranspColor = commandImages.TransparentColor;
				zoomCommand.SubCommands.Add(zoomInCommand);
				zoomCommand.SetDefaultSubCommand(zoomInCommand);

				// Zoom Out
				Command zoomOutCommand = new Command();
				zoomOutCommand.CommandID = 109;
				zoomOutCommand.Text = StringDecoder.Decode("ᓃᓘᓘᓖᒉᒸᓞᓝ");
				zoomOutCommand.Description = StringDecoder.Decode("ᓃᓘᓘᓖᒉᒸᓞᓝ");
				zoomOutCommand.ToggleStyle = ToggleStyle.RadioButton;
				if(this.Images.GetIndex(StringDecoder.Decode("ᓃᓘᓘᓖᒸᓞᓝ")) == -1)
				{
					this.Images.Add(StringDecoder.Decode("ᓃᓘᓘᓖᒸᓞᓝ"), commandImages.Images[5]);
				}
				zoomOutCommand.Image = StringDecoder.Decode("ᓃᓘᓘᓖᒸᓞᓝ");
				zoomOutCommand.ImageTranspColor = commandImages.TransparentColor;
				zoomCommand.SubCommands.Add(zoomOutCommand);
			}

			// Drill up and drill down level commands
			if(this.UI.Commands.FindCommand(103) == null)
			{
				Command drillUpCommand = new Command();
				drillUpCommand.CommandID = 103;
				drillUpCommand.Text = StringDecoder.Decode("ᒭᓛᓒᓕᓕᒉᒾᓙᒉᓝᓘᒉᒵᓎᓟᓎᓕ");
				drillUpCommand.Description = StringDecoder.Decode("ᒭᓛᓒᓕᓕᒉᒾᓙᒉᓝᓘᒉᒵᓎᓟᓎᓕ");
				// Drill up, drill down and show parent levels apply to axis labels.
				// UpdateCategoricalLabelsCommands sets their enabled state, text and toggle from
				// the clicked label.
				drillUpCommand.SupportedElements = ContextElementType.AxisLabels;
				if(this.Images.GetIndex(StringDecoder.Decode("ᒭᓛᓒᓕᓕᒵᓎᓟᓎᓕᒾᓙ")) == -1)
				{
					this.Images.Add(StringDecoder.Decode("ᒭᓛᓒᓕᓕᒵᓎᓟᓎᓕᒾᓙ"), commandImages.Images[1]);
				}
				drillUpCommand.Image = StringDecoder.Decode("ᒭᓛᓒᓕᓕᒵᓎᓟᓎᓕᒾᓙ");
				drillUpCommand.ImageTranspColor = commandImages.TransparentColor;
				this.UI.Commands.Add( drillUpCommand );
				this.UI.ContextMenu.Items.Add( this.UI.Commands.FindCommand( ChartCommandType.Separator ) );
				this.UI.ContextMenu.Items.Add( drillUpCommand );
			}
			if(this.UI.Commands.FindCommand(104) == null)
			{
				Command drillDownCommand = new Command();
				drillDownCommand.CommandID = 104;
				drillDownCommand.Text = StringDecoder.Decode("ᒭᓛᓒᓕᓕᒉᒭᓘᓠᓗᒉᓝᓘᒉᒵᓎᓟᓎᓕ");
				drillDownCommand.Description = StringDecoder.Decode("ᒭᓛᓒᓕᓕᒉᒭᓘᓠᓗᒉᓝᓘᒉᒵᓎᓟᓎᓕ");
				drillDownCommand.SupportedElements = ContextElementType.AxisLabels;
				if(this.Images.GetIndex(StringDecoder.Decode("ᒭᓛᓒᓕᓕᒵᓎᓟᓎᓕᒭᓘᓠᓗ")) == -1)
				{
					this.Images.Add(StringDecoder.Decode("ᒭᓛᓒᓕᓕᒵᓎᓟᓎᓕᒭᓘᓠᓗ"), commandImages.Images[2]);
				}
				drillDownCommand.Image = StringDecoder.Decode("ᒭᓛᓒᓕᓕᒵᓎᓟᓎᓕᒭᓘᓠᓗ");
				drillDownCommand.ImageTranspColor = commandImages.TransparentColor;
				this.UI.Commands.Add( drillDownCommand );
				this.UI.ContextMenu.Items.Add( drillDownCommand );
				this.UI.ContextMenu.Items.Add( this.UI.Commands.FindCommand( ChartCommandType.Separator ) );
			}

			// Free drawing command
			if(this.UI.Commands.FindCommand(106) == null)
			{
				Command freeDrawCommand = new Command();
				freeDrawCommand.CommandID = 106;
				freeDrawCommand.Text = StringDecoder.Decode("ᒯᓛᓎᓎᒉᒭᓛᓊᓠ");
				freeDrawCommand.Description = StringDecoder.Decode("ᒯᓛᓎᓎᒉᒭᓛᓊᓠ");
				freeDrawCommand.ToggleStyle = ToggleStyle.RadioButton;
				if(this.Images.GetIndex(StringDecoder.Decode("ᒯᓛᓎᓎᒭᓛᓊᓠ")) == -1)
				{
					this.Images.Add(StringDecoder.Decode("ᒯᓛᓎᓎᒭᓛᓊᓠ"), commandImages.Images[3]);
				}
				freeDrawCommand.Image = StringDecoder.Decode("ᒯᓛᓎᓎᒭᓛᓊᓠ");
				freeDrawCommand.ImageTranspColor = commandImages.TransparentColor;
				this.UI.Commands.Add( freeDrawCommand );

				// Uses the same insertion rule as zoom, anchored on VerticalSeparator2: the
				// free-draw button goes right after it, or at the end when there is none.
				int beginIndex = -1;
				int i = 0;
				foreach(CommandUIItem item in this.UI.Toolbar.Items)
				{
					i++;
					if(item.Command.CommandType == ChartCommandType.VerticalSeparator2)
					{
						beginIndex = i;
						break;
					}
				}
				if(beginIndex == -1)
				{
					this.UI.Toolbar.Items.Add( freeDrawCommand );
				}
				else
				{
					this.UI.Toolbar.Items.Insert( beginIndex, freeDrawCommand);
				}
			}

			// Show all parent levels command
			if(this.UI.Commands.FindCommand(105) == null)
			{
				Command showParentLevelsCommand = new Command();
				showParentLevelsCommand.CommandID = 105;
				showParentLevelsCommand.Text = StringDecoder.Decode("ᒼᓑᓘᓠᒉᒪᓕᓕᒉᒹᓊᓛᓎᓗᓝᒉᒵᓎᓟᓎᓕᓜ");
				showParentLevelsCommand.Description = StringDecoder.Decode("ᒼᓑᓘᓠᒉᒪᓕᓕᒉᒹᓊᓛᓎᓗᓝᒉᒵᓎᓟᓎᓕᓜ");
				showParentLevelsCommand.SupportedElements = ContextElementType.AxisLabels;
				showParentLevelsCommand.ToggleStyle = ToggleStyle.RadioButton;
				// The toggle shown on right-click reflects the clicked dimension's
				// ShowAllParentLevels, which UpdateCategoricalLabelsCommands sets.
				showParentLevelsCommand.Image = StringDecoder.Decode("ᒑᓗᓘᓗᓎᒒ");
				showParentLevelsCommand.ImageTranspColor = commandImages.TransparentColor;
				this.UI.Commands.Add( showParentLevelsCommand );
				this.UI.ContextMenu.Items.Add( showParentLevelsCommand );
				this.UI.ContextMenu.Items.Add( this.UI.Commands.FindCommand( ChartCommandType.Separator ) );
			}

			// Init chart
			base.OnInitializeChart();

			// After base initialization, the chart UI's localization follows the manager's: it
			// uses the same culture XML path when the manager's is enabled and is disabled
			// otherwise. With no manager it is left as it was.
			if(this.OlapManager != null)
			{
				if(this.OlapManager.LocalizationManager.Enabled)
				{
					this.UI.LocalizationManager.CultureXmlPath = this.OlapManager.LocalizationManager.CultureXmlPath;
					this.UI.LocalizationManager.Enabled = true;
				}
				else
				{
					this.UI.LocalizationManager.Enabled = false;
				}
			}
		}

		/// <summary>
		/// Renders the chart as BMP into memory and reads it back, so that a Bitmap can be placed
		/// on the shared DataObject.
		/// </summary>
		private void CopyImageToClipboard( ref DataObject dataObject )
		{
			using(MemoryStream stream = new MemoryStream())
			{
				this.SaveAsImage( stream, ChartImageFormat.Bmp );
				// The stream must be rewound after writing, otherwise Bitmap would start reading
				// at the end.
				stream.Position = 0;
				using(Bitmap image = new Bitmap(stream))
				{
					// A copy: a bitmap read from a stream needs the stream kept open
					dataObject.SetData( DataFormats.Bitmap, new Bitmap(image) ); 
				}
			}
		}

		/// <summary>
		/// Builds an XML document from fixed decoded head and tail parts around one table. The
		/// table has a header row with one cell per series, then one row per point of the first
		/// series holding that point's label captions and each series' Y value. The text is stored
		/// UTF-8 encoded, as a stream, under a decoded clipboard format name.
		/// </summary>
		private void CopyTableToClipboardInXml( ref DataObject dataObject )
		{
			StringBuilder sb = new StringBuilder();

			sb.Append(StringDecoder.Decode("ᒥᒨᓡᓖᓕᒉᓟᓎᓛᓜᓒᓘᓗᒦᒋᒚᒗᒙᒋᒨᒧ") + Environment.NewLine);
			sb.Append(StringDecoder.Decode("ᒥᓀᓘᓛᓔᓋᓘᓘᓔᒉᓡᓖᓕᓗᓜᒦᒋᓞᓛᓗᒣᓜᓌᓑᓎᓖᓊᓜᒖᓖᓒᓌᓛᓘᓜᓘᓏᓝᒖᓌᓘᓖᒣᓘᓏᓏᓒᓌᓎᒣᓜᓙᓛᓎᓊᓍᓜᓑᓎᓎᓝᒋ") + Environment.NewLine);
			sb.Append(StringDecoder.Decode("ᒉᓡᓖᓕᓗᓜᒣᓘᒦᒋᓞᓛᓗᒣᓜᓌᓑᓎᓖᓊᓜᒖᓖᓒᓌᓛᓘᓜᓘᓏᓝᒖᓌᓘᓖᒣᓘᓏᓏᓒᓌᓎᒣᓘᓏᓏᓒᓌᓎᒋ") + Environment.NewLine);
			sb.Append(StringDecoder.Decode("ᒉᓡᓖᓕᓗᓜᒣᓡᒦᒋᓞᓛᓗᒣᓜᓌᓑᓎᓖᓊᓜᒖᓖᓒᓌᓛᓘᓜᓘᓏᓝᒖᓌᓘᓖᒣᓘᓏᓏᓒᓌᓎᒣᓎᓡᓌᓎᓕᒋ") + Environment.NewLine);
			sb.Append(StringDecoder.Decode("ᒉᓡᓖᓕᓗᓜᒣᓜᓜᒦᒋᓞᓛᓗᒣᓜᓌᓑᓎᓖᓊᓜᒖᓖᓒᓌᓛᓘᓜᓘᓏᓝᒖᓌᓘᓖᒣᓘᓏᓏᓒᓌᓎᒣᓜᓙᓛᓎᓊᓍᓜᓑᓎᓎᓝᒋ") + Environment.NewLine);
			sb.Append(StringDecoder.Decode("ᒉᓡᓖᓕᓗᓜᒣᓑᓝᓖᓕᒦᒋᓑᓝᓝᓙᒣᒘᒘᓠᓠᓠᒗᓠᒜᒗᓘᓛᓐᒘᒽᒻᒘᒻᒮᒬᒖᓑᓝᓖᓕᒝᒙᒋᒧ") + Environment.NewLine);
			sb.Append(StringDecoder.Decode("ᒉᒥᒼᓝᓢᓕᓎᓜᒧ") + Environment.NewLine);
			sb.Append(StringDecoder.Decode("ᒉᒉᒥᒼᓝᓢᓕᓎᒉᓜᓜᒣᒲᒭᒦᒋᒭᓎᓏᓊᓞᓕᓝᒋᒉᓜᓜᒣᒷᓊᓖᓎᒦᒋᒷᓘᓛᓖᓊᓕᒋᒧ") + Environment.NewLine);
			sb.Append(StringDecoder.Decode("ᒉᒉᒉᒥᒪᓕᓒᓐᓗᓖᓎᓗᓝᒉᓜᓜᒣᒿᓎᓛᓝᓒᓌᓊᓕᒦᒋᒬᓎᓗᓝᓎᓛᒋᒘᒧ") + Environment.NewLine);
			sb.Append(StringDecoder.Decode("ᒉᒉᒉᒥᒫᓘᓛᓍᓎᓛᓜᒧ") + Environment.NewLine);
			sb.Append(StringDecoder.Decode("ᒉᒉᒉᒉᒥᒫᓘᓛᓍᓎᓛᒉᓜᓜᒣᒹᓘᓜᓒᓝᓒᓘᓗᒦᒋᒵᓎᓏᓝᒋᒉᓜᓜᒣᒵᓒᓗᓎᒼᓝᓢᓕᓎᒦᒋᒬᓘᓗᓝᓒᓗᓞᓘᓞᓜᒋᒉᓜᓜᒣᓀᓎᓒᓐᓑᓝᒦᒋᒛᒋᒉᒘᒧ") + Environment.NewLine);
			sb.Append(StringDecoder.Decode("ᒉᒉᒉᒉᒥᒫᓘᓛᓍᓎᓛᒉᓜᓜᒣᒹᓘᓜᓒᓝᓒᓘᓗᒦᒋᒽᓘᓙᒋᒉᓜᓜᒣᒵᓒᓗᓎᒼᓝᓢᓕᓎᒦᒋᒬᓘᓗᓝᓒᓗᓞᓘᓞᓜᒋᒉᓜᓜᒣᓀᓎᓒᓐᓑᓝᒦᒋᒛᒋᒉᒘᒧ") + Environment.NewLine);
			sb.Append(StringDecoder.Decode("ᒉᒉᒉᒉᒥᒫᓘᓛᓍᓎᓛᒉᓜᓜᒣᒹᓘᓜᓒᓝᓒᓘᓗᒦᒋᒻᓒᓐᓑᓝᒋᒉᓜᓜᒣᒵᓒᓗᓎᒼᓝᓢᓕᓎᒦᒋᒬᓘᓗᓝᓒᓗᓞᓘᓞᓜᒋᒉᓜᓜᒣᓀᓎᓒᓐᓑᓝᒦᒋᒛᒋᒉᒘᒧ") + Environment.NewLine);
			sb.Append(StringDecoder.Decode("ᒉᒉᒉᒉᒥᒫᓘᓛᓍᓎᓛᒉᓜᓜᒣᒹᓘᓜᓒᓝᓒᓘᓗᒦᒋᒫᓘᓝᓝᓘᓖᒋᒉᓜᓜᒣᒵᓒᓗᓎᒼᓝᓢᓕᓎᒦᒋᒬᓘᓗᓝᓒᓗᓞᓘᓞᓜᒋᒉᓜᓜᒣᓀᓎᓒᓐᓑᓝᒦᒋᒛᒋᒉᒘᒧ") + Environment.NewLine);
			sb.Append(StringDecoder.Decode("ᒉᒉᒉᒥᒘᒫᓘᓛᓍᓎᓛᓜᒧ") + Environment.NewLine);
			sb.Append(StringDecoder.Decode("ᒉᒉᒥᒘᒼᓝᓢᓕᓎᒧ") + Environment.NewLine);
			sb.Append(StringDecoder.Decode("ᒉᒥᒘᒼᓝᓢᓕᓎᓜᒧ") + Environment.NewLine);
			sb.Append(StringDecoder.Decode("ᒉᒥᓀᓘᓛᓔᓜᓑᓎᓎᓝᒉᓜᓜᒣᒷᓊᓖᓎᒦᒋᒼᓑᓎᓎᓝᒚᒋᒧ") + Environment.NewLine);
			sb.Append(StringDecoder.Decode("ᒉᒉᒥᒽᓊᓋᓕᓎᒧ") + Environment.NewLine);

			// With no series, or no points in the first series, only the fixed head and tail are
			// written.
			if(this.Series.Count > 0 && this.Series[0].Points.Count > 0)
			{
				//Get the number of labels on the x axis
				int maxRow = 0;
				// maxRow becomes the highest RowIndex among the X-axis custom labels, so label
				// rows run from 0 to maxRow. With no labels it stays 0.
				foreach ( CustomLabel label in this.ChartAreas[0].AxisX.CustomLabels )
				{
					if ( label.RowIndex > maxRow )
					{
						maxRow = label.RowIndex;
					}
				}

				sb.Append(StringDecoder.Decode("ᒉᒉᒉᒥᒻᓘᓠᒧ") + Environment.NewLine);

				//Output the column headers
				int start = maxRow + 2;
				
				// Header cell indexes start at maxRow + 2, leaving room before them for the
				// label-caption cells. For example, maxRow 1 gives the first series index 3 and
				// the second index 4. Series names are XML-escaped.
				for ( int i = 0; i < this.Series.Count; i++)
				{
					string header =  String.Format(StringDecoder.Decode("ᒉᒉᒉᒉᒥᒬᓎᓕᓕᒉᓜᓜᒣᒲᓗᓍᓎᓡᒦᒋᓤᒙᓦᒋᒧᒥᒭᓊᓝᓊᒉᓜᓜᒣᒽᓢᓙᓎᒦᒋᒼᓝᓛᓒᓗᓐᒋᒧᓤᒚᓦᒥᒘᒭᓊᓝᓊᒧᒥᒘᒬᓎᓕᓕᒧ"),
						start.ToString(CultureInfo.InvariantCulture), System.Security.SecurityElement.Escape(this.Series[i].Name));
					sb.Append(header);
					sb.Append(Environment.NewLine);
					start++;
				}

				sb.Append(StringDecoder.Decode("ᒉᒉᒉᒥᒘᒻᓘᓠᒧ") + Environment.NewLine);


				// One row is written per point of the first series, and every other series is
				// indexed at the same point positions.
				for ( int index = 0; index < this.Series[0].Points.Count; index++ )
				{
					sb.Append(StringDecoder.Decode("ᒉᒉᒉᒥᒻᓘᓠᒧ") + Environment.NewLine);
					// Label rows are visited from maxRow down to 0, so each row lists captions in
					// that order.
					for ( int currentlabel = maxRow; currentlabel >= 0; currentlabel-- )
					{
						CustomLabel label = null;
						foreach ( CustomLabel customLabel in this.ChartAreas[0].AxisX.CustomLabels )
						{
							//Get the proper custom label using zero based series indexes
							if ( customLabel.RowIndex == currentlabel && customLabel.Tag is Tuple)
							{								
								double customLabelFrom = Math.Round( customLabel.From - 0.5 );							
								if ( customLabelFrom == index )
								{
									label = customLabel;
									break;
								}
							}
						}

						if ( label != null)
						{
							string text = String.Empty;

							//Determine the gap between numbers, if any, if there are more than 1 row of
							//header labels
							int maxGap = 0;
							int offset = 0;
							
							// offset comes from a lower-row Tuple label lying inside this label's
							// From..To span and equals currentlabel - RowIndex - 1. The last such
							// label found decides it, and it stays 0 when there is none.
							foreach ( CustomLabel customLabel in this.ChartAreas[0].AxisX.CustomLabels )
							{
								if ( customLabel.RowIndex < currentlabel && customLabel.Tag is Tuple)
								{
									if ( customLabel.From >= label.From && customLabel.To <= label.To )
									{
										offset = currentlabel - customLabel.RowIndex - 1;
									}

								}
							}

							Tuple tuple = (Tuple)label.Tag;
							// The caption is taken from the tuple's last member.
							text = tuple.Members[tuple.Members.Count-1].Caption;

							// maxGap is the label's span minus one; for example, From 1.5 and To
							// 4.5 give 2. It is formatted together with the row position (maxRow -
							// currentlabel) + 1, which gives 1 then 2 for maxRow 1, the offset,
							// and the escaped caption.
							maxGap = (int)Math.Round(label.To - label.From - 1);
							string headerDetail = String.Format(StringDecoder.Decode("ᒉᒉᒉᒉᒥᒬᓎᓕᓕᒉᓜᓜᒣᒲᓗᓍᓎᓡᒦᒋᓤᒙᓦᒋᒉᓜᓜᒣᒶᓎᓛᓐᓎᒪᓌᓛᓘᓜᓜᒦᒋᓤᒚᓦᒋᒉᓜᓜᒣᒶᓎᓛᓐᓎᒭᓘᓠᓗᒦᒋᓤᒛᓦᒋᒧᒥᒭᓊᓝᓊᒉᓜᓜᒣᒽᓢᓙᓎᒦᒋᒼᓝᓛᓒᓗᓐᒋᒧᓤᒜᓦᒥᒘᒭᓊᓝᓊᒧᒥᒘᒬᓎᓕᓕᒧ"), 
								(maxRow - currentlabel) + 1, offset.ToString(CultureInfo.InvariantCulture), maxGap.ToString(CultureInfo.InvariantCulture), System.Security.SecurityElement.Escape(text) ); 
							sb.Append(headerDetail);
							sb.Append(Environment.NewLine);
						}
					}

					for (int seriesIndex = 0; seriesIndex < this.Series.Count; seriesIndex++)
					{
						// Empty points produce no cell. Values use the invariant culture, and
						// their index seriesIndex + maxRow + 2 matches the header cells.
						if(!this.Series[seriesIndex].Points[index].Empty)
						{
							string data = String.Format(StringDecoder.Decode("ᒉᒉᒉᒉᒥᒬᓎᓕᓕᒉᓜᓜᒣᒲᓗᓍᓎᓡᒦᒋᓤᒙᓦᒋᒧᒥᒭᓊᓝᓊᒉᓜᓜᒣᒽᓢᓙᓎᒦᒋᒷᓞᓖᓋᓎᓛᒋᒧᓤᒚᓦᒥᒘᒭᓊᓝᓊᒧᒥᒘᒬᓎᓕᓕᒧ"), seriesIndex + maxRow + 2, 
								this.Series[seriesIndex].Points[index].YValues[0].ToString(CultureInfo.InvariantCulture));
							sb.Append(data);
							sb.Append(Environment.NewLine);
						}

					}
					sb.Append(StringDecoder.Decode("ᒉᒉᒉᒥᒘᒻᓘᓠᒧ") + Environment.NewLine);
				}

			}
			sb.Append(StringDecoder.Decode("ᒉᒉᒥᒘᒽᓊᓋᓕᓎᒧ") + Environment.NewLine);
			sb.Append(StringDecoder.Decode("ᒉᒥᒘᓀᓘᓛᓔᓜᓑᓎᓎᓝᒧ") + Environment.NewLine);
			sb.Append(StringDecoder.Decode("ᒥᒘᓀᓘᓛᓔᓋᓘᓘᓔᒧ") + Environment.NewLine);

			string XmlString = sb.ToString();
			// The whole text becomes UTF-8 bytes wrapped in a MemoryStream, which the DataObject
			// holds.
			byte[] bytes = Encoding.UTF8.GetBytes(XmlString);
			MemoryStream stream = new MemoryStream(bytes);
            
			dataObject.SetData(StringDecoder.Decode("ᓁᒶᒵᒉᒼᓙᓛᓎᓊᓍᓜᓑᓎᓎᓝ"), stream); 
		}

		/// <summary>
		/// Adds a delimited table to the data object, either as CSV (comma, invariant-culture
		/// numbers, UTF-8 stream) or as Text (tab, current-culture numbers, plain string). Any
		/// other format throws ArgumentException before anything is written.
		/// </summary>
		private void CopyTableToClipboard( ref DataObject dataObject, string format )
		{
			if(format != DataFormats.CommaSeparatedValue && format != DataFormats.Text)
			{
				throw new ArgumentException(StringDecoder.Decode("ᒲᓗᓟᓊᓕᓒᓍᒉᓍᓊᓝᓊᒉᓏᓘᓛᓖᓊᓝᒉᓛᓎᓚᓞᓎᓜᓝᓎᓍᒗ"));
			}
			char separator = format == DataFormats.Text ? '\t' : ',';

			StringBuilder sb = new StringBuilder();

			if(this.Series.Count > 0 && this.Series[0].Points.Count > 0)
			{
				//Get the number of labels on the x axis
				int maxRow = 0;

				foreach ( CustomLabel label in this.ChartAreas[0].AxisX.CustomLabels )
				{
					if ( label.RowIndex > maxRow )
					{
						maxRow = label.RowIndex;
					}
				}
				
				//Shift columns to skip column header rows
				for (int currentLabel = 0; currentLabel <= maxRow; currentLabel++)
				{
					// maxRow + 1 separators leave the label columns blank in the header line. For
					// example, maxRow 1 with series A and B gives ",,A,B," in CSV.
					sb.Append(separator);
				}

				//Output the column headers
				for (int seriesIndex = 0; seriesIndex < this.Series.Count; seriesIndex++)
				{
					sb.Append(this.Series[seriesIndex].Name);
					sb.Append(separator);
				}
				
				sb.Append(Environment.NewLine);


				for ( int index = 0; index < this.Series[0].Points.Count; index++ )
				{
					// Each line gets one cell per label row from maxRow down to 0, holding the
					// matching tuple's last-member caption wrapped in a decoded delimiter or left
					// empty. Then come the series' Y values, blank for empty points, and every
					// cell is followed by a separator.
					for ( int currentLabel = maxRow; currentLabel >= 0; currentLabel-- )
					{
						CustomLabel label = null;
						foreach ( CustomLabel customLabel in this.ChartAreas[0].AxisX.CustomLabels )
						{
							//Get the proper custom label using zero based series indexes
							if ( customLabel.RowIndex == currentLabel && customLabel.Tag is Tuple)
							{								
								// Uses the same matching as the XML table: Round(From - 0.5) must
								// equal the point index, and the label must carry a Tuple.
								double customLabelFrom = Math.Round( customLabel.From - 0.5 );							
								if ( customLabelFrom == index )
								{
									label = customLabel;
									break;
								}
							}
						}

						if ( label != null)
						{
							Tuple tuple = (Tuple)label.Tag;
							sb.Append(StringDecoder.Decode("ᒋ"));
							sb.Append(tuple.Members[tuple.Members.Count-1].Caption);
							sb.Append(StringDecoder.Decode("ᒋ"));
							sb.Append(separator);
						}
						else
						{
							sb.Append(separator);
						}
					}

					for (int seriesIndex = 0; seriesIndex < this.Series.Count; seriesIndex++)
					{
						if(!this.Series[seriesIndex].Points[index].Empty)
						{
							sb.Append(this.Series[seriesIndex].Points[index].YValues[0].ToString(format == DataFormats.CommaSeparatedValue ? CultureInfo.InvariantCulture : CultureInfo.CurrentCulture));
						}
						sb.Append(separator);
					}
					sb.Append(Environment.NewLine);
				}

			}

			// Text is stored as a string; CSV is stored as a UTF-8 stream.
			if(format == DataFormats.Text)
			{
				dataObject.SetData(format, sb.ToString()); 
				return;
			}

			byte[] bytes = Encoding.UTF8.GetBytes(sb.ToString());
			
			MemoryStream stream = new MemoryStream(bytes);
            
			dataObject.SetData(format, stream); 
		}

		/// <summary>
		/// Ends free-hand placement only when the newest annotation is a polyline still in
		/// free-draw mode; any other annotation is left alone.
		/// </summary>
		private void ResetFreeSelection()
		{
			if(this.Annotations.Count > 0 && this.Annotations[this.Annotations.Count-1] is PolylineAnnotation)
			{
				PolylineAnnotation polyline = (PolylineAnnotation)this.Annotations[this.Annotations.Count-1];
				if(polyline.FreeDrawPlacement)
				{
					polyline.EndPlacement();
				}
			}
		}
		/// <summary>
		/// Adds a red polyline, 2 pixels wide with a shadow, and starts free-draw placement. While
		/// command 106 stays toggled, OnAnnotationPlaced calls this again after each finished
		/// stroke, so drawing continues stroke by stroke.
		/// </summary>
		private void StartFreeSelection()
		{
			PolylineAnnotation polyline = new PolylineAnnotation();
			polyline.LineColor = Color.Red;
			polyline.LineWidth = 2;
			polyline.ShadowOffset = 2;
			this.Annotations.Add( polyline );
			polyline.FreeDrawPlacement = true;
			polyline.BeginPlacement();
		}

		/// <summary>
		/// Updates tag of custom labels commands and command states.
		/// </summary>
		/// <param name="customLabel">Custom label UI object</param>
		protected override void UpdateCategoricalLabelsCommands( CustomLabel customLabel )
		{
			// Only labels tagged with a Tuple are handled; any other label leaves these commands
			// as they were.
			if(customLabel != null && customLabel.Tag is Tuple)
			{
				DimensionDescriptor dimensionDescriptorBase = this.GetDimensionDescriptorFromTuple( customLabel.Tag as Tuple );

				if(dimensionDescriptorBase != null)
				{
					CubeDataSchema schema = this.OlapManager.GetDataSchema();
					string previousMemberUniqueName = String.Empty;
					string nextMemberUniqueName = String.Empty;
					// The names of the levels on either side of the descriptor's current level
					// come back by ref, empty when there is none. A name found in the schema is
					// replaced by that level's ToString(); a name not found is kept as it is.
					dimensionDescriptorBase.GetPrevNextLevelNames( schema, true, ref previousMemberUniqueName, ref nextMemberUniqueName );

					Level previousLevel = previousMemberUniqueName.Length == 0 ? null : schema.FindLevelByUniqueName( previousMemberUniqueName );
					Level nextLevel = nextMemberUniqueName.Length == 0 ? null : schema.FindLevelByUniqueName( nextMemberUniqueName );
					if(previousLevel != null)
					{
						previousMemberUniqueName = previousLevel.ToString();
					}
					if(nextLevel != null)
					{
						nextMemberUniqueName = nextLevel.ToString();
					}

					// manage command states
					this.UI.Commands.FindCommand( 104 ).Enabled = previousMemberUniqueName.Length > 0;
					// Command 104 is enabled by a previous-level name and 103 by a next-level
					// name. These commands trigger DrillDownLevel and DrillUpLevel respectively in
					// OnCommandFiring.
					this.UI.Commands.FindCommand( 103 ).Enabled = nextMemberUniqueName.Length > 0;

					// Update command text
					string nextProperty = nextMemberUniqueName;
					// A non-empty name is wrapped in a decoded delimiter before being formatted
					// into the command text; an empty name inserts nothing.
					if(nextProperty.Length > 0)
					{
						nextProperty = StringDecoder.Decode("ᒐ") + nextProperty + StringDecoder.Decode("ᒐ");
					}
					string previousProperty = previousMemberUniqueName;
					if(previousProperty.Length > 0)
					{
						previousProperty = StringDecoder.Decode("ᒐ") + previousProperty + StringDecoder.Decode("ᒐ");
					}

					this.UI.Commands.FindCommand( 103 ).Text = String.Format(StringDecoder.Decode("ᒭᓛᓒᓕᓕᒉᒾᓙᒉᓝᓘᒉᒵᓎᓟᓎᓕᒉᓤᒙᓦ"), nextProperty);
					this.UI.Commands.FindCommand( 104 ).Text = String.Format(StringDecoder.Decode("ᒭᓛᓒᓕᓕᒉᒭᓘᓠᓗᒉᓝᓘᒉᒵᓎᓟᓎᓕᒉᓤᒙᓦ"), previousProperty);

					// Show parent levels is enabled whenever a descriptor is found, and its toggle
					// mirrors the descriptor's ShowAllParentLevels.
					this.UI.Commands.FindCommand( 105 ).Enabled = true;
                    this.UI.Commands.FindCommand(105).Toggled = dimensionDescriptorBase.ShowAllParentLevels;
				}
				else
				{
					// When the tuple yields no descriptor, all three label commands are disabled.
					this.UI.Commands.FindCommand(104).Enabled = false;
					this.UI.Commands.FindCommand(103).Enabled = false;
					this.UI.Commands.FindCommand(105).Enabled = false;
				}
			}
		}
		#endregion

		#region Internal Events

		/// <summary>
		/// Records the press position unless it hits any scroll bar part, so scrolling is never
		/// treated as a zoom click.
		/// </summary>
		private void OnChartMouseDown(object sender, MouseEventArgs e)
		{
			this.startMousePosition = Point.Empty;
			HitTestResult result = this.HitTest( e.X, e.Y );
			if(	result.ChartElementType == ChartElementType.ScrollBarLargeDecrement || 
				result.ChartElementType == ChartElementType.ScrollBarLargeIncrement ||
				result.ChartElementType == ChartElementType.ScrollBarSmallDecrement ||
				result.ChartElementType == ChartElementType.ScrollBarSmallIncrement ||
				result.ChartElementType == ChartElementType.ScrollBarThumbTracker ||
				result.ChartElementType == ChartElementType.ScrollBarZoomReset )
			{
				return;
			}

			this.startMousePosition = new Point(e.X, e.Y);
		}

		private void OnChartMouseUp(object sender, MouseEventArgs e)
		{
			// Acts only when the left button is released at exactly the pixel where it was
			// pressed, so a drag does nothing here.
			if(e.Button == MouseButtons.Left && !this.startMousePosition.IsEmpty && this.startMousePosition.X == e.X && this.startMousePosition.Y == e.Y)
			{
				if(this.zoomInModeOn)
				{
					// Zoom in halves the visible X range around the click. With View.Size 20 and a
					// click at value 10, the view starts at Round(10 - 5) = 5 with size 10. With
					// no explicit size, the span is view maximum minus minimum; with an unset
					// position, 0 is used.
					double viewX = 0;
					if(!double.IsNaN(this.ChartAreas[0].AxisX.View.Size))
					{
						viewX = this.ChartAreas[0].AxisX.View.Size;
					}
					else
					{
						viewX = Math.Abs( this.ChartAreas[0].AxisX.View.GetViewMaximum() - this.ChartAreas[0].AxisX.View.GetViewMinimum() );
					}

					double viewPosition = 0;
					if(!double.IsNaN(this.ChartAreas[0].AxisX.View.Position))
					{
						viewPosition = this.ChartAreas[0].AxisX.View.Position;
					}
					double valueMouseDown = this.ChartAreas[0].AxisX.PixelPositionToValue( e.X );
					// A click outside the visible range keeps the current position and only halves
					// the size.
					if ( valueMouseDown > this.ChartAreas[0].AxisX.View.GetViewMinimum() && valueMouseDown < this.ChartAreas[0].AxisX.View.GetViewMaximum() )
					{
						viewPosition = Math.Round(valueMouseDown - (viewX / 4));
					}
					// Views of 4 units or less are not zoomed further.
					if(viewX > 4)
						this.ChartAreas[0].AxisX.View.Zoom( viewPosition, viewX / 2, DateTimeIntervalType.Auto, true ); 
				}
				else if(this.zoomOutModeOn)
				{
					// Zoom out returns to the full range in one step.
					this.ChartAreas[0].AxisX.View.ZoomReset();
				}
			}
		}
		
		private void OnKeyDown(object sender, KeyEventArgs e)
		{
			if(e.KeyCode == Keys.Delete)
			{
				// Removes every selected annotation. The index steps back after RemoveAt, so the
				// item shifted into that slot is still checked.
				for(int annIndex = 0; annIndex < this.Annotations.Count;annIndex++)
				{
					Annotation annotation = this.Annotations[annIndex];
					if(annotation.Selected)
					{
						this.Annotations.RemoveAt(annIndex);
						--annIndex;
					}
				}
			}
			if(e.KeyCode == Keys.Escape)
			{
				// Escape leaves zoom mode: both sub-commands and the parent are untoggled, the
				// flags are cleared and the default cursor returns. It also turns free drawing
				// off.
				Command toolbarCommand = this.UI.Commands.FindCommand(107);
				if(toolbarCommand.Toggled)
				{
					this.UI.Commands.FindCommand(109).Toggled = false;
					this.UI.Commands.FindCommand(108).Toggled = false;
					toolbarCommand.Toggled = false;
					this.Cursor = Cursors.Default;
					this.zoomInModeOn = false;
					this.zoomOutModeOn = false;
				}

				Command freeDrawCommand = this.UI.Commands.FindCommand(106);
				if(freeDrawCommand.Toggled)
				{
					freeDrawCommand.Toggled = false;
					this.ResetFreeSelection();
				}
			}
			// Any key ends a pending free-hand stroke.
			this.ResetFreeSelection();
		}

		/// <summary>
		/// OnDataChanged event.
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event args</param>
		protected virtual void OnDataChanged(object sender, EventArgs e)
		{
			// Every cell-set change rebuilds the chart from the manager's data.
			this.PopulateChartData();
		}

		/// <summary>
		/// OnAnnotationPlaced event.
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event args</param>
		protected virtual void OnAnnotationPlaced(object sender, EventArgs e)
		{
			// Runs when an annotation finishes placing. While free draw (106) is on, a new
			// polyline starts at once.
			Command freeDrawCommand = this.UI.Commands.FindCommand(106);
			if(freeDrawCommand != null && freeDrawCommand.Toggled)
			{
				this.StartFreeSelection();
			}
		}

		/// <summary>
		/// OnDataSchemaChanged event.
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event args</param>
		protected virtual void OnDataSchemaChanged(object sender, EventArgs e)
		{
		}
		
		/// <summary>
		/// OnCurrentCubeChanged event.
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event args</param>
		protected virtual void OnCurrentCubeChanged(object sender, EventArgs e)
		{
		}
		
		/// <summary>
		/// OnCurrentOlapReportChanged event.
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event args</param>
		protected virtual void OnCurrentOlapReportChanged(object sender, ReportEventArgs e)
		{
			//Save default template
			if(this.savedTemplate.Length == 0)
			{
				// Only the first report change captures the chart's template, so savedTemplate
				// keeps the look from before any report was applied.
				this.savedTemplate = this.SaveTemplateIntoString();
			}
			
			// With the toolbar enabled, free draw and both zoom modes are cleared, so a new report
			// starts in normal mode.
			if(this.UI.Toolbar.Enabled)
			{
				//Clean up free drawing command state
				Command command = this.UI.Commands.FindCommand( 106 );
				if(command != null && command.Toggled)
				{
					command.Toggled = false;
					this.ResetFreeSelection();
				}
				this.zoomInModeOn = false;
				this.zoomOutModeOn = false;
				this.Cursor = Cursors.Default;


				//Reset zoom in command state
				command = this.UI.Commands.FindCommand(108);
				if(command != null && command.Toggled)
				{
					command.Toggled = false;
				}

				//Reset zoom out command state
				command = this.UI.Commands.FindCommand(109);
				if(command != null && command.Toggled)
				{
					command.Toggled = false;
				}
			}
			
			// A null report leaves the chart as it is; otherwise the report's stored chart
			// template is applied.
			if(e.Report != null)
			{
				this.LoadTemplateFromString(e.Report.ChartTemplate);
			}
		}
		
		/// <summary>
		/// OnCurrentOlapReportUpdate event.
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event args</param>
		protected virtual void OnCurrentOlapReportUpdate(object sender, ReportEventArgs e)
		{
			// Store data binding settings for current report
			e.Report.ChartTemplate = this.SaveTemplateIntoString();
		}

		/// <summary>
		/// OnGetToolTipText event.
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event args</param>
		private void OnGetToolTipText(object sender, ToolTipEventArgs e)
		{
			// For axis labels or label images tagged with a Tuple that has members, the tooltip
			// shows the last member's caption; other elements keep the default text.
			if(e.HitTestResult != null)
			{
				if(e.HitTestResult.ChartElementType == ChartElementType.AxisLabels || e.HitTestResult.ChartElementType == ChartElementType.AxisLabelImage)
				{
					CustomLabel label = e.HitTestResult.Object as CustomLabel;
					if(label != null)
					{
						if(label.Tag is Tuple)
						{
							Tuple tuple = (Tuple)label.Tag;
							if(tuple.Members.Count > 0)
							{
								e.Text = tuple.Members[tuple.Members.Count-1].Caption;
							}
							
						}
					}
				}
			}
		}

		/// <summary>
		/// Removes selection in categorical axes.
		/// </summary>
		/// <param name="e">.NET standard event args</param>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Handle drill-down and drill-up
			if(this.OlapManager != null && e.Button == MouseButtons.Left)
			{
				// A left click on a label image drills the label's tuple down or up, depending on
				// which of two decoded image names the label shows. doNotResetZoom is set before
				// either call.
				HitTestResult result = this.HitTest( e.X, e.Y );
				if(result != null && result.ChartElementType == ChartElementType.AxisLabelImage)
				{
					CustomLabel label = result.Object as CustomLabel;
					if(label != null)
					{
						if(label.Tag is Tuple)
						{
							this.doNotResetZoom = true;
							Tuple tuple = label.Tag as Tuple;
							if(label.Image == StringDecoder.Decode("ᒪᓁᒲᒼᓈᒵᒪᒫᒮᒵᓈᒹᒵᒾᒼ"))
							{
								this.OlapManager.DrillDownMember( tuple );
							}
							else if(label.Image == StringDecoder.Decode("ᒪᓁᒲᒼᓈᒵᒪᒫᒮᒵᓈᒶᒲᒷᒾᒼ"))
							{
								this.OlapManager.DrillUpMember( tuple );
							}
						}
					}
				}
			}

			// Hide axes commands in context menu
			if(e.Button == MouseButtons.Right)
			{
				// Every right click first restores the defaults: the four fit commands become
				// visible and the series-context and tooltip commands are offered on axis labels
				// among other elements. This reset matters because the XOR below only removes
				// AxisLabels correctly when it starts from this full set.
				this.UI.Commands.FindCommand( ChartCommandType.CalcFitRowsLines ).Visible = true;
				this.UI.Commands.FindCommand( ChartCommandType.AutoFitColumns ).Visible = true;
				this.UI.Commands.FindCommand( ChartCommandType.FitOnePage ).Visible = true;
				this.UI.Commands.FindCommand( ChartCommandType.FitToRow ).Visible = true;

				this.UI.Commands.FindCommand( ChartCommandType.SeriesContext ).SupportedElements = 
					ContextElementType.PlottingArea | 
					ContextElementType.ChartArea  | 
					ContextElementType.NoElement  | 
					ContextElementType.Series  | 
					ContextElementType.DataPoint | 
					ContextElementType.AxisTitle  | 
					ContextElementType.AxisLabels;

				this.UI.Commands.FindCommand( ChartCommandType.Tooltip ).SupportedElements = 
					ContextElementType.PlottingArea | 
					ContextElementType.ChartArea  | 
					ContextElementType.NoElement  | 
					ContextElementType.Series  | 
					ContextElementType.DataPoint | 
					ContextElementType.AxisTitle  | 
					ContextElementType.AxisLabels;

				HitTestResult result = this.HitTest( e.X, e.Y );
				if ( result != null )
				{
					// For a data point or legend item, the Y axis toggle (102) shows whether the
					// series is on the secondary axis; OnCommandFiring reads that toggle.
					if ( result.ChartElementType == ChartElementType.DataPoint || result.ChartElementType == ChartElementType.LegendItem )
					{
						if ( result.Series != null )
						{
							Command commandYAxisType = this.UI.Commands.FindCommand( 102 );
							if ( commandYAxisType != null )
							{
								commandYAxisType.Toggled = result.Series.YAxisType == AxisType.Secondary;
							}
						}
					}
					if ( result.ChartElementType == ChartElementType.AxisLabelImage || result.ChartElementType == ChartElementType.AxisLabels )
					{
						if ( result.Axis != null )
						{
							// On Y or Y2 labels, the four fit commands stay visible and the three
							// label commands hide. On other axes it is the reverse: AxisLabels is
							// dropped from the two context commands and the label commands are
							// refreshed from the clicked label.
							bool hideSwapRestoreAxesCommands = result.Axis.Type == AxisName.Y || result.Axis.Type == AxisName.Y2;
							this.UI.Commands.FindCommand( ChartCommandType.CalcFitRowsLines ).Visible = hideSwapRestoreAxesCommands;
							this.UI.Commands.FindCommand( ChartCommandType.AutoFitColumns ).Visible = hideSwapRestoreAxesCommands;
							this.UI.Commands.FindCommand( ChartCommandType.FitOnePage ).Visible = hideSwapRestoreAxesCommands;
							this.UI.Commands.FindCommand( ChartCommandType.FitToRow ).Visible = hideSwapRestoreAxesCommands;

							if(!hideSwapRestoreAxesCommands)
							{
								this.UI.Commands.FindCommand( ChartCommandType.SeriesContext ).SupportedElements ^= ContextElementType.AxisLabels;
								this.UI.Commands.FindCommand( ChartCommandType.Tooltip ).SupportedElements ^= ContextElementType.AxisLabels;

								// Update categorical label commmmands
								this.UpdateCategoricalLabelsCommands(result.Object as CustomLabel);
							}

							this.UI.Commands.FindCommand(104).Visible = !hideSwapRestoreAxesCommands;
							this.UI.Commands.FindCommand(103).Visible = !hideSwapRestoreAxesCommands;
							this.UI.Commands.FindCommand(105).Visible = !hideSwapRestoreAxesCommands;
						}
					}
				}
			}
			base.OnMouseDown (e);
		}

		private void OnCommandFiring( object sender, CommandFiringArgs e )
		{
			if ( this.OlapManager != null )
			{
				// The context may be the label itself or a hit-test result carrying it; otherwise
				// customLabel stays null.
				CustomLabel customLabel = e.Context as CustomLabel;
				if(customLabel == null && e.Context is HitTestResult)
				{
					customLabel = ((HitTestResult)e.Context).Object as CustomLabel;
				}

                if ( e.Command.CommandID == 100 )
                {
                    this.OlapManager.PivotData();
                }
				else if ( e.Command.CommandType == ChartCommandType.Copy )
				{
					// The page is rendered white for all clipboard formats, and the saved color is
					// restored after SetDataObject.
					this.previousPageColor = this.BorderSkin.PageColor;
					this.BorderSkin.PageColor = Color.White;

					DataObject dataObject = new DataObject();

					// All four formats go onto one DataObject, so a paste target can choose XML,
					// CSV, tab text or bitmap. Passing true keeps the data on the clipboard after
					// the application exits.
					this.CopyTableToClipboardInXml( ref dataObject );
					this.CopyTableToClipboard( ref dataObject, DataFormats.CommaSeparatedValue);
					this.CopyTableToClipboard( ref dataObject, DataFormats.Text);
					this.CopyImageToClipboard( ref dataObject );

					Clipboard.SetDataObject( dataObject, true );

					this.BorderSkin.PageColor = this.previousPageColor;

					//Don't let the chart control handle the copy command because
					//it will fail without raising an exception
					e.Abort();
				}
				else if ( e.Command.CommandType == ChartCommandType.QuickPrint || e.Command.CommandType == ChartCommandType.Print )
				{
					// For printing, the color is restored in OnCommandFired once the print has
					// run.
					this.previousPageColor = this.BorderSkin.PageColor;
					this.BorderSkin.PageColor = Color.White;
				}
				else if(e.Command.CommandID == 102) //TOGGLE Y AXIS TYPE
				{
					// Process SwapYAxis command here
					Series series = e.Context as Series;
					if(series == null && e.Context is HitTestResult)
					{
						series = ((HitTestResult)e.Context).Series;
					}
					if ( series != null )
					{
						// Toggled still holds the state set in OnMouseDown, so an untoggled
						// command means the series is on the primary axis and now moves to
						// secondary. seriesUsingSecondaryYAxis tracks this by the hash of the
						// series name: the entry is added once and removed when the series goes
						// back to primary.
						if(!e.Command.Toggled)
						{
							series.YAxisType = AxisType.Secondary;
							if(!this.seriesUsingSecondaryYAxis.ContainsKey(series.Name.GetHashCode()))
							{
								this.seriesUsingSecondaryYAxis.Add(series.Name.GetHashCode(), true);
							}
						}
						else
						{
							series.YAxisType = AxisType.Primary;
							if(this.seriesUsingSecondaryYAxis.ContainsKey(series.Name.GetHashCode()))
							{
								this.seriesUsingSecondaryYAxis.Remove(series.Name.GetHashCode());
							}
						}

						// update chart
						this.ResetAutoValues();
					}
				}
				else if(e.Command.CommandID == 105)
				{
					if(customLabel != null && customLabel.Tag is Tuple)
					{
						// Toggle showing of all parent levels
						DimensionDescriptor dimensionDescriptor = this.GetDimensionDescriptorFromTuple( customLabel.Tag as Tuple );
						if(dimensionDescriptor != null)
						{
							// Flips ShowAllParentLevels and reloads all data from the manager.
							dimensionDescriptor.ShowAllParentLevels = !dimensionDescriptor.ShowAllParentLevels;
							this.OlapManager.LoadData();
						}
					}
				}
				else if(e.Command.CommandID == 103)
				{
					if(customLabel != null && customLabel.Tag is Tuple)
					{
						// Drill up one level
						DimensionDescriptor dimensionDescriptor = this.GetDimensionDescriptorFromTuple( customLabel.Tag as Tuple );
						// The descriptor is set on the X axis only when DrillUpLevel reports a
						// change; DrillDownLevel below follows the same rule.
						if(dimensionDescriptor != null && dimensionDescriptor.DrillUpLevel( this.OlapManager.GetDataSchema() ))
						{
							this.OlapManager.SetAxisDimensionDescriptor(DataAxisType.X, dimensionDescriptor);
						}
					}
				}
				else if(e.Command.CommandID == 104)
				{
					if(customLabel != null && customLabel.Tag is Tuple)
					{
						// Drill down one level
						DimensionDescriptor dimensionDescriptor = this.GetDimensionDescriptorFromTuple( customLabel.Tag as Tuple );
						if(dimensionDescriptor != null && dimensionDescriptor.DrillDownLevel( this.OlapManager.GetDataSchema() ))
						{
							this.OlapManager.SetAxisDimensionDescriptor(DataAxisType.X, dimensionDescriptor);
						}
					}
				}
			}
		}

		private void OnCommandFired( object sender, CommandFiredArgs e )
		{
			// Toggling free draw on starts a polyline; toggling it off ends the pending one.
			if(e.Command.CommandID == 106)
			{
				if(e.Command.Toggled)
				{
					this.StartFreeSelection();
				}
				else
				{
					this.ResetFreeSelection();
				}
			}
			else if(e.Command.CommandID == 108)
			{
				// Zoom in: 107 takes this sub-command's image and description, zoom out is
				// untoggled, the cursor is loaded on first use and X cursor selection is turned
				// on. Untoggling turns selection and both modes off.
				Command toolbarCommand = this.UI.Commands.FindCommand(107);
				toolbarCommand.Description = e.Command.Description;
				toolbarCommand.Image = e.Command.Image;
				if(e.Command.Toggled)
				{
					toolbarCommand.Toggled = true;
					this.UI.Commands.FindCommand(109).Toggled = false;
					if(this.zoomInCursor == null)
					{
						this.zoomInCursor = new System.Windows.Forms.Cursor(typeof(OlapChart), StringDecoder.Decode("ᓃᓘᓘᓖᒲᓗᒗᓌᓞᓛ"));
					}
					this.Cursor = this.zoomInCursor;
					this.zoomInModeOn = true;
					this.zoomOutModeOn = false;
					this.ChartAreas[0].CursorX.UserSelection = true;
				}
				else
				{
					this.ChartAreas[0].CursorX.UserSelection = false;
					toolbarCommand.Toggled = false;
					this.Cursor = Cursors.Default;
					this.zoomInModeOn = false;
					this.zoomOutModeOn = false;
				}
			}
			else if(e.Command.CommandID == 109)
			{
				// Zoom out mirrors zoom in, except that X cursor selection is switched off while
				// it is active.
				Command toolbarCommand = this.UI.Commands.FindCommand(107);
				toolbarCommand.Description = e.Command.Description;
				toolbarCommand.Image = e.Command.Image;
				if(e.Command.Toggled)
				{
					toolbarCommand.Toggled = true;
					this.UI.Commands.FindCommand(108).Toggled = false;
					if(this.zoomOutCursor == null)
					{
						this.zoomOutCursor = new System.Windows.Forms.Cursor(typeof(OlapChart), StringDecoder.Decode("ᓃᓘᓘᓖᒸᓞᓝᒗᓌᓞᓛ"));
					}
					this.Cursor = this.zoomOutCursor;
					this.zoomInModeOn = false;
					this.zoomOutModeOn = true;
					this.ChartAreas[0].CursorX.UserSelection = false;
				}
				else
				{
					toolbarCommand.Toggled = false;
					this.Cursor = Cursors.Default;
					this.zoomInModeOn = false;
					this.zoomOutModeOn = false;
				}
			}

			// Do not display 3D
			if(this.ChartAreas[0].Area3DStyle.Enable3D)
			{
				// These settings are reapplied after every command, whatever it was: 3D off, major
				// ticks hidden, transparent minor ticks, and the scroll bar placed outside the
				// area.
				this.ChartAreas[0].Area3DStyle.Enable3D = false;
			}

			// Hide major ticks
			this.ChartAreas[0].AxisX.MajorTickMark.Enabled = false;
			this.ChartAreas[0].AxisX.MinorTickMark.Enabled = true;
			this.ChartAreas[0].AxisX.MinorTickMark.LineColor = Color.Transparent;

			// Place axis scroll bar outside
			this.ChartAreas[0].AxisX.ScrollBar.PositionInside = false;
			this.ChartAreas[0].AxisX.ScrollBar.BackColor = SystemColors.Control;
            
			if(e.Command.CommandType == ChartCommandType.QuickPrint ||
				e.Command.CommandType == ChartCommandType.Print )
			{
				// Restores the page color that OnCommandFiring saved before printing.
				this.BorderSkin.PageColor = this.previousPageColor;
			}

			// Update series colors
			if(	e.Command.CommandType == ChartCommandType.Colors ||
				e.Command.CommandType == ChartCommandType.SimpleGradient ||
				e.Command.CommandType == ChartCommandType.AdvancedGradient ||
				e.Command.CommandType == ChartCommandType.Monochrome ||
				e.Command.CommandType == ChartCommandType.Grayscale ||
				e.Command.CommandType == ChartCommandType.AdvancedEmboss ||
				e.Command.CommandType == ChartCommandType.EmbossLight ||
				e.Command.CommandType == ChartCommandType.EmbossDark ||
				e.Command.CommandType == ChartCommandType.EmbossDarkZero ||
				e.Command.CommandType == ChartCommandType.TissueButton ||
				e.Command.CommandType == ChartCommandType.Tissue ||
				e.Command.CommandType == ChartCommandType.Hatched ||
				e.Command.CommandType == ChartCommandType.Flat )
			{
				// After any palette or style command, the color cache is cleared and each series
				// gets a dark 1-pixel border, no gradient or hatch, and a color from
				// GetSeriesColor. Free-draw polylines get their red style back.
				this.seriesColorTable.Clear();
				foreach(Series series in this.Series)
				{
					series.BorderColor = Color.FromArgb( 64, 64, 64 );
					series.BorderWidth = 1;
					series.BackGradientType =  GradientType.None;
					series.BackHatchStyle = ChartHatchStyle.None;
					series.Color = this.GetSeriesColor(null, series.Name);
				}

				// Update free selection poliline color
				foreach(Annotation annotation in this.Annotations)
				{
					if(annotation is PolylineAnnotation && ((PolylineAnnotation)annotation).FreeDrawPlacement)
					{
						((PolylineAnnotation)annotation).LineColor = Color.Red;
						((PolylineAnnotation)annotation).LineWidth = 2;
						((PolylineAnnotation)annotation).ShadowOffset = 2;
					}
				}
			}

			// Mark toolbar content as changed
			this.EnsureInitialized();
		}
		#endregion
		
		#region Form Designer Code
		/// <summary>
		/// Initializes control elements.
		/// </summary>
		private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(OlapChart));
            Legend LegendCategoryData = new Legend();

            this.components = new System.ComponentModel.Container();
            this.commandImages = new ImageList(this.components);
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// commandImages
			// 
			this.commandImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			this.commandImages.ImageSize = new System.Drawing.Size(16, 16);
			this.commandImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject(StringDecoder.Decode("ᓒᓖᓊᓐᓎᒵᓒᓜᓝᒗᒲᓖᓊᓐᓎᒼᓝᓛᓎᓊᓖ"))));
			this.commandImages.TransparentColor = System.Drawing.Color.Red;
			// 
			// Legend
			// 
			LegendCategoryData.Name = StringDecoder.Decode("ᒭᓎᓏᓊᓞᓕᓝ");
			this.Legends.Add(LegendCategoryData);
			this.KeyDown += new KeyEventHandler(this.OnKeyDown);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnChartMouseDown);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnChartMouseUp);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion

		#region *** IToolbarClient implementation and helper methods ***

		/// <summary>
		/// Sets IsChanged through the IToolbarClient member below, which stores it on
		/// ToolbarSettings. Called after each fired command and each visibility change.
		/// </summary>
		internal void EnsureInitialized()
		{
			((IToolbarClient)this).IsChanged = true;
		}

		#region IToolbarClient Members

		/// <summary>
		/// Every IToolbarClient member forwards to ToolbarSettings; GroupOrderBase reads its
		/// GroupPriority.
		/// </summary>
		string Dundas.Olap.Manager.IToolbarClient.ToolbarClientID 
		{
			get 
			{
				return ((IToolbarClient)this.ToolbarSettings).ToolbarClientID;
			}
		}

		IEnumerable<ICommand> Dundas.Olap.Manager.IToolbarClient.Commands 
		{
			get 
			{
				return ((IToolbarClient)this.ToolbarSettings).Commands;
			}
		}

		int Dundas.Olap.Manager.IToolbarClient.GroupOrderBase 
		{
			get 
			{
				return this.ToolbarSettings.GroupPriority;
			}
		}

		bool Dundas.Olap.Manager.IToolbarClient.IsChanged
		{
			get 
			{
				return ((IToolbarClient)this.ToolbarSettings).IsChanged;
			}
			set
			{
				((IToolbarClient)this.ToolbarSettings).IsChanged = value;
			}
		}
		#endregion
		#endregion


		#region ILocalizableControl Members

		/// <summary>
		/// Saves localization data
		/// </summary>
		/// <param name="dialogs"></param>
		public void SaveLocalization(System.Xml.XmlElement dialogs)
		{


			// Saves the chart UI's localization into memory and reparses it as UTF-16 text. Each
			// child of the second top-level node is then copied into dialogs as a new node of the
			// same type and name, created in dialogs' document, with its attributes and inner XML
			// copied.
			using (MemoryStream stream = new MemoryStream())
			{
				// Save current cluture data into memory stream
				this.UI.LocalizationManager.SaveXml(stream);

				// create XmlDocument out of the memory stream
				System.Xml.XmlDocument	xmlDocument = new System.Xml.XmlDocument();
				System.Text.StringBuilder xmlStr = new System.Text.StringBuilder();
				byte[] bytes = stream.ToArray();
				xmlStr.Append(System.Text.Encoding.Unicode.GetChars(bytes));
				System.IO.TextReader textReader = new StringReader(xmlStr.ToString());
				// One character is read and discarded before the rest is parsed.
				textReader.Read();
				xmlDocument.Load(textReader);

				System.Xml.XmlNode localizedStrings = xmlDocument.ChildNodes[1];

				// Append entire child nodes of 'LocalizationData' tag into 'Localization' tag of chart designer config file.
				foreach(System.Xml.XmlNode curNode in localizedStrings.ChildNodes)
				{
					System.Xml.XmlNode copyNode = dialogs.OwnerDocument.CreateNode(curNode.NodeType, curNode.Name, curNode.NamespaceURI);
					foreach(System.Xml.XmlAttribute curAttribute in curNode.Attributes)
					{
						System.Xml.XmlAttribute copyAttribute = copyNode.OwnerDocument.CreateAttribute(curAttribute.Name);
						copyAttribute.Value = curAttribute.Value;
						copyNode.Attributes.Append(copyAttribute);
					}
					copyNode.InnerXml = curNode.InnerXml;
					dialogs.AppendChild(copyNode);
				}
			}
		}

		/// <summary>
		/// Called when the control has been localized.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void OnLocalized(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Indicates how the control is going to be localized.
		/// </summary>
		public LocalizationParams Parameters
		{
			get
			{
				// Each read returns a new LocalizationParams with default settings.
				return new LocalizationParams();
			}
		
		}

		#endregion
    }
	#endregion
}
