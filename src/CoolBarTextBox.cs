using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

/// <summary>
/// CoolBarTextBox provides a Cool Bar Item for a text box.
/// </summary>
/// <remarks>
/// It contains the text box and the resizing for appropriate layout on the cool bar.
/// It also raises its own TextChanged notification when the text of its text box changes.
/// </remarks>
[Description("Cool Bar Text Box class.")]
internal class CoolBarTextBox : CoolBarItem
{
	[Description("The text box behind the cool bar item.")]
	private CoolBarTextBoxControl textBoxControl;
	/// <summary>
	/// Handlers live in a plain delegate and are reached only through AddTextChanged and
	/// RemoveTextChanged. When no handlers are added it stays null.
	/// </summary>
	private EventHandler textChanged;

	/// <summary>
	/// Constructor. 
	/// </summary>
	/// <param name="textWidth">The width, in pixels, of the text box to be displayed behind the cool bar item.</param>
	[Description("Constructor.")]
	public CoolBarTextBox(int textWidth)
	{
		// The width is fixed here. The height is taken from the text box's initial height, and
		// neither follows the text.
		textBoxControl = new CoolBarTextBoxControl(this, textWidth);
	}

	/// <summary>
	/// The Control object within the cool bar item.
	/// </summary>
	/// <value> 
	/// The Control for this type is actually a TextBox (see <see cref="TextBox"/>)
	///	</value>
	[Description("The Control inside the cool bar item.")]
	[Browsable(true)]
	[Category("Data.")]
	public override Control Control
	{
		get
		{
			return textBoxControl;
		}
	}

	/// <summary>
	/// Recalculates the best size for the text box contents, and returns the size as a Size object. 
	/// </summary>
	/// <returns>The new size of the text box contents.</returns>
	[Description("Recalculates the size of the text box contents.")]
	public override Size RecalcSize()
	{
		return textBoxControl.GetContentSize();
	}

	/// <summary>
	/// Asks the owning cool bar to lay out again, or resizes the text box itself when there is no owner. 
	/// </summary>
	[Description("Recalculate the layout of the text box contents.")]
	public override void RecalcLayout()
	{
		// An owned item asks its owning bar to lay everything out again, and does not size itself
		// here.
		if (this.Owner != null)
		{
			this.Owner.RecalcLayout();
			return;
		}
		ResizeContent(RecalcSize());
	}

	/// <summary>
	/// Resizes the text box to the given size. 
	/// </summary>
	[Description("Resize the contents of the text box to a given size.")]
	public override void ResizeContent(System.Drawing.Size size)
	{
		textBoxControl.Size = size;
	}

	/// <summary>Adds a handler for the TextChanged notification.</summary>
	public void AddTextChanged(EventHandler handler)
	{
		textChanged += handler;
	}

	/// <summary>Removes a handler for the TextChanged notification.</summary>
	public void RemoveTextChanged(EventHandler handler)
	{
		textChanged -= handler;
	}

	/// <summary>
	/// Raises the TextChanged notification.
	/// </summary>
	[Description("Raises the TextChanged event.")]
	public void RaiseTextChanged()
	{
		// The control calls this when its text changes, unless it is being populated.
		OnTextChanged(EventArgs.Empty);
	}

	/// <summary>
	/// OnTextChanged calls the registered TextChanged handlers.
	/// </summary>
	[Description("Handles the TextChanged event.")]
	protected virtual void OnTextChanged(EventArgs e)
	{
		// The sender is this item, not the text box control.
		if (textChanged != null)
			textChanged(this, e);
	}
}
