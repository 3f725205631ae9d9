using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.ComponentModel;

/// <summary>
/// Cool Bar Dock class
/// </summary>
[Description("Cool Bar Dock class")]
internal class CoolBarDock : Panel
{
	/// <summary>
	/// The cool bar slot collection for this docking window
	/// </summary>
	[Description("The cool bar slot collection for this docking window")]
	private CoolBarSlotCollection _slots;
	/// <summary>
	/// The desired size of this docking window
	/// </summary>
	[Description("The desired size of this docking window")]
	private Size _size;
	/// <summary>
	/// A semaphore for the ResizeContent method
	/// </summary>
	[Description("A semaphore for the ResizeContent method")]
	private bool _resizing;

	/// <summary>
	/// Nesting depth of BeginUpdate calls. While it is above zero, ResizeAndRedraw does nothing.
	/// </summary>
	private int _suspendLayoutCount;

	/// <summary>
	/// Constructor
	/// </summary>
	[Description("Constructor")]
	public CoolBarDock()
	{
		_size = new Size( this.Width, 0 );
		// The collection must exist before Height is set below. Changing Height raises OnResize,
		// which enumerates Slots.
		_slots = new CoolBarSlotCollection( this );
		// An empty dock starts with zero height, so it takes no space until slots are added.
		this.Height = 0;

		this.SetStyle( ControlStyles.ResizeRedraw, false );
		this.SetStyle( ControlStyles.Selectable, false );
		this.SetStyle( ControlStyles.DoubleBuffer, true );
		this.SetStyle( ControlStyles.UserPaint, true );
		this.SetStyle( ControlStyles.AllPaintingInWmPaint, true );

		TabStop = false;
	}

	/// <summary>
	/// Gets or sets the desired size of the dock
	/// </summary>
	public Size DesiredSize
	{
		get { return _size; }
		set
		{
			// Only a changed value relays out. When updates are not suspended, RecalculateSize
			// then replaces the stored value with the current Width and the summed slot heights.
			if( value != _size )
			{
				_size = value;
				ResizeAndRedraw();
			}
		}
	}

	/// <summary>
	/// The slots in this window
	/// </summary>
	public CoolBarSlotCollection Slots
	{
		get { return _slots; }
	}

	/// <summary>
	/// Recalculates the size of the dock contents
	/// </summary>
	[Description("Recalculates the size of the dock contents")]
	public void RecalculateSize()
	{
		// The dock height is the sum of the slot heights. For example, slots of 24 and 30 give 54,
		// and an empty collection gives 0.
		int height = 0;

		foreach (CoolBarSlot slot in Slots)
		{
			// Each slot is measured before its DesiredSize is read, so the sum uses fresh heights.
			slot.RecalculateSize();
			height += slot.DesiredSize.Height;
		}

		_size = new Size( Width, height );
	}

	/// <summary>
	/// Resizes and redraws the contents of the dock
	/// </summary>
	[Description("Resizes and redraws the contents of the dock")]
	public void ResizeAndRedraw()
	{
		if( _suspendLayoutCount == 0 )
		{
			RecalculateSize();
			// The current Location is kept, so the dock changes size without moving.
			ResizeContents( new Rectangle( this.Location, DesiredSize ) );
		}
	}

	/// <summary>
	/// Resizes the contents of the dock to the given size
	/// </summary>
	[Description("Resizes the contents of the dock to the given size")]
	public void ResizeContents( Rectangle rect )
	{
		// This flag stops OnResize from calling ResizeAndRedraw again while Bounds is being
		// assigned here.
		_resizing = true;
		
		this.Bounds = rect;

		_resizing = false;

		// Slots are stacked top to bottom in collection order, each at full client width. The next
		// slot starts at the previous slot's actual Height, so slots of 24 and 30 sit at y=0 and
		// y=24.
		Point loc = new Point( 0, 0 );

		foreach (CoolBarSlot slot in Slots)
		{
			slot.ArrangeContents( new Rectangle( loc, new Size( this.ClientRectangle.Width, slot.DesiredSize.Height ) ) );

			loc.Offset( 0, slot.Height );
		}
	}

	/// <summary>
	/// Calls may nest, and each one must be matched by an EndUpdate.
	/// </summary>
	public void BeginUpdate()
	{
		this.SuspendLayout();

		_suspendLayoutCount++;
	}

	public void EndUpdate( bool performLayout )
	{
		this.ResumeLayout( performLayout );

		// The count never goes below zero, so an unmatched EndUpdate leaves it at zero.
		if( _suspendLayoutCount > 0 )
			_suspendLayoutCount--;

		// Only the outermost EndUpdate with performLayout true relays out. Ending with false
		// leaves the layout as it was until the next change.
		if( ( _suspendLayoutCount == 0 ) && ( performLayout ) )
			this.ResizeAndRedraw();
	}

	public void FinishUpdate()
	{
		EndUpdate( true );
	}

	/// <summary>
	/// Handles the resize event and lays out the contents
	/// </summary>
	[Description("Handles the resize event and lays out the contents")]
	protected override void OnResize( EventArgs e )
	{
		base.OnResize( e );

		// A resize caused by ResizeContents is skipped here, because that method is already
		// placing the slots.
		if( ! _resizing )
			ResizeAndRedraw();
	}
}

/// <summary>
/// Cool Bar Collection class
/// </summary>
[Description("Cool Bar Collection class")]
internal sealed class CoolBarSlotCollection : System.Collections.CollectionBase
{
	/// <summary>
	/// The cool bar dock owner of this collection
	/// </summary>
	[Description("The cool bar dock owner of this collection")]
	private CoolBarDock _owner;
	/// <summary>
	/// Constructor
	/// </summary>
	[Description("Constructor")]
	public CoolBarSlotCollection(CoolBarDock owner)
	{
		_owner = owner;
	}

	/// <summary>
	/// The cool bar dock owner of this collection
	/// </summary>
	private CoolBarDock Owner
	{
		get { return _owner; }
	}

	/// <summary>
	/// Gets the item at the given index
	/// </summary>
	public CoolBarSlot this[int index]
	{
		get { return List[index] as CoolBarSlot; }
		set { List[index] = value; }
	}

	/// <summary>
	/// Adds a cool bar slot to the collection
	/// </summary>
	[Description("Adds a cool bar slot to the collection")]
	public int AddSlot( CoolBarSlot slot )
	{
		return List.Add( slot );
	}

	/// <summary>
	/// Inserts a cool bar slot into the collection
	/// </summary>
	[Description("Inserts a cool bar slot into the collection")]
	public void InsertSlot(int index, CoolBarSlot slot)
	{
		List.Insert( index, slot );
	}

	/// <summary>
	/// Remove a cool bar slot
	/// </summary>
	[Description("Remove a cool bar slot")]
	public void RemoveSlot( CoolBarSlot slot )
	{
		List.Remove( slot );
	}

	/// <summary>
	/// Return index of a cool bar slot
	/// </summary>
	[Description("Return index of a cool bar slot")]
	public int IndexOfSlot( CoolBarSlot slot )
	{
		return List.IndexOf( slot );
	}

	/// <summary>
	/// Check for a cool bar slot
	/// </summary>
	[Description("Check for a cool bar slot")]
	public bool ContainsSlot( CoolBarSlot slot )
	{
		return List.Contains( slot );
	}

	/// <summary>
	/// Handles the insert event
	/// </summary>
	[Description("Handles the insert event")]
	protected override void OnInsert( int index, object item )
	{
		CoolBarSlot slot = item as CoolBarSlot;
		if( slot != null )
		{
			// Each slot is parented to the dock before it enters the list. OnSet, OnRemove and
			// OnClear undo this, which keeps Controls and the list in step.
			slot.Dock = Owner;
			Owner.Controls.Add( slot );
		}

		base.OnInsert( index, item );
	}

	/// <summary>
	/// Handles the insert complete event
	/// </summary>
	[Description("Handles the insert complete event")]
	protected override void OnInsertComplete( int index, object item )
	{
		base.OnInsertComplete( index, item );

		// Relayout runs after the list is updated, so the new slot is included in the height sum.
		Owner.ResizeAndRedraw();
	}

	/// <summary>
	/// Handles the set event
	/// </summary>
	[Description("Handles the set event")]
	protected override void OnSet( int index, object oldItem, object newItem )
	{
		CoolBarSlot slot = oldItem as CoolBarSlot;
		if( slot != null )
		{
			slot.Dock = null;
			Owner.Controls.Remove( slot );
		}

		slot = newItem as CoolBarSlot;
		if( slot != null)
		{
			slot.Dock = Owner;
			Owner.Controls.Add( slot );
		}

		base.OnSet( index, oldItem, newItem );
	}

	/// <summary>
	/// Handles the set complete event
	/// </summary>
	[Description("Handles the set complete event")]
	protected override void OnSetComplete( int index, object oldItem, object newItem )
	{
		base.OnSetComplete( index, oldItem, newItem );

		Owner.ResizeAndRedraw();
	}

	/// <summary>
	/// Handles the remove event
	/// </summary>
	[Description("Handles the remove event")]
	protected override void OnRemove( int index, object item )
	{
		CoolBarSlot slot = item as CoolBarSlot;
		if( slot != null )
		{
			slot.Dock = null;
			Owner.Controls.Remove( slot );
		}

		base.OnRemove( index, item );
	}

	/// <summary>
	/// Handles the remove complete event
	/// </summary>
	[Description("Handles the remove complete event")]
	protected override void OnRemoveComplete( int index, object item )
	{
		base.OnRemoveComplete( index, item );

		Owner.ResizeAndRedraw();
	}

	/// <summary>
	/// Handles the clear event
	/// </summary>
	[Description("Handles the clear event")]
	protected override void OnClear()
	{
		foreach( CoolBarSlot slot in this.List )
		{
			slot.Dock = null;
			Owner.Controls.Remove( slot );
		}

		base.OnClear();
	}

	/// <summary>
	/// Handles the clear complete event
	/// </summary>
	[Description("Handles the clear complete event")]
	protected override void OnClearComplete()
	{
		base.OnClearComplete();

		// After a clear the dock relays out with no slots, which gives a height of 0.
		Owner.ResizeAndRedraw();
	}
}

/// <summary>
/// Cool Bar Dock Dictionary class
/// </summary>
[Description("Cool Bar Dock Dictionary class")]
internal sealed class CoolBarDockDictionary : System.Collections.DictionaryBase
{
	/// <summary>
	/// Constructor
	/// </summary>
	[Description("Constructor")]
	public CoolBarDockDictionary()
	{
	}

	/// <summary>
	/// Gets the cool bar dock for the given key
	/// </summary>
	public CoolBarDock this[string key]
	{
		// A missing key gives null rather than an exception.
		get { return Dictionary[key] as CoolBarDock; }
		set { Dictionary[key] = value; }
	}

	/// <summary>
	/// Add a cool bar dock
	/// </summary>
	[Description("Add a cool bar dock")]
	public void AddDock( string key, CoolBarDock dock )
	{
		// Adding a key that already exists throws, while the indexer setter replaces the entry.
		Dictionary.Add( key, dock );
	}

	/// <summary>
	/// Remove a cool bar dock
	/// </summary>
	[Description("Remove a cool bar dock")]
	public void RemoveDock( string key )
	{
		Dictionary.Remove( key );
	}

	/// <summary>
	/// Check for a cool bar dock
	/// </summary>
	[Description("Check for a cool bar dock")]
	public bool ContainsDock( string key )
	{
		return Dictionary.Contains( key );
	}

	/// <summary>
	/// Find first key for a cool bar dock
	/// </summary>
	[Description("Find first key for a cool bar dock")]
	public string FindKey( CoolBarDock dock )
	{
		// This is a linear scan comparing references. Hashtable order is unspecified, so if a dock
		// is stored under several keys, any one of them may be returned. If none matches, the
		// result is null.
		foreach( System.Collections.DictionaryEntry entry in Dictionary )
		{
			if( entry.Value == dock )
				return entry.Key as string;
		}
		return null;
	}
}
