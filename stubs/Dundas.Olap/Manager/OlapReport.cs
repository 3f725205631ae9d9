// Stands in for the outside Dundas.Olap.Manager library (written from its callers).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using Dundas.Olap.Data;

namespace Dundas.Olap.Manager
{
	/// <summary>A named view: columns, rows and slicer descriptors, drilled-down tuples and the controls' saved state.</summary>
	public class OlapReport
	{
		AxisDescriptor[] axisDescriptors = { new AxisDescriptor(), new AxisDescriptor(), new AxisDescriptor() };
		internal OlapReport original;

		public string Name { get; set; }
		public bool ReadOnly { get; set; }
		public string ChartTemplate { get; set; }
		/// <summary>Columns, rows, slicer (indexed by DataAxisType).</summary>
		public AxisDescriptor[] AxisDescriptors { get { return axisDescriptors; } }
		public AxisDescriptor AxisDescriptorSlicer { get { return axisDescriptors[2]; } }
		/// <summary>Tuple.ToUniqueString() of the drilled-down tuples.</summary>
		public List<string> ExpandedTuples { get; private set; }
		public Dictionary<string, string> ControlStateBag { get; private set; }

		public OlapReport()
		{
			Name = ChartTemplate = string.Empty;
			ExpandedTuples = new List<string>();
			ControlStateBag = new Dictionary<string, string>();
		}

		public OlapReport Clone()
		{
			OlapReport r = new OlapReport();
			r.Name = Name;
			r.ChartTemplate = ChartTemplate;
			r.CopyDataFrom(this);
			foreach (KeyValuePair<string, string> pair in ControlStateBag)
			{
				r.ControlStateBag.Add(pair.Key, pair.Value);
			}
			return r;
		}

		public override string ToString() { return Name; }

		// Axes and expanded tuples (what RevertToOriginalReport restores).
		internal void CopyDataFrom(OlapReport source)
		{
			for (int i = 0; i < 3; i++)
			{
				axisDescriptors[i] = source.axisDescriptors[i].Clone();
			}
			ExpandedTuples.Clear();
			ExpandedTuples.AddRange(source.ExpandedTuples);
		}

		internal XmlElement ToXml(XmlDocument doc)
		{
			XmlElement report = doc.CreateElement("OlapReport");
			report.SetAttribute("Name", Name);
			report.SetAttribute("ReadOnly", ReadOnly ? "true" : "false");
			foreach (AxisDescriptor axis in axisDescriptors)
			{
				XmlElement axisElement = Append(report, "Axis", null);
				WriteProperties(Append(axisElement, "SortingAndFiltering", null), axis.SortingAndFiltering);
				foreach (DimensionDescriptor d in axis.Dimensions)
				{
					XmlElement dim = Append(axisElement, "Dimension", null);
					WriteProperties(dim, d);
					foreach (DimensionMemberDescriptor m in d.Members)
					{
						XmlElement member = Append(dim, "Member", null);
						member.SetAttribute("Name", m.MemberName);
						member.SetAttribute("UniqueName", m.MemberUniqueName);
					}
					foreach (string parent in d.ParentList)
					{
						Append(dim, "Parent", parent);
					}
				}
			}
			foreach (string tuple in ExpandedTuples)
			{
				Append(report, "ExpandedTuple", tuple);
			}
			foreach (KeyValuePair<string, string> pair in ControlStateBag)
			{
				Append(report, "ControlState", pair.Value).SetAttribute("Key", pair.Key);
			}
			Append(report, "ChartTemplate", ChartTemplate);
			return report;
		}

		internal static OlapReport FromXml(XmlElement report)
		{
			if (report.Name != "OlapReport" || !report.HasAttribute("Name"))
			{
				throw new XmlException("Element OlapReport with a Name expected.");
			}
			OlapReport r = new OlapReport();
			r.Name = report.GetAttribute("Name");
			r.ReadOnly = report.GetAttribute("ReadOnly") == "true";
			int axisIndex = 0;
			foreach (XmlElement e in report.ChildNodes.OfType<XmlElement>())
			{
				switch (e.Name)
				{
					case "Axis":
						if (axisIndex > 2)
						{
							throw new XmlException("More than three axes.");
						}
						AxisDescriptor axis = r.axisDescriptors[axisIndex++];
						foreach (XmlElement dim in e.ChildNodes.OfType<XmlElement>())
						{
							if (dim.Name == "SortingAndFiltering")
							{
								ReadProperties(dim, axis.SortingAndFiltering);
								continue;
							}
							DimensionDescriptor d = new DimensionDescriptor();
							ReadProperties(dim, d);
							foreach (XmlElement child in dim.ChildNodes.OfType<XmlElement>())
							{
								if (child.Name == "Member")
								{
									d.Members.Add(child.GetAttribute("Name"), child.GetAttribute("UniqueName"));
								}
								else if (child.Name == "Parent")
								{
									d.ParentList.Add(child.InnerText);
								}
							}
							axis.Dimensions.Add(d);
						}
						break;
					case "ExpandedTuple":
						r.ExpandedTuples.Add(e.InnerText);
						break;
					case "ControlState":
						r.ControlStateBag[e.GetAttribute("Key")] = e.InnerText;
						break;
					case "ChartTemplate":
						r.ChartTemplate = e.InnerText;
						break;
				}
			}
			return r;
		}

		static XmlElement Append(XmlElement parent, string name, string text)
		{
			XmlElement e = parent.OwnerDocument.CreateElement(name);
			if (text != null)
			{
				e.InnerText = text;
			}
			parent.AppendChild(e);
			return e;
		}

		// Public read/write properties of simple types, as attributes.
		static IEnumerable<PropertyInfo> SimpleProperties(object o)
		{
			foreach (PropertyInfo p in o.GetType().GetProperties())
			{
				Type t = p.PropertyType;
				if (p.CanRead && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0
					&& (t == typeof(string) || t == typeof(bool) || t == typeof(int) || t == typeof(double) || t.IsEnum))
				{
					yield return p;
				}
			}
		}

		static void WriteProperties(XmlElement e, object o)
		{
			foreach (PropertyInfo p in SimpleProperties(o))
			{
				object v = p.GetValue(o, null);
				e.SetAttribute(p.Name, v is double ? ((double)v).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(v, CultureInfo.InvariantCulture));
			}
		}

		static void ReadProperties(XmlElement e, object o)
		{
			foreach (PropertyInfo p in SimpleProperties(o))
			{
				if (e.HasAttribute(p.Name))
				{
					string s = e.GetAttribute(p.Name);
					p.SetValue(o, p.PropertyType.IsEnum ? Enum.Parse(p.PropertyType, s) : Convert.ChangeType(s, p.PropertyType, CultureInfo.InvariantCulture), null);
				}
			}
		}
	}

	/// <summary>The manager's reports; every change raises OlapManager.OlapReportsChanged.</summary>
	public class OlapReportCollection : Collection<OlapReport>
	{
		OlapManager manager;
		internal bool suspend;

		internal OlapReportCollection(OlapManager manager) { this.manager = manager; }

		protected override void InsertItem(int index, OlapReport item)
		{
			// A report added without a name (a new one) gets the first free "Report N".
			for (int n = Count + 1; string.IsNullOrEmpty(item.Name); n++)
			{
				item.Name = this.Any(r => r.Name == "Report " + n) ? null : "Report " + n;
			}
			if (item.original == null)
			{
				item.original = item.Clone();
			}
			base.InsertItem(index, item);
			Changed();
		}

		protected override void SetItem(int index, OlapReport item)
		{
			if (item.original == null)
			{
				item.original = item.Clone();
			}
			base.SetItem(index, item);
			Changed();
		}

		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);
			Changed();
		}

		void Changed()
		{
			if (!suspend)
			{
				manager.OnOlapReportsChanged();
			}
		}
	}

	public class ReportEventArgs : EventArgs
	{
		public ReportEventArgs(OlapReport report) { Report = report; }
		public OlapReport Report { get; private set; }
	}

	public class DataAxisDimensionsChangedEventArgs : EventArgs
	{
		public DataAxisDimensionsChangedEventArgs(DataAxisType axisType) { AxisType = axisType; }
		public DataAxisType AxisType { get; private set; }
	}
}
