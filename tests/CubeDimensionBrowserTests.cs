/*
 * Drives the example form's cube tree and the grid's add-dimension browser through drags, menu
 * clicks and dialog answers. It then checks the report's axis descriptors, the manager's tuple
 * captions and the grid's cell texts that follow. Small helpers flatten the tree in depth-first
 * order, find a node by its parent's and its own text, name a node's image by its image-list key
 * and render each axis descriptor as one string. Each test builds its own form through
 * TestForm.Show and disposes it at the end.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Dundas.Olap.Data;
using Dundas.Olap.Manager;
using OlapExample;
using Xunit;

namespace Dundas.Olap.WinUIControls.Tests
{
	/// <summary>
	/// The cube browser of the example's form and the browser dialog of the grid's "Add Dimension..." menu.
	/// </summary>
	public class CubeDimensionBrowserTests
	{
		/// <summary>
		/// Flattens the tree depth first, each node before its children, so the order matches the
		/// tree as shown from top to bottom.
		/// </summary>
		static IEnumerable<TreeNode> All(TreeNodeCollection nodes)
		{
			return nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(All(n.Nodes)));
		}

		/// <summary>
		/// Single throws unless exactly one root has the parent text and exactly one of its
		/// children has the child text.
		/// </summary>
		static TreeNode Node(TreeView tree, string parent, string child)
		{
			return tree.Nodes.Cast<TreeNode>().Single(n => n.Text == parent).Nodes.Cast<TreeNode>().Single(n => n.Text == child);
		}

		static string Image(TreeNode node)
		{
			// The node's ImageIndex is mapped back to the key it was stored under, so assertions
			// compare file names rather than indexes.
			return node.TreeView.ImageList.Images.Keys[node.ImageIndex];
		}

		static string[] Descriptors(OlapManager manager, DataAxisType axis)
		{
			// Joins dimension name, level name and member names with spaces and drops empty parts,
			// e.g. "Product Category" or "Measures Sales Quantity".
			return manager.GetAxisDescriptor(axis).Dimensions.Cast<DimensionDescriptor>()
				.Select(d => string.Join(" ", new[] { d.DimensionName, d.LevelName }.Concat(d.Members.Cast<DimensionMemberDescriptor>().Select(m => m.MemberName)).Where(s => s.Length > 0))).ToArray();
		}

		[Fact]
		public void TheTreeShowsTheCubeWithTheImagesOfItsKindsAndTheReportsItemsBold()
		{
			using (MainForm form = TestForm.Show())
			{
				CubeDimensionBrowser tree = form.CubeBrowser;
				Assert.Equal(new[] {
					"Measures toolbar-MeasureCollection.bmp", "Sales toolbar-Measure.bmp", "Quantity toolbar-Measure.bmp",
					"Named Sets toolbar-NamedSetFolderClosed.bmp", "Big Cities toolbar-NamedSet.bmp",
					"Product toolbar-Dimension.bmp", "Category toolbar-DimensionLevel1.bmp", "Subcategory toolbar-DimensionLevel2.bmp",
					"Geography toolbar-Dimension.bmp", "Region toolbar-DimensionLevel1.bmp", "City toolbar-DimensionLevel2.bmp",
					"Date toolbar-Dimension.bmp", "Year toolbar-DimensionLevel1.bmp", "Quarter toolbar-DimensionLevel2.bmp" },
					All(tree.Nodes).Select(n => n.Text + " " + Image(n)));
				// the first report: Year and Sales on the columns, Category on the rows
				Assert.Equal(new[] { "Measures", "Sales", "Product", "Category", "Date", "Year" }, All(tree.Nodes).Where(n => n.NodeFont.Bold).Select(n => n.Text));

				// The second root is the named-sets folder, whose image switches between open and
				// closed as it expands and collapses.
				TreeNode sets = tree.Nodes[1];
				sets.Expand();
				Assert.Equal("toolbar-NamedSetFolderOpen.bmp", Image(sets));
				sets.Collapse();
				Assert.Equal("toolbar-NamedSetFolderClosed.bmp", Image(sets));

				// KPIs stand in their display folders, each once; those without a folder under the KPIs node
				KpiCollection kpis = form.Manager.GetDataSchema().KPIs;
				// The third KPI repeats the first, which checks that a name in the same folder is
				// listed once; the empty folder puts Growth straight under the KPIs node.
				foreach (string[] kpi in new[] { new[] { "Margin", "Finance" }, new[] { "Growth", "" }, new[] { "Margin", "Finance" } })
				{
					kpis.Add(new Kpi { Name = kpi[0], Caption = kpi[0], DisplayFolder = kpi[1], Visible = true });
				}
				// The KPIs were added to the schema after the tree was built, so the tree is
				// rebuilt before it is searched.
				tree.RebuildTree();
				TreeNode kpisNode = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == OlapManager.KpisName);
				Assert.Equal(new[] { "KPIs/Finance", "Finance/Margin", "KPIs/Growth" }, All(kpisNode.Nodes).Select(n => n.Parent.Text + "/" + n.Text));
			}
		}

		[Fact]
		public void DraggingALevelOntoTheRowsBuilderAddsItAndTheGridFollows()
		{
			using (MainForm form = TestForm.Show())
			{
				AxisBuilder rows = form.RowsBuilder;
				// The drop point lies 2 pixels inside the builder's right edge at half its height,
				// and the drag data is the Region node's Tag.
				Assert.Equal(DragDropEffects.Copy, TestForm.Drop(rows, Node(form.CubeBrowser, "Geography", "Region").Tag, new Point(rows.Width - 2, rows.Height / 2)));
				Assert.Equal(new[] { "Product Category", "Geography [Geography].[Region]" }, Descriptors(form.Manager, DataAxisType.DataAxisRows));
				// Region is placed after Category, so each category is paired with both regions: 3
				// x 2 = 6 row tuples.
				Assert.Equal(new[] { "Accessories North", "Accessories South", "Bikes North", "Bikes South", "Clothing North", "Clothing South" }, TestForm.TupleCaptions(form.Manager, 1));
				// Bikes in 2023, North: 1,000 + 5,000 + 2,000 + 1,000; South: 4,000 + 3,000 + 5,000 + 4,000
				Assert.Contains("9,000", TestForm.GridCellTexts(form.Grid)[0].Split(' '));
				Assert.Contains("16,000", TestForm.GridCellTexts(form.Grid)[0].Split(' '));
				// The dropped level now belongs to the report, so its node turns bold like the
				// other levels in use.
				Assert.True(Node(form.CubeBrowser, "Geography", "Region").NodeFont.Bold);
			}
		}

		[Fact]
		public void DroppingAMeasureOnTheGridsDataAreaAddsItBesideTheReportsMeasure()
		{
			using (MainForm form = TestForm.Show())
			{
				// Dropping near the grid's bottom-right corner lands in the data area rather than
				// on a header.
				Assert.Equal(DragDropEffects.Copy, TestForm.Drop(form.Grid, Node(form.CubeBrowser, "Measures", "Quantity").Tag, new Point(form.Grid.Width - 10, form.Grid.Height - 10)));
				Assert.Equal(new[] { "Date Year", "Measures Sales Quantity" }, Descriptors(form.Manager, DataAxisType.DataAxisColumns));
				// Quantity follows Sales inside each year, so the column tuples alternate measures
				// within 2023 and then within 2024.
				Assert.Equal(new[] { "2023 Sales", "2023 Quantity", "2024 Sales", "2024 Quantity" }, TestForm.TupleCaptions(form.Manager, 0));
				// the quantities of 2023: 8 rows of 1, 3, 1, 3 for each category
				Assert.Equal(new[] { "16", "16", "16" }, TestForm.GridCellTexts(form.Grid)[1].Split(' ').Take(3));
			}
		}

		[Fact]
		public void PickingALevelInTheGridsAddDimensionBrowserAddsItToTheRows()
		{
			using (MainForm form = TestForm.Show())
			{
				// the axis of the header the menu was opened on (the rows axis is shown on top)
				TestForm.SetField(form.Grid, "dropAxis", DataAxisType.DataAxisRows);
				// AnswerDialog runs the first action on the dialog that the second action opens,
				// here through the grid's menu item.
				TestForm.AnswerDialog<CubeDimensionsBrowserForm>(browser =>
				{
					CubeDimensionBrowser tree = browser.Controls.OfType<CubeDimensionBrowser>().Single();
					tree.SelectedNode = Node(tree, "Geography", "City");
					((Button)browser.AcceptButton).PerformClick();
				}, () => TestForm.Field<MenuItem>(form.Grid, "miAddDimension").PerformClick());

				Assert.Equal(new[] { "Product Category", "Geography [Geography].[City]" }, Descriptors(form.Manager, DataAxisType.DataAxisRows));
				// 3 categories times 4 cities give 12 row tuples; Bikes, the second category,
				// holds indexes 4 to 7, so index 5 is its second city.
				Assert.Equal(12, TestForm.TupleCaptions(form.Manager, 1).Length);
				Assert.Equal("Bikes Chicago", TestForm.TupleCaptions(form.Manager, 1)[5]);
				// Bikes in Chicago in 2023: 5,000 + 1,000
				Assert.Contains("6,000", TestForm.GridCellTexts(form.Grid)[0].Split(' '));
			}
		}

		[Fact]
		public void TheBrowserForTheSlicerLeavesTheMeasuresOut()
		{
			using (MainForm form = TestForm.Show())
			using (CubeDimensionsBrowserForm browser = new CubeDimensionsBrowserForm(form.Manager, DataAxisType.DataAxisSlicer))
			{
				// The form is shown non-modally, so the tree can be read without answering a
				// dialog.
				browser.Show();
				string[] roots = browser.Controls.OfType<CubeDimensionBrowser>().Single().Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
				Assert.DoesNotContain("Measures", roots);
				Assert.Contains("Geography", roots);
			}
		}
	}
}
