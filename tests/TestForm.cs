using System;
using System.IO;
using System.Windows.Forms;
using OlapExample;

// Windows Forms and GDI+ are used from one thread at a time: the test classes run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Dundas.Olap.WinUIControls.Tests
{
	/// <summary>
	/// The example's form, started on the sample data as the example program starts it.
	/// </summary>
	internal static class TestForm
	{
		internal static MainForm Show()
		{
			MainForm form = new MainForm(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sales.csv"));
			form.Show();
			Application.DoEvents();
			return form;
		}
	}
}
