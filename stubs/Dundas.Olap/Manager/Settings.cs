// Stands in for the outside Dundas.Olap.Manager library (written from its callers).
using System;

namespace Dundas.Olap.Manager
{
	[Flags]
	public enum ShowNamedSetsType { None = 0, RootNode = 1, DimensionNode = 2 }

	/// <summary>Auto: measures go into their folder only when more than one measure shares it.</summary>
	public enum FolderUsageCondition { Never, Always, Auto }

	/// <summary>What the cube browser shows.</summary>
	public class CubeBrowserSettings
	{
		public bool ShowAttributeHierarchies = true;
		public ShowNamedSetsType ShowNamedSets = ShowNamedSetsType.RootNode;
		public FolderUsageCondition ShowMeasuresInFolders = FolderUsageCondition.Auto;
		public bool AllowMultipleHierarchiesFromSameDimensionOnAxis;
	}

	/// <summary>Message box texts; keywords (OlapManager.ReportNamePlaceholder ...) are replaced by ReplaceLocalizationKeywords.</summary>
	public class Messages
	{
		public string OneReportErrorMessage = "The report '" + OlapManager.ReportNamePlaceholder + "' is the only report and cannot be deleted.";
		public string DeleteReportMessage = "Do you want to delete the report '" + OlapManager.ReportNamePlaceholder + "'?";
		public string MessageBoxTitle = "OLAP Reports";
	}

	public class LocalizableStrings
	{
		public string NoDataChartTitle = "No Data Available";
	}

	/// <summary>Paging of the cell set: PageSize tuples (0 = off) of Axes[0] / Axes[1] from the 0-based page indexes.</summary>
	public class CellSetPaging
	{
		public int PageSize;
		public int CategoricalPageIndex;
		public int SeriesPageIndex;
		public CellSetSize CellSetSize = new CellSetSize();
	}

	/// <summary>Tuple counts of the last cell set before paging (axis 0, axis 1).</summary>
	public class CellSetSize
	{
		public int CategoricalCellSetCount;
		public int SeriesCellSetCount;
	}
}
