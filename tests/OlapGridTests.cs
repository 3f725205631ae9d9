/*
 * Exercises the example form's grid through its model, its DataGridView, simulated mouse clicks,
 * context menus and toolbar commands. It checks headers, cell texts, drawn pixels, clipboard
 * formats and printing. The model is read from the grid's field named ctrl, and header captions
 * are joined with their parents so that a drilled leaf reads like "2023 Q1 Sales". Many tests draw
 * the grid view to a bitmap and sample pixels at cell or header rectangles, so they depend on the
 * layout of the rendered grid. Each test uses a fresh form from TestForm.Show.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Dundas.Olap.Data;
using Dundas.Olap.Manager;
using OlapExample;
using Xunit;

namespace Dundas.Olap.WinUIControls.Tests
{
	/// <summary>
	/// The grid of the example's form on sales.csv: Year and Sales on the columns axis (shown on the left in the
	/// default vertical orientation), product categories on the rows axis (shown on top).
	/// </summary>
	public class OlapGridTests
	{
		/// <summary>
		/// This is the default header back colour; the drawing and printing tests count and compare
		/// pixels against it.
		/// </summary>
		static readonly Color HeaderBack = Color.FromArgb(76, 99, 134);

		static OlapGridModel Model(OlapGrid grid)
		{
			return TestForm.Field<OlapGridModel>(grid, "ctrl");
		}

		// A header leaf with its parents, outermost first, e.g. "2023 Sales".
		static string Label(HeaderItem item)
		{
			// Recurses up the parents, so a leaf under 2023 and Q1 reads "2023 Q1 Sales".
			return item.GetParent() == null ? item.ToString() : Label(item.GetParent()) + " " + item;
		}

		static string[] Top(OlapGrid grid)
		{
			// Column headers are the model's top headers, which show the rows axis in the default
			// orientation.
			return Model(grid).GetColumnHeaders().GetItems().Select(Label).ToArray();
		}

		static string[] Left(OlapGrid grid)
		{
			return Model(grid).GetRowHeaders().GetItems().Select(Label).ToArray();
		}

		static HeaderItem Header(OlapGrid grid, string caption)
		{
			OlapGridModel model = Model(grid);
			// Column groups are searched before row groups, so a caption found in both resolves to
			// a column header.
			return model.GetColumnHeaders().GetGroups().Concat(model.GetRowHeaders().GetGroups())
				.SelectMany(g => g.GetItems()).First(h => h.ToString() == caption);
		}

		// Clicks the middle of a header's +/- glyph, as last painted.
		static void ClickGlyph(OlapGrid grid, string caption)
		{
			// Refreshing repaints the view, so the glyph location read next is current.
			grid.GetGridView().Refresh();
			Point p = Header(grid, caption).GetImageLocation();
			// The 5-pixel offset moves from the glyph's corner into its middle.
			p.Offset(5, 5);
			TestForm.Mouse(grid.GetGridView(), "OnMouseClick", p);
		}

		// A point inside a row header, in the grid view.
		static Point InRowHeader(OlapGrid grid, string caption)
		{
			Point p = Header(grid, caption).GetLocation();
			// The header's location excludes the column-header band, so its height is added to
			// reach the row header in view coordinates.
			p.Offset(3, grid.GetGridView().ColumnHeadersHeight + 5);
			return p;
		}

		// The choice of an item of the context menu that a right click at a point pops up.
		static void Choose(OlapGrid grid, Point at, string text)
		{
			// Single demands exactly one visible, enabled item with that text; DoEvents then lets
			// the chosen action's reload finish.
			TestForm.OpenGridMenu(grid, at).MenuItems.Cast<MenuItem>().Single(i => i.Text == text && i.Visible && i.Enabled).PerformClick();
			Application.DoEvents();
		}

		static Bitmap Draw(OlapGrid grid)
		{
			DataGridView view = grid.GetGridView();
			Bitmap bitmap = new Bitmap(view.Width, view.Height);
			// The whole view is drawn, including headers, so pixels can be read at any display
			// rectangle.
			view.DrawToBitmap(bitmap, new Rectangle(Point.Empty, view.Size));
			return bitmap;
		}

		static int Count(Bitmap bitmap, Rectangle area, Func<Color, bool> test)
		{
			int n = 0;
			for (int x = area.Left; x < area.Right; x++)
				for (int y = area.Top; y < area.Bottom; y++)
					if (test(bitmap.GetPixel(x, y)))
						n++;
			return n;
		}

		static bool Dark(Color c)
		{
			// A pixel counts as dark text when red and green are under 100 and blue is under 150.
			return c.R < 100 && c.G < 100 && c.B < 150;
		}

		[Fact]
		public void TheGridShowsTheReportAxesWithTheSumsOfTheFactsAndTotals()
		{
			using (MainForm form = TestForm.Show())
			{
				Assert.Equal(new[] { "Accessories", "Bikes", "Clothing", "Total" }, Top(form.Grid));
				// The columns axis fills the left headers: each year with the Sales measure, then
				// the grand total.
				Assert.Equal(new[] { "2023 Sales", "2024 Sales", "Total" }, Left(form.Grid));
				Assert.Equal(new[] {
					"2,700 25,000 4,200 31,900",
					"2,300 21,000 5,400 28,700",
					"5,000 46,000 9,600 60,600" }, TestForm.GridCellTexts(form.Grid));
			}
		}

		[Fact]
		public void TheDrawnGridShowsTheValuesAndParentHeadersOverAllTheirRows()
		{
			using (MainForm form = TestForm.Show())
			{
				// Drilling 2023 first makes the year header span four quarter rows for the check
				// below.
				ClickGlyph(form.Grid, "2023");
				DataGridView view = form.Grid.GetGridView();
				using (Bitmap bitmap = Draw(form.Grid))
				{
					// "1,000" of Bikes in Q1: its text is drawn.
					Assert.True(Count(bitmap, view.GetCellDisplayRectangle(1, 0, false), Dark) > 10);
					// "2023" spans the four quarter rows: its header colour fills it down to the last one.
					Rectangle q4 = view.GetRowDisplayRectangle(3, false);
					// Sampling 3 pixels above the bottom of the Q4 row, inside the 2023 header's
					// column, shows whether the header is painted to its last row.
					Assert.Equal(HeaderBack.ToArgb(), bitmap.GetPixel(Header(form.Grid, "2023").GetLocation().X + 2, q4.Bottom - 3).ToArgb());
				}
			}
		}

		[Fact]
		public void TheHeaderPlusDrillsDownToTheChildrenWithTheirTotalAndTheMinusDrillsUp()
		{
			using (MainForm form = TestForm.Show())
			{
				OlapGrid grid = form.Grid;
				ClickGlyph(grid, "Bikes");
				Assert.Equal(new[] { "Accessories", "Bikes Mountain", "Bikes Road", "Bikes Total", "Clothing", "Total" }, Top(grid));
				// Mountain and Road add up to the Bikes total.
				Assert.Equal("2,700 13,000 12,000 25,000 4,200 31,900", TestForm.GridCellTexts(grid)[0]);
				Assert.Equal("2,300 11,000 10,000 21,000 5,400 28,700", TestForm.GridCellTexts(grid)[1]);

				// Clicking the same glyph again, now a minus, removes the subcategories.
				ClickGlyph(grid, "Bikes");
				Assert.Equal(new[] { "Accessories", "Bikes", "Clothing", "Total" }, Top(grid));

				// A row header's plus: the quarters of 2023 (Mono's grid view reports no row header click itself).
				ClickGlyph(grid, "2023");
				Assert.Equal(new[] { "2023 Q1 Sales", "2023 Q2 Sales", "2023 Q3 Sales", "2023 Q4 Sales", "2024 Sales", "Total" }, Left(grid));
				// The first column is Accessories: 600 + 900 + 700 + 500 = 2,700 for 2023, then
				// 2024's 2,300 and the total 5,000.
				Assert.Equal(new[] { "600", "900", "700", "500", "2,300", "5,000" }, TestForm.GridCellTexts(grid).Select(r => r.Split(' ')[0]));
			}
		}

		[Fact]
		public void TheContextMenuDrillsTheLevelDownAndShowsAllParentLevels()
		{
			using (MainForm form = TestForm.Show())
			{
				OlapGrid grid = form.Grid;
				Choose(grid, InRowHeader(grid, "2023"), "Drill &Down to Level 'Quarter'");
				// Drilling by level replaces Year with Quarter in the descriptor, so the headers
				// below lose their years.
				Assert.Equal("[Date].[Quarter]", form.Manager.GetAxisDescriptor(DataAxisType.DataAxisColumns).Dimensions[0].LevelName);
				Assert.Equal(new[] { "Q1 Sales", "Q2 Sales", "Q3 Sales", "Q4 Sales", "Q1 Sales", "Q2 Sales", "Q3 Sales", "Q4 Sales", "Total" }, Left(grid));

				Choose(grid, InRowHeader(grid, "Q1"), "Show &All Parent Levels");
				Assert.Equal(new[] {
					"2023 Q1 Sales", "2023 Q2 Sales", "2023 Q3 Sales", "2023 Q4 Sales",
					"2024 Q1 Sales", "2024 Q2 Sales", "2024 Q3 Sales", "2024 Q4 Sales", "Total" }, Left(grid));
				// The 2024 quarters 500 + 300 + 600 + 900 add up to 2,300, as its undrilled row
				// showed.
				Assert.Equal(new[] { "600", "900", "700", "500", "500", "300", "600", "900", "5,000" }, TestForm.GridCellTexts(grid).Select(r => r.Split(' ')[0]));
			}
		}

		[Fact]
		public void TheToolbarCommandsSwapTheAxesAndHideTheTotals()
		{
			using (MainForm form = TestForm.Show())
			{
				OlapGrid grid = form.Grid;
				// The horizontal orientation moves the years to the top and the categories to the
				// left, so cell rows become the categories.
				TestForm.ExecuteCommand(grid.ToolbarSettings.Orientation, "Orientation_Horizontal");
				Assert.Equal(new[] { "2023 Sales", "2024 Sales", "Total" }, Top(grid));
				Assert.Equal(new[] { "Accessories", "Bikes", "Clothing", "Total" }, Left(grid));
				Assert.Equal(new[] { "2,700 2,300 5,000", "25,000 21,000 46,000", "4,200 5,400 9,600", "31,900 28,700 60,600" }, TestForm.GridCellTexts(grid));

				((ICommand)grid.ToolbarSettings.ShowTotal).Execute("");
				Application.DoEvents();
				Assert.False(grid.TotalsVisible);
				Assert.Equal(new[] { "2023 Sales", "2024 Sales" }, Top(grid));
				Assert.Equal(new[] { "2,700 2,300", "25,000 21,000", "4,200 5,400" }, TestForm.GridCellTexts(grid));

				// and back on while no manager is joined to the grid
				grid.OlapManager = null;
				grid.TotalsVisible = true;
				Assert.True(grid.TotalsVisible);
			}
		}

		[Fact]
		public void AChosenAppearanceIsSavedToTheReportAndLoadedBack()
		{
			using (MainForm form = TestForm.Show())
			{
				OlapGrid grid = form.Grid;
				TestForm.ExecuteCommand(grid.ToolbarSettings.SelectAppearance, "SelectPalette_Excel");
				Assert.Equal(Color.FromArgb(0xd4, 0xd0, 0xc8).ToArgb(), grid.ColumnsHeaderStyle.BackColor.ToArgb());
				// Saves the Excel appearance to the current report, so LoadAppearance below can
				// bring it back after Fire is chosen.
				grid.SaveAppearance();

				TestForm.ExecuteCommand(grid.ToolbarSettings.SelectAppearance, "SelectPalette_Fire");
				Assert.Equal(Color.FromArgb(0xb2, 0x22, 0x22).ToArgb(), grid.ColumnsHeaderStyle.BackColor.ToArgb());

				grid.LoadAppearance();
				Assert.Equal(Color.FromArgb(0xd4, 0xd0, 0xc8).ToArgb(), grid.ColumnsHeaderStyle.BackColor.ToArgb());
				Assert.Equal(Color.FromArgb(0xf4, 0xf4, 0xf4).ToArgb(), grid.InterlacedRowsStyle.BackColor.ToArgb());
				Assert.True(grid.TotalsStyle.Font.Bold);

				// An appearance saved to a stream and loaded from it is also the report's, for LoadAppearance().
				TestForm.ExecuteCommand(grid.ToolbarSettings.SelectAppearance, "SelectPalette_Fire");
				MemoryStream saved = new MemoryStream();
				grid.SaveAppearance(saved);
				TestForm.ExecuteCommand(grid.ToolbarSettings.SelectAppearance, "SelectPalette_Excel");
				// Loading from the stream makes the Fire appearance the report's, so after Excel
				// is chosen again LoadAppearance returns to Fire.
				grid.LoadAppearance(new MemoryStream(saved.ToArray()));
				TestForm.ExecuteCommand(grid.ToolbarSettings.SelectAppearance, "SelectPalette_Excel");
				grid.LoadAppearance();
				Assert.Equal(Color.FromArgb(0xb2, 0x22, 0x22).ToArgb(), grid.ColumnsHeaderStyle.BackColor.ToArgb());
			}
		}

		static string Text(Stream stream)
		{
			// Reads a clipboard stream as text to its end.
			return new StreamReader(stream).ReadToEnd();
		}

		[Fact]
		public void CopyPutsTheHeadersAndValuesOnTheClipboardAsTextCsvAndSpreadsheetXml()
		{
			using (MainForm form = TestForm.Show())
			{
				form.Grid.Copy();
				string nl = Environment.NewLine;
				Assert.Equal("\t\tAccessories\tBikes\tClothing\tTotal" + nl
					+ "2023\tSales\t2,700\t25,000\t4,200\t31,900" + nl
					+ "2024\tSales\t2,300\t21,000\t5,400\t28,700" + nl
					+ "Total\t\t5,000\t46,000\t9,600\t60,600" + nl, Clipboard.GetText());
				string csv = Text((Stream)Clipboard.GetData(DataFormats.CommaSeparatedValue));
				// The CSV quotes values containing a thousands comma, so the columns stay apart.
				Assert.StartsWith(",,Accessories,Bikes,Clothing,Total" + nl + "2023,Sales,\"2,700\",\"25,000\",", csv);
				string xml = Text((Stream)Clipboard.GetData("XML Spreadsheet"));
				Assert.Contains("<Data ss:Type=\"String\">Bikes</Data>", xml);
				// The Bikes value is in cell index 4, after the two header columns and
				// Accessories.
				Assert.Contains("<Cell ss:Index=\"4\"><Data ss:Type=\"String\">25,000</Data></Cell>", xml);
			}
		}

		[Fact]
		public void PrintPaintDrawsTheGridOntoAPage()
		{
			using (MainForm form = TestForm.Show())
			using (Bitmap page = new Bitmap(850, 1100))
			{
				using (Graphics g = Graphics.FromImage(page))
				{
					g.Clear(Color.White);
					// PrintPaint draws into the given page rectangle on a plain Graphics, with no
					// control on screen.
					form.Grid.PrintPaint(g, new Rectangle(0, 0, 850, 1100));
				}
				Rectangle all = new Rectangle(Point.Empty, page.Size);
				// The headers (6 of them, at least 15 x 10 each) and the dark text of the values.
				Assert.True(Count(page, all, c => c.ToArgb() == HeaderBack.ToArgb()) > 6 * 150);
				// Counts pixels of exactly RGB 0, 48, 79 in the drawn values.
				Assert.True(Count(page, all, c => c.R == 0 && c.G == 48 && c.B == 79) > 100);

				// The styles the printing grid borrowed still lay out the grid: an appearance chosen afterwards applies,
				// to the column and the row headers of the page.
				TestForm.ExecuteCommand(form.Grid.ToolbarSettings.SelectAppearance, "SelectPalette_Fire");
				Assert.Equal(Color.FromArgb(0xb2, 0x22, 0x22).ToArgb(), form.Grid.ColumnsHeaderStyle.BackColor.ToArgb());
				using (Graphics g = Graphics.FromImage(page))
				{
					g.Clear(Color.White);
					form.Grid.PrintPaint(g, new Rectangle(0, 0, 850, 1100));
				}
				// After the Fire appearance no pixel keeps the old header colour, so the printing
				// layout picked up the new styles.
				Assert.Equal(0, Count(page, all, c => c.ToArgb() == HeaderBack.ToArgb()));
			}
		}

		[Fact]
		public void PaintHandlersChangeTheColoursOfCellsHeadersAndTitle()
		{
			using (MainForm form = TestForm.Show())
			{
				OlapGrid grid = form.Grid;
				int populated = 0;
				// Counts OlapDataPopulated raises; the one OlapDataBind below raises it exactly
				// once.
				grid.OlapDataPopulated += delegate { populated++; };
				grid.DataCellPaint += (sender, e) => { if (e.Value == "25,000") e.BackColor = Color.Yellow; };
				// a handler that paints the cell itself
				grid.DataCellPaint += (sender, e) =>
				{
					if (e.Value == "4,200")
					{
						e.Graphics.FillRectangle(Brushes.Magenta, e.ClipBounds);
						// Handled marks the cell as painted by the handler, so the magenta fill
						// stays.
						e.Handled = true;
					}
				};
				// The header is matched by its tuple's unique name; headers without a tuple are
				// skipped.
				grid.HeaderCellPaint += (sender, e) => { if (e.Tuple != null && e.Tuple.ToUniqueString() == "[Product].[Bikes]") e.BackColor = Color.Orange; };
				// a handler that keeps its font for every paint
				Font bold = new Font(grid.Font, FontStyle.Bold);
				grid.HeaderCellPaint += (sender, e) => e.Font = bold;
				grid.TitlePaint += (sender, e) => e.BackColor = Color.Lime;
				grid.TitleVisible = true;
				grid.OlapDataBind();
				// The handlers were attached before this bind, so the drawing below shows their
				// colours.
				Assert.Equal(1, populated);

				DataGridView view = grid.GetGridView();
				using (Bitmap bitmap = Draw(grid))
				{
					Rectangle cell = view.GetCellDisplayRectangle(1, 0, false);
					Assert.Equal(Color.Yellow.ToArgb(), bitmap.GetPixel(cell.X + 3, cell.Y + 3).ToArgb());
					cell = view.GetCellDisplayRectangle(2, 0, false);
					Assert.Equal(Color.Magenta.ToArgb(), bitmap.GetPixel(cell.X + 3, cell.Y + 3).ToArgb());
					HeaderItem bikes = Header(grid, "Bikes");
					// Header locations exclude the row-header band, so RowHeadersWidth is added;
					// the point lies 4 pixels in from the header's right and 3 up from its bottom.
					Point corner = new Point(bikes.GetLocation().X + view.RowHeadersWidth - 1 + bikes.GetSize().Width - 4, bikes.GetSize().Height - 3);
					Assert.Equal(Color.Orange.ToArgb(), bitmap.GetPixel(corner.X, corner.Y).ToArgb());
				}
				using (Bitmap bitmap = new Bitmap(grid.Width, grid.Height))
				{
					grid.DrawToBitmap(bitmap, new Rectangle(Point.Empty, grid.Size));
					// The title is outside the view, so the whole grid is drawn to sample its
					// top-left corner.
					Assert.Equal(Color.Lime.ToArgb(), bitmap.GetPixel(2, 2).ToArgb());
				}
				// The handler's font must still be usable after all the paints it was given to.
				Assert.True(bold.GetHeight() > 0);
			}
		}

		// The back colour drawn in a data cell.
		static int Back(OlapGrid grid, int column, int row)
		{
			using (Bitmap bitmap = Draw(grid))
			{
				Rectangle cell = grid.GetGridView().GetCellDisplayRectangle(column, row, false);
				// Samples 2 pixels in from the cell's top-left corner, inside the cell's fill.
				return bitmap.GetPixel(cell.X + 2, cell.Y + 2).ToArgb();
			}
		}

		[Fact]
		public void TotalColumnsAreDrawnInTheTotalsStyleInBothOrientations()
		{
			using (MainForm form = TestForm.Show())
			{
				OlapGrid grid = form.Grid;
				int totals = grid.TotalsStyle.BackColor.ToArgb();
				// Column 0, Accessories, is an ordinary column and must not have the totals
				// colour.
				Assert.NotEqual(totals, Back(grid, 0, 0));
				// the Total column, and the subtotal column of a drilled member
				Assert.Equal(totals, Back(grid, 3, 0));
				ClickGlyph(grid, "Bikes");
				Assert.Equal(new[] { "Accessories", "Bikes Mountain", "Bikes Road", "Bikes Total", "Clothing", "Total" }, Top(grid));
				// After drilling Bikes, column 3 is the Bikes subtotal and column 4, Clothing, is
				// ordinary.
				Assert.Equal(totals, Back(grid, 3, 0));
				Assert.NotEqual(totals, Back(grid, 4, 0));

				TestForm.ExecuteCommand(grid.ToolbarSettings.Orientation, "Orientation_Horizontal");
				// Horizontal columns are 2023, 2024 and Total, so column 2 carries the totals
				// colour.
				Assert.Equal(totals, Back(grid, 2, 0));
				form.Manager.LoadData();
				Application.DoEvents();
				// The reload keeps the Bikes drill: its Mountain row is 13,000 + 11,000 = 24,000.
				Assert.Equal(new[] { "2,700 2,300 5,000", "13,000 11,000 24,000" }, TestForm.GridCellTexts(grid).Take(2));
				Assert.NotEqual(totals, Back(grid, 1, 0));
				Assert.Equal(totals, Back(grid, 2, 0));
			}
		}

		[Fact]
		public void EmptyCellsShowTheEmptyCellValueOnScreenAndInTheCopy()
		{
			using (MainForm form = TestForm.Show())
			{
				// Quarters by city: Boston has sales in the first quarters only.
				OlapReport report = form.Manager.CurrentOlapReport;
				// Axis 0 gets quarters, shown as rows, and axis 1 gets cities, shown on top.
				report.AxisDescriptors[0].Dimensions.Clear();
				report.AxisDescriptors[0].Dimensions.Add(new DimensionDescriptor("Date", "Quarter"));
				report.AxisDescriptors[1].Dimensions.Clear();
				report.AxisDescriptors[1].Dimensions.Add(new DimensionDescriptor("Geography", "City"));
				form.Grid.EmptyCellValue = "n/a";
				form.Manager.LoadData();
				Application.DoEvents();
				// Row Q1 shows Boston's 5,000, "n/a" for the three cities without sales, and the
				// 5,000 total.
				Assert.Equal("5,000 n/a n/a n/a 5,000", TestForm.GridCellTexts(form.Grid)[0]);
				form.Grid.Copy();
				Assert.Contains("Q1\t5,000\tn/a\tn/a\tn/a\t5,000", Clipboard.GetText());
			}
		}

		[Fact]
		public void TheToolbarsPrintCommandPrintsTheGridOnTheDefaultPrinter()
		{
			// The printer is Debian's CUPS-PDF printer (README): each page it prints becomes a PDF file under ~/PDF.
			DirectoryInfo folder = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF"));
			// Start is set one second back so a file written in the same second still counts as
			// new.
			DateTime start = DateTime.Now.AddSeconds(-1);
			// Printing succeeds only when a new, non-empty PDF appears in the folder.
			Func<bool> printed = () => folder.Exists && folder.GetFiles("*.pdf").Any(f => f.LastWriteTime >= start && f.Length > 0);
			using (MainForm form = TestForm.Show())
			{
				((ICommand)form.Grid.ToolbarSettings.Print).Execute("");
			}
			// Polls up to 300 times at 100 ms, about 30 seconds, after the form is disposed;
			// Refresh updates the folder's Exists.
			for (int i = 0; i < 300 && !printed(); i++)
			{
				folder.Refresh();
				System.Threading.Thread.Sleep(100);
			}
			Assert.True(printed());
		}
	}
}
