/*
 * A modal WinForms dialog that edits a copy of a MemberSortingAndFiltering through three sections,
 * each switched on by its own checkbox: a value-condition filter, a top/bottom filter and sorting.
 * Initialize must run before the form is shown. It clones the settings, localizes the form, fills
 * the three measure lists from the data schema and maps the enum values onto combo indexes. The
 * checkbox and condition handlers keep the group boxes and value fields enabled in step through
 * UpdateFields. OK writes the control state back into the clone, which the caller reads with
 * GetChangedSortingAndFiltering; the object passed in is never written here.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using Dundas.Olap.Manager;
using Dundas.Olap.Data;


namespace Dundas.Olap.WinUIControls {
	/// <summary>
	/// Dialog for editing the sorting and filtering of axis members.
	/// </summary>
	[ToolboxItem(false)]
	public class SortingAndFilteringEditor : System.Windows.Forms.Form {
		/// <summary>
		/// Source of the localization manager and data schema; set only by Initialize.
		/// </summary>
		private OlapManager _olapManager;

		/// <summary>
		/// Working clone that the OK handler edits and GetChangedSortingAndFiltering returns.
		/// </summary>
		private MemberSortingAndFiltering _sortingAndFiltering;

		private DataAxisType _axisType;

		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.GroupBox gbSorting;
		private System.Windows.Forms.GroupBox gbFilter;
		private System.Windows.Forms.GroupBox gbTopBottom;

		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.NumericUpDown udValue;
		private System.Windows.Forms.ComboBox cmbValueType;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ComboBox cmbTopMeasure;
		private System.Windows.Forms.ComboBox cmbTopType;
		private System.Windows.Forms.ComboBox cmbMeasure;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.ComboBox cmbSortMeasure;
		private System.Windows.Forms.CheckBox chkBreakHierarchy;
		private System.Windows.Forms.ComboBox cmbCondition;
		private System.Windows.Forms.TextBox tbValue;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.CheckBox chkTopBottomFilter;
		private System.Windows.Forms.CheckBox chkFilter;
		private System.Windows.Forms.CheckBox chkSort;
		private System.Windows.Forms.ComboBox cmbSortOrder;
		private System.Windows.Forms.CheckBox chkTopBreakHierarchy;
		private System.Windows.Forms.Label lblAnd;
		private System.Windows.Forms.TextBox tbValue2;

		public SortingAndFilteringEditor() {
			InitializeComponent();

			// Items keep their order, so combo indexes still line up with the enum conversions in
			// UpdateMeasures and btnOk_Click.
			LocalizeComboBoxItems ( cmbSortOrder );

			LocalizeComboBoxItems ( cmbTopType );
			LocalizeComboBoxItems ( cmbValueType );

			// Enum.GetNames returns names in value order, so skipping the first name makes combo
			// index i stand for enum value i + 1, the offset used everywhere else.
			cmbCondition.Items.Clear ( );
			bool skipFirst = true;
			foreach ( string s in Enum.GetNames ( typeof ( FilterCondition ) ) ) {
				if ( !skipFirst )
					cmbCondition.Items.Add ( new LocalizationInfo ( s, s ) );
				skipFirst = false;
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.gbSorting = new System.Windows.Forms.GroupBox();
			this.label6 = new System.Windows.Forms.Label();
			this.cmbSortMeasure = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.cmbSortOrder = new System.Windows.Forms.ComboBox();
			this.chkBreakHierarchy = new System.Windows.Forms.CheckBox();
			this.gbFilter = new System.Windows.Forms.GroupBox();
			this.tbValue2 = new System.Windows.Forms.TextBox();
			this.lblAnd = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.tbValue = new System.Windows.Forms.TextBox();
			this.cmbCondition = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.cmbMeasure = new System.Windows.Forms.ComboBox();
			this.gbTopBottom = new System.Windows.Forms.GroupBox();
			this.cmbValueType = new System.Windows.Forms.ComboBox();
			this.label4 = new System.Windows.Forms.Label();
			this.cmbTopMeasure = new System.Windows.Forms.ComboBox();
			this.label5 = new System.Windows.Forms.Label();
			this.cmbTopType = new System.Windows.Forms.ComboBox();
			this.udValue = new System.Windows.Forms.NumericUpDown();
			this.chkTopBreakHierarchy = new System.Windows.Forms.CheckBox();
			this.chkTopBottomFilter = new System.Windows.Forms.CheckBox();
			this.chkFilter = new System.Windows.Forms.CheckBox();
			this.chkSort = new System.Windows.Forms.CheckBox();
			this.gbSorting.SuspendLayout();
			this.gbFilter.SuspendLayout();
			this.gbTopBottom.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.udValue)).BeginInit();
			this.SuspendLayout();
			// 
			// btnOk
			// 
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOk.Location = new System.Drawing.Point(116, 328);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(75, 23);
			this.btnOk.TabIndex = 6;
			this.btnOk.Text = "OK";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(220, 328);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 7;
			this.btnCancel.Text = "Cancel";
			// 
			// gbSorting
			// 
			this.gbSorting.Controls.Add(this.label6);
			this.gbSorting.Controls.Add(this.cmbSortMeasure);
			this.gbSorting.Controls.Add(this.label2);
			this.gbSorting.Controls.Add(this.cmbSortOrder);
			this.gbSorting.Controls.Add(this.chkBreakHierarchy);
			this.gbSorting.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.gbSorting.Location = new System.Drawing.Point(8, 224);
			this.gbSorting.Name = "gbSorting";
			this.gbSorting.Size = new System.Drawing.Size(392, 88);
			this.gbSorting.TabIndex = 5;
			this.gbSorting.TabStop = false;
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(8, 56);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(88, 23);
			this.label6.TabIndex = 2;
			this.label6.Text = "Measure:";
			this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// cmbSortMeasure
			// 
			this.cmbSortMeasure.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbSortMeasure.Location = new System.Drawing.Point(104, 56);
			this.cmbSortMeasure.Name = "cmbSortMeasure";
			this.cmbSortMeasure.Size = new System.Drawing.Size(160, 21);
			this.cmbSortMeasure.TabIndex = 3;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 24);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(88, 23);
			this.label2.TabIndex = 0;
			this.label2.Text = "Sort Order:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// cmbSortOrder
			// 
			this.cmbSortOrder.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbSortOrder.Items.AddRange(new object[] {
																											"Ascending",
																											"Descending"});
			this.cmbSortOrder.Location = new System.Drawing.Point(104, 24);
			this.cmbSortOrder.Name = "cmbSortOrder";
			this.cmbSortOrder.Size = new System.Drawing.Size(112, 21);
			this.cmbSortOrder.TabIndex = 1;
			// 
			// chkBreakHierarchy
			// 
			this.chkBreakHierarchy.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkBreakHierarchy.Location = new System.Drawing.Point(272, 56);
			this.chkBreakHierarchy.Name = "chkBreakHierarchy";
			this.chkBreakHierarchy.Size = new System.Drawing.Size(115, 24);
			this.chkBreakHierarchy.TabIndex = 4;
			this.chkBreakHierarchy.Text = "Break Hierarchy:";
			// 
			// gbFilter
			// 
			this.gbFilter.Controls.Add(this.tbValue2);
			this.gbFilter.Controls.Add(this.lblAnd);
			this.gbFilter.Controls.Add(this.label7);
			this.gbFilter.Controls.Add(this.tbValue);
			this.gbFilter.Controls.Add(this.cmbCondition);
			this.gbFilter.Controls.Add(this.label1);
			this.gbFilter.Controls.Add(this.cmbMeasure);
			this.gbFilter.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.gbFilter.Location = new System.Drawing.Point(8, 16);
			this.gbFilter.Name = "gbFilter";
			this.gbFilter.Size = new System.Drawing.Size(392, 88);
			this.gbFilter.TabIndex = 1;
			this.gbFilter.TabStop = false;
			// 
			// tbValue2
			// 
			this.tbValue2.Location = new System.Drawing.Point(312, 24);
			this.tbValue2.Name = "tbValue2";
			this.tbValue2.Size = new System.Drawing.Size(64, 20);
			this.tbValue2.TabIndex = 4;
			this.tbValue2.Text = "0";
			this.tbValue2.TextChanged += new System.EventHandler(this.tbValue2_TextChanged);
			// 
			// lblAnd
			// 
			this.lblAnd.Location = new System.Drawing.Point(280, 24);
			this.lblAnd.Name = "lblAnd";
			this.lblAnd.Size = new System.Drawing.Size(24, 23);
			this.lblAnd.TabIndex = 3;
			this.lblAnd.Text = "and";
			this.lblAnd.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(8, 56);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(88, 23);
			this.label7.TabIndex = 5;
			this.label7.Text = "Measure:";
			this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// tbValue
			// 
			this.tbValue.Location = new System.Drawing.Point(208, 24);
			this.tbValue.Name = "tbValue";
			this.tbValue.Size = new System.Drawing.Size(64, 20);
			this.tbValue.TabIndex = 2;
			this.tbValue.Text = "0";
			this.tbValue.TextChanged += new System.EventHandler(this.tbValue_TextChanged);
			// 
			// cmbCondition
			// 
			this.cmbCondition.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbCondition.Location = new System.Drawing.Point(104, 24);
			this.cmbCondition.MaxDropDownItems = 12;
			this.cmbCondition.Name = "cmbCondition";
			this.cmbCondition.Size = new System.Drawing.Size(96, 21);
			this.cmbCondition.TabIndex = 1;
			this.cmbCondition.SelectedIndexChanged += new System.EventHandler(this.cmbCondition_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(88, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "Condition:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// cmbMeasure
			// 
			this.cmbMeasure.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbMeasure.Items.AddRange(new object[] {
																									"Measure Name"});
			this.cmbMeasure.Location = new System.Drawing.Point(104, 56);
			this.cmbMeasure.Name = "cmbMeasure";
			this.cmbMeasure.Size = new System.Drawing.Size(160, 21);
			this.cmbMeasure.TabIndex = 6;
			// 
			// gbTopBottom
			// 
			this.gbTopBottom.Controls.Add(this.cmbValueType);
			this.gbTopBottom.Controls.Add(this.label4);
			this.gbTopBottom.Controls.Add(this.cmbTopMeasure);
			this.gbTopBottom.Controls.Add(this.label5);
			this.gbTopBottom.Controls.Add(this.cmbTopType);
			this.gbTopBottom.Controls.Add(this.udValue);
			this.gbTopBottom.Controls.Add(this.chkTopBreakHierarchy);
			this.gbTopBottom.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.gbTopBottom.Location = new System.Drawing.Point(8, 120);
			this.gbTopBottom.Name = "gbTopBottom";
			this.gbTopBottom.Size = new System.Drawing.Size(392, 88);
			this.gbTopBottom.TabIndex = 3;
			this.gbTopBottom.TabStop = false;
			// 
			// cmbValueType
			// 
			this.cmbValueType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbValueType.Items.AddRange(new object[] {
																											"Percentage",
																											"Absolute Value"});
			this.cmbValueType.Location = new System.Drawing.Point(272, 24);
			this.cmbValueType.Name = "cmbValueType";
			this.cmbValueType.Size = new System.Drawing.Size(72, 21);
			this.cmbValueType.TabIndex = 3;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 56);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(88, 23);
			this.label4.TabIndex = 4;
			this.label4.Text = "Measure:";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// cmbTopMeasure
			// 
			this.cmbTopMeasure.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbTopMeasure.Location = new System.Drawing.Point(104, 56);
			this.cmbTopMeasure.Name = "cmbTopMeasure";
			this.cmbTopMeasure.Size = new System.Drawing.Size(160, 21);
			this.cmbTopMeasure.TabIndex = 5;
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(8, 24);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(88, 23);
			this.label5.TabIndex = 0;
			this.label5.Text = "Filter Type:";
			this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// cmbTopType
			// 
			this.cmbTopType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbTopType.Items.AddRange(new object[] {
																										"Top",
																										"Bottom"});
			this.cmbTopType.Location = new System.Drawing.Point(104, 24);
			this.cmbTopType.Name = "cmbTopType";
			this.cmbTopType.Size = new System.Drawing.Size(112, 21);
			this.cmbTopType.TabIndex = 1;
			// 
			// udValue
			// 
			this.udValue.Location = new System.Drawing.Point(224, 24);
			this.udValue.Minimum = new System.Decimal(new int[] {
																														1,
																														0,
																														0,
																														0});
			this.udValue.Name = "udValue";
			this.udValue.Size = new System.Drawing.Size(40, 20);
			this.udValue.TabIndex = 2;
			this.udValue.Value = new System.Decimal(new int[] {
																													5,
																													0,
																													0,
																													0});
			// 
			// chkTopBreakHierarchy
			// 
			this.chkTopBreakHierarchy.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkTopBreakHierarchy.Location = new System.Drawing.Point(272, 56);
			this.chkTopBreakHierarchy.Name = "chkTopBreakHierarchy";
			this.chkTopBreakHierarchy.Size = new System.Drawing.Size(115, 24);
			this.chkTopBreakHierarchy.TabIndex = 6;
			this.chkTopBreakHierarchy.Text = "Break Hierarchy:";
			// 
			// chkTopBottomFilter
			// 
			this.chkTopBottomFilter.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkTopBottomFilter.Location = new System.Drawing.Point(24, 114);
			this.chkTopBottomFilter.Name = "chkTopBottomFilter";
			this.chkTopBottomFilter.Size = new System.Drawing.Size(124, 24);
			this.chkTopBottomFilter.TabIndex = 2;
			this.chkTopBottomFilter.Text = "Top/Bottom Filter";
			this.chkTopBottomFilter.CheckedChanged += new System.EventHandler(this.chkTopBottomFilter_CheckedChanged);
			// 
			// chkFilter
			// 
			this.chkFilter.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkFilter.Location = new System.Drawing.Point(24, 10);
			this.chkFilter.Name = "chkFilter";
			this.chkFilter.Size = new System.Drawing.Size(56, 24);
			this.chkFilter.TabIndex = 0;
			this.chkFilter.Text = "Filter";
			this.chkFilter.CheckedChanged += new System.EventHandler(this.chkFilter_CheckedChanged);
			// 
			// chkSort
			// 
			this.chkSort.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkSort.Location = new System.Drawing.Point(24, 218);
			this.chkSort.Name = "chkSort";
			this.chkSort.Size = new System.Drawing.Size(56, 24);
			this.chkSort.TabIndex = 4;
			this.chkSort.Text = "Sort";
			this.chkSort.CheckedChanged += new System.EventHandler(this.chkSort_CheckedChanged);
			// 
			// SortingAndFilteringEditor
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(410, 367);
			this.Controls.Add(this.chkSort);
			this.Controls.Add(this.chkFilter);
			this.Controls.Add(this.chkTopBottomFilter);
			this.Controls.Add(this.gbSorting);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.gbFilter);
			this.Controls.Add(this.gbTopBottom);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "SortingAndFilteringEditor";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Sorting and Filtering";
			this.gbSorting.ResumeLayout(false);
			this.gbFilter.ResumeLayout(false);
			this.gbFilter.PerformLayout();
			this.gbTopBottom.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.udValue)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Wraps each designer string in a LocalizationInfo built from that string. The items are
		/// copied to a list first because the collection is cleared before re-adding. Every item
		/// must be a string, or the cast throws InvalidCastException.
		/// </summary>
		static internal void LocalizeComboBoxItems ( ComboBox cb ) {
			Debug.Assert ( cb != null );
			ArrayList first = new ArrayList ( );
			IEnumerator enumerator = cb.Items.GetEnumerator ( );
			while ( enumerator.MoveNext ( ) )
				first.Add ( enumerator.Current );

			cb.Items.Clear ( );

			enumerator = first.GetEnumerator ( );
			while ( enumerator.MoveNext ( ) ) {
				string name = (string)enumerator.Current;
				cb.Items.Add ( new LocalizationInfo ( name, name ) );
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose ( bool disposing ) {
			// Releases designer components only on an explicit dispose, not from a finalizer.
			if ( disposing ) {
				if ( components != null ) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Both arguments must be non-null: sortingAndFiltering is cloned and olapManager is
		/// dereferenced at once. Working on the clone means Cancel leaves the caller's object as it
		/// was.
		/// </summary>
		public void Initialize ( OlapManager olapManager, MemberSortingAndFiltering sortingAndFiltering, DataAxisType axisType ) {
			_axisType = axisType;
			_sortingAndFiltering = sortingAndFiltering.Clone ( );
			_olapManager = olapManager;

			_olapManager.LocalizationManager.LoadControl ( this );

			UpdateMeasures ( );
		}

		/// <summary>
		/// Holds the OK edits only if btnOk_Click ran; after Cancel it returns the unedited clone.
		/// </summary>
		public MemberSortingAndFiltering GetChangedSortingAndFiltering ( ) {
			return _sortingAndFiltering;
		}

		/// <summary>
		/// Fills all three measure lists with the same names in schema order, then copies each
		/// setting into its control. Setting a checkbox's Checked raises its CheckedChanged
		/// handler, which may default empty selections before the lines below set them.
		/// </summary>
		private void UpdateMeasures ( ) {
			cmbTopMeasure.Items.Clear ( );
			cmbMeasure.Items.Clear ( );
			cmbSortMeasure.Items.Clear ( );
			if ( _olapManager != null ) {
				IEnumerator enumerator = _olapManager.GetDataSchema ( ).Measures.GetEnumerator ( );
				while ( enumerator.MoveNext ( ) ) {
					Measure measure = (Measure)enumerator.Current;
					cmbTopMeasure.Items.Add ( measure.Name );
					cmbMeasure.Items.Add ( measure.Name );
					cmbSortMeasure.Items.Add ( measure.Name );
				}
			}
			if ( this._sortingAndFiltering != null ) {
				chkTopBottomFilter.Checked = this._sortingAndFiltering.FilterTopBottomType != FilterTopBottomType.None;
				// Combo index is the enum value minus one, mirroring the + 1 in btnOk_Click.
				cmbTopType.SelectedIndex = (int)_sortingAndFiltering.FilterTopBottomType - 1;
				chkTopBreakHierarchy.Checked = _sortingAndFiltering.FilterTopBottomBreaksHierarchy;
				// A value outside 0 to 100 leaves the up-down at its designer default of 5.
				if ( _sortingAndFiltering.FilterTopBottomValue >= 0 && _sortingAndFiltering.FilterTopBottomValue <= 100 )
					udValue.Value = (decimal)_sortingAndFiltering.FilterTopBottomValue;
				cmbValueType.SelectedIndex = (int)_sortingAndFiltering.FilterTopBottomValueType;

				cmbTopMeasure.SelectedItem = _sortingAndFiltering.FilterTopBottomMeasure;

				chkFilter.Checked = _sortingAndFiltering.FilterCondition != FilterCondition.None;
				// An empty measure name falls back to the first measure in the list.
				if ( _sortingAndFiltering.FilterMeasure.Length > 0 )
					cmbMeasure.SelectedItem = _sortingAndFiltering.FilterMeasure;
				else
					cmbMeasure.SelectedIndex = 0;
				cmbCondition.SelectedIndex = (int)_sortingAndFiltering.FilterCondition - 1;
				tbValue.Text = _sortingAndFiltering.FilterValue.ToString ( );
				tbValue2.Text = _sortingAndFiltering.FilterValue2.ToString ( );

				chkSort.Checked = _sortingAndFiltering.SortOrder != MemberSortOrder.None;
				cmbSortOrder.SelectedIndex = (int)_sortingAndFiltering.SortOrder - 1;
				chkBreakHierarchy.Checked = _sortingAndFiltering.SortBreaksHierarchy;
				if ( _sortingAndFiltering.SortMeasure.Length > 0 )
					cmbSortMeasure.SelectedItem = _sortingAndFiltering.SortMeasure;
				else
					cmbSortMeasure.SelectedIndex = 0;
			}
			// Runs once more after every control is set, because the handlers fired above saw only
			// partly loaded state.
			UpdateFields ( );
		}

		/// <summary>
		/// Each group box follows its checkbox. The second value box and the "and" label are
		/// enabled only for Between and NotBetween, the two conditions that need two bounds.
		/// </summary>
		private void UpdateFields ( ) {
			gbTopBottom.Enabled = chkTopBottomFilter.Checked;
			gbFilter.Enabled = chkFilter.Checked;
			gbSorting.Enabled = chkSort.Checked;

			int condition = cmbCondition.SelectedIndex + 1;
			

			tbValue.Enabled = ( condition != (int)FilterCondition.None );
			lblAnd.Enabled = ( condition == (int)FilterCondition.Between || condition == (int)FilterCondition.NotBetween );
			tbValue2.Enabled = lblAnd.Enabled;
		}

		private void cmbCondition_SelectedIndexChanged(object sender, System.EventArgs e) {
			UpdateFields ( );
		}

		/// <summary>
		/// When the section is turned on with nothing selected, the first entries are chosen, so OK
		/// writes enum value 1 rather than 0 from an index of -1.
		/// </summary>
		private void chkTopBottomFilter_CheckedChanged(object sender, System.EventArgs e) {
			if ( chkTopBottomFilter.Checked ) {
				if ( cmbTopType.SelectedIndex == -1 )
					cmbTopType.SelectedIndex = 0;
				if ( cmbTopMeasure.SelectedIndex == -1 )
					cmbTopMeasure.SelectedIndex = 0;
			}
			UpdateFields ( );
		}

		private void chkFilter_CheckedChanged(object sender, System.EventArgs e) {
			if ( chkFilter.Checked ) {
				if ( cmbMeasure.SelectedIndex == -1 )
					cmbMeasure.SelectedIndex = 0;
				if ( cmbCondition.SelectedIndex == -1 )
					cmbCondition.SelectedIndex = 0;
			}
			UpdateFields ( );
		}

		private void chkSort_CheckedChanged(object sender, System.EventArgs e) {
			if ( chkSort.Checked ) {
				if ( cmbSortOrder.SelectedIndex == -1 )
					cmbSortOrder.SelectedIndex = 0;
				if ( cmbSortMeasure.SelectedIndex == -1 )
					cmbSortMeasure.SelectedIndex = 0;
			}
			UpdateFields ( );
		}

		/// <summary>
		/// Runs before the dialog closes with DialogResult.OK. An unchecked section sets only its
		/// type or order to None and leaves its other fields in the clone untouched.
		/// </summary>
		private void btnOk_Click(object sender, System.EventArgs e) {
			if ( chkTopBottomFilter.Checked ) {
				// Index 1 ("Bottom") becomes FilterTopBottomType value 2.
				_sortingAndFiltering.FilterTopBottomType = (FilterTopBottomType)( cmbTopType.SelectedIndex + 1 );
				_sortingAndFiltering.FilterTopBottomBreaksHierarchy = chkTopBreakHierarchy.Checked;
				_sortingAndFiltering.FilterTopBottomValue = (double)udValue.Value;
				// The value type is stored without the + 1 offset: index 0 ("Percentage") maps to
				// enum value 0.
				_sortingAndFiltering.FilterTopBottomValueType = (FilterTopBottomValueType)cmbValueType.SelectedIndex;
				// A selection that is not a string, including no selection, stores an empty
				// measure name.
				if ( cmbTopMeasure.SelectedItem is string )
					_sortingAndFiltering.FilterTopBottomMeasure = (string)cmbTopMeasure.SelectedItem;
				else
					_sortingAndFiltering.FilterTopBottomMeasure = string.Empty;
			} else
				_sortingAndFiltering.FilterTopBottomType = FilterTopBottomType.None;
			if ( chkFilter.Checked ) {
				if ( cmbMeasure.SelectedItem is string )
					_sortingAndFiltering.FilterMeasure = (string)cmbMeasure.SelectedItem;
				else
					_sortingAndFiltering.FilterMeasure = string.Empty;
				_sortingAndFiltering.FilterCondition = (FilterCondition)( cmbCondition.SelectedIndex + 1 );
				// Text that double.Parse rejects becomes 0, so "abc" is saved as 0.
				try {
					_sortingAndFiltering.FilterValue = double.Parse ( tbValue.Text );
				}
				catch {
					_sortingAndFiltering.FilterValue = 0;
				}
				try {
					_sortingAndFiltering.FilterValue2 = double.Parse ( tbValue2.Text );
				}
				catch {
					_sortingAndFiltering.FilterValue2 = 0;
				}
			} else
				_sortingAndFiltering.FilterCondition = FilterCondition.None;
			if ( chkSort.Checked ) {
				_sortingAndFiltering.SortOrder = (MemberSortOrder)( cmbSortOrder.SelectedIndex + 1 );
				_sortingAndFiltering.SortBreaksHierarchy = chkBreakHierarchy.Checked;
				if ( cmbSortMeasure.SelectedItem is string )
					_sortingAndFiltering.SortMeasure = (string)cmbSortMeasure.SelectedItem;
				else
					_sortingAndFiltering.SortMeasure = string.Empty;
			} else
				_sortingAndFiltering.SortOrder = MemberSortOrder.None;
		}

		/// <summary>
		/// Lets empty text or a lone sign through so the user can start typing a number. Any other
		/// text that double.Parse rejects is reset to "0"; for example, "1.5x" becomes "0". That
		/// reset raises TextChanged again, but "0" parses, so there is no further reset.
		/// </summary>
		private void tbValue2_TextChanged(object sender, System.EventArgs e) {
			if ( tbValue2.Text.Length > 0 )
				if ( tbValue2.Text != "-" )
					if ( tbValue2.Text != "+" )	
						try {
							double.Parse(tbValue2.Text);
						}
						catch {
							tbValue2.Text="0";
						}
		}

		/// <summary>
		/// Same check as tbValue2_TextChanged, applied to the first bound.
		/// </summary>
		private void tbValue_TextChanged(object sender, System.EventArgs e) {
			if ( tbValue.Text.Length > 0 )
				if ( tbValue.Text != "-" )
					if ( tbValue.Text != "+" )	
						try {
							double.Parse(tbValue.Text);
						}
						catch {
							tbValue.Text="0";
						}
		}
	}
}
