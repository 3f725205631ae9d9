/*
 * Implements a Windows Forms control that shows the dimensions on one data axis of an OLAP report
 * as a row, or a column, of DimensionButton children, and lets the user change them by
 * drag-and-drop and through context menus. Setting OlapManager subscribes to its
 * DataAxisDimensionsChanged event. When the changed axis matches AxisType, UpdateUI removes every
 * child except the ImageButtons and the pager, then rebuilds one button per dimension descriptor,
 * or an empty-message label. UpdateUILayout then measures and places those children. Drop and menu
 * commands do not edit the buttons: they call AddAxisDimensionDescriptor,
 * RemoveAxisDimensionDescriptor, SetAxisDimensionDescriptor or LoadData on the manager, and the
 * buttons are rebuilt only in UpdateUI. The drop position found in OnDragOver is kept in
 * m_currentIndex and drawn as a reversible line, so each drawing must be matched by a second
 * drawing at the same points to erase it.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Drawing.Text;
using System.Data;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Resources;
using System.Collections.Generic;
using Dundas.Olap;
using Dundas.Olap.Data;
using Dundas.Olap.Manager;

namespace Dundas.Olap.WinUIControls
{
    #region AxisBuilder Class

    /// <summary>
    /// The UI control that shows and edits the dimensions of a single data axis.
    /// </summary>
    [
	ToolboxBitmap(typeof(AxisBuilder), "OLAP-AxisBuilder.ico"),
	Description("Dundas OLAP Axis Builder UI control.")
    ]
    public class AxisBuilder : UserControl, ILocalizableControl
    {
        #region Fields

        /// <summary>
        /// Show Data pager flag.
        /// </summary>
        private bool	m_showPager = false;
        
        /// <summary>
        /// OLAP manager object.
        /// </summary>
        private OlapManager				m_olapManager = null;

	/// <summary>
	/// Text message displayed in the empty AxisBuilder.
	/// </summary>
	private string							m_emptyBuilderMessage = string.Empty;
	/// <summary>
	/// Which axis of the report this builder shows. It selects the descriptor read from the
	/// manager, and it turns on the slicer-only behavior: member captions on buttons, hidden sort
	/// and filter buttons, and a restricted set of menu items. The OlapManager setter passes it to
	/// the pager, so set it before assigning the manager.
	/// </summary>
	private DataAxisType					m_axisType = DataAxisType.CategoryAxis;

	/// <summary>
	/// AxisBuilder orientation - vertical or horizontal.
	/// </summary>
	private bool			m_isVertical = false;

	/// <summary>
	/// Spacing between the dimension items.
	/// </summary>
	private Size			m_menuControlSpacing = new Size(7, 5);

	/// <summary>
	/// Index of the current drop position, -1 if there is none.
	/// </summary>
	private int			m_currentIndex = -1;

	/// <summary>
	/// Start point of the move cursor.
	/// </summary>
	private Point			m_moveCursorLocation = Point.Empty;

	/// <summary>
	/// End point of the move cursor.
	/// </summary>
	private Point			m_moveCursorSize = Point.Empty;

	/// <summary>
	/// Filter Dropdown button.
	/// </summary>
	private ImageButton		m_filterDropButton = null;

	/// <summary>
	/// Sort Order Dropdown button.
	/// </summary>
	private ImageButton		m_sortDropButton = null;

	/// <summary>
	/// Size of the dropdown buttons.
	/// </summary>
	private Size			m_dropDownButtonSize = new Size(18, 18);

	/// <summary>
	/// Context menu for dimension items.
	/// </summary>
	private ContextMenu		m_dimensionMenu = null;

	/// <summary>
	/// Add Dimension Item of the dimension menu.
	/// </summary>
	private MenuItem		m_addDimensionItem = null;

	/// <summary>
	/// Context menu for member items.
	/// </summary>
	private ContextMenu		m_memberMenu = null;

	/// <summary>
	/// Add Dimension Item of the member menu.
	/// </summary>
	private MenuItem		m_addMemberDimensionItem = null;

	/// <summary>
	/// Remove Item.
	/// </summary>
	private MenuItem		m_removeItem = null;

	/// <summary>
	/// Drill Up Menu Item.
	/// </summary>
	private MenuItem		m_drillUpMenuItem = null;

	/// <summary>
	/// Drill Down Menu Item.
	/// </summary>
	private MenuItem		m_drillDownMenuItem = null;

	/// <summary>
	/// Show All Parents Item.
	/// </summary>
	private MenuItem		m_showAllParentsItem = null;

	/// <summary>
	/// Sorting and Filtering Item of the dimension menu.
	/// </summary>
	private MenuItem		m_sortingFilteringItem = null;

	/// <summary>
	/// Sorting and Filtering Item of the member menu.
	/// </summary>
	private MenuItem		m_memberSortingFilteringItem = null;

	/// <summary>
	/// Context menu item separators.
	/// </summary>
	private MenuItem m_dimensionSeparator = null, m_drillSeparator = null, m_parentsSeparator = null, m_sortingSeparator = null;

	/// <summary>
	/// Menu organizer that draws the context menus.
	/// </summary>
	private MenuOrganizer	m_menuOrganizer = new MenuOrganizer();

	/// <summary>
	/// Sort Order Dropdown button image list.
	/// </summary>
	private ImageList		m_dropDownSortOrderImages = null;
	/// <summary>
	/// Common images (current).
	/// </summary>
	private ImageList		m_imgListCommon = null;
	/// <summary>
	/// Designer components container.
	/// </summary>
	private System.ComponentModel.IContainer components = null;
	/// <summary>
	/// Top Center Pager control.
	/// </summary>
	private AxisPager		m_pager = null;
	/// <summary>
	/// Tooltips.
	/// </summary>
	private ToolTip			m_toolTip;

	/// <summary>
	/// Format for the drill up text.
	/// </summary>
	private string			m_drillUpMoveText = string.Empty;

	/// <summary>
	/// Format for the drill down text.
	/// </summary>
	private string			m_drillDownMoveText = string.Empty;

        /// <summary>
        /// Default message displayed in the empty AxisBuilder.
        /// </summary>
        private string builderPlaceholder = OlapManager.DataAxisTypePlaceholder;

        /// <summary>
        /// Filled in the constructor with the texts of the items in both context menus. OnLocalized
        /// compares against these entries to replace the drill format strings and to localize the
        /// menus.
        /// </summary>
        private List<LocalizationInfo> _localizableItems = new List<LocalizationInfo>();

        /// <summary>
        /// Returns the live list itself, so entries a caller adds or changes are seen by
        /// OnLocalized.
        /// </summary>
        public List<LocalizationInfo> Items
        {
            get { return _localizableItems; }
        }
        
        /// <summary>
        /// Selection text shown on a slicer button whose descriptor has no members. It stays empty
        /// until NoMembersLabel is set.
        /// </summary>
        string m_noDataDimensionText = "";
        /// <summary>
        /// Selection text shown on a slicer button whose descriptor has more than one member. Set
        /// through MultipleMembersLabel.
        /// </summary>
        string m_multipleMembersText = "";
        /// <summary>
        /// Parameter object handed out by the Parameters property of the localizable-control
        /// interface.
        /// </summary>
        OlapLocalizationParams _localizationParams = new OlapLocalizationParams();

        #endregion
        #region Constructors

	/// <summary>
	/// Initializes a new instance of the <see cref="AxisBuilder"/> class.
	/// </summary>
	public AxisBuilder()
	{
	    // Call designer generated code.
	    InitializeComponent();			

	    // Pixels of this color in the sort and filter images are drawn transparent.
	    m_dropDownSortOrderImages.TransparentColor = Color.Red;

	    // The designer texts of the drill items contain a {0} placeholder. They are captured here
	    // as format strings because OnPopupMemberMenu overwrites the item texts with formatted
	    // level names on every popup.
	    m_drillUpMoveText = m_drillUpMenuItem.Text;
	    m_drillDownMoveText = m_drillDownMenuItem.Text;

	    // Both context menus are handed to the organizer, which draws them with the common image
	    // list. Each SetImageIndex call below picks one image of that list for one item.
	    m_menuOrganizer.Attach(m_dimensionMenu);
	    m_menuOrganizer.Attach(m_memberMenu);
	    m_menuOrganizer.ImageList = m_imgListCommon;

	    m_menuOrganizer.SetImageIndex(m_addDimensionItem, 1);
	    m_menuOrganizer.SetImageIndex(m_sortingFilteringItem, 2);
	    m_menuOrganizer.SetImageIndex(m_drillUpMenuItem, 3);
	    m_menuOrganizer.SetImageIndex(m_drillDownMenuItem, 4);
	    m_menuOrganizer.SetImageIndex(m_addMemberDimensionItem, 1);
	    m_menuOrganizer.SetImageIndex(m_removeItem, 5);
	    m_menuOrganizer.SetImageIndex(m_memberSortingFilteringItem, 2);

	    // Without this, OnDragEnter, OnDragOver and OnDragDrop are never called.
	    AllowDrop = true;
	    // the pager shows itself once the loaded data has pages: make room for it then
	    m_pager.VisibleChanged += delegate { UpdateUILayout(); };

	    // Runs before any popup rewrites the drill item texts, so the collected entries hold the
	    // designer texts that OnLocalized later matches.
	    MenuOrganizer.CollectMenuItemText(_localizableItems, m_dimensionMenu.MenuItems);
	    MenuOrganizer.CollectMenuItemText(_localizableItems, m_memberMenu.MenuItems);
	    // With no manager yet, IsEmptyAxis returns false on the default category axis, so both
	    // drop buttons stay visible. No dimension buttons are made, so the empty-message label is
	    // added.
	    UpdateUI();
	}

        #endregion
	#region IDisposable Members

        /// <summary>
        /// Releases all resources used by this <see cref="T:System.Windows.Forms.Control"></see>.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Detaches from the manager's event even when disposing is false, so the manager stops
            // calling into this control.
            if (m_olapManager != null)
            {
                m_olapManager.DataAxisDimensionsChanged -= new OlapManager.DataAxisDimensionsChangedEventHandler(OnDataAxisDimensionsChanged);
                m_olapManager = null;
            }

            if (disposing)
            {
                // Each handler attached in InitializeComponent is removed here before the designer
                // components are disposed.
                this.m_dimensionMenu.Popup -= new EventHandler(this.OnPopupDimensionMenu);
                this.m_addDimensionItem.Click -= new EventHandler(this.OnAddDimension);
                this.m_sortingFilteringItem.Click -= new EventHandler(this.OnConfigureSorting);
                this.m_memberMenu.Popup -= new EventHandler(this.OnPopupMemberMenu);
                this.m_drillUpMenuItem.Click -= new EventHandler(this.OnDrillUp);
                this.m_drillDownMenuItem.Click -= new EventHandler(this.OnDrillDown);
                this.m_showAllParentsItem.Click -= new EventHandler(this.OnShowAllParents);
                this.m_addMemberDimensionItem.Click -= new EventHandler(this.OnMemberMenuAddDimension);
                this.m_removeItem.Click -= new EventHandler(this.OnRemove);
                this.m_memberSortingFilteringItem.Click -= new EventHandler(this.OnConfigureSortingRequested);
                this.m_sortDropButton.Click -= new EventHandler(this.OnSortOrderChanged);
                this.m_filterDropButton.Click -= new EventHandler(this.OnFilterButtonClick);
                this.ControlAdded -= new ControlEventHandler(this.OnAxisBuilder_ControlAdded);
                // Releases the control's own list of event delegates.
                this.Events.Dispose();
                if (components != null)
                {
                    components.Dispose();
                }

                // The pager and the menu organizer are not registered in components, so they are
                // disposed here and their fields set to null.
                if (m_pager != null)
                {
                    m_pager.Dispose();
                    m_pager = null;
                }

                if (m_menuOrganizer != null)
                {
                    m_menuOrganizer.Dispose();
                    m_menuOrganizer = null;
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AxisBuilder));
			this.m_imgListCommon = new System.Windows.Forms.ImageList(this.components);
			this.m_dimensionMenu = new System.Windows.Forms.ContextMenu();
			this.m_addDimensionItem = new System.Windows.Forms.MenuItem();
			this.m_dimensionSeparator = new System.Windows.Forms.MenuItem();
			this.m_sortingFilteringItem = new System.Windows.Forms.MenuItem();
			this.m_memberMenu = new System.Windows.Forms.ContextMenu();
			this.m_drillUpMenuItem = new System.Windows.Forms.MenuItem();
			this.m_drillDownMenuItem = new System.Windows.Forms.MenuItem();
			this.m_drillSeparator = new System.Windows.Forms.MenuItem();
			this.m_showAllParentsItem = new System.Windows.Forms.MenuItem();
			this.m_parentsSeparator = new System.Windows.Forms.MenuItem();
			this.m_addMemberDimensionItem = new System.Windows.Forms.MenuItem();
			this.m_removeItem = new System.Windows.Forms.MenuItem();
			this.m_sortingSeparator = new System.Windows.Forms.MenuItem();
			this.m_memberSortingFilteringItem = new System.Windows.Forms.MenuItem();
			this.m_toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.m_dropDownSortOrderImages = new System.Windows.Forms.ImageList(this.components);
			this.m_sortDropButton = new ImageButton();
			this.m_filterDropButton = new ImageButton();
			this.m_pager = new AxisPager();
			this.SuspendLayout();
			// 
			// m_imgListCommon
			// 
			this.m_imgListCommon.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("m_imgListCommon.ImageStream")));
			this.m_imgListCommon.TransparentColor = System.Drawing.Color.Red;
			this.m_imgListCommon.Images.SetKeyName(0, "");
			this.m_imgListCommon.Images.SetKeyName(1, "");
			this.m_imgListCommon.Images.SetKeyName(2, "");
			this.m_imgListCommon.Images.SetKeyName(3, "");
			this.m_imgListCommon.Images.SetKeyName(4, "");
			this.m_imgListCommon.Images.SetKeyName(5, "");
			// 
			// m_dimensionMenu
			// 
			this.m_dimensionMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							this.m_addDimensionItem,
																							this.m_dimensionSeparator,
																							this.m_sortingFilteringItem});
			this.m_dimensionMenu.Popup += new System.EventHandler(this.OnPopupDimensionMenu);
			// 
			// m_addDimensionItem
			// 
			this.m_addDimensionItem.Index = 0;
			this.m_addDimensionItem.Text = "Level Name ^^^";
			this.m_addDimensionItem.Click += new System.EventHandler(this.OnAddDimension);
			// 
			// m_dimensionSeparator
			// 
			this.m_dimensionSeparator.Index = 1;
			this.m_dimensionSeparator.Text = "-";
			// 
			// m_sortingFilteringItem
			// 
			this.m_sortingFilteringItem.Index = 2;
			this.m_sortingFilteringItem.Text = "Sorting, Filtering && More...";
			this.m_sortingFilteringItem.Visible = false;
			this.m_sortingFilteringItem.Click += new System.EventHandler(this.OnConfigureSorting);
			// 
			// m_memberMenu
			// 
			this.m_memberMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.m_drillUpMenuItem,
																						 this.m_drillDownMenuItem,
																						 this.m_drillSeparator,
																						 this.m_showAllParentsItem,
																						 this.m_parentsSeparator,
																						 this.m_addMemberDimensionItem,
																						 this.m_removeItem,
																						 this.m_sortingSeparator,
																						 this.m_memberSortingFilteringItem});
			this.m_memberMenu.Popup += new System.EventHandler(this.OnPopupMemberMenu);
			// 
			// m_drillUpMenuItem
			// 
			this.m_drillUpMenuItem.Index = 0;
			this.m_drillUpMenuItem.Text = "Drill Up {0}";
			this.m_drillUpMenuItem.Click += new System.EventHandler(this.OnDrillUp);
			// 
			// m_drillDownMenuItem
			// 
			this.m_drillDownMenuItem.Index = 1;
			this.m_drillDownMenuItem.Text = "Drill Down {0}";
			this.m_drillDownMenuItem.Click += new System.EventHandler(this.OnDrillDown);
			// 
			// m_drillSeparator
			// 
			this.m_drillSeparator.Index = 2;
			this.m_drillSeparator.Text = "-";
			// 
			// m_showAllParentsItem
			// 
			this.m_showAllParentsItem.Index = 3;
			this.m_showAllParentsItem.Text = "Show All Parents";
			this.m_showAllParentsItem.Click += new System.EventHandler(this.OnShowAllParents);
			// 
			// m_parentsSeparator
			// 
			this.m_parentsSeparator.Index = 4;
			this.m_parentsSeparator.Text = "-";
			// 
			// m_addMemberDimensionItem
			// 
			this.m_addMemberDimensionItem.Index = 5;
			this.m_addMemberDimensionItem.Text = "Level Name ^^^";
			this.m_addMemberDimensionItem.Click += new System.EventHandler(this.OnMemberMenuAddDimension);
			// 
			// m_removeItem
			// 
			this.m_removeItem.Index = 6;
			this.m_removeItem.Text = "Remove";
			this.m_removeItem.Click += new System.EventHandler(this.OnRemove);
			// 
			// m_sortingSeparator
			// 
			this.m_sortingSeparator.Index = 7;
			this.m_sortingSeparator.Text = "-";
			// 
			// m_memberSortingFilteringItem
			// 
			this.m_memberSortingFilteringItem.Index = 8;
			this.m_memberSortingFilteringItem.Text = "Sorting, Filtering && More...";
			this.m_memberSortingFilteringItem.Click += new System.EventHandler(this.OnConfigureSortingRequested);
			// 
			// m_toolTip
			// 
			this.m_toolTip.AutoPopDelay = 10000;
			this.m_toolTip.InitialDelay = 500;
			this.m_toolTip.ReshowDelay = 100;
			// 
			// m_dropDownSortOrderImages
			// 
			this.m_dropDownSortOrderImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("m_dropDownSortOrderImages.ImageStream")));
			this.m_dropDownSortOrderImages.TransparentColor = System.Drawing.Color.Red;
			this.m_dropDownSortOrderImages.Images.SetKeyName(0, "");
			this.m_dropDownSortOrderImages.Images.SetKeyName(1, "");
			this.m_dropDownSortOrderImages.Images.SetKeyName(2, "");
			this.m_dropDownSortOrderImages.Images.SetKeyName(3, "");
			this.m_dropDownSortOrderImages.Images.SetKeyName(4, "");
			// 
			// m_sortDropButton
			// 
			this.m_sortDropButton.ImageIndex = 1;
			this.m_sortDropButton.ImageList = this.m_dropDownSortOrderImages;
			this.m_sortDropButton.Location = new System.Drawing.Point(520, 16);
			this.m_sortDropButton.Name = "m_sortDropButton";
			this.m_sortDropButton.Size = new System.Drawing.Size(18, 18);
			this.m_sortDropButton.TabIndex = 1;
			this.m_sortDropButton.ToolTipTextLocalized = "SortingPropertiesLocalized";
			this.m_sortDropButton.Click += new System.EventHandler(this.OnSortOrderChanged);
			// 
			// m_filterDropButton
			// 
			this.m_filterDropButton.ImageIndex = 0;
			this.m_filterDropButton.ImageList = this.m_dropDownSortOrderImages;
			this.m_filterDropButton.Location = new System.Drawing.Point(488, 16);
			this.m_filterDropButton.Name = "m_filterDropButton";
			this.m_filterDropButton.Size = new System.Drawing.Size(18, 18);
			this.m_filterDropButton.TabIndex = 0;
			this.m_filterDropButton.ToolTipTextLocalized = "AdvancedFilteringLocalized";
			this.m_filterDropButton.Click += new System.EventHandler(this.OnFilterButtonClick);
			// 
			// m_pager
			// 
			this.m_pager.SetAxisType(Dundas.Olap.Manager.DataAxisType.CategoryAxis);
			this.m_pager.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_pager.Location = new System.Drawing.Point(395, 16);
			this.m_pager.Name = "m_pager";
			this.m_pager.SetOlapManager(null);
			this.m_pager.Size = new System.Drawing.Size(75, 18);
			this.m_pager.TabIndex = 2;
			this.m_pager.Text = "m_pager";
			this.m_pager.Visible = false;
			// 
			// AxisBuilder
			// 
			this.ContextMenu = this.m_dimensionMenu;
			this.Controls.Add(this.m_pager);
			this.Controls.Add(this.m_sortDropButton);
			this.Controls.Add(this.m_filterDropButton);
			this.Name = "AxisBuilder";
			this.Size = new System.Drawing.Size(552, 64);
			this.ControlAdded += new System.Windows.Forms.ControlEventHandler(this.OnAxisBuilder_ControlAdded);
			this.ResumeLayout(false);

		}

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the default message displayed in the empty AxisBuilder.
        /// </summary>
        public string DefaultEmptyBuilderMessage
        {
            get
            {
                return builderPlaceholder;
            }
            set
            {
                builderPlaceholder = value;
                // Unlike EmptyBuilderMessage, this looks up the label by name anywhere among the
                // children. The text therefore changes only while the label exists, that is, while
                // the axis has no dimension buttons.
                UpdateEmptyMessageText();
            }
        }

        /// <summary>
        /// Gets or sets a text message displayed in the empty 
        /// AxisBuilder.
        /// </summary>
        [
        Description("Gets or sets a text message displayed in the empty AxisBuilder."),
        DefaultValue("")
        ]
        public string EmptyBuilderMessage
        {
            get
            {
                return m_emptyBuilderMessage;
            }
            set
            {
                // The label is updated only when the text really changes. It is looked for at
                // index 0, where UpdateUI inserts it. If the first child is not a Label, the new
                // text appears the next time UpdateUI creates the label.
                if (m_emptyBuilderMessage != value)
                {
                    m_emptyBuilderMessage = value;
                    if (Controls.Count >= 1 && Controls[0] is System.Windows.Forms.Label)
                    {
                        ((System.Windows.Forms.Label)Controls[0]).Text = GetEmptyMessageText();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the type of data axis represented by this AxisBuilder.
        /// </summary>
        [
        Description("Gets or sets the type of data axis represented by this AxisBuilder."),
        DefaultValue(DataAxisType.CategoryAxis)
        ]
        public DataAxisType AxisType
        {
            get
            {
                return m_axisType;
            }
            set
            {
                // Changing the axis type refreshes only the empty message. The buttons and the
                // pager keep showing the former axis until UpdateUI runs again, which the event
                // handler does only for events of the new axis.
                m_axisType = value;
                if (Controls.Count >= 1 && Controls[0] is System.Windows.Forms.Label)
                {
                    ((System.Windows.Forms.Label)Controls[0]).Text = GetEmptyMessageText();
                }
            }
        }

        /// <summary>
        /// Gets or sets the flag that defines AxisBuilder orientation.
        /// </summary>
        [
	    DefaultValue(false),
        Description("Gets or sets the flag that defines AxisBuilder orientation.")
        ]
        public bool IsVertical
        {
            get
            {
                return m_isVertical;
            }
            set
            {
                // Read by UpdateUI, UpdateUILayout and the drop cursor code. Setting it does not
                // lay out the control again by itself.
                m_isVertical = value;
            }
        }

        /// <summary>
        /// Gets or sets the OLAP Manager object.
        /// </summary>
        [
        Description("Gets or sets the OLAP Manager object."),
	    DefaultValue(null)
        ]
        public virtual OlapManager OlapManager
        {
            get
            {
                return m_olapManager;
            }
            set
            {
                // Assigning the same manager again does nothing, so the event handler is never
                // attached twice.
                if (m_olapManager != value)
                {

                    // Clean event handling of the current manager
                    if (m_olapManager != null)
                    {
                        // Detaches from the previous manager before switching, so its axis events
                        // no longer rebuild this control.
                        m_olapManager.DataAxisDimensionsChanged -= new OlapManager.DataAxisDimensionsChangedEventHandler(OnDataAxisDimensionsChanged);
                    }
                    m_olapManager = value;
                    // The pager receives the new manager, which may be null, together with the
                    // current axis type. UpdateUI is not called here, so the buttons are rebuilt
                    // only when the handler below runs.
                    m_pager.SetOlapManager(value);
		    m_pager.SetAxisType(m_axisType);
                    if (m_olapManager != null)
                    {
                        m_olapManager.DataAxisDimensionsChanged += new OlapManager.DataAxisDimensionsChangedEventHandler(OnDataAxisDimensionsChanged);
			// Registration lets the new manager's localization manager save and localize this
			// control through the localizable-control members at the end of this class.
			m_olapManager.LocalizationManager.RegisterLocalizableControl(this);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the show pager flag.
        /// </summary>
        public bool ShowPager
        {
            get
            {
                return m_showPager;
            }
            set
            {
                // Read only by UpdateUI and UpdateUILayout, so a new value takes effect at the
                // next rebuild or resize.
                m_showPager = value;
            }
        }

	/// <summary>
	/// Gets or sets the label used for a dimension without members.
	/// </summary>
	internal string NoMembersLabel
	{
	    // Read only by GetDimensionName, which fills the selection text of slicer buttons.
	    get { return this.m_noDataDimensionText; }
	    set { this.m_noDataDimensionText = value; }
	}

	/// <summary>
	/// Gets or sets the label used for a dimension with multiple members.
	/// </summary>
	internal string MultipleMembersLabel
	{
	    get { return this.m_multipleMembersText; }
	    set { this.m_multipleMembersText = value; }
	}

        #endregion

        #region Support methods

        /// <summary>
        /// Updates the text of the empty message label.
        /// </summary>
        private void UpdateEmptyMessageText()
        {
            // Uses the name UpdateUI gives the label and searches child controls recursively. If
            // no label exists because the axis has buttons, nothing changes.
            Control[] labels = Controls.Find("AxisBuilderEmptyMessageLabel", true);
            if (labels.Length > 0)
            {
                labels[0].Text = GetEmptyMessageText();
            }
        }

        /// <summary>
        /// Whether the data axis is empty.
        /// </summary>
        /// <returns>boolean value</returns>
        private bool IsEmptyAxis()
        {
            // With no manager, the axis is reported as non-empty, so UpdateUI keeps the sort and
            // filter buttons visible.
            if (OlapManager == null) return false;
            // An axis with no dimensions, or with only the measures and KPI pseudo-dimensions,
            // counts as empty. For example, [Measures] alone returns true, and [Measures, Time]
            // returns false at Time.
            foreach (Dundas.Olap.Data.DimensionDescriptor dim in OlapManager.GetAxisDescriptor(m_axisType).Dimensions)
            {
                if (dim.DimensionName != OlapManager.MeasuresName && dim.DimensionName != OlapManager.KpisName)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the text to be displayed in the empty message
        /// </summary>
        /// <returns>Message text.</returns>
        private string GetEmptyMessageText()
        {
            // Priority is: an explicit EmptyBuilderMessage, then the placeholder text with
            // keywords replaced by the manager, then a local replacement of the axis-type
            // placeholder. For example, with no manager and AxisType SeriesAxis, each occurrence
            // of DataAxisTypePlaceholder becomes "SeriesAxis".
            if (EmptyBuilderMessage.Length > 0)
            {
                return EmptyBuilderMessage;
            }

            if (m_olapManager != null)
            {
                return OlapManager.ReplaceLocalizationKeywords(builderPlaceholder, m_axisType);
            }
            else
            {
                if (builderPlaceholder.Contains(OlapManager.DataAxisTypePlaceholder))
                {
                    return builderPlaceholder.Replace(OlapManager.DataAxisTypePlaceholder, m_axisType.ToString());
                }
                else
                {
                    return builderPlaceholder;
                }
            }
        }

        /// <summary>
        /// Calculate the height of the row.
        /// </summary>
        /// <returns>Integer value.</returns>
        private int CalculateRowHeight()
        {
            // Row height is 1.5 times the measured height of "W" in the control font, truncated,
            // and never less than the image height of the common image list. For example, a
            // 13.6-pixel text height gives (int)20.4 = 20. A Graphics object is created for each
            // call.
            int rowHeight = 0;
            Graphics gr = this.CreateGraphics();
            rowHeight = (int)(gr.MeasureString("W", this.Font).Height * 1.5f);
            gr.Dispose();

            if (rowHeight < m_imgListCommon.ImageSize.Height)
            {
                rowHeight = m_imgListCommon.ImageSize.Height;
            }

            return rowHeight;
        }

        /// <summary>
        /// Adjusts the layout of child UI controls.
        /// </summary>
        private void UpdateUI()
        {
            // Layout is suspended while children are removed and re-added, so ResumeLayout at the
            // end performs one layout pass.
            this.SuspendLayout();

            // Slicer axes never show the sort and filter buttons. Other axes hide them while they
            // hold only measures or KPIs.
            bool isEmptyAxis = (IsEmptyAxis() ||
                m_axisType == DataAxisType.SlicerAxis);
            
            // Update the visibility of the drop buttons
            m_filterDropButton.Visible = !isEmptyAxis;
            m_sortDropButton.Visible = !isEmptyAxis;

            // Update the sort button on the right side		
            m_sortDropButton.Size = m_dropDownButtonSize;
            // The sort button sits flush with the right edge, at the top when horizontal and at
            // the bottom when vertical. Its anchor keeps it there when the control is resized.
            if (m_isVertical)
            {
                // On vertical axis - anchor to the Right.
                m_sortDropButton.Left = ClientRectangle.Right - m_sortDropButton.Width;
                m_sortDropButton.Top = ClientRectangle.Bottom - m_sortDropButton.Height;
                m_sortDropButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            }
            else
            {
                // On horizontal axis - anchor to the right.
                m_sortDropButton.Top = 0;
                m_sortDropButton.Left = ClientRectangle.Right - m_sortDropButton.Width;
                m_sortDropButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            }

            // Update the filter button on the left side		
            m_filterDropButton.Size = m_dropDownButtonSize;
            // Placed from the sort button's Left, so the sort button must be positioned first.
            // With 18-pixel buttons on a 552-pixel-wide control, sort goes to X 534 and filter to
            // 534 - 18 - 2 = 514.
            if (m_isVertical)
            {
                // On vertical axis - anchor to the right.
                m_filterDropButton.Left = m_sortDropButton.Left - m_filterDropButton.Width - 2;
                m_filterDropButton.Top = ClientRectangle.Bottom - m_filterDropButton.Height;
                m_filterDropButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            }
            else
            {
                // On horizontal axis - anchor to the right.
                m_filterDropButton.Left = m_sortDropButton.Left - m_filterDropButton.Width - 2;
                m_filterDropButton.Top = 0;
                m_filterDropButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            }

            // Remove all dimension menus
            for (int i = 0; i < Controls.Count; i++)
            {
                // Every child that is not an ImageButton or the pager is removed, which covers the
                // old dimension buttons and the empty label. Controls[i--] takes the current child
                // and then steps i back, so the child that shifts into the freed slot is not
                // skipped.
                if (!(Controls[i] is ImageButton) && !(Controls[i] is AxisPager))
                {
                    ControlHelper.RemoveControl(this, Controls[i--]);
                }
            }

            // The pager is hidden when there is no manager, when paging is off (PageSize 0) or
            // when ShowPager is false. Otherwise it is shown only if this axis has more cell sets
            // than one page holds.
            if (OlapManager == null || OlapManager.CellSetPaging.PageSize == 0 || !m_showPager)
            {
                m_pager.Visible = false;
            }
            else
            {
                m_pager.SetTop(0);
                m_pager.TabIndex = 0; // first to be reached
                switch (m_axisType)
                {
                    case DataAxisType.CategoryAxis:
                        // Category axis: the pager goes to the top right, 5 pixels from the edge,
                        // moved left past each visible drop button. For example, width 552 with a
                        // 75-pixel pager gives 472, and with both buttons visible 472 - 18 - 18 =
                        // 436.
                        if (OlapManager.CellSetPaging.CellSetSize.CategoricalCellSetCount <= OlapManager.CellSetPaging.PageSize)
                        {
                            m_pager.Visible = false;
                        }
                        else
                        {
                            m_pager.Left = ClientRectangle.Width - m_pager.Width - 5;
                            if (m_sortDropButton.Visible) m_pager.Left -= m_sortDropButton.Width;
                            if (m_filterDropButton.Visible) m_pager.Left -= m_filterDropButton.Width;
                            m_pager.Visible = true;
                        }
                        break;
                    case DataAxisType.SeriesAxis:
                        // Series axis: the pager goes to the bottom left and moves up by the
                        // height of each visible drop button.
                        if (OlapManager.CellSetPaging.CellSetSize.SeriesCellSetCount <= OlapManager.CellSetPaging.PageSize)
                        {
                            m_pager.Visible = false;
                        }
                        else
                        {
                            m_pager.Left = 2;
                            m_pager.SetTop(ClientRectangle.Height - m_pager.Height);
                            if (m_sortDropButton.Visible) m_pager.SetTop(m_pager.GetTop() - m_sortDropButton.Height);
                            if (m_filterDropButton.Visible) m_pager.SetTop(m_pager.GetTop() - m_filterDropButton.Height);
                            m_pager.Visible = true;
                        }
                        break;
                    default:
                        // Other axis types, such as the slicer, take the pager out of the child
                        // collection as well as hiding it.
                        Controls.Remove(m_pager);
                        m_pager.Visible = false;
                        break;
                }
            }


            // Add a button for each dimension of the axis
            if (m_olapManager != null)
            {
                AxisDescriptor axisDescr = m_olapManager.GetAxisDescriptor(m_axisType);

                if (axisDescr != null && axisDescr.Dimensions.Count > 0)
                {
                    int index = 0;
                    foreach (DimensionDescriptor dimension in axisDescr.Dimensions)
                    {
			// One button per descriptor, in descriptor order. SetChildIndex keeps them at the
			// front of Controls in axis order, which OnDragOver and SetCursorPosition rely on when
			// they index Controls directly.
			DimensionButton button = new DimensionButton(m_olapManager, this.m_axisType, dimension);
			// On the slicer the button also carries a selection text built by GetDimensionName.
			// UpdateUILayout appends it in parentheses when it measures the button.
			if (m_axisType == DataAxisType.SlicerAxis)
			{
			    button.SelectionInfo = GetDimensionName(dimension);
			}
                        Controls.Add(button);
                        Controls.SetChildIndex(button, index++);
                        button.ImageList = m_imgListCommon;
                        button.ImageIndex = 0;
                        button.ImageAlign = ContentAlignment.MiddleLeft;
                        button.ContextMenu = m_memberMenu;
                    }

                    // Init dropdowns
                    UpdateDropButtons(axisDescr.SortingAndFiltering);
                }

		// Widens the pager's parent to the pager's width plus 4 pixels if the parent is narrower.
		if (m_pager.Visible)
		{
                    m_pager.SetAxisType(m_axisType);
		    if (m_pager.Parent != null)
		    {
			if (m_pager.Parent.Width < m_pager.Width + 4)
			{
			    m_pager.Parent.Width = m_pager.Width + 4;
			}
		    }
		}
            }

            // With no dimension buttons, a bordered label docked to fill the control shows the
            // empty message. Its name lets UpdateEmptyMessageText find it. Index 0 is where
            // EmptyBuilderMessage, AxisType, UpdateUILayout and OnDragOver look for it.
            if (GetNonEmptyItemsCount() == 0)
            {
                Label emptyMessageLabel = new Label();
                emptyMessageLabel.Text = GetEmptyMessageText();
                emptyMessageLabel.BorderStyle = BorderStyle.FixedSingle;
                emptyMessageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                emptyMessageLabel.Dock = DockStyle.Fill;
                emptyMessageLabel.Name = "AxisBuilderEmptyMessageLabel";
                Controls.Add(emptyMessageLabel);
                Controls.SetChildIndex(emptyMessageLabel, 0);
            }

	    UpdateUILayout();
            // SendToBack moves the drop buttons to the end of the child list after layout, so the
            // dimension buttons or the label keep the first indexes.
            m_filterDropButton.SendToBack();
            m_sortDropButton.SendToBack();
            ResumeLayout();
        }

        /// <summary>
        /// Builds the selection text of a slicer button. A named set gives empty text. A single
        /// member gives its caption, or its unique name when the caption is empty. More members
        /// give the multiple-members text, and no members give the no-members text.
        /// </summary>
        private string GetDimensionName(DimensionDescriptor descriptor)
        {
            if (descriptor.IsNamedSetUsed)
            {
                return string.Empty;
            }

            if (descriptor.Members.Count > 0)
            {
                if (descriptor.Members.Count > 1)
                {
                    return m_multipleMembersText;
                }
                else if ((descriptor.Members[0].MemberName.Length == 0))
                {
                    return descriptor.Members[0].MemberUniqueName;
                }
                else
                {
                    return descriptor.Members[0].MemberName;
                }
            }
            else
            {
                return m_noDataDimensionText;
            }
        }

	private void UpdateDropButtons(MemberSortingAndFiltering sortFilter)
	{
	    // The filter image is 0, and 1 when a filter is active. The sort image is 2 for no sort, 3
	    // for ascending and 4 for descending; OnSortOrderChanged cycles through the same three
	    // indexes.
	    int filterImageIndex = 0;
	    int sortImageIndex = 2;

	    // A condition or top/bottom filter counts as active only when it also names a measure; a
	    // filter type without a measure keeps image 0.
	    if (sortFilter.FilterCondition != FilterCondition.None && sortFilter.FilterMeasure.Length > 0)
	    {
		filterImageIndex = 1;
	    }

	    if (sortFilter.FilterTopBottomType != FilterTopBottomType.None && sortFilter.FilterTopBottomMeasure.Length > 0)
	    {
		filterImageIndex = 1;
	    }

	    if (sortFilter.SortOrder != MemberSortOrder.None)
	    {
		sortImageIndex = sortFilter.SortOrder == MemberSortOrder.Ascending ? 3 : 4;
	    }

	    m_sortDropButton.ImageIndex = sortImageIndex;
	    m_filterDropButton.ImageIndex = filterImageIndex;
	    // This path is reached only from UpdateUI inside its manager check, so the tooltip code
	    // below can call m_olapManager directly.
	    UpdateButtonToolTips();
	}

	/// <summary>
	/// Updates the tooltips of the sort and filter buttons.
	/// </summary>
	private void UpdateButtonToolTips()
	{
	    // The sort tooltip is the manager's description of the current sorting, with periods
	    // trimmed from both ends. When there is no description, the button's localized default
	    // text is used.
	    string sortingText = m_olapManager.GetSortingText(m_axisType);
	    if (sortingText.Length > 0)
	    {
		m_toolTip.SetToolTip(m_sortDropButton, sortingText.Trim('.'));
	    }
	    else
	    {
		m_toolTip.SetToolTip(m_sortDropButton, m_sortDropButton.ToolTipTextLocalized);
	    }

	    string filteringText = m_olapManager.GetFilteringText(m_axisType);
	    string topBottomText = m_olapManager.GetFilteringTopBottomText(m_axisType);
	    // The top/bottom text and the condition text are joined on separate lines. For example,
	    // "Top 10" and "Sales > 5." give "Top 10", a newline, and "Sales > 5". Only the outer
	    // periods are trimmed.
	    string filterToolTip = topBottomText;
	    if (filteringText.Length > 0)
	    {
		if (filterToolTip.Length > 0)
		{
		    filterToolTip += Environment.NewLine;
		}
		filterToolTip += filteringText;
	    }

	    if (filterToolTip.Length > 0)
	    {
		m_toolTip.SetToolTip(m_filterDropButton, filterToolTip.Trim('.'));
	    }
	    else
	    {
		m_toolTip.SetToolTip(m_filterDropButton, m_filterDropButton.ToolTipTextLocalized);
	    }
	}

	/// <summary>
	/// Returns the space taken by the drop buttons.
	/// </summary>
	private Size GetDropButtonsSize()
	{
	    // UpdateUI shows and hides both buttons together, so the filter button's visibility stands
	    // for both. When visible they take two button widths, 36 pixels at 18 each; the 2-pixel
	    // gap is not counted.
	    if (!m_filterDropButton.Visible)
	    {
		return Size.Empty;
	    }
	    return new Size(m_dropDownButtonSize.Width * 2, m_dropDownButtonSize.Height);
	}

	/// <summary>
	/// Counts the dimension items of the builder.
	/// </summary>
	private int GetNonEmptyItemsCount()
	{
	    // Only DimensionButton children are counted, so the label, the pager and the drop buttons
	    // never change the result.
	    int count = 0;
	    foreach (Control ctrl in Controls)
	    {
		if (ctrl is DimensionButton)
		{
		    count++;
		}
	    }
	    return count;
	}

        /// <summary>
        /// Adjusts UI of the child items as you resize the builder.
        /// </summary>
        private void UpdateUILayout()
        {
            // Count dimension menus
            int itemsCount = GetNonEmptyItemsCount();
            // With no buttons, or with the empty label in front, only the horizontal height is
            // reset; the docked label fills the rest.
            if (itemsCount == 0 || (Controls[0] is Label))
            {
                if (!m_isVertical)
                {
                    Height = CalculateRowHeight();
                }
                return;
            }

            // Create bounds for each control
            Rectangle[] ctrlBounds = new Rectangle[itemsCount];

            // Start looping through the dimension menus
            int itemIndex = 0;

            // Set up menu item spacing
            int menuX = m_menuControlSpacing.Width;
            // Horizontal layout advances X and vertical layout advances Y. Both start one spacing,
            // 7 by 5 pixels, from the edge.
            int menuY = m_menuControlSpacing.Height;

            int maxWidth = 0;

	    // In vertical mode, the control is first widened to fit a pager that has pages, and the
	    // pager lays out its own parts.
	    if (m_isVertical && m_pager.HasPages && Width < m_pager.Width + 4)
	    {
		Width = m_pager.Width + 4;
		m_pager.LayoutControls();
	    }

            foreach (Control control in Controls)
            {
                // First pass: each button's preferred width is its text width plus 12 pixels plus
                // the image width (0 for named sets), and its height is one row. For example, 60
                // pixels of text with a 16-pixel image gives 88. Slicer text is measured with "
                // (selection)" appended.
                DimensionButton dimension = control as DimensionButton;
                if (dimension != null)
                {
                    ctrlBounds[itemIndex] = new Rectangle(0, 0, 0, 0);
                    ctrlBounds[itemIndex].X = (m_isVertical) ? 0 : menuX;
                    ctrlBounds[itemIndex].Y = (m_isVertical) ? menuY : 0;
                    ctrlBounds[itemIndex].Height = CalculateRowHeight();

                    Graphics gr = CreateGraphics();
                    string text = dimension.Text;
                    if (dimension.SelectionInfo.Length > 0)
                    {
                        text += " (" + dimension.SelectionInfo + ")";
                    }
                    SizeF size = gr.MeasureString(text, dimension.Font);
                    ctrlBounds[itemIndex].Width = (int)size.Width + 12;
                    Size imageSize = m_imgListCommon.ImageSize;
                    int imageWidth = imageSize.Width;
                    if (dimension.Descriptor.IsNamedSetUsed)
                    {
                        imageWidth = 0;
                    }
                    ctrlBounds[itemIndex].Width += imageWidth;
                    gr.Dispose();

                    // Both menuX and menuY advance, but only the one matching the orientation
                    // places the next item.
                    menuX = ctrlBounds[itemIndex].Right + m_menuControlSpacing.Width;
                    menuY = ctrlBounds[itemIndex].Bottom + m_menuControlSpacing.Height;
                    maxWidth = Math.Max(maxWidth, ctrlBounds[itemIndex].Width);
                    itemIndex++;
                }
            }

            // Additional width adjustment
            if (!m_isVertical)
            {
                Rectangle clientRect = ClientRectangle;
                // Available width leaves out the left margin and the drop buttons. If any measured
                // item's right edge goes past it, every item gets the same width instead of its
                // measured one.
                int availableWidth = clientRect.Width - m_menuControlSpacing.Width - GetDropButtonsSize().Width;

                // Do the layout adjustments
                bool allFit = true;
                foreach (Rectangle r in ctrlBounds)
                {
                    if (r.Right > availableWidth)
                    {
                        allFit = false;
                        break;
                    }
                }

                if (!allFit)
                {
                    // Equal share of the available width, minus one spacing, and never below 50.
                    // For example, 516 pixels over 4 items gives 129 - 7 = 122 pixels each, at X
                    // 7, 136, 265 and 394.
                    int newWidth = availableWidth / GetNonEmptyItemsCount();
                    newWidth -= m_menuControlSpacing.Width;
                    if (newWidth < 50) newWidth = 50;
                    menuX = m_menuControlSpacing.Width;

                    for (int i = 0; i < ctrlBounds.Length; i++)
                    {
                        ctrlBounds[i].X = menuX;
                        ctrlBounds[i].Width = newWidth;
                        menuX = ctrlBounds[i].Right + m_menuControlSpacing.Width;
                    }
                }

		// Horizontal: the pager sits 2 pixels from the top at the right edge. It moves left past
		// the drop buttons only when it has more than one page.
		m_pager.SetTop(2);
                m_pager.Left = ClientRectangle.Width - m_pager.Width - 5;
                if (m_pager.GetPageCount() > 1)
                {
                    if (m_sortDropButton.Visible) m_pager.Left -= m_sortDropButton.Width;
                    if (m_filterDropButton.Visible) m_pager.Left -= m_filterDropButton.Width;
                }
            }
            else
            {
                // Vertical: the pager sits at the bottom left and moves up by each visible drop
                // button's height.
                m_pager.Left = 2;
                m_pager.SetTop(ClientRectangle.Height - m_pager.Height);
                if (m_sortDropButton.Visible) m_pager.SetTop(m_pager.GetTop() - m_sortDropButton.Height);
                if (m_filterDropButton.Visible) m_pager.SetTop(m_pager.GetTop() - m_filterDropButton.Height);
            }

            // Repeat the cycle and set the Bounds
            itemIndex = 0;
            // The second pass walks Controls in the same order as the first, so itemIndex pairs
            // each button with its own rectangle. In vertical mode every item takes the widest
            // width.
            foreach (Control dimension in this.Controls)
            {
                if (dimension is DimensionButton)
                {
                    if (m_isVertical) ctrlBounds[itemIndex].Width = maxWidth;
                    dimension.Location = ctrlBounds[itemIndex].Location;
                    dimension.Size = ctrlBounds[itemIndex].Size;
                    itemIndex++;
                }
            }

            // The control sizes itself to its content: vertical sets Width to the widest item, and
            // horizontal sets Height to one row. A real size change raises OnResize, which runs
            // this method again with the same measurements.
            if (m_isVertical)
            {
                Width = maxWidth;
            }
            else
            {
                Height = CalculateRowHeight();
            }
	    // Pager visibility is decided here from ShowPager and whether it has pages, replacing
	    // UpdateUI's choice. A change fires the VisibleChanged handler from the constructor, which
	    // runs this layout once more.
	    m_pager.Visible = m_showPager && m_pager.HasPages;
        }

        #endregion

        #region Event Handlers

	/// <summary>
	/// Handles the click of the filter button.
	/// </summary>
	private void OnFilterButtonClick(object sender, EventArgs e)
	{
	    // The filter button opens the same sorting and filtering editor as the menu items.
	    OnConfigureSorting(sender, e);
	}

	/// <summary>
	/// Switches the sort order of the axis.
	/// </summary>
	private void OnSortOrderChanged(object sender, EventArgs e)
	{
	    // Each click cycles None, Ascending, Descending and back to None, setting images 3, 4 and
	    // 2 to match UpdateDropButtons. Returning to None also clears the sort measure.
	    AxisDescriptor axisDescr = m_olapManager.GetAxisDescriptor(m_axisType);
	    if (axisDescr.SortingAndFiltering.SortOrder == MemberSortOrder.None)
	    {
		m_sortDropButton.ImageIndex = 3;
		axisDescr.SortingAndFiltering.SortOrder = MemberSortOrder.Ascending;
	    }
	    else if (axisDescr.SortingAndFiltering.SortOrder == MemberSortOrder.Ascending)
	    {
		m_sortDropButton.ImageIndex = 4;
		axisDescr.SortingAndFiltering.SortOrder = MemberSortOrder.Descending;
	    }
	    else if (axisDescr.SortingAndFiltering.SortOrder == MemberSortOrder.Descending)
	    {
		m_sortDropButton.ImageIndex = 2;
		axisDescr.SortingAndFiltering.SortOrder = MemberSortOrder.None;
		axisDescr.SortingAndFiltering.SortMeasure = string.Empty;
	    }

	    // Sort by the first measure of the report by default
	    if (axisDescr.SortingAndFiltering.SortOrder != MemberSortOrder.None && axisDescr.SortingAndFiltering.SortMeasure.Length == 0)
	    {
		// When sorting starts without a measure, the first member of a Measures dimension on a
		// report axis is used. The break leaves only the inner loop, so each later axis holding
		// measures overwrites the value, and the measure comes from the last such axis.
		foreach (AxisDescriptor reportAxis in OlapManager.CurrentOlapReport.AxisDescriptors)
		{
		    foreach (DimensionDescriptor dimension in reportAxis.Dimensions)
		    {
			if (dimension.DimensionName == OlapManager.MeasuresName && dimension.Members.Count > 0)
			{
			    axisDescr.SortingAndFiltering.SortMeasure = dimension.Members[0].MemberName;
			    break;
			}
		    }
		}
	    }

	    UpdateButtonToolTips();
	    // The changed descriptor affects the data only once the manager reloads.
	    OlapManager.LoadData();
	}

        /// <summary>
        /// Rebuilds the UI when the dimensions of the axis change.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">EventArgs</param>
	protected virtual void OnDataAxisDimensionsChanged(object sender, DataAxisDimensionsChangedEventArgs e)
	{
	    // Every builder attached to the same manager receives all axis events, so events for other
	    // axes are ignored.
	    if (e.AxisType == m_axisType)
	    {
		UpdateUI();
	    }
	}

	/// <summary>
	/// Shows the cube browser and adds the selected item to the axis.
	/// </summary>
	private void OnAddDimension(object sender, EventArgs e)
	{
	    // The browser is modal. Before the synthetic drops, the insertion index is set to the end
	    // of the axis, because OnDragDrop reads m_currentIndex and ignores a drop at -1 onto a
	    // non-empty axis.
	    using (CubeDimensionsBrowserForm browser = new CubeDimensionsBrowserForm(OlapManager, AxisType))
	    {
		if (browser.ShowDialog(this) == DialogResult.OK)
		{
		    m_currentIndex = OlapManager.GetAxisDescriptor(m_axisType).Dimensions.Count;
		    // A selected measure is added and processing continues. A level wins over a dimension,
		    // and either one returns before a named set is looked at. Each OnDragDrop call resets
		    // m_currentIndex to -1, so a second call in the same click adds only when the axis
		    // still reports no dimensions.
		    if (browser.SelectedMeasure != null)
		    {
			OnDragDrop(new DragEventArgs(new DataObject(browser.SelectedMeasure), 0, 0, 0, DragDropEffects.All, DragDropEffects.Copy));
		    }
		    if (browser.SelectedLevel != null)
		    {
			OnDragDrop(new DragEventArgs(new DataObject(browser.SelectedLevel), 0, 0, 0, DragDropEffects.All, DragDropEffects.Copy));
			return;
		    }
		    if (browser.SelectedDimension != null)
		    {
			OnDragDrop(new DragEventArgs(new DataObject(browser.SelectedDimension), 0, 0, 0, DragDropEffects.All, DragDropEffects.Copy));
			return;
		    }
		    if (browser.SelectedNamedSet != null)
		    {
			OnDragDrop(new DragEventArgs(new DataObject(browser.SelectedNamedSet), 0, 0, 0, DragDropEffects.All, DragDropEffects.Copy));
		    }
		}
	    }
	}

	/// <summary>
	/// Drills the dimension up.
	/// </summary>
	private void OnDrillUp(object sender, EventArgs e)
	{
	    // The menu's SourceControl tells which button was right-clicked. DrillUpLevel changes the
	    // descriptor in place, and the manager is told only when it returns true.
	    if (m_memberMenu.SourceControl is DimensionButton && OlapManager != null)
	    {
		DimensionButton button = (DimensionButton)m_memberMenu.SourceControl;
		if (button.Descriptor.DrillUpLevel(OlapManager.GetDataSchema()))
		{
		    OlapManager.SetAxisDimensionDescriptor(m_axisType, button.Descriptor);
		}
	    }
	}

	/// <summary>
	/// Drills the dimension down.
	/// </summary>
	private void OnDrillDown(object sender, EventArgs e)
	{
	    // Same as OnDrillUp, but with DrillDownLevel on the button's descriptor.
	    if (m_memberMenu.SourceControl is DimensionButton && OlapManager != null)
	    {
		DimensionButton button = (DimensionButton)m_memberMenu.SourceControl;
		if (button.Descriptor.DrillDownLevel(OlapManager.GetDataSchema()))
		{
		    OlapManager.SetAxisDimensionDescriptor(m_axisType, button.Descriptor);
		}
	    }
	}

	/// <summary>
	/// Handles the add item of the member menu.
	/// </summary>
	private void OnMemberMenuAddDimension(object sender, EventArgs e)
	{
	    OnAddDimension(sender, e);
	}

	/// <summary>
	/// Removes the dimension from the axis.
	/// </summary>
	private void OnRemove(object sender, EventArgs e)
	{
	    // OnPopupMemberMenu disables this item for the measures dimension, so it normally runs
	    // only for other descriptors.
	    if (m_olapManager != null && m_memberMenu.SourceControl is DimensionButton)
	    {
		DimensionButton button = (DimensionButton)m_memberMenu.SourceControl;
		if (button.Descriptor != null)
		{
		    OlapManager.RemoveAxisDimensionDescriptor(button.Descriptor);
		}
	    }
	}

	/// <summary>
	/// Toggles showing all parent levels of the dimension.
	/// </summary>
	private void OnShowAllParents(object sender, EventArgs e)
	{
	    if (m_olapManager != null && m_memberMenu.SourceControl is DimensionButton)
	    {
		DimensionButton button = (DimensionButton)m_memberMenu.SourceControl;
		if (button.Descriptor != null)
		{
		    // Toggles the flag on the descriptor in place and reloads the data. The menu's check
		    // mark is refreshed from the flag at the next popup.
		    button.Descriptor.ShowAllParentLevels = !button.Descriptor.ShowAllParentLevels;
		    OlapManager.LoadData();
		}
	    }
	}

	/// <summary>
	/// Shows the sorting and filtering editor of the axis.
	/// </summary>
	private void OnConfigureSorting(object sender, EventArgs e)
	{
	    // The editor starts from the axis's current settings. On OK, the returned object replaces
	    // them, the manager's OnDataAxisDimensionsChanged is called for this axis and the data is
	    // reloaded. Cancel leaves everything unchanged.
	    if (m_olapManager != null)
	    {
		AxisDescriptor axisDescr = m_olapManager.GetAxisDescriptor(m_axisType);
		if (axisDescr != null)
		{
		    using (SortingAndFilteringEditor editor = new SortingAndFilteringEditor())
		    {
			editor.Initialize(OlapManager, axisDescr.SortingAndFiltering, AxisType);
			if (editor.ShowDialog(this) == DialogResult.OK)
			{
			    MemberSortingAndFiltering sortingAndFiltering = editor.GetChangedSortingAndFiltering();
			    axisDescr.SortingAndFiltering = sortingAndFiltering;
			    OlapManager.OnDataAxisDimensionsChanged(m_axisType);
			    OlapManager.LoadData();
			}
		    }
		}
	    }
	}

	/// <summary>
	/// Handles the sorting item of the member menu.
	/// </summary>
	private void OnConfigureSortingRequested(object sender, EventArgs e)
	{
	    OnConfigureSorting(sender, e);
	}

	/// <summary>
	/// Handles the popup of the dimension menu.
	/// </summary>
	private void OnPopupDimensionMenu(object sender, EventArgs e)
	{
	    // The dimension menu is the control's own context menu. It shares the member menu's popup
	    // logic, which sets item visibility in both menus.
	    OnPopupMemberMenu(sender, e);
	}

	/// <summary>
	/// Updates the menu items before a context menu is shown.
	/// </summary>
	private void OnPopupMemberMenu(object sender, EventArgs e)
	{
	    DimensionButton button = m_memberMenu.SourceControl as DimensionButton;
	    if (button != null)
	    {
		// The measures dimension cannot be removed from the menu.
		m_removeItem.Enabled = !(button.Descriptor.DimensionName == OlapManager.MeasuresName);
	    }

	    // Slicer axes hide drilling and sorting. Sorting items are also hidden while the axis
	    // holds only measures or KPIs. Show All Parents appears only on the category axis.
	    m_drillDownMenuItem.Visible = m_axisType != DataAxisType.SlicerAxis;
	    m_drillUpMenuItem.Visible = m_axisType != DataAxisType.SlicerAxis;
	    m_drillSeparator.Visible = m_axisType != DataAxisType.SlicerAxis;
	    m_sortingFilteringItem.Visible = m_axisType != DataAxisType.SlicerAxis && !IsEmptyAxis();
	    m_memberSortingFilteringItem.Visible = m_axisType != DataAxisType.SlicerAxis && !IsEmptyAxis();
	    m_dimensionSeparator.Visible = m_axisType != DataAxisType.SlicerAxis && !IsEmptyAxis();
	    m_sortingSeparator.Visible = m_axisType != DataAxisType.SlicerAxis && !IsEmptyAxis();
	    m_showAllParentsItem.Visible = m_axisType == DataAxisType.CategoryAxis;
	    m_parentsSeparator.Visible = m_axisType == DataAxisType.CategoryAxis;

	    // Drill Down is enabled when GetPrevNextLevelNames returns a previous level name, and
	    // Drill Up when it returns a next one.
	    if (m_axisType != DataAxisType.SlicerAxis && m_olapManager != null && m_memberMenu.SourceControl is DimensionButton && button.Descriptor != null)
	    {
		CubeDataSchema schema = OlapManager.GetDataSchema();
		string prevLevelUniqueName = string.Empty;
		string nextLevelUniqueName = string.Empty;
		button.Descriptor.GetPrevNextLevelNames(schema, true, ref prevLevelUniqueName, ref nextLevelUniqueName);
		m_drillDownMenuItem.Enabled = prevLevelUniqueName.Length > 0;
		m_drillUpMenuItem.Enabled = nextLevelUniqueName.Length > 0;

		// Level unique names are replaced by the level's ToString text when the schema finds the
		// level, then quoted and put into the saved format strings. For example, "Drill Up {0}"
		// with a level shown as Year gives Drill Up "Year". With no level the argument is empty.
		Level prevLevel = prevLevelUniqueName.Length == 0 ? null : schema.FindLevelByUniqueName(prevLevelUniqueName);
		Level nextLevel = nextLevelUniqueName.Length == 0 ? null : schema.FindLevelByUniqueName(nextLevelUniqueName);

		if (prevLevel != null)
		{
		    prevLevelUniqueName = prevLevel.ToString();
		}

		if (nextLevel != null)
		{
		    nextLevelUniqueName = nextLevel.ToString();
		}

		string nextLevelText = nextLevelUniqueName;
		if (nextLevelText.Length > 0)
		{
		    nextLevelText = '"' + nextLevelText + '"';
		}
		string prevLevelText = prevLevelUniqueName;
		if (prevLevelText.Length > 0)
		{
		    prevLevelText = '"' + prevLevelText + '"';
		}

		// populate drill up and down text
		m_drillUpMenuItem.Text = string.Format(m_drillUpMoveText, nextLevelText);
		m_drillDownMenuItem.Text = string.Format(m_drillDownMoveText, prevLevelText);

		// show all parent levels
		m_showAllParentsItem.Checked = button.Descriptor.ShowAllParentLevels;
	    }

	    m_memberMenu.MenuItems.Add(new MenuItem("-"));
	    m_memberMenu.MenuItems.RemoveAt(m_memberMenu.MenuItems.Count - 1);
	}

	/// <summary>
	/// Handles ControlAdded event to set the tooltips of the buttons.
	/// </summary>
	/// <param name="sender">Sender</param>
	/// <param name="e">ControlEventArgs</param>
	private void OnAxisBuilder_ControlAdded(object sender, System.Windows.Forms.ControlEventArgs e)
	{
	    // Each ImageButton added after this handler is attached gets its localized text as its
	    // tooltip.
	    ImageButton button = e.Control as ImageButton;
	    if (button != null)
	    {
		m_toolTip.SetToolTip(button, button.ToolTipTextLocalized);
	    }
	}

	/// <summary>
	/// Adjusts the layout when the control is resized.
	/// </summary>
	protected override void OnResize(EventArgs e)
	{
	    base.OnResize(e);
	    // Every resize lays the buttons out again; UpdateUILayout may change Width or Height in
	    // turn.
	    UpdateUILayout();
	}

	/// <summary>
	/// Defines the drag effect for the dragged object.
	/// </summary>
	protected override void OnDragEnter(DragEventArgs e)
	{
	    // OnDragOver runs first to place the insertion line, then the effect is reset and decided.
	    // Dimension, Level and Hierarchy are copied onto any axis. Measure and Kpi are copied
	    // except onto the slicer. An existing DimensionDescriptor is moved, except Measures onto
	    // the slicer. A NamedSet is copied except onto a slicer that disallows multiple members.
	    OnDragOver(e);
	    e.Effect = DragDropEffects.None;
	    if (OlapManager != null)
	    {
		if (e.Data.GetDataPresent(typeof(Dundas.Olap.Data.Dimension)) || e.Data.GetDataPresent(typeof(Dundas.Olap.Data.Level)) || e.Data.GetDataPresent(typeof(Dundas.Olap.Data.Hierarchy)))
		{
		    e.Effect = DragDropEffects.Copy;
		}

		if (e.Data.GetDataPresent(typeof(Dundas.Olap.Data.Measure)) && m_axisType != DataAxisType.SlicerAxis)
		{
		    e.Effect = DragDropEffects.Copy;
		}
		else if (e.Data.GetDataPresent(typeof(Dundas.Olap.Data.Kpi)) && m_axisType != DataAxisType.SlicerAxis)
		{
		    e.Effect = DragDropEffects.Copy;
		}
		else if (e.Data.GetDataPresent(typeof(Dundas.Olap.Data.DimensionDescriptor)))
		{
		    Dundas.Olap.Data.DimensionDescriptor dimensionDescriptor = (Dundas.Olap.Data.DimensionDescriptor)e.Data.GetData(typeof(Dundas.Olap.Data.DimensionDescriptor));
		    if (dimensionDescriptor.DimensionName == OlapManager.MeasuresName)
		    {
			e.Effect = AxisType != DataAxisType.SlicerAxis ? DragDropEffects.Move : DragDropEffects.None;
		    }
		    else
		    {
			e.Effect = DragDropEffects.Move;
		    }
		}

		if (e.Data.GetDataPresent(typeof(Dundas.Olap.Data.NamedSet)))
		{
		    if (m_axisType != DataAxisType.SlicerAxis || OlapManager.IsMultipleSlicerMemberSelectionAllowed())
		    {
			e.Effect = DragDropEffects.Copy;
		    }
		}
	    }
	}

	/// <summary>
	/// Processes the drop operation on to the AxisBuilder.
	/// </summary>
	/// <param name="e">Drag-and-drop event parameters used to determine if a
	/// Measure, Dimension, Level, Hierarchy, Named Set, Dimension Descriptor
	/// or a Kpi was dropped.</param>
	protected override void OnDragDrop(DragEventArgs e)
	{
	    // The drop position comes from the last OnDragOver. It is cleared, and the reversible line
	    // erased, before anything else, so no line stays on screen whatever the drop does.
	    int index = m_currentIndex;

	    m_currentIndex = -1;
	    SetCursorPosition(-1);

	    // A drop is accepted when a position was tracked or when the axis has no dimensions; in
	    // that case -1 is passed to the manager as the index.
	    bool isEmptyAxis = (OlapManager.GetAxisDescriptor(m_axisType).Dimensions.Count == 0);
	    if (OlapManager != null)
	    {
		if (index >= 0 || isEmptyAxis)
		{
		    // Add or move a dimension
		    if (e.Data.GetDataPresent(typeof(Dundas.Olap.Data.Dimension)))
		    {
			Dundas.Olap.Data.Dimension dim = (Dundas.Olap.Data.Dimension)e.Data.GetData(typeof(Dundas.Olap.Data.Dimension));
			// Onto the slicer, a dimension becomes a descriptor for its default hierarchy with
			// that hierarchy's default member. Onto other axes it becomes a descriptor for its
			// default level, named by the level's unique name or, if that is empty, by its name.
			if (m_axisType == DataAxisType.SlicerAxis)
			{
			    DimensionDescriptor descriptor = CreateDescriptorForDimension(dim, null);
			    OlapManager.AddAxisDimensionDescriptor(AxisType, descriptor, index);
			}
			else
			{
			    // get default level
			    string levelUniqueName = string.Empty;
			    Level level = dim.GetDefaultLevel();
			    if (level != null)
			    {
				levelUniqueName = (level.UniqueName.Length > 0) ? level.UniqueName : level.Name;
			    }

			    OlapManager.AddAxisDimensionDescriptor(AxisType, new DimensionDescriptor(dim.Name, levelUniqueName), index);
			}
		    }
			// Add or move a hierarchy
		    else if (e.Data.GetDataPresent(typeof(Dundas.Olap.Data.Hierarchy)))
		    {
			Dundas.Olap.Data.Hierarchy hierarchy = (Dundas.Olap.Data.Hierarchy)e.Data.GetData(typeof(Dundas.Olap.Data.Hierarchy));
			// A hierarchy without a parent dimension is ignored. Otherwise it is handled like a
			// dimension, but starting from this hierarchy.
			if (hierarchy.ParentDimension != null)
			{
			    if (m_axisType == DataAxisType.SlicerAxis)
			    {
				DimensionDescriptor descriptor = CreateDescriptorForDimension(hierarchy.ParentDimension, hierarchy);
				OlapManager.AddAxisDimensionDescriptor(AxisType, descriptor, index);
			    }
			    else
			    {
				// get default level from the hierarchy																				

				string levelUniqueName = string.Empty;
				Level level = hierarchy.GetDefaultLevel();
				if (level != null)
				{
				    levelUniqueName = (level.UniqueName.Length > 0) ? level.UniqueName : level.Name;
				}

				OlapManager.AddAxisDimensionDescriptor(AxisType, new DimensionDescriptor(hierarchy.ParentDimension.Name, levelUniqueName), index);
			    }
			}
		    }
			// Add or move a level
		    else if (e.Data.GetDataPresent(typeof(Dundas.Olap.Data.Level)))
		    {
			Dundas.Olap.Data.Level level = (Dundas.Olap.Data.Level)e.Data.GetData(typeof(Dundas.Olap.Data.Level));
			if (m_axisType == DataAxisType.SlicerAxis)
			{
			    // Onto the slicer, a level is replaced by a descriptor for its whole hierarchy,
			    // built by CreateDescriptorForDimension.
			    if (level.ParentHierarchy != null && level.ParentHierarchy.ParentDimension != null)
			    {
				DimensionDescriptor descriptor = CreateDescriptorForDimension(level.ParentHierarchy.ParentDimension, level.ParentHierarchy);
				OlapManager.AddAxisDimensionDescriptor(AxisType, descriptor, index);
			    }
			}
			else
			{
			    // Onto other axes, the level itself becomes the descriptor's level, by unique name
			    // or by name.
			    OlapManager.AddAxisDimensionDescriptor(AxisType, new DimensionDescriptor(level.ParentHierarchy.ParentDimension.Name, (level.UniqueName.Length > 0) ? level.UniqueName : level.Name), index);
			}
		    }
			// Add or move a measure
		    else if (e.Data.GetDataPresent(typeof(Dundas.Olap.Data.Measure)))
		    {
			Dundas.Olap.Data.Measure measure = (Dundas.Olap.Data.Measure)e.Data.GetData(typeof(Dundas.Olap.Data.Measure));
			// A measure becomes a Measures descriptor with one member: the measure's name and
			// unique name.
			DimensionDescriptor dimDesc = new DimensionDescriptor(OlapManager.MeasuresName);
			dimDesc.Members.Add(measure.Name, measure.UniqueName);
			OlapManager.AddAxisDimensionDescriptor(AxisType, dimDesc, index);
		    }
                    else if (e.Data.GetDataPresent(typeof(Dundas.Olap.Data.NamedSet)))
                    {
                        Dundas.Olap.Data.NamedSet namedSet = (Dundas.Olap.Data.NamedSet)e.Data.GetData(typeof(Dundas.Olap.Data.NamedSet));
                        // A named set becomes a descriptor with an empty dimension name that
                        // carries only the set's name.
                        DimensionDescriptor dimDesc = new DimensionDescriptor(string.Empty);
                        dimDesc.NamedSetName = namedSet.Name;
                        OlapManager.AddAxisDimensionDescriptor(AxisType, dimDesc, index);
                    }
			// Add or move a cube dimension descriptor
		    else if (e.Data.GetDataPresent(typeof(Dundas.Olap.Data.DimensionDescriptor)))
		    {
			Dundas.Olap.Data.DimensionDescriptor dimensionDescriptor = (Dundas.Olap.Data.DimensionDescriptor)e.Data.GetData(typeof(Dundas.Olap.Data.DimensionDescriptor));
                        // Onto the slicer, an existing descriptor is rebuilt from the schema. The
                        // hierarchy chosen is one whose levels include the descriptor's level,
                        // matched by unique name first and by name second. The break leaves only
                        // the inner loop, so a later hierarchy with a matching level replaces an
                        // earlier one.
                        if (m_axisType == DataAxisType.SlicerAxis)
                        {
                            if (dimensionDescriptor.DimensionName.Length > 0)
                            {
                                CubeDataSchema schema = OlapManager.GetDataSchema();
                                Dimension dim = schema.Dimensions.FindByName(dimensionDescriptor.DimensionName);

                                // if this is a level, get the parent hierarchy first
                                Hierarchy parenthierarchy = null;
                                if (dimensionDescriptor.LevelName.Length > 0 && dim != null)
                                {
                                    foreach (Hierarchy h in dim.Hierarchies)
                                    {
                                        foreach (Level l in h.Levels)
                                        {
                                            if (l.UniqueName == dimensionDescriptor.LevelName)
                                            {
                                                parenthierarchy = h;
                                                break;
                                            }
                                        }
                                    }

                                    // cannot find a level by unique name, try by caption name
                                    if (parenthierarchy == null)
                                    {
                                        foreach (Hierarchy h in dim.Hierarchies)
                                        {
                                            foreach (Level l in h.Levels)
                                            {
                                                if (l.Name == dimensionDescriptor.LevelName)
                                                {
                                                    parenthierarchy = h;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }

                                if (dim != null)
                                {
                                    DimensionDescriptor descriptor = CreateDescriptorForDimension(dim, parenthierarchy);
                                    OlapManager.AddAxisDimensionDescriptor(AxisType, descriptor, index);
                                }
                            }

                            // A named-set descriptor is added to the slicer unchanged.
                            if (dimensionDescriptor.IsNamedSetUsed)
                            {
                                OlapManager.AddAxisDimensionDescriptor(AxisType, dimensionDescriptor, index);
                            }
                        }
                        else
                        {
			    // A descriptor that is on the slicer, found by reference, loses its level and
			    // members before it moves. The manager then gets the same object without its
			    // slicer selection.
			    foreach (DimensionDescriptor slicerDimension in OlapManager.CurrentOlapReport.AxisDescriptorSlicer.Dimensions)
			    {
				if (ReferenceEquals(slicerDimension, dimensionDescriptor))
				{
				    dimensionDescriptor.LevelName = string.Empty;
				    dimensionDescriptor.Members.Clear();
				    break;
				}
			    }
			    OlapManager.AddAxisDimensionDescriptor(AxisType, dimensionDescriptor, index);
			}
		    }
			// Add or move a kpi
		    else if (e.Data.GetDataPresent(typeof(Dundas.Olap.Data.Kpi)))
		    {
			Dundas.Olap.Data.Kpi kpi = (Dundas.Olap.Data.Kpi)e.Data.GetData(typeof(Dundas.Olap.Data.Kpi));
			// A KPI becomes one Kpis descriptor with a member for each KPI method, using the
			// method's name and its ToString text as unique name.
			DimensionDescriptor dimDesc = new DimensionDescriptor(OlapManager.KpisName);
			foreach (KpiExpression kpiMethod in kpi.Methods)
			{
			    dimDesc.Members.Add(kpiMethod.Name, kpiMethod.ToString());
			}
			OlapManager.AddAxisDimensionDescriptor(AxisType, dimDesc, index);
		    }
		}
	    }
	}

	/// <summary>
	/// Processes empty axis and axis' level drag movement.
	/// </summary>
	/// <param name="e">Drag-and-drop event parameters.</param>
	protected override void OnDragOver(DragEventArgs e)
	{
	    // The insertion index is tracked only while the drag is allowed and the first child is a
	    // button, not the empty label. The index counts the buttons whose midpoint lies before the
	    // pointer. For example, with buttons spanning X 7–95 and 102–190, a pointer at X 120 is
	    // past the midpoint 51 but before 146, so the index is 1.
	    if (e.Effect != DragDropEffects.None && GetNonEmptyItemsCount() > 0 && Controls[0] is DimensionButton)
	    {
		Point ctrlLocation = PointToClient(new Point(e.X, e.Y));
		int i = 0;

		foreach (Control ctrl in Controls)
		{
		    if (ctrl is DimensionButton)
		    {
			if (m_isVertical ? ctrlLocation.Y < (ctrl.Top + ctrl.Height / 2) :
			   ctrlLocation.X < (ctrl.Left + ctrl.Width / 2)) break;
			i++;
		    }
		}

		// The line is redrawn only when the index changes, since each SetCursorPosition call
		// inverts pixels.
		if (i != m_currentIndex)
		{
		    SetCursorPosition(i);
		    m_currentIndex = i;
		}
	    }
	}

	/// <summary>
	/// Processes the end of dragging over the control canvas.
	/// </summary>
	protected override void OnDragLeave(EventArgs e)
	{
	    // Leaving the control clears the position and erases the line, so a later drop without a
	    // new drag-over is ignored on a non-empty axis.
	    m_currentIndex = -1;
	    SetCursorPosition(-1);
	}

	/// <summary>
	/// Creates a descriptor for a specific dimension.
	/// </summary>
	/// <param name="dimension">Dimension whose default level is added to the axis.</param>
	/// <param name="hier">Hierarchy to use, or null for the default hierarchy.</param>
	private DimensionDescriptor CreateDescriptorForDimension(Dimension dimension, Hierarchy hier)
	{
	    // Uses the given hierarchy, or the dimension's default one. Its first Regular level is
	    // taken, or the default level when none is Regular. If the hierarchy names a default
	    // member found among that level's members, the member is added as the descriptor's only
	    // member.
	    string defaultMemberValue = string.Empty;
	    Level level = null;

	    Hierarchy hierarchy = hier;
	    if (hierarchy == null)
		hierarchy = dimension.GetDefaultHierarchy();

	    if (hierarchy != null)
	    {
		level = hierarchy.GetDefaultLevel();
		foreach (Level hierarchyLevel in hierarchy.Levels)
		{
		    if (hierarchyLevel.LevelType == LevelType.Regular)
		    {
			level = hierarchyLevel;
			break;
		    }
		}
	    }

	    string levelUniqueName = string.Empty;
	    if (level != null)
	    {
		levelUniqueName = (level.UniqueName.Length > 0) ? level.UniqueName : level.Name;
	    }
	    string defaultMemberUniqueName = string.Empty;

	    if (hierarchy != null && hierarchy.DefaultMemberUniqueName.Length > 0)
	    {
		defaultMemberUniqueName = hierarchy.DefaultMemberUniqueName;
		if (level != null)
		{
		    Dundas.Olap.Data.CubeDataSchema dimensionCache = OlapManager.GetDataSchema();

		    foreach (Member memberItem in level.Members)
		    {
			if (memberItem.UniqueName == defaultMemberUniqueName)
			{
			    defaultMemberValue = memberItem.Name;
			    break;
			}
		    }
		}
	    }

	    DimensionDescriptor descr = new DimensionDescriptor(dimension.Name, levelUniqueName);
	    if (defaultMemberValue.Length > 0)
	    {
		descr.Members.Add(defaultMemberValue, defaultMemberUniqueName);
	    }

	    return descr;
	}

	/// <summary>
	/// Updates the move cursor position.
	/// </summary>
	/// <param name="cursorPosition">New cursor position</param>
	private void SetCursorPosition(int cursorPosition)
	{
	    // The previous line is erased by drawing it again at the stored screen points. Point.Empty
	    // marks that no line is on screen.
	    if (!m_moveCursorLocation.IsEmpty)
	    {
		DrawLinePointer(m_moveCursorLocation, m_moveCursorSize);
		m_moveCursorLocation = Point.Empty;
		m_moveCursorSize = Point.Empty;
	    }
	    if (cursorPosition >= 0)
	    {
		// Positions are read from Controls[index], which relies on the buttons holding the first
		// child indexes. An index past the last button puts the line just after it. For example,
		// horizontally before a button at Left 102 with 7-pixel spacing, the line is at 102 - 3 -
		// 2 = 97.
		int itemCount = GetNonEmptyItemsCount();
		if (m_isVertical)
		{
		    m_moveCursorLocation.Y = m_menuControlSpacing.Height / 2;
		    m_moveCursorLocation.X = 0;
		    if (cursorPosition < itemCount)
		    {
			m_moveCursorLocation.Y = Controls[cursorPosition].Top - m_menuControlSpacing.Height / 2 - 2;
		    }
		    else
		    { // below the last control
			m_moveCursorLocation.Y = Controls[itemCount - 1].Bottom + m_menuControlSpacing.Height / 2 - 1;
		    }
		    // move cursor similar to location
		    m_moveCursorSize.Y = m_moveCursorLocation.Y;
		    m_moveCursorSize.X = Width;
		}
		else
		{
		    m_moveCursorLocation.X = m_menuControlSpacing.Width / 2;
		    m_moveCursorLocation.Y = 0;
		    if (cursorPosition < itemCount)
		    {
			m_moveCursorLocation.X = Controls[cursorPosition].Left - m_menuControlSpacing.Width / 2 - 2;
		    }
		    else
		    { // after the last control
			m_moveCursorLocation.X = Controls[itemCount - 1].Right + m_menuControlSpacing.Width / 2 - 1;
		    }
		    // move cursor similar to location
		    m_moveCursorSize.X = m_moveCursorLocation.X;
		    m_moveCursorSize.Y = this.Height;
		}

		// DrawReversibleLine works in screen coordinates, so both points are converted. They are
		// stored in that form for the erase.
		m_moveCursorLocation = PointToScreen(m_moveCursorLocation);
		m_moveCursorSize = PointToScreen(m_moveCursorSize);
		DrawLinePointer(m_moveCursorLocation, m_moveCursorSize);
	    }
	}

        /// <summary>
        /// Draws a line pointer at the specified location.
        /// </summary>
        /// <param name="from">Start coordinates</param>
        /// <param name="to">End coordinates</param>
	private void DrawLinePointer(Point from, Point to)
	{
	    // Draws a two-pixel line between the points, plus two-pixel caps across it at both ends,
	    // forming an I-shaped marker. Calling it again with the same points erases it.
	    int cursorSize = 2;

	    if (m_isVertical)
	    {
		Point startPoint = new Point(from.X, from.Y);
		Point endPoint = new Point(to.X, to.Y);
		ControlPaint.DrawReversibleLine(startPoint, endPoint, BackColor);

		startPoint = new Point(from.X, from.Y + 1);
		endPoint = new Point(to.X, to.Y + 1);
		ControlPaint.DrawReversibleLine(startPoint, endPoint, BackColor);

		startPoint = new Point(from.X - 1, from.Y - cursorSize);
		endPoint = new Point(from.X - 1, to.Y + cursorSize + 2);
		ControlPaint.DrawReversibleLine(startPoint, endPoint, BackColor);

		startPoint = new Point(from.X - 2, from.Y - cursorSize);
		endPoint = new Point(from.X - 2, to.Y + cursorSize + 2);
		ControlPaint.DrawReversibleLine(startPoint, endPoint, BackColor);

		startPoint = new Point(to.X, from.Y - cursorSize);
		endPoint = new Point(to.X, to.Y + cursorSize + 2);
		ControlPaint.DrawReversibleLine(startPoint, endPoint, BackColor);

		startPoint = new Point(to.X + 1, from.Y - cursorSize);
		endPoint = new Point(to.X + 1, to.Y + cursorSize + 2);
		ControlPaint.DrawReversibleLine(startPoint, endPoint, BackColor);
	    }
	    else
	    {
		Point startPoint = new Point(from.X, from.Y);
		Point endPoint = new Point(to.X, to.Y);
		ControlPaint.DrawReversibleLine(startPoint, endPoint, BackColor);

		startPoint = new Point(from.X + 1, from.Y);
		endPoint = new Point(to.X + 1, to.Y);
		ControlPaint.DrawReversibleLine(startPoint, endPoint, BackColor);

		startPoint = new Point(from.X - cursorSize, from.Y - 1);
		endPoint = new Point(to.X + cursorSize + 2, from.Y - 1);
		ControlPaint.DrawReversibleLine(startPoint, endPoint, BackColor);

		startPoint = new Point(from.X - cursorSize, from.Y - 2);
		endPoint = new Point(to.X + cursorSize + 2, from.Y - 2);
		ControlPaint.DrawReversibleLine(startPoint, endPoint, BackColor);

		startPoint = new Point(from.X - cursorSize, to.Y);
		endPoint = new Point(to.X + cursorSize + 2, to.Y);
		ControlPaint.DrawReversibleLine(startPoint, endPoint, BackColor);

		startPoint = new Point(from.X - cursorSize, to.Y + 1);
		endPoint = new Point(to.X + cursorSize + 2, to.Y + 1);
		ControlPaint.DrawReversibleLine(startPoint, endPoint, BackColor);
	    }
	}

        #endregion

	#region ILocalizableControl Members

	public Dundas.Olap.Manager.LocalizationParams Parameters
	{
	    // Parameter object required by the localizable-control interface; always the same
	    // instance, created with the field.
	    get { return _localizationParams; }
	}

	public void SaveLocalization(XmlElement dialogs)
	{
	    // Saves this control's texts first. It then creates a sorting and filtering editor and a
	    // member editor only to load their current localization and save it into the same XML
	    // element.
	    OlapManager.LocalizationManager.SaveControl(dialogs, this);

	    SortingAndFilteringEditor editor = new SortingAndFilteringEditor();
	    OlapManager.LocalizationManager.LoadControl<SortingAndFilteringEditor>(editor);
	    OlapManager.LocalizationManager.SaveControl(dialogs, editor);

	    DimensionMembersEditor dme = new DimensionMembersEditor();
	    OlapManager.LocalizationManager.LoadControl<DimensionMembersEditor>(dme);
	    OlapManager.LocalizationManager.SaveControl(dialogs, dme);
	}

	public void OnLocalized(object sender, EventArgs e)
	{
	    // Each drill format string is replaced by the translated text of the entry whose Value
	    // equals it, compared case-sensitively in the invariant culture. This matches because the
	    // entries were collected from the same designer texts the formats were copied from.
	    foreach (LocalizationInfo info in this.Items)
	    {
		if (String.Compare(m_drillDownMoveText, info.Value, false, System.Globalization.CultureInfo.InvariantCulture) == 0)
		{
		    m_drillDownMoveText = info.Text;
		}
		else if (string.Compare(m_drillUpMoveText, info.Value, false, System.Globalization.CultureInfo.InvariantCulture) == 0)
		{
		    m_drillUpMoveText = info.Text;
		}
	    }

	    // Applies the collected entries to the items of both menus.
	    MenuOrganizer.LocalizeMenuItems(_localizableItems, this.m_dimensionMenu.MenuItems);
	    MenuOrganizer.LocalizeMenuItems(_localizableItems, this.m_memberMenu.MenuItems);
	}
	#endregion
    }
    #endregion
}
