/*
 * xUnit tests that drive the example MainForm through its axis builders the way a user would:
 * dropping descriptors, clicking button menus, the sort and filter buttons, the pager and the
 * members and sorting editors. Each test opens a fresh form with TestForm.Show and reads the
 * result back from the builders' DimensionButton texts and from the manager's cell set captions
 * and values. Each test ends with form.Close, so a test that fails part way through leaves its
 * form open. The expected numbers all come from one fixed cube: three product categories with two
 * subcategories each, two years, a Sales measure and a Geography dimension.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Dundas.Olap.Data;
using Dundas.Olap.Manager;
using OlapExample;
using Xunit;

namespace Dundas.Olap.WinUIControls.Tests
{
	public class AxisBuilderTests
	{
		/// <summary>
		/// Only the DimensionButton children count, so the sort, filter and pager controls of a
		/// builder are skipped; the array keeps the builder's control order, which the tests treat
		/// as the axis order.
		/// </summary>
		static DimensionButton[] Buttons(AxisBuilder builder)
		{
			return builder.Controls.OfType<DimensionButton>().ToArray();
		}

		// The button's context menu as a right click pops it up (its source control set, Popup raised so that the builder
		// updates the items); returns the item with that text, whose Click then comes as when the user picks it.
		static MenuItem OpenMenu(DimensionButton button, string itemText)
		{
			ContextMenu menu = button.ContextMenu;
			TestForm.CallMethod(menu, "ProcessCmdKey", new Message(), Keys.None, button);
			TestForm.CallMethod(menu, "OnPopup", EventArgs.Empty);
			// First throws if no item has exactly that text, so a test fails here when a caption
			// changes.
			return menu.MenuItems.Cast<MenuItem>().First(i => i.Text == itemText);
		}

		// The editor the filter area of a dimension button opens (the right end of the button, where its menu glyph is drawn).
		static DimensionMembersEditor OpenMembersEditor(DimensionButton button)
		{
			TestForm.Mouse(button, "OnMouseDown", new Point(button.Width - 4, button.Height / 2));
			// Single also fails the test if an earlier editor is still open.
			return Application.OpenForms.OfType<DimensionMembersEditor>().Single();
		}

		// Clicks the check box in front of a node of the members tree.
		static void ClickCheckBox(TreeView tree, TreeNode node)
		{
			Rectangle r = node.Bounds;
			// The point is half an image width to the left of node.Bounds, which is where the
			// check box sits; a point inside Bounds would fall on the label instead.
			TestForm.Mouse(tree, "OnMouseDown", new Point(r.X - tree.ImageList.ImageSize.Width / 2, r.Y + r.Height / 2));
		}

		static T Find<T>(Control parent, string name) where T : Control
		{
			// searchAllChildren is true, so the control may be nested in panels or group boxes,
			// but its name must be unique in the whole editor.
			return (T)parent.Controls.Find(name, true).Single();
		}

		[Fact]
		public void DraggingAButtonToAnotherAxisMovesTheDimension()
		{
			MainForm form = TestForm.Show();
			DimensionButton year = Buttons(form.ColumnsBuilder)[0];
			Assert.Equal("Date: Year", year.Text);
			// Dropped behind "Product: Category" on the rows.
			TestForm.Drop(form.RowsBuilder, year.Descriptor, new Point(Buttons(form.RowsBuilder)[0].Right + 20, 5));

			// The year goes after the category, so the rows become category by year: 3 × 2 = 6
			// tuples with the category as the outer member.
			Assert.Equal(new[] { "Product: Category", "Date: Year" }, Buttons(form.RowsBuilder).Select(b => b.Text));
			Assert.Equal(new[] { "Measures" }, Buttons(form.ColumnsBuilder).Select(b => b.Text));
			Assert.Equal(new[] { "Sales" }, TestForm.TupleCaptions(form.Manager, 0));
			Assert.Equal(new[] { "Accessories 2023", "Accessories 2024", "Bikes 2023", "Bikes 2024", "Clothing 2023", "Clothing 2024" }, TestForm.TupleCaptions(form.Manager, 1));
			form.Close();
		}

		[Fact]
		public void TheButtonMenuDrillsTheLevelDownAndUpAndRemovesTheDimension()
		{
			MainForm form = TestForm.Show();
			MenuItem down = OpenMenu(Buttons(form.RowsBuilder)[0], "Drill Down \"Subcategory\"");
			// At the top level there is no level to drill up to, so the item text ends in a space
			// with no quoted name, and the item is disabled.
			Assert.False(OpenMenu(Buttons(form.RowsBuilder)[0], "Drill Up ").Enabled);
			down.PerformClick();
			Assert.Equal("Product: Subcategory", Buttons(form.RowsBuilder)[0].Text);
			// Each subcategory pair adds up to the category figures the other tests show: 1,400 +
			// 1,300 = 2,700 (Accessories), 13,000 + 12,000 = 25,000 (Bikes) and 2,200 + 2,000 =
			// 4,200 (Clothing).
			Assert.Equal(new[] { "Helmets 1,400", "Locks 1,300", "Mountain 13,000", "Road 12,000", "Gloves 2,200", "Jerseys 2,000" }, TestForm.RowCaptionsWithValues(form.Manager));

			OpenMenu(Buttons(form.RowsBuilder)[0], "Drill Up \"Category\"").PerformClick();
			Assert.Equal(new[] { "Accessories", "Bikes", "Clothing" }, TestForm.TupleCaptions(form.Manager, 1));

			// The first columns button is still "Date: Year". Removing it leaves Measures alone,
			// so the row values become the totals over both years.
			OpenMenu(Buttons(form.ColumnsBuilder)[0], "Remove").PerformClick();
			Assert.Equal(new[] { "Measures" }, Buttons(form.ColumnsBuilder).Select(b => b.Text));
			Assert.Equal(new[] { "Accessories 5,000", "Bikes 46,000", "Clothing 9,600" }, TestForm.RowCaptionsWithValues(form.Manager));
			form.Close();
		}

		[Fact]
		public void TheSortButtonSortsTheAxisByTheReportsMeasureUpDownAndBack()
		{
			MainForm form = TestForm.Show();
			Button sort = (Button)form.RowsBuilder.Controls["m_sortDropButton"];
			ToolTip toolTip = TestForm.Field<ToolTip>(form.RowsBuilder, "m_toolTip");
			Assert.Equal("Sorting Properties", toolTip.GetToolTip(sort));
			Assert.Equal("Advanced Filtering", toolTip.GetToolTip(form.RowsBuilder.Controls["m_filterDropButton"]));
			sort.PerformClick();
			// Each click moves to the next state. The first sorts ascending (Accessories 5,000 <
			// Clothing 9,600 < Bikes 46,000), the second descending, and the third returns the
			// unsorted member order.
			Assert.Equal(new[] { "Accessories", "Clothing", "Bikes" }, TestForm.TupleCaptions(form.Manager, 1));
			sort.PerformClick();
			Assert.Equal(new[] { "Bikes", "Clothing", "Accessories" }, TestForm.TupleCaptions(form.Manager, 1));
			sort.PerformClick();
			Assert.Equal(new[] { "Accessories", "Bikes", "Clothing" }, TestForm.TupleCaptions(form.Manager, 1));
			form.Close();
		}

		[Fact]
		public void ThePagerPagesThroughTheRowsOnlyWhenThePageSizeIsSet()
		{
			MainForm form = TestForm.Show();
			AxisPager rowsPager = form.RowsBuilder.Controls.OfType<AxisPager>().Single();
			Assert.False(rowsPager.Visible);
			// PageSize is a plain field, so LoadData has to run before the cell set is paged
			// again.
			form.Manager.CellSetPaging.PageSize = 2;
			form.Manager.LoadData();
			Application.DoEvents();
			Assert.True(rowsPager.Visible);
			Assert.DoesNotContain(form.SlicerBuilder.Controls.OfType<AxisPager>(), p => p.Visible);
			// Three categories at two per page make two pages: page 1 holds Accessories and Bikes,
			// page 2 holds Clothing alone.
			Assert.Equal("1 of 2", rowsPager.Controls.OfType<Label>().Single().Text);
			Assert.Equal(new[] { "Accessories", "Bikes" }, TestForm.TupleCaptions(form.Manager, 1));

			rowsPager.Controls.OfType<Button>().Single(b => b.Text == ">").PerformClick();
			Assert.Equal("2 of 2", rowsPager.Controls.OfType<Label>().Single().Text);
			Assert.Equal(new[] { "Clothing" }, TestForm.TupleCaptions(form.Manager, 1));
			form.Close();
		}

		[Fact]
		public void CheckingTwoMembersInTheMembersEditorLeavesTwoRows()
		{
			MainForm form = TestForm.Show();
			DimensionMembersEditor editor = OpenMembersEditor(Buttons(form.RowsBuilder)[0]);
			TreeView tree = (TreeView)editor.Controls["treeView"];
			Assert.Equal(new[] { "Accessories", "Bikes", "Clothing" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
			((Button)editor.Controls["buttonUnselectAll"]).PerformClick();
			ClickCheckBox(tree, tree.Nodes[1]);
			ClickCheckBox(tree, tree.Nodes[2]);
			// a child checked and unchecked again leaves its parent unchecked
			tree.Nodes[0].Expand();
			ClickCheckBox(tree, tree.Nodes[0].Nodes[0]);
			ClickCheckBox(tree, tree.Nodes[0].Nodes[0]);
			((Button)editor.Controls["buttonOk"]).PerformClick();
			Application.DoEvents();

			Assert.False(editor.Visible);
			// Accessories is left out even though one of its children was touched, because that
			// child was checked and then unchecked again.
			Assert.Equal(new[] { "Bikes 25,000", "Clothing 4,200" }, TestForm.RowCaptionsWithValues(form.Manager));
			form.Close();
		}

		[Fact]
		public void ADimensionDroppedOnTheSlicerFiltersTheRowsToTheMemberPickedInItsEditor()
		{
			MainForm form = TestForm.Show();
			TestForm.Drop(form.SlicerBuilder, form.Manager.GetDataSchema().Dimensions.FindByName("Geography"), new Point(10, 5));
			DimensionMembersEditor editor = OpenMembersEditor(Buttons(form.SlicerBuilder).Single());
			TreeView tree = (TreeView)editor.Controls["treeView"];
			((Button)editor.Controls["buttonUnselectAll"]).PerformClick();
			ClickCheckBox(tree, tree.Nodes.Cast<TreeNode>().Single(n => n.Text == "North"));
			((Button)editor.Controls["buttonOk"]).PerformClick();
			Application.DoEvents();

			Assert.Equal("North", Buttons(form.SlicerBuilder).Single().SelectionInfo);
			// The figures drop from 2,700, 25,000 and 4,200 to the North share of each category.
			Assert.Equal(new[] { "Accessories 1,500", "Bikes 9,000", "Clothing 2,400" }, TestForm.RowCaptionsWithValues(form.Manager));
			form.Close();
		}

		[Fact]
		public void TopTwoBySalesFromTheFilterButtonLeavesTheTwoLargestInOrder()
		{
			MainForm form = TestForm.Show();
			TestForm.AnswerDialog<SortingAndFilteringEditor>(editor =>
			{
				Find<CheckBox>(editor, "chkTopBottomFilter").Checked = true;
				Assert.Equal("Top", Find<ComboBox>(editor, "cmbTopType").Text);
				Find<NumericUpDown>(editor, "udValue").Value = 2;
				// Index 1 of the value type list is picked by position and not by text, so
				// reordering that list changes what this test covers.
				Find<ComboBox>(editor, "cmbValueType").SelectedIndex = 1;
				Find<ComboBox>(editor, "cmbTopMeasure").SelectedItem = "Sales";
				Find<Button>(editor, "btnOk").PerformClick();
			}, () => ((Button)form.RowsBuilder.Controls["m_filterDropButton"]).PerformClick());

			// Whether counted in one column (25,000, 4,200, 2,700) or over both years (46,000,
			// 9,600, 5,000), Bikes and Clothing are the two largest, and they come back in
			// descending order.
			Assert.Equal(new[] { "Bikes 25,000", "Clothing 4,200" }, TestForm.RowCaptionsWithValues(form.Manager));
			form.Close();
		}

		[Fact]
		public void AConditionFromTheGridsMenuKeepsTheRowsBetweenTwoValues()
		{
			MainForm form = TestForm.Show();
			// Setting dropAxis to SeriesAxis makes the grid's Sort and Filter menu item act on the
			// rows, the way a click on a row header would.
			TestForm.SetField(form.Grid, "dropAxis", DataAxisType.SeriesAxis);
			MenuItem sortAndFilter = TestForm.Field<MenuItem>(form.Grid, "miSortAndFilter");
			TestForm.AnswerDialog<SortingAndFilteringEditor>(editor =>
			{
				Find<CheckBox>(editor, "chkFilter").Checked = true;
				Find<ComboBox>(editor, "cmbCondition").SelectedIndex = 6;
				// Index 6 is checked to be "Between". The test also checks that choosing it
				// enables the second bound box.
				Assert.Equal("Between", Find<ComboBox>(editor, "cmbCondition").Text);
				TextBox from = Find<TextBox>(editor, "tbValue"), to = Find<TextBox>(editor, "tbValue2");
				Assert.True(to.Enabled);
				from.Text = "5,000x";
				// Text that is not a number is replaced by "0", so the box never keeps the invalid
				// value.
				Assert.Equal("0", from.Text);
				from.Text = "5000";
				to.Text = "10000";
				Find<Button>(editor, "btnOk").PerformClick();
			}, () => sortAndFilter.PerformClick());

			// The condition matches the two-year totals: Accessories 5,000 and Clothing 9,600 lie
			// between 5,000 and 10,000 while Bikes 46,000 does not. Accessories passing at exactly
			// 5,000 fits an inclusive lower bound.
			Assert.Equal(new[] { "Accessories 2,700", "Clothing 4,200" }, TestForm.RowCaptionsWithValues(form.Manager));
			form.Close();
		}

		[Fact]
		public void SortingByAMeasureKeepsChildrenUnderTheirParentsUnlessTheHierarchyIsBroken()
		{
			MainForm form = TestForm.Show();
			// Categories with their subcategories under them on the rows.
			DimensionDescriptor product = form.Manager.GetAxisDescriptor(DataAxisType.SeriesAxis).Dimensions[0];
			product.LevelName = "[Product].[Subcategory]";
			product.ShowAllParentLevels = true;
			form.Manager.LoadData();
			foreach (bool breakHierarchy in new[] { false, true })
			{
				TestForm.AnswerDialog<SortingAndFilteringEditor>(editor =>
				{
					Find<CheckBox>(editor, "chkSort").Checked = true;
					Find<ComboBox>(editor, "cmbSortOrder").SelectedIndex = 1;
					// The sort measure defaults to the report's only measure, Sales.
					Assert.Equal("Sales", Find<ComboBox>(editor, "cmbSortMeasure").Text);
					Find<CheckBox>(editor, "chkBreakHierarchy").Checked = breakHierarchy;
					Find<Button>(editor, "btnOk").PerformClick();
				}, () => OpenMenu(Buttons(form.RowsBuilder)[0], "Sorting, Filtering && More...").PerformClick());

				// The expected orders follow the values from the drill-down test, sorted
				// descending. With the hierarchy kept, the parents are ordered (Bikes 25,000,
				// Clothing 4,200, Accessories 2,700) and each parent's children are sorted beneath
				// it. With the hierarchy broken, all nine tuples form one descending list, from
				// Bikes 25,000 down to Locks 1,300.
				Assert.Equal(breakHierarchy
					? new[] { "Bikes", "Mountain", "Road", "Clothing", "Accessories", "Gloves", "Jerseys", "Helmets", "Locks" }
					: new[] { "Bikes", "Mountain", "Road", "Clothing", "Gloves", "Jerseys", "Accessories", "Helmets", "Locks" },
					TestForm.TupleCaptions(form.Manager, 1));
			}
			form.Close();
		}
	}
}
