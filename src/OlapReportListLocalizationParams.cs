namespace Dundas.Olap.WinUIControls
{
	using System.Collections;
	using Dundas.Olap.Manager;

	/// <summary>
	/// The localization parameters for the report list.
	/// </summary>
	public class OlapReportListLocalizationParams : LocalizationParams
	{
		#region *** Constructor ***

		/// <summary>
		/// Parameter constructor.
		/// </summary>
		public OlapReportListLocalizationParams()
		{
			//Add control classes to the list
			ControlClassNames.Add( typeof( OlapReportList ) );

			//Excluded properties for control classes
			ArrayList excludeProperties = new ArrayList();
			// Property names are stored in shifted form and restored by StringDecoder.Decode, so
			// edit them only in that form.
			excludeProperties.Add( StringDecoder.Decode( "ᒽᓎᓡᓝ" ) );
			excludeProperties.Add( StringDecoder.Decode( "ᒲᓝᓎᓖᓜ" ) );
			ExcludePropertyHash.Add( typeof( System.Windows.Forms.ListView ), excludeProperties );

			ArrayList reportListProperties = new ArrayList(); // name of classes to have their properites exposed
			reportListProperties.Add( StringDecoder.Decode( "ᒭᓎᓕᓎᓝᓎᒶᓎᓜᓜᓊᓐᓎ" ) );
			// Keyed by the control type, so these names apply to OlapReportList itself, not to its
			// ListView base.
			ClassPropertyHash.Add( typeof( OlapReportList ), reportListProperties );
		}

		#endregion
	}
}
