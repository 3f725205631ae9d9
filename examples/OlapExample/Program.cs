/*
 * Builds one window that docks the OLAP toolbar, report list, cube browser, three axis builders,
 * grid and chart, and connects every control to one shared OlapManager. The manager gets an
 * in-memory provider over a CSV sales file and a three-dimension cube, then starts on one prepared
 * report. Layout is finished before the controls get the manager, and the data provider is set
 * before the report is made current.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Dundas.Olap.Data;
using Dundas.Olap.Manager;
using Dundas.Olap.WinUIControls;

namespace OlapExample
{
	/// <summary>
	/// One form with the OLAP controls, all joined to one OlapManager on the sample sales cube.
	/// </summary>
	public class MainForm : Form
	{
		public readonly OlapManager Manager = new OlapManager();
		public readonly OlapToolbar Toolbar = new OlapToolbar();
		public readonly OlapReportList ReportList = new OlapReportList();
		public readonly CubeDimensionBrowser CubeBrowser = new CubeDimensionBrowser();
		public readonly AxisBuilder SlicerBuilder = new AxisBuilder();
		public readonly AxisBuilder ColumnsBuilder = new AxisBuilder();
		public readonly AxisBuilder RowsBuilder = new AxisBuilder();
		public readonly OlapGrid Grid = new OlapGrid();
		public readonly OlapChart Chart = new OlapChart();

		public MainForm(string dataFile)
		{
			Text = "OLAP controls";
			Size = new Size(1100, 800);

			// Left: the reports and the cube; top: the toolbar and an axis builder per axis; the rest: grid over chart.
			SplitContainer dataViews = new SplitContainer();
			dataViews.Dock = DockStyle.Fill;
			dataViews.Orientation = Orientation.Horizontal;
			Grid.Dock = DockStyle.Fill;
			Chart.Dock = DockStyle.Fill;
			dataViews.Panel1.Controls.Add(Grid);
			dataViews.Panel2.Controls.Add(Chart);
			Controls.Add(dataViews);
			SlicerBuilder.AxisType = DataAxisType.SlicerAxis;
			ColumnsBuilder.AxisType = DataAxisType.CategoryAxis;
			RowsBuilder.AxisType = DataAxisType.SeriesAxis;
			// WinForms docks the last added control first, so Slicer ends up topmost, then
			// Columns, then Rows.
			foreach (AxisBuilder builder in new AxisBuilder[] { RowsBuilder, ColumnsBuilder, SlicerBuilder })
			{
				builder.Dock = DockStyle.Top;
				builder.ShowPager = true;
				Controls.Add(builder);
			}
			// The panel is added after the builders, so it is docked before them and takes the
			// full height on the left, while the builders span only the area to its right.
			Panel left = new Panel();
			left.Dock = DockStyle.Left;
			left.Width = 240;
			CubeBrowser.Dock = DockStyle.Fill;
			ReportList.Dock = DockStyle.Top;
			left.Controls.Add(CubeBrowser);
			// ReportList is added last, so it docks to the top first and CubeBrowser fills the
			// rest of the panel.
			left.Controls.Add(ReportList);
			Controls.Add(left);
			Toolbar.Dock = DockStyle.Top;
			Toolbar.ReportListPlacement = OlapReportListPlacement.BeforeItems;
			// The toolbar is added last of all, so it is docked first and runs across the whole
			// window width.
			Controls.Add(Toolbar);

			Toolbar.OlapManager = Manager;
			ReportList.OlapManager = Manager;
			CubeBrowser.OlapManager = Manager;
			SlicerBuilder.OlapManager = Manager;
			ColumnsBuilder.OlapManager = Manager;
			RowsBuilder.OlapManager = Manager;
			Grid.OlapManager = Manager;
			Chart.OlapManager = Manager;

			// The sample cube: three dimensions over the columns of the sales file, two summed measures.
			CubeDefinition cube = new CubeDefinition();
			cube.AddDimension("Product", "Category", "Subcategory");
			cube.AddDimension("Geography", "Region", "City");
			cube.AddDimension("Date", "Year", "Quarter");
			cube.AddMeasure("Sales");
			cube.AddMeasure("Quantity");
			cube.AddNamedSet("Big Cities", "[Geography].[North].[Chicago]", "[Geography].[South].[Dallas]");
			// The CSV file is read here, while the form is being constructed.
			Manager.DataProvider = new InMemoryDataProvider("Sales", InMemoryDataProvider.ReadCsv(dataFile), cube);

			// The first report: years and the sales measure on the columns, product categories on the rows.
			OlapReport report = new OlapReport();
			report.Name = "Sales by category";
			DimensionDescriptor measures = new DimensionDescriptor(OlapManager.MeasuresName);
			measures.Members.Add("Sales", "[Measures].[Sales]");
			// Axis 0 gets the year level followed by the measures, so each year shows a Sales
			// column.
			report.AxisDescriptors[0].Dimensions.Add(new DimensionDescriptor("Date", "Year"));
			report.AxisDescriptors[0].Dimensions.Add(measures);
			report.AxisDescriptors[1].Dimensions.Add(new DimensionDescriptor("Product", "Category"));
			Manager.OlapReports.Add(report);
			// The report is added to OlapReports first, then made the current one.
			Manager.SetCurrentOlapReport(report);
		}

		/// <summary>
		/// Windows Forms needs a single-threaded apartment on the UI thread.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			// sales.csv is expected in the application's base directory.
			Application.Run(new MainForm(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sales.csv")));
		}
	}
}
