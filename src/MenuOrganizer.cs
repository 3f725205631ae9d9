using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Dundas.Olap.Manager;
using Microsoft.Win32;

#region Organizer: MenuOrganizer

/// <summary>
/// Cool Menu Organizer class
/// </summary>
[Description("Cool Menu Organizer class"),
DefaultEvent("OrganizerPropertyChanged")]
internal class MenuOrganizer : Component
{
	#region Attributes

	/// <summary>
	/// The image list for the menu organizer
	/// </summary>
	[Description("The image list for the menu organizer")]
	private ImageList _imageList;

	/// <summary>
	/// The background color
	/// </summary>
	[Description("The background color")]
	private System.Drawing.Color _backgroundColor;
	/// <summary>
	/// The text color
	/// </summary>
	[Description("The text color")]
	private System.Drawing.Color _textColor;
	/// <summary>
	/// The focus color
	/// </summary>
	[Description("The focus color")]
	private System.Drawing.Color _focusColor;
	/// <summary>
	/// The separator color
	/// </summary>
	[Description("The separator color")] 
	private System.Drawing.Color _separatorColor;
	/// <summary>
	/// The displaying image flag
	/// </summary>
	[Description("The displaying image flag")]
	private bool _displayingImageFlag;
	/// <summary>
	/// The displaying text flag
	/// </summary>
	[Description("The displaying text flag")]
	private bool _displayingTextFlag;

	/// <summary>
	/// List of all attached Menu objects
	/// </summary>
	[Description("List of all attached Menu objects")]
	private ArrayList _attachedMenus;
	/// <summary>
	/// Hash table that associates MenuItem objects with MenuItemInfo objects 
	/// </summary>
	[Description("Hash table that associates MenuItem objects with MenuItemInfo objects")]
	private Hashtable _attachedMenuItems;

	/// <summary>
	/// Input for MatchValue, which a Predicate cannot receive as an argument; CollectMenuItemText
	/// sets it before every Find. Being static, it is shared by all instances.
	/// </summary>
	static string matchText;

	/// <summary>
	/// Backing delegate for OrganizerPropertyChanged; null while nobody subscribes.
	/// </summary>
	private OrganizerPropertyChangedHandler _organizerPropertyChanged;

	#endregion // Attributes

	#region Construction

	/// <summary>
	/// Constructor
	/// </summary>
	[Description("Constructor")]
	public MenuOrganizer()
	{
		// initialize the attached menus lists
		_attachedMenus = new ArrayList();
		// Keys are MenuItem objects; every MenuItem in _attachedMenus has one entry here, and both
		// collections change together in AttachRecursive and DetachRecursive.
		_attachedMenuItems = new Hashtable(); 
		
		// initialize properties
		_displayingTextFlag = true;
		_displayingImageFlag = true;
		// Colors are reloaded on every system color change; the static SystemEvents subscription
		// below keeps this organizer reachable until Dispose removes it.
		InitializeDefaultColors();

		// initialize event handlers
		SystemEvents.UserPreferenceChanged += 
			new UserPreferenceChangedEventHandler(OnSystemEventsUserPreferenceChanged);
	}

	#endregion // Construction

	#region Properties

	/// <summary>
	/// Image List
	/// </summary>
	public ImageList ImageList
	{
		get { return _imageList; }
		set { 
			_imageList = value; 
			// Only raises the event; stored image indices are not rechecked against the new list,
			// and OnDrawItem skips any that fall outside it.
			RaiseOrganizerPropertyChanged(OrganizerProperty.ImageList);
		}
	}

	/// <summary>
	/// The menu background color.
	/// </summary>
	public Color BackColor 
	{ 
		get 
		{ 
		    return _backgroundColor;
		} 
	}

	/// <summary>
	/// The disabled menu item background color.
	/// </summary>
	public Color DisabledBackColor 
	{ 
		get 
		{ 
		    // Lightened twice; it fills the text column of idle popup items and is also the color
		    // passed to DrawStringDisabled.
		    return ControlPaint.LightLight(ControlPaint.LightLight(_backgroundColor));
		} 
	}

	/// <summary>
	/// The icon area color.
	/// </summary>
	public Color IconAreaColor 
	{ 
		get 
		{ 
		    return _backgroundColor;
		} 
	}

	/// <summary>
	/// The selection fill color.
	/// </summary>
	public Color SelectionFillColor 
	{ 
		get 
		{ 
		    return ControlPaint.LightLight(ControlPaint.LightLight(_focusColor));
		} 
	}

	/// <summary>
	/// The checked menu item fill color.
	/// </summary>
	public Color CheckedFillColor 
	{ 
		get 
		{ 
		    return  ControlPaint.LightLight(_backgroundColor);
		} 
	}

	/// <summary>
	/// The checked menu item text color.
	/// </summary>
	public Color CheckedTextColor 
	{ 
		get 
		{ 
		    return _textColor;
		} 
	}

	/// <summary>
	/// The menu text color.
	/// </summary>
	public Color TextColor 
	{ 
		get 
		{ 
		    return _textColor;
		} 
	}

	/// <summary>
	/// The selected menu item text color.
	/// </summary>
	public Color SelectedTextColor 
	{ 
		get 
		{ 
		    return _textColor;
		} 
	}

	/// <summary>
	/// The selected checked menu item text color.
	/// </summary>
	public Color SelectedCheckedTextColor 
	{ 
		get 
		{ 
		    return _textColor;
		} 
	}

	/// <summary>
	/// The focus border color.
	/// </summary>
	public Color FocusBorderColor 
	{ 
		get 
		{ 
		    return _focusColor;
		} 
	}

	/// <summary>
	/// The dark background color.
	/// </summary>
	public Color DarkBackColor 
	{ 
		get 
		{ 
		    return ControlPaint.Dark(_backgroundColor);
		} 
	}

	/// <summary>
	/// The separator color.
	/// </summary>
	public Color SeparatorColor 
	{ 
		get 
		{ 
		    return _separatorColor;
		} 
	}

	/// <summary>
	/// Whether the item is displaying image.
	/// </summary>
	public bool DisplayingImageFlag 
	{ 
		get 
		{ 
			return _displayingImageFlag;	
		}
		set
		{
			_displayingImageFlag = value;
			RaiseOrganizerPropertyChanged(OrganizerProperty.DisplayingImageFlag);
		}
	}

	/// <summary>
	/// Whether the item is displaying text.
	/// </summary>
	public bool DisplayingTextFlag 
	{ 
		get 
		{ 
			return _displayingTextFlag;	
		}
		set 
		{
			_displayingTextFlag = value;
			RaiseOrganizerPropertyChanged(OrganizerProperty.DisplayingTextFlag);
		}
	}

	#endregion // Properties

	#region Methods
	
	/// <summary>
	/// Assign default values to the drawing colors
	/// </summary>
	[Description("Assign default values to the drawing colors")]
	private void InitializeDefaultColors()
	{
		// These fields are set only here, so the colors always follow the current system colors.
		_backgroundColor = SystemColors.Control;
		_textColor = SystemColors.MenuText;
		_focusColor = SystemColors.ActiveCaption;
		_separatorColor = SystemColors.ActiveCaption;
	}

	/// <summary>
	/// Attaches the specified Menu object to the Organizer
	/// </summary>
	[Description("Attaches the specified Menu object to the Organizer")]
	public void Attach(Menu menu)
	{
		// Attaches the menu and all of its descendants.
		AttachRecursive(menu, true);
	}

	/// <summary>
	/// Attaches the specified Menu object to the Organizer
	/// </summary>
	[Description("Attaches the specified Menu object to the Organizer")]
	public void AttachRecursive(Menu menu, bool recursive)
	{
		// make sure it isn't already attached
		if (_attachedMenus.IndexOf(menu) == -1)
		{
			// add it to the list of attached menus
			_attachedMenus.Add(menu);
			
			// A MainMenu takes neither branch: it is only listed and its items attached, with no
			// Popup handler of its own.
			if (menu is ContextMenu)
			{
				// get the context menu
				ContextMenu context = (ContextMenu)menu;

				// add popup event handler
				context.Popup += new EventHandler(OnPopup);
			} 
			else if (menu is MenuItem)
			{
				// get the menu item
				MenuItem item = (MenuItem)menu;

				// add it to the hash table
				MenuItemInfo info = new MenuItemInfo(this, item);
				// Hashtable.Add throws on a duplicate key; the IndexOf check above prevents that
				// while both collections stay in step.
				_attachedMenuItems.Add(item, info);

				// make the draw callback
				info.DrawCallback();

				// add popup event handler
				item.Popup += new EventHandler(OnPopup);
			}
		}
		
		// attach all of the first generation MenuItem objects
		if (recursive)
		{
			// Runs even when the menu was already attached, so children added since then are
			// picked up.
			foreach (Menu submenu in menu.MenuItems)
				AttachRecursive(submenu, recursive);
		}
	}

	/// <summary>
	/// Detaches the specified Menu object from the Organizer
	/// </summary>
	[Description("Detaches the specified Menu object from the Organizer")]
	public void Detach(Menu menu)
	{
		DetachRecursive(menu, true);
	}
	
	/// <summary>
	/// Detaches the specified Menu object from the Organizer
	/// </summary>
	[Description("Detaches the specified Menu object from the Organizer")]
	public void DetachRecursive(Menu menu, bool recursive)
	{
		// make sure the menu is in the list of attached menus
		if (_attachedMenus.IndexOf(menu) == -1)
			return;

		// remove it from the list of attached menus
		_attachedMenus.Remove(menu);

		// An attached MenuItem always has an info entry, so the lookup below does not return null.
		if (menu is ContextMenu)
		{
			// get the context menu
			ContextMenu context = (ContextMenu)menu;

			// remove popup event handler
			context.Popup -= new EventHandler(OnPopup);
		} 
		else if (menu is MenuItem)
		{
			// get the menu item
			MenuItem item = (MenuItem)menu;

			// get the item info
			MenuItemInfo info = (MenuItemInfo)_attachedMenuItems[item];

			// remove the callback
			info.RemoveCallback();

			// remove popup event handler
			item.Popup -= new EventHandler(OnPopup);

			// remove it from the hash table
			_attachedMenuItems.Remove(item);
		}
		
		// detach all of the first generation MenuItem objects
		if (recursive)
		{
			// Children are reached only through an attached parent; the early return above leaves
			// the children of an unattached menu as they are.
			foreach (Menu submenu in menu.MenuItems)
				DetachRecursive(submenu, recursive);
		}
	}

	/// <summary>
	/// Sets the image index associated with the specified MenuItem object
	/// </summary>
	[Description("Sets the image index associated with the specified MenuItem object")]
	public void SetImageIndex(MenuItem menu, int index)
	{
		// Only items attached to this organizer carry an image index.
		if (!_attachedMenuItems.Contains(menu))
			throw new ArgumentException(SR.GetString("ErrorMenuItemOrganizer"),
				SR.GetString("ParamMenuItem"));
		// -1 clears the image; any other index must lie in the current list, e.g. 0 to 4 for five
		// images. Without an image list even -1 is rejected.
		if (this.ImageList == null || (index != -1 && (index < 0 || index >= this.ImageList.Images.Count)))
			throw new ArgumentOutOfRangeException(SR.GetString("ParamImageIndex"));

		((MenuItemInfo)_attachedMenuItems[menu]).ImageIndex = index;
	}

	/// <summary>
	/// Gets the image index associated with the specified MenuItem object
	/// </summary>
	[Description("Gets the image index associated with the specified MenuItem object")]
	public int GetImageIndex(MenuItem menu)
	{
		if (!_attachedMenuItems.Contains(menu))
			throw new ArgumentException(SR.GetString("ErrorMenuItemOrganizer"),
				SR.GetString("ParamMenuItem"));

		return ((MenuItemInfo)_attachedMenuItems[menu]).ImageIndex;
	}

	#region Draw Methods

	/// <summary>
	/// Draws the background
	/// </summary>
	[Description("Draws the background")]
	protected internal virtual void DrawBackground(MenuItemInfo itemInfo, DrawItemEventArgs e)
	{
		// extract the graphics object
		Graphics g = e.Graphics;

		// calculate the menu item rectangle
		Rectangle rect = e.Bounds;
	
		// calculate the don't include border rectangle
		Rectangle menuRect = e.Bounds;

		// determine if it the menu item is selected
		bool select = itemInfo.MenuItem.Enabled &&
			(e.State & DrawItemState.Selected) == DrawItemState.Selected;

		// determine if its a toggled main menu item and the
		// currently selected item
		bool toggled = false;
		// On the menu bar Selected means the item's menu is open (drawn as toggled) and HotLight
		// means the pointer is over it. Disabled menu-bar items get the plain fill.
		if (itemInfo.IsMainMenu && itemInfo.MenuItem.Enabled)
		{
			toggled = select;
			select = (e.State & DrawItemState.HotLight) == DrawItemState.HotLight;
		}
	   
		if (select)
		{
			// create the pens and brushes
			Pen borderPen = new Pen(FocusBorderColor);
			SolidBrush backBrush; 

			// draw the border        
			menuRect.Width -= 1;
			menuRect.Height -= 1;
			g.DrawRectangle(borderPen, menuRect);

			// calculate the rectangle the fill rectangle
			rect.Inflate(-1, -1);

			// complete initialization of the pen and brushes
			backBrush = new SolidBrush(SelectionFillColor);

			// draw the inside.
			g.FillRectangle(backBrush, rect);

			// cleanup
			backBrush.Dispose();
			borderPen.Dispose();
			return;
		}
		else if (!itemInfo.IsMainMenu)
		{
			// create the brushes
			SolidBrush iconBrush;
			SolidBrush backBrush;

			// get the check rectangle
			Rectangle checkRect = itemInfo.CheckRectangle;

			// draw the icon area
			if (DisplayingImageFlag)
			{
				// The icon column spans the CheckRectangle width measured in OnMeasureItem.
				rect.Width = checkRect.Width;
				iconBrush = new SolidBrush(IconAreaColor);
				g.FillRectangle(iconBrush, rect);
				iconBrush.Dispose();
			}

			// draw the text portion
			if (DisplayingTextFlag)
			{
				// Reset because the icon step narrowed rect. When DisplayingTextFlag is false the
				// text area is not painted here.
				rect = e.Bounds;
				rect.X = rect.X + itemInfo.CheckRectangle.Width;
				backBrush = new SolidBrush(DisabledBackColor);
				g.FillRectangle(backBrush, rect);
				backBrush.Dispose();
				return;
			}
		} 
		else
		{
			// create the brushes
			if (toggled)
			{
				// create the pens and brushes
				Pen borderPen = new Pen(DarkBackColor);
				SolidBrush backBrush; 

				// draw the border        
				menuRect.Width -= 1;
				// Same border geometry as the selected case, with a darker pen and the
				// CheckedFillColor fill.
				menuRect.Height -= 1;
				g.DrawRectangle(borderPen, menuRect);

				// calculate the rectangle the fill rectangle
				rect.Inflate(-1, -1);

				// complete initialization of the pen and brushes
				backBrush = new SolidBrush(CheckedFillColor);

				// draw the inside.
				g.FillRectangle(backBrush, rect);

				// cleanup
				borderPen.Dispose();
				backBrush.Dispose();
				return;
			}

			// Idle menu-bar items get a plain BackColor fill.
			SolidBrush backBrush2 = new SolidBrush(BackColor);
			g.FillRectangle(backBrush2, rect);
			backBrush2.Dispose();
		}
	}
	
	/// <summary>
	/// Draws a separator item
	/// </summary>
	[Description("Draws a separator item")]
	protected internal virtual void DrawSeparator(MenuItemInfo itemInfo, DrawItemEventArgs e)
	{
		// extract the graphics object
		Graphics g = e.Graphics;

		// calculate the separator rectangle
		Rectangle sepRect = e.Bounds;
		// The line starts 4 px past the icon column; with a 24 px column it begins 28 px in. With
		// the 3 px separator height it lies at Top + 1.
		sepRect.X = sepRect.X + (itemInfo.CheckRectangle.Width + 4);
		sepRect.Width = sepRect.Width - (itemInfo.CheckRectangle.Width + 4);

		// create the separator pen
		Pen menuSepPen = new Pen(SeparatorColor);

		// draw the separator
		g.DrawLine(menuSepPen, 
			new Point(sepRect.Left, sepRect.Top + sepRect.Height / 2), 
			new Point(sepRect.Right, sepRect.Top + sepRect.Height / 2));

		// cleanup
		menuSepPen.Dispose();
	}

	/// <summary>
	/// Draw the text for a menu item
	/// </summary>
	[Description("Draw the text for a menu item")]
	protected internal virtual void DrawText(MenuItemInfo itemInfo, DrawItemEventArgs e)
	{
		// extract the graphics object
		Graphics g = e.Graphics;

		// configure the drawing parameters
		StringFormat sf = new StringFormat();
		sf.Alignment = StringAlignment.Near;
		sf.LineAlignment = StringAlignment.Center;
		sf.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;

		// calculate the text rectangle
		Rectangle rect = itemInfo.TextRectangle;
		// TextRectangle is relative to the item, so it is moved to e.Bounds; Inflate(-4, 0) then
		// leaves 4 px on each side of the 8 px added in OnMeasureItem.
		rect.Offset(e.Bounds.Left, e.Bounds.Top);
		rect.Inflate(-4, 0);

		// determine if it is selected
		bool select = (e.State & DrawItemState.Selected) == DrawItemState.Selected;
		bool toggled = false;
		if (itemInfo.IsMainMenu)
		{
			toggled = select;
			select = (e.State & DrawItemState.HotLight) == DrawItemState.HotLight;
		}
		
		// create the brush
		SolidBrush textBrush = new SolidBrush(select ? SelectedTextColor :
			toggled ? SelectedCheckedTextColor :
			(itemInfo.IsMainMenu ? CheckedTextColor : TextColor));

		// get the menu font and create the bolded version if needed
		Font menuFont = SystemInformation.MenuFont;
		// The system font is disposed once the bold copy exists; the font left in menuFont is
		// disposed at the end.
		if (itemInfo.MenuItem.DefaultItem)
			using (Font systemFont = menuFont)
				menuFont = new Font(systemFont, systemFont.Style | FontStyle.Bold);

		// draw the text
		if (itemInfo.MenuItem.Enabled)
			g.DrawString(itemInfo.MenuItem.Text, menuFont, textBrush, 
				rect, sf);
		else
			ControlPaint.DrawStringDisabled(g, itemInfo.MenuItem.Text, 
				menuFont, DisabledBackColor, rect, sf);

		// cleanup
		textBrush.Dispose();
		sf.Dispose();
		menuFont.Dispose();
	}

	/// <summary>
	/// Draws the image for a menu item
	/// </summary>
	[Description("Draws the image for a menu item")]
	protected internal virtual void DrawImage(MenuItemInfo itemInfo, DrawItemEventArgs e)
	{
		// ensure that we have a valid image index for drawing
		if (ImageList == null || itemInfo.ImageIndex < 0 || 
			itemInfo.ImageIndex >= ImageList.Images.Count)
		{
			// OnDrawItem checks the same range first, so this throws only when called directly
			// with a bad index or no image list.
			throw new ArgumentOutOfRangeException(SR.GetString("ParamImageIndex"),
				SR.GetString("ParamNewImageIndex"));
		}

		// extract the graphics object
		Graphics g = e.Graphics;

		// calculate the image rectangle
		Rectangle rect = e.Bounds;
		rect.Width = itemInfo.ImageRectangle.Width;
		rect.Height = itemInfo.ImageRectangle.Height;
		// ImageRectangle is relative to the item's top-left corner, so it is moved by e.Bounds.
		rect.Offset(itemInfo.ImageRectangle.Left, itemInfo.ImageRectangle.Top);

		// get the image
		Image tImage = ImageList.Images[itemInfo.ImageIndex];
		// Draws from a local copy that the finally block always disposes.
		Bitmap image = new Bitmap(tImage);

		try
		{
			// draw the image in the rectangle
			if (itemInfo.MenuItem.Enabled)
				g.DrawImage(image, rect);
			else
				// draw the image as disabled
				ControlPaint.DrawImageDisabled(g, image, rect.Left,
					rect.Top, ImageList.TransparentColor);
		}
		finally
		{
			if (image != null)
			{
				image.Dispose();
			}
		}
	}

	/// <summary>
	/// Draw a check box for a menu item
	/// </summary>
	[Description("Draw a check box for a menu item")]
	protected internal virtual void DrawCheckBox(MenuItemInfo itemInfo, DrawItemEventArgs e,
		bool drawGlyph)
	{
		// extract the graphics object
		Graphics g = e.Graphics;

		// calculate the checkbox rectangle
		Rectangle rect = e.Bounds;
		// For a 24 x 20 check column: width 23, inset by 1 to 21 x 18 at (1, 1), then 20 x 17 so
		// the 1 px outline fits.
		rect.Width = itemInfo.CheckRectangle.Width - 1;
		rect.Height = itemInfo.CheckRectangle.Height;
		rect.Offset(itemInfo.CheckRectangle.Left, itemInfo.CheckRectangle.Top);
		rect.Inflate(-1, -1);
		rect.Width -= 1;
		rect.Height -= 1;

		// create the pen and draw the border
		Pen borderPen = new Pen(FocusBorderColor);
		g.DrawRectangle(borderPen, rect);

		// draw the glyph
		if (drawGlyph)
		{ 
			// calculate a temp rectangle to hold the glyph image
			rect = itemInfo.ImageRectangle;
			// The glyph fills the image-sized area centered in the icon column.
			rect.Offset(e.Bounds.Left, e.Bounds.Top);

			// create a temporary bitmap and graphics object
			Bitmap bitmap = new Bitmap(rect.Width, rect.Height);
			// The glyph goes into a separate bitmap so its white pixels can be made transparent
			// before it is painted over the fill.
			Graphics g2 = Graphics.FromImage(bitmap);

			// draw the checkmark glyph
			ControlPaint.DrawMenuGlyph(g2, 0, 0, rect.Width, rect.Height, MenuGlyph.Checkmark);
			bitmap.MakeTransparent(System.Drawing.Color.White);

			// draw the checkmark
			g.DrawImage(bitmap, rect);

			// cleanup
			bitmap.Dispose();
			g2.Dispose();
		}

		// cleanup
		borderPen.Dispose();
	}
	
	/// <summary>
	/// Draw a radio check box for a menu item
	/// </summary>
	[Description("Draw a radio check box for a menu item")]
	protected internal virtual void DrawRadioCheckBox(MenuItemInfo itemInfo, DrawItemEventArgs e,
		bool drawGlyph)
	{
		// extract the graphics object
		Graphics g = e.Graphics;

		// calculate the checkbox rectangle
		Rectangle rect = e.Bounds;
		// Same geometry as DrawCheckBox; keep the two in step.
		rect.Width = itemInfo.CheckRectangle.Width - 1;
		rect.Height = itemInfo.CheckRectangle.Height;
		rect.Offset(itemInfo.CheckRectangle.Left, itemInfo.CheckRectangle.Top);
		rect.Inflate(-1, -1);
		rect.Width -= 1;
		rect.Height -= 1;

		// create the pen and draw the border
		Pen borderPen = new Pen(FocusBorderColor);
		g.DrawRectangle(borderPen, rect);

		// draw the glyph
		if (drawGlyph)
		{ 
			// calculate a temp rectangle to hold the glyph image
			rect = itemInfo.ImageRectangle;
			rect.Offset(e.Bounds.Left, e.Bounds.Top);

			// create a temporary bitmap and graphics object
			Bitmap bitmap = new Bitmap(rect.Width, rect.Height);
			// As in DrawCheckBox, white turns transparent so only the bullet shows over the fill.
			Graphics g2 = Graphics.FromImage(bitmap);

			// draw the bullet glyph
			ControlPaint.DrawMenuGlyph(g2, 0, 0, rect.Width, rect.Height, MenuGlyph.Bullet);
			bitmap.MakeTransparent(System.Drawing.Color.White);

			// draw the bullet
			g.DrawImage(bitmap, rect);

			// cleanup
			bitmap.Dispose();
			g2.Dispose();
		}

		// cleanup
		borderPen.Dispose();
	}

	/// <summary>
	/// Draw the accelerator for a menu item
	/// </summary>
	[Description("Draw the accelerator for a menu item")]
	protected internal virtual void DrawAccelerator(MenuItemInfo itemInfo, DrawItemEventArgs e)
	{
		// extract the graphics object
		Graphics g = e.Graphics;

		// configure the drawing parameters
		StringFormat sf = new StringFormat();
		sf.Alignment = StringAlignment.Far;
		sf.LineAlignment = StringAlignment.Center;
		// Hide strips '&' prefix markers without underlining.
		sf.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Hide;

		// calculate the accelerator rectangle
		Rectangle rect = e.Bounds;
		// Right-aligned, ending MenuCheckSize.Width before the right edge to match the margin
		// added in OnMeasureItem. Bounds 200 wide, an accelerator 50 wide and a 13 px check size
		// put it 137 px in.
		rect.X = rect.X + (e.Bounds.Width - itemInfo.AcceleratorRectangle.Width - SystemInformation.MenuCheckSize.Width);
		rect.Width = itemInfo.AcceleratorRectangle.Width;

		// determine if it is selected
		bool select = (e.State & DrawItemState.Selected) == DrawItemState.Selected;
		bool toggled = false;
		if (itemInfo.IsMainMenu)
		{
			toggled = select;
			select = (e.State & DrawItemState.HotLight) == DrawItemState.HotLight;
		}

		// create the brush
		SolidBrush textBrush = new SolidBrush(select ? SelectedTextColor :
			toggled ? SelectedCheckedTextColor :
			(itemInfo.IsMainMenu ? CheckedTextColor : TextColor));

		// get the menu font and create the bolded version if needed
		Font menuFont = SystemInformation.MenuFont;
		if (itemInfo.MenuItem.DefaultItem)
			using (Font systemFont = menuFont)
				menuFont = new Font(systemFont, systemFont.Style | FontStyle.Bold);

		// get the accelerator text
		Keys accel = (Keys)itemInfo.MenuItem.Shortcut;
		// Same conversion as in OnMeasureItem, so the text fits the measured width.
		string shortcutText = TypeDescriptor.GetConverter(typeof(Keys)).ConvertToString(accel);
		
		// draw the text
		if (itemInfo.MenuItem.Enabled)
			g.DrawString(shortcutText, menuFont, textBrush, rect, sf);
		else
			ControlPaint.DrawStringDisabled(g, shortcutText, menuFont, DisabledBackColor,
				rect, sf);

		// cleanup
		textBrush.Dispose();			
		sf.Dispose();
		menuFont.Dispose();
	}

	#endregion // Draw Methods

	#region Event Callbacks

	/// <summary>
	/// Handle the user preference changed event
	/// </summary>
	[Description("Handle the user preference changed event")]
	private void OnSystemEventsUserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
	{
		UserPreferenceCategory category = e.Category;
		// Only color changes matter; other preference changes are ignored.
		if (UserPreferenceCategory.Color != category) { return; }

		// re-initialize the colors
		InitializeDefaultColors();

		// fire the colors changed event
		RaiseOrganizerPropertyChanged(OrganizerProperty.Colors);
	}

	/// <summary>
	/// Handle the menu popup event
	/// </summary>
	[Description("Handle the menu popup event")]
	private void OnPopup(object sender, EventArgs e)
	{
		// sender is the ContextMenu or MenuItem whose Popup was hooked in AttachRecursive.
		Menu menu = (Menu)sender;
		// Attaches only direct children, so items added after Attach are owner-drawn before they
		// show; deeper levels are handled when their own parent opens.
		foreach (Menu submenu in menu.MenuItems) { this.AttachRecursive(submenu, false); }
	}
	#endregion // Event Callbacks

	#region Localization / Low Level Methods

	/// <summary>
	/// Renames only the items of this collection, not their submenus.
	/// </summary>
	internal static void LocalizeMenuItems(List<LocalizationInfo> localizedInfo, Menu.MenuItemCollection items)
	{
		foreach (LocalizationInfo info in localizedInfo)
		{
			foreach (MenuItem item in items)
			{
				// Case-insensitive invariant match of the current text with info.Value; only the
				// first match per entry is renamed. An item already renamed can match again if a
				// later entry's Value equals its new text.
				if (String.Compare(item.Text, info.Value, true, (System.Globalization.CultureInfo.InvariantCulture)) == 0)
				{
					item.Text = info.Text;
					break;
				}
			}
		}
	}

	static bool MatchValue(LocalizationInfo info)
	{
		// Reads matchText, which the caller sets just before Find.
		if (string.Compare(info.Value, matchText, true, (System.Globalization.CultureInfo.InvariantCulture)) == 0) { return true; }
		return false;
	}

	internal static void CollectMenuItemText(List<LocalizationInfo> localizedInfo, Menu.MenuItemCollection items)
	{
		foreach (MenuItem item in items)
		{
			// Separators are never collected.
			if (item.Text == "-") { continue; }
			matchText = item.Text;
			
			// Adds an entry only for text not already present as a Value, compared
			// case-insensitively, so duplicate item texts yield one entry.
			if (localizedInfo.Find(new Predicate<LocalizationInfo>(MatchValue)) == null)
			{
				localizedInfo.Add(new LocalizationInfo(item.Text, item.Text));
			}
		}
	}

	#endregion

	#region Organizer Event Methods

	/// <summary>
	/// Occurs when an organizer property changes
	/// </summary>
	public event OrganizerPropertyChangedHandler OrganizerPropertyChanged
	{
		add
		{
			_organizerPropertyChanged += value;
		}
		remove
		{
			_organizerPropertyChanged -= value;
		}
	}

	/// <summary>
	/// Fire the property changed event
	/// </summary>
	[Description("Fire the property changed event")]
	protected void RaiseOrganizerPropertyChanged(OrganizerProperty property)
	{
		OrganizerPropertyEventArgs args = new OrganizerPropertyEventArgs(property);
		OnOrganizerPropertyChanged(args);
	}

	/// <summary>
	/// Raises the OrganizerPropertyChanged event
	/// </summary>
	protected virtual void OnOrganizerPropertyChanged(OrganizerPropertyEventArgs e)
	{
		if (_organizerPropertyChanged != null)
			_organizerPropertyChanged(this, e);
	}

	#endregion // Organizer Event Methods

	/// <summary>
	/// Releases the system event handler and detaches all menus
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		// Removes the static subscription made in the constructor; without it the static event
		// keeps this organizer reachable.
		SystemEvents.UserPreferenceChanged -= 
			new UserPreferenceChangedEventHandler(OnSystemEventsUserPreferenceChanged);

		// Detach removes the menu at index 0 and its attached children, so the list shrinks every
		// pass and the loop ends.
		while (_attachedMenus.Count > 0)
		{
			Menu menu = (Menu)_attachedMenus[0];
			Detach(menu);
		}

		base.Dispose(disposing);
	}

	#endregion // Methods

	#region Organizer Events

	/// <summary>
	/// The delegate for the property changed event
	/// </summary>
	[Description("The delegate for the property changed event")]
	public delegate void OrganizerPropertyChangedHandler(object sender, OrganizerPropertyEventArgs e);

	#endregion // Organizer Events

	#region Organizer Event Args

	/// <summary>
	/// OrganizerPropertyChanged event args
	/// </summary>
	[Description("OrganizerPropertyChanged event args")]
	public class OrganizerPropertyEventArgs: EventArgs
	{
		#region Attributes

		/// <summary>
		/// The property that changed
		/// </summary>
		[Description("The property that changed")]
		private MenuOrganizer.OrganizerProperty _prop;

		#endregion // Attributes
	
		#region Construction
	
		/// <summary>
		/// Constructor
		/// </summary>
		[Description("Constructor")]
		public OrganizerPropertyEventArgs(MenuOrganizer.OrganizerProperty property)
		{
			_prop = property;
		}

		#endregion // Construction

		#region Properties

		/// <summary>
		/// The property
		/// </summary>
		[Description("The property that changed")]
		public MenuOrganizer.OrganizerProperty Property
		{
			get { return _prop; }
		}

		#endregion // Properties

	}

	#endregion // Organizer Event Args

	#region Organizer Enums

	/// <summary>
	/// Organizer Property enumeration
	/// </summary>
	[Description("Organizer Property enumeration")]
	public enum OrganizerProperty
	{
		/// <summary>
		/// The ImageList
		/// </summary>
		ImageList, 
		/// <summary>
		/// The Colors
		/// </summary>
		Colors,
		/// <summary>
		/// The DisplayingImageFlag
		/// </summary>
		DisplayingImageFlag, 
		/// <summary>
		/// The DisplayingTextFlag
		/// </summary>
		DisplayingTextFlag
	}

	#endregion // Organizer Enums
}

#endregion // Organizer: MenuOrganizer
