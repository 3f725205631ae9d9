using System;
using System.Windows.Forms;
using System.Drawing;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters;
using Dundas.Olap;
using Dundas.Olap.Manager;
using Dundas.Olap.Data;
using Dundas.Olap.WinUIControls;

	/// <summary>
	/// This button shows a dimension on an axis. The left part holds the name, an optional
	/// selection label appears on the filter axis, and the right image area opens the member
	/// editor. Pressing anywhere else starts a drag.
	/// </summary>
	internal class DimensionButton : System.Windows.Forms.Button
	{
        /// <summary>
        /// Dimension descriptor
        /// </summary>
		internal DimensionDescriptor Descriptor;
		
        /// <summary>
        /// Axis type
        /// </summary>
        private DataAxisType axisType;

        /// <summary>
        /// Button state
        /// </summary>
        private ButtonState buttonState = ButtonState.Normal;

        /// <summary>
        /// Stores the selection info
        /// </summary>
        private string selectionInfoStr = string.Empty;

        /// <summary>
        /// Stores the rectangle of the menu button
        /// </summary>
        private Rectangle menuRectangle = Rectangle.Empty;

		#region Constructors
		
		private DimensionButton() : base()
        {
		}
        public DimensionButton(OlapManager olapManager, DataAxisType axisType, DimensionDescriptor dimensionDescriptor) : base()
		{
			// Remember dimension
			this.Descriptor = dimensionDescriptor;
			// On the filter axis, or when no level is set, the text is only the dimension name or
			// the named set name.
			if( axisType != DataAxisType.Filter && dimensionDescriptor.LevelName.Length > 0 )
			{
				this.Text = dimensionDescriptor.DimensionName;
				string levelCaption = dimensionDescriptor.LevelName;
				if( dimensionDescriptor.IsNamedSetUsed )
				{
					levelCaption = string.Empty;
					this.Text = dimensionDescriptor.NamedSetName;
				}
				else
				{
					// Localize names
					CubeDataSchema schema = olapManager.GetDataSchema();
					Dimension dim = schema.Dimensions.FindByName(dimensionDescriptor.DimensionName);
					// A lookup by unique level name is tried first, then a lookup by plain name.
					Level level = schema.FindLevelByUniqueName(dimensionDescriptor.LevelName);
					if( level == null )
						level = schema.FindLevelByName( dimensionDescriptor.LevelName);
				
					if( dim != null && dim.Caption.Length > 0 )
						this.Text = dim.Caption;
					if( level != null && level.Caption.Length > 0 )
						levelCaption = level.Caption;

					// Dimensions on the rows and columns must not show duplicated names,
					// so the dimension name is removed from the level caption.
					if(levelCaption.StartsWith( this.Text))
					{
						// Remove the prefix from the level caption
						levelCaption = levelCaption.Substring( this.Text.Length ).Trim();
					}


					// For example, a dimension "Date" with the level "Date Year" ends up as "Date:
					// Year".
					if( levelCaption.Length > 0 )
						this.Text += ": " + levelCaption;
				}
			}
			else
			{
				this.Text = dimensionDescriptor.DimensionName;
				if( dimensionDescriptor.IsNamedSetUsed )
					this.Text = dimensionDescriptor.NamedSetName;
			}
			// Remember other intereted fields
			this.axisType = axisType;

			// Enable control styles
			this.SetStyle( 
				ControlStyles.ResizeRedraw |
				ControlStyles.UserPaint |
				ControlStyles.AllPaintingInWmPaint, true);

		}
		#endregion

		#region Properties

        /// <summary>
        /// Gets or sets the selection info
        /// </summary>
        public string SelectionInfo
        {
            get
            {
                return this.selectionInfoStr;
            }
            set
            {
                this.selectionInfoStr = value;
            }
        }
		#endregion

        /// <summary>
        /// MouseDown event. Display pop-up menu.
        /// </summary>
        /// <param name="e">Event arguments</param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Check which mouse button is pressed
            if( e.Button == MouseButtons.Left )
            {
                // Check if the mouse is clocked on the menu area
                if( this.menuRectangle.Contains( e.X, e.Y ) )
                {
                    // Named sets have no member editor, so a click on the menu area does nothing
                    // for them.
                    if( !Descriptor.IsNamedSetUsed )
                    {
                        // Make the button look pressed down
                        this.buttonState = ButtonState.Pushed;
                        // Refresh paints synchronously, so the pushed look is visible before the
                        // editor is created and shown.
                        this.Refresh();
                        
                        // Create a DimensionMembersEditor control which host the members tree
                        DimensionMembersEditor editor = new DimensionMembersEditor();

                        // calculate the proper place for DimensionMembersEditor
                        Rectangle buttonRectangle = RectangleToScreen(this.menuRectangle);
                        
                        // Get working space of the screen
                        Rectangle popupRectangle = new Rectangle( buttonRectangle.Left, buttonRectangle.Bottom, editor.Width, editor.Height);
                        Rectangle workingArea = Screen.FromControl( this ).WorkingArea;

                        // Adjust popup pos to represents correct data
                        if( popupRectangle.Bottom > workingArea.Bottom )
                            popupRectangle.Y = buttonRectangle.Top - editor.Height;
                        // The popup is flipped above or to the left only when it overflows the
                        // bottom or right edge. Overflow at the top or left is not corrected.
                        if( popupRectangle.Right > workingArea.Right )
                            popupRectangle.X = buttonRectangle.Right - editor.Width;

                        // Initialize DimensionMembersEditor
                        editor.OlapManager = ((AxisBuilder)this.Parent).OlapManager;
                        editor.Initialize( Descriptor, axisType );

                        // Set the position of the HierarchyTree
                        editor.Left = popupRectangle.X;
                        editor.Top = popupRectangle.Y;

                        // Show HierarchyTree
                        editor.Show();

                        // Restore the button state
                        this.buttonState = ButtonState.Normal;
                        this.Invalidate();
                    }
                }
                else if( Descriptor != null)
                {
                    // The descriptor itself is the drag payload. DoDragDrop returns only after the
                    // drop ends.
                    this.DoDragDrop( this.Descriptor, DragDropEffects.Move );
                }
            }
        }
        /// <summary>
        /// MouseUp event. Restore button over effect
        /// </summary>
        /// <param name="e">Event arguments</param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if( e.Button == MouseButtons.Left )
            {
                // Only repaints when the state actually changed.
                if( this.buttonState != ButtonState.Normal )
                {
                    // Make sure that button looks released
                    this.buttonState = ButtonState.Normal;
                    this.Invalidate();
                }
            }
        }
        
        /// <summary>
        /// Paint event. Draws the button
        /// </summary>
        /// <param name="e">Event arguments</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            StringFormat	textFormat = new StringFormat();
			textFormat.LineAlignment = StringAlignment.Center;
			textFormat.Alignment = StringAlignment.Center;
			SolidBrush textBrush = new SolidBrush(this.ForeColor);

            bool showMenu = true;
			
            // A named set has no menu part, so the name spans the full width.
            if( Descriptor.IsNamedSetUsed )
                showMenu = false;

			// Clear background
			e.Graphics.Clear( this.BackColor );
			
			// Calculate button and popup rectangles
			int nameWidth = this.Width;
			if( this.ImageList != null )
            {
				// The image width plus one pixel is reserved for the menu part.
				if(showMenu)
					nameWidth -= this.ImageList.ImageSize.Width +1;
			}
				
			// Calculate the size of the different parts of this button
			SizeF nameWidthCalc = e.Graphics.MeasureString("   "+this.Text, this.Font);
			SizeF selectionInfoWidthCalc = SizeF.Empty;
			if(this.axisType == DataAxisType.Filter &&selectionInfoStr.Length>0)
			{
				selectionInfoWidthCalc = e.Graphics.MeasureString("   "+this.selectionInfoStr, this.Font);

				// Discard the portion of the width that the dragging label consumes
				// from the total width of the button
				if(selectionInfoWidthCalc.Width + nameWidthCalc.Width > this.Width)
				{
					int totalWidth = this.Width;
					if(showMenu && this.ImageList != null)
						totalWidth -= this.ImageList.ImageSize.Width;

					// prevent getting the divided by zero exception
					if(totalWidth < 0)
					{
						// This keeps the split widths from going negative when the image is wider
						// than the button.
						totalWidth = 0;
					}

					// The factor is the name's share of the combined measured width, as a
					// percentage. For example, a name of 60 and selection info of 40 give a factor
					// of 60, so a total width of 80 is split into 48 for the name and 32 for the
					// label.
					float factor = nameWidthCalc.Width/((selectionInfoWidthCalc.Width + nameWidthCalc.Width)/100);
					nameWidthCalc.Width = (int)(totalWidth/100f*factor);
					selectionInfoWidthCalc.Width = totalWidth - nameWidthCalc.Width;
					
				}
				// Define the rectangle that the dragging label will be displayed on
				nameWidth -=(int)(selectionInfoWidthCalc.Width)-1;
				
				// Use a rectangle defined by the calculated sizes above
				Rectangle labelRectangle = new Rectangle( nameWidth-1, 0, (int)(selectionInfoWidthCalc.Width), this.Height-1 );
				// Draw the dragging info label
				if(labelRectangle.Width > 1 && labelRectangle.Height >1)
				{
					e.Graphics.FillRectangle(
						SystemBrushes.Window,
						labelRectangle );
					e.Graphics.DrawRectangle(
						SystemPens.WindowFrame,
						labelRectangle );
					e.Graphics.DrawString( this.selectionInfoStr, this.Font, textBrush,labelRectangle, textFormat);
				}
			}		
			// Parts of three pixels or less are not drawn, because they would be empty after the
			// inflate of -3.
			if(nameWidth > 3 && this.Height > 3)
			{
				// Draw the name part of the button
				ControlPaint.DrawButton(e.Graphics, 0, 0, nameWidth, this.Height, ButtonState.Normal);

				Rectangle nameRectangle = new Rectangle( 0, 0, nameWidth, this.Height);
				nameRectangle.Inflate( -3, -3 );
				e.Graphics.DrawString( this.Text, this.Font, textBrush, nameRectangle, textFormat);

				if(showMenu)
				{
					if( this.ImageList != null && this.ImageIndex >= 0 &&
						this.ImageIndex < this.ImageList.Images.Count )
					{
						// menuRectangle is only assigned here, during paint. Until a paint with a
						// valid image has happened, it stays Empty, so a left click always starts
						// a drag instead of opening the menu.
						this.menuRectangle = new Rectangle(
							this.Width-this.ImageList.ImageSize.Width,
							0,
							this.ImageList.ImageSize.Width,
							this.Height );

						ControlPaint.DrawButton(
							e.Graphics, 
							this.menuRectangle.X, 
							this.menuRectangle.Y, 
							this.menuRectangle.Width, 
							this.menuRectangle.Height, 
							this.buttonState);

						this.ImageList.Draw(
							e.Graphics, 
							this.menuRectangle.X,
							(this.Height-this.ImageList.ImageSize.Height)/2,
							this.ImageIndex );
					}
				}
			}
			textBrush.Dispose();
			textFormat.Dispose();
        }
    }
