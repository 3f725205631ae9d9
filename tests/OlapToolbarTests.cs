using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Dundas.Olap.Data;
using Dundas.Olap.Manager;
using OlapExample;
using Xunit;

namespace Dundas.Olap.WinUIControls.Tests
{
	// The example's toolbar and report list driven as a user drives them: clicks, picks, answers to the dialogs they open.
	internal static class ToolbarUser
	{
		internal static object Field(object o, string name)
		{
			for (Type t = o.GetType(); ; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
				if (f != null)
				{
					return f.GetValue(o);
				}
			}
		}

		// The example's form in a toolbar style.
		internal static MainForm Show(List<Exception> errors, OlapToolbarStyle style = OlapToolbarStyle.Rounded)
		{
			Application.ThreadException += (s, e) => errors.Add(e.Exception);
			MainForm form = new MainForm(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sales.csv"));
			form.Toolbar.ToolbarStyle = style;
			form.Show();
			Pump();
			return form;
		}

		// Lets the queued messages (paints, timers) run.
		internal static void Pump()
		{
			for (int i = 0; i < 15; i++)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
		}

		internal static List<CoolBarItem> Items(OlapToolbar toolbar)
		{
			return ((CoolBar)Field(toolbar, "coolBar1")).Buttons.Cast<CoolBarItem>().ToList();
		}

		internal static CoolBarButtonControl Button(OlapToolbar toolbar, string text)
		{
			return (CoolBarButtonControl)Items(toolbar).Single(i => i.Control.Text == text).Control;
		}

		internal static ComboBox Combo(OlapToolbar toolbar)
		{
			return (ComboBox)Items(toolbar).OfType<CoolBarComboBoxItem>().Single().Control;
		}

		internal static ListView List(OlapReportList list)
		{
			return (ListView)Field(list, "listView");
		}

		// A left click of the mouse.
		internal static void Click(Control control)
		{
			MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, 2, 2, 0);
			foreach (string handler in new[] { "OnMouseDown", "OnMouseUp" })
			{
				control.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
			}
		}

		// Runs the action on the modal dialog that the predicate picks once it is up (the click that opens it follows the call).
		internal static void OnDialog(Func<Form, bool> which, Action<Form> action)
		{
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && which(f));
				if (dialog != null)
				{
					timer.Dispose();
					action(dialog);
				}
			};
			timer.Start();
		}

		// Answers the next message box; returns a holder of its title and text.
		internal static string[] AnswerMessage(DialogResult answer)
		{
			string[] text = new string[1];
			OnDialog(f => f.GetType().Name == "MessageBoxForm", box =>
			{
				text[0] = box.Text + ": " + Field(box, "msgbox_text");
				box.DialogResult = answer;
			});
			return text;
		}

		// Types the path into the file dialog when it is up and presses its Save/Open button.
		internal static void AnswerFileDialog(FileDialog fileDialog, string path)
		{
			OnDialog(f => f == Field(fileDialog, "form"), dialog =>
			{
				((ComboBox)Field(fileDialog, "fileNameComboBox")).Text = path;
				dialog.AcceptButton.PerformClick();
			});
		}

		// "member value" of each row (totals left out), the value from the first column.
		internal static string[] Rows(OlapManager manager)
		{
			CellSet cs = manager.GetCurrentData();
			return cs.Axes[1].TupleSet.Where(t => !t.Members.Cast<Member>().Any(m => m.IsTopLevelMember))
				.Select(t => string.Join(" ", t.Members.Cast<Member>().Select(m => m.Caption)) + " " + cs.GetCell(new[] { 0, t.OrdinalPosition }).Value).ToArray();
		}

		internal static string Axes(OlapReport report)
		{
			return string.Join(" / ", report.AxisDescriptors.Select(a => string.Join(", ", a.Dimensions.Cast<DimensionDescriptor>()
				.Select(d => d.DimensionName + (d.LevelName.Length > 0 ? "." + d.LevelName : "")))));
		}
	}

	public class OlapToolbarTests
	{
		[Fact]
		public void ButtonsOfTheGridChartAndReportsRunTheirCommands()
		{
			List<Exception> errors = new List<Exception>();
			MainForm form = ToolbarUser.Show(errors);
			try
			{
				List<string> texts = ToolbarUser.Items(form.Toolbar).Select(i => i.Control.Text).ToList();
				Assert.Equal(new[] { "Sales by category", "New Report", "Delete Report", "Revert Report", "Rename Report", "Save Reports", "Load Reports" },
					texts.Take(7));
				Assert.Contains("Select Chart Type", texts);
				Assert.True(texts.IndexOf("Orientation") + 1 == texts.IndexOf("ShowTotal"));
				Assert.True(ToolbarUser.Button(form.Toolbar, "ShowTotal").IsLatched());

				ToolbarUser.Click(ToolbarUser.Button(form.Toolbar, "ShowTotal"));
				ToolbarUser.Pump();
				Assert.False(form.Grid.TotalsVisible);
				Assert.False(ToolbarUser.Button(form.Toolbar, "ShowTotal").IsLatched());

				// The orientation button drops down the grid's two orientations; the user picks the vertical one.
				ToolbarUser.Click(ToolbarUser.Button(form.Toolbar, "Orientation"));
				Dundas.Charting.WinControl.Command menu = ((Dundas.Charting.WinControl.Chart)ToolbarUser.Field(form.Toolbar, "toolbarChart")).UI.Commands.FindCommand(10000);
				Assert.Equal(new[] { "HorzOrientation", "VerticalOrientation" }, menu.SubCommands.Select(c => c.Text));
				menu.SubCommands[1].Execute(null, string.Empty);
				Assert.Equal(OlapGridOrientation.Vertical, form.Grid.Orientation);
				Assert.Empty(errors);
			}
			finally
			{
				form.Close();
			}
		}

		[Fact]
		public void EveryStyleHoldsTheButtonsAndPaintsWithoutErrors()
		{
			List<Exception> errors = new List<Exception>();
			MainForm form = ToolbarUser.Show(errors, OlapToolbarStyle.None);
			try
			{
				foreach (OlapToolbarStyle style in Enum.GetValues(typeof(OlapToolbarStyle)))
				{
					form.Toolbar.ToolbarStyle = style;
					form.Toolbar.Refresh();
					ToolbarUser.Pump();
					Control dock = (Control)ToolbarUser.Field(form.Toolbar, "coolBarDock");
					Assert.True(form.Toolbar.ClientRectangle.Contains(dock.Bounds) && dock.Height >= 22, style + " " + dock.Bounds);
					Assert.Equal(24, ToolbarUser.Items(form.Toolbar).Count);
				}
				Assert.Empty(errors);
			}
			finally
			{
				form.Close();
			}
		}
	}

	public class ReportManagementTests
	{
		[Fact]
		public void ReportAddedRenamedAndSwitchedShowsInTheComboAndTheList()
		{
			List<Exception> errors = new List<Exception>();
			MainForm form = ToolbarUser.Show(errors);
			try
			{
				OlapManager manager = form.Manager;
				ToolbarUser.Click(ToolbarUser.Button(form.Toolbar, "New Report"));
				manager.AddAxisDimensionDescriptor(DataAxisType.SeriesAxis, new DimensionDescriptor("Geography", "Region"));
				DimensionDescriptor measures = new DimensionDescriptor(OlapManager.MeasuresName);
				measures.Members.Add("Sales", "[Measures].[Sales]");
				manager.AddAxisDimensionDescriptor(DataAxisType.CategoryAxis, measures);
				ToolbarUser.OnDialog(f => f is RenameReportDlg, dialog =>
				{
					dialog.Controls.OfType<TextBox>().Single().Text = "Sales by region";
					dialog.AcceptButton.PerformClick();
				});
				ToolbarUser.Click(ToolbarUser.Button(form.Toolbar, "Rename Report"));
				ToolbarUser.Pump();

				ListView list = ToolbarUser.List(form.ReportList);
				ComboBox combo = ToolbarUser.Combo(form.Toolbar);
				string[] names = { "Sales by category", "Sales by region" };
				Assert.Equal(names, list.Items.Cast<ListViewItem>().Select(i => i.Text));
				Assert.Equal(names, combo.Items.Cast<object>().Select(r => r.ToString()));
				Assert.Equal("Sales by region", manager.CurrentOlapReport.Name);
				Assert.Equal(new[] { 1, 1 }, new[] { list.SelectedIndices[0], combo.SelectedIndex });
				Assert.Equal(new[] { "North 28700", "South 31900" }, ToolbarUser.Rows(manager));

				// Picked in the combo, the first report shows its sales by category (the 2023 column) and the list follows.
				combo.SelectedIndex = 0;
				ToolbarUser.Pump();
				Assert.Equal(new[] { "Accessories 2700", "Bikes 25000", "Clothing 4200" }, ToolbarUser.Rows(manager));
				Assert.Equal(0, list.SelectedIndices[0]);

				// Picked in the list, the second again; the combo follows.
				list.Items[1].Selected = true;
				ToolbarUser.Pump();
				Assert.Equal(new[] { "North 28700", "South 31900" }, ToolbarUser.Rows(manager));
				Assert.Equal(1, combo.SelectedIndex);

				// Renamed in the list (its rename button opens the label for editing; the user types and presses Enter).
				((Button)ToolbarUser.Field(form.ReportList, "buttonRenameReport")).PerformClick();
				TextBox editor = (TextBox)ToolbarUser.Field(ToolbarUser.Field(list, "item_control"), "edit_text_box");
				editor.Text = "Regions";
				typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(editor, new object[] { new KeyEventArgs(Keys.Return) });
				ToolbarUser.Pump();
				names[1] = "Regions";
				Assert.Equal(names, list.Items.Cast<ListViewItem>().Select(i => i.Text));
				Assert.Equal(names, combo.Items.Cast<object>().Select(r => r.ToString()));
				Assert.Equal(new[] { 1, 1 }, new[] { list.SelectedIndices[0], combo.SelectedIndex });
				Assert.Empty(errors);
			}
			finally
			{
				form.Close();
			}
		}

		[Fact]
		public void ReportsSavedToAFileAndLoadedBackKeepTheirNamesAndAxes()
		{
			List<Exception> errors = new List<Exception>();
			MainForm form = ToolbarUser.Show(errors);
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
			try
			{
				OlapManager manager = form.Manager;
				ToolbarUser.AnswerFileDialog((FileDialog)ToolbarUser.Field(form.Toolbar, "saveFileDialog1"), file);
				ToolbarUser.Click(ToolbarUser.Button(form.Toolbar, "Save Reports"));
				ToolbarUser.Pump();

				// Changed after saving: the axes swapped, the name changed.
				manager.PivotData();
				manager.CurrentOlapReport.Name = "Changed";
				ToolbarUser.AnswerFileDialog((FileDialog)ToolbarUser.Field(form.Toolbar, "openFileDialog1"), file);
				ToolbarUser.Click(ToolbarUser.Button(form.Toolbar, "Load Reports"));
				ToolbarUser.Pump();

				// The saved report comes back beside the changed one, and is shown.
				Assert.Equal(new[] { "Changed", "Sales by category" }, manager.OlapReports.Select(r => r.Name));
				Assert.Equal("Date.Year, Measures / Product.Category / ", ToolbarUser.Axes(manager.OlapReports[1]));
				Assert.Equal("Product.Category / Date.Year, Measures / ", ToolbarUser.Axes(manager.OlapReports[0]));
				ToolbarUser.List(form.ReportList).Items[1].Selected = true;
				ToolbarUser.Pump();
				Assert.Equal(new[] { "Accessories 2700", "Bikes 25000", "Clothing 4200" }, ToolbarUser.Rows(manager));

				// Loaded and merged in the report list: the report of that name is replaced, the others stay.
				manager.PivotData();
				ToolbarUser.AnswerFileDialog((FileDialog)ToolbarUser.Field(form.ReportList, "loadFileDialog"), file);
				((Button)ToolbarUser.Field(form.ReportList, "buttonLoadReport")).PerformClick();
				ToolbarUser.Pump();
				Assert.Equal(new[] { "Changed", "Sales by category" }, manager.OlapReports.Select(r => r.Name));
				Assert.Equal("Date.Year, Measures / Product.Category / ", ToolbarUser.Axes(manager.OlapReports[1]));
				Assert.Empty(errors);
			}
			finally
			{
				form.Close();
				File.Delete(file);
			}
		}

		[Fact]
		public void DeletingTheOnlyReportOrLoadingAFileOfOtherXmlGivesTheCodesMessage()
		{
			List<Exception> errors = new List<Exception>();
			MainForm form = ToolbarUser.Show(errors);
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
			try
			{
				string only = "OLAP Reports: The report 'Sales by category' is the only report and cannot be deleted.";
				string[] message = ToolbarUser.AnswerMessage(DialogResult.OK);
				ToolbarUser.Click(ToolbarUser.Button(form.Toolbar, "Delete Report"));
				Assert.Equal(only, message[0]);
				message = ToolbarUser.AnswerMessage(DialogResult.OK);
				((Button)ToolbarUser.Field(form.ReportList, "buttonRemoveReport")).PerformClick();
				Assert.Equal(only, message[0]);

				File.WriteAllText(file, "<Settings><Item/></Settings>");
				message = ToolbarUser.AnswerMessage(DialogResult.OK);
				ToolbarUser.AnswerFileDialog((FileDialog)ToolbarUser.Field(form.Toolbar, "openFileDialog1"), file);
				ToolbarUser.Click(ToolbarUser.Button(form.Toolbar, "Load Reports"));
				Assert.StartsWith("Error: Unable to load OLAP Reports from the file specified: ", message[0]);
				message = ToolbarUser.AnswerMessage(DialogResult.OK);
				ToolbarUser.AnswerFileDialog((FileDialog)ToolbarUser.Field(form.ReportList, "loadFileDialog"), file);
				((Button)ToolbarUser.Field(form.ReportList, "buttonLoadReport")).PerformClick();
				Assert.StartsWith("Error: Error while loading report. No changes made to report list.", message[0]);

				ToolbarUser.Pump();
				Assert.Equal("Sales by category", form.Manager.OlapReports.Single().Name);
				Assert.Equal("Date.Year, Measures / Product.Category / ", ToolbarUser.Axes(form.Manager.CurrentOlapReport));
				Assert.Empty(errors);
			}
			finally
			{
				form.Close();
				File.Delete(file);
			}
		}

		[Fact]
		public void RevertRestoresTheAxesAndDeleteShowsTheNextReport()
		{
			List<Exception> errors = new List<Exception>();
			MainForm form = ToolbarUser.Show(errors);
			try
			{
				OlapManager manager = form.Manager;
				manager.PivotData();
				ToolbarUser.Click(ToolbarUser.Button(form.Toolbar, "Revert Report"));
				Assert.Equal("Date.Year, Measures / Product.Category / ", ToolbarUser.Axes(manager.CurrentOlapReport));
				Assert.Equal(new[] { "Accessories 2700", "Bikes 25000", "Clothing 4200" }, ToolbarUser.Rows(manager));

				// A second report from the list's add button; deleting the first (toolbar, confirmed) shows the second.
				((Button)ToolbarUser.Field(form.ReportList, "buttonAddReport")).PerformClick();
				ToolbarUser.Pump();
				Assert.Equal("Report 2", manager.CurrentOlapReport.Name);
				ToolbarUser.Combo(form.Toolbar).SelectedIndex = 0;
				string[] message = ToolbarUser.AnswerMessage(DialogResult.Yes);
				ToolbarUser.Click(ToolbarUser.Button(form.Toolbar, "Delete Report"));
				ToolbarUser.Pump();
				Assert.Equal("OLAP Reports: Do you want to delete the report 'Sales by category'?", message[0]);
				Assert.Equal("Report 2", manager.OlapReports.Single().Name);
				Assert.Same(manager.OlapReports[0], manager.CurrentOlapReport);
				Assert.Equal(new[] { "Report 2" }, ToolbarUser.List(form.ReportList).Items.Cast<ListViewItem>().Select(i => i.Text));
				Assert.Empty(errors);
			}
			finally
			{
				form.Close();
			}
		}
	}
}
