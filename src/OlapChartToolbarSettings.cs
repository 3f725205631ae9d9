/*
 * Wraps the hosting chart's built-in UI commands as OLAP toolbar commands, so the toolbar shows
 * chart actions next to its own. Each public command property creates its wrapper on first read by
 * looking up the matching chart command, choosing this library's icon and text where it has them,
 * and copying any enabled, visible subcommands into a drop-down. GetEmbededCommands gathers those
 * wrappers once, in a fixed order split by two separator entries, and caches the list. When a
 * wrapper runs, On_Executed finds the chart command by name, executes it, copies any toggle change
 * back to the button and redraws the chart.
 */
namespace Dundas.Olap.WinUIControls
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;

	using Dundas.Olap.Manager;
	using Dundas.Charting.WinControl;

	/// <summary>
	/// OlapChart toolbar class.
	/// </summary>
	public class OlapChartToolbarSettings : OlapToolbarSettings
	{
		/// <summary>
		/// Built on the first call to GetEmbededCommands and reused afterwards, so the order and
		/// contents are fixed from then on.
		/// </summary>
		private IList<ICommand> _embededCommands;
		/// <summary>
		/// The chart passed to the constructor; GetChart returns it to reach the chart's UI command
		/// list.
		/// </summary>
		private OlapChart _owner;

        // Chart specific commands
        OlapToolbarCommand saveImage;
        OlapToolbarCommand copy;
        OlapToolbarCommand print;
        OlapToolbarCommand printPreview;
        OlapToolbarCommand selectChartType;
        OlapToolbarCommand selectPalette;
        OlapToolbarCommand toggleLegend;
        OlapToolbarCommand properties;
        OlapToolbarCommand annotations;
        
        /// <summary>
		/// Public constructor.
		/// </summary>
		/// <param name="parent">Parent OlapChart object.</param>
		public OlapChartToolbarSettings(OlapChart parent)
			:
			base(parent)
		{
			this._owner = parent;
			// Matches the DefaultValue attribute on the SeparatorPlacement override, so a designer
			// treats Both as the unchanged value.
			this.SeparatorPlacement = ToolbarSeparatorPlacement.Both;
		}

		/// <summary>
		/// Gets embedded commands.
		/// </summary>
		/// <returns>List of embedded commands.</returns>
		protected override IList<ICommand> GetEmbededCommands()
		{
			// Built only once; later reads return the cached list and reuse the wrapper instances
			// cached by the command properties.
			if (this._embededCommands == null)
			{
				OlapToolbarCommandCollection commands = new OlapToolbarCommandCollection(this.Owner);
                
				commands.Add(SaveImage);
				commands.Add(Copy);
				commands.Add(Print);
				commands.Add(PrintPreview);

				// Separators need distinct names, so the first one is SPACER_0 and the one before
				// SelectPalette is SPACER_1.
				commands.Add(this.CreateSeparator(0));

                commands.Add(SelectChartType);
				commands.Add(ToggleLegend);
				commands.Add(this.Annotations);
				commands.Add(this.Properties);

				commands.Add(this.CreateSeparator(1));

				commands.Add(SelectPalette);

				this._embededCommands = commands.ToGenericList();
			}
			return this._embededCommands;
		}

		/// <summary>
		/// Base for default order
		/// </summary>
		/// <returns>Default order base value.</returns>
		protected override int GetDefaultOrderBase()
		{
			return 100;
		}

		#region Internal chart commands

        /// <summary>
        /// Converts chart command type enum value to string.
        /// </summary>
        /// <param name="commandType">Chart command type.</param>
        /// <returns>Command type name.</returns>
        internal string GetCommandTypeName( ChartCommandType commandType )
        {
            // The "G" format gives the member name, so ChartCommandType.Copy becomes "Copy".
            return Enum.Format(typeof(ChartCommandType), commandType, "G");
        }

		/// <summary>
		/// Gets command image.
		/// </summary>
		/// <param name="command">Destination command.</param>
		/// <returns>Command image.</returns>
		private System.Drawing.Image GetCommandImage(Command command)
		{
            // Eight command types get icons from this library's resources; any other type, such as
            // InsertAnnotation, falls back to the chart command's own image.
            if (command.CommandType == ChartCommandType.SelectPalette)
                return Dundas.Olap.WinUIControls.Properties.Resources.icon_SelectPalette;
            if (command.CommandType == ChartCommandType.SelectChartType)
                return Dundas.Olap.WinUIControls.Properties.Resources.icon_SelectChartType;
            if (command.CommandType == ChartCommandType.Properties)
                return Dundas.Olap.WinUIControls.Properties.Resources.icon_Properties;
            if (command.CommandType == ChartCommandType.SaveImage)
                return Dundas.Olap.WinUIControls.Properties.Resources.icon_SaveChartImage;
            if (command.CommandType == ChartCommandType.ToggleLegend)
                return Dundas.Olap.WinUIControls.Properties.Resources.icon_Legend;
            if (command.CommandType == ChartCommandType.Copy)
                return Dundas.Olap.WinUIControls.Properties.Resources.icon_ChartCopy;
            if (command.CommandType == ChartCommandType.Print)
                return Dundas.Olap.WinUIControls.Properties.Resources.icon_ChartPrint;
            if (command.CommandType == ChartCommandType.PrintPreview)
                return Dundas.Olap.WinUIControls.Properties.Resources.icon_ChartPrintPreview;

            return command.GetImage();
		}

		private string GetCommandText(Command command)
		{
			// Only Print and PrintPreview take their text from this library's string resources;
			// every other command keeps the chart's text.
			if (command.CommandType == ChartCommandType.Print)
			{
				return SR.DescriptionToolBarIconPrintText;
			}
			if (command.CommandType == ChartCommandType.PrintPreview)
			{
				return SR.DescriptionToolBarIconPrintPreviewText;
			}
			return command.Text;
		}

		private string GetCommandDescription(Command command)
		{
			// Same split as GetCommandText, applied to the tooltip description.
			if (command.CommandType == ChartCommandType.Print)
				return SR.DescriptionToolBarIconPrint;
			
			if (command.CommandType == ChartCommandType.PrintPreview)
				return SR.DescriptionToolBarIconPrintPreview;
			
			return command.Description;
		}

		internal OlapToolbarCommand CreateToolbarCommand(ChartCommandType commandType)
		{
			// When the chart has no command of this type, no wrapper is built and the calling
			// property keeps its field null, so it looks the command up again on each later read.
			Command command = this.GetChart().UI.Commands.FindCommand(commandType);

            if (command == null)
                return null;

			// The wrapper keeps the chart command's Name, which On_Executed later passes to
			// FindCommand to get back to the chart command.
			OlapToolbarCommand olapCommand = new OlapToolbarCommand(
                            command.Name, 
                            this.GetCommandImage(command), 
                            this.GetCommandText(command), 
                            this.GetCommandDescription(command));

			olapCommand.Parent = this.Owner;
			// Only the Menu popup style is carried over; any other chart style leaves the
			// wrapper's own default.
			if (command.PopupStyle == CommandPopupStyle.Menu)
			{
				olapCommand.PopupStyle = ToolbarMenuStyle.Menu;
			}
			olapCommand.Parameters = command.Parameters;
			// When the chart command has no parameters, the Properties command gets a default
			// parameter list so it still has something to pass on execution.
			if (command.CommandType == ChartCommandType.Properties && olapCommand.Parameters == string.Empty)
			{
                olapCommand.Parameters = "Series;Title;Background";
			}
			// All wrappers, and each subcommand below, share one handler that forwards execution
			// to the chart.
			olapCommand.Execute += new OlapToolbarCommand.ExecuteEventHandler(On_Executed);
			if (command.SubCommands.Count > 0)
			{
                foreach (Command innerCommand in command.SubCommands)
				{
					if (command.CommandType == ChartCommandType.SelectChartType)
					{
						// Subcommand names carry the SelectChartType prefix, so
						// "SelectChartTypeSpline" becomes "Spline"; ",Spline," is found in the
						// list below, so that type is left out of the drop-down.
						string typeName = innerCommand.Name.Replace("SelectChartType", "");
						if ("Bar,StackedBar,StackedBar100,StackedColumn,StackedColumn100,Point,FastPoint,Spline,SplineArea,Line,FastLine,StepLine,Area,Stock,CandleStick,Circular,Pyramid,Funnel,Kagi,Renko,ThreeLineBreak,ColumnLine,StackedLine,StackedLine100,StackedArea,StackedArea100,RangeColumn,Rectangle,Polygon,Ellipse,Text,SmoothLine,ErrorBar,BoxPlot,Column,Radar,Polar,PointAndFigure,Doughnut,StackedColumn100,Histogram,LineArea,ColumnPoint,Bubble,Cone,Point3D,SplineRange,Pareto,Range,RangeBar,Threshold,RadialGauge,LinearGauge".
							Contains("," + typeName + ","))
						{
							continue;
						}
					}

					// A subcommand whose IsEnabled or Visible check throws is treated as disabled
					// and left out, rather than stopping the whole menu build.
					bool commandState = false;
					try
					{
                        // Visible is read only when IsEnabled returns true; both must hold for the
                        // subcommand to be copied.
                        commandState = innerCommand.IsEnabled() && innerCommand.Visible;
					}
					catch (Exception)
					{
					}
					if (commandState)
					{
                        // Subcommands keep the chart's own image and text, without the resource
                        // substitutions used for top-level commands.
                        OlapToolbarCommand olapInnerCommand = new OlapToolbarCommand(innerCommand.Name, innerCommand.GetImage(), innerCommand.Text, innerCommand.Description);
						olapInnerCommand.Execute += new OlapToolbarCommand.ExecuteEventHandler(On_Executed);
						olapCommand.Commands.Add(olapInnerCommand);
					}
				}
			}

			return olapCommand;
		}

		private void On_Executed(object sender, OlapToolbarCommand.CommandExecuteEventArgs args)
		{
			// Get corresponding command
			Command command = this.GetChart().UI.Commands.FindCommand(args.CommandName);

			// Get initial toggled state 
			bool initialToggle = command.IsToggled();

			// Execute command
			command.Execute(null, args.Command.Parameters);

			// The toggle state is read before and after execution; only when it changes is the
			// button's Toggled flag updated and the toolbar redrawn.
			if (initialToggle != command.IsToggled())
			{
                // If the toggled flag has changed we need to invalidate toolbar
				args.Command.Toggled = command.IsToggled();
				this.Invalidate();
			}

            // Always invalidate chart
            this.GetChart().Invalidate();
		}

		private OlapToolbarCommand CreateSeparator(int index)
		{
            // An entry with an empty text and no image, told apart only by its SPACER_ name and
            // index.
            return new OlapToolbarCommand( "SPACER_" + index.ToString(), null, "", String.Empty );
		}
		#endregion // Internal chart commands

        #region Embedded chart toolbar commands

        /// <summary>
        /// Gets the parent chart.
        /// </summary>
        internal OlapChart GetChart()
        {
            return this._owner;
        }

        /// <summary>
        /// Gets or sets the separator placement used in the toolbar.
        /// </summary>
        [DefaultValue(ToolbarSeparatorPlacement.Both)]
        public override ToolbarSeparatorPlacement SeparatorPlacement
        {
            get
            {
                return base.SeparatorPlacement;
            }
            set
            {
                base.SeparatorPlacement = value;
            }
        }

        /// <summary>
        /// Gets the Save Image command used in the OLAP Toolbar.
        /// </summary>
        [Category("Olap Toolbar")]
        [Description("Gets the Save Image command used in the OLAP Toolbar.")]
        [NotifyParentProperty(true)]
        public OlapToolbarCommand SaveImage
        {
            get
            {
                if (this.saveImage == null)
                {
                    // Like the other command properties, creates the wrapper on the first read and
                    // returns the same instance afterwards.
                    this.saveImage = this.CreateToolbarCommand(ChartCommandType.SaveImage);
                }
                return this.saveImage;
            }
        }

        /// <summary>
        /// Gets the Copy command used in the OLAP Toolbar.
        /// </summary>
        [Category("Olap Toolbar")]
        [Description("Gets the Copy command used in the OLAP Toolbar.")]
        [NotifyParentProperty(true)]
        public OlapToolbarCommand Copy
        {
            get
            {
                if (this.copy == null)
                {
                    this.copy = this.CreateToolbarCommand(ChartCommandType.Copy);
                }
                return this.copy;
            }
        }

        /// <summary>
        /// Gets the Print command used in the OLAP Toolbar.
        /// </summary>
        [Category("Olap Toolbar")]
        [Description("Gets the Print command used in the OLAP Toolbar.")]
        [NotifyParentProperty(true)]
        public OlapToolbarCommand Print
        {
            get
            {
                if (this.print == null)
                {
                    this.print = this.CreateToolbarCommand(ChartCommandType.Print);
                }
                return this.print;
            }
        }

        /// <summary>
        /// Gets the Print Preview command used in the OLAP Toolbar.
        /// </summary>
        [Category("Olap Toolbar")]
        [Description("Gets the Print Preview command used in the OLAP Toolbar.")]
        [NotifyParentProperty(true)]
        public OlapToolbarCommand PrintPreview
        {
            get
            {
                if (this.printPreview == null)
                {
                    this.printPreview = this.CreateToolbarCommand(ChartCommandType.PrintPreview);
                }
                return this.printPreview;
            }
        }

        /// <summary>
        /// Gets the select chart type command used in the OLAP Toolbar.
        /// </summary>
        [Category("Olap Toolbar")]
        [Description("Gets the Copy command used in the OLAP Toolbar.")]
        [NotifyParentProperty(true)]
        public OlapToolbarCommand SelectChartType
        {
            get
            {
                if (this.selectChartType == null)
                {
                    this.selectChartType = this.CreateToolbarCommand(ChartCommandType.SelectChartType);
                }
                return this.selectChartType;
            }
        }

        /// <summary>
        /// Gets the select palette command used in the OLAP Toolbar.
        /// </summary>
        [Category("Olap Toolbar")]
        [Description("Gets the select palette command used in the OLAP Toolbar.")]
        [NotifyParentProperty(true)]
        public OlapToolbarCommand SelectPalette
        {
            get
            {
                if (this.selectPalette == null)
                {
                    this.selectPalette = this.CreateToolbarCommand(ChartCommandType.SelectPalette);
                }
                return this.selectPalette;
            }
        }

        /// <summary>
        /// Gets the toggle legend command used in the OLAP Toolbar.
        /// </summary>
        [Category("Olap Toolbar")]
        [Description("Gets the toggle legend command used in the OLAP Toolbar.")]
        [NotifyParentProperty(true)]
        public OlapToolbarCommand ToggleLegend
        {
            get
            {
                if (this.toggleLegend == null)
                {
                    this.toggleLegend = this.CreateToolbarCommand(ChartCommandType.ToggleLegend);
                }
                // Unlike the other properties, every read copies the chart's current legend toggle
                // state onto the cached button, so it stays in step when the legend is changed
                // outside the toolbar.
                if (this.GetChart() != null)
                {
                    Command command = this.GetChart().UI.Commands.FindCommand(ChartCommandType.ToggleLegend);
                    if (command != null)
                    {
                        this.toggleLegend.Toggled = command.IsToggled();
                    }
                }

                return this.toggleLegend;
            }
        }

        /// <summary>
        /// Gets the properties command used in the OLAP Toolbar.
        /// </summary>
        [Category("Olap Toolbar")]
        [Description("Gets the properties command used in the OLAP Toolbar.")]
        [NotifyParentProperty(true)]
        public OlapToolbarCommand Properties
        {
            get
            {
                if (this.properties == null)
                {
                    this.properties = this.CreateToolbarCommand(ChartCommandType.Properties);
                }
                return this.properties;
            }
        }

        /// <summary>
        /// Gets or sets the annotations command which appears into OlapToolbar.
        /// </summary>
        [Category("Olap Toolbar")]
        [Description("Gets or sets the annotations command which appears into OlapToolbar.")]
        [NotifyParentProperty(true)]
        public OlapToolbarCommand Annotations
        {
            get
            {
                if (this.annotations == null)
                {
                    // The Annotations button wraps the chart's InsertAnnotation command and uses
                    // that command's own icon.
                    this.annotations = this.CreateToolbarCommand(ChartCommandType.InsertAnnotation);
                }
                return this.annotations;
            }
        }
        #endregion // Embedded chart toolbar commands
    }
}
