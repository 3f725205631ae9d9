using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

/// <summary>
/// Cool Bar Separator class
/// </summary>
[Description("Cool Bar Separator class")]
internal class CoolBarSeparator : CoolBarItem
{
	/// <summary>
	/// The separator control behind the cool bar item
	/// </summary>
	[Description("The separator control behind the cool bar item")]
	private CoolBarSeparatorControl _control;

	/// <summary>
	/// Constructor
	/// </summary>
	[Description("Constructor")]
	public CoolBarSeparator()
	{
		// The control keeps a back reference to this item so that painting can reach the owning
		// bar's style settings.
		_control = new CoolBarSeparatorControl(this);
	}

	/// <summary>
	/// The Control inside the cool bar item
	/// </summary>
	[Browsable( true )]
	[Description("The Control inside the cool bar item")]
	[Category( "Data" )]
	public override Control Control
	{
		get { return _control; }
	}

	/// <summary>
	/// Recalculate the size of the contents
	/// </summary>
	[Description("Recalculate the size of the contents")]
	public override Size RecalcSize()
	{
		return _control.GetContentSize();
	}

	/// <summary>
	/// Recalculate the layout of the contents
	/// </summary>
	[Description("Recalculate the layout of the contents")]
	public override void RecalcLayout()
	{
		// An owned separator leaves layout to its owning bar and does not size itself. Only a
		// separator with no owner resizes to its own content size.
		if( ( this.Owner != null ) )
		{
			this.Owner.Layout();
			return;
		}
		ResizeContent( RecalcSize() );
	}

	/// <summary>
	/// Resize the contents to a given size
	/// </summary>
	[Description("Resize the contents to a given size")]
	public override void ResizeContent( Size size )
	{
		_control.Size = size;
	}
}

/// <summary>
/// Cool Bar Separator Control class
/// </summary>
[Description("Cool Bar Separator Control class")]
internal class CoolBarSeparatorControl : Control
{
	/// <summary>
	/// The outer separator item for this control
	/// </summary>
	[Description("The outer separator item for this control")]
	CoolBarSeparator _container;

	/// <summary>
	/// Constructor
	/// </summary>
	[Description("Constructor")]
	public CoolBarSeparatorControl( CoolBarSeparator separator )
	{
		_container = separator;

		// ResizeRedraw repaints the whole control on resize, so the line stays centred when the
		// width changes.
		SetStyle( ControlStyles.ResizeRedraw, true );
		SetStyle( ControlStyles.Selectable, false );
		SetStyle( ControlStyles.DoubleBuffer, true );
		SetStyle( ControlStyles.UserPaint, true );
		SetStyle( ControlStyles.AllPaintingInWmPaint, true );
		SetStyle( ControlStyles.SupportsTransparentBackColor, true );

		TabStop = false;
	}

	/// <summary>
	/// The cool bar that contains this control
	/// </summary>
	public CoolBar GetBand()
	{
		return GetSeparator().Owner;
	}

	/// <summary>
	/// The cool bar separator that contains this control
	/// </summary>
	public CoolBarSeparator GetSeparator()
	{
		return _container;
	}

	/// <summary>
	/// Recalculate the size of the contents
	/// </summary>
	[Description("Recalculate the size of the contents")]
	public Size GetContentSize()
	{
		// The size is fixed at 5 pixels wide by 16 high, whatever the text, font or owner.
		return new Size( 5, 16 );
	}

	/// <summary>
	/// Override the paint event
	/// </summary>
	[Description("Override the paint event")]
	protected override void OnPaint( PaintEventArgs e )
	{
		Rectangle bounds = this.ClientRectangle;

		// With a transparent back colour the fill is skipped entirely, so the parent shows through
		// and only the line is drawn.
		if( BackColor != Color.Transparent )
		{
			// The separator must have an owner by the time it paints, because Owner is read here
			// without a check.
			if( ! this.GetSeparator().Owner.ShowVistaStyle )
			{
				using ( Brush backBrush = new SolidBrush( this.BackColor ) )
				{
					e.Graphics.FillRectangle( backBrush, bounds );
				}
			}
			else
			{
				// This is a vertical gradient (90 degrees) over the full height, from 1.3 times
				// the back colour at the top to 0.5 times at the bottom.
				using ( Brush backBrush = new System.Drawing.Drawing2D.LinearGradientBrush( new Rectangle( 0, 0, 16, bounds.Height ), ColorBuilder.Scale( this.BackColor, 1.3 ), ColorBuilder.Scale( this.BackColor, 0.5 ), 90f ) )
				{
					e.Graphics.FillRectangle( backBrush, bounds );
				}
			}
		}

		using( Pen forePen = new Pen( ControlPaint.Dark( this.BackColor ) ) )
		{
			// For a width of 5 the line sits at x = 0 + 5 / 2 = 2. For a height of 16 it runs from
			// y = 2 to y = 13.
			int left = ( bounds.Left + ( bounds.Width / 2 ) );
			e.Graphics.DrawLine( forePen, left, ClientRectangle.Top + 2, left, ClientRectangle.Bottom - 2 - 1 );
		}
	}
}
