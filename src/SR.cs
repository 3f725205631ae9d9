/// <summary>
/// Texts of exception messages, parameter names, toolbar buttons and button tooltips.
/// </summary>
internal static class SR
{
	internal const string DescriptionToolBarIconPrint = "Print";
	internal const string DescriptionToolBarIconPrintText = "Print";
	internal const string DescriptionToolBarIconPrintPreview = "Print Preview";
	internal const string DescriptionToolBarIconPrintPreviewText = "Print Preview";

	/// <summary>
	/// Returns the text stored under the name.
	/// </summary>
	internal static string GetString(string name)
	{
		switch (name)
		{
			case "ErrorMenuItemOrganizer":
				return "The menu item is not attached to this menu organizer.";
			case "ParamMenuItem":
				return "menu";
			case "ParamImageIndex":
				return "index";
			case "ParamNewImageIndex":
				return "The image index is outside the image list.";
			case "SortingPropertiesLocalized":
				return "Sorting Properties";
			case "AdvancedFilteringLocalized":
				return "Advanced Filtering";
		}
		return name;
	}
}
