using System.ComponentModel;

namespace Dundas.Olap.WinUIControls
{
    /// <summary>
    /// Which report buttons the OLAP toolbar shows beside its report list.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class OlapReportListSettings
    {
        // Toolbar that shows the buttons
        private OlapToolbar toolbar;

        // Allowed report actions
        private bool adding = true, removing = true, reverting = true, renaming = true, saving = true, loading = true;

        /// <summary>
        /// Public constructor.
        /// </summary>
        /// <param name="toolbar">Toolbar that shows the report list.</param>
        public OlapReportListSettings(OlapToolbar toolbar)
        {
            this.toolbar = toolbar;
        }

        /// <summary>
        /// Sets a flag and rebuilds the toolbar buttons.
        /// </summary>
        private void Set(ref bool field, bool value)
        {
            field = value;
            this.toolbar.InvalidateItems();
        }

        /// <summary>
        /// Gets or sets whether the "new report" button is shown.
        /// </summary>
        [DefaultValue(true), NotifyParentProperty(true)]
        public bool AllowReportAdding
        {
            get { return this.adding; }
            set { Set(ref this.adding, value); }
        }

        /// <summary>
        /// Gets or sets whether the "delete report" button is shown.
        /// </summary>
        [DefaultValue(true), NotifyParentProperty(true)]
        public bool AllowReportRemoving
        {
            get { return this.removing; }
            set { Set(ref this.removing, value); }
        }

        /// <summary>
        /// Gets or sets whether the "revert report" button is shown.
        /// </summary>
        [DefaultValue(true), NotifyParentProperty(true)]
        public bool AllowReportReverting
        {
            get { return this.reverting; }
            set { Set(ref this.reverting, value); }
        }

        /// <summary>
        /// Gets or sets whether the "rename report" button is shown.
        /// </summary>
        [DefaultValue(true), NotifyParentProperty(true)]
        public bool AllowReportRenaming
        {
            get { return this.renaming; }
            set { Set(ref this.renaming, value); }
        }

        /// <summary>
        /// Gets or sets whether the "save reports" button is shown.
        /// </summary>
        [DefaultValue(true), NotifyParentProperty(true)]
        public bool AllowReportSaving
        {
            get { return this.saving; }
            set { Set(ref this.saving, value); }
        }

        /// <summary>
        /// Gets or sets whether the "load reports" button is shown.
        /// </summary>
        [DefaultValue(true), NotifyParentProperty(true)]
        public bool AllowReportLoading
        {
            get { return this.loading; }
            set { Set(ref this.loading, value); }
        }
    }
}
