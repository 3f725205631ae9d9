using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

#region CoolBar

/// <summary>
/// Cool Bar class: one horizontal band of cool bar items inside a cool bar slot
/// </summary>
internal class CoolBar : Control
{
	#region Attributes

	private CoolBarItemCollection _buttons;
	private CoolBarSlot _owner;
	private BarGripper _gripper;
	private ToolTip _toolTip = new ToolTip();
	private bool _showGripper = true;

	#endregion // Attributes

	#region Construction

	/// <summary>
	/// Constructor
	/// </summary>
	public CoolBar()
	{
		_buttons = new CoolBarItemCollection(this);
		_gripper = new BarGripper(this);
		Controls.Add(_gripper);

		SetStyle(ControlStyles.Selectable, false);
		SetStyle(ControlStyles.DoubleBuffer, true);
		SetStyle(ControlStyles.UserPaint, true);
		SetStyle(ControlStyles.AllPaintingInWmPaint, true);
		SetStyle(ControlStyles.SupportsTransparentBackColor, true);
		TabStop = false;
	}

	#endregion // Construction

	#region Properties

	/// <summary>
	/// The items of the bar, left to right
	/// </summary>
	public CoolBarItemCollection Buttons
	{
		get { return _buttons; }
	}

	/// <summary>
	/// The images that the buttons draw by their image ID
	/// </summary>
	public ImageList ImageList { get; set; }

	/// <summary>
	/// Whether 2 pixels stay free above and below the items
	/// </summary>
	public bool BandVerticalMargins { get; set; } = true;

	/// <summary>
	/// Whether the bar starts with a gripper to drag it
	/// </summary>
	public bool ShowGripper
	{
		get { return _showGripper; }
		set { _showGripper = value; _gripper.Visible = value; }
	}

	/// <summary>
	/// Whether backgrounds are painted with a gradient instead of solid
	/// </summary>
	public bool Flat { get; set; }

	public bool ShowVistaStyle
	{
		get { return Flat; }
	}

	/// <summary>
	/// The slot that hosts the bar
	/// </summary>
	public CoolBarSlot Owner
	{
		get { return _owner; }
	}

	/// <summary>
	/// The tooltip of the items
	/// </summary>
	public ToolTip ToolTip
	{
		get { return _toolTip; }
	}

	#endregion // Properties

	#region Methods

	public ImageList GetImageList()
	{
		return ImageList;
	}

	public bool IsFlatStyle()
	{
		return Flat;
	}

	public void SetOwner(CoolBarSlot owner)
	{
		_owner = owner;
	}

	/// <summary>
	/// Sets the size to the item widths summed and the height of the tallest item
	/// </summary>
	public void RecalcSize()
	{
		// Width starts with the gripper so the items follow it: a 7 x 16 gripper and items of 24 x
		// 22 and 40 x 22 give 71 x 22, or 71 x 26 with margins.
		Size size = _showGripper ? _gripper.ComputeContentSize() : Size.Empty;

		foreach (CoolBarItem item in _buttons)
		{
			Size itemSize = item.RecalcSize();
			size.Width += itemSize.Width;
			size.Height = Math.Max(size.Height, itemSize.Height);
		}

		if (BandVerticalMargins)
			size.Height += 4;

		Size = size;
	}

	/// <summary>
	/// Takes the given bounds and places the items left to right, centred vertically
	/// </summary>
	public void ResizeContent(Rectangle bounds)
	{
		Bounds = bounds;
		int x = 0;

		if (_showGripper)
		{
			_gripper.ResizeGripper(_gripper.ComputeContentSize());
			// Centred vertically: a bar 26 high puts the 16-high gripper at Y = 5.
			_gripper.Location = new Point(0, (Height - _gripper.Height) / 2);
			x = _gripper.Width;
		}

		foreach (CoolBarItem item in _buttons)
		{
			Size size = item.RecalcSize();
			item.ResizeContent(size);
			// Each item's control starts where the previous one ended; a hidden gripper leaves x
			// at 0.
			item.Control.Location = new Point(x, (Height - size.Height) / 2);
			x += size.Width;
		}
	}

	/// <summary>
	/// Lays the bar out again through its slot, or by itself without one
	/// </summary>
	public void RecalcLayout()
	{
		// With a slot, the slot lays out its bars; only a bar without one sizes and places itself
		// within its current bounds.
		if (_owner != null)
		{
			_owner.Relayout();
		}
		else
		{
			RecalcSize();
			ResizeContent(Bounds);
		}
	}

	public void RefreshLayout()
	{
		RecalcLayout();
	}

	public void Recalculate()
	{
		RecalcLayout();
	}

	/// <summary>
	/// new hides the Layout event of Control by name only; through a Control reference the event is
	/// still what is reached.
	/// </summary>
	public new void Layout()
	{
		RecalcLayout();
	}

	/// <summary>
	/// Moves the bar to the given place in its slot
	/// </summary>
	public new void Move(Point location)
	{
		// The location is set first so that the relayout starts from it.
		Location = location;
		RecalcLayout();
	}

	protected override void OnPaintBackground(PaintEventArgs e)
	{
		if (!Flat || BackColor == Color.Transparent)
		{
			base.OnPaintBackground(e);
			return;
		}

		using (Brush b = new LinearGradientBrush(new Rectangle(0, 0, 16, Height), ColorBuilder.Scale(BackColor, 1.3), ColorBuilder.Scale(BackColor, 0.5), 90f))
		{
			e.Graphics.FillRectangle(b, ClientRectangle);
		}
	}

	/// <summary>
	/// Releases the tooltip of the items with the bar (a component, not a child control)
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing)
			_toolTip.Dispose();
		base.Dispose(disposing);
	}

	#endregion // Methods
}

#endregion // CoolBar

#region CoolBarItemCollection

/// <summary>
/// Cool Bar Item Collection class: the items of a cool bar, whose controls it puts on the bar
/// </summary>
internal sealed class CoolBarItemCollection : CollectionBase
{
	private CoolBar _owner;

	public CoolBarItemCollection(CoolBar owner)
	{
		_owner = owner;
	}

	public int Add(CoolBarItem item)
	{
		return List.Add(item);
	}

	/// <summary>
	/// Runs before the item is in the list: the control joins the bar and gets its tooltip.
	/// </summary>
	protected override void OnInsert(int index, object item)
	{
		CoolBarItem barItem = (CoolBarItem)item;
		barItem.Owner = _owner;
		_owner.Controls.Add(barItem.Control);
		_owner.ToolTip.SetToolTip(barItem.Control, barItem.ToolTipText);
		base.OnInsert(index, item);
	}

	protected override void OnInsertComplete(int index, object item)
	{
		base.OnInsertComplete(index, item);
		// The bar is laid out only after the insert completes, so the new item is counted.
		_owner.RecalcLayout();
	}

	protected override void OnClear()
	{
		// OnClear runs while the list still holds the items, so each control can be taken off the
		// bar.
		foreach (CoolBarItem item in List)
		{
			item.Owner = null;
			_owner.Controls.Remove(item.Control);
			// The items are not used again; a removed control would still get its queued paint under Mono
			item.Control.Dispose();
		}

		base.OnClear();
	}

	protected override void OnClearComplete()
	{
		base.OnClearComplete();
		_owner.RecalcLayout();
	}
}

#endregion // CoolBarItemCollection
