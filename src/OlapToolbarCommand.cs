namespace Dundas.Olap.WinUIControls
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;

	using Dundas.Olap.Manager;

	/// <summary>
	/// A command (button) shown in the OLAP toolbar.
	/// </summary>
	public class OlapToolbarCommand : ICommand
	{
		/// <summary>
		/// Represents the method that handles the Execute event.
		/// </summary>
		public delegate void ExecuteEventHandler(object sender, CommandExecuteEventArgs args);

		/// <summary>
		/// Arguments of the Execute event.
		/// </summary>
		public class CommandExecuteEventArgs : EventArgs
		{
			private OlapToolbarCommand _command;

			internal CommandExecuteEventArgs(OlapToolbarCommand command)
			{
				this._command = command;
			}

			/// <summary>
			/// Gets the ID of the executed command.
			/// </summary>
			public string CommandName
			{
				// CommandID is implemented explicitly, hence the cast.
				get { return ((ICommand)this._command).CommandID; }
			}

			/// <summary>
			/// Gets the executed command.
			/// </summary>
			public OlapToolbarCommand Command
			{
				get { return this._command; }
			}
		}

		/// <summary>
		/// Occurs when the command is executed.
		/// </summary>
		public event ExecuteEventHandler Execute;

		private Action<string> _callback;
		private string _id;
		private Image _image;
		private string _text;
		private string _description;
		private object _parent;
		private OlapToolbarCommandCollection _commands;
		private bool _toggled;
		private ToolbarMenuStyle _popupStyle = ToolbarMenuStyle.PopupMenu;
		/// <summary>
		/// Starts empty rather than null, so Parameters is non-null until set otherwise.
		/// </summary>
		private string _parameters = string.Empty;
		private int _itemOrderIndex;

		/// <summary>
		/// Creates a command that calls back when executed.
		/// </summary>
		/// <param name="callback">Called with the UI parameters on execution; may be null.</param>
		/// <param name="id">Command ID; IDs starting with "SPACER" make separators.</param>
		/// <param name="image">Button image.</param>
		/// <param name="text">Display text.</param>
		/// <param name="description">Tooltip text.</param>
		public OlapToolbarCommand(Action<string> callback, string id, Image image, string text, string description)
			: this(id, image, text, description)
		{
			this._callback = callback;
		}

		/// <summary>
		/// Creates a command that raises the Execute event when executed.
		/// </summary>
		/// <param name="id">Command ID; IDs starting with "SPACER" make separators.</param>
		/// <param name="image">Button image.</param>
		/// <param name="text">Display text.</param>
		/// <param name="description">Tooltip text.</param>
		public OlapToolbarCommand(string id, Image image, string text, string description)
		{
			this._id = id;
			this._image = image;
			this._text = text;
			this._description = description;
		}

		/// <summary>
		/// Gets or sets the parent: the toolbar client or the command this command belongs to.
		/// </summary>
		public object Parent
		{
			get { return this._parent; }
			set { this._parent = value; }
		}

		/// <summary>
		/// Gets the sub-commands, shown in the drop-down of the button.
		/// </summary>
		public OlapToolbarCommandCollection Commands
		{
			get
			{
				if (this._commands == null)
				{
					// Created on first access with this command as its parent, so commands without
					// sub-commands keep no collection.
					this._commands = new OlapToolbarCommandCollection(this);
				}
				return this._commands;
			}
		}

		/// <summary>
		/// Gets or sets whether the button is shown pressed.
		/// </summary>
		public bool Toggled
		{
			get { return this._toggled; }
			set { this._toggled = value; }
		}

		/// <summary>
		/// Gets or sets the style of the drop-down menu.
		/// </summary>
		public ToolbarMenuStyle PopupStyle
		{
			get { return this._popupStyle; }
			set { this._popupStyle = value; }
		}

		/// <summary>
		/// Gets or sets the parameters passed on execution.
		/// </summary>
		public string Parameters
		{
			get { return this._parameters; }
			set { this._parameters = value; }
		}

		/// <summary>
		/// Gets or sets the position among the commands of the client; 0 keeps the order of adding.
		/// </summary>
		public int ItemOrderIndex
		{
			get { return this._itemOrderIndex; }
			set { this._itemOrderIndex = value; }
		}

		/// <summary>
		/// Copies the state of another command.
		/// </summary>
		/// <param name="command">Source command.</param>
		public void Assign(ICommand command)
		{
			// Copies display and state values only; the callback, parent, sub-commands and event
			// handlers of this command are kept. The source must not be null.
			this._id = command.CommandID;
			this._image = command.Image;
			this._text = command.DisplayText;
			this._description = command.Description;
			this._toggled = command.IsToggled;
			this._popupStyle = command.ToolbarMenuStyle;
			this._parameters = command.UIParameters;
			this._itemOrderIndex = command.ItemOrderIndex;
		}

		#region ICommand implementation

		string ICommand.CommandID
		{
			get { return this._id; }
		}

		bool ICommand.IsSeparator
		{
			// The ID must not be null, or this throws; any ID beginning with "SPACER"
			// (case-sensitive prefix) makes the command a separator.
			get { return this._id.StartsWith("SPACER"); }
		}

		bool ICommand.IsSpace
		{
			get { return false; }
		}

		IToolbarClient ICommand.Owner
		{
			get
			{
				ICommand parentCommand = this._parent as ICommand;
				// A sub-command takes the owner of its parent command, so the lookup climbs the
				// parents up to the toolbar client. If the parent is neither a command nor a
				// client, or is unset, the owner is null.
				return parentCommand != null ? parentCommand.Owner : this._parent as IToolbarClient;
			}
		}

		IEnumerable<ICommand> ICommand.Commands
		{
			get { return this.Commands; }
		}

		Image ICommand.Image
		{
			get { return this._image; }
		}

		string ICommand.DisplayText
		{
			get { return this._text; }
		}

		bool ICommand.IsVisible
		{
			get { return true; }
		}

		bool ICommand.IsEnabled
		{
			get { return true; }
		}

		string ICommand.Description
		{
			get { return this._description; }
		}

		bool ICommand.IsToggled
		{
			get { return this._toggled; }
		}

		ToolbarMenuStyle ICommand.ToolbarMenuStyle
		{
			get { return this._popupStyle; }
		}

		string ICommand.UIParameters
		{
			get { return this._parameters; }
		}

		int ICommand.GroupOrderBase
		{
			get
			{
				IToolbarClient owner = ((ICommand)this).Owner;
				// Without an owner the command falls back to group base 0.
				return owner != null ? owner.GroupOrderBase : 0;
			}
		}

		void ICommand.Execute(string uiParameters)
		{
			// The callback runs first, then the Execute event; a command may have both, either or
			// neither, and with neither executing does nothing.
			if (this._callback != null)
			{
				this._callback(uiParameters);
			}
			if (this.Execute != null)
			{
				// The event arguments do not carry uiParameters; only the callback receives them.
				this.Execute(this, new CommandExecuteEventArgs(this));
			}
		}

		#endregion
	}
}
