/*
 * Lets the user drag a cool bar by its grip handle, and paints the handle's dotted pattern. A
 * left-button press records where inside the bar the mouse grabbed it and sets the Down flag.
 * While that flag is set, each mouse move slides the bar horizontally within its slot. Once the
 * pointer leaves the slot's top or bottom edge, the bar moves into a neighbouring or newly
 * inserted slot of the dock and the layout is recalculated. Releasing the left button clears the
 * flag.
 */
using System;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Windows.Forms;

internal class BarGripper : Control
{

	[Description("The cool bar owner of this control")]
	private CoolBar m_owner = null;

	[Description("The current gripper state")]
	private GripperState m_gripperState;

	/// <summary>
	/// Offset of the grab point inside the bar at mouse-down; subtracting it on every move keeps
	/// that point under the cursor.
	/// </summary>
	[Description("The size of the delta position for dragging")]
	private Size m_delta;

	/// <summary>
	/// Set for the duration of a drag step, so OnMouseMove calls raised while the bar is moved or
	/// relaid out return without acting.
	/// </summary>
	[Description("Semaphore for the move logic")]
	private bool m_handlingEvent;

	/// <summary>
	/// Screen position at the last slot change, or (0,0) before any. Slot changes are considered
	/// only once the mouse is more than 2 pixels away from it on either axis.
	/// </summary>
	[Description("The mouse last position on moving the owner from one slot to another")]
	private Point m_currentPosition = new Point(0, 0);



	[Description("The gripper state enumeration.")]
	[Flags]
	public enum GripperState
	{
		Down = 0x1
	}

	[Description("Constructor.")]
	public BarGripper(CoolBar owner)
	{
		m_owner = owner;

		SetStyle(ControlStyles.ResizeRedraw, true);
		SetStyle(ControlStyles.Selectable, false);
		SetStyle(ControlStyles.DoubleBuffer, true);
		SetStyle(ControlStyles.UserPaint, true);
		SetStyle(ControlStyles.AllPaintingInWmPaint, true);

		Cursor = Cursors.SizeAll;
		TabStop = false;
	}


	[Description("Gets the gripping state of the control")]
	public bool IsDown
	{
		get
		{
			return (m_gripperState & GripperState.Down) == GripperState.Down;
		}

		set
		{
			if (value && !IsDown)
			{
				m_gripperState |= GripperState.Down;
			}
			else if ((value == false) && IsDown)
			{
				m_gripperState &= ~GripperState.Down;
			}
		}
	}


	[Description("Sets and retrieves the owner of this gripper")]
	public CoolBar Owner
	{
		get
		{
			return m_owner;
		}
		set
		{
			if (value != m_owner)
			{
				m_owner = value;
			}
		}
	}
	/// <summary>
	/// The gripper size
	/// </summary>
	[Description("Recalculate the size of the contents")]
	public Size ComputeContentSize()
	{
		return new Size(7, 16);
	}

	[Description("Recalculates the layout of either the gripper or its owner.")]
	public void LayoutOwner()
	{
		// A gripper with an owning bar lets the bar lay itself out; a gripper without one falls
		// back to its fixed 7×16 content size.
		if (Owner != null)
		{
			Owner.RecalcLayout();
		}
		else
		{
			ResizeGripper(ComputeContentSize());
		}
	}

	[Description("Resize the gripper to the given size.")]
	public void ResizeGripper(Size size)
	{
		this.Size = size;
	}


	[Description("Handles the mouse move event for this control.")]
	protected override void OnMouseMove(MouseEventArgs e)
	{
		base.OnMouseMove(e);
		if (IsDown && !m_handlingEvent)
		{
			m_handlingEvent = true;
			Point myPoint = Owner.Owner.PointToClient(Control.MousePosition);
			// Example: grabbed 3 pixels into the bar with the mouse at slot x=120, the bar goes to
			// x=117. Y is forced to 0 so the bar stays on its slot's row.
			myPoint = myPoint - m_delta;
			Owner.Move(new Point(myPoint.X, 0));

			// Example: with the last change at (100,50), a move to (101,52) is ignored, while a
			// move to (100,53) is checked against the slot edges.
			if ((Control.MousePosition.X < (m_currentPosition.X - 2)) || (
				Control.MousePosition.X > (m_currentPosition.X + 2)) || (
				Control.MousePosition.Y < (m_currentPosition.Y - 2)) || (
				Control.MousePosition.Y > (m_currentPosition.Y + 2)))
			{
				// Cleared first so that a move still inside the slot can't block the next edge
				// check; it is set again only when the pointer is above or below the slot.
				m_currentPosition = new Point(0, 0);


				myPoint = Owner.Owner.PointToClient(Control.MousePosition);

				if (myPoint.Y < (Owner.Owner.ClientRectangle.Top))
				{

					m_currentPosition = Control.MousePosition;
					// A bar sharing its slot gets a new slot inserted at the current slot's index,
					// directly above it. A bar alone in its slot instead joins the slot above and
					// its own slot is removed, unless it is already the top slot.
					if (Owner.Owner.Bars.Count > 1)
					{
						int index = Owner.Owner.Dock.Slots.IndexOfSlot(Owner.Owner);
						CoolBarSlot band = new CoolBarSlot();
						Owner.Owner.Dock.Slots.InsertSlot(index, band);
						Owner.Owner.Bars.RemoveBar(Owner);
						band.Bars.AddBar(Owner);
						Owner.Owner.MoveBarToEnd(Owner);

						Owner.BringToFront();
					}
					else
					{

						int index = Owner.Owner.Dock.Slots.IndexOfSlot(Owner.Owner);
						if (index > 0)
						{
							CoolBarSlot band = Owner.Owner.Dock.Slots[index - 1];
							Owner.Owner.Dock.Slots.RemoveSlot(Owner.Owner);
							Owner.Owner.Bars.RemoveBar(Owner);
							band.Bars.AddBar(Owner);
							Owner.Owner.MoveBarToEnd(Owner);

							Owner.BringToFront();
						}

					}
					LayoutOwner();
				}
				else if (myPoint.Y > Owner.Owner.ClientRectangle.Bottom)
				{
					m_currentPosition = Control.MousePosition;
					if (Owner.Owner.Bars.Count > 1)
					{
						int index = Owner.Owner.Dock.Slots.IndexOfSlot(Owner.Owner);
						CoolBarSlot band = new CoolBarSlot();
						// Mirror of the upward case: the new slot goes at index + 1, below the
						// current one, and a lone bar joins the next slot unless its slot is the
						// last.
						Owner.Owner.Dock.Slots.InsertSlot(index + 1, band);
						Owner.Owner.Bars.RemoveBar(Owner);
						band.Bars.AddBar(Owner);
						Owner.Owner.MoveBarToEnd(Owner);

						Owner.BringToFront();
					}
					else
					{

						int index = Owner.Owner.Dock.Slots.IndexOfSlot(Owner.Owner);
						if (index < Owner.Owner.Dock.Slots.Count - 1)
						{
							CoolBarSlot band = Owner.Owner.Dock.Slots[index + 1];
							Owner.Owner.Dock.Slots.RemoveSlot(Owner.Owner);
							Owner.Owner.Bars.RemoveBar(Owner);
							band.Bars.AddBar(Owner);
							Owner.Owner.MoveBarToEnd(Owner);

							Owner.BringToFront();
						}

					}
					LayoutOwner();
				}

			}

			m_handlingEvent = false;
		}
	}

	[Description("Handles the mouse down event for this control.")]
	protected override void OnMouseDown(MouseEventArgs e)
	{
		base.OnMouseDown(e);
		if ((e.Button & MouseButtons.Left) != MouseButtons.Left)
		{
			return;
		}

		IsDown = true;

		m_delta = (Size)Owner.PointToClient(Control.MousePosition);
		// Moving the bar to the end of its slot and to the front of the z-order keeps it drawn
		// above its siblings while it is dragged.
		Owner.Owner.MoveBarToEnd(Owner);
		Owner.BringToFront();
	}

	[Description("Handles the mouse up event for this control")]
	protected override void OnMouseUp(MouseEventArgs e)
	{
		base.OnMouseUp(e);

		if ((e.Button & MouseButtons.Left) != MouseButtons.Left)
		{
			return;
		}

		IsDown = false;
		Owner.Move(Owner.Location);
	}


	[Description("Handles the paint event and paints the control.")]
	protected override void OnPaint(PaintEventArgs e)
	{
		Rectangle innerRect = ClientRectangle;

		if (!Owner.Flat)
		{
			using (Brush b = new SolidBrush(BackColor))
			{
				e.Graphics.FillRectangle(b, innerRect);
			}
		}
		else
		{
			// Flat bars get a vertical gradient (90 degrees) running from the back colour scaled
			// by 1.3 to the back colour scaled by 0.5, spanning the client height.
			using (Brush b = new LinearGradientBrush(new Rectangle(0, 0, 16, innerRect.Height), ColorBuilder.Scale(BackColor, 1.3), ColorBuilder.Scale(BackColor, 0.5), 90f))
			{
				e.Graphics.FillRectangle(b, innerRect);
			}
		}

		Rectangle gripRect = ClientRectangle;
		// Example: the default 7×16 gripper leaves a 3×12 area for the dots.
		gripRect.Inflate(-2, -2);

		// A 2×4 tile, created with the screen's resolution, holds a dark 2×2 dot with a light line
		// below it. Tiling repeats the dot every 4 pixels down the grip area.
		using (Bitmap bmp = new Bitmap(2, 4, e.Graphics))
		{
			using (Graphics bitmapGraphic = Graphics.FromImage(bmp))
			{
				bitmapGraphic.Clear(Color.Transparent);
				using (Brush b = new SolidBrush(ControlPaint.Dark(BackColor)))
				{
					bitmapGraphic.FillRectangle(b, 0, 0, 2, 2);
				}

				using (Pen p = new Pen(ControlPaint.Light(BackColor)))
				{
					bitmapGraphic.DrawLine(p, 0, 2, 2, 2);
					bitmapGraphic.DrawLine(p, 2, 0, 2, 2);
				}
			}

			using (TextureBrush textureBrush = new TextureBrush(bmp, WrapMode.Tile))
			{
				e.Graphics.FillRectangle(textureBrush, gripRect);
			}
		}
	}
}
