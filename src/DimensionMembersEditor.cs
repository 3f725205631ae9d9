/*
 * Shows a pop-up dialog where the user checks members of one dimension on a report axis, using a
 * MemberTreeView. The caller sets OlapManager and then calls Initialize. Initialize keeps the
 * passed descriptor and loads the tree with a cloned working descriptor. The toolbar buttons
 * change that working descriptor and reload the tree through SetDimension. OK reads the tree's
 * descriptor and may rebuild its member list with parent members. It then rewrites the report's
 * expanded tuples for the axis and hands the descriptor to the manager. The form closes on OK, on
 * Cancel, or when a timer fires after the form is deactivated, and it can be dragged by its own
 * surface.
 */
namespace Dundas.Olap.WinUIControls
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using Dundas.Olap.Data;
	using Dundas.Olap.Manager;
	using Tuple = Dundas.Olap.Data.Tuple;

	/// <summary>
	/// Summary description for DimensionMembersEditor.
	/// </summary>
	[ToolboxItem(false)]
	public class DimensionMembersEditor : System.Windows.Forms.Form
	{
		#region Private Fields

		/// <summary>
		/// Backing field for OlapManager; the property setter also passes the value to the tree, so
		/// both use the same manager.
		/// </summary>
		private OlapManager _olapManager = null;

		/// <summary>
		/// Working descriptor created by Clone in Initialize; the drill and sort buttons change
		/// this object, not the caller's.
		/// </summary>
		private DimensionDescriptor _dimDescriptor = null;
		/// <summary>
		/// The descriptor passed to Initialize, kept as is; btnOk_Click compares it by reference
		/// with the tree's descriptor to decide whether to rebuild the axis.
		/// </summary>
		private DimensionDescriptor _originalDimDescriptor = null;
		/// <summary>
		/// Axis being edited; it is passed to every SetDimension call and picks the slicer layout
		/// in Initialize and the axis updated in btnOk_Click.
		/// </summary>
		private DataAxisType _axisType;

		/// <summary>
		/// Screen point of the last mouse-down on the form; Point.Empty means no drag is in
		/// progress.
		/// </summary>
		private System.Drawing.Point _currLoc = System.Drawing.Point.Empty;
		/// <summary>
		/// Form position at the moment the drag started; moves are applied relative to it.
		/// </summary>
		private System.Drawing.Point _origLoc = System.Drawing.Point.Empty;

		private MemberTreeView m_dimensionMembersSelector;
		/// <summary>
		/// Set by OK and Cancel so that the deactivation caused by closing does not start the
		/// auto-close timer.
		/// </summary>
		private bool _manuallyClosed = false;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.ImageList imageListCommands;
		private ImageButton transparentButtonSelectAll;
		private ImageButton transparentButtonUnselectAll;
		private ImageButton transparentButtonCollapseLevel;
		private ImageButton transparentButtonExpandLevel;
		private ImageButton transparentButtonSortMembers;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOk;
		/// <summary>
		/// Started by OnDeactivate; its first tick cancels and closes the form.
		/// </summary>
		private System.Windows.Forms.Timer timer_closeForm;
		private System.ComponentModel.IContainer components;

		#endregion
		#region Constructors

		/// <summary>
		/// This class constructs an instance of the DimensionMembersEditor class.
		/// </summary>
		public DimensionMembersEditor()
		{
			// This call is required by the designer.
			InitializeComponent();
			// Assigned after InitializeComponent because the designer code gives the tree no image
			// list.
			m_dimensionMembersSelector.ImageList = imageList;
		}

		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Designer layout: the five image buttons sit in a row at the top, the tree starts at y
		/// 24, and OK and Cancel are anchored bottom right. AcceptButton and CancelButton map Enter
		/// and Esc to them. ControlBox is false, so there is no close box, and StartPosition is
		/// Manual, so the caller must set Location.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DimensionMembersEditor));
			this.m_dimensionMembersSelector = new MemberTreeView();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.transparentButtonSelectAll = new ImageButton();
			this.imageListCommands = new System.Windows.Forms.ImageList(this.components);
			this.transparentButtonUnselectAll = new ImageButton();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOk = new System.Windows.Forms.Button();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.transparentButtonCollapseLevel = new ImageButton();
			this.transparentButtonExpandLevel = new ImageButton();
			this.transparentButtonSortMembers = new ImageButton();
			this.timer_closeForm = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// m_dimensionMembersSelector
			// 
			this.m_dimensionMembersSelector.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.m_dimensionMembersSelector.Location = new System.Drawing.Point(8, 24);
			this.m_dimensionMembersSelector.Name = StringDecoder.Decode("ᓝᓛᓎᓎᒿᓒᓎᓠ");
			this.m_dimensionMembersSelector.Size = new System.Drawing.Size(176, 176);
			this.m_dimensionMembersSelector.TabIndex = 0;
			// 
			// imageList
			// 
			this.imageList.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject(StringDecoder.Decode("ᓒᓖᓊᓐᓎᒵᓒᓜᓝᒗᒲᓖᓊᓐᓎᒼᓝᓛᓎᓊᓖ"));
			this.imageList.TransparentColor = System.Drawing.Color.Red;
			this.imageList.Images.SetKeyName(0, StringDecoder.Decode(""));
			this.imageList.Images.SetKeyName(1, StringDecoder.Decode(""));
			this.imageList.Images.SetKeyName(2, StringDecoder.Decode(""));
			// 
			// transparentButtonSelectAll
			// 
			this.transparentButtonSelectAll.ImageIndex = 0;
			this.transparentButtonSelectAll.ImageList = this.imageListCommands;
			this.transparentButtonSelectAll.Location = new System.Drawing.Point(16, 0);
			this.transparentButtonSelectAll.Name = StringDecoder.Decode("ᓋᓞᓝᓝᓘᓗᒼᓎᓕᓎᓌᓝᒪᓕᓕ");
			this.transparentButtonSelectAll.Size = new System.Drawing.Size(20, 20);
			this.transparentButtonSelectAll.TabIndex = 3;
			this.transparentButtonSelectAll.ToolTipText = StringDecoder.Decode("ᒼᓎᓕᓎᓌᓝᒉᒪᓕᓕᒉᒶᓎᓖᓋᓎᓛᓜ");
			this.transparentButtonSelectAll.Click += new System.EventHandler(this.btnSelectAll_Click);
			// 
			// imageListCommands
			// 
			this.imageListCommands.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject(StringDecoder.Decode("ᓒᓖᓊᓐᓎᒵᓒᓜᓝᒬᓘᓖᓖᓊᓗᓍᓜᒗᒲᓖᓊᓐᓎᒼᓝᓛᓎᓊᓖ"));
			this.imageListCommands.TransparentColor = System.Drawing.Color.Red;
			this.imageListCommands.Images.SetKeyName(0, StringDecoder.Decode(""));
			this.imageListCommands.Images.SetKeyName(1, StringDecoder.Decode(""));
			this.imageListCommands.Images.SetKeyName(2, StringDecoder.Decode(""));
			this.imageListCommands.Images.SetKeyName(3, StringDecoder.Decode(""));
			this.imageListCommands.Images.SetKeyName(4, StringDecoder.Decode(""));
			this.imageListCommands.Images.SetKeyName(5, StringDecoder.Decode(""));
			this.imageListCommands.Images.SetKeyName(6, StringDecoder.Decode(""));
			// 
			// transparentButtonUnselectAll
			// 
			this.transparentButtonUnselectAll.ImageIndex = 1;
			this.transparentButtonUnselectAll.ImageList = this.imageListCommands;
			this.transparentButtonUnselectAll.Location = new System.Drawing.Point(40, 0);
			this.transparentButtonUnselectAll.Name = StringDecoder.Decode("ᓋᓞᓝᓝᓘᓗᒾᓗᓜᓎᓕᓎᓌᓝᒪᓕᓕ");
			this.transparentButtonUnselectAll.Size = new System.Drawing.Size(20, 20);
			this.transparentButtonUnselectAll.TabIndex = 4;
			this.transparentButtonUnselectAll.ToolTipText = StringDecoder.Decode("ᒭᓎᓜᓎᓕᓎᓌᓝᒉᒪᓕᓕᒉᒶᓎᓖᓋᓎᓛᓜ");
			this.transparentButtonUnselectAll.Click += new System.EventHandler(this.btnUnSelectAll_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonCancel.Location = new System.Drawing.Point(104, 208);
			this.buttonCancel.Name = StringDecoder.Decode("ᓋᓞᓝᓝᓘᓗᒬᓊᓗᓌᓎᓕ");
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = StringDecoder.Decode("ᒏᒬᓊᓗᓌᓎᓕ");
			this.buttonCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// buttonOk
			// 
			this.buttonOk.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonOk.Location = new System.Drawing.Point(16, 208);
			this.buttonOk.Name = StringDecoder.Decode("ᓋᓞᓝᓝᓘᓗᒸᓔ");
			this.buttonOk.Size = new System.Drawing.Size(75, 23);
			this.buttonOk.TabIndex = 1;
			this.buttonOk.Text = StringDecoder.Decode("ᒏᒸᒴ");
			this.buttonOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// transparentButtonCollapseLevel
			// 
			this.transparentButtonCollapseLevel.ImageIndex = 6;
			this.transparentButtonCollapseLevel.ImageList = this.imageListCommands;
			this.transparentButtonCollapseLevel.Location = new System.Drawing.Point(128, 0);
			this.transparentButtonCollapseLevel.Name = StringDecoder.Decode("ᓋᓞᓝᓝᓘᓗᒵᓎᓟᓎᓕᒭᓘᓠᓗ");
			this.transparentButtonCollapseLevel.Size = new System.Drawing.Size(20, 20);
			this.transparentButtonCollapseLevel.TabIndex = 9;
			this.transparentButtonCollapseLevel.Text = StringDecoder.Decode("ᒭ");
			this.transparentButtonCollapseLevel.ToolTipText = StringDecoder.Decode("ᒵᓎᓟᓎᓕᒉᒭᓘᓠᓗ");
			this.transparentButtonCollapseLevel.Click += new System.EventHandler(this.btnDrillDown_Click);
			// 
			// transparentButtonExpandLevel
			// 
			this.transparentButtonExpandLevel.ImageIndex = 5;
			this.transparentButtonExpandLevel.ImageList = this.imageListCommands;
			this.transparentButtonExpandLevel.Location = new System.Drawing.Point(104, 0);
			this.transparentButtonExpandLevel.Name = StringDecoder.Decode("ᓋᓞᓝᓝᓘᓗᒵᓎᓟᓎᓕᒾᓙ");
			this.transparentButtonExpandLevel.Size = new System.Drawing.Size(20, 20);
			this.transparentButtonExpandLevel.TabIndex = 8;
			this.transparentButtonExpandLevel.ToolTipText = StringDecoder.Decode("ᒵᓎᓟᓎᓕᒉᒾᓙ");
			this.transparentButtonExpandLevel.Click += new System.EventHandler(this.btnDrillUp_Click);
			// 
			// transparentButtonSortMembers
			// 
			this.transparentButtonSortMembers.ImageIndex = 2;
			this.transparentButtonSortMembers.ImageList = this.imageListCommands;
			this.transparentButtonSortMembers.Location = new System.Drawing.Point(72, 0);
			this.transparentButtonSortMembers.Name = StringDecoder.Decode("ᓒᓖᓊᓐᓎᒫᓞᓝᓝᓘᓗᒼᓘᓛᓝᒶᓎᓖᓋᓎᓛᓜ");
			this.transparentButtonSortMembers.Size = new System.Drawing.Size(20, 20);
			this.transparentButtonSortMembers.TabIndex = 10;
			this.transparentButtonSortMembers.ToolTipText = StringDecoder.Decode("ᒼᓘᓛᓝᓒᓗᓐᒉᒭᓒᓜᓊᓋᓕᓎᓍ");
			this.transparentButtonSortMembers.Click += new System.EventHandler(this.btnSortMembers_Click);
			// 
			// timer_closeForm
			// 
			this.timer_closeForm.Tick += new System.EventHandler(this.timer_closeForm_Tick);
			// 
			// DimensionMembersEditor
			// 
			this.AcceptButton = this.buttonOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(192, 240);
			this.ControlBox = false;
			this.Controls.Add(this.transparentButtonSortMembers);
			this.Controls.Add(this.transparentButtonExpandLevel);
			this.Controls.Add(this.transparentButtonCollapseLevel);
			this.Controls.Add(this.transparentButtonUnselectAll);
			this.Controls.Add(this.transparentButtonSelectAll);
			this.Controls.Add(this.m_dimensionMembersSelector);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOk);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(200, 184);
			this.Name = StringDecoder.Decode("ᒭᓒᓖᓎᓗᓜᓒᓘᓗᒶᓎᓖᓋᓎᓛᓜᒮᓍᓒᓝᓘᓛ");
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Load += new System.EventHandler(this.DimensionMembersEditor_Load);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.dimMembersEditor_MouseUp);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dimMembersEditor_MouseDown);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.dimMembersEditor_MouseMove);
			this.ResumeLayout(false);
		}

		#endregion

		#region UserCode

		#region Public Properties

		/// <summary>
		/// OlapManager to be used with the DimensionMembersEditor
		/// </summary>
		[Description("Gets or sets the Olap Manager object.")]
		[DefaultValue(null)]
		public virtual OlapManager OlapManager
		{
			get { return _olapManager; }
			set
			{
				_olapManager = value;
				// Must be set before Initialize, which reads OlapManager.LocalizationManager and
				// the manager's schema.
				m_dimensionMembersSelector.OlapManager = value;
			}
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The components container owns both image lists, the tooltip and the timer, so
			// disposing it releases them.
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// This function initializes the DimensionMembersEditor class.
		/// </summary>
		public void Initialize(DimensionDescriptor dimensionDescriptor)
		{
			// Call the function - as our class isn't a report, we'll pass in RowAxis as a parameter
			Initialize(dimensionDescriptor, DataAxisType.Rows);
		}

		/// <summary>
		/// This function initializes the DimensionMembersEditor class.
		/// </summary>
		public void Initialize(DimensionDescriptor dimensionDescriptor, DataAxisType axisType)
		{
			// Set the localized strings of the control
			OlapManager.LocalizationManager.LoadControl(this);

			// Edits go to the clone; the original is left untouched when the user cancels.
			_originalDimDescriptor = dimensionDescriptor;
			_dimDescriptor = dimensionDescriptor.Clone();
			_axisType = axisType;

			// Loads the tree with the working descriptor, so checking members in the tree updates
			// that descriptor's selection.
			m_dimensionMembersSelector.SetDimension(_dimDescriptor, axisType);

			// Set the slicer button visibility.
			if (axisType == DataAxisType.Slicers)
			{
				// On the slicer axis the whole toolbar row is hidden unless the provider allows
				// several slicer members. In that case the tree moves up 16 pixels and grows by
				// 16, for example Top 24 to 8 and Height 176 to 192.
				bool showSlicer = false;
				int iMoveDistance = 16;
				if (OlapManager != null && OlapManager.DataProvider != null && OlapManager.IsMultipleSlicerMemberSelectionAllowed())
				{
					// Multiple selection allowed: Select All and Unselect All stay visible and the
					// tree keeps its place.
					showSlicer = true;
					iMoveDistance = 0;
				}

				transparentButtonSelectAll.Visible = showSlicer;
				transparentButtonUnselectAll.Visible = showSlicer;
				transparentButtonCollapseLevel.Visible = false;
				transparentButtonExpandLevel.Visible = false;
				transparentButtonSortMembers.Visible = false;

				m_dimensionMembersSelector.Top -= iMoveDistance;
				m_dimensionMembersSelector.Height += iMoveDistance;
			}
			else
			{
				// On row and column axes the drill and sort buttons keep the visibility the
				// designer gave them.
				transparentButtonSelectAll.Visible = true;
				transparentButtonUnselectAll.Visible = true;
			}

			// Set the sorting button
			if (_dimDescriptor.MemberSortOrder == MemberSortOrder.MemberNameAscending)
			{
				// Image index per sort order: 2 for name ascending, 3 for name descending, 4 for
				// record count descending; any other order keeps the designer's image 2.
				transparentButtonSortMembers.ImageIndex = 2;
			} 
			else if (_dimDescriptor.MemberSortOrder == MemberSortOrder.MemberNameDescending)
			{
				transparentButtonSortMembers.ImageIndex = 3;
			} 
			else if (_dimDescriptor.MemberSortOrder == MemberSortOrder.RecordCountDescending)
			{
				transparentButtonSortMembers.ImageIndex = 4;
			}

			// Check if previous and next levels are valid
			if (OlapManager != null)
			{
				// GetPrevNextLevelNames fills these through ref; an empty name means there is no
				// level in that direction, which disables the matching button.
				string prevLevelName = string.Empty;
				string nextLevelName = string.Empty;

				// Update the previous and next level names
				_dimDescriptor.GetPrevNextLevelNames(OlapManager.GetDataSchema(), true, ref prevLevelName, ref nextLevelName);
				transparentButtonCollapseLevel.Enabled = prevLevelName.Length > 0;
				transparentButtonExpandLevel.Enabled = nextLevelName.Length > 0;
			}
			
			// Make the expand/collapse hidden for Kpis
			if (_dimDescriptor.DimensionName == OlapManager.MeasuresName || _dimDescriptor.DimensionName == OlapManager.KpisName)
			{
				// Measures and KPIs have no levels to drill, so both drill buttons are hidden
				// whatever their Enabled state.
				transparentButtonCollapseLevel.Visible = false;
				transparentButtonExpandLevel.Visible = false;
			}
		}

		/// <summary>
		/// DimensionDescriptor that is currently selected.
		/// </summary>
		public DimensionDescriptor GetDimensionDescriptor()
		{ 
			// This may be a different object from _dimDescriptor; btnOk_Click relies on that
			// reference to detect a change.
			return m_dimensionMembersSelector.DimensionDescriptor;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// This method handles the 'mouse down' event on the DimensionMembersEditor.
		/// </summary>
		private void dimMembersEditor_MouseDown(object sender, MouseEventArgs e)
		{
			// Screen coordinates are used because the form moves during the drag, which would
			// shift client coordinates.
			_currLoc = this.PointToScreen(new System.Drawing.Point(e.X, e.Y));
			_origLoc = new System.Drawing.Point(this.Left, this.Top);
		}

		/// <summary>
		/// This method handles the 'mouse move' event on the DimensionMembersEditor.
		/// </summary>
		private void dimMembersEditor_MouseMove(object sender, MouseEventArgs e)
		{
			// Example: mouse down at screen (500,300) with the form at (400,250), then a move to
			// (510,295). That gives sz = (-10,5) and a new location of (410,245), so the form
			// follows the pointer.
			if (!_currLoc.IsEmpty)
			{
				System.Drawing.Point pt = this.PointToScreen(new System.Drawing.Point(e.X, e.Y));
				System.Drawing.Size sz = new System.Drawing.Size(_currLoc.X - pt.X, _currLoc.Y - pt.Y);
				this.Location = new System.Drawing.Point(_origLoc.X - sz.Width, _origLoc.Y - sz.Height);
			}
		}

		/// <summary>
		/// This method handles the 'mouse up' event on the DimensionMembersEditor.
		/// </summary>
		private void dimMembersEditor_MouseUp(object sender, MouseEventArgs e)
		{
			// Clearing the point ends the drag, so later moves without a button held do nothing.
			_currLoc = System.Drawing.Point.Empty;
		}

		/// <summary>
		/// This method handles the 'select all members' event on the DimensionMembersEditor.
		/// </summary>
		private void btnSelectAll_Click(object sender, System.EventArgs e)
		{
			// Focus goes back to the tree so the keyboard stays in the member list after a toolbar
			// click.
			m_dimensionMembersSelector.CheckAll();
			m_dimensionMembersSelector.Focus();
		}

		/// <summary>
		/// This method handles the 'unselect all members' event on the DimensionMembersEditor.
		/// </summary>
		private void btnUnSelectAll_Click(object sender, System.EventArgs e)
		{
			m_dimensionMembersSelector.UncheckAll();
			m_dimensionMembersSelector.Focus();
		}

		/// <summary>
		/// This method handles the 'drill up' event on the DimensionMembersEditor.
		/// </summary>
		private void btnDrillUp_Click(object sender, System.EventArgs e)
		{
			// Does nothing without a manager. DrillUpLevel returns false when no change is made,
			// and then the tree is not reloaded.
			if (OlapManager != null)
			{
				// Get the cube schema
				CubeDataSchema cds = OlapManager.GetDataSchema();

				// Do the drillup
				if (_dimDescriptor.DrillUpLevel(cds))
				{
					// Load the corresponding dimension details
					m_dimensionMembersSelector.SetDimension(_dimDescriptor, _axisType);

					// A new level may have no checked members; checking all keeps the selection
					// from being empty.
					if (m_dimensionMembersSelector.CountCheckedNodes() == 0)
					{
						// Select all, if no members were checked.
						m_dimensionMembersSelector.CheckAll();
					}

					// Update the previous and next level names
					string prevLevelName = string.Empty;
					string nextLevelName = string.Empty;
					// Refreshes the drill buttons' Enabled state for the new level, just as
					// Initialize does.
					_dimDescriptor.GetPrevNextLevelNames(OlapManager.GetDataSchema(), true, ref prevLevelName, ref nextLevelName);
					transparentButtonCollapseLevel.Enabled = prevLevelName.Length > 0;
					transparentButtonExpandLevel.Enabled = nextLevelName.Length > 0;
				}
			}

			m_dimensionMembersSelector.Focus();
		}

		/// <summary>
		/// This method handles the 'drill down' event on the DimensionMembersEditor.
		/// </summary>
		private void btnDrillDown_Click(object sender, System.EventArgs e)
		{
			// Same as btnDrillUp_Click but calls DrillDownLevel; only a true result reloads the
			// tree and refreshes the buttons.
			if (OlapManager != null)
			{
				// Get the cube schema
				CubeDataSchema cds = OlapManager.GetDataSchema();

				// Do the drilldown
				if (_dimDescriptor.DrillDownLevel(cds))
				{
					// Load the corresponding dimension details
					m_dimensionMembersSelector.SetDimension(_dimDescriptor, _axisType);

					if (m_dimensionMembersSelector.CountCheckedNodes() == 0)
					{
						// Select all, if no members were checked.
						m_dimensionMembersSelector.CheckAll();
					}

					// Update the previous and next level names
					string prevLevelName = string.Empty;
					string nextLevelName = string.Empty;
					_dimDescriptor.GetPrevNextLevelNames(OlapManager.GetDataSchema(), true, ref prevLevelName, ref nextLevelName);
					transparentButtonCollapseLevel.Enabled = prevLevelName.Length > 0;
					transparentButtonExpandLevel.Enabled = nextLevelName.Length > 0;
				}
			}

			m_dimensionMembersSelector.Focus();
		}
		
		/// <summary>
		/// Walks memberX's ancestor chain and compares unique names, so only proper descendants
		/// match. For example, Month under Quarter under Year gives true for (Month, Year) and
		/// false for (Year, Month) or (Month, Month).
		/// </summary>
		private static bool IsChildMemberOf(Member memberX, Member memberY)
		{
			for (Member parent=memberX.ParentMember;parent!=null;parent=parent.ParentMember)
			{
				if  (parent.UniqueName == memberY.UniqueName)
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Puts an ancestor before its descendants; members on different branches are ordered by
		/// LevelDepth. Unrelated members at equal depth compare as 0, so their order after sorting
		/// is not fixed.
		/// </summary>
		private static int MemberComparison(Member memberX, Member memberY)
		{
			int returnValue = 0;
			if (IsChildMemberOf(memberX, memberY) == true)
			{
				returnValue = 1;
			}
			else if (IsChildMemberOf(memberY, memberX) == true)
			{
				returnValue = -1;
			}
			else
			{
				returnValue = memberX.LevelDepth.CompareTo(memberY.LevelDepth);
			}
			return returnValue;
		}

		/// <summary>
		/// Passed as the Comparison delegate when BuildDimensionMembers sorts the ancestor list.
		/// </summary>
		private static int MyMemberComparison(Member memberX, Member memberY)
		{
			return MemberComparison(memberX, memberY);
		}

		/// <summary>
		/// Rebuilds dimDescriptor.Members from the selected members as a tree: the unselected
		/// ancestors come first, then the selected members reached under them. The level is looked
		/// up by name and then by unique name. If it is null, AddMemberToDimension skips its
		/// default-member check.
		/// </summary>
		internal void BuildDimensionMembers(DimensionDescriptor dimDescriptor, MemberCollection currentMembers, CubeDataSchema cds)
		{
			Level level = cds.FindLevelByName(dimDescriptor.LevelName);
			if (level == null)
			{
				level = cds.FindLevelByUniqueName(dimDescriptor.LevelName);
			}

			// Build the list of branches for members
			System.Collections.Generic.List<Member> processedMembers = new System.Collections.Generic.List<Member>();
			System.Collections.Generic.List<Member> branch = new System.Collections.Generic.List<Member>();
			// For each selected member, collects ancestors that are not selected, inserting at 0
			// so the branch reads top-down. A selected ancestor discards the branch, because that
			// member is reached under the selected ancestor. An ancestor already processed stops
			// the walk but keeps the part collected so far.
			foreach (Member m in currentMembers)
			{
				Member parent = m.ParentMember;
				branch.Clear();
				for (; parent != null; parent = parent.ParentMember)
				{
					if (currentMembers.FindByUniqueName(parent.UniqueName) != null)
					{
						branch.Clear();
						break;
					}
					else if (processedMembers.Contains(parent))
					{
						break;
					}
					else
					{
						branch.Insert(0, parent);
					}
				}

				if (branch.Count > 0)
				{
					processedMembers.AddRange(branch);
				}
			}
			// After sorting, ancestors come before their descendants, so processing index i never
			// needs an entry removed from before i.
			processedMembers.Sort(new System.Comparison<Member>(MyMemberComparison));

			if (processedMembers.Count > 0)
			{
				// GetChildMembers removes processed descendants it visits. When the count shrinks,
				// i stays put and the same member runs again; a duplicate is then kept out of
				// Members by AddMemberToDimension. i advances only when a pass removes nothing.
				for (int i = 0; i < processedMembers.Count; )
				{
					int previousCount = processedMembers.Count;
					Member member = processedMembers[i];
					
					GetChildMembers(cds, dimDescriptor, level, currentMembers, member, processedMembers);

					if (processedMembers.Count == previousCount)
					{
						i++;
					}
				}
			}
			else
			{
				// No unselected ancestors were found, so Members becomes the selected members in
				// collection order.
				dimDescriptor.Members.Clear();
				foreach (Member member in currentMembers)
				{
					DimensionMemberDescriptor memberDescriptor = new DimensionMemberDescriptor(member.Name, member.UniqueName);
					dimDescriptor.Members.Add(memberDescriptor);
				}
			}
		}

		/// <summary>
		/// Returns false for an entry already in Members and for the hierarchy's default member, so
		/// neither is added.
		/// </summary>
		static bool AddMemberToDimension(DimensionDescriptor dimDescriptor, DimensionMemberDescriptor memberDescriptor, Level level)
		{
			if (dimDescriptor.Members.Contains(memberDescriptor))
			{
				return false;
			}

			if (level != null && level.ParentHierarchy != null && level.ParentHierarchy.DefaultMemberUniqueName == memberDescriptor.MemberUniqueName)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Adds parentMember and records it in ParentList, which btnOk_Click later uses to re-add
		/// expanded tuples. It then walks the children in the descriptor's sort order. Selected
		/// children are added. Unselected children still in processedMembers are handled
		/// recursively and then removed, so the outer loop does not expand them again.
		/// </summary>
		static void GetChildMembers(
			CubeDataSchema cds, 
			DimensionDescriptor dimDescriptor, 
			Level level, 
			MemberCollection currentMembers, 
			Member parentMember, 
			System.Collections.Generic.List<Member> processedMembers)
		{
			MemberCollection childMembers = parentMember.GetFilteredAndSortedChildMemberList(cds, dimDescriptor.MemberSortOrder);
			
			// Add the parentMember
			DimensionMemberDescriptor memberDescriptor = new DimensionMemberDescriptor(parentMember.Name, parentMember.UniqueName);
			if (AddMemberToDimension(dimDescriptor, memberDescriptor, level))
			{
				dimDescriptor.Members.Add(memberDescriptor);
				dimDescriptor.ParentList.Add(memberDescriptor.MemberUniqueName);
			}
			
			for (int i = 0; i < childMembers.Count; i++)
			{
				Member member = childMembers[i];
				if (currentMembers.FindByUniqueName(member.UniqueName) != null)
				{
					// The member is selected so add it
					memberDescriptor = new DimensionMemberDescriptor(member.Name, member.UniqueName);
					if (AddMemberToDimension(dimDescriptor, memberDescriptor, level))
					{
						dimDescriptor.Members.Add(memberDescriptor);
					}
				}
				else if (processedMembers.Contains(member))
				{
					// The member is in the list of processed members, so go 
					// though all of it's children and add the ones that are
					// selected and add their parents, and remove the children
					// from the processedMembers list
					GetChildMembers(cds, dimDescriptor, level, currentMembers, member, processedMembers);
					processedMembers.Remove(member);
				}
			}
		}

		/// <summary>
		/// Cycles the sort order from name ascending to name descending to record count descending
		/// and back to ascending, with the matching button image. Any other order is left
		/// unchanged.
		/// </summary>
		private void btnSortMembers_Click(object sender, System.EventArgs e)
		{
			// The current members are copied, cleared and refilled with the same entries in the
			// same order before the tree reloads.
			DimensionMemberDescriptorCollection dimMemberSelCollection = new DimensionMemberDescriptorCollection();
			foreach (DimensionMemberDescriptor memberSel in _dimDescriptor.Members)
			{
				dimMemberSelCollection.Add(memberSel);
			}

			if (_dimDescriptor.MemberSortOrder == MemberSortOrder.MemberNameAscending)
			{
				transparentButtonSortMembers.ImageIndex = 3;
				_dimDescriptor.MemberSortOrder = MemberSortOrder.MemberNameDescending;
			} 
			else if (_dimDescriptor.MemberSortOrder == MemberSortOrder.MemberNameDescending)
			{
				transparentButtonSortMembers.ImageIndex = 4;
				_dimDescriptor.MemberSortOrder = MemberSortOrder.RecordCountDescending;
			} 
			else if (_dimDescriptor.MemberSortOrder == MemberSortOrder.RecordCountDescending)
			{
				transparentButtonSortMembers.ImageIndex = 2;
				_dimDescriptor.MemberSortOrder = MemberSortOrder.MemberNameAscending;
			}
			
			_dimDescriptor.Members.Clear();
			foreach (DimensionMemberDescriptor memberSel in dimMemberSelCollection)
			{
				_dimDescriptor.Members.Add(memberSel);
			}

			// Load the corresponding dimension details
			m_dimensionMembersSelector.SetDimension(_dimDescriptor, _axisType);

			// Rebuild the member selection.
			m_dimensionMembersSelector.RebuildMemberSelection();
			m_dimensionMembersSelector.Focus();
		}

		/// <summary>
		/// This method handles the deactivation of the form.
		/// </summary>
		protected override void OnDeactivate(System.EventArgs e)
		{
			// Losing activation without OK or Cancel starts the timer, and its tick closes the
			// form as cancelled.
			base.OnDeactivate(e);

			// If the form has been closed manually we don't do anything
			if (!_manuallyClosed)
			{
				// Start the timer until we close the form
				timer_closeForm.Enabled = true;
			}
		}

		/// <summary>
		/// This method handles the 'OK' button click.
		/// </summary>
		private void btnOk_Click(object sender, System.EventArgs e)
		{
			// Without a manager nothing is applied, but the form still closes with OK.
			if (_olapManager != null)
			{
				// Get the current dimension descriptor
				DimensionDescriptor currDimDescriptor = GetDimensionDescriptor();

				// Work is done only when the tree's descriptor is not the original object and the
				// dimension is not measures or KPIs.
				if (_originalDimDescriptor != currDimDescriptor && currDimDescriptor.DimensionName != OlapManager.MeasuresName && currDimDescriptor.DimensionName != OlapManager.KpisName)
				{
					// For name ascending order, the selected unique names are resolved to Members,
					// skipping unknown ones. The list is then rebuilt with parents in tree order.
					if (currDimDescriptor.MemberSortOrder == MemberSortOrder.MemberNameAscending)
					{
						MemberCollection selMembers = new MemberCollection(_dimDescriptor);

						foreach (DimensionMemberDescriptor memberSel in currDimDescriptor.Members)
						{
							Member member = _olapManager.GetDataSchema().FindMemberByUniqueName(memberSel.MemberUniqueName, true);
							if (member != null)
							{
								selMembers.Add(member);
							}
						}

						currDimDescriptor.Members.Clear();
						// This must be done to make sure we don't mess up
						// the currently displayed members.
						BuildDimensionMembers(currDimDescriptor, selMembers, _olapManager.GetDataSchema());
					}

					// Redisplay all the axes so everything displays properly	
					AxisDescriptor currentAxisDescriptor = OlapManager.GetAxisDescriptor(_axisType);

					if (_olapManager.ShouldDrillUpAllMembers == true)
					{
						_olapManager.DrillUpAllMembers(_axisType);
					}

					// Update the report
					if (_axisType != DataAxisType.Slicers)
					{
						// Replaces the first dimension on the axis with the same name; the slicer
						// axis skips this whole block.
						for (int i = 0; i < currentAxisDescriptor.Dimensions.Count; i++)
						{
							DimensionDescriptor dimDescriptor = currentAxisDescriptor.Dimensions[i];
							if (dimDescriptor.DimensionName == currDimDescriptor.DimensionName)
							{
								currentAxisDescriptor.Dimensions[i] = currDimDescriptor;
								break;
							}
						}

						// Each stored identifier is split back into member names. For example,
						// "P([Q([R" splits into P, Q, R and is rebuilt as "P(", "[Q(", "[R". A
						// tuple containing any member of this dimension is removed, and index--
						// keeps the entry that shifts into its slot from being skipped.
						for (int index = 0; index < _olapManager.CurrentOlapReport.ExpandedTuples.Count; index++)
						{
							string expandedTuple = (string)_olapManager.CurrentOlapReport.ExpandedTuples[index];
							string[] members = expandedTuple.Split(new string[] { "([", "(*" }, System.StringSplitOptions.RemoveEmptyEntries);
							if (members.Length > 1)
							{
								members[0] = members[0] + "(";
								for (int i=1;i<members.Length-1;i++)
								{
									members[i] = "[" + members[i] + "(";
								}
								members[members.Length-1] = "[" + members[members.Length-1];
							}
							bool bIsMemberFound = false;
							foreach (string memberUniqueName in members)
							{
								Member member = _olapManager.GetDataSchema().FindMemberByUniqueName(memberUniqueName, false);
								if (member == null)
								{
									member = _olapManager.GetDataSchema().FindMemberByName(memberUniqueName, false);
								}
								if (member != null && member.GetDimension().Name == _dimDescriptor.DimensionName)
								{
									bIsMemberFound = true;
									break;
								}
							}

							if (bIsMemberFound)
							{
								_olapManager.CurrentOlapReport.ExpandedTuples.RemoveAt(index--);
							}
						}
						
						// axisIndex is the position of dim on the axis. Only dimensions before it
						// are combined with each parent member.
						int axisIndex = 0;
						foreach (DimensionDescriptor dim in currentAxisDescriptor.Dimensions)
						{

							foreach (string memberUniqueName in dim.ParentList)
							{
								Member parentMember = _olapManager.GetDataSchema().FindMemberByUniqueName(memberUniqueName, false);
								Tuple t = new Tuple();

								// For axisIndex 0 this returns the single empty tuple, so the
								// expanded tuple is just the parent member.
								Tuple []tuples = GetMemberCombos(
								                                 
									currentAxisDescriptor, 
									0, 
									axisIndex, 
									t);

								for (int j=0;j<tuples.Length;j++)
								{
									Tuple tuple = tuples[j];

									// Add the parent member
									tuple.Members.Add(parentMember);

									// Add the collapsed tuple
									string identifier = tuple.ToUniqueString();
									// Contains keeps a tuple that is already expanded from being
									// added twice.
									if (_olapManager.CurrentOlapReport.ExpandedTuples.Contains(identifier) == false)
									{
										_olapManager.CurrentOlapReport.ExpandedTuples.Add(identifier);
									}
								}
							}
							axisIndex++;
						}
					}
				}
				// Reset the dimension in the slicer/column/row to the new one
				bool prevVal = _olapManager.ShouldDrillUpAllMembers;
				// Drill-up is switched off around SetAxisDimensionDescriptor and restored
				// afterwards; this runs even when no change was detected.
				_olapManager.ShouldDrillUpAllMembers = false; // temporarily setting to false to save time 

				_olapManager.SetAxisDimensionDescriptor(_axisType, currDimDescriptor);
				_olapManager.ShouldDrillUpAllMembers = prevVal;
			}
			// Setting DialogResult closes a modal form by itself, so Close is called only when the
			// form is shown non-modally.
			_manuallyClosed = true;
			DialogResult = DialogResult.OK;
			if (!Modal)
			{
				Close();
			}
		}

		/// <summary>
		/// Builds the cartesian product of members for dimensions from currentIndex up to maxIndex,
		/// appended to tuple. For example, A {a1,a2} and B {b1} give (a1,b1) and (a2,b1). A
		/// dimension with no selection uses every member of its level. If that level is not found,
		/// the tuple is returned unextended.
		/// </summary>
		private Tuple []GetMemberCombos(AxisDescriptor axisDesc, int currentIndex, int maxIndex, Tuple tuple)
		{
			System.Collections.Generic.List<Tuple> tuples = new System.Collections.Generic.List<Tuple>();

			if (currentIndex == maxIndex)
			{
				tuples.Add(tuple);
			}
			else
			{
				System.Collections.Generic.List<string> currentMemberUniqueNames = new System.Collections.Generic.List<string>();
			
				DimensionDescriptor dimension = axisDesc.Dimensions[currentIndex];
				if (dimension.Members.Count > 0)
				{
					foreach (DimensionMemberDescriptor selectedMember in dimension.Members)
					{
						currentMemberUniqueNames.Add(selectedMember.MemberUniqueName);
					}
				}
				else
				{
					Level level = OlapManager.GetDataSchema().FindLevelByUniqueName(dimension.LevelName);
					if (level == null)
					{
						level = OlapManager.GetDataSchema().FindLevelByName(dimension.LevelName);
					}
					if (level != null)
					{
						foreach (Member member in level.Members)
						{
							currentMemberUniqueNames.Add(member.UniqueName);
						}
					}
					else
					{
						tuples.Add(tuple);
					}
				}

				if (currentMemberUniqueNames == null)
				{
					return tuples.ToArray();
				}

				foreach (string memberUniqueName in currentMemberUniqueNames)
				{
					// Each branch gets its own copy of the member list, so sibling tuples do not
					// share members.
					Tuple newTuple = new Tuple();
					foreach (Member m in tuple.Members)
					{
						newTuple.Members.Add(m);
					}

					// Each name is tried as a unique name first and then as a plain name, as in
					// the tuple cleanup in btnOk_Click.
					Member member = OlapManager.GetDataSchema().FindMemberByUniqueName(memberUniqueName, false);
					if (member == null)
					{
						member = OlapManager.GetDataSchema().FindMemberByName(memberUniqueName, false);
					}
					newTuple.Members.Add(member);
					tuples.AddRange(GetMemberCombos(axisDesc, currentIndex+1, maxIndex, newTuple));
				}
			}

			return tuples.ToArray();
		}

		/// <summary>
		/// This method handles the 'Cancel' button click.
		/// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{		
			// Marks a manual close so the deactivation does not start the timer; the caller's
			// descriptor stays as it was.
			_manuallyClosed = true;
			DialogResult = DialogResult.Cancel;
			if (!Modal)
			{
				Close();
			}
		}

		/// <summary>
		/// This method handles the automatic close event on the DimensionMembersEditor.
		/// </summary>
		private void timer_closeForm_Tick(object sender, System.EventArgs e)
		{
			// Disabling the timer first makes it fire only once.
			timer_closeForm.Enabled = false;
			DialogResult = DialogResult.Cancel;
			if (!Modal)
			{
				Close();
			}
		}

		/// <summary>
		/// This method initializes the tooltips for all the buttons in the 
		/// DimensionMembersEditor.
		/// </summary>
		private void InitializeTooltips(System.Windows.Forms.Control control)
		{
			// Only ImageButtons get a tooltip, taken from their own ToolTipText; other controls
			// are ignored.
			ImageButton tbutton = control as ImageButton;

			if (tbutton != null)
			{
				this.toolTip.SetToolTip(tbutton, tbutton.ToolTipText);
			}
		}

		/// <summary>
		/// This method handles initialize of DimensionMembersEditor.
		/// </summary>
		private void DimensionMembersEditor_Load(object sender, System.EventArgs e)
		{
			// Controls holds only the form's direct children, which include every toolbar button
			// added in InitializeComponent.
			foreach (Control control in Controls)
			{
				InitializeTooltips(control);
			}		
		}

		#endregion

		#endregion
	}
}
