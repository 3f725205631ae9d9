namespace Dundas.Olap.WinUIControls
{
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Drawing;
	using Dundas.Olap.Data;
	using Dundas.Olap.Manager;
	using Dundas.Olap;

	/// <summary>
	/// Cube Dimensions browser window.
	/// </summary>
	[ToolboxItem(false)]
	public class CubeDimensionsBrowserForm : System.Windows.Forms.Form
	{
		#region Fields

		// Current OLAP manager object
		private OlapManager _olapManager = null;
		
		// Current axis type
		private DataAxisType _axisType = DataAxisType.X;

		// Currently selected dimension
		private Dimension _selectedDimension = null;

		// Currently selected level
		private Level _selectedLevel = null;
		// Currently selected measure
		private Measure _selectedMeasure = null;
		// Currently selected named set
		private NamedSet _selectedNamedSet = null;

		private Dundas.Olap.WinUIControls.CubeDimensionBrowser dimensionBrowser;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOk;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		#endregion // Fields

		#region Constructors
		/// <summary>
		/// Cube Dimensions browser form public constructor.
		/// </summary>
		/// <param name="olapManager">OLAP manager.</param>
		/// <param name="axisType">Data axis type.</param>
		public CubeDimensionsBrowserForm(OlapManager olapManager, DataAxisType axisType)
		{
			this._axisType = axisType;
			this._olapManager = olapManager;
			
			InitializeComponent();
		}

		/// <summary>
		/// Cube Dimensions browser form private constructor.
		/// </summary>
		private CubeDimensionsBrowserForm()
		{
			// This constructor leaves _olapManager null and the axis at X.
			InitializeComponent();
		}
		#endregion // Constructors

		#region Properties

		/// <summary>
		/// Gets selected dimension object.
		/// </summary>
		[Description("Gets selected dimension object.")]
		public Dimension SelectedDimension 
		{
			get{return this._selectedDimension;}
		}
		
		/// <summary>
		/// Gets selected level object.
		/// </summary>
		[Description("Gets selected level object.")]
		public Level SelectedLevel 
		{
			get{return this._selectedLevel;}
		}
		
		/// <summary>
		/// Gets selected measure object.
		/// </summary>
		[Description("Gets selected measure object.")]
		public Measure SelectedMeasure 
		{
			get{return this._selectedMeasure;}
		}

		/// <summary>
		/// Gets selected named set object.
		/// </summary>
		[Description("Gets selected named set object.")]
		public NamedSet SelectedNamedSet 
		{
			get{return this._selectedNamedSet;}
		}
		#endregion // Properties

		#region Methods

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.dimensionBrowser = new Dundas.Olap.WinUIControls.CubeDimensionBrowser();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOk = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// _dimensionBrowser
			// 
			this.dimensionBrowser.AllowDrop = true;
			this.dimensionBrowser.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right));
			this.dimensionBrowser.AxisType = Dundas.Olap.Manager.DataAxisType.X;
			this.dimensionBrowser.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.dimensionBrowser.ImageIndex = -1;
			this.dimensionBrowser.Location = new System.Drawing.Point(8, 8);
			this.dimensionBrowser.Name = "_dimensionBrowser";
			this.dimensionBrowser.SelectedImageIndex = -1;
			this.dimensionBrowser.Size = new System.Drawing.Size(208, 224);
			this.dimensionBrowser.TabIndex = 0;
			this.dimensionBrowser.DoubleClick += new System.EventHandler(this.On_NodeDoubleClick);
			// 
			// _buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonCancel.Location = new System.Drawing.Point(120, 240);
			this.buttonCancel.Name = "_buttonCancel";
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "Cancel";
			// 
			// _buttonOk
			// 
			this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonOk.Location = new System.Drawing.Point(24, 240);
			this.buttonOk.Name = "_buttonOk";
			this.buttonOk.TabIndex = 1;
			this.buttonOk.Text = "OK";
			this.buttonOk.Click += new System.EventHandler(this.On_OkButtonClick);
			// 
			// CubeDimensionsBrowserForm
			// 
			this.AcceptButton = this.buttonOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(222, 273);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.dimensionBrowser);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(230, 200);
			this.Name = "CubeDimensionsBrowserForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Cube Dimensions Browser";
			this.Load += new System.EventHandler(this.On_FormLoad);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The designer container is released only on explicit disposal, not from the finalizer
			// path.
			if( disposing )
			{
				if(this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
        #endregion // Methods

        #region Events

        /// <summary>
        /// On_FormLoad event handler.
        /// </summary>
        /// <param name="sender">Event sender object.</param>
        /// <param name="e">Event arguments.</param>
        private void On_FormLoad(object sender, System.EventArgs e)
		{
            // Manager and axis are applied here, not in the constructor. InitializeComponent sets
            // AxisType to X, and this replaces that designer value with the one passed in.
            dimensionBrowser.OlapManager = this._olapManager;
			dimensionBrowser.AxisType = this._axisType;

			dimensionBrowser.RebuildTree();
		}

		/// <summary>
		/// TreeView node double click event handler.
		/// </summary>
		/// <param name="sender">Event sender object.</param>
		/// <param name="e">Event arguments.</param>
		private void On_NodeDoubleClick(object sender, System.EventArgs e)
		{
			// A double-click goes through the OK button. That records the selection in the same
			// way, and the button's OK DialogResult closes a modal dialog.
			this.buttonOk.PerformClick();
		}

		/// <summary>
		/// OK Button click event handler.
		/// </summary>
		/// <param name="sender">Event sender object.</param>
		/// <param name="e">Event arguments.</param>
		private void On_OkButtonClick(object sender, System.EventArgs e)
		{
			if (this.dimensionBrowser.SelectedNode != null)
			{
				// Checks run in a fixed order: measure, named set, dimension, then level. The
				// first match returns, so one click records only one kind of object. The exception
				// is a level, which also fills the dimension. Earlier values are never cleared.
				if (this.dimensionBrowser.SelectedNode.Tag is Dundas.Olap.Data.Measure)
				{
					_selectedMeasure = (Dundas.Olap.Data.Measure)dimensionBrowser.SelectedNode.Tag;
					return;
				}
				if (this.dimensionBrowser.SelectedNode.Tag is Dundas.Olap.Data.NamedSet)
				{
					_selectedNamedSet = (Dundas.Olap.Data.NamedSet)dimensionBrowser.SelectedNode.Tag;
					return;
				}
				if (this.dimensionBrowser.SelectedNode.Tag is Dundas.Olap.Data.Dimension)
				{
					_selectedDimension = (Dundas.Olap.Data.Dimension)dimensionBrowser.SelectedNode.Tag;
					return;
				}
				if (this.dimensionBrowser.SelectedNode.Tag is Dundas.Olap.Data.Level)
				{
					_selectedLevel = (Dundas.Olap.Data.Level)dimensionBrowser.SelectedNode.Tag;
					// A level without a parent hierarchy leaves SelectedDimension at whatever it
					// held before, null unless set by an earlier click.
					if (this.SelectedLevel.ParentHierarchy != null)
					{
						_selectedDimension = this.SelectedLevel.ParentHierarchy.ParentDimension;
					}
				}
			}
		}
		#endregion // Events
	}
}
