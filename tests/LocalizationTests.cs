using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using OlapExample;
using Xunit;

namespace Dundas.Olap.WinUIControls.Tests
{
	public class LocalizationTests
	{
		class MenuShown : Exception { }

		static T Field<T>(object control, string name)
		{
			return (T)control.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(control);
		}

		// Right-clicks the first column header of the grid as the user does; the grid fills its context menu on Popup,
		// and the menu is stopped there, before it waits for the user. Returns the texts of the items.
		static string[] GridMenuTexts(OlapGrid grid)
		{
			DataGridView view = grid.GetGridView();
			ContextMenu menu = Field<ContextMenu>(grid, "contextMenu");
			string[] texts = null;
			EventHandler popup = delegate { texts = menu.MenuItems.Cast<MenuItem>().Select(i => i.Text).ToArray(); throw new MenuShown(); };
			menu.Popup += popup;
			Rectangle cell = view.GetCellDisplayRectangle(0, -1, false);
			try
			{
				typeof(DataGridView).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
					.Invoke(view, new object[] { new MouseEventArgs(MouseButtons.Right, 1, cell.X + 5, cell.Y + 5, 0) });
			}
			catch (TargetInvocationException e) when (e.InnerException is MenuShown)
			{
			}
			finally
			{
				menu.Popup -= popup;
			}
			return texts;
		}

		// The texts saved through the LocalizationManager, changed and loaded back, show in the grid's context menu
		// (the drill item keeps its level: Category drills to Subcategory, Year to Quarter, whichever heads the first
		// column) and in the report list's button tooltips.
		[Fact]
		public void ChangedTextsLoadedBackShowInMenusAndButtons()
		{
			MainForm form = TestForm.Show();
			try
			{
				XmlDocument doc = form.Manager.LocalizationManager.SaveLocalization();
				doc.SelectSingleNode("//Control[@Type='OlapGrid']/Dialog/Item[@Value='Drill &Down to Level {0}']").InnerText = "Aufklappen bis {0}";
				doc.SelectSingleNode("//Control[@Type='OlapReportList']/Dialog/Text[@Path='buttonAddReport'][@Property='ToolTipText']").InnerText = "Neuer Bericht";
				form.Manager.LocalizationManager.LoadLocalization(doc);

				Assert.Contains(GridMenuTexts(form.Grid), t => t == "Aufklappen bis 'Subcategory'" || t == "Aufklappen bis 'Quarter'");
				Assert.Equal("Neuer Bericht", Field<ToolTip>(form.ReportList, "toolTip").GetToolTip(form.ReportList.Controls["buttonAddReport"]));
			}
			finally
			{
				form.Close();
			}
		}
	}
}
