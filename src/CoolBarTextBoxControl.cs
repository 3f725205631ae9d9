using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

/// <summary>
/// Control for cool bar text box.
/// </summary>
/// <remarks>
/// The size of the text box stays as set at construction time, so that it cannot grow to occupy its host band.
/// When its text changes and it is not being populated, the owning CoolBarTextBox is told to raise its
/// TextChanged notification.
/// </remarks>
[Description("Cool Bar Text Box Control class.")]
internal class CoolBarTextBoxControl : TextBox
{
	[Description("The outer text box item for this control.")]
	private CoolBarTextBox textBox;
	[Description("The width of the text box.")]
	private int textWidth;
	[Description("The height of the text box.")]
	private int textHeight;
	[Description("The in-population semaphore.")]
	private bool populating;

	[Description("Constructor.")]
	public CoolBarTextBoxControl(CoolBarTextBox textBox, int textWidth)
	{
		this.textBox = textBox;
		this.textWidth = textWidth;
		// The height is captured once at construction. Later changes to Height or Font do not
		// change GetContentSize.
		textHeight = base.Height;
		SetStyle(ControlStyles.Selectable, false);
		TabStop = false;
	}

	/// <summary>
	/// The cool bar that holds the associated CoolBarTextBox.
	/// </summary>
	public CoolBar GetBar()
	{
		return GetOwner().Owner;
	}

	/// <summary>
	/// The CoolBarTextBox associated with this control.
	/// </summary>
	public CoolBarTextBox GetOwner()
	{
		return textBox;
	}

	/// <summary>
	/// The in-population semaphore.  Gets whether this control is currently being populated.
	/// </summary>
	/// <returns><b>true</b> if we are in the midst of filling this control's contents; otherwise <b>false</b>.</returns>
	public bool IsPopulating()
	{
		return populating;
	}

	/// <summary>
	/// The in-population semaphore.  Sets whether this control is currently being populated.
	/// </summary>
	public void SetPopulating(bool value)
	{
		// Set this to true before filling the text from code and back to false afterwards. Nothing
		// here resets it, and while it is true text changes are not reported to the owning item.
		populating = value;
	}

	/// <summary>
	/// Returns the size of the text box, as set at construction time. 
	/// </summary>
	/// <remarks>The dimensions are independent of the text inside of it.</remarks>
	/// <returns>The size of the text box.</returns>
	[Description("Recalculates the size of the text box contents.")]
	public Size GetContentSize()
	{
		return new Size(textWidth, textHeight);
	}

	/// <summary>
	/// Event handler for changes to the text box's contents. 
	/// </summary>
	/// <remarks>The owning item is only notified if we are not currently populating the text box's contents.</remarks>
	[Description("Handles the text changed event.")]
	protected override void OnTextChanged(EventArgs e)
	{
		// Notify the owning item only when not populating
		if (!IsPopulating())
		{
			// The owning item is notified before base.OnTextChanged, so its handlers run before
			// this control's own TextChanged subscribers.
			GetOwner().RaiseTextChanged();
		}
		base.OnTextChanged(e);
	}
}
