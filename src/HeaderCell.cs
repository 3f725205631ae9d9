namespace Dundas.Olap.WinUIControls
{
	/// <summary>
	/// The "Total" header cell of a parent item.
	/// </summary>
	internal class HeaderCell : HeaderItem
	{
		public HeaderCell(string caption, HeaderState state)
			: base(caption, state)
		{
		}

		/// <summary>
		/// Always Total, so Measure sizes its caption with the totals font.
		/// </summary>
		public override HeaderItemType GetItemType()
		{
			return HeaderItemType.Total;
		}
	}
}
