using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using Dundas.Charting.WinControl.ToolBox;

/// <summary>
/// Cool Bar Button Control class.
/// </summary>
[Description("Cool Bar Button Control class.")]
internal class CoolBarButtonControl : Control
{
    #region Private Fields

	/// <summary>button image ID.</summary>
	[Description("The image ID for the button")]
	private int _imageID = -1;

	/// <summary>button drop image.</summary>
	[Description("The drop image for the button")]
	private Image _dropImage = null;

	/// <summary>button pressed flag.</summary>
	[Description("The button pushed flag")]
	private bool _pushed = false;

	/// <summary>button latched flag.</summary>
	[Description("The button latched flag")]
	private bool _latched = false;

	/// <summary>button hot (has mouse over it) flag.</summary>
	[Description("The button hot flag")]
	private bool _buttonHot = false;

	/// <summary>button show text flag.</summary>
	[Description("The show text flag")]
	private bool _showText = false;

	/// <summary>button show image flag.</summary>
	[Description("The show image flag")]
	private bool _showImage = true;

	/// <summary>button style.</summary>
	[Description("The drop down flag")]
	private CoolBarButtonStyle _buttonStyle = CoolBarButtonStyle.Button;

	/// <summary>the cool bar button item this item belongs to.</summary>
	[Description("The outer button item for this control")]
	private CoolBarButton _button = null;

	/// <summary>Rectangle for the drop down button.</summary>
	[Description("The calculated rectangle for the drop button zone")]
	private Rectangle _dropButtonRectangle = Rectangle.Empty;

	/// <summary>Mouse up in drop button zone flag.</summary>
	[Description("Mouse up in drop button zone flag")]
	private bool _mouseUpInDropButton = false;
	/// <summary>Mouse over the second half of the button flag.</summary>
	private bool	_isInDropRect = false;

    #endregion // Private Fields
	
    #region Constructors

	/// <summary>
	/// Constructor
	/// </summary>
	[Description("Constructor")]
	public CoolBarButtonControl(CoolBarButton button)
	{
		// save button as a field
		_button = button;


		// All painting happens in OnPaint into a buffer. The button cannot be selected, so neither
		// clicks nor tabbing give it focus.
		this.SetStyle(ControlStyles.ResizeRedraw, true);
		this.SetStyle(ControlStyles.Selectable, false);
		this.SetStyle(ControlStyles.DoubleBuffer, true);
		this.SetStyle(ControlStyles.UserPaint, true);
		this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
		this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);

		//prevent the control from receiving focus via the tab key
		this.TabStop = false;

	}


	/// <summary>
	/// Constructor
	/// </summary>
	[Description("Constructor")]
	public CoolBarButtonControl( CoolBarButton button, string text, bool showText, int imageID, bool showImage, CoolBarButtonStyle buttonStyle )
	{
		// save button as a field
		_button = button;
		
		// set the button's text
		this.Text = text;

		// set the show text flag
		this.SetShowText(showText);

		// set the button's identifier
		this.SetImageId(imageID);

		// set the show image flag
		this.SetShowImage(showImage);

		// set the drop image
		this.SetButtonStyle(buttonStyle);

		// if the drop item falg is set and SetButtonStyle has not loaded the image yet
		if ( ( this.GetButtonStyle() == CoolBarButtonStyle.DropDown || this.GetButtonStyle() == CoolBarButtonStyle.DropButton ) && _dropImage == null )
		{
			// load the drop item image
			_dropImage = ImageResources.LoadImage(StringDecoder.Decode("ᒭᓛᓘᓙᒭᓘᓠᓗ"));
		}	


		this.SetStyle(ControlStyles.ResizeRedraw, true);
		this.SetStyle(ControlStyles.Selectable, false);
		this.SetStyle(ControlStyles.DoubleBuffer, true);
		this.SetStyle(ControlStyles.UserPaint, true);
		this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
		this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);

		//prevent the control from receiving focus via the tab key
		this.TabStop = false;

	}

	#endregion // Constructors
	
    #region Internal Properties

    /// <summary>
    /// The cool bar this control belongs to
    /// </summary>
    public CoolBar GetParentBar()  { return GetButtonItem().Owner; }

    /// <summary>
    /// The cool bar button this control belongs to
    /// </summary>
	public CoolBarButton GetButtonItem()
	{
		return _button;
	}


	/// <summary>
	/// Get the Image ID of the image for this button
	/// </summary>
	public int GetImageId()
	{
		return _imageID;
	}

	/// <summary>
	/// Set the Image ID of the image for this button
	/// </summary>
	public void SetImageId(int imageID)
	{
		_imageID = imageID;

		// if we are to update the image associated with this button's ID
		if ( _showImage )
		{
			Refresh();
		}
	}


	/// <summary>
	/// Get the latched state of this button
	/// </summary>
	public bool IsLatched()
	{
		return _latched;
	}

	/// <summary>
	/// Set the latched state of this button
	/// </summary>
	public void SetLatched(bool latched)
	{
		// Latched, pushed and hot only change the look, so they repaint without a new layout, and
		// only once the button sits on a bar.
		_latched = latched;

		// if the button is part of a button bar
		if ( GetParentBar() != null )
		{
			Refresh();
		}
	}

	/// <summary>
	/// Get the pressed state of this button
	/// </summary>
	public bool IsPushed()
	{
		return _pushed;
	}

	/// <summary>
	/// Set the pressed state of this button
	/// </summary>
	public void SetPushed(bool pushed)
	{
		_pushed = pushed;

		// if the button is part of a button bar
		if ( GetParentBar() != null )
		{
			Refresh();
		}
	}


	/// <summary>
	/// Gets the hot state of this button (has mouse over it)
	/// </summary>
	public bool IsHot()
	{
		return _buttonHot;
	}

	/// <summary>
	/// Sets the hot state of this button (has mouse over it)
	/// </summary>
	public void SetHot(bool hot)
	{
		// set the hot flag
		_buttonHot = hot;

		// if the button is part of a button bar
		if ( GetParentBar() != null )
		{
			Refresh();
		}
	}

	/// <summary>
	/// Get the SHOW TEXT state of this button
	/// </summary>
	public bool GetShowText()
	{
		return _showText;
	}

	/// <summary>
	/// Set the SHOW TEXT state of this button
	/// </summary>
	public void SetShowText(bool showText)
	{
		// set the show text flag
		_showText = showText;

		// if the button is part of a button bar
		if ( GetParentBar() != null )
		{
			// update the button
			GetParentBar().RefreshLayout();
		}
	}

	/// <summary>
	/// Get the SHOW IMAGE state of this button
	/// </summary>
	public bool GetShowImage()
	{
		return _showImage;
	}

	/// <summary>
	/// Set the SHOW IMAGE state of this button
	/// </summary>
	public void SetShowImage(bool showImage)
	{
		// set the show image flag
		_showImage = showImage;

		// if the button is part of a button bar
		if ( GetParentBar() != null )
		{
			// update the button
			GetParentBar().RefreshLayout();
		}
	}

	/// <summary>
	/// Get the style of this button
	/// </summary>
	public CoolBarButtonStyle GetButtonStyle()
	{
		return _buttonStyle;
	}

	/// <summary>
	/// Set the style of this button
	/// </summary>
	public void SetButtonStyle(CoolBarButtonStyle buttonStyle)
	{
		// set the drop down flag
		_buttonStyle = buttonStyle;

		// if the drop item falg is set
		if ( _buttonStyle == CoolBarButtonStyle.DropDown || _buttonStyle == CoolBarButtonStyle.DropButton )
		{
			// if we don't have an image
			if ( _dropImage == null )
			{
				// load the drop item image
				_dropImage = ImageResources.LoadImage(StringDecoder.Decode("ᒭᓛᓘᓙᒭᓘᓠᓗ"));
			}
		}	
		else if ( _buttonStyle != CoolBarButtonStyle.DropDown && _buttonStyle != CoolBarButtonStyle.DropButton )
		{	
			// if we have an image
			if ( _dropImage != null )
			{
				// release the drop item image
				_dropImage.Dispose();
				// It is set to null after disposal so that switching back to a drop style loads a
				// fresh image.
				_dropImage = null;
			}
		}

		// if the button is part of a button bar
		if ( GetParentBar() != null )
		{
			// update the button
			GetParentBar().RefreshLayout();
		}
	}

    /// <summary>Returns true if the mouse was over the second half of the button
    /// when it was last painted.</summary>
	public bool IsInDropZone() { return _isInDropRect; }


	/// <summary>
	/// Recalculate the size of the contents
	/// </summary>
	[Description("Recalculate the size of the contents")]
	public Size CalculateContentSize()
	{
		int width = 0;
		int height = 0;

		// get out if we are invisible
		if ( Visible == false )
		{
			// An invisible button measures 0 x 0 and takes no room on the bar.
			return( new Size( width, height ) );
		}

		// if we have a cool bar
		if (GetParentBar() != null)
		{
			// Measured with the bar's font. Without a bar only the drop part and the padding below
			// count, so a plain button measures 6 x 6.
			StringFormat format = new System.Drawing.StringFormat();
			// Heights use a fixed sample string rather than Text, so every button with text gets
			// the same text height whatever its caption; image and text sit 1 pixel apart.
			format.FormatFlags = StringFormatFlags.FitBlackBox | StringFormatFlags.DisplayFormatControl | StringFormatFlags.MeasureTrailingSpaces;
			// just change the prefix symbol depending on keyboard cues being shown.
			format.HotkeyPrefix = ShowKeyboardCues ? HotkeyPrefix.Show: HotkeyPrefix.Hide;


			// get and create a graphics reference
			Graphics graphics = this.CreateGraphics();
			// if we show the text, AND
			// if we show the image
			if ( GetShowImage() && GetShowText() )
			{
				// get the size of the image
				Size imageSize = (GetParentBar().GetImageList() == null) ? new Size( 0, 0 ) : GetParentBar().GetImageList().ImageSize;
				
				// get the size of the text
				Size textSize = graphics.MeasureString(Text, GetParentBar().Font, new PointF(0,0), format).ToSize();

				// get size of a text test string
				Size textStringSize = graphics.MeasureString(StringDecoder.Decode("ᒱᓀᓓᓐᓢ"), GetParentBar().Font, new PointF(0,0), format).ToSize();
				
				// get the largest size
				Size textAreaSize = new Size( textSize.Width, textStringSize.Height );
				
				// calculate the max height
				height = (( imageSize.Height > textAreaSize.Height ) ? imageSize.Height : textAreaSize.Height );
				
				// calculate the width
				width = imageSize.Width + 1 + textAreaSize.Width;
			}
			// otherwise if we show the image ONLY
			else if ( GetShowImage() )
			{
				// get the size of the image
				Size imageSize = (GetParentBar().GetImageList() == null) ? new Size( 0, 0 ) : GetParentBar().GetImageList().ImageSize;

				// get size of a text test string
				Size textStringSize = graphics.MeasureString(StringDecoder.Decode("ᒱᓀᓓᓐᓢ"), GetParentBar().Font, new PointF(0,0), format).ToSize();

				// Set the size for the text
				Size textAreaSize = new Size( 0, textStringSize.Height );
				
				// calculate the max height
				height = (( imageSize.Height > textAreaSize.Height ) ? imageSize.Height : textAreaSize.Height );
				
				// calculate the width
				width = imageSize.Width;
			}
			// otherwise if we show the text ONLY
			else if ( GetShowText() )
			{
				// get the size of the image
				Size imageSize = (GetParentBar().GetImageList() == null) ? new Size( 0, 0 ) : GetParentBar().GetImageList().ImageSize;

				// get the size of the text
				Size textSize = graphics.MeasureString(Text, GetParentBar().Font, new PointF(0,0), format).ToSize();
				// get size of a text test string
				Size textStringSize = graphics.MeasureString(StringDecoder.Decode("ᒱᓀᓓᓐᓢ"), GetParentBar().Font, new PointF(0,0), format).ToSize();

				// Set the size for the text
				Size textAreaSize = new Size( textSize.Width, textStringSize.Height );

				// calculate the max height
				height = (( imageSize.Height > textAreaSize.Height ) ? imageSize.Height : textAreaSize.Height );
				
				// calculate the width
				width = textAreaSize.Width;
			}

			// release the graphics reference and the format
			graphics.Dispose();
			format.Dispose();
		}

		// if the button has a drop item
		if (GetButtonStyle() == CoolBarButtonStyle.DropDown)
		{
			// if the height is less that the drop image height
			if ( height < _dropImage.Height )
			{
				// use the add dropdown image height
				height = _dropImage.Height;
			}
				
			// increment the width for the cool bar edges and the
			width += _dropImage.Width + 1;
		}
		else
		{
			// no drop rectangle on the button
			_dropButtonRectangle = System.Drawing.Rectangle.Empty;
		}

		// if the button has a drop button
		if (GetButtonStyle() == CoolBarButtonStyle.DropButton)
		{
			// pad a little
			width += 2;

			// if the height is less that the drop image height
			if ( height < _dropImage.Height )
			{
				// use the add dropdown image height
				height = _dropImage.Height;
			}

			// the rectangle dimensions
			_dropButtonRectangle =	new Rectangle( width + 1 + 2, 1, _dropImage.Width + 1 + 2, height + 4 );
				
			// increment the width for the cool bar edges and the
			width += _dropImage.Width + 1;
		}
		else
		{
			// no drop rectangle on the button
			_dropButtonRectangle = System.Drawing.Rectangle.Empty;
		}

		// set the width and height
		width += 6;
		// The 6 matches the 3 pixels on each side that OnPaint insets, 1 for the border and 2 for
		// padding. Drop styles need the drop image, which SetButtonStyle loads. For a drop button
		// with content 16 wide and a drop image 5 wide, width goes to 18, the drop rectangle
		// starts at X = 21 and is 8 wide, and the button ends 30 wide.
		height += 6;

        return( new Size( width, height ) );
	}


    #endregion // Internal Properties
	
    #region Overridden OnXXXXXXXX Methods

	/// <summary>
	/// Override the paint event
	/// </summary>
	[Description("Override the paint event")]
	protected override void OnPaint(PaintEventArgs e)
	{
		// reset the drop zone flag
		_isInDropRect = false;

		// get the client rectangle
		Rectangle rect = this.ClientRectangle;

		// if the back color is visible
		if (BackColor != Color.Transparent)
		{
            // fill the background of the button
            // if not in the flat cool bar style
            if (!GetParentBar().IsFlatStyle())
            {
                // fill the background of the button
				using (SolidBrush backBrush = new SolidBrush(BackColor))
                    e.Graphics.FillRectangle(backBrush, rect);
            }
            else
            {
                // Flat bars get a gradient from lighter at the top to darker at the bottom across
                // the button's height.
                using (LinearGradientBrush lineGrad = new LinearGradientBrush(new Rectangle(0,0,16, rect.Height), 
                    ColorBuilder.Scale(BackColor, 1.3), ColorBuilder.Scale(BackColor, .5), 90))
                    e.Graphics.FillRectangle(lineGrad, rect);
            }
		}

        // if we are enabled
        if (Enabled)
        {
            // if the button is pressed OR
            // if the button is latched OR
            // if the button is hot
            if (IsLatched() || IsPushed() || IsHot())
            {
					// draw the border
				using (System.Drawing.Pen borderPen = new Pen(Color.FromArgb( 49, 106, 197 )))
					e.Graphics.DrawRectangle( borderPen, rect.Left, rect.Top, rect.Width - 1, rect.Height - 1);
			}
		}

		// shrink the rectangle ( padding )
		rect.Inflate(-1, -1);

        // if we are enabled
        if (Enabled)
        {
			// if the button is hot
			if (IsHot())
			{
				// With a click style the highlight covers only the half under the pointer, and
				// _isInDropRect records whether that is the second half; the flag was cleared at
				// the start of this paint.
				Rectangle hotRect = rect;
				// if we can have icon highlight
				if (this.GetButtonItem().ClickStyle != CoolBarButtonClickStyle.None)
				{
					// find the location of the mouse
					Point mousePoint = this.PointToClient((Control.MousePosition));

					// if we can have vertical highlight
					if (this.GetButtonItem().ClickStyle == CoolBarButtonClickStyle.Horizontal)
					{
						// Horizontal splits the area into top and bottom: in a 20-high area the
						// top half is 10 high, and a pointer below it highlights the lower half.
						hotRect.Height = hotRect.Height/2;
						if (mousePoint.Y >hotRect.Bottom)
						{
							_isInDropRect = true;
							hotRect.Offset(0,hotRect.Height);
						}
					}
					else
					{
						// Any other click style splits the area into left and right halves the
						// same way.
						hotRect.Width = hotRect.Width/2;
						if (mousePoint.X >hotRect.Right)
						{
							_isInDropRect = true;
							hotRect.Offset(hotRect.Width,0);
						}
					}
				}
				// A pressed or latched button gets a darker highlight than one that is only
				// hovered.
				if ( IsLatched() || IsPushed() )
				{
					using (Brush hotBrush = new SolidBrush(Color.FromArgb(152, 181, 226)))
						e.Graphics.FillRectangle( hotBrush, hotRect );        
				}
				else
				{
					using (Brush hotBrush = new SolidBrush(Color.FromArgb(193, 210, 238)))
						e.Graphics.FillRectangle( hotBrush, hotRect );     
				}
			}
            // otherwise the button is pressed OR the button is latched
            else if ( IsLatched() || IsPushed() )
            {
					using (Brush latchBrush = new SolidBrush(Color.FromArgb(225, 230, 232)))
						e.Graphics.FillRectangle( latchBrush, rect );
            }
		}

		// shrink the rectangle ( cool bar border width )
		rect.Inflate(-2, -2);

		// if we have a cool bar
		if (GetParentBar() != null)
		{
			StringFormat format = new System.Drawing.StringFormat();
			format.FormatFlags = StringFormatFlags.FitBlackBox | StringFormatFlags.MeasureTrailingSpaces;
			// just change the prefix symbol depending on keyboard cues being shown.
			format.HotkeyPrefix = ShowKeyboardCues ? HotkeyPrefix.Show: HotkeyPrefix.Hide;
		
			// if we show the image
			Point imagePoint;
			// The image is drawn only for an ID inside the list, but the text still moves past the
			// image width whenever there is a list, matching the width CalculateContentSize
			// reserves.
			if (GetShowImage())
			{
				// if we have a image list
				if (GetParentBar().GetImageList() != null && this.GetImageId() != -1 && this.GetImageId() < GetParentBar().GetImageList().Images.Count )
				{
					// set the position of the text
					imagePoint = rect.Location;
					// Centred: in an area 18 high, a 16-high image starts 1 pixel down.
					imagePoint.Offset( 0, (rect.Height - GetParentBar().GetImageList().ImageSize.Height)/2 );

					if ( this.Enabled )
					{
						// draw the image from the image list
						GetParentBar().GetImageList().Draw( e.Graphics, imagePoint, this.GetImageId() );
					}
					else
					{
						// draw the image from the image list as disabled button
						ControlPaint.DrawImageDisabled (e.Graphics, GetParentBar().GetImageList().Images[this.GetImageId()], imagePoint.X, imagePoint.Y, this.BackColor );
					}
				}
				// update the point of the text
				if (GetParentBar().GetImageList() != null)
				{
					rect.Offset( GetParentBar().GetImageList().ImageSize.Width + 1, 0 ); 
				}
			}

			// if we show the text
			if ( GetShowText())
			{
				Size textSize;
				// Empty text draws nothing, but the offset below still applies. The vertical
				// position uses the sample string height, as CalculateContentSize does, so text
				// lines up across buttons.
				if (Text != String.Empty)
				{
					// get the size of the text
					textSize = e.Graphics.MeasureString(StringDecoder.Decode("ᒱᓀᓓᓐᓢ"), GetParentBar().Font, new PointF(0,0), format).ToSize();

					// set the position of the text
					Point textPoint = rect.Location;
					textPoint.Offset( 0, (rect.Height - textSize.Height)/2 );

					if ( this.Enabled )
					{
						// draw the text
						e.Graphics.DrawString( Text, Font, System.Drawing.Brushes.Black, textPoint.X, textPoint.Y, format );
					}
					else
					{
						// draw the text disabled
						ControlPaint.DrawStringDisabled (e.Graphics, Text, Font, BackColor, new Rectangle(textPoint, this.Size), format);
					}
				}
				// get the size of the text
				textSize = e.Graphics.MeasureString(Text, GetParentBar().Font, new PointF(0,0), format).ToSize();

				// update the point of the text
				rect.Offset( textSize.Width, 0 );
					
				
			}

			// if the drop item flag is set
			if (GetButtonStyle() == CoolBarButtonStyle.DropDown)
			{
				// update the point of the text
				rect.Offset( 1, 0 );

				// set the position of the item point
				Point itemPoint = rect.Location;
				itemPoint.Offset( 0, (rect.Height - _dropImage.Height)/2 );

				// if we are enabled
				if ( Enabled )
				{
					// draw the drop item
					e.Graphics.DrawImageUnscaled( _dropImage, itemPoint.X, itemPoint.Y );
				}
				else
				{
					// draw the drop item's shadow
					ControlPaint.DrawImageDisabled (e.Graphics, _dropImage, itemPoint.X, itemPoint.Y, this.BackColor );
				}
			}
			else if (GetButtonStyle() == CoolBarButtonStyle.DropButton)
			{
				// if we are enabled
				if ( Enabled )
				{
					// if the button is pressed OR
					// if the button is latched OR
					// if the button is hot
					if (IsLatched() || IsPushed() || IsHot())
					{
						// draw the separator
						using (System.Drawing.Pen	separatorPen = new Pen(Color.FromArgb( 49, 106, 197 ))){
							// The separator between the main part and the drop part shows only
							// together with the border, when the button is hot, pushed or latched.
							e.Graphics.DrawLine( separatorPen, rect.Left + 1, rect.Top, rect.Left + 1, rect.Bottom - 1);
						}
					}
				}

				// update the point of the text
				rect.Offset( 3, 0 );

				// set the position of the item point
				Point dropPoint = rect.Location;
				// The drop arrow sits 3 pixels past the separator, as the drop rectangle in
				// CalculateContentSize does.
				dropPoint.Offset( 0, (rect.Height - _dropImage.Height)/2 );

				// if we are enabled
				if ( Enabled )
				{
					// draw the drop item
					e.Graphics.DrawImageUnscaled( _dropImage, dropPoint.X, dropPoint.Y );
				}
				else
				{
					// draw the drop item's shadow
					ControlPaint.DrawImageDisabled (e.Graphics, _dropImage, dropPoint.X, dropPoint.Y, this.BackColor );
				}
			}

			// release the format
			format.Dispose();
		}

	}
    
	
	/// <summary>
	/// Handles the mouse enter event.
	/// </summary>
	[Description("Handles the mouse enter event.")]
	protected override void OnMouseEnter(EventArgs e)
	{
		// if we aren't the 'hot' control
		if (!this.IsHot())
		{
			// set the mouse move flag and cause a repaint
			this.SetHot(true);
		}

		// call the base class
		base.OnMouseEnter (e);
	}


	/// <summary>
	/// Handles the mouse leave event.
	/// </summary>
	[Description("Handles the mouse leave event.")]
	protected override void OnMouseLeave(EventArgs e)
	{
		// if we are the 'hot' control
		if (this.IsHot())
		{
			// unset the mouse move flag and cause a repaint
			this.SetHot(false);
		}

		// call the base class
		base.OnMouseLeave (e);
	}

	
	/// <summary>
	/// Handles the mouse move event.
	/// </summary>
	[Description("Handles the mouse move event.")]
	protected override void OnMouseMove(MouseEventArgs e)
	{
		// set-up a rectangle
		Rectangle rect = this.Bounds;
		
		// move the rectangle to the client space
		rect.Offset(-(rect.Left), -(rect.Top));

		// if the mouse is over us
		if ( rect.Contains(e.X, e.Y) )
		{
			// if we aren't the 'hot' control
			if ( !this.IsHot() )
			{
				// set the mouse move flag and cause a repaint
				this.SetHot(true);
			}
		}
		else
		{
			// if we are the 'hot' control
			if ( this.IsHot() )
			{
				// unset the mouse move flag and cause a repaint
				this.SetHot(false);
			}
		}
		//we need to set the repaint for the buttons if they will be paiting an outer rectangle
		if (this.GetButtonItem().ClickStyle != CoolBarButtonClickStyle.None)
		{
			// The split highlight follows the pointer, so every move repaints even while the hot
			// state stays the same.
			this.Invalidate();
		}
        // call the base class
        base.OnMouseMove (e);
    }


    /// <summary>
    /// Handles the mouse down event.
    /// </summary>
    [Description("Handles the mouse down event.")]
    protected override void OnMouseDown (MouseEventArgs e)
    {
        // if the left button did not send the event
        if ( (e.Button & MouseButtons.Left) != MouseButtons.Left )
        {
            // Only respond to left clicks on buttons
            return;
        }
        
		// set the pushed flag and cause a repaint
		this.SetPushed(true);

		// call the base class
		base.OnMouseDown(e);
        
		// if the cool bar button was pressed
		if ( this.GetButtonStyle() == CoolBarButtonStyle.DropDown )
		{
			// fire the cool bar button pressed event
			this.GetButtonItem().RaiseDropDown();
		}
		else if ( this.GetButtonStyle() == CoolBarButtonStyle.DropButton )
		{
			// if the mouse was over the drop down button
			if (_dropButtonRectangle.Contains( new Point( e.X, e.Y ) ) )
			{
				// fire the cool bar button pressed event
				this.GetButtonItem().RaiseDropDown();
			}
		}
    }
	

    /// <summary>
    /// Handles the mouse up event.
    /// </summary>
    [Description("Handles the mouse up event.")]
    protected override void OnMouseUp(MouseEventArgs e)
    {
        // if the left button did not send the event
        if ( (e.Button & MouseButtons.Left) != MouseButtons.Left )
        {
            // Only respond to left clicks on buttons
            return;
        }

        // The pushed look ends before any click is raised.
        this.SetPushed(false);

		// if the button style is a drop button
		if ( this.GetButtonStyle() == CoolBarButtonStyle.DropButton )
		{
			// A press inside the drop rectangle already raised the drop down in OnMouseDown, so a
			// release inside it raises no click.
			_mouseUpInDropButton = _dropButtonRectangle.Contains(new Point(e.X, e.Y));
		}

		// call the base class
		base.OnMouseUp(e);
		
		// Click is raised on release of the left button only; a DropDown button never raises one,
		// as its drop down came on press.
		if (this.GetButtonStyle() == CoolBarButtonStyle.Button)
		{
			this.GetButtonItem().RaiseClick();
		}
		else if (this.GetButtonStyle() == CoolBarButtonStyle.DropButton)
		{
			// if the mouse was over the drop down button
			if (!_mouseUpInDropButton)
			{
				this.GetButtonItem().RaiseClick();
			}
		}
    }
	

    /// <summary>
    /// Handles the mouse click event.
    /// </summary>
    [Description("Handles the mouse click event.")]
    protected override void OnClick(EventArgs e)
    {
        base.OnClick (e);
    }
    #endregion // Overridden OnXXXXXXXX Methods
}
