using System.ComponentModel;

namespace Dundas.Olap.WinUIControls
{
    /// <summary>
    /// Which report buttons the OLAP toolbar shows beside its report list.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class OlapReportListSettings
    {
        /// <summary>
        /// Public constructor.
        /// </summary>
        /// <param name="toolbar">Toolbar that shows the report list.</param>
        public OlapReportListSettings(OlapToolbar toolbar)
        {
        }

        /// <summary>
        /// Gets or sets whether the "new report" button is shown.
        /// </summary>
        [DefaultValue(true)]
        public bool AllowReportAdding { get; set; } = true;

        /// <summary>
        /// Gets or sets whether the "delete report" button is shown.
        /// </summary>
        [DefaultValue(true)]
        public bool AllowReportRemoving { get; set; } = true;

        /// <summary>
        /// Gets or sets whether the "revert report" button is shown.
        /// </summary>
        [DefaultValue(true)]
        public bool AllowReportReverting { get; set; } = true;

        /// <summary>
        /// Gets or sets whether the "rename report" button is shown.
        /// </summary>
        [DefaultValue(true)]
        public bool AllowReportRenaming { get; set; } = true;

        /// <summary>
        /// Gets or sets whether the "save reports" button is shown.
        /// </summary>
        [DefaultValue(true)]
        public bool AllowReportSaving { get; set; } = true;

        /// <summary>
        /// Gets or sets whether the "load reports" button is shown.
        /// </summary>
        [DefaultValue(true)]
        public bool AllowReportLoading { get; set; } = true;
    }
}
