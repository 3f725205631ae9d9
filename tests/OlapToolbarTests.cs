/*
 * Tests that drive the example's main form through its toolbar and report list as a user would,
 * then check the grid, the chart and the OlapManager's reports. ToolbarUser reaches private fields
 * of the controls through TestForm.Field and wraps TestForm's click and AnswerDialog helpers. A
 * test runs an action that opens a modal dialog, and the answer is given from a timer while the
 * dialog's loop runs. Each test starts from TestForm.Show, which clears the collected errors,
 * closes the form in finally, and ends by asserting that no handler threw while messages ran.
 */
using System;
using System.Collections.Generic;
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
	// The example's toolbar and report list as a user drives them: their items, and answers to the dialogs they open.
	internal static class ToolbarUser
	{
		/// <summary>
		/// Gives the CoolBar's items in the order of its Buttons collection, taken from the private
		/// field coolBar1; the tests compare texts and positions against this order.
		/// </summary>
		internal static List<CoolBarItem> Items(OlapToolbar toolbar)
		{
			return TestForm.Field<CoolBar>(toolbar, "coolBar1").Buttons.Cast<CoolBarItem>().ToList();
		}

		internal static CoolBarButtonControl Button(OlapToolbar toolbar, string text)
		{
			// Single throws if no item or more than one item carries this text, so a renamed or
			// duplicated button fails the test here instead of clicking the wrong control.
			return (CoolBarButtonControl)Items(toolbar).Single(i => i.Control.Text == text).Control;
		}

		internal static ComboBox Combo(OlapToolbar toolbar)
		{
			// Expects exactly one combo-box item on the toolbar; that combo is the report picker
			// the tests select in.
			return (ComboBox)Items(toolbar).OfType<CoolBarComboBoxItem>().Single().Control;
		}

		internal static ListView List(OlapReportList list)
		{
			return TestForm.Field<ListView>(list, "listView");
		}

		// A left click of a toolbar button.
		internal static void Click(OlapToolbar toolbar, string text)
		{
			// The press and the release go to the same client point near the top-left corner, as
			// TestForm.Click sends OnMouseDown then OnMouseUp there.
			TestForm.Click(Button(toolbar, text), new Point(2, 2));
		}

		// Clicks a drop-down button; returns the menu the toolbar pops up (its command 10000 on the toolbar's chart UI).
		internal static Dundas.Charting.WinControl.Command DropDown(OlapToolbar toolbar, string text)
		{
			Click(toolbar, text);
			// The command is looked up only after the click's handler has run, so its sub-commands
			// are the ones that click put up.
			return TestForm.Field<Dundas.Charting.WinControl.Chart>(toolbar, "toolbarChart").UI.Commands.FindCommand(10000);
		}

		// Runs open and answers the message box it brings up; returns the box's "title: text".
		internal static string AnswerMessage(DialogResult answer, Action open)
		{
			// Set inside the timer's answer; if no box comes up, AnswerDialog throws before this
			// is returned.
			string text = null;
			TestForm.AnswerDialog<Form>(box =>
			{
				// The title and the private msgbox_text are joined, giving strings such as "OLAP
				// Reports: Do you want to delete the report ...?" that the tests compare whole.
				text = box.Text + ": " + TestForm.Field<string>(box, "msgbox_text");
				// Setting DialogResult on the modal box closes it, so open returns with this
				// answer.
				box.DialogResult = answer;
			}, open, f => f.GetType().Name == "MessageBoxForm");
			return text;
		}

		// Runs open and types the path into the file dialog (a field of the owner) it brings up, then presses its Save/Open button.
		internal static void AnswerFileDialog(Control owner, string fileDialogField, string path, Action open)
		{
			// The dialog is read before open runs so that its private form can be recognised in
			// the predicate below.
			FileDialog fileDialog = TestForm.Field<FileDialog>(owner, fileDialogField);
			// Opens in the file's folder, not in the last one this user's dialogs were left in, which may be gone.
			fileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(path);
			TestForm.AnswerDialog<Form>(dialog =>
			{
				// The path goes into the dialog's private file-name combo, where a user's typing
				// would put it, not into FileName.
				TestForm.Field<ComboBox>(fileDialog, "fileNameComboBox").Text = path;
				// Pressing the AcceptButton, the dialog's Save or Open button, closes it the way
				// the user's click does.
				dialog.AcceptButton.PerformClick();
			}, open, f => f == TestForm.Field<Form>(fileDialog, "form"));
		}

		internal static string Axes(OlapReport report)
		{
			// Axes are joined by " / " and each axis's dimensions by ", ", each as Dimension or
			// Dimension.Level; an empty axis gives an empty part, so "Date.Year, Measures /
			// Product.Category / " means the third axis is empty.
			return string.Join(" / ", report.AxisDescriptors.Select(a => string.Join(", ", a.Dimensions.Cast<DimensionDescriptor>()
				.Select(d => d.DimensionName + (d.LevelName.Length > 0 ? "." + d.LevelName : "")))));
		}
	}

	public class OlapToolbarTests
	{
		[Fact]
		public void ButtonsOfTheGridChartAndReportsRunTheirCommands()
		{
			MainForm form = TestForm.Show();
			try
			{
				List<string> texts = ToolbarUser.Items(form.Toolbar).Select(i => i.Control.Text).ToList();
				// The first seven items are the report buttons in a fixed order; the grid and
				// chart buttons after them are only checked for presence or relative position.
				Assert.Equal(new[] { "Sales by category", "New Report", "Delete Report", "Revert Report", "Rename Report", "Save Reports", "Load Reports" },
					texts.Take(7));
				Assert.Contains("Select Chart Type", texts);
				// Orientation must sit directly before ShowTotal; were Orientation missing,
				// IndexOf gives -1, plus one makes 0, which would pass only if ShowTotal came
				// first.
				Assert.True(texts.IndexOf("Orientation") + 1 == texts.IndexOf("ShowTotal"));
				// Totals start shown, so the ShowTotal button starts latched.
				Assert.True(ToolbarUser.Button(form.Toolbar, "ShowTotal").IsLatched());

				ToolbarUser.Click(form.Toolbar, "ShowTotal");
				// Pump lets the click's queued messages run before the grid's state is read.
				TestForm.Pump();
				Assert.False(form.Grid.TotalsVisible);
				Assert.False(ToolbarUser.Button(form.Toolbar, "ShowTotal").IsLatched());

				// The orientation button drops down the grid's two orientations; the user picks the horizontal one (vertical is the default).
				Dundas.Charting.WinControl.Command menu = ToolbarUser.DropDown(form.Toolbar, "Orientation");
				Assert.Equal(new[] { "HorzOrientation", "VerticalOrientation" }, menu.SubCommands.Select(c => c.Text));
				Assert.Equal(OlapGridOrientation.Vertical, form.Grid.Orientation);
				// Runs the first sub-command, HorzOrientation, directly instead of through the
				// popped-up menu.
				menu.SubCommands[0].Execute(null, string.Empty);
				Assert.Equal(OlapGridOrientation.Horizontal, form.Grid.Orientation);
				// Exceptions from handlers during the clicks and commands are collected in
				// UnhandledErrors, not thrown here, so they are checked explicitly.
				Assert.Empty(TestForm.UnhandledErrors);
			}
			finally
			{
				form.Close();
			}
		}

		[Fact]
		public void ThePaletteButtonSharedByTheGridAndTheChartOffersThePalettesToBoth()
		{
			MainForm form = TestForm.Show();
			try
			{
				Dundas.Charting.WinControl.Command menu = ToolbarUser.DropDown(form.Toolbar, "Select Palette");
				Assert.Equal(new[] { "Dundas", "Excel", "Pastel", "Earth Tones", "Berry", "Chocolate", "Fire", "Sea Green" },
					menu.SubCommands.Select(c => c.Text));
				// Index 6 is "Fire" in the list just asserted; the one pick changes both the
				// chart's palette and the grid's column header colour.
				menu.SubCommands[6].Execute(null, string.Empty);
				TestForm.Pump();
				Assert.Equal(Dundas.Charting.WinControl.ChartColorPalette.Fire, form.Chart.Palette);
				Assert.Equal(Color.FromArgb(0xb2, 0x22, 0x22).ToArgb(), form.Grid.ColumnsHeaderStyle.BackColor.ToArgb());
				Assert.Empty(TestForm.UnhandledErrors);
			}
			finally
			{
				form.Close();
			}
		}

		[Fact]
		public void EveryStyleHoldsTheButtonsAndPaintsWithoutErrors()
		{
			MainForm form = TestForm.Show();
			try
			{
				foreach (OlapToolbarStyle style in Enum.GetValues(typeof(OlapToolbarStyle)))
				{
					// The styles are applied one after another on the same form, so each is tested
					// after the previous style, not from a fresh form.
					form.Toolbar.ToolbarStyle = style;
					form.Toolbar.Refresh();
					TestForm.Pump();
					Control dock = TestForm.Field<Control>(form.Toolbar, "coolBarDock");
					// The dock must lie inside the toolbar's client area and be at least 22 pixels
					// high; the style and bounds go into the message so a failure names its style.
					Assert.True(form.Toolbar.ClientRectangle.Contains(dock.Bounds) && dock.Height >= 22, style + " " + dock.Bounds);
					// Changing the style must neither drop nor add items: 24 after each style.
					Assert.Equal(24, ToolbarUser.Items(form.Toolbar).Count);
				}
				Assert.Empty(TestForm.UnhandledErrors);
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
			MainForm form = TestForm.Show();
			try
			{
				OlapManager manager = form.Manager;
				// The new report is filled by the next calls: regions on the series axis, the
				// Sales measure on the category axis.
				ToolbarUser.Click(form.Toolbar, "New Report");
				manager.AddAxisDimensionDescriptor(DataAxisType.SeriesAxis, new DimensionDescriptor("Geography", "Region"));
				DimensionDescriptor measures = new DimensionDescriptor(OlapManager.MeasuresName);
				measures.Members.Add("Sales", "[Measures].[Sales]");
				manager.AddAxisDimensionDescriptor(DataAxisType.CategoryAxis, measures);
				// Rename Report opens RenameReportDlg modally; the answer types into its only
				// TextBox and presses the accept button.
				TestForm.AnswerDialog<RenameReportDlg>(dialog =>
				{
					dialog.Controls.OfType<TextBox>().Single().Text = "Sales by region";
					dialog.AcceptButton.PerformClick();
				}, () => ToolbarUser.Click(form.Toolbar, "Rename Report"));
				TestForm.Pump();

				ListView list = ToolbarUser.List(form.ReportList);
				ComboBox combo = ToolbarUser.Combo(form.Toolbar);
				string[] names = { "Sales by category", "Sales by region" };
				Assert.Equal(names, list.Items.Cast<ListViewItem>().Select(i => i.Text));
				Assert.Equal(names, combo.Items.Cast<object>().Select(r => r.ToString()));
				Assert.Equal("Sales by region", manager.CurrentOlapReport.Name);
				// The new report is second in both the list and the combo and is selected in both.
				Assert.Equal(new[] { 1, 1 }, new[] { list.SelectedIndices[0], combo.SelectedIndex });
				// Each entry is the row's captions and the first column's formatted cell, totals
				// left out: "North 28,700" is North's Sales.
				Assert.Equal(new[] { "North 28,700", "South 31,900" }, TestForm.RowCaptionsWithValues(manager));

				// Picked in the combo, the first report shows its sales by category (the 2023 column) and the list follows.
				combo.SelectedIndex = 0;
				TestForm.Pump();
				Assert.Equal(new[] { "Accessories 2,700", "Bikes 25,000", "Clothing 4,200" }, TestForm.RowCaptionsWithValues(manager));
				Assert.Equal(0, list.SelectedIndices[0]);

				// Picked in the list, the second again; the combo follows.
				list.Items[1].Selected = true;
				TestForm.Pump();
				Assert.Equal(new[] { "North 28,700", "South 31,900" }, TestForm.RowCaptionsWithValues(manager));
				Assert.Equal(1, combo.SelectedIndex);

				// Renamed in the list (its rename button opens the label for editing; the user types and presses Enter).
				TestForm.Field<Button>(form.ReportList, "buttonRenameReport").PerformClick();
				// The in-place editor is a private TextBox inside the ListView's private
				// item_control, reached through two field lookups.
				TextBox editor = TestForm.Field<TextBox>(TestForm.Field<object>(list, "item_control"), "edit_text_box");
				editor.Text = "Regions";
				// OnKeyDown with Return is called directly to commit the typed label as pressing
				// Enter does.
				TestForm.CallMethod(editor, "OnKeyDown", new KeyEventArgs(Keys.Return));
				TestForm.Pump();
				names[1] = "Regions";
				Assert.Equal(names, list.Items.Cast<ListViewItem>().Select(i => i.Text));
				Assert.Equal(names, combo.Items.Cast<object>().Select(r => r.ToString()));
				Assert.Equal(new[] { 1, 1 }, new[] { list.SelectedIndices[0], combo.SelectedIndex });
				Assert.Empty(TestForm.UnhandledErrors);
			}
			finally
			{
				form.Close();
			}
		}

		[Fact]
		public void ReportsSavedToAFileAndLoadedBackKeepTheirNamesAndAxes()
		{
			MainForm form = TestForm.Show();
			// A new GUID name in the temp folder keeps test runs from sharing or overwriting one
			// file.
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
			try
			{
				OlapManager manager = form.Manager;
				// Saves the single report through the toolbar's saveFileDialog1.
				ToolbarUser.AnswerFileDialog(form.Toolbar, "saveFileDialog1", file, () => ToolbarUser.Click(form.Toolbar, "Save Reports"));
				TestForm.Pump();

				// Changed after saving: the axes swapped, the name changed.
				manager.PivotData();
				manager.CurrentOlapReport.Name = "Changed";
				ToolbarUser.AnswerFileDialog(form.Toolbar, "openFileDialog1", file, () => ToolbarUser.Click(form.Toolbar, "Load Reports"));
				TestForm.Pump();

				// The saved report comes back beside the changed one, and is shown.
				Assert.Equal(new[] { "Changed", "Sales by category" }, manager.OlapReports.Select(r => r.Name));
				// The loaded report keeps the saved axes, while the changed one shows them swapped
				// by PivotData.
				Assert.Equal("Date.Year, Measures / Product.Category / ", ToolbarUser.Axes(manager.OlapReports[1]));
				Assert.Equal("Product.Category / Date.Year, Measures / ", ToolbarUser.Axes(manager.OlapReports[0]));
				// Selecting the loaded report in the list makes it current, so its data is what
				// GetCurrentData returns.
				ToolbarUser.List(form.ReportList).Items[1].Selected = true;
				TestForm.Pump();
				Assert.Equal(new[] { "Accessories 2,700", "Bikes 25,000", "Clothing 4,200" }, TestForm.RowCaptionsWithValues(manager));

				// Loaded and merged in the report list: the report of that name is replaced, the others stay.
				manager.PivotData();
				// The current report, index 1, was pivoted again; loading through the list's own
				// dialog replaces it by name, so its saved axes come back while "Changed" stays.
				ToolbarUser.AnswerFileDialog(form.ReportList, "loadFileDialog", file, () => TestForm.Field<Button>(form.ReportList, "buttonLoadReport").PerformClick());
				TestForm.Pump();
				Assert.Equal(new[] { "Changed", "Sales by category" }, manager.OlapReports.Select(r => r.Name));
				Assert.Equal("Date.Year, Measures / Product.Category / ", ToolbarUser.Axes(manager.OlapReports[1]));
				Assert.Empty(TestForm.UnhandledErrors);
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
			MainForm form = TestForm.Show();
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
			try
			{
				string only = "OLAP Reports: The report 'Sales by category' is the only report and cannot be deleted.";
				Assert.Equal(only, ToolbarUser.AnswerMessage(DialogResult.OK, () => ToolbarUser.Click(form.Toolbar, "Delete Report")));
				Assert.Equal(only, ToolbarUser.AnswerMessage(DialogResult.OK, () => TestForm.Field<Button>(form.ReportList, "buttonRemoveReport").PerformClick()));

				// Well-formed XML without the reports' layout, so both load paths show their error
				// box instead of loading.
				File.WriteAllText(file, "<Settings><Item/></Settings>");
				Assert.StartsWith("Error: Unable to load OLAP Reports from the file specified: ", ToolbarUser.AnswerMessage(DialogResult.OK,
					() => ToolbarUser.AnswerFileDialog(form.Toolbar, "openFileDialog1", file, () => ToolbarUser.Click(form.Toolbar, "Load Reports"))));
				// The list's loader shows its own error text, stating that the report list is
				// unchanged.
				Assert.StartsWith("Error: Error while loading report. No changes made to report list.", ToolbarUser.AnswerMessage(DialogResult.OK,
					() => ToolbarUser.AnswerFileDialog(form.ReportList, "loadFileDialog", file, () => TestForm.Field<Button>(form.ReportList, "buttonLoadReport").PerformClick())));

				TestForm.Pump();
				// After both failed loads the single report remains, with its name and axes as
				// before.
				Assert.Equal("Sales by category", form.Manager.OlapReports.Single().Name);
				Assert.Equal("Date.Year, Measures / Product.Category / ", ToolbarUser.Axes(form.Manager.CurrentOlapReport));
				Assert.Empty(TestForm.UnhandledErrors);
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
			MainForm form = TestForm.Show();
			try
			{
				OlapManager manager = form.Manager;
				// Pivots the current report so that Revert has a change to undo.
				manager.PivotData();
				ToolbarUser.Click(form.Toolbar, "Revert Report");
				// Revert brings back the axes the report started with: Date.Year and Measures on
				// the first axis.
				Assert.Equal("Date.Year, Measures / Product.Category / ", ToolbarUser.Axes(manager.CurrentOlapReport));
				Assert.Equal(new[] { "Accessories 2,700", "Bikes 25,000", "Clothing 4,200" }, TestForm.RowCaptionsWithValues(manager));

				// A second report from the list's add button; deleting the first (toolbar, confirmed) shows the second.
				TestForm.Field<Button>(form.ReportList, "buttonAddReport").PerformClick();
				TestForm.Pump();
				Assert.Equal("Report 2", manager.CurrentOlapReport.Name);
				// Selects the first report again so that Delete Report acts on it, not on the new
				// Report 2.
				ToolbarUser.Combo(form.Toolbar).SelectedIndex = 0;
				// Answering Yes confirms the deletion question that Delete Report asks when more
				// than one report exists.
				string message = ToolbarUser.AnswerMessage(DialogResult.Yes, () => ToolbarUser.Click(form.Toolbar, "Delete Report"));
				TestForm.Pump();
				Assert.Equal("OLAP Reports: Do you want to delete the report 'Sales by category'?", message);
				Assert.Equal("Report 2", manager.OlapReports.Single().Name);
				// Assert.Same checks that the current report is the remaining report object
				// itself.
				Assert.Same(manager.OlapReports[0], manager.CurrentOlapReport);
				Assert.Equal(new[] { "Report 2" }, ToolbarUser.List(form.ReportList).Items.Cast<ListViewItem>().Select(i => i.Text));
				Assert.Empty(TestForm.UnhandledErrors);
			}
			finally
			{
				form.Close();
			}
		}
	}
}
