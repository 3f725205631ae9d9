using System.Collections;

//
// The cool bars of a slot in drawing order, the last one drawn on top
//

internal sealed class DrawingOrderList : CollectionBase
{
	/// <summary>
	/// Duplicates are not checked, so one bar can be listed twice.
	/// </summary>
	public int Add(CoolBar item)
	{
		return this.List.Add(item);
	}

	public void Remove(CoolBar item)
	{
		this.List.Remove(item);
	}

	public int IndexOf(CoolBar item)
	{
		return this.List.IndexOf(item);
	}
}
