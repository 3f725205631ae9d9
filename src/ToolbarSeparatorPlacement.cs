namespace Dundas.Olap.WinUIControls
{
	/// <summary>
	/// Where the OLAP toolbar puts separators around the commands of a control.
	/// </summary>
	public enum ToolbarSeparatorPlacement
	{
		/// <summary>No separator.</summary>
		None,
		/// <summary>Separator before the commands.</summary>
		Before,
		/// <summary>Separator after the commands.</summary>
		After,
		/// <summary>Separators before and after the commands.</summary>
		Both
	}
}
