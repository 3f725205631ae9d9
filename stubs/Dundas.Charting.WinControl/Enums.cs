// Stand-in for the outside charting library (Dundas.Charting.WinControl): enumerations, the serialization
// attribute and the palette colours. Written from the callers only; no real rendering.
using System;
using System.Drawing;

namespace Dundas.Charting.WinControl
{
	/// <summary>Chart commands. Built-in commands are named after their value; the CommandID of a built-in is 1000 + value.</summary>
	public enum ChartCommandType
	{
		Custom,
		SaveImage, Copy, Print, PrintPreview, QuickPrint, Properties, InsertAnnotation, ToggleLegend, Tooltip,
		Separator, VerticalSeparator2, ChartType, SeriesYAxisType, ShadowIntensity, LineTension, SeriesMarkersStyle,
		SeriesMarkerSize, SeriesLine, SeriesShadowIntensity, SeriesFillColor, SeriesBorder, BarLabelStyle,
		GridTickMarksAppearance, PieLabelStyle, BubbleSize, ZOrdering, PieDrawingStyle, BarDrawingStyle, DoughnutRadius,
		CalcFitRowsLines, AutoFitColumns, FitOnePage, FitToRow, SeriesContext,
		Palette, Colors, SimpleGradient, AdvancedGradient, Monochrome, Grayscale, AdvancedEmboss, EmbossLight, EmbossDark,
		EmbossDarkZero, TissueButton, Tissue, Hatched, Flat,
		SelectChartType, SelectChartTypeColumn, SelectChartTypeBar, SelectChartTypeLine, SelectChartTypeSpline,
		SelectChartTypeArea, SelectChartTypePoint, SelectChartTypeStackedColumn, SelectChartTypeStackedBar,
		SelectChartTypeStackedArea, SelectChartTypePie, SelectChartTypeDoughnut, SelectChartTypeFunnel, SelectChartTypePyramid,
		SelectPalette, SelectPalette_Dundas, SelectPalette_Excel, SelectPalette_Pastel, SelectPalette_EarthTones,
		SelectPalette_Berry, SelectPalette_Chocolate, SelectPalette_Fire, SelectPalette_SeaGreen
	}

	/// <summary>Colour palettes; each value but None has a SelectPalette_&lt;name&gt; command.</summary>
	public enum ChartColorPalette { None, Dundas, Excel, Pastel, EarthTones, Berry, Chocolate, Fire, SeaGreen }

	[Flags]
	public enum ContextElementType { NoElement = 1, ChartArea = 2, PlottingArea = 4, Series = 8, DataPoint = 16, AxisLabels = 32, AxisTitle = 64 }

	public enum ChartElementType
	{
		Nothing, PlottingArea, DataPoint, AxisLabels, AxisLabelImage, LegendArea, LegendItem, ScrollBarLargeDecrement,
		ScrollBarLargeIncrement, ScrollBarSmallDecrement, ScrollBarSmallIncrement, ScrollBarThumbTracker, ScrollBarZoomReset
	}

	public enum ToggleStyle { None, CheckBox, RadioButton }
	public enum CommandPopupStyle { Menu, Popup }
	public enum AxisName { X, Y, X2, Y2 }
	public enum AxisType { Primary, Secondary }

	[Flags]
	public enum LabelsAutoFitStyle { None = 0, DecreaseFont = 1, LabelsAngleStep90 = 2, WordWrap = 4 }

	public enum IntervalAutoMode { FixedCount, VariableCount }
	public enum ScrollBarButtonStyle { None, SmallScroll }
	public enum LabelMark { None, Box }
	public enum Docking { Top, Right, Bottom, Left }
	public enum DateTimeIntervalType { Auto }
	public enum GradientType { None }
	public enum ChartHatchStyle { None }
	public enum ChartDashStyle { NotSet, Solid, Dash, Dot }
	public enum MarkerStyle { None, Square, Diamond }
	public enum BarDrawingStyle { Default, Cylinder }
	public enum PieDrawingStyle { Default, Concave }
	public enum BorderSkinStyle { None, Emboss, Raised, Sunken, FrameThin1, FrameThin2, FrameThin3, FrameThin4, FrameThin5, FrameThin6 }
	public enum ChartImageFormat { Bmp, Png, Jpeg }
	public enum SerializationVisibility { Hidden, Attribute }

	/// <summary>Marks how a property is serialized; nothing reads it here.</summary>
	[AttributeUsage(AttributeTargets.All)]
	public sealed class SerializationVisibilityAttribute : Attribute
	{
		public SerializationVisibilityAttribute(SerializationVisibility visibility)
		{
		}
	}
}

namespace Dundas.Charting.WinControl.Utilities
{
	/// <summary>Colours of the palettes; never empty.</summary>
	public static class ChartPaletteColors
	{
		static readonly int[][] colors =
		{
			new int[] { 0x4169E1, 0xFF8C00, 0x2E8B57, 0xDC143C, 0x9370DB, 0xDAA520, 0x20B2AA, 0xC71585 },
			new int[] { 0x9999FF, 0x993366, 0xFFFFCC, 0xCCFFFF, 0x660066, 0xFF8080, 0x0066CC, 0xCCCCFF },
			new int[] { 0x87CEEB, 0xFFB6C1, 0x98FB98, 0xF0E68C, 0xDDA0DD, 0xFFDAB9, 0xAFEEEE, 0xD3D3D3 },
			new int[] { 0x8B4513, 0x6B8E23, 0xCD853F, 0x556B2F, 0xD2B48C, 0xA0522D, 0xBDB76B, 0x8FBC8F },
			new int[] { 0x8A2BE2, 0xBA55D3, 0x4169E1, 0xC71585, 0x0000FF, 0x9932CC, 0xDA70D6, 0x7B68EE },
			new int[] { 0xA0522D, 0xD2691E, 0x8B0000, 0xCD853F, 0xA52A2A, 0xF4A460, 0x8B4513, 0xC04000 },
			new int[] { 0xFFD700, 0xFF0000, 0xFF1493, 0xDC143C, 0xFF8C00, 0xFF00FF, 0xFFFF00, 0xFF4500 },
			new int[] { 0x2E8B57, 0x66CDAA, 0x4682B4, 0x008B8B, 0x5F9EA0, 0x3CB371, 0x48D1CC, 0xB0C4DE }
		};

		/// <summary>Returns the colours of a palette (None gives those of Dundas).</summary>
		public static Color[] GetPaletteColors(ChartColorPalette palette)
		{
			int[] values = colors[Math.Max(0, (int)palette - 1) % colors.Length];
			Color[] result = new Color[values.Length];
			for (int i = 0; i < values.Length; i++)
			{
				result[i] = Color.FromArgb(unchecked((int)0xFF000000) | values[i]);
			}
			return result;
		}
	}
}
