namespace Dundas.Olap.WinUIControls
{
	using System.Collections.Generic;
	using System.Collections.ObjectModel;

	using Dundas.Olap.Manager;

	/// <summary>
	/// Collection of OLAP toolbar commands.
	/// </summary>
	public class OlapToolbarCommandCollection : Collection<OlapToolbarCommand>
	{
		private object _owner;

		/// <summary>
		/// Public constructor.
		/// </summary>
		/// <param name="owner">Toolbar client or command that owns the commands; it becomes the parent of added commands that have none.</param>
		public OlapToolbarCommandCollection(object owner)
		{
			this._owner = owner;
		}

		/// <summary>
		/// Inserts a command; null (a command the source does not offer) is skipped.
		/// </summary>
		protected override void InsertItem(int index, OlapToolbarCommand item)
		{
			// Add and Insert both go through InsertItem, so a null is dropped here and the count
			// and indexes stay as they were.
			if (item == null)
			{
				return;
			}
			// A command that already has a parent keeps it, so adding it here does not take it
			// over from another owner.
			if (item.Parent == null)
			{
				item.Parent = this._owner;
			}
			base.InsertItem(index, item);
		}

		/// <summary>
		/// Returns the commands as a list of ICommand.
		/// </summary>
		/// <returns>New list of the commands.</returns>
		public List<ICommand> ToGenericList()
		{
			// A new list each call, so changing it leaves the collection as it is.
			return new List<ICommand>(this);
		}
	}
}
