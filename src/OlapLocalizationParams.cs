using System.Collections;
using Dundas.Olap.Manager;
using Dundas.Olap.WinUIControls;

    /// <summary>
    /// Stores the localization parameters of the OLAP Windows Forms controls
    /// </summary>
    internal class OlapLocalizationParams : LocalizationParams
    {
        #region Public method

        /// <summary>
        /// Constructor.
        /// </summary>
        public OlapLocalizationParams()
        {
			// Create the list of the properties, which should be localized
			ArrayList axisBuilderHashlist = new ArrayList();

			// These are plain strings, so they must match AxisBuilder's property names exactly.
			axisBuilderHashlist.Add( "TileRowDimensionsText" );
            axisBuilderHashlist.Add( "TileColDimensionsText" );
            axisBuilderHashlist.Add( "TileFiltersText" );

			base.ClassPropertyHash.Add( typeof(AxisBuilder), axisBuilderHashlist );

			// Properties in the DimensionMembersEditor that should be localized
			ArrayList dimensionMembersEditorHashlist = new ArrayList();
			// DimensionMembersEditor is registered with an empty property list.
			base.ClassPropertyHash.Add( typeof(DimensionMembersEditor), dimensionMembersEditorHashlist );

			// List of the properties that should be localized
			ArrayList imageButtonHashlist = new ArrayList();

			// This is matched by name against ImageButton's property.
			imageButtonHashlist.Add( "ToolTipText" );
			
			base.ClassPropertyHash.Add( typeof(ImageButton), imageButtonHashlist );
			
			// Provide supported control classes
			base.ControlClassNames.Add( typeof(AxisBuilder) );
			base.ControlClassNames.Add( typeof(SortingAndFilteringEditor) );
			base.ControlClassNames.Add( typeof(DimensionMembersEditor) );

			// ImageButton is listed as a serializable type, in addition to having its own property
			// list.
			base.SerializableTypes.Add( typeof(ImageButton) );
            
            // Exclude some properties in the specific control classes
            ArrayList excludeImageButtonHashlist = new ArrayList();

            // ToolTipText is also listed here as excluded for ImageButton, although it is
            // registered above as a property to localize.
            excludeImageButtonHashlist.Add( "ToolTipText" );
            
            base.ExcludePropertyHash.Add( typeof(ImageButton), excludeImageButtonHashlist );

            // Exclude some properties in the specific control classes
            ArrayList excludeMemberTreeViewHashlist = new ArrayList();

            excludeMemberTreeViewHashlist.Add( "ToolTipText" );
            
            base.ExcludePropertyHash.Add( typeof(MemberTreeView), excludeMemberTreeViewHashlist );

            // Exclude AxisPager from extracting properties
            base.ExcludeTypes.Add( typeof(AxisPager) );
        }
        #endregion
    }
