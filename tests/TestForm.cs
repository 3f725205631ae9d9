using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Dundas.Olap.Data;
using Dundas.Olap.Manager;
using OlapExample;
using Timer = System.Windows.Forms.Timer;

// Windows Forms and GDI+ are used from one thread at a time: the test classes run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Dundas.Olap.WinUIControls.Tests
{
	/// <summary>
	/// The example's form, started on the sample data as the example program starts it, and the helpers that drive
	/// the controls as a user does.
	/// </summary>
	internal static class TestForm
	{
		/// <summary>
		/// Exceptions thrown by event handlers while messages ran, and dialogs the watchdog had to close. (Without a
		/// ThreadException handler Mono would show such an exception in a modal dialog that no test closes.)
		/// </summary>
		internal static readonly List<Exception> UnhandledErrors = new List<Exception>();

		static TestForm()
		{
			// Registered once for the run; each Show clears the list.
			Application.ThreadException += (sender, e) => UnhandledErrors.Add(e.Exception);
		}

		internal static MainForm Show()
		{
			// Each test sees only the errors raised during its own run.
			UnhandledErrors.Clear();
			// sales.csv must sit beside the test assembly.
			MainForm form = new MainForm(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sales.csv"));
			// The watchdog: a modal dialog still open after 30 s is one no test answers; it is cancelled, so the test ends.
			Form dialog = null;
			int ticks = 0;
			Timer watchdog = new Timer();
			watchdog.Interval = 500;
			watchdog.Tick += delegate
			{
				// The last modal form in OpenForms is taken to be the topmost dialog.
				Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
				// Counts consecutive ticks on the same dialog and restarts when the top changes:
				// 60 × 500 ms = 30 s.
				ticks = top == dialog ? ticks + 1 : 0;
				dialog = top;
				if (dialog != null && ticks >= 60)
				{
					UnhandledErrors.Add(new TimeoutException("Dialog left open: " + dialog.Text));
					dialog.DialogResult = DialogResult.Cancel;
				}
			};
			watchdog.Start();
			// Disposed with the form, so a closed form's watchdog does not tick into later tests.
			form.Disposed += delegate { watchdog.Dispose(); };
			form.Show();
			// Lets the form lay out and paint before the test reads it.
			Application.DoEvents();
			return form;
		}

		/// <summary>Lets the queued messages (paints, timers) run for a while.</summary>
		internal static void Pump()
		{
			// 15 × 20 ms, about 300 ms in all.
			for (int i = 0; i < 15; i++)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
		}

		static FieldInfo FindField(object owner, string name)
		{
			// GetField with NonPublic does not return private fields declared in base classes,
			// hence the walk up the hierarchy.
			for (Type type = owner.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
				if (field != null)
					return field;
			}
			throw new MissingFieldException(owner.GetType().Name, name);
		}

		/// <summary>A private field of an object, declared in its class or a base class.</summary>
		internal static T Field<T>(object owner, string name)
		{
			return (T)FindField(owner, name).GetValue(owner);
		}

		internal static void SetField(object owner, string name, object value)
		{
			FindField(owner, name).SetValue(owner, value);
		}

		/// <summary>Calls a non-public method of an object (e.g. a control's OnMouseDown), picked by name and number of arguments.</summary>
		internal static void CallMethod(object owner, string name, params object[] arguments)
		{
			for (Type type = owner.GetType(); type != null; type = type.BaseType)
			{
				// DeclaredOnly per type, so the most derived declaration is found first; overloads
				// are told apart by argument count only.
				MethodInfo method = type.GetMethods(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == arguments.Length);
				if (method != null)
				{
					// Invoke wraps a thrown exception in TargetInvocationException, which
					// OpenGridMenu relies on.
					method.Invoke(owner, arguments);
					return;
				}
			}
			throw new MissingMethodException(owner.GetType().Name, name);
		}

		/// <summary>
		/// The mouse as the user works it: a handler of the control (OnMouseDown, OnMouseUp, OnMouseMove, OnMouseClick)
		/// called at a client point, then the queued messages let run.
		/// </summary>
		internal static void Mouse(Control control, string handler, Point at, MouseButtons button = MouseButtons.Left)
		{
			CallMethod(control, handler, new MouseEventArgs(button, 1, at.X, at.Y, 0));
			Application.DoEvents();
		}

		/// <summary>A left click: the button pressed and let go at a client point.</summary>
		internal static void Click(Control control, Point at)
		{
			Mouse(control, "OnMouseDown", at);
			Mouse(control, "OnMouseUp", at);
		}

		/// <summary>
		/// Drags an object (what the drag source hands to DoDragDrop) over a control to a client point and drops it there,
		/// as the mouse does. Returns the effect the control chose while the object was over it.
		/// </summary>
		internal static DragDropEffects Drop(Control target, object payload, Point client)
		{
			Point screen = target.PointToScreen(client);
			// No keys pressed; every effect is allowed and none is chosen until the control picks
			// one.
			DragEventArgs e = new DragEventArgs(new DataObject(payload), 0, screen.X, screen.Y, DragDropEffects.All, DragDropEffects.None);
			IDropTarget dropTarget = target;
			dropTarget.OnDragEnter(e);
			dropTarget.OnDragOver(e);
			// Read before the drop, since drop handlers may change it.
			DragDropEffects effect = e.Effect;
			dropTarget.OnDragDrop(e);
			Application.DoEvents();
			return effect;
		}

		class MenuShown : Exception { }

		/// <summary>
		/// Right-clicks the grid view at a point as the user does; the grid fills its context menu on Popup, and the menu
		/// is stopped there, before its loop waits for the user (so that no test can hang in it). Returns the menu.
		/// </summary>
		internal static ContextMenu OpenGridMenu(OlapGrid grid, Point at)
		{
			ContextMenu menu = Field<ContextMenu>(grid, "contextMenu");
			// Throwing from Popup unwinds out of the grid's click handler before the menu's loop
			// starts.
			EventHandler popup = delegate { throw new MenuShown(); };
			menu.Popup += popup;
			try
			{
				CallMethod(grid.GetGridView(), "OnMouseClick", new MouseEventArgs(MouseButtons.Right, 1, at.X, at.Y, 0));
			}
			catch (TargetInvocationException e) when (e.InnerException is MenuShown)
			{
				return menu;
			}
			finally
			{
				// Removed either way, so later popups of this menu run normally.
				menu.Popup -= popup;
			}
			// Reached only if the click returned without a Popup.
			throw new InvalidOperationException("The grid showed no context menu at " + at);
		}

		/// <summary>
		/// Runs open, which brings up a modal dialog of type T (the first that which picks, if given), and answers the
		/// dialog from a timer once it is up. An answer that fails cancels the dialog; the failure is thrown when open
		/// returns, and so is a dialog that never came. (A dialog left open is closed by the watchdog of Show.)
		/// </summary>
		internal static void AnswerDialog<T>(Action<T> answer, Action open, Func<T, bool> which = null) where T : Form
		{
			Exception error = null;
			bool answered = false;
			using (Timer timer = new Timer())
			{
				timer.Interval = 50;
				timer.Tick += delegate
				{
					// Visible, so a dialog created but not yet shown is not answered.
					T dialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Modal && f.Visible && (which == null || which(f)));
					if (dialog == null)
						return;
					// Stopped before answering, so a tick during the answer cannot answer a second
					// time.
					timer.Stop();
					answered = true;
					try { answer(dialog); }
					catch (Exception e) { error = e; dialog.DialogResult = DialogResult.Cancel; }
				};
				timer.Start();
				// open blocks in the dialog's modal loop, where the timer keeps ticking.
				open();
			}
			if (error != null)
				throw new Exception("Answering the " + typeof(T).Name + " failed", error);
			if (!answered)
				throw new Exception("No " + typeof(T).Name + " came up");
		}

		/// <summary>Runs a command of a toolbar drop-down (chart type, palette, appearance, orientation) as the user picks it.</summary>
		internal static void ExecuteCommand(OlapToolbarCommand dropDown, string commandId)
		{
			dropDown.Commands.Cast<ICommand>().Single(c => c.CommandID == commandId).Execute("");
			Application.DoEvents();
		}

		/// <summary>The member captions of each tuple on an axis of the current cell set (0 columns, 1 rows), totals left out.</summary>
		internal static string[] TupleCaptions(OlapManager manager, int axis)
		{
			return manager.GetCurrentData().Axes[axis].TupleSet.Cast<Dundas.Olap.Data.Tuple>()
				.Where(t => !t.Members.Any(m => m.IsTopLevelMember))
				.Select(t => string.Join(" ", t.Members.Select(m => m.Caption))).ToArray();
		}

		/// <summary>"captions value" for each row of the current cell set (totals left out), the value shown in the first column.</summary>
		internal static string[] RowCaptionsWithValues(OlapManager manager)
		{
			CellSet cellSet = manager.GetCurrentData();
			return cellSet.Axes[1].TupleSet.Cast<Dundas.Olap.Data.Tuple>().Where(t => !t.Members.Any(m => m.IsTopLevelMember))
				.Select(t => string.Join(" ", t.Members.Select(m => m.Caption)) + " " + cellSet.GetCell(new[] { 0, t.OrdinalPosition }).FormattedValue).ToArray();
		}

		/// <summary>The shown text of the grid's data cells, a row at a time, the cells apart by spaces.</summary>
		internal static string[] GridCellTexts(OlapGrid grid)
		{
			return grid.GetGridView().Rows.Cast<DataGridViewRow>()
				.Select(r => string.Join(" ", r.Cells.Cast<DataGridViewCell>().Select(c => c.FormattedValue))).ToArray();
		}
	}
}
