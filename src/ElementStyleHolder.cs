using System;
using System.Drawing;
using Dundas.Olap;

namespace Dundas.Olap.WinUIControls
{
	#region ElementStyleHolder class
	/// <summary>
	/// Holds the label and column style of one grid slice element; disposing only drops the
	/// references.
	/// </summary>
	internal class ElementStyleHolder : IDisposable 
	{
		#region ElementStyleHolder(). Constructor.
		// ElementStyleHolder()
		// Constructor
        //**************************************************************************
        public ElementStyleHolder()
		{
            // This is the same fixed name that SetElementStyle forces onto any style assigned
            // later.
            columnStyle = new OlapGridElementStyle("OlapGridSlice.CSlice.columnStyle");
        }

		#endregion ElementStyleHolder().
			
        #region Non-style properties declaration.
        private OlapGridElementStyle columnStyle;

        string
            label = "";

        public Color HighlightColor = Color.Red;

        public string Heading = StringDecoder.Decode("ᒮᓛᓛᓘᓛ");
		#endregion

        #region IDisposable member implementations
        // ElementStyleHolder
        // ~ElementStyleHolder()
        // Destructor.
        //**************************************************************************
        ~ElementStyleHolder()
		{
			// From the finalizer nothing is cleared, since only the disposing branch does any
			// work.
			Dispose(false);
		}
	
		// Dispose()
		// Dispose() is used to Dispose of all managed and unmanaged resources
		// associated with this ElementStyleHolder object.
        //**************************************************************************
        public void Dispose()
		{
			Dispose(true);
			// After an explicit Dispose the finalizer would add nothing, so it is suppressed.
			GC.SuppressFinalize(this);
		}

		// ElementStyleHolder
		// void Dispose(bool disposing)
		// private method to Dispose of all the managed and unmanaged variables.
		// This method is called from both the public Dispose method and the
		// destructor
        //**************************************************************************
        private void Dispose(bool disposing)
		{
			if (disposing)
			{ 
				// After Dispose, GetElementStyle and GetLabel return null.
				columnStyle=null;
				label=null;
			}
		}
		#region Class setters and getters

		#region Label. Getter and setter
		/// <summary>
		/// Gets the label.
		/// </summary>
		public string GetLabel()
		{
			return label;
		}

		/// <summary>
		/// Sets the label.
		/// </summary>
		public void SetLabel(string value)
		{
			label = value;
		}
		#endregion

		#region ElementStyle. Getter and setter
		/// <summary>
		/// Gets the element style.
		/// </summary>
		public OlapGridElementStyle GetElementStyle()
		{
			return columnStyle;
		}

		/// <summary>
		/// Sets the element style and keeps its style name.
		/// </summary>
		public void SetElementStyle(OlapGridElementStyle value)
		{
            columnStyle = value;
            // The assigned style object itself is renamed, so the caller's instance changes too.
            if (columnStyle.StyleName != "OlapGridSlice.CSlice.columnStyle") 
                columnStyle.StyleName = "OlapGridSlice.CSlice.columnStyle";
        }	
		#endregion

		/// <summary>
		/// Assigning Style goes through SetElementStyle, so the style is renamed here as well.
		/// </summary>
		public OlapGridElementStyle Style { get { return GetElementStyle(); } set { SetElementStyle(value); } }

		public string Text { get { return GetLabel(); } set { SetLabel(value); } }

		#endregion

        #endregion IDisposable member implementations
    }
    #endregion

}
