using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Reflection;

	/// <summary>
	/// Flat button that draws an image from its image list.
	/// </summary>
	internal class ImageButton : System.Windows.Forms.Button
	{
		
		/// <summary>
		/// Button style on mouse move
		/// </summary>
		private ButtonState buttonState = System.Windows.Forms.ButtonState.Inactive;

        /// <summary>
        /// Stores the tooltip text
        /// </summary>
        private string tooltipText = string.Empty;
		
        /// <summary>
        /// Control constructor
        /// </summary>
		public ImageButton()
		{ 
		}

        /// <summary>
        /// MouseEnter event. Draws flat button.
        /// </summary>
        /// <param name="e">Event arguments</param>
        protected override void OnMouseEnter(EventArgs e)
        {
            // Hover shows the raised border; Refresh repaints at once rather than waiting for
            // invalidation.
            this.buttonState = ButtonState.Normal;
            this.Refresh();
            base.OnMouseEnter (e);
        }
        /// <summary>
        /// MouseLeave event. Removes border.
        /// </summary>
        /// <param name="e">Event arguments</param>
        protected override void OnMouseLeave(EventArgs e)
        {
			this.buttonState = ButtonState.Inactive;
			this.Refresh();
            base.OnMouseLeave (e);		
        }
		
		/// <summary>
        /// MouseDown event. Draws pushed button border.
        /// </summary>
        /// <param name="e">Event arguments</param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
			this.buttonState = ButtonState.Pushed;
			this.Refresh();
            base.OnMouseDown (e);	
        }
		
        /// <summary>
        /// MouseUp event. Draws normal pressed border.
        /// </summary>
        /// <param name="e">Event arguments</param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
			// When released after the mouse has left, the button stays borderless.
			if( this.buttonState != System.Windows.Forms.ButtonState.Inactive )
			{
				this.buttonState = ButtonState.Normal;
				this.Refresh();
			}
            base.OnMouseUp (e);	
        }

		/// <summary>
		/// Paint method.
		/// </summary>
		/// <param name="e">PaintEventArgs</param>
		protected override void OnPaint(PaintEventArgs e)
		{
			// Clear background			
			e.Graphics.Clear( this.BackColor );

			// Draw the button border only while the mouse is over the button
			if(this.buttonState != ButtonState.Inactive)
			{
				// Draw the button
				ControlPaint.DrawButton(
					e.Graphics, 
					0, 
					0, 
					this.Width, 
					this.Height, 			
					buttonState);
			}

			// Without an image list, or with ImageIndex -1, only the background and border are
			// drawn.
			if( this.ImageList != null && this.ImageIndex >= 0 )
			{
				if(Enabled)
				{		
					using( ImageAttributes attributes = new ImageAttributes() )
					{
						// Pixels of the image list's transparent color are left undrawn.
						attributes.SetColorKey( this.ImageList.TransparentColor,
							this.ImageList.TransparentColor, ColorAdjustType.Default );
						// Centered with integer division; an image larger than the button gets a
						// negative offset and is clipped.
						Rectangle destRect = new Rectangle(
							( this.Width - this.ImageList.ImageSize.Width ) / 2,
							( this.Height - this.ImageList.ImageSize.Height ) / 2,
							this.ImageList.ImageSize.Width, 
							this.ImageList.ImageSize.Height );
						e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
						e.Graphics.DrawImage( this.ImageList.Images[this.ImageIndex], destRect,
							0, 0, this.ImageList.ImageSize.Width, this.ImageList.ImageSize.Height,
							GraphicsUnit.Pixel, 
							attributes );
					}
				}
				else
				{
					// Disabled buttons draw a grayed image at the same centered spot.
					ControlPaint.DrawImageDisabled( 
						e.Graphics,
						this.ImageList.Images[this.ImageIndex],
						( this.Width - this.ImageList.ImageSize.Width ) / 2,
						( this.Height - this.ImageList.ImageSize.Height ) / 2,
						this.ImageList.TransparentColor );
				}
			}

		}

        /// <summary>
        /// Searches the fields of a control for a component of a specified type (a tooltip is a component, not a child control)
        /// </summary>
        /// <typeparam name="t">Type of the component</typeparam>
        /// <param name="tControl">Control whose fields are searched</param>
        /// <returns>The found component or the default value</returns>
        private t GetFieldComponent<t> ( Control tControl)
        {
            Type tType = typeof(t);

            // Only the control's own runtime type is searched, since private fields of its base
            // classes are not returned.
            foreach ( FieldInfo f in tControl.GetType().GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                object c = f.GetValue( tControl);
                if ( tType.IsInstanceOfType( c))
                {
                    // The first matching field wins.
                    return ( t)Convert.ChangeType(c, tType);
                }
            }

            // Returns null when no field holds the type.
            return default(t);

        }
        /// <summary>
        /// Sets component tooltip
        /// </summary>
        /// <param name="cControl">Control where the tooltip search starts</param>
        /// <param name="sText">Tooltip text</param>
        private void SetTooltip(Control cControl, string sText)
        {
            if ( cControl == null)
            {
                return;
            }
            ToolTip tToolTip = GetFieldComponent<ToolTip>(cControl);
            if ( tToolTip == null)
            {
                // Climbs the parent chain until some control holds a ToolTip field.
                SetTooltip(cControl.Parent, sText);
            }
            else
            {
                // The tooltip is registered for this button, not for the control that owns it.
                tToolTip.SetToolTip( this, sText);
            }
        }
        #region ImageButton Properties
        /// <summary>
        /// Gets or sets the tooltip text of the button
        /// </summary>
        public string ToolTipText
        {
            get
            {
                return this.tooltipText;
            }
            set
            {
                this.tooltipText = value;
                // Before the button has a parent no tooltip is found, and the text is only stored
                // until the property is assigned again.
                this.SetTooltip( this, tooltipText);
            }
        }

        /// <summary>
        /// Gets the tooltip text of the button; sets it to the text stored under the given name
        /// </summary>
        public string ToolTipTextLocalized
        {
            get
            {
                return this.ToolTipText;
            }
            set
            {
                this.ToolTipText = SR.GetString(value);
            }
        }
        #endregion
    }
