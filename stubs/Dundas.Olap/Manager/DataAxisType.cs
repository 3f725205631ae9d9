// Stands in for the outside Dundas.Olap.Manager library (written from its callers).
namespace Dundas.Olap.Manager
{
	/// <summary>Axis of a report: 0 = columns (CellSet.Axes[0]), 1 = rows / series (Axes[1]), 2 = slicer. The other names are aliases.</summary>
	public enum DataAxisType
	{
		DataAxisColumns = 0, CategoryAxis = 0, X = 0, Row = 0, ColumnAxis = 0,
		DataAxisRows = 1, SeriesAxis = 1, RowAxis = 1, Rows = 1,
		DataAxisSlicer = 2, SlicerAxis = 2, Slicers = 2, Filter = 2, Z = 2
	}
}
