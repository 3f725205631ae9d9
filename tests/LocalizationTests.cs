using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using OlapExample;
using Xunit;

namespace Dundas.Olap.WinUIControls.Tests
{
	public class LocalizationTests
	{
		// The texts saved through the LocalizationManager, changed and loaded back, show in the grid's context menu
		// (the drill item keeps its level: Category drills to Subcategory, Year to Quarter, whichever heads the first
		// column) and in the report list's button tooltips, as does a text given to such a button later.
		[Fact]
		public void ChangedTextsLoadedBackShowInMenusAndButtons()
		{
			MainForm form = TestForm.Show();
			try
			{
				XmlDocument doc = form.Manager.LocalizationManager.SaveLocalization();
				// The item is found by its English value; {0} is kept so the level name is still
				// put in, quoted, as the assert expects.
				doc.SelectSingleNode("//Control[@Type='OlapGrid']/Dialog/Item[@Value='Drill &Down to Level {0}']").InnerText = "Aufklappen bis {0}";
				doc.SelectSingleNode("//Control[@Type='OlapReportList']/Dialog/Text[@Path='buttonAddReport'][@Property='ToolTipText']").InnerText = "Neuer Bericht";
				// The changed document is loaded back into the same manager that saved it.
				form.Manager.LocalizationManager.LoadLocalization(doc);

				// the grid's context menu as a right click on the first column header pops it up
				Rectangle header = form.Grid.GetGridView().GetCellDisplayRectangle(0, -1, false);
				ContextMenu menu = TestForm.OpenGridMenu(form.Grid, new Point(header.X + 5, header.Y + 5));
				Assert.Contains(menu.MenuItems.Cast<MenuItem>(), i => i.Text == "Aufklappen bis 'Subcategory'" || i.Text == "Aufklappen bis 'Quarter'");
				ToolTip toolTip = TestForm.Field<ToolTip>(form.ReportList, "toolTip");
				Assert.Equal("Neuer Bericht", toolTip.GetToolTip(form.ReportList.Controls["buttonAddReport"]));

				// A text given to a button itself goes to the tooltip of the control that holds it.
				ImageButton delete = (ImageButton)form.ReportList.Controls["buttonRemoveReport"];
				delete.ToolTipText = "Bericht löschen";
				Assert.Equal("Bericht löschen", toolTip.GetToolTip(delete));
			}
			finally
			{
				form.Close();
			}
		}

		// A culture file (texts saved by SaveLocalization, then edited) set with Enabled: the grid shows its texts at once,
		// the chart hands the file on to its charting UI when it next loads a report.
		[Fact]
		public void AnEnabledCultureFileGivesItsTextsToTheControls()
		{
			MainForm form = TestForm.Show();
			// GetTempFileName creates an empty file that doc.Save overwrites. The finally block
			// deletes it after the form is closed.
			string path = Path.GetTempFileName();
			try
			{
				XmlDocument doc = form.Manager.LocalizationManager.SaveLocalization();
				doc.SelectSingleNode("//Control[@Type='OlapGrid']/Dialog/Item[@Value='Drill &Down to Level {0}']").InnerText = "Aufklappen bis {0}";
				doc.Save(path);
				form.Manager.LocalizationManager.CultureXmlPath = path;
				form.Manager.LocalizationManager.Enabled = true;

				Rectangle header = form.Grid.GetGridView().GetCellDisplayRectangle(0, -1, false);
				ContextMenu menu = TestForm.OpenGridMenu(form.Grid, new Point(header.X + 5, header.Y + 5));
				Assert.Contains(menu.MenuItems.Cast<MenuItem>(), i => i.Text == "Aufklappen bis 'Subcategory'" || i.Text == "Aufklappen bis 'Quarter'");
				// Setting the current report again makes the chart load it, which is when it hands
				// on the culture file.
				form.Manager.SetCurrentOlapReport(form.Manager.CurrentOlapReport);
				Assert.Equal(path, form.Chart.UI.LocalizationManager.CultureXmlPath);
				Assert.True(form.Chart.UI.LocalizationManager.Enabled);
			}
			finally
			{
				form.Close();
				File.Delete(path);
			}
		}
	}
}
