// Stands in for the outside Dundas.Olap.Manager library (written from its callers).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using Dundas.Olap.Data;
using Tuple = Dundas.Olap.Data.Tuple;

namespace Dundas.Olap.Manager
{
	/// <summary>
	/// Joins the controls to a data provider and the current report. Connect: set DataProvider (raises DataSchemaChanged,
	/// CurrentCubeChanged, DataAxisDimensionsChanged for each axis, CellSetChanged), add reports to OlapReports, then
	/// SetCurrentOlapReport (raises CurrentOlapReportUpdate for the old report, CurrentOlapReportChanged,
	/// DataAxisDimensionsChanged for each axis, CellSetChanged). Axis edits and drills reload by themselves.
	/// </summary>
	public class OlapManager : IDisposable, ITollbarClientProvider
	{
		public const string KpisName = "KPIs";
		public const string MeasuresName = "Measures";
		/// <summary>Keywords replaced by ReplaceLocalizationKeywords (axis name, report name) and GetDataTitle(label) (data title).</summary>
		public const string DataAxisTypePlaceholder = "{DataAxisType}";
		public const string ReportNamePlaceholder = "{ReportName}";
		public const string DataTitlePlaceholder = "{DataTitle}";

		public delegate void CellSetChangedEventHandler(object sender, EventArgs e);
		public delegate void DataSchemaChangedEventHandler(object sender, EventArgs e);
		public delegate void CurrentCubeChangedEventHandler(object sender, EventArgs e);
		public delegate void DataAxisDimensionsChangedEventHandler(object sender, DataAxisDimensionsChangedEventArgs e);
		public delegate void OlapReportsChangedEventHandler(object sender, EventArgs e);
		public delegate void CurrentOlapReportChangedEventHandler(object sender, ReportEventArgs e);
		public delegate void CurrentOlapReportUpdateEventHandler(object sender, ReportEventArgs e);

		public event CellSetChangedEventHandler CellSetChanged;
		public event DataSchemaChangedEventHandler DataSchemaChanged;
		public event CurrentCubeChangedEventHandler CurrentCubeChanged;
		public event DataAxisDimensionsChangedEventHandler DataAxisDimensionsChanged;
		public event OlapReportsChangedEventHandler OlapReportsChanged;
		public event CurrentOlapReportChangedEventHandler CurrentOlapReportChanged;
		public event CurrentOlapReportUpdateEventHandler CurrentOlapReportUpdate;

		InMemoryDataProvider dataProvider;
		CellSet cellSet;
		OlapReport currentReport = new OlapReport();
		List<IToolbarClient> toolbarClients = new List<IToolbarClient>();
		List<IToolbarControl> toolbarControls = new List<IToolbarControl>();
		System.Windows.Forms.Timer toolbarWatch;
		List<KpiImage> kpiImages = new List<KpiImage>();

		class KpiImage
		{
			public string Type, Graphic, File;
			public decimal From, To;
		}

		public OlapManager()
		{
			OlapReports = new OlapReportCollection(this);
			LocalizationManager = new LocalizationManager();
			CubeBrowserSettings = new CubeBrowserSettings();
			Messages = new Messages();
			LocalizableStrings = new LocalizableStrings();
			CellSetPaging = new CellSetPaging();
			AllowRemoveMeasures = true;
		}

		public InMemoryDataProvider DataProvider
		{
			get { return dataProvider; }
			set
			{
				dataProvider = value;
				cellSet = null;
				if (DataSchemaChanged != null) DataSchemaChanged(this, EventArgs.Empty);
				if (CurrentCubeChanged != null) CurrentCubeChanged(this, EventArgs.Empty);
				ReloadAllAxes();
			}
		}

		public string CurrentCubeName { get { return dataProvider != null ? dataProvider.CubeName : string.Empty; } }
		public bool IsConnected { get { return dataProvider != null; } }
		public bool NonEmptyCellsOnly { get; set; }
		public bool ShouldDrillUpAllMembers { get; set; }
		public bool AllowRemoveMeasures { get; set; }
		public OlapReport CurrentOlapReport { get { return currentReport; } }
		/// <summary>When set, new reports are clones of it.</summary>
		public OlapReport NewOlapReportTemplate { get; set; }
		public OlapReportCollection OlapReports { get; private set; }
		public LocalizationManager LocalizationManager { get; private set; }
		public CubeBrowserSettings CubeBrowserSettings { get; private set; }
		public Messages Messages { get; private set; }
		public LocalizableStrings LocalizableStrings { get; private set; }
		public CellSetPaging CellSetPaging { get; private set; }

		public IEnumerable<IToolbarClient> ToolbarClients { get { return toolbarClients.AsReadOnly(); } }

		// Only the short-lived managers that read report files are disposed; they hold nothing.
		public void Dispose()
		{
		}

		// ****************************************************************
		// Data and schema
		// ****************************************************************

		public CubeDataSchema GetDataSchema()
		{
			return dataProvider != null ? dataProvider.GetDataSchema(CurrentCubeName) : null;
		}

		public AxisDescriptor GetAxisDescriptor(DataAxisType axis)
		{
			return currentReport.AxisDescriptors[(int)axis];
		}

		public CellSet GetCurrentData() { return cellSet; }

		/// <summary>Computes the cell set of the current report (a query error goes to OnErrorDetected and leaves no data) and raises CellSetChanged.</summary>
		public void LoadData()
		{
			cellSet = null;
			if (dataProvider != null)
			{
				AxisDescriptorCollection axes = new AxisDescriptorCollection();
				axes.Add(currentReport.AxisDescriptors[0]);
				axes.Add(currentReport.AxisDescriptors[1]);
				try
				{
					cellSet = dataProvider.ExecuteCellSet(CurrentCubeName, GetDataSchema(), NonEmptyCellsOnly, axes, currentReport.AxisDescriptors[2], true, currentReport.ExpandedTuples);
				}
				catch (Exception e)
				{
					OnErrorDetected(e);
				}
			}
			CellSetPaging.CellSetSize.CategoricalCellSetCount = cellSet != null && cellSet.Axes.Count > 0 ? cellSet.Axes[0].TupleSet.Count : 0;
			CellSetPaging.CellSetSize.SeriesCellSetCount = cellSet != null && cellSet.Axes.Count > 1 ? cellSet.Axes[1].TupleSet.Count : 0;
			if (cellSet != null && cellSet.Axes.Count == 2 && CellSetPaging.PageSize > 0)
			{
				cellSet = GetPage(cellSet);
			}
			if (CellSetChanged != null) CellSetChanged(this, EventArgs.Empty);
		}

		// The cell set cut to the current pages of both axes (page indexes are clamped).
		CellSet GetPage(CellSet full)
		{
			int size = CellSetPaging.PageSize;
			int[] start = new int[2], count = new int[2];
			CellSet page = new CellSet();
			for (int a = 0; a < 2; a++)
			{
				int total = full.Axes[a].TupleSet.Count, pages = Math.Max(1, (total + size - 1) / size);
				int index = Math.Max(0, Math.Min(a == 0 ? CellSetPaging.CategoricalPageIndex : CellSetPaging.SeriesPageIndex, pages - 1));
				if (a == 0) CellSetPaging.CategoricalPageIndex = index; else CellSetPaging.SeriesPageIndex = index;
				start[a] = index * size;
				count[a] = Math.Min(size, total - start[a]);
				Axis axis = new Axis();
				axis.Name = full.Axes[a].Name;
				for (int k = 0; k < count[a]; k++)
				{
					Tuple t = full.Axes[a].TupleSet[start[a] + k];
					t.OrdinalPosition = k;
					t.ParentAxis = axis;
					axis.TupleSet.Add(t);
				}
				page.Axes.Add(axis);
			}
			// An empty axis still has one cell position.
			page.cells = new Cell[Math.Max(count[0], Math.Min(1, full.cells.GetLength(0))), Math.Max(count[1], Math.Min(1, full.cells.GetLength(1)))];
			for (int i = 0; i < page.cells.GetLength(0); i++)
			{
				for (int j = 0; j < page.cells.GetLength(1); j++)
				{
					page.cells[i, j] = full.cells[start[0] + i, start[1] + j];
				}
			}
			return page;
		}

		public void UpdateMemberMetadata(CellSet cellSet)
		{
			if (dataProvider != null)
			{
				dataProvider.UpdateMemberMetadata(cellSet, currentReport.ExpandedTuples);
			}
		}

		public Hierarchy GetDimensionDescriptorHierarchy(DimensionDescriptor descriptor)
		{
			CubeDataSchema schema = GetDataSchema();
			if (schema == null)
			{
				return null;
			}
			Level level = descriptor.LevelName.Length > 0 ? schema.FindLevelByUniqueName(descriptor.LevelName) ?? schema.FindLevelByName(descriptor.LevelName) : null;
			if (level != null)
			{
				return level.ParentHierarchy;
			}
			Dimension dimension = FindDimension(schema, descriptor.DimensionName);
			return dimension != null ? dimension.GetDefaultHierarchy() : null;
		}

		public bool CanDrillDownMembers() { return true; }

		public bool IsMultipleSlicerMemberSelectionAllowed() { return true; }

		// ****************************************************************
		// Axis editing: each reloads and raises DataAxisDimensionsChanged
		// for the axes touched, then CellSetChanged.
		// ****************************************************************

		public void AddAxisDimensionDescriptor(DataAxisType axis, DimensionDescriptor descriptor)
		{
			AddAxisDimensionDescriptor(axis, descriptor, -1);
		}

		/// <summary>Inserts at index (-1: append). A descriptor of a dimension already on an axis is moved there;
		/// measures / KPIs given as a new descriptor are merged into the one in use.</summary>
		public void AddAxisDimensionDescriptor(DataAxisType axis, DimensionDescriptor descriptor, int index)
		{
			int target = (int)axis, oldAxis, oldIndex;
			DimensionDescriptor old = Find(descriptor, out oldAxis, out oldIndex);
			if ((object)old != null)
			{
				currentReport.AxisDescriptors[oldAxis].Dimensions.RemoveAt(oldIndex);
				if (oldAxis == target && index < 0)
				{
					index = oldIndex;
				}
				else if (oldAxis == target && index > oldIndex)
				{
					index--;
				}
				if (!ReferenceEquals(old, descriptor) && IsMeasuresOrKpis(descriptor))
				{
					foreach (DimensionMemberDescriptor m in descriptor.Members)
					{
						if (!old.Members.Contains(m))
						{
							old.Members.Add(m);
						}
					}
					descriptor = old;
				}
			}
			CubeDataSchema schema = GetDataSchema();
			if (descriptor.LevelName.Length == 0 && !descriptor.IsNamedSetUsed && target != 2 && !IsMeasuresOrKpis(descriptor) && schema != null)
			{
				Dimension dimension = FindDimension(schema, descriptor.DimensionName);
				Level level = dimension != null ? dimension.GetDefaultLevel() : null;
				if (level != null)
				{
					descriptor.LevelName = level.UniqueName.Length > 0 ? level.UniqueName : level.Name;
				}
			}
			DimensionDescriptorCollection list = currentReport.AxisDescriptors[target].Dimensions;
			list.Insert(index < 0 || index > list.Count ? list.Count : index, descriptor);
			if ((object)old != null && oldAxis != target)
			{
				OnDataAxisDimensionsChanged((DataAxisType)oldAxis);
			}
			OnDataAxisDimensionsChanged(axis);
			LoadData();
		}

		/// <summary>Replaces the descriptor of the same dimension (appends it to the axis if there is none).</summary>
		public void SetAxisDimensionDescriptor(DataAxisType axis, DimensionDescriptor descriptor)
		{
			int a, i;
			if ((object)Find(descriptor, out a, out i) != null)
			{
				currentReport.AxisDescriptors[a].Dimensions[i] = descriptor;
			}
			else
			{
				a = (int)axis;
				currentReport.AxisDescriptors[a].Dimensions.Add(descriptor);
			}
			if (ShouldDrillUpAllMembers)
			{
				CollapseAxis(a);
			}
			OnDataAxisDimensionsChanged((DataAxisType)a);
			LoadData();
		}

		/// <summary>Removes the descriptor (or the one of the same dimension) from whatever axis holds it.</summary>
		public void RemoveAxisDimensionDescriptor(DimensionDescriptor descriptor)
		{
			int a, i;
			if ((object)Find(descriptor, out a, out i) != null)
			{
				currentReport.AxisDescriptors[a].Dimensions.RemoveAt(i);
				OnDataAxisDimensionsChanged((DataAxisType)a);
				LoadData();
			}
		}

		public void OnDataAxisDimensionsChanged(DataAxisType axis)
		{
			if (DataAxisDimensionsChanged != null) DataAxisDimensionsChanged(this, new DataAxisDimensionsChangedEventArgs(axis));
		}

		/// <summary>Swaps columns and rows.</summary>
		public void PivotData()
		{
			AxisDescriptor[] axes = currentReport.AxisDescriptors;
			AxisDescriptor columns = axes[0];
			axes[0] = axes[1];
			axes[1] = columns;
			OnDataAxisDimensionsChanged(DataAxisType.DataAxisColumns);
			OnDataAxisDimensionsChanged(DataAxisType.DataAxisRows);
			LoadData();
		}

		// ****************************************************************
		// Member drill: ExpandedTuples holds Tuple.ToUniqueString() of the
		// drilled (partial) tuples; the last member is the one expanded.
		// ****************************************************************

		public void DrillDownMember(Tuple tuple)
		{
			string key = tuple.ToUniqueString();
			if (!currentReport.ExpandedTuples.Contains(key))
			{
				currentReport.ExpandedTuples.Add(key);
			}
			AfterDrill(tuple);
		}

		/// <summary>Collapses the tuple and everything expanded below it.</summary>
		public void DrillUpMember(Tuple tuple)
		{
			List<string> names = SplitTuple(tuple.ToUniqueString());
			CubeDataSchema schema = GetDataSchema();
			currentReport.ExpandedTuples.RemoveAll(delegate(string entry) { return IsAtOrBelow(SplitTuple(entry), names, schema); });
			AfterDrill(tuple);
		}

		public bool IsMemberDrilledDown(Tuple tuple)
		{
			return currentReport.ExpandedTuples.Contains(tuple.ToUniqueString());
		}

		public void DrillUpAllMembers(DataAxisType axis)
		{
			CollapseAxis((int)axis);
			OnDataAxisDimensionsChanged(axis);
			LoadData();
		}

		void AfterDrill(Tuple tuple)
		{
			CubeDataSchema schema = GetDataSchema();
			Dimension dimension = tuple.Members.Count > 0 && schema != null ? tuple.Members[0].GetDimension(schema) : null;
			for (int a = 0; a < 2 && dimension != null; a++)
			{
				foreach (DimensionDescriptor d in currentReport.AxisDescriptors[a].Dimensions)
				{
					if (IsDimension(d, dimension))
					{
						OnDataAxisDimensionsChanged((DataAxisType)a);
						dimension = null;
						break;
					}
				}
			}
			LoadData();
		}

		void CollapseAxis(int axis)
		{
			CubeDataSchema schema = GetDataSchema();
			if (schema == null)
			{
				return;
			}
			currentReport.ExpandedTuples.RemoveAll(delegate(string entry)
			{
				Member first = schema.FindMemberByUniqueName(SplitTuple(entry)[0], false);
				Dimension dimension = first != null ? first.GetDimension(schema) : null;
				return dimension != null && currentReport.AxisDescriptors[axis].Dimensions.Exists(delegate(DimensionDescriptor d) { return IsDimension(d, dimension); });
			});
		}

		// Member unique names of a Tuple.ToUniqueString() (comma-joined).
		static List<string> SplitTuple(string key)
		{
			string[] parts = key.Split(new string[] { "],[" }, StringSplitOptions.None);
			for (int i = 0; i < parts.Length; i++)
			{
				parts[i] = (i > 0 ? "[" : "") + parts[i] + (i < parts.Length - 1 ? "]" : "");
			}
			return new List<string>(parts);
		}

		// True when entry is the tuple itself, a descendant of its last member (same leading members), or a deeper tuple below one of those.
		static bool IsAtOrBelow(List<string> entry, List<string> tuple, CubeDataSchema schema)
		{
			int last = tuple.Count - 1;
			if (entry.Count < tuple.Count)
			{
				return false;
			}
			for (int k = 0; k < last; k++)
			{
				if (entry[k] != tuple[k])
				{
					return false;
				}
			}
			for (Member m = schema != null ? schema.FindMemberByUniqueName(entry[last], false) : null; m != null; m = m.ParentMember)
			{
				if (m.UniqueName == tuple[last])
				{
					return true;
				}
			}
			return entry[last] == tuple[last];
		}

		// ****************************************************************
		// Reports
		// ****************************************************************

		/// <summary>Raises CurrentOlapReportUpdate (old report), switches, raises CurrentOlapReportChanged,
		/// DataAxisDimensionsChanged for each axis and reloads.</summary>
		public void SetCurrentOlapReport(OlapReport report)
		{
			if (report == null)
			{
				return;
			}
			if (CurrentOlapReportUpdate != null) CurrentOlapReportUpdate(this, new ReportEventArgs(currentReport));
			currentReport = report;
			if (report.original == null)
			{
				report.original = report.Clone();
			}
			if (CurrentOlapReportChanged != null) CurrentOlapReportChanged(this, new ReportEventArgs(report));
			// the report lists show which report is current
			OnOlapReportsChanged();
			ReloadAllAxes();
		}

		/// <summary>Restores the axes and expanded tuples the current report had when it was added or loaded.</summary>
		public void RevertToOriginalReport()
		{
			if (currentReport.original != null)
			{
				currentReport.CopyDataFrom(currentReport.original);
				ReloadAllAxes();
			}
		}

		public void OnOlapReportsChanged()
		{
			if (OlapReportsChanged != null) OlapReportsChanged(this, EventArgs.Empty);
		}

		/// <summary>Writes all reports as XML (the current report first takes the controls' state through CurrentOlapReportUpdate).</summary>
		public void SaveReports(Stream stream)
		{
			if (CurrentOlapReportUpdate != null) CurrentOlapReportUpdate(this, new ReportEventArgs(currentReport));
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("OlapReports");
			doc.AppendChild(root);
			foreach (OlapReport report in OlapReports)
			{
				root.AppendChild(report.ToXml(doc));
			}
			doc.Save(stream);
		}

		/// <summary>Reads reports written by SaveReports and merges them: a report with the name of an existing one replaces it,
		/// others are appended. Throws (changing nothing) on input that is not a reports file or names dimensions the cube lacks.</summary>
		public void LoadReports(Stream stream)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(stream);
			if (doc.DocumentElement.Name != "OlapReports")
			{
				throw new XmlException("Not an OLAP reports file.");
			}
			CubeDataSchema schema = GetDataSchema();
			List<OlapReport> loaded = new List<OlapReport>();
			foreach (XmlNode node in doc.DocumentElement.ChildNodes)
			{
				if (node is XmlElement)
				{
					OlapReport report = OlapReport.FromXml((XmlElement)node);
					Validate(report, schema);
					loaded.Add(report);
				}
			}
			OlapReports.suspend = true;
			try
			{
				foreach (OlapReport report in loaded)
				{
					int i = 0;
					while (i < OlapReports.Count && OlapReports[i].Name != report.Name)
					{
						i++;
					}
					if (i < OlapReports.Count)
					{
						OlapReports[i] = report;
					}
					else
					{
						OlapReports.Add(report);
					}
				}
			}
			finally
			{
				OlapReports.suspend = false;
			}
			OnOlapReportsChanged();
		}

		static void Validate(OlapReport report, CubeDataSchema schema)
		{
			if (schema == null)
			{
				return;
			}
			foreach (AxisDescriptor axis in report.AxisDescriptors)
			{
				foreach (DimensionDescriptor d in axis.Dimensions)
				{
					if (d.IsNamedSetUsed ? schema.NamedSets.Find(s => s.Name == d.NamedSetName) == null
						: !IsMeasuresOrKpis(d) && FindDimension(schema, d.DimensionName) == null)
					{
						throw new InvalidDataException("The report '" + report.Name + "' uses '" + d.DimensionName + d.NamedSetName + "', which the cube does not have.");
					}
				}
			}
		}

		void ReloadAllAxes()
		{
			for (int a = 0; a < 3; a++)
			{
				OnDataAxisDimensionsChanged((DataAxisType)a);
			}
			LoadData();
		}

		// ****************************************************************
		// Toolbar clients. Toolbars (IToolbarControl) are kept apart: they are
		// told to rebuild (Invalidate) when the client list changes.
		// ****************************************************************

		public void RegisterToolbarClient(IToolbarClient client)
		{
			IToolbarControl toolbar = client as IToolbarControl;
			if (toolbar != null)
			{
				if (!toolbarControls.Contains(toolbar))
				{
					toolbarControls.Add(toolbar);
				}
				toolbar.Invalidate();
				if (toolbarWatch == null)
				{
					toolbarWatch = new System.Windows.Forms.Timer();
					toolbarWatch.Interval = 100;
					toolbarWatch.Tick += WatchToolbarClients;
					toolbarWatch.Start();
				}
			}
			else if (!toolbarClients.Contains(client))
			{
				toolbarClients.Add(client);
				InvalidateToolbars();
			}
		}

		public void UnRegisterToolbarClient(IToolbarClient client)
		{
			if (client is IToolbarControl)
			{
				toolbarControls.Remove((IToolbarControl)client);
				WatchToolbarClients(null, null);
			}
			else if (toolbarClients.Remove(client))
			{
				InvalidateToolbars();
			}
		}

		// Clients mark changed commands (a toggled state, say) with IsChanged; the toolbars then show them anew.
		// Watched while there is a toolbar.
		void WatchToolbarClients(object sender, EventArgs e)
		{
			if (toolbarControls.Count == 0 && toolbarWatch != null)
			{
				toolbarWatch.Dispose();
				toolbarWatch = null;
			}
			bool changed = false;
			foreach (IToolbarClient client in toolbarClients)
			{
				changed |= client.IsChanged;
				client.IsChanged = false;
			}
			if (changed)
			{
				InvalidateToolbars();
			}
		}

		void InvalidateToolbars()
		{
			foreach (IToolbarControl toolbar in toolbarControls.ToArray())
			{
				toolbar.Invalidate();
			}
		}

		// ****************************************************************
		// KPI images
		// ****************************************************************

		/// <summary>Registers the image file for a KPI value range (from/to in any order); re-registering a range replaces it.</summary>
		public void AddKpiImage(string type, string graphic, decimal from, decimal to, string file)
		{
			decimal low = Math.Min(from, to), high = Math.Max(from, to);
			KpiImage image = kpiImages.Find(k => k.Type == type && k.Graphic == graphic && k.From == low && k.To == high);
			if (image == null)
			{
				image = new KpiImage();
				image.Type = type;
				image.Graphic = graphic;
				image.From = low;
				image.To = high;
				kpiImages.Add(image);
			}
			image.File = file;
		}

		/// <summary>The file registered for the range holding value, or "".</summary>
		public string GetKpiImage(string type, string graphic, decimal value)
		{
			KpiImage image = kpiImages.Find(k => string.Equals(k.Type, type, StringComparison.OrdinalIgnoreCase)
				&& string.Equals(k.Graphic, graphic, StringComparison.OrdinalIgnoreCase) && k.From <= value && value <= k.To);
			return image != null ? image.File : string.Empty;
		}

		// ****************************************************************
		// Texts
		// ****************************************************************

		/// <summary>Measures in use, then slicer members after " - ", e.g. "Sales Amount - 2004".</summary>
		public string GetDataTitle()
		{
			CubeDataSchema schema = GetDataSchema();
			List<string> measures = new List<string>(), slicer = new List<string>();
			for (int a = 0; a < 2; a++)
			{
				foreach (DimensionDescriptor d in currentReport.AxisDescriptors[a].Dimensions)
				{
					if (Strip(d.DimensionName) == MeasuresName)
					{
						AddCaptions(measures, d, schema);
					}
				}
			}
			foreach (DimensionDescriptor d in currentReport.AxisDescriptors[2].Dimensions)
			{
				AddCaptions(Strip(d.DimensionName) == MeasuresName ? measures : slicer, d, schema);
			}
			string title = string.Join(", ", measures.ToArray());
			if (slicer.Count > 0)
			{
				title += (title.Length > 0 ? " - " : "") + string.Join(", ", slicer.ToArray());
			}
			return title;
		}

		/// <summary>The label with DataTitlePlaceholder and ReportNamePlaceholder replaced.</summary>
		public string GetDataTitle(string label)
		{
			return ReplaceLocalizationKeywords(label, currentReport).Replace(DataTitlePlaceholder, GetDataTitle());
		}

		static void AddCaptions(List<string> captions, DimensionDescriptor d, CubeDataSchema schema)
		{
			foreach (DimensionMemberDescriptor m in d.Members)
			{
				Member member = schema != null ? schema.FindMemberByUniqueName(m.MemberUniqueName, false) : null;
				captions.Add(member != null ? member.ToString() : m.MemberName);
			}
		}

		public string GetSortingText(DataAxisType axis)
		{
			MemberSortingAndFiltering sf = GetAxisDescriptor(axis).SortingAndFiltering;
			if (sf.SortOrder == MemberSortOrder.None)
			{
				return string.Empty;
			}
			return "Sorted " + Words(sf.SortOrder) + (sf.SortMeasure.Length > 0 ? " by " + sf.SortMeasure : "") + ".";
		}

		public string GetFilteringText(DataAxisType axis)
		{
			MemberSortingAndFiltering sf = GetAxisDescriptor(axis).SortingAndFiltering;
			if (sf.FilterCondition == FilterCondition.None || sf.FilterMeasure.Length == 0)
			{
				return string.Empty;
			}
			return "Filter: " + sf.FilterMeasure + " " + Words(sf.FilterCondition) + " " + sf.FilterValue
				+ ((int)sf.FilterCondition >= 7 ? " and " + sf.FilterValue2 : "") + ".";
		}

		public string GetFilteringTopBottomText(DataAxisType axis)
		{
			MemberSortingAndFiltering sf = GetAxisDescriptor(axis).SortingAndFiltering;
			if (sf.FilterTopBottomType == FilterTopBottomType.None || sf.FilterTopBottomMeasure.Length == 0)
			{
				return string.Empty;
			}
			return sf.FilterTopBottomType + " " + sf.FilterTopBottomValue + (sf.FilterTopBottomValueType == FilterTopBottomValueType.Percentage ? "%" : "")
				+ " by " + sf.FilterTopBottomMeasure + ".";
		}

		// "GreaterOrEqual" -> "greater or equal"
		static string Words(Enum value)
		{
			return Regex.Replace(value.ToString(), "(?<=[a-z])(?=[A-Z])", " ").ToLowerInvariant();
		}

		/// <summary>Replaces ReportNamePlaceholder by the report's name.</summary>
		public string ReplaceLocalizationKeywords(string text, OlapReport report)
		{
			return text.Replace(ReportNamePlaceholder, report != null ? report.Name : string.Empty);
		}

		/// <summary>Replaces DataAxisTypePlaceholder by the axis name ("Columns", "Rows", "Slicer") and ReportNamePlaceholder.</summary>
		public string ReplaceLocalizationKeywords(string text, DataAxisType axis)
		{
			string[] names = { "Columns", "Rows", "Slicer" };
			return ReplaceLocalizationKeywords(text, currentReport).Replace(DataAxisTypePlaceholder, names[(int)axis]);
		}

		/// <summary>Reports an error to the trace; never throws.</summary>
		public void OnErrorDetected(Exception error)
		{
			Trace.WriteLine(error);
		}

		// ****************************************************************
		// Helpers
		// ****************************************************************

		// The descriptor on an axis that is this one or names the same dimension / named set.
		DimensionDescriptor Find(DimensionDescriptor descriptor, out int axis, out int index)
		{
			for (int pass = 0; pass < 2; pass++)
			{
				for (axis = 0; axis < 3; axis++)
				{
					DimensionDescriptorCollection list = currentReport.AxisDescriptors[axis].Dimensions;
					for (index = 0; index < list.Count; index++)
					{
						DimensionDescriptor d = list[index];
						if (ReferenceEquals(d, descriptor) || (pass == 1 && (d.IsNamedSetUsed || descriptor.IsNamedSetUsed
							? d.NamedSetName == descriptor.NamedSetName : d.DimensionName.Length > 0 && Strip(d.DimensionName) == Strip(descriptor.DimensionName))))
						{
							return d;
						}
					}
				}
			}
			axis = index = -1;
			return null;
		}

		static bool IsMeasuresOrKpis(DimensionDescriptor d)
		{
			string name = Strip(d.DimensionName);
			return name == MeasuresName || name == KpisName;
		}

		static bool IsDimension(DimensionDescriptor d, Dimension dimension)
		{
			string name = Strip(d.DimensionName);
			return name.Length > 0 && (name == Strip(dimension.Name) || name == Strip(dimension.UniqueName));
		}

		static Dimension FindDimension(CubeDataSchema schema, string name)
		{
			return schema.Dimensions.FindByName(name) ?? schema.Dimensions.FindByUniqueName(name) ?? schema.Dimensions.FindByName(Strip(name));
		}

		// "[Product]" -> "Product"
		static string Strip(string name)
		{
			return name.Trim('[', ']');
		}
	}
}
