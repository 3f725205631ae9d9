using System.ComponentModel;
using System.Drawing;

	// *****************************************************************
	/// <summary>
	/// Summary description for Rectangles.
	/// </summary>
	// *****************************************************************
	
	[Description("Cool Bar Rectangle class")]
	internal sealed class CoolBarRectangle
	{
		#region Cool Bar Rectangle class

		// *****************************************************************
		/// <summary>
		/// The cool bar for the pair
		/// </summary>
		// *****************************************************************
		[Description("The cool bar for the pair")]
		private CoolBar coolBar;

		// *****************************************************************
		/// <summary>
		/// The rectangle for of the pair
		/// </summary>
		// *****************************************************************
		[Description("The rectangle for of the pair")]
		private System.Drawing.Rectangle rectangle;

		// *****************************************************************
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="coolBar">The cool bar</param>
		/// <param name="rectangle">The rectangle</param>
		// *****************************************************************
		[Description("Constructor")]
		public CoolBarRectangle(CoolBar coolBar, System.Drawing.Rectangle rectangle)
		{
			// Pairs a bar with its bounds; the bar is fixed from here on, since CoolBar has no
			// setter.
			this.coolBar = coolBar;
			this.rectangle = rectangle;
		}

		// *****************************************************************
		/// <summary>
		/// Gets the cool bar
		/// </summary>
		// *****************************************************************
		public CoolBar CoolBar
		{
			get 
			{
				return this.coolBar;
			}
		}

		// *****************************************************************
		/// <summary>
		/// Gets the rectangle
		/// </summary>
		// *****************************************************************
		public System.Drawing.Rectangle Bounds
		{
			get 
			{
				// Rectangle is a value type, so callers get a copy; editing that copy changes
				// nothing until it is assigned back through Bounds.
				return this.rectangle;
			}

			set
			{
				// No other effect follows the assignment, so setting an equal value is simply
				// ignored.
				if( value != this.rectangle)
				{
					this.rectangle = value;
				}
			}
		}

		#endregion
	}
