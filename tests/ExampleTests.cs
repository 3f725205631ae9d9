/*
 * Starts the example form and checks that the first report reaches every control at once: the
 * toolbar combo, the report list, both axis builders, the cube tree, the grid's sums and the
 * chart's series. The grid's rows are the years and the total, for example 2,700 + 25,000 + 4,200
 * = 31,900 in 2023. The form is closed in a finally block, so a failed assertion still closes it.
 */
using System.Linq;
using System.Windows.Forms;
using OlapExample;
using Xunit;

namespace Dundas.Olap.WinUIControls.Tests
{
	public class ExampleTests
	{
		[Fact]
		public void TheStartedFormShowsTheFirstReportInEveryControl()
		{
			MainForm form = TestForm.Show();
			try
			{
				Assert.Equal("Sales by category", ToolbarUser.Combo(form.Toolbar).Text);
				Assert.Equal(new[] { "Sales by category" }, ToolbarUser.List(form.ReportList).SelectedItems.Cast<ListViewItem>().Select(i => i.Text));
				Assert.Equal(new[] { "Date: Year", "Measures" }, form.ColumnsBuilder.Controls.OfType<DimensionButton>().Select(b => b.Text));
				Assert.Equal(new[] { "Product: Category" }, form.RowsBuilder.Controls.OfType<DimensionButton>().Select(b => b.Text));
				Assert.Contains(form.CubeBrowser.Nodes.Cast<TreeNode>(), n => n.Text == "Product");
				Assert.Equal(new[] { "2,700 25,000 4,200 31,900", "2,300 21,000 5,400 28,700", "5,000 46,000 9,600 60,600" }, TestForm.GridCellTexts(form.Grid));
				// There is one chart series per product category, matching the grid's category
				// columns without their total.
				Assert.Equal(new[] { "Accessories", "Bikes", "Clothing" }, form.Chart.Series.Cast<Dundas.Charting.WinControl.Series>().Select(s => s.Name));
			}
			finally
			{
				form.Close();
			}
		}
	}
}
