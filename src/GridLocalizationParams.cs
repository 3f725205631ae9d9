namespace Dundas.Olap.WinUIControls
{
	using System.Collections;
	using Dundas.Olap.Manager;

	/// <summary>
	/// The localization parameters for the grid.
	/// </summary>
	internal class GridLocalizationParams : LocalizationParams
	{
		/// <summary>
		/// Parameter constructor.
		/// </summary>
		public GridLocalizationParams()
		{
			//Add control classes to the list
			ControlClassNames.Add( typeof( OlapGrid ) );

			//Excluded properties of the inner grid
			ArrayList excludeProperties = new ArrayList();
			excludeProperties.Add( "Text" );
			ExcludePropertyHash.Add( typeof( System.Windows.Forms.DataGridView ), excludeProperties );

			//Texts of the grid; the context menu texts travel through Items
			ArrayList gridProperties = new ArrayList();
			gridProperties.Add( "TitleText" );
			gridProperties.Add( "EmptyCellValue" );
			gridProperties.Add( "ErrorTooltipText" );
			ClassPropertyHash.Add( typeof( OlapGrid ), gridProperties );
		}
	}
}
