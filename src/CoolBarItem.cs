using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

#region CoolBarItem

/// <summary>
/// Cool Bar Item class
/// </summary>
[Description("Cool Bar Item class")]
internal class CoolBarItem
{
	#region Attributes

	/// <summary>
	/// The cool bar owner of the item
	/// </summary>
	[Description("The cool bar owner of the item")]
	private CoolBar _owner;

	/// <summary>
	/// The tooltip text for this item
	/// </summary>
	[Description("The tooltip text for this item")]
	private string _tooltip = "";

	/// <summary>
	/// The tag is kept on the item only and is never copied to Control.Tag.
	/// </summary>
	private object _tag;

	#endregion // Attributes

	#region Construction

	/// <summary>
	/// Constructor
	/// </summary>
	[Description("Constructor")]
	public CoolBarItem()
	{
	}

	#endregion // Construction

	#region Properties

	/// <summary>
	/// The Control for this cool bar item
	/// </summary>
	[Browsable(true),
	Category("Data"),
	Description("The Control for this cool bar item")]
	public virtual Control Control
	{
		// The base item has no control and measures as 0x0. Subclasses supply both.
		get { return null; }
	}

	/// <summary>
	/// The tooltip text for this item
	/// </summary>
	[Description("The tooltip text for the underlying control")]
	public string ToolTipText
	{
		get 
		{ 
			return _tooltip; 
		}
		set
		{
			// The tooltip is pushed to the owner only when the text changes and an Owner is
			// already set. An Owner assigned later does not receive the existing text until the
			// text changes again.
			if (value != _tooltip)
			{
				_tooltip = value;

				if (this.Owner != null)
					this.Owner.ToolTip.SetToolTip(this.Control, this.ToolTipText);
			}
		}
	}

	/// <summary>
	/// The cool bar owner of the item
	/// </summary>
	[Description("The cool bar owner of the item")]
	public CoolBar Owner
	{
		get { return _owner; }
		set { _owner = value; }
	}

	/// <summary>
	/// The tag for the underlying control
	/// </summary>
	[Description("The tag for the underlying control")]
	public object Tag
	{
		get 
		{
			return _tag;
		}
		set
		{
			_tag = value;
		}
	}

	#endregion // Properties

	#region Methods

	/// <summary>
	/// Recalculate the size of the contents
	/// </summary>
	[Description("Recalculate the size of the contents")]
	public virtual Size RecalcSize()
	{
		return new Size();
	}

	/// <summary>
	/// Recalculate the layout of the contents
	/// </summary>
	[Description("Recalculate the layout of the contents")]
	public virtual void RecalcLayout()
	{
		// do nothing
	}

	/// <summary>
	/// Resize the contents to a given size
	/// </summary>
	[Description("Resize the contents to a given size")]
	public virtual void ResizeContent(Size size)
	{
		// do nothing
	}

	#endregion // Methods
}

#endregion // CoolBarItem

#region CoolBarComboBoxItem

/// <summary>
/// Cool Bar Combo Box class
/// </summary>
[Description("Cool Bar Combo Box class")]
internal class CoolBarComboBoxItem : CoolBarItem
{
	#region Attributes

	/// <summary>
	/// The combo box behind the cool bar item
	/// </summary>
	[Description("The combo box behind the cool bar item")]
	private CoolBarComboBoxControl _comboBox;

	/// <summary>
	/// Private delegate fields back the public events, so raising them goes through the virtual On
	/// methods below.
	/// </summary>
	private EventHandler _selectedIndexChanged;
	private EventHandler _textChanged;

	#endregion // Attributes

	#region Construction

	/// <summary>
	/// Constructor
	/// </summary>
	[Description("Constructor")]
	public CoolBarComboBoxItem(int comboWidth)
	{
		// create the combo box
		_comboBox = new CoolBarComboBoxControl(this, comboWidth);
	}

	#endregion // Construction

	#region Properties

	/// <summary>
	/// The Control inside the cool bar item
	/// </summary>
	[Description("The Control inside the cool bar item"),
	Browsable(true),
	Category("Data")]
	public override System.Windows.Forms.Control Control
	{
		get {
			return _comboBox;
		}
	}

	#endregion // Properties

	#region Methods

	/// <summary>
	/// Recalculates the size of the combo box contents
	/// </summary>
	[Description("Recalculates the size of the combo box contents")]
	public override Size RecalcSize()
	{
		return _comboBox.ComputeSize();
	}

	/// <summary>
	/// Recalculate the layout of the combo box contents
	/// </summary>
	[Description("Recalculate the layout of the combo box contents")]
	public override void RecalcLayout()
	{
		// With an owner, the whole bar is recalculated. Without one, the combo box is sized
		// directly to its own computed size.
		if (this.Owner != null)
			this.Owner.Recalculate();
		else
			this.ResizeContent(this.RecalcSize());
	}

	/// <summary>
	/// Resize the contents of the combo box to a given size
	/// </summary>
	[Description("Resize the contents of the combo box to a given size")]
	public override void ResizeContent(Size size)
	{
		_comboBox.Size = size;
	}

	/// <summary>
	/// Occurs when the selected index of the combo box changes
	/// </summary>
	public event EventHandler SelectedIndexChanged
	{
		add
		{
			_selectedIndexChanged += value; 
		}
		remove
		{
			_selectedIndexChanged -= value;
		}
	}

	/// <summary>
	/// Raises the SelectedIndexChanged event
	/// </summary>
	[Description("Raises the SelectedIndexChanged event")]
	public void RaiseSelectedIndexChanged()
	{
		OnSelectedIndexChanged(EventArgs.Empty);
	}

	/// <summary>
	/// Handles the SelectedIndexChanged event
	/// </summary>
	[Description("Handles the SelectedIndexChanged event")]
	protected virtual void OnSelectedIndexChanged(EventArgs e)
	{
		if (_selectedIndexChanged != null)
			_selectedIndexChanged(this, e);
	}
	
	/// <summary>
	/// Occurs when the text of the combo box changes
	/// </summary>
	public event EventHandler TextChanged
	{
		add
		{
			_textChanged += value;
		}
		remove
		{
			_textChanged -= value;
		}
	}

	/// <summary>
	/// Raises the TextChanged event
	/// </summary>
	[Description("Raises the TextChanged event")]
	public void RaiseTextChanged()
	{
		OnTextChanged(EventArgs.Empty);
	}

	/// <summary>
	/// Handles the TextChanged event
	/// </summary>
	[Description("Handles the TextChanged event")]
	protected virtual void OnTextChanged(EventArgs e)
	{
		if (_textChanged != null)
			_textChanged(this, e);
	}
	#endregion // Methods
}

#endregion // CoolBarComboBoxItem

#region CoolBarComboBoxControl

/// <summary>
/// Cool Bar Combo Box Control class
/// </summary>
[Description("Cool Bar Combo Box Control class")]
internal class CoolBarComboBoxControl : ComboBox
{
	#region Attributes

	/// <summary>
	/// The outer combo box item for this control
	/// </summary>
	[Description("The outer combo box item for this control")]
	private CoolBarComboBoxItem _comboBoxItem;

	/// <summary>
	/// The width of the combo box
	/// </summary>
	[Description("The width of the combo box")]
	private int _width;
	/// <summary>
	/// The height of the combo box
	/// </summary>
	[Description("The height of the combo box")]
	private int _height;

	/// <summary>
	/// The in-population semaphore.
	/// </summary>
	[Description("The in-population semaphore.")]
	private bool _populatingFlag;

	#endregion // Attributes

	#region Construction

	/// <summary>
	/// Constructor
	/// </summary>
	[Description("Constructor")]
	public CoolBarComboBoxControl(CoolBarComboBoxItem comboBox, int comboWidth)
	{
		// store the outer combo box object
		_comboBoxItem = comboBox;

		// initialize the size
		_width = comboWidth;
		// The height is captured from the ComboBox default at construction time, and the width
		// comes from the constructor argument. ComputeSize keeps returning these two values even
		// if the control is resized later.
		_height = Height;

		// initialize the style
		SetStyle(ControlStyles.Selectable, false);
		// Together with the Selectable style being off, this keeps the combo box out of the tab
		// order.
		TabStop = false;
	}

	#endregion // Construction

	#region Properties

	/// <summary>
	/// The CoolBar that owns this control.
	/// </summary>
	public CoolBar Owner
	{
		get { return _comboBoxItem.Owner; }
	}

	/// <summary>
	/// The outer cool bar combo box item for this control
	/// </summary>
	public CoolBarComboBoxItem ComboBoxItem
	{
		get { return _comboBoxItem; }
	}

	/// <summary>
	/// Whether the combo is populating or not.
	/// </summary>
	public bool Populating
	{
		// Callers set this while filling the list, so that programmatic changes do not reach the
		// item's events. The ComboBox's own events still fire.
		get { return _populatingFlag; }
		set { _populatingFlag = value; }
	}

	#endregion // Properties

	#region Methods

	/// <summary>
	/// Recalculates the size of the combo box contents
	/// </summary>
	[Description("Recalculates the size of the combo box contents")]
	public Size ComputeSize()
	{
		return new Size(_width, _height);
	}

	/// <summary>
	/// Handles the selected index changed event
	/// </summary>
	/// <param name="e"></param>
	[Description("Handles the selected index changed event")]
	protected override void OnSelectedIndexChanged(EventArgs e)
	{
		// The item's subscribers run before the base ComboBox raises its own SelectedIndexChanged
		// event.
		if (!Populating)
			ComboBoxItem.RaiseSelectedIndexChanged();

		base.OnSelectedIndexChanged(e);
	}

	/// <summary>
	/// Handles the text changed event
	/// </summary>
	/// <param name="e"></param>
	[Description("Handles the text changed event")]
	protected override void OnTextChanged(EventArgs e)
	{
		// This is suppressed during population in the same way as SelectedIndexChanged, and the
		// item is notified before the base event.
		if (!Populating)
			ComboBoxItem.RaiseTextChanged();

		base.OnTextChanged(e);
	}

	#endregion // Methods
}

#endregion // CoolBarComboBoxControl
