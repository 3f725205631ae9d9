// Stand-in for the outside charting library (Dundas.Charting.WinControl): the chart template serializer.
// Written from the callers only; a plain XML form of the state the callers restore; no real rendering.
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Xml;

namespace Dundas.Charting.WinControl
{
	/// <summary>
	/// Saves and loads a chart template as XML: palette, chart areas, series (without points, with their custom
	/// attributes), legends and titles. Load replaces those collections. The content filters are kept but not applied.
	/// </summary>
	public class ChartSerializer
	{
		private Chart chart;

		internal ChartSerializer(Chart chart)
		{
			this.chart = chart;
		}

		public string SerializableContent { get; set; }
		public string NonSerializableContent { get; set; }

		public void Save(TextWriter writer)
		{
			XmlDocument document = new XmlDocument();
			XmlElement root = Add(document, "Chart", "Palette", this.chart.Palette.ToString());
			foreach (ChartArea area in this.chart.ChartAreas)
			{
				// Only the area's name and 3D flag are written, so a loaded template recreates
				// areas with default axes and colours. The library's serializer also keeps an
				// area's appearance properties.
				Add(root, "ChartArea", "Name", area.Name, "Enable3D", area.Area3DStyle.Enable3D.ToString());
			}
			foreach (Series s in this.chart.Series)
			{
				XmlElement e = Add(root, "Series", "Name", s.Name, "ChartType", s.ChartType, "ChartArea", s.ChartArea,
					"YAxisType", s.YAxisType.ToString(), "ShowInLegend", s.ShowInLegend.ToString());
				foreach (string key in s.attributes.Keys)
				{
					Add(e, "Attribute", "Name", key, "Value", s.attributes[key]);
				}
			}
			foreach (Legend legend in this.chart.Legends)
			{
				Add(root, "Legend", "Name", legend.Name, "Enabled", legend.Enabled.ToString());
			}
			foreach (Title t in this.chart.Titles)
			{
				Add(root, "Title", "Name", t.Name, "Text", t.Text, "Visible", t.Visible.ToString(), "Docking", t.Docking.ToString(),
					"DockToChartArea", t.DockToChartArea, "DockInsideChartArea", t.DockInsideChartArea.ToString(),
					"Font", TypeDescriptor.GetConverter(typeof(Font)).ConvertToInvariantString(t.Font));
			}
			document.Save(writer);
		}

		public void Load(TextReader reader)
		{
			XmlDocument document = new XmlDocument();
			document.Load(reader);
			XmlElement root = document.DocumentElement;
			this.chart.Palette = (ChartColorPalette)Enum.Parse(typeof(ChartColorPalette), root.GetAttribute("Palette"));
			this.chart.ChartAreas.Clear();
			this.chart.Series.Clear();
			this.chart.Legends.Clear();
			this.chart.Titles.Clear();
			foreach (XmlElement e in root.SelectNodes("*"))
			{
				if (e.Name == "ChartArea")
				{
					this.chart.ChartAreas.Add(e.GetAttribute("Name")).Area3DStyle.Enable3D = bool.Parse(e.GetAttribute("Enable3D"));
				}
				else if (e.Name == "Series")
				{
					Series s = new Series();
					s.Name = e.GetAttribute("Name");
					s.ChartType = e.GetAttribute("ChartType");
					s.ChartArea = e.GetAttribute("ChartArea");
					s.YAxisType = (AxisType)Enum.Parse(typeof(AxisType), e.GetAttribute("YAxisType"));
					s.ShowInLegend = bool.Parse(e.GetAttribute("ShowInLegend"));
					foreach (XmlElement a in e.SelectNodes("*"))
					{
						s[a.GetAttribute("Name")] = a.GetAttribute("Value");
					}
					this.chart.Series.Add(s);
				}
				else if (e.Name == "Legend")
				{
					Legend legend = new Legend();
					legend.Name = e.GetAttribute("Name");
					legend.Enabled = bool.Parse(e.GetAttribute("Enabled"));
					this.chart.Legends.Add(legend);
				}
				else if (e.Name == "Title")
				{
					Title t = this.chart.Titles.Add(e.GetAttribute("Text"), (Docking)Enum.Parse(typeof(Docking), e.GetAttribute("Docking")));
					t.Name = e.GetAttribute("Name");
					t.Visible = bool.Parse(e.GetAttribute("Visible"));
					t.DockToChartArea = e.GetAttribute("DockToChartArea");
					t.DockInsideChartArea = bool.Parse(e.GetAttribute("DockInsideChartArea"));
					t.Font = (Font)TypeDescriptor.GetConverter(typeof(Font)).ConvertFromInvariantString(e.GetAttribute("Font"));
				}
			}
			Command toggleLegend = this.chart.UI.Commands.FindCommand(ChartCommandType.ToggleLegend);
			toggleLegend.Toggled = this.chart.Legend.Enabled;
			this.chart.Invalidate();
		}

		private static XmlElement Add(XmlNode parent, string name, params string[] attributes)
		{
			XmlElement e = (parent.OwnerDocument ?? (XmlDocument)parent).CreateElement(name);
			for (int i = 0; i < attributes.Length; i += 2)
			{
				e.SetAttribute(attributes[i], attributes[i + 1]);
			}
			parent.AppendChild(e);
			return e;
		}
	}
}
