/*
 * Builds the toolbar commands for an OlapGrid: copy, print, print preview, palette selection, grid
 * orientation and a totals toggle. Each command is created the first time its property is read and
 * then kept in a private field. GetEmbededCommands reads these properties once, in a fixed order,
 * and returns the same cached list on every later call. Each command's action is a delegate that
 * reaches the grid through the Grid property when it runs, not when the command is built. The
 * appearance sub-commands are copied from the palette command of a private Chart instance, while
 * orientation has two fixed sub-commands.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Dundas.Olap.Manager;
using Dundas.Charting.WinControl;
using Dundas.Olap.WinUIControls.Properties;
using Dundas.Olap.Data;

namespace Dundas.Olap.WinUIControls.OlapGrids
{
    /// <summary>
    /// Represents olap toolbar grid settings
    /// </summary>
    public class OlapToolbarGridSettings : OlapToolbarSettings
    {
        #region Privates fields

        /// <summary>
        /// Stores the embeded olap commands
        /// </summary>
        List<ICommand> embededCommands;

        /// <summary>
        /// Stores the related grid instance
        /// </summary>
        OlapGrid parentGrid;

        /// <summary>
        /// Stores the chart used as the source of the appearance commands
        /// </summary>
        Chart chart = new Chart();
        
        /// <summary>
        /// Stores the copy command
        /// </summary>
        OlapToolbarCommand copyCommand;
        
        /// <summary>
        /// Stores the print command
        /// </summary>
        OlapToolbarCommand printCommand;
        
        /// <summary>
        /// Stores the print preview command
        /// </summary>
        OlapToolbarCommand printPreviewCommand;

        /// <summary>
        /// Stores the orientation commands parent
        /// </summary>
        OlapToolbarCommand orientationCommand;
        
        /// <summary>
        /// Stores the orientation commands
        /// </summary>
        OlapToolbarCommand horizOrientationCommand;
        
        /// <summary>
        /// Stores the orientation commands
        /// </summary>
        OlapToolbarCommand vertOrientationCommand;

        /// <summary>
        /// Stores the show total command
        /// </summary>
        OlapToolbarCommand showTotalCommand;

        /// <summary>
        /// Stores the appearance commands
        /// </summary>
        OlapToolbarCommand appearanceCommand;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor with supported parameters
        /// </summary>
        public OlapToolbarGridSettings(OlapGrid parent): base(parent)
        {
            // The command delegates read this field through Grid only when they execute, so it is
            // set before any command property can be read.
            parentGrid = parent;
            // This matches the DefaultValue attribute on the SeparatorPlacement override, so a
            // designer treats After as the unchanged value and does not serialize it.
            this.SeparatorPlacement = ToolbarSeparatorPlacement.After;
        }
        #endregion
        #region Protected methods

        /// <summary>
        /// Gets the embeded commads
        /// </summary>
        /// <returns></returns>
        protected override IList<ICommand> GetEmbededCommands()
        {
            // The list is built only on the first call, and the same instance is returned
            // afterwards. Commands that are created later are not added to it.
            if (embededCommands == null)
            {
                // The commands are first gathered in a collection tied to the owner, and then
                // copied into the generic list with ToGenericList.
                OlapToolbarCommandCollection commands = new OlapToolbarCommandCollection(base.Owner);

                embededCommands = new List<ICommand>();

                // The toolbar order follows these calls: Copy, Print, PrintPreview,
                // SelectAppearance, Orientation, ShowTotal. Each call also forces the lazy
                // creation of that command.
                commands.Add(this.Copy);
                commands.Add(this.Print);
                commands.Add(this.PrintPreview);
                commands.Add(this.SelectAppearance);
                commands.Add(this.Orientation);
                commands.Add(this.ShowTotal);

                embededCommands.AddRange(commands.ToGenericList());
            }
            return embededCommands;
        }

        /// <summary>
        /// Gets the default order base
        /// </summary>
        /// <returns></returns>
        protected override int GetDefaultOrderBase()
        {
            // A fixed value that is the same on every call. The base class reads it through this
            // override.
            return 200;
        }
        #endregion

        #region Command executors

        /// <summary>
        /// Formats the chart command type as the command name
        /// </summary>
        /// <param name="ct">Chart command type</param>
        /// <returns>Command name</returns>
        internal string FormatCommandName(ChartCommandType ct)
        {
            // The "G" format returns the member's name, so ChartCommandType.Print gives "Print". A
            // value with no named member comes back as its decimal digits.
            return Enum.Format(typeof(ChartCommandType), ct, "G");
        }
        
        #endregion
        #region Properties

        /// <summary>
        /// gets the reference to the parentGrid
        /// </summary>
        internal OlapGrid Grid
        {
            get
            {
                // The command delegates go through this property, so they always act on the grid
                // passed to the constructor.
                return parentGrid;
            }
        }

        #endregion


        #region OlapGridSettings Properties

        /// <summary>
        /// Gets or sets the separator position for specific toolbar placement.
        /// </summary>
        [DefaultValue( ToolbarSeparatorPlacement.After )]
        public override ToolbarSeparatorPlacement SeparatorPlacement
        {
            get
            {
                // This override only forwards to the base property. It adds only the DefaultValue
                // attribute.
                return base.SeparatorPlacement;
            }
            set
            {
                base.SeparatorPlacement = value;
            }
        }
        
        /// <summary>
        /// Gets the copy command which appears into OlapToolbar.
        /// </summary>
        [NotifyParentProperty( true )]
        [Category( "Olap Toolbar" )]
        [Description( "Gets or sets the transpose command which appears into OlapToolbar." )]
        public OlapToolbarCommand Copy
        {
            get
            {
                if (copyCommand == null)
                {
                    // The copy delegate passes its string argument on to CopyOnRequest. The print
                    // delegates below ignore theirs.
                    copyCommand = new OlapToolbarCommand(
                        delegate(string s) { Grid.CopyOnRequest(s); },
                        FormatCommandName(ChartCommandType.Copy),
                        Resources.icon_GridCopy,
                        "Copy",
                        "Copy");
                }
                return copyCommand;
            }
        }

        /// <summary>
        /// Gets the print command which appears into OlapToolbar.
        /// </summary>
        [NotifyParentProperty( true )]
        [Category( "Olap Toolbar" )]
        [Description( "Gets or sets the transpose command which appears into OlapToolbar." )]
        public OlapToolbarCommand Print
        {
            get
            {
                if (printCommand == null)
                {
                    // Nothing is printed here. Grid.Print runs only when the command executes.
                    printCommand = new OlapToolbarCommand(
                        delegate(string s) { Grid.Print(); },
                        FormatCommandName(ChartCommandType.Print),
                        Resources.icon_GridPrint,
                        "Print",
                        "Print");
                }
                return printCommand;
            }
        }

        /// <summary>
        /// Gets the print preview command which appears into OlapToolbar.
        /// </summary>
        [NotifyParentProperty( true )]
        [Category( "Olap Toolbar" )]
        [Description( "Gets or sets the transpose command which appears into OlapToolbar." )]
        public OlapToolbarCommand PrintPreview
        {
            get
            {
                if (printPreviewCommand == null)
                {
                    printPreviewCommand = new OlapToolbarCommand(
                        delegate(string s) { Grid.PrintPreview(); },
                        FormatCommandName(ChartCommandType.PrintPreview),
                        Resources.icon_GridPrintPreview,
                        "PrintPreview",
                        "Print Preview");
                }
                return printPreviewCommand;
            }
        }

        /// <summary>
        /// Gets the orientation command which appears into OlapToolbar.
        /// </summary>
        [NotifyParentProperty( true )]
        [Category( "Olap Toolbar" )]
        [Description( "Gets or sets the transpose command which appears into OlapToolbar." )]
        public OlapToolbarCommand Orientation
        {
            get
            {
                // Both orientation sub-commands are created only inside this branch. Until
                // Orientation is first read, horizOrientationCommand and vertOrientationCommand
                // stay null.
                if (orientationCommand == null)
                {
                    // The parent command has no action of its own. Only its two sub-commands
                    // change the grid.
                    orientationCommand = new OlapToolbarCommand(null,
                        "Orientation",
                        Resources.icon_TopGridOrientation,
                        "Orientation",
                        "Grid Orientation");
                    // The parent is set to the same owner that GetEmbededCommands passes to its
                    // collection.
                    orientationCommand.Parent = base.Owner;

                    horizOrientationCommand = new OlapToolbarCommand(
                        delegate(string s)
                        {
                            // The grid is invalidated after the orientation is set, so the new
                            // layout is painted.
                            Grid.Orientation = OlapGridOrientation.Horizontal;
                            Grid.Invalidate();
                        },
                        "Orientation_Horizontal",
                        Resources.icon_orientationHORZ,
                        "HorzOrientation",
                        "Horizontal Grid Orientation");

                    vertOrientationCommand = new OlapToolbarCommand(
                        delegate(string s) 
                        {
                            Grid.Orientation = OlapGridOrientation.Vertical;
                            Grid.Invalidate();
                        },
                        "Orientation_Vertical",
                        Resources.icon_orientationVERT,
                        "VerticalOrientation",
                        "Vertical Grid Orientation");
                    // The sub-commands are added horizontal first, then vertical, which fixes
                    // their order under the parent.
                    orientationCommand.Commands.Add(horizOrientationCommand);
                    orientationCommand.Commands.Add(vertOrientationCommand);
                }
                return orientationCommand;
            }
        }

        /// <summary>
        /// Gets the show total command which appears into OlapToolbar.
        /// </summary>
        [NotifyParentProperty( true )]
        [Category( "Olap Toolbar" )]
        [Description( "Gets or sets the transpose command which appears into OlapToolbar." )]
        public OlapToolbarCommand ShowTotal
        {
            get
            {
                if (this.showTotalCommand == null)
                {
                    this.showTotalCommand = new OlapToolbarCommand(
                        delegate(string s)
                        {
                            // The toggle reads and writes TotalsVisible. If totals were visible,
                            // one click hides them and sets Toggled to false.
                            Grid.TotalsVisible = !Grid.TotalsVisible;
                            Grid.Invalidate();
                            // The field is read inside the delegate rather than captured as a
                            // local. It is already assigned by the time the command can execute.
                            this.showTotalCommand.Toggled = Grid.TotalsVisible;
                            ((IToolbarClient)this).IsChanged = true;
                        },
                        "ShowTotal",
                        Resources.olap_gridshowtotal,
                        "ShowTotal",
                        "Show Total");
                }
                // Toggled is synced on every read, not only at creation, so a TotalsVisible change
                // made outside the command shows up the next time the property is read.
                this.showTotalCommand.Toggled = Grid.TotalsVisible;
                return this.showTotalCommand;
            }
        }

        /// <summary>
        /// Gets the appearance command which appears into OlapToolbar.
        /// </summary>
        [NotifyParentProperty( true )]
        [Category( "Olap Toolbar" )]
        [Description( "Gets or sets the transpose command which appears into OlapToolbar." )]
        public OlapToolbarCommand SelectAppearance
        {
            get
            {
                if (this.appearanceCommand == null)
                {
                    // The chart is used only as a source of the palette command, its images, its
                    // texts and its sub-commands. It is never shown.
                    Command command = chart.UI.Commands.FindCommand(ChartCommandType.SelectPalette);
                    
                    appearanceCommand = new OlapToolbarCommand(
                        delegate(string uIParameters)
                        {
                        },
                        FormatCommandName(ChartCommandType.SelectPalette),
                        command.GetImage(),
                        "SelectAppearance",
                        "Select Appearance");
                    // The owner is set as the parent here as well, the same way it is for the
                    // orientation command.
                    appearanceCommand.Parent = base.Owner;

                    // cmd is declared outside the loop, so the delegates below use only the
                    // per-iteration string and never cmd.
                    Command cmd;
                    for(int i=0; i<command.SubCommands.Count; i++)
                    {
                        cmd = command.SubCommands[i];
                        // A sub-command whose type name is "SelectPalette_Name" gives "Name",
                        // which becomes the resource name passed to LoadAppearanceResource.
                        string commandPaletteStr = cmd.CommandType.ToString().Replace("SelectPalette_", "");
                        // Each sub-command copies its image, text and description from the chart's
                        // matching sub-command, and its name comes from FormatCommandName.
                        this.appearanceCommand.Commands.Add(new OlapToolbarCommand(
                        delegate(string s)
                        {
                            // commandPaletteStr is declared inside the loop body, so each delegate
                            // captures its own palette name rather than the name from the last
                            // iteration.
                            Grid.LoadAppearanceResource(commandPaletteStr);
                        },
                        FormatCommandName(cmd.CommandType),
                        cmd.GetImage(),
                        cmd.Text,
                        cmd.Description));
                    }
                }
                // Later reads return the cached command, so the sub-command list is built only
                // once.
                return this.appearanceCommand;
            }
        }

        #endregion
    }
}
