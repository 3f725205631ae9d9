/*
 * Wraps a CoolBarButtonControl, created in the constructor, and exposes it as the item's Control.
 * Sizing asks that control for its content size and then sets its Size. Layout goes through the
 * Owner when there is one. Click and DropDown fire only through RaiseClick and RaiseDropDown,
 * which call the overridable OnClick and OnDropDown, and those invoke the subscribers.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.ComponentModel.Design;
using Dundas.Charting.WinControl.ToolBox;
using Dundas.Charting.WinControl;

//
// Cool Bar Button class
//

[Description("Cool Bar Button class"),
]
internal class CoolBarButton : CoolBarItem
{
	//
	// Member variables
	//

	[Description("The button behind the cool bar item"),
	]
	private CoolBarButtonControl buttonBack;

	private CoolBarButtonClickStyle clickStyle;

	private EventHandler onClick;
	private EventHandler onDropDown;

	//
	// Constructors
	//

	[Description("Constructor."),
	]
	public CoolBarButton()
	{
		this.buttonBack = new CoolBarButtonControl(this);
	}

	[Description("Constructor."),
	]
	public CoolBarButton(string text, bool showText, int imageID, bool showImage, CoolBarButtonStyle buttonStyle)
	{
		this.buttonBack = new CoolBarButtonControl(this, text, showText, imageID, showImage, buttonStyle);
	}

	//
	// Properties
	//

	[Browsable(true),
	Description("The Control inside the cool bar item."),
	Category("Data"),
	]
	public override System.Windows.Forms.Control Control
	{
		get { return this.buttonBack; }
	}

	public CoolBarButtonClickStyle ClickStyle
	{
		get { return this.clickStyle; }
		set { this.clickStyle = value; }
	}

	//
	// Methods
	//

	[Description("Recalculates the size of the button contents"),
	]
	public override Size RecalcSize()
	{
		return this.buttonBack.CalculateContentSize();
	}

	[Description("Recalculates the layout of the button's contents."),
	]
	public override void RecalcLayout()
	{
		// Delegate the layout to the owner, if any
		if (this.Owner != null) {
			// With an owner, its RefreshLayout sets the sizes, so this button does not resize
			// itself here.
			this.Owner.RefreshLayout();
		}
		else {
			// With no owner, the button control is sized to its own computed content size.
			this.ResizeContent(this.RecalcSize());
		}
	}

	[Description("Resizes the button contents to a given size."),
	]
	public override void ResizeContent(System.Drawing.Size size)
	{
		this.buttonBack.Size = size;
	}

	public event EventHandler Click
	{
		// Synchronized takes a lock on this instance around add and remove, so concurrent
		// subscriptions cannot drop a handler.
		[MethodImplAttribute(MethodImplOptions.Synchronized)]
		add { this.onClick += value; }
		[MethodImplAttribute(MethodImplOptions.Synchronized)]
		remove { this.onClick -= value; }
	}

	[Description("Raises the button's Click event."),
	]
	public void RaiseClick()
	{
		// Passes EventArgs.Empty; a subclass overriding OnClick can act before subscribers, or
		// without calling them.
		this.OnClick(EventArgs.Empty);
	}

	[Description("Handles the button's Click event"),
	]
	protected virtual void OnClick(EventArgs e)
	{
		// Fire the event
		if (this.onClick != null) {
			this.onClick(this, e);
		}
	}

	public event EventHandler DropDown
	{
		[MethodImplAttribute(MethodImplOptions.Synchronized)]
		add { this.onDropDown += value; }
		[MethodImplAttribute(MethodImplOptions.Synchronized)]
		remove { this.onDropDown -= value; }
	}

	[Description("Raises the DropDown event."),
	]
	public void RaiseDropDown()
	{
		this.OnDropDown(EventArgs.Empty);
	}

	[Description("Handles the DropDown event."),
	]
	protected virtual void OnDropDown(EventArgs e)
	{
		// Fire the event
		if (this.onDropDown != null) {
			this.onDropDown(this, e);
		}
	}
}
