// Stands in for the outside Dundas.Olap.Manager library (written from its callers).
using System.Collections.Generic;
using System.Drawing;

namespace Dundas.Olap.Manager
{
	public enum ToolbarMenuStyle { Menu, PopupMenu }

	/// <summary>A control or settings object that offers toolbar commands.</summary>
	public interface IToolbarClient
	{
		string ToolbarClientID { get; }
		IEnumerable<ICommand> Commands { get; }
		int GroupOrderBase { get; }
		bool IsChanged { get; set; }
	}

	/// <summary>A toolbar that shows the commands of the provider's clients.</summary>
	public interface IToolbarControl
	{
		ITollbarClientProvider ToolbarClientProvider { get; }
		void Invalidate();
	}

	public interface ITollbarClientProvider
	{
		IEnumerable<IToolbarClient> ToolbarClients { get; }
	}

	public interface ICommand
	{
		string CommandID { get; }
		bool IsSeparator { get; }
		bool IsSpace { get; }
		IToolbarClient Owner { get; }
		IEnumerable<ICommand> Commands { get; }
		Image Image { get; }
		string DisplayText { get; }
		bool IsVisible { get; }
		bool IsEnabled { get; }
		string Description { get; }
		bool IsToggled { get; }
		ToolbarMenuStyle ToolbarMenuStyle { get; }
		string UIParameters { get; }
		int ItemOrderIndex { get; }
		int GroupOrderBase { get; }
		void Execute(string uiParameters);
	}
}
