namespace Dundas.Olap.WinUIControls
{
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Windows.Forms;

	using Dundas.Olap.Manager;

	/// <summary>
	/// Toolbar settings of a control: the commands it shows in the OLAP toolbar and their place.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class OlapToolbarSettings : IToolbarClient
	{
		private IToolbarClient _owner;
		private OlapToolbarCommandCollection _commands;
		private ToolbarSeparatorPlacement _separatorPlacement = ToolbarSeparatorPlacement.None;
		private int _groupPriority;
		private bool _isChanged;
		private OlapToolbarCommand _separatorBefore;
		private OlapToolbarCommand _separatorAfter;

		/// <summary>
		/// Public constructor.
		/// </summary>
		/// <param name="owner">Control whose commands these are.</param>
		public OlapToolbarSettings(IToolbarClient owner)
		{
			this._owner = owner;
			this._commands = new OlapToolbarCommandCollection(owner);
			// The separators are made once and returned on every read of Commands, so the toolbar
			// sees the same instances each time. They never enter the collection, so their parent
			// is set by hand.
			this._separatorBefore = new OlapToolbarCommand("SPACER_Before", null, "", "");
			this._separatorBefore.Parent = owner;
			this._separatorAfter = new OlapToolbarCommand("SPACER_After", null, "", "");
			this._separatorAfter.Parent = owner;
			// This virtual call runs before a derived constructor body, so an override must not
			// depend on fields that body sets.
			this._groupPriority = this.GetDefaultOrderBase();
		}

		/// <summary>
		/// Gets the control whose commands these are.
		/// </summary>
		protected IToolbarClient Owner
		{
			get { return this._owner; }
		}

		/// <summary>
		/// Gets or sets the order of this control's commands among the toolbar groups (lower comes first).
		/// </summary>
		[Description("Gets or sets the order of the commands among the toolbar groups.")]
		public int GroupPriority
		{
			get { return this._groupPriority; }
			set { this._groupPriority = value; }
		}

		/// <summary>
		/// Gets or sets where separators are placed around the commands.
		/// </summary>
		[DefaultValue(ToolbarSeparatorPlacement.None)]
		[Description("Gets or sets the separator placement used in the toolbar.")]
		public virtual ToolbarSeparatorPlacement SeparatorPlacement
		{
			get { return this._separatorPlacement; }
			set { this._separatorPlacement = value; }
		}

		/// <summary>
		/// Gets the custom commands, shown after the embedded ones.
		/// </summary>
		[Browsable(false)]
		public OlapToolbarCommandCollection Commands
		{
			get { return this._commands; }
		}

		/// <summary>
		/// Marks the commands as changed, so that the toolbar shows them anew.
		/// </summary>
		public void Invalidate()
		{
			// This only sets the flag; the toolbar may reset it through IToolbarClient.IsChanged.
			this._isChanged = true;
		}

		/// <summary>
		/// Gets the commands built into the control.
		/// </summary>
		/// <returns>List of embedded commands.</returns>
		protected virtual IList<ICommand> GetEmbededCommands()
		{
			return new ICommand[0];
		}

		/// <summary>
		/// Base for default order.
		/// </summary>
		/// <returns>Default order base value.</returns>
		protected virtual int GetDefaultOrderBase()
		{
			return 0;
		}

		#region IToolbarClient implementation

		string IToolbarClient.ToolbarClientID
		{
			get
			{
				Control control = this._owner as Control;
				// Falls back to the owner's type name when it is not a Control or has no name, so
				// two unnamed controls of one type get the same ID.
				return control != null && control.Name.Length > 0 ? control.Name : this._owner.GetType().Name;
			}
		}

		IEnumerable<ICommand> IToolbarClient.Commands
		{
			get
			{
				// Embedded commands come first, then the custom ones.
				List<ICommand> list = new List<ICommand>(this.GetEmbededCommands());
				list.AddRange(this._commands.ToGenericList());
				// Separators are added only around at least one command, so an empty list stays
				// empty. With Both and two commands the result holds four entries.
				if (list.Count > 0)
				{
					if (this.SeparatorPlacement == ToolbarSeparatorPlacement.Before || this.SeparatorPlacement == ToolbarSeparatorPlacement.Both)
					{
						list.Insert(0, this._separatorBefore);
					}
					if (this.SeparatorPlacement == ToolbarSeparatorPlacement.After || this.SeparatorPlacement == ToolbarSeparatorPlacement.Both)
					{
						list.Add(this._separatorAfter);
					}
				}
				return list;
			}
		}

		int IToolbarClient.GroupOrderBase
		{
			get { return this.GroupPriority; }
		}

		bool IToolbarClient.IsChanged
		{
			get { return this._isChanged; }
			set { this._isChanged = value; }
		}

		#endregion
	}
}
