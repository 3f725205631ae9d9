using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections;
using System.Xml.Serialization;
using System.ComponentModel.Design;
using Dundas.Charting.WinControl.ToolBox;
using Dundas.Charting.WinControl;

//
// Cool Bar Slot class
//

[Description("Cool Bar Slot class"),
]
internal class CoolBarSlot : System.Windows.Forms.Control
{
	//
	// Member variables
	//
	[Description("The cool bar collection of cool bars in this slot"),
	]
	private CoolBarCollection list;

	/// <summary>
	/// This order is kept separately from Bars and decides the sequence in which ArrangeContents
	/// places the bars. A later-placed bar pushes already-placed neighbours aside.
	/// </summary>
	[Description("The cool bar simple collection for the drawing order"),
	]
	private DrawingOrderList order;

	[Description("The desired size for this slot"),
	]
	private Size size;

	[Description("The cool bar dock that owns this slot"),
	]
	private CoolBarDock coolBarDock;

	//
	// Constructor
	//

	[Description("Constructor"),
	]
	public CoolBarSlot()
	{
		// Initialize member variables
		this.size = new Size(this.Width, 20);
		this.list = new CoolBarCollection(this);
		this.order = new DrawingOrderList();

		// Control styles
		this.SetStyle(ControlStyles.ResizeRedraw, false);
		this.SetStyle(ControlStyles.Selectable, false);
		this.SetStyle(ControlStyles.DoubleBuffer, true);
		this.SetStyle(ControlStyles.UserPaint, true);
		this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
		this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
		this.TabStop = false;
	}

	//
	// Properties
	//

	public Size DesiredSize
	{
		get { return this.size; }
		set {
			// Relayout runs only on a real change, so assigning the same size causes no layout
			// pass.
			if (value != this.size) {
				this.size = value;
				this.Relayout();
			}
		}
	}

	public CoolBarCollection Bars
	{
		get { return this.list; }
	}

	public DrawingOrderList DrawingOrder
	{
		get { return this.order; }
	}

	public new CoolBarDock Dock
	{
		get { return this.coolBarDock; }
		set {
			// Assigning a dock only stores it. From then on Relayout and OnResize defer all sizing
			// to the dock.
			if (value != this.coolBarDock) {
				this.coolBarDock = value;
			}
		}
	}

	//
	// Methods
	//

	public void MoveBarToEnd(CoolBar bar)
	{
		int index = this.DrawingOrder.IndexOf(bar);

		// The bar must already be in the drawing order. A bar that was never added through Bars
		// has no entry to move.
		if (index == -1) {
			throw new InvalidOperationException(StringDecoder.Decode("ᒬᓘᓘᓕᒉᓋᓊᓛᒉᓗᓘᓝᒉᓏᓘᓞᓗᓍᒉᓒᓗᒉᓍᓛᓊᓠᓒᓗᓐᒉᓘᓛᓍᓎᓛ"));
		}

		// If the bar is already last, the order stays unchanged.
		if (index == (this.DrawingOrder.Count - 1))
			return;

		// Removing the bar and appending it again makes it the last one placed, so it keeps its
		// position most strongly against overlapping bars.
		this.DrawingOrder.RemoveAt(index);
		this.DrawingOrder.Add(bar);
	}

	[Description("Recalculate the size of the contents"),
	]
	public void RecalculateSize()
	{
		// So we know the size of the bar so set that
		int height = 0;

		// The slot height is the tallest bar: bars of 22 and 26 give 26. With no bars the height
		// is 0, and the width stays at the current control width.
		foreach (CoolBar bar in this.Bars) {
			bar.RecalcSize();
			height = (height > bar.Size.Height) ? height : bar.Size.Height;
		}

		// Our size is up to the items parent control
		this.size = new Size(this.Width, height);
	}


	[Description("Resize and redraw the contents"),
	]
	public void Relayout()
	{
		// With a dock, the dock sizes and redraws every slot. Otherwise the slot sizes itself from
		// its bars and stays at its current location.
		if (this.Dock != null) {
			this.Dock.ResizeAndRedraw();
		}
		else {
			this.RecalculateSize();
			this.ArrangeContents(new Rectangle(this.Location, this.DesiredSize));
		}
	}

	[Description("Resize the contents to a given size"),
	]
	public void ArrangeContents(Rectangle rect)
	{
		// Resize the overall slot
		this.Bounds = rect;

		// Position the item sizers
		CoolBarRectangleCollection altItems = new CoolBarRectangleCollection();

		// Each bar starts from its own current location and size. LayoutItem keeps altItems sorted
		// by left edge and resolves overlaps after every insert.
		foreach (CoolBar bar in this.DrawingOrder) {
			Rectangle r = new Rectangle(bar.Location, bar.Size);
			this.LayoutItem(bar, r, ref altItems);
		}

		// Resize all the item sizers now
		foreach (CoolBarRectangle altItem in altItems) {
			// Bars are resized only after all placements are settled, so each bar is moved once,
			// to its final bounds.
			altItem.CoolBar.ResizeContent(altItem.Bounds);
		}
	}

	/// <summary>
	/// Example with a client width of 100: an existing item [0,60) and a new item at 40, 30 wide.
	/// The left pass moves the existing item to [-20,40), the left clamp brings it back to [0,60),
	/// and the final pass moves the new item to [60,90). Items are only shifted, never shrunk, so a
	/// row wider than the client area still runs past the right edge.
	/// </summary>
	private void LayoutItem(CoolBar bar, Rectangle rectItem, ref CoolBarRectangleCollection altItems)
	{
		// Find correct spot to insert sorted on left to right
		int index = -1;
		int i;

		for (i = 0; i < altItems.Count; i++) {
			// Because the test is <=, a new item with the same left edge as an existing one is
			// inserted before it.
			if (rectItem.Left <= altItems[i].Bounds.Left) {
				index = i;
				break;
			}
		}

		// Not found, then at end
		if (index == -1) {
			index = altItems.Count;
		}

		// Insert the new item
		altItems.Insert(index, new CoolBarRectangle(bar, rectItem));

		// Now check all items for overlaps
		Rectangle r;
		int offset;

		// First, process left to right, pushing items to the right
		for (i = index; i < (altItems.Count - 1); i++) {
			// Does this item overlap the one after it
			if (altItems[i].Bounds.Right > altItems[i + 1].Bounds.Left) {
				r = altItems[i + 1].Bounds;
				offset = (altItems[i].Bounds.Right) - (altItems[i + 1].Bounds.Left);
				r.Offset(offset, 0);
				altItems[i + 1].Bounds = r;
			}
		}

		// Check if last in the row goes off to the far right
		Rectangle lastItem = altItems[altItems.Count - 1].Bounds;

		// Only the last item is pulled back inside the right edge. The right-to-left pass then
		// carries that shift to any items it now overlaps.
		if (lastItem.Right > this.ClientRectangle.Right) {
			r = altItems[altItems.Count - 1].Bounds;
			offset = (this.ClientRectangle.Right) - (altItems[altItems.Count - 1].Bounds.Right);
			r.Offset(offset, 0);
			altItems[altItems.Count - 1].Bounds = r;
		}

		// Next process right to left, pushing items to the left
		for (i = altItems.Count - 1; i > 0; i--) {
			// Does this item overlap the one before it
			if (altItems[i].Bounds.Left < altItems[i - 1].Bounds.Right) {
				r = altItems[i - 1].Bounds;
				offset = (altItems[i].Bounds.Left) - (altItems[i - 1].Bounds.Right);
				r.Offset(offset, 0);
				altItems[i - 1].Bounds = r;
			}

		}

		// Check if first in the row goes off to the far left
		Rectangle firstItem = altItems[0].Bounds;

		// Clamping the first item to the left edge can reopen overlaps, which is why a final
		// left-to-right pass follows.
		if (firstItem.Left < ClientRectangle.Left) {
			r = altItems[0].Bounds;
			offset = (ClientRectangle.Left) - (altItems[0].Bounds.Left);
			r.Offset(offset, 0);
			altItems[0].Bounds = r;
		}

		// Do left to right one more time to be safe
		for (i = 0; i < (altItems.Count - 1); i++) {
			// Does this item overlap the one after it
			if (altItems[i].Bounds.Right > altItems[i + 1].Bounds.Left) {
				r = altItems[i + 1].Bounds;
				offset = (altItems[i].Bounds.Right) - (altItems[i + 1].Bounds.Left);
				r.Offset(offset, 0);
				altItems[i + 1].Bounds = r;
			}
		}
	}

	//
	// Event handlers
	//

	[Description("Handle the resize event to layout the contents"),
	]
	protected override void OnResize(EventArgs e)
	{
		// Only do stuff if not part of a dock
		if (this.Dock == null) {
			// A docked slot gets its layout from the dock, so resizing it here would duplicate
			// that work.
			this.Relayout();
		}
		base.OnResize(e);
	}
}


//
// Cool Bar Collection class
//

[Description("Cool Bar Collection class"),
]
internal sealed class CoolBarCollection : CollectionBase
{
	//
	// Member variables
	//

	[Description("The owner of this collection"),
	]
	private CoolBarSlot coolBarSlot;

	//
	// Constructor
	//

	[Description("Constructor"),
	]
	public CoolBarCollection(CoolBarSlot owner)
	{
		this.coolBarSlot = owner;
	}

	//
	// Properties
	//

	public CoolBarSlot Owner
	{
		get { return this.coolBarSlot; }
	}

	//
	// Indexer
	//

	public CoolBar this[int index]
	{
		get { return this.List[index] as CoolBar; }
		set { this.List[index] = value; }
	}

	//
	// Methods
	//

	[Description("Add a cool bar"),
	]
	public int AddBar(CoolBar item)
	{
		return this.List.Add(item);
	}


	[Description("Insert a cool bar"),
	]
	public void InsertBar(int index, CoolBar item)
	{
		this.List.Insert(index, item);
	}

	[Description("Remove a cool bar"),
	]
	public void RemoveBar(CoolBar item)
	{
		this.List.Remove(item);
	}

	[Description("Return index of a cool bar"),
	]
	public int BarIndexOf(CoolBar item)
	{
		return this.List.IndexOf(item);
	}

	[Description("Check for a cool bar"),
	]
	public bool ContainsBar(CoolBar item)
	{
		return this.List.Contains(item);
	}

	//
	// Event handlers
	//

	[Description("Handle the insert event"),
	]
	protected override void OnInsert(int index, object item)
	{
		CoolBar bar = item as CoolBar;

		if (bar != null) {
			// A bar is owned, parented and appended to the drawing order before the list insert
			// completes. Items that are not CoolBars are stored but never attached.
			bar.SetOwner(this.Owner);
			this.Owner.Controls.Add(bar);
			// A newly inserted bar always goes to the end of the drawing order, whatever its index
			// in Bars.
			this.Owner.DrawingOrder.Add(bar);
		}

		base.OnInsert(index, item);
	}

	[Description("Handle the insert complete event"),
	]
	protected override void OnInsertComplete(int index, object item)
	{
		base.OnInsertComplete(index, item);
		// Layout runs only after the list change has completed, so the new bar is already counted.
		this.Owner.Relayout();
	}


	[Description("Handle the set event"),
	]
	protected override void OnSet(int index, object oldItem, object newItem)
	{
		// The old bar is detached before the new one is attached. Setting the same bar again
		// removes it and re-adds it at the end of the drawing order.
		CoolBar bar = oldItem as CoolBar;

		if (bar != null) {
			bar.SetOwner(null);
			this.Owner.Controls.Remove(bar);
			this.Owner.DrawingOrder.Remove(bar);
		}

		bar = newItem as CoolBar;

		if (bar != null) {
			bar.SetOwner(this.Owner);
			this.Owner.Controls.Add(bar);
			this.Owner.DrawingOrder.Add(bar);
		}

		base.OnSet(index, oldItem, newItem);
	}

	[Description("Handle the set complete event"),
	]
	protected override void OnSetComplete(int index, object oldItem, object newItem)
	{
		base.OnSetComplete(index, oldItem, newItem);
		this.Owner.Relayout();
	}

	[Description("Handle the remove event"),
	]
	protected override void OnRemove(int index, object item)
	{
		CoolBar bar = item as CoolBar;

		if (bar != null) {
			bar.SetOwner(null);
			this.Owner.Controls.Remove(bar);
			this.Owner.DrawingOrder.Remove(bar);
		}

		base.OnRemove(index, item);
	}

	[Description("Handle the remove complete event"),
	]
	protected override void OnRemoveComplete(int index, object item)
	{
		base.OnRemoveComplete(index, item);
		this.Owner.Relayout();
	}

	[Description("Handle the clear event"),
	]
	protected override void OnClear()
	{
		// Every bar is detached before the list empties. The one relayout happens in
		// OnClearComplete.
		foreach (CoolBar bar in this.List) {
			bar.SetOwner(null);
			this.Owner.Controls.Remove(bar);
			this.Owner.DrawingOrder.Remove(bar);
		}

		base.OnClear();
	}

	[Description("Handle the clear complete event"),
	]
	protected override void OnClearComplete()
	{
		base.OnClearComplete();
		this.Owner.Relayout();
	}
}
