using System.ComponentModel;
using System.Windows.Forms;
using Dundas.Charting.WinControl.ToolBox;


/// <summary>
/// Result Output interface.
/// </summary>
[Description("Result Output interface.")]
internal interface IResultOutput
{
	/// <summary>
	/// Adds a result to the output.
	/// </summary>
	[Description("Adds a result to the output.")]	
	void OutputResult(ResultOutputType resultType, string message);

	/// <summary>
	/// Indents the output.
	/// </summary>
	[Description("Indents the output.")]	
	void Indent();

	/// <summary>
	/// Unindents the output.
	/// </summary>
	[Description("Unindents the output.")]	
	void Unindent();
}



/// <summary>
/// Row heights and column widths are read and set through this interface, and GetGridView returns
/// the DataGridView they belong to.
/// </summary>
internal interface IGridLayout
{
	int GetRowHeight(int rowNumber);
	int GetColumnWidth(int columnNumber);
	DataGridView GetGridView();
	void SetRowHeight(int rowNumber, int height);
	void SetColumnWidth(int columnNumber, int width);
	
}
