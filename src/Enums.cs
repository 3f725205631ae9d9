using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Dundas.Charting.WinControl.ToolBox
{
	/// <summary>
	/// Cool Bar Button Style enumeration.
	/// </summary>
	[Description("Cool Bar Button Style enumeration.")]
	internal enum CoolBarButtonStyle
	{
		/// <summary>
		/// Normal button.
		/// </summary>
		Button,

		/// <summary>
		/// Normal button with drop down menu.
		/// </summary>
		DropDown,

		/// <summary>
		/// Normal button with drop down menu on the button.
		/// </summary>
		DropButton

	}

	/// <summary>
	/// Cool Bar Button Style enumeration.
	/// </summary>
	[Description("Cool Bar Button Style enumeration.")]
	internal enum CoolBarButtonClickStyle
	{
		/// <summary>
		/// None.
		/// </summary>
		None,

		/// <summary>
		/// Vertical linear style gradient.
		/// </summary>
		Vertical,

		/// <summary>
		/// Linear style gradient.
		/// </summary>
		Horizontal
	}

	/// <summary>
	/// Result Output Type enumeration.
	/// </summary>
	[Description("Result Output Type enumeration.")]
	internal enum ResultOutputType
	{
		/// <summary>
		/// Informative output.
		/// </summary>
		Information,

		/// <summary>
		/// Error output.
		/// </summary>
		Error,

		/// <summary>
		/// Fatal output.
		/// </summary>
		Fatal,

		/// <summary>
		/// Success output.
		/// </summary>
		Success
	}
}

namespace Dundas.Olap.WinUIControls
{




	internal enum Direction
	{
		Horisontal,
		/// <summary>
		/// Horizontal is an alias of Horisontal: both are 0, and Vertical is 1.
		/// </summary>
		Horizontal = Horisontal,
		Vertical,
	}

	internal enum GridPaintMode
	{
		RowHeader = 1,
		ColumnHeader = 2,
		/// <summary>
		/// All is 7, covering bits 1, 2 and 4; only the first two have names.
		/// </summary>
		All = 7
	}

	internal enum HeaderItemType
	{
		Details,
		Total
	}



	internal enum HeaderState
	{
		Collapsed = 0,
		Expanded = 1,
		None = 2
	}




	public enum HeaderType
	{
		Columns,
		Rows
	}







	internal enum NodeCheckState
	{
		/// <summary>
		/// None is -1 so that Unchecked starts at 0.
		/// </summary>
		None = -1,
		Unchecked,
		Checked,
		Multiple
	}


	[Serializable]
	public enum OlapGridAlignment
	{
		Auto,
		Near,
		Center,
		Far,
		/// <summary>
		/// None has the value of Auto, so it compares equal to Auto.
		/// </summary>
		[Obsolete()]
		None = Auto
	}





	[Serializable]
	public enum OlapGridOrientation
	{
		Vertical,
		Horizontal
	}

	public enum OlapReportListPlacement
	{
		BeforeItems,
		AfterItems,
		None
	}

	public enum OlapToolbarStyle
	{
		None = 0,
		Rounded = 1,
		Flat1 = 2,
		Flat2 = 3,
		Emboss = 4,
		Raised = 5,
		Sunken = 6,
		FrameThin1 = 7,
		FrameThin2 = 8,
		FrameThin3 = 9,
		FrameThin4 = 10,
		FrameThin5 = 11,
		FrameThin6 = 12,
	} 

	[Flags]
	internal enum StyleCombination
	{
		/// <summary>
		/// Total is bit 1 and the other flags start at 16; for example, Data | Total is 17.
		/// </summary>
		None = 0,
		Total = 1,
		Data = 16,
		RowHeader = 32,
		ColumnHeader = 64,
		Interlaced = 128
	}
}
