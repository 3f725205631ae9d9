using System.Windows.Forms;

	/// <summary>
	/// Helper methods for removing child controls safely.
	/// </summary>
	internal class ControlHelper
	{
		/// <summary>
		/// Removes all child controls of the control.
		/// The focus is moved to a hidden text box first.
		/// </summary>
		/// <param name="control">Control to clear</param>
		public static void ClearControls(Control control)
		{
			// A null control is ignored, so callers need not check before clearing.
			if( control == null )
			{
				return;
			}

			TextBox focusBox = null;
			// Without a parent form, no focus handling is done and the children are cleared
			// directly.
			Form form = control.FindForm();
			if( form != null )
			{
				// Move the focus away from the controls being removed
				focusBox = new TextBox();
				focusBox.Visible = false;
				form.Controls.Add( focusBox );
				// The hidden box takes the focus so that none of the children being cleared still
				// holds it while it is removed.
				form.ActiveControl = focusBox;
			}

			control.Controls.Clear();

			if( focusBox != null )
			{
				// Disposing the temporary box also takes it back out of the form's controls.
				focusBox.Dispose();
			}
		}

		/// <summary>
		/// Removes a child control from the control.
		/// The focus is moved to a hidden text box first.
		/// </summary>
		/// <param name="control">Parent control</param>
		/// <param name="child">Child control to remove</param>
		public static void RemoveControl(Control control, Control child)
		{
			// Either argument being null makes this a no-op.
			if( control == null || child == null )
			{
				return;
			}

			TextBox focusBox = null;
			Form form = control.FindForm();
			if( form != null )
			{
				// Move the focus away from the control being removed
				focusBox = new TextBox();
				focusBox.Visible = false;
				form.Controls.Add( focusBox );
				// The hidden box takes the focus so that the child being removed does not still
				// hold it while it is removed.
				form.ActiveControl = focusBox;
			}

			control.Controls.Remove( child );

			if( focusBox != null )
			{
				// Disposing the temporary box also takes it back out of the form's controls.
				focusBox.Dispose();
			}
		}
	}
