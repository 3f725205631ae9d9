/*
 * Exercises the example form's chart through simulated clicks, mouse events and its UI command
 * objects, and reads back series values, axis custom labels, titles, view sizes and clipboard
 * contents. Find scans the chart with HitTest for the pixel of a label's text or image, and the
 * click, drill and tooltip tests act on that pixel. Drilling 2023 into quarters moves the years to
 * label row 1 beneath row-0 quarter labels, and later assertions depend on this layout. Every test
 * builds its own form and disposes it.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Dundas.Charting.WinControl;
using Dundas.Olap.Manager;
using OlapExample;
using Xunit;

namespace Dundas.Olap.WinUIControls.Tests
{
	/// <summary>
	/// The chart of the example's form on sales.csv (series = product categories, points = years of the Sales measure).
	/// </summary>
	public class OlapChartTests
	{
		static double[] Values(Series series)
		{
			// Only the first Y value of each point is read; these series carry one value per
			// point.
			return series.Points.Select(p => p.YValues[0]).ToArray();
		}

		static string Labels(OlapChart chart)
		{
			// Each label becomes text/row followed by its image name with the first 11 characters
			// cut off, leaving the part the assertions compare, such as PLUS or MINUS.
			return string.Join(" ", chart.ChartAreas[0].AxisX.CustomLabels.Cast<CustomLabel>()
				.Select(l => l.Text + "/" + l.RowIndex + (l.Image.Length > 0 ? l.Image.Substring(11) : "")));
		}

		static CustomLabel Label(OlapChart chart, string text)
		{
			return chart.ChartAreas[0].AxisX.CustomLabels.Single(l => l.Text == text);
		}

		/// <summary>A point of the chart where HitTest finds the given element of the label.</summary>
		static Point Find(OlapChart chart, CustomLabel label, ChartElementType type)
		{
			// Rows are scanned from the bottom up and columns left to right; the first pixel whose
			// hit matches both the label and the element type is returned.
			for (int y = chart.Height - 1; y >= 0; y--)
			{
				for (int x = 0; x < chart.Width; x++)
				{
					HitTestResult hit = chart.HitTest(x, y);
					if (hit.Object == label && hit.ChartElementType == type)
					{
						return new Point(x, y);
					}
				}
			}
			// Reaching here means no pixel of the chart hit the label, so the test fails with the
			// label's text.
			throw new InvalidOperationException("label not hit: " + label.Text);
		}

		[Fact]
		public void ChartShowsTheReportAsASeriesPerCategoryAndAPointPerYear()
		{
			using (MainForm form = TestForm.Show())
			{
				OlapChart chart = form.Chart;
				Assert.Equal(new[] { "Accessories", "Bikes", "Clothing" }, chart.Series.Select(s => s.Name));
				Assert.Equal(new double[] { 2700, 2300 }, Values(chart.Series[0]));
				Assert.Equal(new double[] { 25000, 21000 }, Values(chart.Series[1]));
				Assert.Equal(new double[] { 4200, 5400 }, Values(chart.Series[2]));
				// The tooltip lists the value, then each member of the point with its dimension
				// name, one per line.
				Assert.Equal("Value: 25,000\r\nDate: 2023\r\nMeasure: Sales\r\nProduct: Bikes", chart.Series[1].Points[0].ToolTip);
				Assert.Equal("2023/0PLUS 2024/0PLUS", Labels(chart));
				Assert.Equal("Sales", chart.Titles["MainTitle"].Text);
				Assert.True(chart.Titles["MainTitle"].Visible);
				Assert.False(chart.Titles["NoData"].Visible);
			}
		}

		[Fact]
		public void AnEmptyReportShowsTheNoDataTitle()
		{
			using (MainForm form = TestForm.Show())
			{
				OlapReport empty = new OlapReport();
				form.Manager.OlapReports.Add(empty);
				form.Manager.SetCurrentOlapReport(empty);
				// DoEvents lets the switch to the empty report finish before the series and titles
				// are read.
				Application.DoEvents();
				Assert.Empty(form.Chart.Series);
				Assert.Equal("No Data Available", form.Chart.Titles["NoData"].Text);
				Assert.True(form.Chart.Titles["NoData"].Visible);
				Assert.False(form.Chart.Titles["MainTitle"].Visible);
			}
		}

		[Fact]
		public void ClickingThePlusOfALabelDrillsDownAndTheMinusDrillsUp()
		{
			using (MainForm form = TestForm.Show())
			{
				OlapChart chart = form.Chart;
				// Clicking the label's image, not its text, is what drills; the text click is
				// checked separately below.
				TestForm.Click(chart, Find(chart, Label(chart, "2023"), ChartElementType.AxisLabelImage));

				// The quarters of 2023 replace it; its label spans them one row further down, with a minus.
				Assert.Equal(new double[] { 3000, 6000, 9000, 7000, 21000 }, Values(chart.Series["Bikes"]));
				Assert.Equal("Q1/0 Q2/0 Q3/0 Q4/0 2023/1MINUS 2024/1PLUS", Labels(chart));

				// The same image, now a minus, drills back up to the two years.
				TestForm.Click(chart, Find(chart, Label(chart, "2023"), ChartElementType.AxisLabelImage));
				Assert.Equal(new double[] { 25000, 21000 }, Values(chart.Series["Bikes"]));
				Assert.Equal("2023/0PLUS 2024/0PLUS", Labels(chart));

				// A year before the drilled one: both years on the same label row.
				TestForm.Click(chart, Find(chart, Label(chart, "2024"), ChartElementType.AxisLabelImage));
				// Drilling 2024 while 2023 is collapsed still uses two label rows, with 2023
				// keeping its plus.
				Assert.Equal("Q1/0 Q2/0 Q3/0 Q4/0 2023/1PLUS 2024/1MINUS", Labels(chart));
			}
		}

		[Fact]
		public void DrillDownToLevelFromTheContextMenuOfALabelShowsAllQuarters()
		{
			using (MainForm form = TestForm.Show())
			{
				OlapChart chart = form.Chart;
				Point at = Find(chart, Label(chart, "2024"), ChartElementType.AxisLabels);
				// A right mouse down on the label text sets the context the command's text and
				// Enabled state are computed for.
				TestForm.Mouse(chart, "OnMouseDown", at, MouseButtons.Right);
				Command drillDown = chart.UI.Commands.FindCommand(104);
				Assert.Equal("Drill Down to Level 'Quarter'", drillDown.Text);
				Assert.True(drillDown.Enabled);
				Assert.False(chart.UI.Commands.FindCommand(103).Enabled);

				// The command is given the hit-test result at the label, the same one the right
				// click used.
				drillDown.Execute(chart.HitTest(at.X, at.Y), "");
				Application.DoEvents();
				// All quarters of both years: 2023's sum to 25,000 and 2024's 7,000 + 5,000 +
				// 3,000 + 6,000 sum to 21,000.
				Assert.Equal(new double[] { 3000, 6000, 9000, 7000, 7000, 5000, 3000, 6000 }, Values(chart.Series["Bikes"]));
				// At most 16 columns in view: 5 points of the 3 series.
				Assert.Equal(5, chart.ChartAreas[0].AxisX.View.Size);
			}
		}

		[Fact]
		public void ClickingTheTextOfALabelDoesNotDrillAndShowsTheMemberAsTooltip()
		{
			using (MainForm form = TestForm.Show())
			{
				OlapChart chart = form.Chart;
				string tooltip = null;
				// The handler keeps the last tooltip text the chart asks for, which is checked
				// after the mouse move.
				chart.GetToolTipText += (sender, e) => tooltip = e.Text;
				Point text = Find(chart, Label(chart, "2024"), ChartElementType.AxisLabels);
				TestForm.Mouse(chart, "OnMouseMove", text);
				TestForm.Click(chart, text);
				Assert.Equal("2024", tooltip);
				// Still two points per series, so the click on the text did not drill.
				Assert.Equal(2, chart.Series[0].Points.Count);
			}
		}

		[Fact]
		public void ZoomInHalvesTheViewOnAClickAndZoomOutRestoresIt()
		{
			using (MainForm form = TestForm.Show())
			{
				OlapChart chart = form.Chart;
				Axis axisX = chart.ChartAreas[0].AxisX;
				// Drilling 2023 gives five points per series: Q1 to Q4 and 2024.
				form.Manager.DrillDownMember((Dundas.Olap.Data.Tuple)Label(chart, "2023").Tag);
				Point q3 = Find(chart, Label(chart, "Q3"), ChartElementType.AxisLabels);
				// The click point is 10 pixels right of the Q3 label's text and at the chart's
				// mid-height.
				Point middle = new Point(q3.X + 10, chart.Height / 2);

				// After this command the cursor changes from the default, and the next click on
				// the plot zooms.
				chart.UI.Commands.FindCommand(108).Execute(null, "");
				Assert.NotEqual(Cursors.Default, chart.Cursor);
				TestForm.Click(chart, middle);
				// Half of the 6 wide axis, around the clicked third point (x = 3).
				Assert.Equal(3, axisX.View.Size);
				Assert.InRange(3, axisX.View.Position, axisX.View.Position + axisX.View.Size);

				chart.UI.Commands.FindCommand(109).Execute(null, "");
				TestForm.Click(chart, middle);
				// After the other command and a second click the view size is NaN, meaning no
				// zoomed view is left.
				Assert.True(double.IsNaN(axisX.View.Size));
			}
		}

		[Fact]
		public void ToolbarCommandsChangeTheChartAndATemplateRestoresIt()
		{
			using (MainForm form = TestForm.Show())
			{
				OlapChart chart = form.Chart;
				OlapChartToolbarSettings toolbar = chart.ToolbarSettings;
				TestForm.ExecuteCommand(toolbar.SelectChartType, "SelectChartTypeBar");
				TestForm.ExecuteCommand(toolbar.SelectPalette, "SelectPalette_Pastel");
				((ICommand)toolbar.ToggleLegend).Execute("");
				Assert.Equal(new[] { "Bar", "Bar", "Bar" }, chart.Series.Select(s => s.ChartType));
				Assert.Equal(ChartColorPalette.Pastel, chart.Palette);
				Assert.False(chart.Legend.Enabled);
				// the palette's colours stay when the data is loaded again
				form.Manager.LoadData();
				// Only the RGB bits are compared, with the alpha byte masked off by the 0xFFFFFF.
				Assert.Equal(new[] { 0x87CEEB, 0xFFB6C1, 0x98FB98 }, chart.Series.Select(s => s.Color.ToArgb() & 0xFFFFFF));
				// The template is saved while the chart shows bars in the Pastel palette without a
				// legend; it is restored below.
				string template = chart.SaveTemplateIntoString();

				// A pie chart gets one chart area per series, a title under each and a legend item per year.
				TestForm.ExecuteCommand(toolbar.SelectChartType, "SelectChartTypePie");
				Assert.Equal(3, chart.ChartAreas.Count);
				Assert.Equal(new[] { "Accessories", "Bikes", "Clothing" },
					chart.Titles.Where(t => t.Docking == Docking.Bottom).Select(t => t.Text));
				// The legend item names are the year and measure, each with a trailing space.
				Assert.Equal(new[] { "2023 Sales ", "2024 Sales " }, chart.Legend.CustomItems.Select(i => i.Name));

				chart.LoadTemplateFromString(template);
				// Loading the template restores the settings only; OlapDataBind fills the series
				// again from the report.
				chart.OlapDataBind();
				Assert.Single(chart.ChartAreas);
				Assert.Equal(new[] { "Bar", "Bar", "Bar" }, chart.Series.Select(s => s.ChartType));
				Assert.Equal(new double[] { 25000, 21000 }, Values(chart.Series["Bikes"]));
				Assert.Equal(ChartColorPalette.Pastel, chart.Palette);
				Assert.False(chart.Legend.Enabled);
			}
		}

		[Fact]
		public void CopyPutsTheValuesUnderTheLabelRowsOnTheClipboard()
		{
			using (MainForm form = TestForm.Show())
			{
				form.Manager.DrillDownMember((Dundas.Olap.Data.Tuple)Label(form.Chart, "2023").Tag);
				((ICommand)form.Chart.ToolbarSettings.Copy).Execute("");
				// Rows follow the drilled labels: 2023 and Q1 share a line, later quarters leave
				// the year cell empty, 2024 leaves the quarter cell empty, and each line ends with
				// a tab.
				Assert.Equal(string.Join(Environment.NewLine, "\t\tAccessories\tBikes\tClothing\t",
					"\"2023\"\t\"Q1\"\t600\t3000\t1400\t", "\t\"Q2\"\t900\t6000\t1000\t", "\t\"Q3\"\t700\t9000\t600\t",
					"\t\"Q4\"\t500\t7000\t1200\t", "\"2024\"\t\t2300\t21000\t5400\t", ""), Clipboard.GetText());
			}
		}

		// On a culture with a decimal comma, the CSV's numbers are written with a point, so its columns stay apart.
		[Fact]
		public void CopyWritesTheCsvNumbersWithAPointUnderADecimalCommaCulture()
		{
			string path = Path.GetTempFileName();
			// A one-fact CSV with the same columns as sales.csv and a decimal Sales value.
			File.WriteAllLines(path, new[] { "Category,Subcategory,Region,City,Year,Quarter,Sales,Quantity", "Bikes,Mountain,North,Boston,2023,Q1,1000.5,1" });
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			// The thread culture is switched to German, which writes decimal commas, and is
			// restored in finally.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				// The form is built on the temporary CSV instead of the default data.
				using (MainForm form = new MainForm(path))
				{
					form.Show();
					((ICommand)form.Chart.ToolbarSettings.Copy).Execute("");
					Assert.Equal(",Bikes," + Environment.NewLine + "\"2023\",1000.5," + Environment.NewLine,
						new StreamReader((Stream)Clipboard.GetData(DataFormats.CommaSeparatedValue)).ReadToEnd());
				}
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
				File.Delete(path);
			}
		}

		[Fact]
		public void ADataPointsTupleIsTheTupleOfItsInnermostLabel()
		{
			using (MainForm form = TestForm.Show())
			{
				form.Manager.DrillDownMember((Dundas.Olap.Data.Tuple)Label(form.Chart, "2023").Tag);
				// Point 1 is Q2 of 2023 (points 0 to 3 are its quarters); point 4 is 2024, which
				// has no quarter level.
				Assert.Equal("[Date].[2023].[Q2]", form.Chart.GetDataPointCategoricalTuple(1).ToUniqueString());
				Assert.Equal("[Date].[2024]", form.Chart.GetDataPointCategoricalTuple(4).ToUniqueString());
			}
		}
	}
}
