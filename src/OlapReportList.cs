/*
 * Displays the report collection of an OlapManager in a single-column ListView. Users can add,
 * delete, rename, revert, save and load reports from a toolbar of ImageButtons or from a matching
 * context menu. Assigning OlapManager subscribes to its OlapReportsChanged event, and each
 * notification rebuilds the list through FillReportList, except the one notification right after
 * an in-place rename, which suppressListPopulating skips. Selecting an item makes its report the
 * manager's current report, while lastReportName and selectedIndex carry the selection between
 * handlers and across refills. The Allow* and ShowToolbar flags feed UpdateUIState, which hides
 * buttons and menu items and packs the remaining buttons from the left.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Drawing;
using System.Resources;
using Dundas.Olap;
using Dundas.Olap.Manager;
using System.Xml;

namespace Dundas.Olap.WinUIControls
{
    /// <summary>
    /// Report list from OLAP Manager. This control can optionally display a toolbar on top of the report list, which allows to create a new report, rename a report, etc.
    /// </summary>
    [ToolboxBitmap(typeof(OlapReportList), "OLAP-ReportList.ico")]
    [Description("Dundas OLAP Report List UI control.")]
    public class OlapReportList : UserControl, ILocalizableControl
    {
        /// <summary>
        /// Source of the report collection; while null the control stays disabled, and every
        /// handler checks it before touching reports.
        /// </summary>
        private OlapManager olapManager = null;
        /// <summary>
        /// One-shot flag: when set, the next OlapReportsChanged notification is consumed without
        /// rebuilding the list, then the flag clears itself.
        /// </summary>
        private bool suppressListPopulating = false;

        /// <summary>
        /// Gets or sets the Olap Manager object.
        /// </summary>
        [DefaultValue(null)]
        [Description("Gets or sets the Olap Manager object.")]
        public virtual OlapManager OlapManager
        {
            get
            {
                return olapManager;
            }
            set
            {
                // Reassigning the same manager does nothing, so it is never subscribed twice or
                // refilled needlessly.
                if (olapManager != value)
                {
                    if (olapManager != null)
                    {
                        // The old manager is unsubscribed first so its later report changes no
                        // longer refill this list.
                        olapManager.OlapReportsChanged -= new OlapManager.OlapReportsChangedEventHandler(ManagerReportListChanged);
                    }
                    olapManager = value;
                    if (olapManager != null)
                    {
                        olapManager.OlapReportsChanged += new OlapManager.OlapReportsChangedEventHandler(ManagerReportListChanged);
                        this.Enabled = true;
                        // Fills the list right away, since the manager may already hold reports
                        // and no change event will report them.
                        FillReportList();
                        olapManager.LocalizationManager.RegisterLocalizableControl(this);
                    }
                    else
                    {
                        // With no manager the whole control, list and toolbar included, is
                        // disabled rather than cleared, so stale items may still show.
                        this.Enabled = false;
                    }
                }
            }
        }

        private bool allowReportSaving = true;

        /// <summary>
        /// Gets or sets a flag that indicates if a report can be saved to file from the control UI.
        /// </summary>
        [DefaultValue(true)]
        [Description("Gets or sets a flag that indicates if a report can be saved to file from the control UI.")]
        public bool AllowReportSaving
        {
            get
            {
                return allowReportSaving;
            }
            set
            {
                // Each Allow* setter reruns UpdateUIState only on a real change, because that
                // method shifts the list view and relayouts the toolbar.
                if (allowReportSaving != value)
                {
                    allowReportSaving = value;
                    UpdateUIState();
                }
            }
        }

        private bool allowReportLoading = true;

        /// <summary>
        /// Gets or sets a flag that indicates if a report can be loaded from a file from the control UI.
        /// </summary>
        [DefaultValue(true)]
        [Description("Gets or sets a flag that indicates if a report can be loaded from a file from the control UI.")]
        public bool AllowReportLoading
        {
            get
            {
                return allowReportLoading;
            }
            set
            {
                if (allowReportLoading != value)
                {
                    allowReportLoading = value;
                    UpdateUIState();
                }
            }
        }

        private bool allowReportAdding = true;

        /// <summary>
        /// Gets or sets a flag that indicates if a report can be added from the control UI.
        /// </summary>
        [DefaultValue(true)]
        [Description("Gets or sets a flag that indicates if a report can be added from the control UI.")]
        public bool AllowReportAdding
        {
            get
            {
                return allowReportAdding;
            }
            set
            {
                if (allowReportAdding != value)
                {
                    allowReportAdding = value;
                    UpdateUIState();
                }
            }
        }

        private bool allowReportRemoving = true;

        /// <summary>
        /// Gets or sets a flag that indicates if a report can be deleted from the control UI.
        /// </summary>
        [DefaultValue(true)]
        [Description("Gets or sets a flag that indicates if a report can be deleted from the control UI.")]
        public bool AllowReportRemoving
        {
            get
            {
                return allowReportRemoving;
            }
            set
            {
                if (allowReportRemoving != value)
                {
                    allowReportRemoving = value;
                    UpdateUIState();
                }
            }
        }

        private bool allowReportRenaming = true;

        /// <summary>
        /// Gets or sets a flag that indicates if a report can be renamed from the control UI.
        /// </summary>
        [Description("Gets or sets a flag that indicates if a report can be renamed from the control UI.")]
        [DefaultValue(true)]
        public bool AllowReportRenaming
        {
            get
            {
                return allowReportRenaming;
            }
            set
            {
                if (allowReportRenaming != value)
                {
                    allowReportRenaming = value;
                    UpdateUIState();
                }
            }
        }

        private bool allowReportReverting = true;

        /// <summary>
        /// Gets or sets a flag that indicates if a report can be reverted to original from the control UI.
        /// </summary>
        [DefaultValue(true)]
        [Description("Gets or sets a flag that indicates if a report can be reverted to original from the control UI.")]
        public bool AllowReportReverting
        {
            get
            {
                return allowReportReverting;
            }
            set
            {
                if (allowReportReverting != value)
                {
                    allowReportReverting = value;
                    UpdateUIState();
                }
            }
        }

        private bool showToolbar = true;
        /// <summary>
        /// Gets or sets a flag that indicates if a toolbar with report list manipulation buttons should be shown on top of the report list.
        /// </summary>
        [DefaultValue(true)]
        [Description("Gets or sets a flag that indicates if a toolbar with report list manipulation buttons should be shown on top of the report list.")]
        public bool ShowToolbar
        {
            get
            {
                return showToolbar;
            }
            set
            {
                if (showToolbar != value)
                {
                    showToolbar = value;
                    // Hiding the toolbar moves the list view to the top and grows it by the
                    // toolbar height; UpdateUIState handles the geometry.
                    UpdateUIState();
                }
            }
        }

        private string text;

        /// <summary>
        /// Gets or sets the text of the control.
        /// </summary>
        public new string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
            }
        }

        /// <summary>
        /// Name of the report the user last selected; empty means none. Mouse reselection,
        /// label-edit rollback and the guard against re-setting the current report all read it.
        /// </summary>
        private string lastReportName = string.Empty;
        private System.Windows.Forms.ListView listView;
        private System.Windows.Forms.ColumnHeader columnHeader;
        private ImageButton buttonAddReport;
        private ImageButton buttonRemoveReport;
        private ImageButton buttonRenameReport;
        private ImageButton buttonRevertReport;
        private MenuOrganizer menuOrganizer = new MenuOrganizer();
        private System.Windows.Forms.ContextMenu contextMenu;
        private System.Windows.Forms.MenuItem cmiAddNewReport;
        private System.Windows.Forms.MenuItem cmiDeleteReport;
        private System.Windows.Forms.MenuItem cmiRevertToOriginalReport;
        private System.Windows.Forms.MenuItem cmiRenameReport;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.ImageList imageList;
        /// <summary>
        /// Item found on a mouse-down in empty space, reselected on the following mouse-up and then
        /// cleared.
        /// </summary>
        private ListViewItem itemToReselect = null;
        /// <summary>
        /// Row to select on the next FillReportList; -1 means select the row whose name matches the
        /// manager's current report instead. Add and delete set it, and FillReportList resets it
        /// after use.
        /// </summary>
        private int selectedIndex = -1;
        private ImageButton buttonSaveReport;
        private ImageButton buttonLoadReport;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
        private System.Windows.Forms.OpenFileDialog loadFileDialog;
        private System.Windows.Forms.MenuItem cmiSeparator;
        private System.Windows.Forms.MenuItem cmiSaveReportsToFile;
        private System.Windows.Forms.MenuItem cmiLoadReportsMerge;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Menu texts gathered in the constructor and handed to the localization manager through
        /// the Items property.
        /// </summary>
        private List<LocalizationInfo> items = new List<LocalizationInfo>();

        /// <summary>
        /// Initializes a new instance of the OlapReportList class.
        /// </summary>
        public OlapReportList()
            : base()
        {
            InitializeComponent();
            // Wires the context menu to the organizer's image list. Menu items 0 to 3 get images 0
            // to 3 of the same list the toolbar buttons use.
            menuOrganizer.Attach(this.contextMenu);
            menuOrganizer.ImageList = this.imageList;
            menuOrganizer.SetImageIndex(this.cmiAddNewReport, 0);
            menuOrganizer.SetImageIndex(this.cmiDeleteReport, 1);
            menuOrganizer.SetImageIndex(this.cmiRevertToOriginalReport, 2);
            menuOrganizer.SetImageIndex(this.cmiRenameReport, 3);
            // Records the default menu texts now, before any localization, so OnLocalized can
            // later map them to translated texts.
            MenuOrganizer.CollectMenuItemText(items, this.contextMenu.MenuItems);
        }

        /// <summary>
        /// Releases the unmanaged resources used by the UserControl and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // Detaching from the manager's event removes the manager's reference to this control
            // through the delegate, so a disposed control is no longer called back.
            if (olapManager != null)
            {
                olapManager.OlapReportsChanged -= new OlapManager.OlapReportsChangedEventHandler(ManagerReportListChanged);
                olapManager = null;
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OlapReportList));
            this.listView = new System.Windows.Forms.ListView();
            this.columnHeader = new System.Windows.Forms.ColumnHeader();
            this.contextMenu = new System.Windows.Forms.ContextMenu();
            this.cmiAddNewReport = new System.Windows.Forms.MenuItem();
            this.cmiDeleteReport = new System.Windows.Forms.MenuItem();
            this.cmiRevertToOriginalReport = new System.Windows.Forms.MenuItem();
            this.cmiRenameReport = new System.Windows.Forms.MenuItem();
            this.cmiSeparator = new System.Windows.Forms.MenuItem();
            this.cmiSaveReportsToFile = new System.Windows.Forms.MenuItem();
            this.cmiLoadReportsMerge = new System.Windows.Forms.MenuItem();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.loadFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.buttonLoadReport = new ImageButton();
            this.buttonSaveReport = new ImageButton();
            this.buttonRenameReport = new ImageButton();
            this.buttonRevertReport = new ImageButton();
            this.buttonRemoveReport = new ImageButton();
            this.buttonAddReport = new ImageButton();
            this.SuspendLayout();
            // 
            // listView
            // 
            this.listView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader});
            this.listView.ContextMenu = this.contextMenu;
            this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listView.HideSelection = false;
            this.listView.LabelEdit = true;
            this.listView.Location = new System.Drawing.Point(0, 24);
            this.listView.MultiSelect = false;
            this.listView.Name = "listView";
            this.listView.Size = new System.Drawing.Size(264, 192);
            this.listView.TabIndex = 0;
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.View = System.Windows.Forms.View.Details;
            this.listView.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.listView_AfterLabelEdit);
            this.listView.SelectedIndexChanged += new System.EventHandler(this.listView_SelectedIndexChanged);
            this.listView.SizeChanged += new EventHandler(listView_SizeChanged);
            this.listView.MouseUp += new MouseEventHandler(listView_MouseUp);
            this.listView.MouseDown += new MouseEventHandler(listView_MouseDown);
            this.listView.BeforeLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.listView_BeforeLabelEdit);
            // 
            // columnHeader
            // 
            this.columnHeader.Width = 100;
            // 
            // contextMenu
            // 
            this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.cmiAddNewReport,
            this.cmiDeleteReport,
            this.cmiRevertToOriginalReport,
            this.cmiRenameReport,
            this.cmiSeparator,
            this.cmiSaveReportsToFile,
            this.cmiLoadReportsMerge});
            this.contextMenu.Popup += new System.EventHandler(this.contextMenu_Popup);
            // 
            // cmiAddNewReport
            // 
            this.cmiAddNewReport.Index = 0;
            this.cmiAddNewReport.Text = "Add New Report";
            this.cmiAddNewReport.Click += new System.EventHandler(this.cmiAddNewReportToList_Click);
            // 
            // cmiDeleteReport
            // 
            this.cmiDeleteReport.Index = 1;
            this.cmiDeleteReport.Text = "Delete Report";
            this.cmiDeleteReport.Click += new System.EventHandler(this.cmiRemoveReport_Click);
            // 
            // cmiRevertToOriginalReport
            // 
            this.cmiRevertToOriginalReport.Index = 2;
            this.cmiRevertToOriginalReport.Text = "Revert To Original Report";
            this.cmiRevertToOriginalReport.Click += new System.EventHandler(this.cmiRevertToOriginalReportList_Click);
            // 
            // cmiRenameReport
            // 
            this.cmiRenameReport.Index = 3;
            this.cmiRenameReport.Text = "Rename Report";
            this.cmiRenameReport.Click += new System.EventHandler(this.cmiRenameReportList_Click);
            // 
            // cmiSeparator
            // 
            this.cmiSeparator.Index = 4;
            this.cmiSeparator.Text = "-";
            // 
            // cmiSaveReportsToFile
            // 
            this.cmiSaveReportsToFile.Index = 5;
            this.cmiSaveReportsToFile.Text = "Save Reports To File...";
            this.cmiSaveReportsToFile.Click += new System.EventHandler(this.cmiSaveReportsToFile_Click);
            // 
            // cmiLoadReportsMerge
            // 
            this.cmiLoadReportsMerge.Index = 6;
            this.cmiLoadReportsMerge.Text = "Load Reports From File and Merge...";
            this.cmiLoadReportsMerge.Click += new System.EventHandler(this.cmiLoadReportsMerge_Click);
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Red;
            this.imageList.Images.SetKeyName(0, "Image1.png");
            this.imageList.Images.SetKeyName(1, "Image2.png");
            this.imageList.Images.SetKeyName(2, "Image3.png");
            this.imageList.Images.SetKeyName(3, "Image4.png");
            this.imageList.Images.SetKeyName(4, "Image5.png");
            this.imageList.Images.SetKeyName(5, "Image6.png");
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.DefaultExt = "xml";
            this.saveFileDialog.FileName = "olapReports.xml";
            this.saveFileDialog.Filter = "Xml files (*.xml)|*.xml|All files (*.*)|*.*";
            this.saveFileDialog.Title = "Save Report to file";
            // 
            // loadFileDialog
            // 
            this.loadFileDialog.DefaultExt = "xml";
            this.loadFileDialog.Filter = "Xml files (*.xml)|*.xml|All files (*.*)|*.*";
            this.loadFileDialog.Title = "Load report from file";
            // 
            // buttonLoadReport
            // 
            this.buttonLoadReport.ImageIndex = 1;
            this.buttonLoadReport.ImageList = this.imageList;
            this.buttonLoadReport.Location = new System.Drawing.Point(130, 3);
            this.buttonLoadReport.Name = "buttonLoadReport";
            this.buttonLoadReport.Size = new System.Drawing.Size(20, 20);
            this.buttonLoadReport.TabIndex = 6;
            this.buttonLoadReport.Text = "Load";
            this.toolTip.SetToolTip(this.buttonLoadReport, "Load Report From File"); this.buttonLoadReport.ToolTipText = "Load Report From File";
            this.buttonLoadReport.UseVisualStyleBackColor = true;
            this.buttonLoadReport.Click += new System.EventHandler(this.cmiLoadReportsMerge_Click);
            // 
            // buttonSaveReport
            // 
            this.buttonSaveReport.ImageIndex = 0;
            this.buttonSaveReport.ImageList = this.imageList;
            this.buttonSaveReport.Location = new System.Drawing.Point(104, 3);
            this.buttonSaveReport.Name = "buttonSaveReport";
            this.buttonSaveReport.Size = new System.Drawing.Size(20, 20);
            this.buttonSaveReport.TabIndex = 5;
            this.buttonSaveReport.Text = "Save";
            this.toolTip.SetToolTip(this.buttonSaveReport, "Save Report To File"); this.buttonSaveReport.ToolTipText = "Save Report To File";
            this.buttonSaveReport.UseVisualStyleBackColor = true;
            this.buttonSaveReport.Click += new System.EventHandler(this.cmiSaveReportsToFile_Click);
            // 
            // buttonRenameReport
            // 
            this.buttonRenameReport.Enabled = false;
            this.buttonRenameReport.ImageIndex = 2;
            this.buttonRenameReport.ImageList = this.imageList;
            this.buttonRenameReport.Location = new System.Drawing.Point(78, 3);
            this.buttonRenameReport.Name = "buttonRenameReport";
            this.buttonRenameReport.Size = new System.Drawing.Size(20, 20);
            this.buttonRenameReport.TabIndex = 4;
            this.buttonRenameReport.Text = "Rename";
            this.toolTip.SetToolTip(this.buttonRenameReport, "Rename Report"); this.buttonRenameReport.ToolTipText = "Rename Report";
            this.buttonRenameReport.Click += new System.EventHandler(this.cmiRenameReport_Click);
            // 
            // buttonRevertReport
            // 
            this.buttonRevertReport.ImageIndex = 3;
            this.buttonRevertReport.ImageList = this.imageList;
            this.buttonRevertReport.Location = new System.Drawing.Point(53, 3);
            this.buttonRevertReport.Name = "buttonRevertReport";
            this.buttonRevertReport.Size = new System.Drawing.Size(20, 20);
            this.buttonRevertReport.TabIndex = 3;
            this.buttonRevertReport.Text = "Revert";
            this.toolTip.SetToolTip(this.buttonRevertReport, "Revert To Original Report"); this.buttonRevertReport.ToolTipText = "Revert To Original Report";
            this.buttonRevertReport.Click += new System.EventHandler(this.cmiRevertToOriginalReport_Click);
            // 
            // buttonRemoveReport
            // 
            this.buttonRemoveReport.Enabled = false;
            this.buttonRemoveReport.ImageIndex = 5;
            this.buttonRemoveReport.ImageList = this.imageList;
            this.buttonRemoveReport.Location = new System.Drawing.Point(28, 3);
            this.buttonRemoveReport.Name = "buttonRemoveReport";
            this.buttonRemoveReport.Size = new System.Drawing.Size(20, 20);
            this.buttonRemoveReport.TabIndex = 2;
            this.buttonRemoveReport.Text = "Delete";
            this.toolTip.SetToolTip(this.buttonRemoveReport, "Delete Report"); this.buttonRemoveReport.ToolTipText = "Delete Report";
            this.buttonRemoveReport.Click += new System.EventHandler(this.cmiDeleteReport_Click);
            // 
            // buttonAddReport
            // 
            this.buttonAddReport.ImageIndex = 4;
            this.buttonAddReport.ImageList = this.imageList;
            this.buttonAddReport.Location = new System.Drawing.Point(3, 3);
            this.buttonAddReport.Name = "buttonAddReport";
            this.buttonAddReport.Size = new System.Drawing.Size(20, 20);
            this.buttonAddReport.TabIndex = 1;
            this.buttonAddReport.Text = "Add";
            this.toolTip.SetToolTip(this.buttonAddReport, "Add New Report"); this.buttonAddReport.ToolTipText = "Add New Report";
            this.buttonAddReport.Click += new System.EventHandler(this.cmiAddNewReport_Click);
            // 
            // OlapReportList
            // 
            this.Controls.Add(this.buttonLoadReport);
            this.Controls.Add(this.buttonSaveReport);
            this.Controls.Add(this.buttonRenameReport);
            this.Controls.Add(this.buttonRevertReport);
            this.Controls.Add(this.buttonRemoveReport);
            this.Controls.Add(this.buttonAddReport);
            this.Controls.Add(this.listView);
            this.Name = "OlapReportList";
            this.Size = new System.Drawing.Size(264, 216);
            this.MouseDown += new MouseEventHandler(listView_MouseDown);
            this.MouseUp += new MouseEventHandler(listView_MouseUp);
            this.ResumeLayout(false);
        }

        #endregion

        private void ManagerReportListChanged(object sender, EventArgs e)
        {
            // Skipping the refill after a rename keeps the edited item and its selection in place;
            // the flag is consumed so the following change refills normally.
            if (suppressListPopulating)
            {
                suppressListPopulating = false;
            }
            else
            {
                FillReportList();
            }
        }

        private void listView_SizeChanged(object sender, EventArgs e)
        {
            // Keeps the single header-less column as wide as the client area, so long report names
            // use the full width.
            columnHeader.Width = listView.ClientSize.Width;
        }

        private void listView_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.OlapManager != null && this.listView.SelectedItems.Count > 0)
            {
                OlapReport report = this.listView.SelectedItems[0].Tag as OlapReport;
                // Comparing with lastReportName avoids re-setting the current report when the same
                // report is reselected, for example by listView_MouseUp or a refill.
                if (report != null && report.Name != this.lastReportName)
                {
                    this.lastReportName = report.Name;
                    // The current report is switched only when a data provider exists and the
                    // report differs; otherwise only lastReportName changes.
                    if (this.OlapManager.DataProvider != null && this.OlapManager.CurrentOlapReport != report)
                    {
                        this.OlapManager.SetCurrentOlapReport(report);
                    }
                }
            }
            UpdateButtonState();
            // Focus returns to the list after every selection change so keyboard navigation
            // continues there, even after a toolbar click.
            this.listView.Focus();
        }

        private void listView_MouseDown(object sender, MouseEventArgs e)
        {
            ListViewItem item = listView.GetItemAt(e.X, e.Y);
            // A click on empty space clears the ListView selection; remembering the item whose
            // report matches lastReportName lets listView_MouseUp restore it.
            if (item == null && this.lastReportName.Length > 0)
            {
                // selecting nothing or empty space should select previously selected item
                foreach (ListViewItem item2 in this.listView.Items)
                {
                    if (item2.Tag is OlapReport && ((OlapReport)item2.Tag).Name == this.lastReportName)
                    {
                        this.itemToReselect = item2;
                        break;
                    }
                }
            }
        }

        private void listView_MouseUp(object sender, MouseEventArgs e)
        {
            // Restoring the selection on mouse-up, after the ListView has cleared it, triggers
            // listView_SelectedIndexChanged again, and the name guard there keeps the current
            // report unchanged.
            if (this.itemToReselect != null)
            {
                this.itemToReselect.Selected = true;
                this.itemToReselect = null;
            }
        }

        private void cmiAddNewReport_Click(object sender, EventArgs e)
        {
            if (olapManager != null)
            {
                OlapReport report = null;
                // A configured template is cloned so the new report starts from its settings; the
                // cleared name leaves naming to the report itself or to a later rename.
                if (this.olapManager.NewOlapReportTemplate != null)
                {
                    report = this.olapManager.NewOlapReportTemplate.Clone();
                    report.Name = string.Empty;
                }
                else
                {
                    report = new OlapReport();
                }
                // Points selectedIndex at the row the new report will take. With 3 items it
                // becomes 3, so the refill after Add selects the fourth, new row instead of the
                // current report.
                selectedIndex = this.listView.Items.Count;
                this.olapManager.OlapReports.Add(report);
            }
        }

        private void cmiDeleteReport_Click(object sender, EventArgs e)
        {
            OlapReport report = GetSelectedReport();
            if (report != null && !report.ReadOnly)
            {

                // The last remaining report cannot be deleted; the user sees a localized message
                // and nothing changes.
                if (this.olapManager.OlapReports.Count == 1)
                {
                    MessageBox.Show(this, olapManager.ReplaceLocalizationKeywords(olapManager.Messages.OneReportErrorMessage, report), olapManager.ReplaceLocalizationKeywords(olapManager.Messages.MessageBoxTitle, report), MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                    return;
                }
                if (MessageBox.Show(this, olapManager.ReplaceLocalizationKeywords(olapManager.Messages.DeleteReportMessage, report), olapManager.ReplaceLocalizationKeywords(olapManager.Messages.MessageBoxTitle, report), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    this.lastReportName = string.Empty;
                    // Aims the next refill at the row above the deleted one. Deleting row 2 gives
                    // selectedIndex 1. Deleting row 0 gives -1, so the refill falls back to the
                    // current report's name or to row 0.
                    this.selectedIndex = this.listView.SelectedIndices[0] - 1;
                    this.olapManager.OlapReports.Remove(report);
                    // Only reachable if Remove leaves the collection empty; the current report is
                    // then replaced with a fresh, empty OlapReport.
                    if (this.olapManager.OlapReports.Count == 0)
                    {
                        // change reference to the current report, so that the dialogs don't keep the old ones
                        this.lastReportName = string.Empty;
                        olapManager.SetCurrentOlapReport(new OlapReport());
                    }
                }
            }
            this.listView.Focus();
        }

        private void cmiRevertToOriginalReport_Click(object sender, EventArgs e)
        {
            if (this.OlapManager != null)
            {
                // Reverts the manager's current report, not the selected item; the manager decides
                // what original means.
                this.OlapManager.RevertToOriginalReport();
            }
        }

        private void cmiRenameReport_Click(object sender, EventArgs e)
        {
            if (this.olapManager != null && this.listView.SelectedItems.Count > 0)
            {
                this.listView.SelectedItems[0].BeginEdit();
            }
        }

        private void listView_BeforeLabelEdit(object sender, LabelEditEventArgs e)
        {
            // Read-only reports cannot be renamed in place. Together with the disabled rename
            // button and menu item, this covers all ways of starting an edit.
            if (listView.Items[e.Item].Tag is OlapReport && ((OlapReport)listView.Items[e.Item].Tag).ReadOnly)
            {
                // cancel edit if report is read only
                e.CancelEdit = true;
            }
        }

        private void listView_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            if (listView.Items[e.Item].Tag is OlapReport)
            {
                // An empty label, or null when the user cancels the edit, falls to the else branch
                // and restores the previous text.
                if (e.Label != null && e.Label.Length > 0)
                {
                    bool nameExists = false;
                    // Compares against every other report by position. This relies on
                    // FillReportList adding items in the same order as OlapReports, so index
                    // e.Item in the list is the same report in the collection.
                    for (int i = 0; i < this.olapManager.OlapReports.Count; i++)
                    {
                        if (i != e.Item && e.Label == this.olapManager.OlapReports[i].Name)
                        {
                            nameExists = true;
                            break;
                        }
                    }

                    if (nameExists)
                    {
                        this.OlapManager.OnErrorDetected(new InvalidOperationException("Report with name " + e.Label + " already exists. Please rename to a unique name!"));
                        // The duplicate is rejected through the manager's error event, and the
                        // label editor reopens on the selected item so the user can enter another
                        // name.
                        e.CancelEdit = true;
                        this.listView.SelectedItems[0].BeginEdit();
                    }
                    else
                    {
                        // Keeps lastReportName in step with the renamed report, so mouse
                        // reselection and later rollbacks find it under its new name.
                        if (this.lastReportName.Length > 0 && ((OlapReport)listView.Items[e.Item].Tag).Name == this.lastReportName)
                        {
                            this.lastReportName = e.Label;
                        }
                        ((OlapReport)listView.Items[e.Item].Tag).Name = e.Label;
                        // the item still shows the old name: the current report is renamed only if it is this one
                        if (this.olapManager.CurrentOlapReport.Name == this.listView.Items[e.Item].Text)
                        {
                            this.olapManager.CurrentOlapReport.Name = e.Label;
                        }
                        // The ListView commits the new label itself after this handler returns, so
                        // the refill the change notification would cause is skipped once.
                        this.suppressListPopulating = true;
                        this.olapManager.OnOlapReportsChanged();
                    }
                }
                else
                {
                    // Rolls the text back to lastReportName, the name of the last selected report,
                    // which is normally the item being edited.
                    this.listView.Items[e.Item].Text = this.lastReportName;
                    e.CancelEdit = true;
                }
            }
        }


        private void contextMenu_Popup(object sender, EventArgs e)
        {
            ListViewItem item = null;
            if (this.listView.SelectedItems.Count > 0)
            {
                item = this.listView.SelectedItems[0];
            }
            // Visibility is recomputed on every popup because it depends on whether an item is
            // selected, overriding what UpdateUIState set for these items.
            this.cmiDeleteReport.Visible = (item != null && this.AllowReportRemoving);
            this.cmiRevertToOriginalReport.Visible = (item != null && this.AllowReportReverting);
            this.cmiRenameReport.Visible = (item != null && this.AllowReportRenaming);
            // Enabled states change only when the selected item carries a report; otherwise the
            // values from the previous popup stay.
            if (item != null && item.Tag is OlapReport)
            {
                this.cmiDeleteReport.Enabled = !((OlapReport)item.Tag).ReadOnly;
                this.cmiRevertToOriginalReport.Enabled = !((OlapReport)item.Tag).ReadOnly;
                this.cmiRenameReport.Enabled = !((OlapReport)item.Tag).ReadOnly;
            }
        }

        /// <summary>
        /// The context menu items route through these wrappers to the same handlers as the toolbar
        /// buttons, so both paths behave the same.
        /// </summary>
        private void cmiAddNewReportToList_Click(object sender, EventArgs e)
        {
            this.cmiAddNewReport_Click(sender, e);
        }

        private void cmiRemoveReport_Click(object sender, EventArgs e)
        {
            this.cmiDeleteReport_Click(sender, e);
        }

        private void cmiRevertToOriginalReportList_Click(object sender, EventArgs e)
        {
            this.cmiRevertToOriginalReport_Click(sender, e);
        }

        private void cmiRenameReportList_Click(object sender, EventArgs e)
        {
            this.cmiRenameReport_Click(sender, e);
        }

        private OlapReport GetSelectedReport()
        {
            // Returns null when no manager is set, no item is selected, or the item's Tag is not
            // an OlapReport.
            if (this.olapManager != null && this.listView.SelectedItems.Count > 0)
            {
                return this.listView.SelectedItems[0].Tag as OlapReport;
            }
            return null;
        }

        private void UpdateButtonState()
        {
            // With items present but none selected the buttons keep their previous state. With an
            // empty list GetSelectedReport returns null, so delete and rename are disabled.
            if (this.listView.SelectedIndices.Count > 0 || this.listView.Items.Count == 0)
            {
                bool enabled = false;
                OlapReport report = GetSelectedReport();
                if (report != null && !report.ReadOnly)
                {
                    enabled = true;
                }
                // Only delete and rename follow the read-only flag here; the revert button is left
                // as it is.
                this.buttonRemoveReport.Enabled = enabled;
                this.buttonRenameReport.Enabled = enabled;
            }
        }

        /// <summary>
        /// Populates the list view with the list of the OLAP reports from the Manager object.
        /// </summary>
        protected virtual void FillReportList()
        {
            if (this.olapManager != null)
            {
                this.listView.BeginUpdate();
                // The rebuild clears lastReportName, so the next selection change always reaches
                // the current-report check in listView_SelectedIndexChanged.
                this.lastReportName = string.Empty;
                // When selectedIndex is set by add or delete, name matching is turned off so the
                // index alone decides the selection.
                string currentReportName = this.selectedIndex < 0 ? this.olapManager.CurrentOlapReport.Name : string.Empty;
                this.listView.Items.Clear();
                foreach (OlapReport report in this.olapManager.OlapReports)
                {
                    ListViewItem item = new ListViewItem(report.Name);
                    item.Tag = report;
                    this.listView.Items.Add(item);
                    // Every item whose text equals the current report's name is selected; with
                    // MultiSelect off, the ListView keeps only one selected.
                    if (currentReportName.Length > 0 && item.Text == currentReportName)
                    {
                        item.Selected = true;
                    }
                }
                if (this.listView.SelectedItems.Count == 0 && this.listView.Items.Count > 0)
                {
                    if (selectedIndex >= 0)
                    {
                        // Clamps a stale index to the last row. For example, selectedIndex 5 with
                        // 3 items becomes 2.
                        if (selectedIndex >= this.listView.Items.Count)
                        {
                            selectedIndex = this.listView.Items.Count - 1;
                        }
                        this.listView.Items[selectedIndex].Selected = true;
                        selectedIndex = -1;
                    }
                    else
                    {
                        this.listView.Items[0].Selected = true;
                    }
                }
                // Selection changes made between BeginUpdate and EndUpdate still raise
                // SelectedIndexChanged, so the current report may be set during the refill.
                this.listView.EndUpdate();
                UpdateButtonState();
            }
        }

        private void UpdateUIState()
        {
            // A toolbar button shows only if its action is allowed and the toolbar is shown;
            // context menu items below depend only on the Allow* flags.
            buttonSaveReport.Visible = AllowReportSaving && ShowToolbar;
            buttonLoadReport.Visible = AllowReportLoading && ShowToolbar;
            buttonAddReport.Visible = AllowReportAdding && ShowToolbar;
            buttonRemoveReport.Visible = AllowReportRemoving && ShowToolbar;
            buttonRenameReport.Visible = AllowReportRenaming && ShowToolbar;
            buttonRevertReport.Visible = AllowReportReverting && ShowToolbar;

            cmiAddNewReport.Visible = AllowReportAdding;
            cmiDeleteReport.Visible = AllowReportRemoving;
            cmiRenameReport.Visible = AllowReportRenaming;
            cmiRevertToOriginalReport.Visible = AllowReportReverting;
            
            // Visible buttons are packed from x = 0 in a fixed order, each step advancing by a
            // button width plus a 6-pixel gap. With the designer's 20-pixel buttons, Add, Delete
            // and Rename land at 0, 26 and 52.
            int left = 0;
            if (buttonAddReport.Visible)
            {
                buttonAddReport.Left = left;
                left += buttonAddReport.Width + 6;
            }
            if (buttonRemoveReport.Visible)
            {
                buttonRemoveReport.Left = left;
                left += buttonAddReport.Width + 6;
            }
            if (buttonRevertReport.Visible)
            {
                buttonRevertReport.Left = left;
                left += buttonAddReport.Width + 6;
            }
            if (buttonRenameReport.Visible)
            {
                buttonRenameReport.Left = left;
                left += buttonAddReport.Width + 6;
            }
            if (buttonSaveReport.Visible)
            {
                buttonSaveReport.Left = left;
                left += buttonSaveReport.Width + 6;
            }
            if (buttonLoadReport.Visible)
            {
                buttonLoadReport.Left = left;
                left += buttonLoadReport.Width + 6;
            }

            // The toolbar band is one button height plus 4 pixels when any button shows (24 with
            // the designer sizes, matching the list's designer top of 24), and 0 otherwise.
            int height = 0;
            if (buttonSaveReport.Visible || buttonLoadReport.Visible || buttonAddReport.Visible || buttonRemoveReport.Visible || buttonRenameReport.Visible || buttonRevertReport.Visible)
            {
                height = buttonAddReport.Height + 4;
            }
            // The list view moves and resizes only when the band height changes, growing by the
            // band when the toolbar disappears and shrinking when it returns, so its bottom edge
            // stays put.
            if (listView.Top != height)
            {
                this.listView.Top = height;
                if (height == 0)
                {
                    this.listView.Height += buttonAddReport.Height + 4;
                }
                else
                {
                    this.listView.Height -= buttonAddReport.Height + 4;
                }
            }
        }

        private void cmiSaveReportsToFile_Click(object sender, EventArgs e)
        {
            if (olapManager != null && saveFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                // File.Create overwrites an existing file, and the using block closes the stream
                // even if SaveReports throws.
                using (System.IO.Stream writeStream = System.IO.File.Create(saveFileDialog.FileName))
                {
                    olapManager.SaveReports(writeStream);
                }
            }
        }

        private void cmiLoadReportsMerge_Click(object sender, EventArgs e)
        {
            if (olapManager != null && loadFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                // Snapshots the current reports into memory before loading, so the catch block can
                // restore them if anything fails.
                using (System.IO.MemoryStream memDump = new System.IO.MemoryStream())
                {
                    olapManager.SaveReports(memDump);
                    memDump.Position = 0;
                    try
                    {
                        using (System.IO.Stream fileStream = System.IO.File.OpenRead(loadFileDialog.FileName))
                        {
                            // Loads the file into a throwaway manager with the same data provider
                            // first. A file that fails to load throws here, before the real
                            // manager is touched.
                            using (OlapManager manager = new OlapManager())
                            {
                                manager.DataProvider = this.olapManager.DataProvider;
                                manager.LoadReports(fileStream);
                            }
                            // The validation pass consumed the stream, so it is rewound before the
                            // real load reads the same file again.
                            fileStream.Position = 0;
                            olapManager.LoadReports(fileStream);
                            if (olapManager.OlapReports.Count > 0)
                            {
                                olapManager.SetCurrentOlapReport(olapManager.OlapReports[0]);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Restores the snapshot taken before loading and makes its first report
                        // current again before showing the error.
                        olapManager.LoadReports(memDump);
                        if (olapManager.OlapReports.Count > 0)
                        {
                            olapManager.SetCurrentOlapReport(olapManager.OlapReports[0]);
                        }
                        MessageBox.Show("Error while loading report. No changes made to report list. Error message:" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);                    
                    }
                }
            }
        }

        /// <summary>
        /// Returns a collection of control specific resource strings that are to be used by the localization manager.
        /// </summary>
        public LocalizationParams Parameters
        {
            get
            {
                // A new parameters object is created on each read.
                return new OlapReportListLocalizationParams();
            }
        }

        /// <summary>
        /// Saves all texts of the control's user interface to the resource file.
        /// </summary>
        /// <param name="dialogs">An XML element to which the dialog texts should be added.</param>
        public void SaveLocalization(XmlElement dialogs)
        {
            // Delegates to the manager's localization manager, so OlapManager must be set before
            // this is called.
            olapManager.LocalizationManager.SaveControl(dialogs, this);
        }

        private void SetToolTip(Control control)
        {
            ImageButton btn = control as ImageButton;
            if (btn != null)
            {
                // Copies the button's ToolTipText into the shared ToolTip, so the tooltip shown
                // matches the text stored on the button.
                this.toolTip.SetToolTip(btn, btn.ToolTipText);
            }
        }

        #region ILocalizableControl Members

        /// <summary>
        /// Gets a list of items
        /// </summary>
        public List<LocalizationInfo> Items
        {
            // Holds the menu texts collected in the constructor; the localization manager and
            // LocalizeMenuItems use the same list.
            get { return items; }
        }

        /// <summary>
        /// Called when localization has finished
        /// </summary>
        public void OnLocalized(object sender, EventArgs e)
        {
            // After localization, each ImageButton's tooltip is reapplied from its ToolTipText and
            // the context menu texts are replaced using Items.
            foreach (Control control in this.Controls)
            {
                this.SetToolTip(control);
            }
            MenuOrganizer.LocalizeMenuItems(Items, this.contextMenu.MenuItems);
        }

        #endregion
    }
}
