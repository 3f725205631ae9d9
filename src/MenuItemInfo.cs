/*
 * Draws one menu item itself in place of the system, using a layout that it measures for that
 * item. DrawCallback turns owner drawing on and hooks the measure and draw events; RemoveCallback
 * unhooks them and gives drawing back. OnMeasureItem stores the check, image, text and accelerator
 * rectangles, and OnDrawItem passes this object to the organizer's drawing methods, which read
 * those rectangles. The rectangles stay at their defaults until a measure has run.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

#region MenuItemInfo

/// <summary>
/// Owner-draw data of one menu item attached to a MenuOrganizer
/// </summary>
[Description("Owner-draw data of one menu item attached to a MenuOrganizer")]
internal class MenuItemInfo
{
	private MenuOrganizer _organizer;
	private MenuItem _item;
	/// <summary>
	/// -1 means no image; OnDrawItem draws one only for an index inside the organizer's image list.
	/// </summary>
	private int _imageIndex = -1;
	// relative to the top-left corner of the item
	private Rectangle _checkRect;
	private Rectangle _imageRect;
	private Rectangle _textRect;
	private Rectangle _acceleratorRect;

	/// <summary>
	/// Constructor
	/// </summary>
	public MenuItemInfo(MenuOrganizer organizer, MenuItem item)
	{
		_organizer = organizer;
		_item = item;
	}

	public int ImageIndex
	{
		get { return _imageIndex; }
		set { _imageIndex = value; }
	}

	public MenuItem MenuItem
	{
		get { return _item; }
	}

	/// <summary>
	/// Whether the item sits directly on a main menu bar
	/// </summary>
	public bool IsMainMenu
	{
		get { return _item.Parent is MainMenu; }
	}

	public Rectangle CheckRectangle
	{
		get { return _checkRect; }
	}

	public Rectangle ImageRectangle
	{
		get { return _imageRect; }
	}

	public Rectangle TextRectangle
	{
		get { return _textRect; }
	}

	public Rectangle AcceleratorRectangle
	{
		get { return _acceleratorRect; }
	}

	/// <summary>
	/// Makes the item owner-drawn
	/// </summary>
	public void DrawCallback()
	{
		_item.OwnerDraw = true;
		_item.MeasureItem += new MeasureItemEventHandler(OnMeasureItem);
		_item.DrawItem += new DrawItemEventHandler(OnDrawItem);
	}

	/// <summary>
	/// Gives the drawing back to the system
	/// </summary>
	public void RemoveCallback()
	{
		// Removing with new delegates works because delegates to the same method on the same
		// instance compare equal.
		_item.MeasureItem -= new MeasureItemEventHandler(OnMeasureItem);
		_item.DrawItem -= new DrawItemEventHandler(OnDrawItem);
		_item.OwnerDraw = false;
	}

	private bool HasAccelerator
	{
		// Items on a main menu bar never get shortcut text laid out or drawn, even when
		// ShowShortcut is set.
		get { return _item.ShowShortcut && _item.Shortcut != Shortcut.None && !IsMainMenu; }
	}

	private void OnMeasureItem(object sender, MeasureItemEventArgs e)
	{
		// Without an image list a 16x16 slot is reserved; the icon column is the image width plus
		// 8, e.g. 24 for 16.
		Size imageSize = _organizer.ImageList != null ? _organizer.ImageList.ImageSize : new Size(16, 16);
		int iconWidth = imageSize.Width + 8;

		// A "-" item is a separator: a 3-high strip where only the check rectangle is set.
		if (_item.Text == "-")
		{
			_checkRect = new Rectangle(0, 0, iconWidth, 3);
			e.ItemWidth = iconWidth;
			e.ItemHeight = 3;
			return;
		}

		Font font = SystemInformation.MenuFont;
		if (_item.DefaultItem)
			using (Font systemFont = font)
				font = new Font(systemFont, systemFont.Style | FontStyle.Bold);
		StringFormat sf = new StringFormat();
		sf.HotkeyPrefix = HotkeyPrefix.Show;
		// HotkeyPrefix.Show keeps the "&" marker out of the measured width.
		Size text = Size.Ceiling(e.Graphics.MeasureString(_item.Text, font, PointF.Empty, sf));

		if (IsMainMenu)
		{
			_textRect = new Rectangle(0, 0, text.Width + 8, text.Height + 4);
			e.ItemWidth = _textRect.Width;
			e.ItemHeight = _textRect.Height;
		}
		else
		{
			// Example: 16-high images and 15-high text give max(20, 19) = 20, and the image is
			// centred at (4, 2) in a 24-wide column.
			int height = Math.Max(imageSize.Height + 4, text.Height + 4);
			_checkRect = new Rectangle(0, 0, iconWidth, height);
			_imageRect = new Rectangle((iconWidth - imageSize.Width) / 2, (height - imageSize.Height) / 2, imageSize.Width, imageSize.Height);
			_textRect = new Rectangle(iconWidth, 0, text.Width + 8, height);
			int acceleratorWidth = 0;
			if (HasAccelerator)
			{
				string shortcutText = TypeDescriptor.GetConverter(typeof(Keys)).ConvertToString((Keys)_item.Shortcut);
				acceleratorWidth = (int)Math.Ceiling(e.Graphics.MeasureString(shortcutText, font).Width) + 8;
			}
			_acceleratorRect = new Rectangle(_textRect.Right, 0, acceleratorWidth, height);
			// MenuCheckSize width pads the right edge after the accelerator column.
			e.ItemWidth = _acceleratorRect.Right + SystemInformation.MenuCheckSize.Width;
			e.ItemHeight = height;
		}
		sf.Dispose();
		font.Dispose();
	}

	private void OnDrawItem(object sender, DrawItemEventArgs e)
	{
		// The background is painted first so that the check, image and text draw over it.
		_organizer.DrawBackground(this, e);
		if (_item.Text == "-")
		{
			_organizer.DrawSeparator(this, e);
			return;
		}
		if (!IsMainMenu)
		{
			ImageList images = _organizer.ImageList;
			// The check drawing is told whether an image will also be drawn in the same column.
			bool hasImage = _organizer.DisplayingImageFlag && images != null && _imageIndex >= 0 && _imageIndex < images.Images.Count;
			if (_item.Checked)
			{
				if (_item.RadioCheck)
					_organizer.DrawRadioCheckBox(this, e, !hasImage);
				else
					_organizer.DrawCheckBox(this, e, !hasImage);
			}
			if (hasImage)
				_organizer.DrawImage(this, e);
		}
		_organizer.DrawText(this, e);
		if (HasAccelerator)
			_organizer.DrawAccelerator(this, e);
	}
}

#endregion // MenuItemInfo
