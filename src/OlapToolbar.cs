using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Dundas.Olap.Manager;
using Dundas.Charting.WinControl;
using Dundas.Charting.WinControl.ToolBox;
using Dundas.Olap.WinUIControls.Properties;

namespace Dundas.Olap.WinUIControls
{
    /// <summary>
    /// OLAP toolbar control class.
    /// </summary>
    [
        ToolboxBitmap(typeof(OlapToolbar), "OLAPToolbar.ico"),
        Description("Dundas OLAP Toolbar UI control.")
    ]
    public class OlapToolbar : Control, IToolbarControl, IToolbarClient, System.ComponentModel.ISupportInitialize
    {
        #region Class fields

        // Toolbar dock
        private CoolBarDock coolBarDock;

        // Toolbar slot
        private CoolBarSlot coolBarSlot;

        // Toolbar
        private CoolBar coolBar1;

        // Images
        ImageList imageList;

        // Image toolbar settings
        OlapToolbarSettings imageToolbarSettings;

        // Chart reference to render the borders.
        private Chart toolbarChart;

        // Save file dialog
        System.Windows.Forms.SaveFileDialog saveFileDialog1;

        // Open file dialog
        System.Windows.Forms.OpenFileDialog openFileDialog1;

        // Components container
        private System.ComponentModel.IContainer components;

        // Border settings
        private BorderSkinStyle borderSkinStyle;

        // Border line style
        private ChartDashStyle borderStyle;

        // Skin frame border line style
        private ChartDashStyle frameBorderStyle;

        // Olap manager
        private OlapManager olapManager;

        // Report list settings
        private OlapReportListSettings reportListSettings;

        // Indicates that the toolbar items have to be recreated
        private bool invalidateToolbar;

        // Indicates that the report list index is being updated
        private bool fixingReportListIndex;

        // Flat border images
        private System.Drawing.Image[] flatImages1;
        /// <summary>
        /// Each array holds a left cap, a stretched middle and a right cap in that order, filled on
        /// first use by GetFlatImages.
        /// </summary>
        private System.Drawing.Image[] flatImages2;

        // Toolbar style
        private OlapToolbarStyle toolbarStyle = OlapToolbarStyle.Rounded;

        // Hidden line color for rounded border
        private Color pageColor = Color.Empty;

        // Border color
        private Color borderColor = Color.Black;

        // Line width for rounded border
        private int borderWidth = 1;

        // Border line color
        private System.Drawing.Color frameBorderColor = System.Drawing.Color.Black;

        // Border line width
        private int frameBorderWidth = 1;

        // Report list placement
        private OlapReportListPlacement reportListPlacement = OlapReportListPlacement.None;

        // Report list placement setting
        internal OlapReportListPlacement placementSetting = OlapReportListPlacement.None;

        // Report list width
        private int reportListWidth = 160;

        #endregion

        #region Constructors and Initialization

        /// <summary>
        /// OlapToolbar class constructor.
        /// </summary>
        public OlapToolbar()
        {
            // Creates the file dialogs before anything else in the constructor.
            InitializeComponent();

            this.coolBarDock = new CoolBarDock();
            this.coolBarSlot = new CoolBarSlot();
            this.coolBar1 = new CoolBar();
            // The dock, slot and bar are nested, and only the dock is added to this control's
            // Controls.
            this.coolBarDock.Slots.AddSlot(this.coolBarSlot);
            this.coolBarSlot.Bars.AddBar(this.coolBar1);

            // Cool bar control
            this.coolBar1.BandVerticalMargins = false;
            this.coolBar1.ShowGripper = false;

            this.coolBarDock.Dock = System.Windows.Forms.DockStyle.None;
            // Initial position only; ApplyBackColorToItems at the end of the constructor replaces
            // it with the style offset.
            this.coolBarDock.Location = new System.Drawing.Point(12, 6);

            // Toolbar common settings
            this.imageList = new ImageList();
            // The bar shares imageList, so clearing imageList also clears the bar's button images.
            this.coolBar1.ImageList = this.imageList;

            this.Controls.Add(this.coolBarDock);

            // Hide empty bands
            this.coolBarDock.Visible = false;

            this.coolBarSlot.Visible = true;
            this.coolBar1.Visible = true;

            // Make the toolbar transparent
            this.coolBarDock.BackColor = Color.Transparent;
            this.coolBarSlot.BackColor = Color.Transparent;
            this.coolBar1.BackColor = Color.Transparent;

            // Toolbar client settings
            this.imageToolbarSettings = new OlapToolbarSettings(this);
            this.imageToolbarSettings.GroupPriority = 0;
            // The toolbar's own commands sort first (priority 0) and are followed by a separator.
            this.imageToolbarSettings.SeparatorPlacement = ToolbarSeparatorPlacement.After;

            // Create chart border renderer
            this.toolbarChart = new Chart();
            // Drop-down menu clicks raised by the shared chart are routed back through
            // CommandFiring.
            this.toolbarChart.CommandFiring += new Dundas.Charting.WinControl.Chart.CommandFiringEventHandler(CommandFiring);

            // Settings must exist before any rebuild, because AddReportList reads them.
            this.reportListSettings = new OlapReportListSettings(this);

            // All painting happens in OnPaint, double-buffered, and the control repaints on every
            // resize.
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.SetStyle(ControlStyles.Selectable, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);

            // Runs after the dock exists, applying the default Rounded style's offset, width and
            // transparency.
            ApplyBackColorToItems();
        }

        /// <summary>
        /// Dispose base overloaded method.
        /// </summary>
        /// <param name="disposing">Indicates that dispose will be called on all the client controls</param>
        protected override void Dispose(
            bool disposing)
        {
            // Finilize all objects references
            this.OlapManager = null;

            // Dispose objects
            if (this.toolbarChart != null)
            {
                // By this point the manager has been released through the property, which
                // unregisters the toolbar and its handler. The chart renderer is disposed whether
                // or not disposing is true.
                this.toolbarChart.Dispose();
                this.toolbarChart = null;
            }

            // clean up custom components
            if (disposing && this.components != null)
            {
                // components can be null, because InitializeComponent never assigns it.
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Initialize the component.
        /// </summary>
        private void InitializeComponent()
        {
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();

            this.SuspendLayout();

            // saveFileDialog1
            this.saveFileDialog1.DefaultExt = StringDecoder.Decode("ᓡᓖᓕ");
            this.saveFileDialog1.FileName = StringDecoder.Decode("ᒸᓕᓊᓙᒻᓎᓙᓘᓛᓝᓜᒗᓡᓖᓕ");
            this.saveFileDialog1.Filter = StringDecoder.Decode("ᓁᒶᒵᒉᓏᓒᓕᓎᓜᓥᒓᒗᓡᓖᓕᓥᒪᓕᓕᒉᓏᓒᓕᓎᓜᓥᒓᒗᒓ");
            this.saveFileDialog1.Title = StringDecoder.Decode("ᒼᓊᓟᓎᒉᒸᒵᒪᒹᒉᒻᓎᓙᓘᓛᓝᓜᒉᒯᓒᓕᓎ");

            // openFileDialog1
            this.openFileDialog1.DefaultExt = StringDecoder.Decode("ᓡᓖᓕ");
            this.openFileDialog1.FileName = StringDecoder.Decode("ᓘᓙᓎᓗᒯᓒᓕᓎᒭᓒᓊᓕᓘᓐᒚ");
            this.openFileDialog1.Filter = StringDecoder.Decode("ᓁᒶᒵᒉᓏᓒᓕᓎᓜᓥᒓᒗᓡᓖᓕᓥᒪᓕᓕᒉᓏᓒᓕᓎᓜᓥᒓᒗᒓ");
            this.openFileDialog1.Title = StringDecoder.Decode("ᒸᓙᓎᓗᒉᒸᒵᒪᒹᒉᒻᓎᓙᓘᓛᓝᓜᒉᒯᓒᓕᓎ");

            this.ResumeLayout(false);
        }

        #endregion

        #region Border State Properties

        /// <summary>
        /// Gets or sets the toolbar border style.
        /// </summary>
        [
        Category("Appearance"),
        DefaultValue(BorderSkinStyle.None),
        NotifyParentProperty(true),
        Description("Gets or sets the toolbar border style.")
        ]
        internal virtual BorderSkinStyle BorderSkinStyle
        {
            get
            {
                return borderSkinStyle;
            }
            set
            {
                borderSkinStyle = value;
            }
        }

        /// <summary>
        /// Gets or sets the toolbar border style.
        /// </summary>
        [
        Description("Gets or sets the toolbar border style."),
        Category("Appearance"),
        NotifyParentProperty(true),
        DefaultValue(OlapToolbarStyle.Rounded),
        ]
        public virtual OlapToolbarStyle ToolbarStyle
        {
            get
            {
                return toolbarStyle;
            }
            set
            {
                toolbarStyle = value;

                // Skin styles are handled by BorderSkinStyle and ToolbarStyle is just a facade
                ToolbarStyleToSkinStyle(value);

                // SetBoundsCore always replaces the height with GetHeight(), so the 0 assigned
                // here never takes effect. The assignment only forces the bounds to be recomputed
                // for the newly selected style.
                Height = 0;
                ApplyBackColorToItems();

                Invalidate();
            }
        }

        /// <summary>
        /// Converts the chart skin style to a toolbar style
        /// </summary>
        /// <param name="skinStyle"></param>
        private void SkinStyleToToolbarStyle(BorderSkinStyle skinStyle)
        {
            // Maps by enum member name; Enum.Parse throws ArgumentException when no
            // OlapToolbarStyle member has that name.
            string name = skinStyle.ToString().Replace(StringDecoder.Decode("ᒽᓒᓝᓕᓎ"), StringDecoder.Decode("ᒽᓑᓒᓗ"));
            toolbarStyle = (OlapToolbarStyle)Enum.Parse(typeof(OlapToolbarStyle), name);
        }

        /// <summary>
        /// Converts the toolbar style to a chart skin style
        /// </summary>
        /// <param name="toolbarStyle"></param>
        private void ToolbarStyleToSkinStyle(OlapToolbarStyle toolbarStyle)
        {
            string name = toolbarStyle.ToString();
            // The first test is a substring search of the style name within one decoded string, so
            // any name contained in it qualifies.
            if (
                StringDecoder.Decode("ᒷᓘᓗᓎᒕᒮᓖᓋᓘᓜᓜᒕᒻᓊᓒᓜᓎᓍᒕᒼᓞᓗᓔᓎᓗ").IndexOf(name) != -1 ||
                name.IndexOf(StringDecoder.Decode("ᒯᓛᓊᓖᓎ")) != -1)
            {
                // Every qualifying style name must also be a BorderSkinStyle member name, or
                // Enum.Parse throws.
                BorderSkinStyle = (BorderSkinStyle)Enum.Parse(typeof(BorderSkinStyle), name);
            }
            else
            {
                // All other styles use no chart skin; they are painted as flat images or the
                // rounded border.
                BorderSkinStyle = BorderSkinStyle.None;
            }
        }

        /// <summary>
        /// Gets or sets the toolbar hidden border line color.
        /// This property is used only if the ToolbarStyle property is set to "Rounded".
        /// </summary>
        [
        Description("Border skin page color."),
        NotifyParentProperty(true),
        Bindable(true),
        Category("Appearance"),
        DefaultValue(typeof(System.Drawing.Color), "")
        ]
        public System.Drawing.Color PageColor
        {
            get
            {
                return pageColor;
            }
            set
            {
                pageColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Border line color.
        /// </summary>
        [
        NotifyParentProperty(true),
        Bindable(true),
        Category("Appearance"),
        Description("Border color."),
        DefaultValue(typeof(System.Drawing.Color), "Black")
        ]
        public System.Drawing.Color BorderColor
        {
            get
            {
                return borderColor;
            }
            set
            {
                borderColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Border line width.
        /// </summary>
        [
        Bindable(true),
        NotifyParentProperty(true),
        Category("Appearance"),
        Description("Border line width."),
        DefaultValue(1)
        ]
        public int BorderWidth
        {
            get
            {
                return borderWidth;
            }
            set
            {
                // Negative widths are rejected; zero is allowed.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(StringDecoder.Decode("ᒫᓘᓛᓍᓎᓛᓀᓒᓍᓝᓑ"),
						StringDecoder.Decode("ᒫᓘᓛᓍᓎᓛᒉᓠᓒᓍᓝᓑᒉᓜᓑᓘᓞᓕᓍᒉᓋᓎᒉᓖᓘᓛᓎᒉᓝᓑᓊᓗᒉᒙᒗ"));
                }

                borderWidth = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Border line style.
        /// </summary>
        [
        Bindable(true),
        NotifyParentProperty(true),
        Category("Appearance"),
        DefaultValue(ChartDashStyle.NotSet),
        Description("Vorder line style.")
        ]
        public ChartDashStyle BorderStyle
        {
            get
            {
                return this.borderStyle;
            }
            set
            {
                this.borderStyle = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Skin frame border line color.
        /// </summary>
        [
        NotifyParentProperty(true),
        Bindable(true),
        Category("Appearance"),
        Description("Skin frame border color."),
        DefaultValue(typeof(System.Drawing.Color), "Black")
        ]
        public System.Drawing.Color FrameBorderColor
        {
            get
            {
                return frameBorderColor;
            }
            set
            {
                frameBorderColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Border line width.
        /// </summary>
        [
        Bindable(true),
        NotifyParentProperty(true),
        Category("Appearance"),
        Description("Skin frame border line width."),
        DefaultValue(1)
        ]
        public int FrameBorderWidth
        {
            get
            {
                return frameBorderWidth;
            }
            set
            {
                // Negative widths are rejected; zero is allowed.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(StringDecoder.Decode("ᒫᓘᓛᓍᓎᓛᓀᓒᓍᓝᓑ"),
						StringDecoder.Decode("ᒫᓘᓛᓍᓎᓛᒉᓠᓒᓍᓝᓑᒉᓜᓑᓘᓞᓕᓍᒉᓋᓎᒉᓖᓘᓛᓎᒉᓝᓑᓊᓗᒉᒙᒗ"));
                }
                frameBorderWidth = value;

                Invalidate();
            }
        }

        /// <summary>
        /// Skin frame border line style.
        /// </summary>
        [
        NotifyParentProperty(true),
        Bindable(true),
        Category("Appearance"),
        DefaultValue(ChartDashStyle.NotSet),
        Description("Skin frame border line style.")
        ]
        public ChartDashStyle FrameBorderStyle
        {
            get
            {
                return this.frameBorderStyle;
            }
            set
            {
                this.frameBorderStyle = value;
                this.Invalidate();
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the Olap Manager object.
        /// </summary>
        [
        DefaultValue(null),
        Description("Gets or sets the Olap Manager object.")
        ]
        public virtual OlapManager OlapManager
        {
            get
            {
                return this.olapManager;
            }
            set
            {
                // Check if it's different from the existing one
                if (this.olapManager != value)
                {
                    // Unregister the control from the toolbar clients
                    if (this.olapManager != null)
                    {
                        // The old manager is unregistered and unsubscribed before the reference
                        // changes. Otherwise it would keep calling into this toolbar.
                        this.OlapManager.UnRegisterToolbarClient(this);
                        this.OlapManager.OlapReportsChanged -= new OlapManager.OlapReportsChangedEventHandler(OnOlapReportsChanged);
                    }

                    // The reference check above prevents registering twice with the same manager.
                    this.olapManager = value;

                    if (this.olapManager != null)
                    {
                        // The toolbar is enabled exactly when a manager is attached.
                        this.Enabled = true;

                        this.OlapManager.RegisterToolbarClient(this);
                        this.OlapManager.OlapReportsChanged += new OlapManager.OlapReportsChangedEventHandler(OnOlapReportsChanged);
                    }
                    else
                    {
                        this.Enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Called when olap manger reports are changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnOlapReportsChanged(object sender, EventArgs e)
        {
            // Fires for any change to the manager's reports, and rebuilds the combo contents and
            // selection.
            UpdateReportList();
        }

        /// <summary>
        /// Determineds the position of  the list of reports in the tool bar.
        /// </summary>
        [
        DefaultValue(OlapReportListPlacement.None),
        Description("Determineds the position of  the list of reports in the tool bar."),
        NotifyParentProperty(true)
        ]
        public OlapReportListPlacement ReportListPlacement
        {
            get
            {
                return this.reportListPlacement;
            }
            set
            {
                this.reportListPlacement = value;
                // Unlike InvalidateItems, this rebuilds the buttons immediately instead of on the
                // next paint.
                InvalidateToolbarItems();
            }
        }

        /// <summary>
        /// Determines the width of the report list combo box.
        /// </summary>
        [
        DefaultValue(160),
        Description("Determines the width of the report list combo box."),
        NotifyParentProperty(true)
        ]
        public int ReportListWidth
        {
            get
            {
                return this.reportListWidth;
            }
            set
            {
                // Changing the width does not rebuild the toolbar; it applies the next time
                // AddReportList creates the combo.
                this.reportListWidth = value;
            }
        }

        /// <summary>
        /// Exposes olap reportlist settings.
        /// </summary>
        [
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        Description("Exposes olap reportlist settings."),
        NotifyParentProperty(true)
        ]
        public OlapReportListSettings ReportListSettings
        {
            get
            {
                return this.reportListSettings;
            }
        }

        /// <summary>
        /// Gets the list of commands.
        /// </summary>
        [
        Bindable(true),
        Browsable(false),
        Description("Gets the list of commands."),
        Category("Olap Toolbar"),
        NotifyParentProperty(true)
        ]
        public OlapToolbarCommandCollection Commands
        {
            get
            {
                return imageToolbarSettings.Commands;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Force toolbar to repopulate the items.
        /// </summary>
        public virtual void InvalidateItems()
        {
            // The rebuild is deferred: it happens on the message loop after the next paint.
            InvalidateToolbarItemsInternal();
        }

        /// <summary>
        /// Resets the "IsChanged" flag.
        /// </summary>
        private void ResetClientChangeFlags()
        {
            ITollbarClientProvider clientProvider = ((IToolbarControl)this).ToolbarClientProvider;
            if (clientProvider != null)
            {
                foreach (IToolbarClient client in clientProvider.ToolbarClients)
                {
                    // Client change flags are cleared only when a provider exists.
                    client.IsChanged = false;
                }
            }
        }

        /// <summary>
        /// Places items from toolbar clients.
        /// </summary>
        /// <param name="ignoreInvisible">Determines if inivisble command should be accounted for</param>
        private List<ToolbarItem> PlaceItems(bool ignoreInvisible)
        {
            List<ToolbarItem> commandList = new List<ToolbarItem>();

            ITollbarClientProvider clientProvider = ((IToolbarControl)this).ToolbarClientProvider;
            if (clientProvider != null)
            {
                // Get all clients
                List<IToolbarClient> allClients = new List<IToolbarClient>(clientProvider.ToolbarClients);

                // Add the manager at the begining
                allClients.Insert(0, this);

                // Sort by groups
                allClients.Sort(PlacingCommandsClientSortRoutine);

                // Add items to the list
                foreach (IToolbarClient client in allClients)
                {
                    // With ignoreInvisible false, every client contributes commands. With true,
                    // only clients that are hidden Controls are skipped; non-Control clients are
                    // always included.
                    if (!ignoreInvisible || !(client is Control) || ((Control)client).Visible)
                    {
                        // Get all commands list from client
                        IEnumerable<ICommand> clientCommandList = client.Commands;

                        // Iterate through all commands
                        foreach (ICommand command in clientCommandList)
                        {
                            // Clients that are not Controls count as hidden here. The one
                            // exception is a command whose ID equals the decoded constant below,
                            // which is always treated as visible.
                            bool visible = client is Control && ((Control)client).Visible;

                            // Visible = true for all managers
                            if (command.CommandID == StringDecoder.Decode("ᒼᓎᓕᓎᓌᓝᒹᓊᓕᓎᓝᓝᓎ"))
                            {
                                visible = true;
                            }

                            // Check if item already exists and has to be merged
                            ToolbarItem oldCommandWrapper = null;
                            // Separators and spaces are never merged, so each one always produces
                            // its own item.
                            if (!command.IsSeparator && !command.IsSpace)
                            {
                                oldCommandWrapper = commandList.Find(delegate(ToolbarItem cw) { return cw.Command.CommandID == command.CommandID; });
                            }

                            // Duplicates are matched by CommandID alone, across all clients. A
                            // duplicate from a hidden client is dropped while the existing item is
                            // visible.
                            if (oldCommandWrapper != null)
                            {
                                // An item whose client is hidden is replaced in place by this
                                // client's command. The replacement keeps the old list position
                                // and order index, so the final sort does not move it.
                                if (!oldCommandWrapper.IsVisible)
                                {
                                    // Overwrite previous command
                                    int oldIndex = commandList.IndexOf(oldCommandWrapper);
                                    commandList.Remove(oldCommandWrapper);

                                    ToolbarItem newCommandWrapper = new ToolbarItem(command, clientCommandList, client as Control);
                                    newCommandWrapper.SetExplicitOrder(oldCommandWrapper.CommandOrderIndex);

                                    // Add new command
                                    commandList.Insert(oldIndex, newCommandWrapper);
                                }
                                else if (visible)
                                {
                                    // An empty group means this item has not yet been merged with
                                    // a command from another client.
                                    if (oldCommandWrapper.CommandGroup == string.Empty)
                                    {
                                        // Copy old main command to subcommands and update it
                                        oldCommandWrapper.SetMergedClientIds(oldCommandWrapper.CommandGroup);
                                        // On the first merge of a CommandID, the existing item
                                        // becomes a drop-down. Its entries are the original item
                                        // followed by one entry per later client with the same ID.
                                        oldCommandWrapper.SourceCommandList.Clear();
                                        // Clone builds its own sub-item list lazily from the
                                        // command, so clearing this list just before does not
                                        // empty the clone. The clone keeps an empty group and
                                        // becomes the first entry of the merged drop-down.
                                        oldCommandWrapper.SourceCommandList.Add(oldCommandWrapper.Clone());
                                        // The group string starts with the second client's ID
                                        // only. Each further merge appends its client ID after the
                                        // joining separator.
                                        oldCommandWrapper.SetMergedClientIds(command.Owner.ToolbarClientID);
                                    }
                                    else
                                    {
                                        // Update toggle group string
                                        oldCommandWrapper.SetMergedClientIds(oldCommandWrapper.CommandGroup + StringDecoder.Decode("ᒕ") + command.Owner.ToolbarClientID);
                                    }
                                    // The new client's command is added as a further drop-down
                                    // entry, carrying its own sub-commands.
                                    oldCommandWrapper.SourceCommandList.Add(new ToolbarItem(command, command.Commands, command.Owner as Control));
                                }
                            }
                            else
                            {
                                commandList.Add(new ToolbarItem(command, clientCommandList, client as Control));
                            }
                        }
                    }
                }
            }

            // Sort by groups
            commandList.Sort(PlacingCommandsSortRoutine);
            return commandList;
        }

        /// <summary>
        /// Recursively finds a command wrapper by its find key.
        /// </summary>
        private static ToolbarItem FindSubCommand(List<ToolbarItem> list, string id)
        {
            ToolbarItem found = null;
            // Depth-first search that stops at the first match. Recursing reads SourceCommandList,
            // which creates the cached sub-item lists as a side effect.
            foreach (ToolbarItem item in list)
            {
                if (item.FindKey == id)
                {
                    found = item;
                }
                else if (item.SourceCommandList.Count > 0)
                {
                    found = FindSubCommand(item.SourceCommandList, id);
                }
                if (found != null)
                {
                    break;
                }
            }
            return found;
        }

        /// <summary>
        /// Returns backcolor for the toolbar buttons depending on the style.
        /// </summary>
        /// <returns>Back color of the toolbars button</returns>
        private Color GetButtonBackColor()
        {
            // Rounded, Flat1 and Flat2 should have transparent background.
            if (ToolbarStyle == OlapToolbarStyle.Rounded ||
                ToolbarStyle == OlapToolbarStyle.Flat1 ||
                ToolbarStyle == OlapToolbarStyle.Flat2)
            {
                // These styles paint their own face, so buttons must not cover it.
                return Color.Transparent;
            }

            return this.BackColor;
        }

        /// <summary>
        /// Causes the control to redraw toolbar items altogether.
        /// All changes to commands should trigger this op.
        /// </summary>
        private void InvalidateToolbarItemsInternal()
        {
            this.invalidateToolbar = true;
            Invalidate();
        }

        /// <summary>
        /// Returns a reference to the report list combobox.
        /// </summary>
        /// <returns>Report list combobox cast as System.Windows.Forms.Combobox</returns>
        private System.Windows.Forms.ComboBox GetReportListCombo()
        {
            // AddReportList adds at most one combo per rebuild, so the first combo found is the
            // report list.
            foreach (CoolBarItem item in this.coolBar1.Buttons)
            {
                if (item is CoolBarComboBoxItem)
                {
                    return (item as CoolBarComboBoxItem).Control as System.Windows.Forms.ComboBox;
                }
            }

            return null;
        }

        /// <summary>
        /// Adds a report list (combo box) to the toolbar.
        /// </summary>
        private void AddReportList()
        {
            CoolBarComboBoxItem wrapper = new CoolBarComboBoxItem(ReportListWidth);
            this.coolBar1.Buttons.Add(wrapper);
            System.Windows.Forms.ComboBox combo = wrapper.Control as System.Windows.Forms.ComboBox;
            // The combo is nudged two pixels down within the band.
            combo.Top = 2;

            // DropDownList keeps the combo limited to existing reports, with no free text.
            combo.DropDownStyle = ComboBoxStyle.DropDownList;

            // Check if it's in design mode
            if (!IsDesignMode())
            {
                // No handlers are attached in design mode, so the designer never runs report
                // actions.
                combo.SelectedIndexChanged += new EventHandler(comboReports_SelectedIndexChanged);
            }

            // This runs after the combo is added to Buttons, so GetReportListCombo can find it.
            UpdateReportList();

            // Check if "new" button should be displayed
            if (this.ReportListSettings.AllowReportAdding)
            {
                // The report button images use red as their transparent color; command images use
                // magenta.
                this.coolBar1.ImageList.Images.Add(Resources.olap_newreport, Color.Red);
                // The image index is the image just added. This relies on coolBar1.ImageList being
                // the same list InvalidateToolbarItems clears.
                CoolBarButton newButton = new CoolBarButton(StringDecoder.Decode("ᒷᓎᓠᒉᒻᓎᓙᓘᓛᓝ"), false, this.coolBar1.ImageList.Images.Count - 1, true, CoolBarButtonStyle.Button);
                newButton.ToolTipText = newButton.Control.Text;
                newButton.Control.BackColor = GetButtonBackColor();
                if (!IsDesignMode())
                {
                    newButton.Click += new EventHandler(toolbarReports_NewReport);
                }
                this.coolBar1.Buttons.Add(newButton);
            }

            // Check if item can be removed
            if (this.ReportListSettings.AllowReportRemoving)
            {
                this.coolBar1.ImageList.Images.Add(Resources.olap_removereport, Color.Red);
                CoolBarButton delButton = new CoolBarButton(StringDecoder.Decode("ᒭᓎᓕᓎᓝᓎᒉᒻᓎᓙᓘᓛᓝ"), false, this.coolBar1.ImageList.Images.Count - 1, true, CoolBarButtonStyle.Button);
                delButton.Control.BackColor = GetButtonBackColor();
                delButton.ToolTipText = delButton.Control.Text;
                if (!IsDesignMode())
                {
                    delButton.Click += new EventHandler(toolbarReports_DeleteReport);
                }
                this.coolBar1.Buttons.Add(delButton);
            }

            // Check if item can be reverted
            if (this.ReportListSettings.AllowReportReverting)
            {
                this.coolBar1.ImageList.Images.Add(Resources.olap_revertreport1, Color.Red);
                CoolBarButton resetButton = new CoolBarButton(StringDecoder.Decode("ᒻᓎᓟᓎᓛᓝᒉᒻᓎᓙᓘᓛᓝ"), false, this.coolBar1.ImageList.Images.Count - 1, true, CoolBarButtonStyle.Button);
                resetButton.ToolTipText = resetButton.Control.Text;
                resetButton.Control.BackColor = GetButtonBackColor();
                if (!IsDesignMode())
                {
                    resetButton.Click += new EventHandler(toolbarReports_RevertReport);
                }
                this.coolBar1.Buttons.Add(resetButton);
            }

            // Check if report can be renamed
            if (this.ReportListSettings.AllowReportRenaming)
            {
                this.coolBar1.ImageList.Images.Add(Resources.olap_renamereport, Color.Red);
                CoolBarButton renameButton = new CoolBarButton(StringDecoder.Decode("ᒻᓎᓗᓊᓖᓎᒉᒻᓎᓙᓘᓛᓝ"), false, this.coolBar1.ImageList.Images.Count - 1, true, CoolBarButtonStyle.Button);
                renameButton.ToolTipText = renameButton.Control.Text;
                renameButton.Control.BackColor = GetButtonBackColor();
                if (!IsDesignMode())
                {
                    renameButton.Click += new EventHandler(toolbarReports_RenameReport);
                }
                this.coolBar1.Buttons.Add(renameButton);
            }

            // Check if report can be saved to a file
            if (this.ReportListSettings.AllowReportSaving)
            {
                this.coolBar1.ImageList.Images.Add(Resources.olap_savereport, Color.Red);
                CoolBarButton fileSaveButton = new CoolBarButton(StringDecoder.Decode("ᒼᓊᓟᓎᒉᒻᓎᓙᓘᓛᓝᓜ"), false, this.coolBar1.ImageList.Images.Count - 1, true, CoolBarButtonStyle.Button);
                fileSaveButton.ToolTipText = fileSaveButton.Control.Text;
                fileSaveButton.Control.BackColor = GetButtonBackColor();
                if (!IsDesignMode())
                {
                    fileSaveButton.Click += new EventHandler(toolbarReports_SaveReport);
                }
                this.coolBar1.Buttons.Add(fileSaveButton);
            }

            // Check if report can be loaded from a file
            if (this.ReportListSettings.AllowReportLoading)
            {
                this.coolBar1.ImageList.Images.Add(Resources.olap_openreport, Color.Red);
                CoolBarButton fileOpenButton = new CoolBarButton(StringDecoder.Decode("ᒵᓘᓊᓍᒉᒻᓎᓙᓘᓛᓝᓜ"), false, this.coolBar1.ImageList.Images.Count - 1, true, CoolBarButtonStyle.Button);
                fileOpenButton.ToolTipText = fileOpenButton.Control.Text;
                fileOpenButton.Control.BackColor = GetButtonBackColor();
                if (!IsDesignMode())
                {
                    fileOpenButton.Click += new EventHandler(toolbarReports_LoadReport);
                }
                this.coolBar1.Buttons.Add(fileOpenButton);
            }
        }

        /// <summary>
        /// Called when load report button in the toolbar is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void toolbarReports_LoadReport(object sender, EventArgs e)
        {
            if (this.openFileDialog1.ShowDialog(this) == DialogResult.OK)
            {
                // Save current reports into stream in case of emergency
                using (MemoryStream currentReports = new MemoryStream())
                {
                    OlapManager.SaveReports(currentReports);
                    // Rewind the snapshot so the restore in the catch block reads it from the
                    // start.
                    currentReports.Position = 0;

                    // Any exception from opening the file, the test load or the live load restores
                    // the snapshot and reports the error message.
                    try
                    {
                        // Open file stream
                        using (FileStream fileStream = File.OpenRead(this.openFileDialog1.FileName))
                        {
                            // Load the file into temporary reports to see if it loads correctly
                            using (OlapManager tempReports = new OlapManager())
                            {
                                // Use data provider
                                tempReports.DataProvider = this.OlapManager.DataProvider;

                                // Load reports
                                tempReports.LoadReports(fileStream);
                            }

                            // Reset stream and try loading the file now
                            fileStream.Position = 0;
                            // This point is reached only if the throwaway manager loaded the file
                            // without throwing. The file stream was rewound just above because
                            // that test load consumed it.
                            this.OlapManager.LoadReports(fileStream);
                            if (this.OlapManager.OlapReports.Count > 0)
                            {
                                // After a successful load, the first report becomes current; an
                                // empty report set leaves the current report as it is.
                                this.OlapManager.SetCurrentOlapReport(this.OlapManager.OlapReports[0]);
                            }
                        }
                    }
                    catch (Exception err)
                    {
                        // Load current reports
                        this.OlapManager.LoadReports(currentReports);
                        if (this.OlapManager.OlapReports.Count > 0)
                        {
                            this.OlapManager.SetCurrentOlapReport(this.OlapManager.OlapReports[0]);
                        }

                        // Show error message
                        MessageBox.Show(StringDecoder.Decode("ᒾᓗᓊᓋᓕᓎᒉᓝᓘᒉᓕᓘᓊᓍᒉᒸᒵᒪᒹᒉᒻᓎᓙᓘᓛᓝᓜᒉᓏᓛᓘᓖᒉᓝᓑᓎᒉᓏᓒᓕᓎᒉᓜᓙᓎᓌᓒᓏᓒᓎᓍᒣᒉ") + err.Message,
                            StringDecoder.Decode("ᒮᓛᓛᓘᓛ"),
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Called when save button in the toolbar is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void toolbarReports_SaveReport(object sender, EventArgs e)
        {
            if (this.saveFileDialog1.ShowDialog(this) == DialogResult.OK)
            {
                // File.Create overwrites an existing file of the same name.
                using (System.IO.FileStream fStream = System.IO.File.Create(this.saveFileDialog1.FileName))
                {
                    OlapManager.SaveReports(fStream);
                }
            }
        }

        /// <summary>
        /// Updates list of Olap Reports held by the report list.
        /// </summary>
        protected internal virtual void UpdateReportList()
        {
            // The report list stays empty in design mode.
            if (IsDesignMode())
            {
                return;
            }

            System.Windows.Forms.ComboBox combo = GetReportListCombo();
            if (this.OlapManager != null && combo != null)
            {
                combo.DropDownStyle = ComboBoxStyle.DropDownList;
                combo.BeginUpdate();
                // Items are the report objects themselves, so the combo shows each report's
                // ToString().
                combo.Items.Clear();
                // Update the content
                foreach (OlapReport report in this.OlapManager.OlapReports)
                {
                    // Reports are listed in the manager's order; that order is what the delete
                    // handler's index arithmetic relies on.
                    combo.Items.Add(report);
                }

                // Fix the index
                UpdateReportListIndex();

                // EndUpdate
                combo.EndUpdate();
            }
        }

        /// <summary>
        /// Updates the report list report index.
        /// </summary>
        protected internal virtual void UpdateReportListIndex()
        {
            if (IsDesignMode())
            {
                return;
            }

            System.Windows.Forms.ComboBox combo = GetReportListCombo();

            if (this.OlapManager != null && combo != null)
            {
                try
                {
                    // While this flag is set, comboReports_SelectedIndexChanged ignores the
                    // selection changes made below. Without it, each programmatic selection would
                    // call SetCurrentOlapReport back on the manager. The finally block clears the
                    // flag even if selection throws.
                    this.fixingReportListIndex = true;

                    // Clearing the selection first lets the fallback below detect that the
                    // manager's current report is not in the list.
                    combo.SelectedIndex = -1;
                    // Update the content
                    foreach (OlapReport report in this.OlapManager.OlapReports)
                    {
                        if (report == this.OlapManager.CurrentOlapReport && combo.Items.Contains(report))
                        {
                            // Set current report
                            combo.SelectedItem = report;
                        }
                    }

                    // Select first report if none has found
                    if (combo.SelectedIndex == -1 && this.OlapManager.OlapReports.Count > 0)
                    {
                        // Because the handler is suppressed, the combo then shows the first report
                        // without changing the manager's current report.
                        combo.SelectedItem = this.OlapManager.OlapReports[0];
                    }
                }
                finally
                {
                    this.fixingReportListIndex = false;
                }
            }
        }

        /// <summary>
        /// Called when selection is changed in the report list.
        /// </summary>
        /// <param name="sender">The item paramter</param>
        /// <param name="e"> e param</param>
        private void comboReports_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Selection changes made while the index is being synchronised are not forwarded to
            // the manager.
            if (this.OlapManager != null && !this.fixingReportListIndex)
            {
                this.OlapManager.SetCurrentOlapReport(((System.Windows.Forms.ComboBox)sender).SelectedItem as OlapReport);
            }
        }

        /// <summary>
        /// Called when rename is clicked in the toolbar
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void toolbarReports_RenameReport(object sender, EventArgs e)
        {
            // The rename dialog reports success only when the name changed. Only then is the
            // reports-changed event raised, which refreshes the list.
            if (this.OlapManager != null && RenameReportDlg.RenameReport(this.OlapManager.CurrentOlapReport))
            {
                this.OlapManager.OnOlapReportsChanged();
            }
        }

        /// <summary>
        /// Called when revert button is clicked in the toolbar
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void toolbarReports_RevertReport(object sender, EventArgs e)
        {
            if (this.OlapManager != null)
            {
                // A revert changes only the manager; the list updates through whatever events the
                // manager raises.
                this.OlapManager.RevertToOriginalReport();
            }
        }

        /// <summary>
        /// Called when delete button is clicked in the toolbar
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void toolbarReports_DeleteReport(object sender, EventArgs e)
        {
            System.Windows.Forms.ComboBox combo = GetReportListCombo();
            if (combo == null)
            {
                return;
            }
            OlapReport curReport = combo.SelectedItem as OlapReport;

            // Nothing is deleted when no report is selected or the selected one is read-only.
            if (curReport != null && !curReport.ReadOnly)
            {
                // The last remaining report cannot be deleted; only an information message is
                // shown.
                if (this.olapManager.OlapReports.Count == 1)
                {
                    MessageBox.Show(
                        this,
                        OlapManager.ReplaceLocalizationKeywords(OlapManager.Messages.OneReportErrorMessage, curReport),
                        OlapManager.ReplaceLocalizationKeywords(OlapManager.Messages.MessageBoxTitle, curReport),
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Information,
                        System.Windows.Forms.MessageBoxDefaultButton.Button1);
                }
                else if (MessageBox.Show(
                    this,
                    OlapManager.ReplaceLocalizationKeywords(OlapManager.Messages.DeleteReportMessage, curReport),
                    OlapManager.ReplaceLocalizationKeywords(OlapManager.Messages.MessageBoxTitle, curReport),
                    System.Windows.Forms.MessageBoxButtons.YesNo,
                    System.Windows.Forms.MessageBoxIcon.Question,
                    System.Windows.Forms.MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    // The index is captured before removal, so the next report slides into the
                    // same position. With A, B, C, D, deleting C at index 2 selects D. Deleting D
                    // at index 3 leaves three reports, so the out-of-range index wraps to 0 and A
                    // is selected.
                    int removeItemIndex = combo.SelectedIndex;
                    this.olapManager.OlapReports.Remove(curReport);

                    // Check the index of the new needed
                    if (this.olapManager.OlapReports.Count == 0)
                    {
                        this.OlapManager.SetCurrentOlapReport(new OlapReport());
                    }
                    else
                    {
                        OlapReport newReport = null;

                        // Get index of the next report to select
                        removeItemIndex = (removeItemIndex < this.OlapManager.OlapReports.Count) ? removeItemIndex : 0;

                        // Get next report to select
                        newReport = this.OlapManager.OlapReports[removeItemIndex];

                        // Select report
                        this.OlapManager.SetCurrentOlapReport(newReport);
                    }

                    // Synchronises the combo selection with the new current report without echoing
                    // the change back to the manager.
                    UpdateReportListIndex();
                }
            }
        }

        /// <summary>
        /// Called when new button is clicked in the toolbar
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void toolbarReports_NewReport(object sender, EventArgs e)
        {
            if (this.olapManager != null)
            {
                // Create a report
                OlapReport newReport = null;

                // Create from template, if any
                if (this.olapManager.NewOlapReportTemplate != null)
                {
                    // A template is cloned so the template object itself is never added to the
                    // report list.
                    newReport = this.olapManager.NewOlapReportTemplate.Clone();
                    // The clone's name is cleared rather than keeping the template's name.
                    newReport.Name = string.Empty;
                }
                else
                {
                    newReport = new OlapReport();
                }

                // Add report to manager
                this.olapManager.OlapReports.Add(newReport);

                // Select new report
                this.olapManager.SetCurrentOlapReport(newReport);

                UpdateReportListIndex();
            }
        }

        /// <summary>
        /// Recreates toolbar items.
        /// </summary>
        protected internal virtual void InvalidateToolbarItems()
        {
            // All button changes are bracketed by BeginUpdate and FinishUpdate, so the dock lays
            // out once at the end.
            coolBarDock.BeginUpdate();

            // Buttons and images are cleared together. This restarts image indices at 0, so each
            // "Images.Count - 1" below refers to the image added immediately before.
            coolBar1.Buttons.Clear();

            // Clear the images
            imageList.Images.Clear();

            CoolBarSeparator divider;
            // The report list and its separator come first or last depending on placement; with
            // None, no combo exists and GetReportListCombo returns null.
            if (ReportListPlacement == OlapReportListPlacement.BeforeItems)
            {
                AddReportList();
                divider = new CoolBarSeparator();
                divider.Control.BackColor = GetButtonBackColor();
                coolBar1.Buttons.Add(divider);
            }

            // Get client commands
            CoolBarButton btn;
            // Items come back already sorted by order index; hidden clients still contribute, and
            // their buttons are disabled below.
            List<ToolbarItem> commandWrapperList = PlaceItems(false);
            foreach (ToolbarItem commandWrapper in commandWrapperList)
            {
                if (commandWrapper.Command.IsSeparator)
                {
                    divider = new CoolBarSeparator();
                    divider.Control.BackColor = GetButtonBackColor();
                    coolBar1.Buttons.Add(divider);
                    continue;
                }
                else
                {
                    // Add image to image list
                    imageList.Images.Add(commandWrapper.Command.Image, Color.Magenta);

                    // Add item with this image
                    btn = new CoolBarButton(commandWrapper.Command.DisplayText, false, imageList.Images.Count - 1, true, commandWrapper.SourceCommandList.Count > 0 ? CoolBarButtonStyle.DropDown : CoolBarButtonStyle.Button);
                    // A button for a command that reports itself hidden still exists but is not
                    // shown.
                    btn.Control.Visible = commandWrapper.Command.IsVisible;
                    // A button is enabled only when its client is visible and the command itself
                    // is enabled.
                    btn.Control.Enabled = commandWrapper.IsVisible && commandWrapper.Command.IsEnabled;
                    btn.Control.BackColor = GetButtonBackColor();
                    btn.ToolTipText = commandWrapper.Command.Description;

                    // Keep command reference
                    btn.Tag = commandWrapper;

                    // Update is toggled state
                    (btn.Control as CoolBarButtonControl).SetLatched(commandWrapper.Command.IsToggled);

                    // Check if it's not in design mode (to prevent designer to create event handlers)
                    if (!IsDesignMode())
                    {
                        // Add handles
                        btn.Click += new EventHandler(toolbarButton_Invoke);
                        btn.DropDown += new EventHandler(toolbarButton_DropDownClicked);
                    }

                    // Time to add object to the toolbar;
                    coolBar1.Buttons.Add(btn);
                }
            }

            if (ReportListPlacement == OlapReportListPlacement.AfterItems)
            {
                divider = new CoolBarSeparator();
                divider.Control.BackColor = GetButtonBackColor();
                coolBar1.Buttons.Add(divider);

                AddReportList();
            }

            // Show band if there are buttons after all
            this.coolBarDock.Visible = (coolBar1.Buttons.Count > 0);

            // Before this call, the dock was made visible only when at least one button was added.
            coolBarDock.FinishUpdate();
        }

        /// <summary>
        /// Called when dropdown button of the toolbar item is clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void toolbarButton_DropDownClicked(object sender, EventArgs e)
        {
            ToolbarItem commandWrapper = ((CoolBarItem)sender).Tag as ToolbarItem;

            Chart chart = toolbarChart; // charting object is used because it's convenient
            // The chart's image list is shared by all drop-downs, so it is rebuilt for each popup.
            chart.Images.Clear();
            ItemMenuCommand dropDownCommand = new ItemMenuCommand();
            dropDownCommand.SetTag(commandWrapper);
            // The drop-down always uses ID 10000, and its sub-items are numbered upward from
            // 10001. The chart only routes the click back; the Tag identifies the command.
            dropDownCommand.CommandID = 10000;
            int subCommandID = 10001;
            foreach (ToolbarItem subCommandWrapper in commandWrapper.SubCommandList)
            {
                ICommand command = subCommandWrapper.Command;
                // Hidden sub-items are left out, and the numbering advances only for shown
                // entries.
                if (subCommandWrapper.Command.IsVisible)
                {
                    // Image names combine client ID and command ID, so merged entries from
                    // different clients with the same command ID do not collide.
                    string imageName = command.Owner.ToolbarClientID + StringDecoder.Decode("ᓈ") + command.CommandID;
                    chart.Images.Add(imageName, command.Image);
                    ItemMenuCommand subCommand = new ItemMenuCommand();
                    subCommand.CommandID = subCommandID++;
                    subCommand.Text = command.DisplayText;
                    subCommand.Image = imageName;
                    subCommand.Enabled = command.IsEnabled;
                    subCommand.Toggled = command.IsToggled;
                    dropDownCommand.SubCommands.Add(subCommand);
                    subCommand.SetTag(subCommandWrapper);
                }
            }

            // Check if it's "MenuStrip" of popup style menu
            if (commandWrapper.Command.ToolbarMenuStyle == ToolbarMenuStyle.PopupMenu)
            {
                dropDownCommand.PopupStyle = CommandPopupStyle.Popup;
            }

            // Get Button
            CoolBarButton origButton = (CoolBarButton)sender;
            // The popup opens at the button's bottom-left corner.
            System.Drawing.Point pt = new System.Drawing.Point(0, origButton.Control.Size.Height);

            // Add this command and remove old
            Dundas.Charting.WinControl.Command oldCommand = chart.UI.Commands.FindCommand(dropDownCommand.CommandID);
            // Any earlier drop-down registered under ID 10000 is removed first, so only one
            // drop-down is registered on the chart at a time.
            if (oldCommand != null)
            {
                chart.UI.Commands.Remove(oldCommand);
            }
            chart.UI.Commands.Add(dropDownCommand);

            // Popup the menu
            dropDownCommand.Popup(origButton.Control, pt);

            // Reset pushed state of the button
            if (origButton.Control is CoolBarButtonControl)
            {
                (origButton.Control as CoolBarButtonControl).SetPushed(false);
            }
        }

        /// <summary>
        /// Called when main button of the toolbar is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void toolbarButton_Invoke(object sender, EventArgs e)
        {
            ToolbarItem commandWrapper = ((CoolBarItem)sender).Tag as ToolbarItem;

            this.Execute(commandWrapper);
        }

        /// <summary>
        /// Called when toolstrip command is fired
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommandFiring(object sender, Dundas.Charting.WinControl.CommandFiringArgs e)
        {
            // The menu item's Tag carries the wrapper set in toolbarButton_DropDownClicked; a null
            // result is ignored by Execute.
            ToolbarItem commandWrapper = ((ItemMenuCommand)e.Command).GetTag() as ToolbarItem;

            this.Execute(commandWrapper);
        }

        /// <summary>
        /// Executes specific commandWrapper
        /// </summary>
        /// <param name="commandWrapper">Command wrapper to execute</param>
        private void Execute(ToolbarItem commandWrapper)
        {
            // Items whose Tag is not a ToolbarItem reach here as null and do nothing.
            if (commandWrapper == null)
            {
                return;
            }

            // Return if in design mode
            if (IsDesignMode())
            {
                return;
            }

            // Execute command anyway
            ICommand command = commandWrapper.Command;
            // The wrapped command always runs first, whether or not it belongs to a merged group.
            command.Execute(command.UIParameters);

            // Call other command wrappers within this group too.
            if (commandWrapper.CommandGroup != string.Empty)
            {
                // After the main command runs, the item list is rebuilt and searched for an item
                // whose FindKey equals the group string plus the same separator FindKey uses plus
                // the command ID. When the group holds a single client ID, this is that client's
                // copy of the command, and it runs as well.
                ToolbarItem group = FindSubCommand(PlaceItems(false), commandWrapper.CommandGroup + StringDecoder.Decode("ᒘ") + command.CommandID);
                if (group != null)
                {
                    group.Command.Execute(group.Command.UIParameters);
                }
            }
        }

        /// <summary>
        /// Return true if this toolbar is in the design mode.
        /// </summary>
        /// <returns>If it's design mode or not</returns>
        private bool IsDesignMode()
        {
            // Check control itself
            return(IsControlInDesignMode(this));
        }

        /// <summary>
        /// Returns true if control is in design mode
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        private bool IsControlInDesignMode(Control control)
        {
            // Check control itself
            if (control.Site != null)
            {
                // Check if in design mode
                return (control.Site.DesignMode);
            }

            // An unsited control defers to its parent. The nearest sited ancestor decides, and a
            // control with no sited ancestor is treated as running.
            if (control.Parent != null)
            {
                return IsControlInDesignMode(control.Parent);
            }

            return false;
        }

        /// <summary>
        /// Sets the position of the coolbar and the back color of its items
        /// </summary>
        internal void ApplyBackColorToItems()
        {
            // Set the offset according to the skin style
            coolBarDock.Location = GetLayoutOffset();

            // Set coolbar width
            coolBarDock.Width = Width - coolBarDock.Location.X * 2;

            // Set transparency for the toolbar items
            if (GetButtonBackColor() == Color.Transparent)
            {
                // Margins are symmetric. For example, with offset X 14 and Width 400, the dock is
                // 372 wide.
                coolBarDock.BeginUpdate();

                coolBar1.BackColor = Color.Transparent;
                coolBarSlot.BackColor = Color.Transparent;
                coolBarDock.BackColor = Color.Transparent;
                foreach (CoolBarItem item in coolBar1.Buttons)
                {
                    // The combo box is skipped because a standard ComboBox throws when given a
                    // transparent BackColor.
                    if (!(item is CoolBarComboBoxItem))
                    {
                        item.Control.BackColor = Color.Transparent;
                    }
                }

                coolBarDock.FinishUpdate();
            }
            else
            {
                coolBarDock.BeginUpdate();

                foreach (CoolBarItem item in coolBar1.Buttons)
                {
                    // Color.Empty makes items use their default back color again, which includes
                    // the combo.
                    item.Control.BackColor = Color.Empty;
                }
                coolBar1.BackColor = Color.Empty;
                coolBarSlot.BackColor = Color.Empty;
                coolBarDock.BackColor = Color.Empty;

                coolBarDock.FinishUpdate();
            }
        }

        /// <summary>
        /// Returns the skin spesific offset
        /// </summary>
        /// <returns>skin spesific offset</returns>
        internal System.Drawing.Point GetLayoutOffset()
        {
            // The default offset
            System.Drawing.Point skinOffset = new System.Drawing.Point(14, 4);

            // Styles are matched by name prefix in the order tested, and the first match wins.
            // Reordering the checks can change the result for names matching more than one prefix;
            // names matching none use the default (14, 4).
            string shapeEnumName = ToolbarStyle.ToString();

            // Create point for the other styles
            if (shapeEnumName.StartsWith(StringDecoder.Decode("ᒯᓛᓊᓖᓎ")))
            {
                return new System.Drawing.Point(30, 18);
            }
            else if (shapeEnumName.StartsWith(StringDecoder.Decode("ᒼᓞᓗᓔᓎᓗ")))
            {
                return new System.Drawing.Point(22, 7);
            }
            else if (shapeEnumName.StartsWith(StringDecoder.Decode("ᒮᓖᓋᓘᓜᓜ")))
            {
                return new System.Drawing.Point(22, 8);
            }
            else if (shapeEnumName.StartsWith(StringDecoder.Decode("ᒻᓊᓒᓜᓎᓍ")))
            {
                return new System.Drawing.Point(20, 4);
            }
            else if (shapeEnumName.StartsWith(StringDecoder.Decode("ᒯᓕᓊᓝ")))
            {
                return new System.Drawing.Point(8, 1);
            }
            else if (shapeEnumName.StartsWith(StringDecoder.Decode("ᒻᓘᓞᓗᓍᓎᓍ")))
            {
                return new System.Drawing.Point(14, 3);
            }

            return skinOffset;
        }

        /// <summary>
        /// Returns the skin height for the toolbar
        /// </summary>
        /// <returns>skin spesific height</returns>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public int GetHeight()
        {
            // Matched by name prefix in order, and the first match wins; names matching none get
            // 40. SetBoundsCore enforces this value, so the height can only change through
            // ToolbarStyle.
            string shapeEnumName = ToolbarStyle.ToString();

            if (shapeEnumName.StartsWith(StringDecoder.Decode("ᒯᓛᓊᓖᓎᒽᓑᓒᓗ")))
            {
                return 60;
            }
            else if (shapeEnumName.StartsWith(StringDecoder.Decode("ᒯᓛᓊᓖᓎᒽᓒᓝᓕᓎ")))
            {
                return 80;
            }
            else if (shapeEnumName.StartsWith(StringDecoder.Decode("ᒮᓖᓋᓘᓜᓜ")))
            {
                return 44;
            }
            else if (shapeEnumName.StartsWith(StringDecoder.Decode("ᒷᓘᓗᓎ")))
            {
                return 32;
            }
            else if (shapeEnumName.StartsWith(StringDecoder.Decode("ᒯᓕᓊᓝ")))
            {
                return 26;
            }
            else if (shapeEnumName.StartsWith(StringDecoder.Decode("ᒻᓘᓞᓗᓍᓎᓍ")))
            {
                return 30;
            }

            return 40;
        }

        /// <summary>
        /// Overloaded bounds update to force the skin specific height
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="specified"></param>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            // Set the new height
            height = GetHeight();

            // Call base
            base.SetBoundsCore(x, y, width, height, specified);
        }

        /// <summary>
        /// called when wsize is changed
        /// </summary>
        /// <param name="e"></param>
        protected override void OnResize(EventArgs e)
        {
            // The dock width below uses a fixed 30-pixel total margin, whereas
            // ApplyBackColorToItems derives it from the style offset.
            base.OnResize(e);

            // Position coolbar
            coolBarDock.Width = Width - 30;
        }

        /// <summary>
        /// Updates the toolbar invalidating the items.
        /// </summary>
        private void UpdateToolbar()
        {
            // Several paints before the posted call can queue this method more than once. The flag
            // makes every call after the first a no-op.
            if (this.invalidateToolbar)
            {
                InvalidateToolbarItems();
                this.invalidateToolbar = false;
            }
        }

        /// <summary>
        /// Called when control is invalidated.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInvalidated(InvalidateEventArgs e)
        {
            base.OnInvalidated(e);
        }

        /// <summary>
        /// Returns flat border images.
        /// </summary>
        /// <returns></returns>
        private System.Drawing.Image[] GetFlatImages()
        {
            switch (ToolbarStyle)
            {
                case OlapToolbarStyle.Flat1:
                    // Each style's slices are loaded on the first paint and then cached.
                    if (flatImages1 == null)
                    {
                        flatImages1 = new Image[] { 
                            Resources.ax_button1a_l, Resources.ax_button1a_c, Resources.ax_button1a_r
                            };
                    }
                    return flatImages1;
                case OlapToolbarStyle.Flat2:
                    if (flatImages2 == null)
                    {
                        flatImages2 = new Image[] { 
                            Resources.ax_button2a_l, Resources.ax_button2a_c, Resources.ax_button2a_r
                            };
                    }
                    return flatImages2;
            }

            return null;
        }


        /// <summary>
        /// Returns border page color depending on the page color property and parent's backcolor.
        /// </summary>
        /// <returns></returns>
        private Color GetBorderPageColor()
        {
            // Use explicitly set page color first
            if (PageColor != Color.Empty)
            {
                // An explicit PageColor takes precedence, then the parent's back color, and gray
                // when there is no parent.
                return PageColor;
            }

            // Use parent back color first
            if (Parent != null)
            {
                return Parent.BackColor;
            }

            return Color.Gray;
        }

        /// <summary>
        /// Called when the control has to be painted.
        /// </summary>
        /// <param name="pe">Paint event arguments</param>
        protected override void OnPaint(PaintEventArgs pe)
        {
            // Check if Items has to be invalidated (after the paint: Mono paints the toolbar inside its transparent items' paint)
            if (this.invalidateToolbar) BeginInvoke(new MethodInvoker(UpdateToolbar));

            if (ToolbarStyle == OlapToolbarStyle.Flat1 || ToolbarStyle == OlapToolbarStyle.Flat2)
            {
                // First clear the background
                pe.Graphics.Clear(BackColor);

                // Only reached for Flat1 and Flat2, the two styles for which GetFlatImages returns
                // an array.
                Image[] images = GetFlatImages();

                // Paint flat borders
                pe.Graphics.DrawImageUnscaled(images[0], 0, 0);
                // Three-slice drawing: the left cap is drawn unscaled, the middle is stretched,
                // and the right cap is aligned to the right edge. For example, with Width 300 and
                // caps 10 and 12 wide, the middle spans 278 pixels starting at x = 10.
                pe.Graphics.DrawImage(images[1], images[0].Width, 0, Width - images[0].Width - images[2].Width, Height);
                pe.Graphics.DrawImage(images[2], Width - images[2].Width, 0);
            }
            else if (ToolbarStyle != OlapToolbarStyle.Rounded)
            {
                // The chart serves as an off-screen border renderer. It is sized to the control,
                // saved as a bitmap into memory, and drawn at the origin.
                Chart chart = this.toolbarChart;

                // Skinned border style
                chart.BorderSkin.SkinStyle = this.BorderSkinStyle;

                chart.BackColor = BackColor;

                // Border properties from "user" (we're actually emulating external border)
                chart.BorderStyle = this.BorderStyle;
                chart.BorderWidth = BorderWidth;
                chart.BorderColor = BorderColor;

                // Skin frame settings
                chart.BorderSkin.FrameBorderColor = this.FrameBorderColor;
                chart.BorderSkin.FrameBorderStyle = this.FrameBorderStyle;
                chart.BorderSkin.FrameBorderWidth = this.FrameBorderWidth;
                chart.BorderSkin.PageColor = this.GetBorderPageColor();
                chart.Width = Width;
                chart.Height = Height;
                using (Stream myStream = new System.IO.MemoryStream())
                {
                    // Create image
                    chart.SaveAsImage(myStream, ChartImageFormat.Bmp);
                    // Rewind the stream so the bitmap reads the image from the start.
                    myStream.Position = 0;

                    // Paint the chart
                    pe.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(myStream))
                    {
                        pe.Graphics.DrawImageUnscaled(bitmap, new Point(0, 0));
                    }
                }
            }
            else
            {
                RoundedToolbarPainter painter = new RoundedToolbarPainter();
                Rectangle borderRect = ClientRectangle;
                // Shrinking by one pixel on each side, then one more in width, keeps the right
                // border edge inside the client area. For example, a 200×30 client area becomes a
                // rectangle at (1, 1) of 197×28.
                borderRect.Inflate(-1, -1);
                borderRect.Width -= 1;
                painter.DrawBackground(pe.Graphics, borderRect, BackColor, GetBorderPageColor(),
                        BorderColor, false,
                         BorderWidth
                        );
            }

            // Resize and redraw the cool bar
            coolBarDock.ResizeAndRedraw();

            base.OnPaint(pe);
        }

        /// <summary>
        /// OnPaintBackground void method.
        /// </summary>
        /// <param name="pevent">Pain event args</param>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            // Do nothing ... control paints itself
        }

        #endregion

        #region IToolbarClient implementation

        /// <summary>
        /// Returns toolbar client id
        /// </summary>
        string IToolbarClient.ToolbarClientID
        {
            // The toolbar acts as its own toolbar client by delegating to its settings object,
            // which was given group priority 0.
            get { return ((IToolbarClient)this.imageToolbarSettings).ToolbarClientID; }
        }

        /// <summary>
        /// Returns enumeration of toolbar commands
        /// </summary>
        IEnumerable<ICommand> IToolbarClient.Commands
        {
            get { return ((IToolbarClient)this.imageToolbarSettings).Commands; }
        }

        /// <summary>
        /// Returns group order base
        /// </summary>
        int IToolbarClient.GroupOrderBase
        {
            get { return ((IToolbarClient)this.imageToolbarSettings).GroupOrderBase; }
        }

        /// <summary>
        /// Gets or sets the changed flag
        /// </summary>
        bool IToolbarClient.IsChanged
        {
            get
            {
                return ((IToolbarClient)this.imageToolbarSettings).IsChanged;
            }
            set
            {
                ((IToolbarClient)this.imageToolbarSettings).IsChanged = value;
            }
        }
        #endregion

        #region IToolbarControl implementation

        /// <summary>
        /// Returns OlapManager object
        /// </summary>
        ITollbarClientProvider IToolbarControl.ToolbarClientProvider
        {
            // Without a manager there is no provider, so PlaceItems returns an empty list.
            get { return this.OlapManager; }
        }

        /// <summary>
        /// Invalidates toolbar content.
        /// </summary>
        void IToolbarControl.Invalidate()
        {
            InvalidateToolbarItemsInternal();
        }
        #endregion

        #region ISupportInitialize Members

        /// <summary>
        /// ISupportInitialize.BeginInit methos implementation
        /// </summary>
        void System.ComponentModel.ISupportInitialize.BeginInit()
        {
        }

        /// <summary>
        /// ISupportInitialize.EndInit methos implementation
        /// </summary>
        void System.ComponentModel.ISupportInitialize.EndInit()
        {
            // Invalidate the bands
            ((IToolbarControl)this).Invalidate();
            // Invalidate above only sets the deferred flag, while this call rebuilds at once. The
            // flag stays set, so the next paint rebuilds again.
            InvalidateToolbarItems();
        }

        #endregion

        /// <summary>
        /// Sorting routine for toolbar items.
        /// </summary>
        /// <param name="clientMenuCommand1">Toolbar Command1</param>
        /// <param name="clientMenuCommand2">Toolbar Command2</param>
        /// <returns>Sort value</returns>
        private static int PlacingCommandsClientSortRoutine(IToolbarClient clientMenuCommand1, IToolbarClient clientMenuCommand2)
        {
            // The difference is used only for its sign. This relies on group bases staying small
            // enough that subtraction cannot overflow. List.Sort is unstable, so clients with
            // equal bases may change relative order.
            return clientMenuCommand1.GroupOrderBase - clientMenuCommand2.GroupOrderBase;
        }

        /// <summary>
        /// Sorting routine for toolbar items.
        /// </summary>
        /// <param name="clientMenuCommand1">Toolbar Command1</param>
        /// <param name="clientMenuCommand2">Toolbar Command2</param>
        /// <returns>Sort value</returns>
        private static int PlacingCommandsSortRoutine(ToolbarItem clientMenuCommand1, ToolbarItem clientMenuCommand2)
        {
            // Same sign-only comparison on order indices; items with equal indices may swap.
            return clientMenuCommand1.CommandOrderIndex - clientMenuCommand2.CommandOrderIndex;
        }

        #region Command Wrapper class

        internal class ToolbarItem
        {
            // Shares set of commands with parent command and the same client
            List<ICommand> clientCommandList;
            System.Windows.Forms.Control control;
            ICommand command;
            List<ToolbarItem> commandList;
            /// <summary>
            /// int.MinValue marks "no explicit order", so an explicit order of int.MinValue cannot
            /// be set.
            /// </summary>
            int commandOrderIndex = int.MinValue;
            string commandGroup = string.Empty;


            /// <summary>
            /// Definition for a command to be shown in the toolbar.
            /// </summary>
            /// <param name="command">Original command</param>
            /// <param name="clientCommandList">Commands of the same client</param>
            /// <param name="control">Control of the client</param>
            internal ToolbarItem(ICommand command, IEnumerable<ICommand> clientCommandList, System.Windows.Forms.Control control)
            {
                this.command = command;
                this.clientCommandList = new List<ICommand>();
                // The client's commands are copied into a private list, so later changes to the
                // source enumeration are not seen here.
                this.clientCommandList.AddRange(clientCommandList);
                this.control = control;
            }

            internal System.Windows.Forms.Control Control
            {
                get { return control; }
            }

            /// <summary>
            /// Returns true if command is visible.
            /// </summary>
            internal bool IsVisible
            {
                // PlaceItems tests the decoded constant for equality, but this check accepts any
                // ID that starts with it.
                get
                {
                    // All manager buttons visible is true
                    if (this.Command.CommandID.StartsWith(StringDecoder.Decode("ᒼᓎᓕᓎᓌᓝᒹᓊᓕᓎᓝᓝᓎ")))
                    {
                        return true;
                    }

                    // Commands owned by the manager always count as visible.
                    if (this.Client is OlapManager)
                    {
                        return true;
                    }

                    // Items without an attached control count as hidden.
                    return control != null && control.Visible;
                }
            }

            /// <summary>
            /// Returns toolbar client referenced by this command wrapper.
            /// </summary>
            internal IToolbarClient Client
            {
                get
                {
                    return command.Owner;
                }
            }

            /// <summary>
            /// Returns command referenced by this command wrapper.
            /// </summary>
            internal ICommand Command
            {
                get
                {
                    return command;
                }
            }

            /// <summary>
            /// Sets the order index explicitly.
            /// </summary>
            /// <param name="order">Order index</param>
            internal void SetExplicitOrder(int order)
            {
                commandOrderIndex = order;
            }

            /// <summary>
            /// Returns index of this command adjusted with the group base.
			/// Internal use only.
            /// </summary>
            internal int CommandOrderIndex
            {
                get
                {
                    // If adjusted by hand first
                    if (commandOrderIndex > int.MinValue)
                    {
                        // An order set through SetExplicitOrder overrides the computed one.
                        return commandOrderIndex;
                    }

                    if (Command.ItemOrderIndex == 0)
                    {
                        // With no item order, the position is the group base plus the index in the
                        // client's list. With base 100, the third command gets 102. A command
                        // missing from the list gets base - 1.
                        return Command.GroupOrderBase + clientCommandList.IndexOf(Command);
                    }

                    // An explicit item order is offset by the list length, placing it after all
                    // implicitly ordered commands of the client. With base 100 and five commands,
                    // ItemOrderIndex 2 gives 107.
                    return Command.GroupOrderBase + Command.ItemOrderIndex + clientCommandList.Count;
                }
            }

            /// <summary>
            /// Command sub key into the parent command.
            /// </summary>
            internal string CommandGroup
            {
                get
                {
                    return commandGroup;
                }
            }

            /// <summary>
            /// Sets the command sub key (merged client ids).
            /// </summary>
            /// <param name="ids">Merged client ids</param>
            internal void SetMergedClientIds(string ids)
            {
                commandGroup = ids;
            }

            /// <summary>
            /// Returns string key to find this item from the outside.
            /// </summary>
            internal string FindKey
            {
                get
                {
                    // Uses the same separator that Execute uses when it builds its lookup key.
                    return Command.Owner.ToolbarClientID + StringDecoder.Decode("ᒘ") + Command.CommandID;
                }
            }

            /// <summary>
            /// Returns string key to find this item from the outside.
            /// </summary>
            internal string SuperFindKey
            {
                get
                {
                    // Uses the same separator as the drop-down image names, followed by the merged
                    // group string.
                    return Command.Owner.ToolbarClientID + StringDecoder.Decode("ᓈ") + Command.CommandID + commandGroup;
                }
            }

            /// <summary>
            /// Returns all subcommands of this command wrapper adjusted with group toggles.
            /// </summary>
            internal List<ToolbarItem> SubCommandList
            {
                get
                {
                    // Works on a copy, so the removals below never alter the cached
                    // SourceCommandList.
                    List<ToolbarItem> list = new List<ToolbarItem>(this.SourceCommandList);

                    // Check if it's toggle group
                    if (this.Command.CommandID == StringDecoder.Decode("ᒼᓎᓕᓎᓌᓝᒹᓊᓕᓎᓝᓝᓎ") &&
                        this.CommandGroup.Length > 0)
                    {
                        // Find the right command
                        ToolbarItem found = null;
                        // The search looks for this item's own clone, which PlaceItems placed
                        // first in the list at the first merge.
                        int index = -1;
                        foreach (ToolbarItem commandWrapper in list)
                        {
                            index++;
                            if (commandWrapper.FindKey == this.FindKey)
                            {
                                found = commandWrapper;
                                break;
                            }
                        }

                        // Check if it's "show all" command of the scheme
                        if (found != null)
                        {
                            // Remove "Show All" command
                            list.RemoveAt(index);

                            // Insert all sub commands from the group
                            foreach (ToolbarItem subCommand in found.SourceCommandList)
                            {
                                // This relabels the clone's cached sub-items in place, so the
                                // group string persists on those objects.
                                subCommand.SetMergedClientIds(this.CommandGroup);
                            }

                            // The clone's entry is replaced by its sub-items at the same position.
                            // Then every entry sharing this command's CommandID is removed,
                            // whatever client owns it.
                            list.InsertRange(index, found.SourceCommandList);

                            // Remove all other wrappers that has that ID in the list
                            list.RemoveAll(PlaceholderFinder);
                        }
                    }

                    return list;
                }
            }

            /// <summary>
            /// Returns all subcommands of this command wrapper.
            /// </summary>
            internal List<ToolbarItem> SourceCommandList
            {
                get
                {
                    // Create lazy-loaded list
                    if (commandList == null)
                    {
                        // Create list
                        commandList = new List<ToolbarItem>();

                        // Populate sub commands
                        IEnumerable<ICommand> subCommands = this.Command.Commands;
                        // Built once and then cached. Changes to Command.Commands after the first
                        // access are not reflected, and PlaceItems edits this cached list
                        // directly.
                        foreach (ICommand command in this.Command.Commands)
                        {
                            // Sub-items inherit this item's control, so their visibility follows
                            // the parent's client.
                            commandList.Add(new ToolbarItem(command, subCommands, control));
                        }

                        // Sub-items are ordered the same way as top-level items.
                        commandList.Sort(PlacingCommandsSortRoutine);
                    }
                    return commandList;
                }
            }

            /// <summary>
            /// Creates a toolbar command that wraps the specified command.
            /// </summary>
            /// <returns>Wrapped command</returns>
            internal ICommand CreateWrappedCommand(ICommand command)
            {
                ICommand cmd = command;
                OlapToolbarCommand tempCommand = new OlapToolbarCommand(
                delegate(string param)
                {
                    cmd.Execute(param);
                },
                    command.CommandID,
                    command.Image,
                    string.Empty,
                    string.Empty);

                // Copy parent information
                tempCommand.Parent = this.Command;
                tempCommand.Assign(command);

                return tempCommand;
            }

            /// <summary>
            /// Clones command wrapper.
            /// </summary>
            /// <returns>Cloned command wrapper</returns>
            internal ToolbarItem Clone()
            {
                // The copy keeps the order index and group but rebuilds its sub-item list lazily
                // from the command.
                ToolbarItem newCommandWrapper = new ToolbarItem(command, this.command.Commands, control);
                newCommandWrapper.commandOrderIndex = this.commandOrderIndex;
                newCommandWrapper.commandGroup = this.commandGroup;

                return newCommandWrapper;
            }

            private bool PlaceholderFinder(ToolbarItem cw)
            {
                // Matches by CommandID only, regardless of which client owns the command.
                return cw.Command.CommandID == this.Command.CommandID;
            }

            /// <summary>
            /// Determines sorting order of the command wrappers.
            /// </summary>
            /// <param name="clientMenuCommand1">Toolbar command 1</param>
            /// <param name="clientMenuCommand2">Toolbar command 2</param>
            /// <returns>Sorting order</returns>
            private static int PlacingCommandsSortRoutine(ToolbarItem clientMenuCommand1, ToolbarItem clientMenuCommand2)
            {
                return clientMenuCommand1.CommandOrderIndex - clientMenuCommand2.CommandOrderIndex;
            }
        }

        /// <summary>
        /// Toolbar clicked event arguments
        /// </summary>
        public class ToolbarClickEventArgs : CancelEventArgs
        {
            string clientID = string.Empty;
            string commandID = string.Empty;

            public ToolbarClickEventArgs(bool cancel, string clientID, string commandID)
                : base(cancel)
            {
                this.clientID = clientID;
                this.commandID = commandID;
            }

            /// <summary>
            /// Returns client id
            /// </summary>
            public string ClientID
            {
                get { return this.clientID; }
            }

            /// <summary>
            /// Returns command id of the clicked button
            /// </summary>
            public string CommandID
            {
                get { return this.commandID; }
            }
        }

        private class ItemMenuCommand : Dundas.Charting.WinControl.Command
        {
            /// <summary>
            /// Holds the ToolbarItem that CommandFiring needs to find which command to execute.
            /// </summary>
            object tag;

            internal ItemMenuCommand()
            {
            }

            /// <summary>
            /// Gets the attached object
            /// </summary>
            internal object GetTag()
            {
                return this.tag;
            }

            /// <summary>
            /// Sets the attached object
            /// </summary>
            internal void SetTag(object value)
            {
                this.tag = value;
            }
        }

        #endregion
    }
}
