// Stands in for the outside Dundas.Olap.Data library (written from its callers).
using System;
using System.Collections.Generic;

namespace Dundas.Olap.Data
{
	public class DimensionMemberDescriptor
	{
		public string MemberName { get; private set; }
		public string MemberUniqueName { get; private set; }

		public DimensionMemberDescriptor(string memberName, string memberUniqueName)
		{
			MemberName = memberName ?? string.Empty;
			MemberUniqueName = memberUniqueName ?? string.Empty;
		}

		string Key { get { return MemberUniqueName.Length > 0 ? MemberUniqueName : MemberName; } }

		public override bool Equals(object obj)
		{
			DimensionMemberDescriptor d = obj as DimensionMemberDescriptor;
			return d != null && d.Key == Key;
		}

		public override int GetHashCode() { return Key.GetHashCode(); }

		public static bool operator ==(DimensionMemberDescriptor a, DimensionMemberDescriptor b) { return Equals(a, b); }
		public static bool operator !=(DimensionMemberDescriptor a, DimensionMemberDescriptor b) { return !Equals(a, b); }
	}

	public class DimensionMemberDescriptorCollection : List<DimensionMemberDescriptor>
	{
		public void Add(string memberName, string memberUniqueName)
		{
			Add(new DimensionMemberDescriptor(memberName, memberUniqueName));
		}
	}

	public class DimensionDescriptor
	{
		public string DimensionName { get; set; }
		public string LevelName { get; set; }
		public string NamedSetName { get; set; }
		public bool IsNamedSetUsed { get { return NamedSetName.Length > 0; } }
		public DimensionMemberDescriptorCollection Members { get; private set; }
		public List<string> ParentList { get; private set; }
		public MemberSortOrder MemberSortOrder { get; set; }
		public bool ShowAllParentLevels { get; set; }

		public DimensionDescriptor() : this(string.Empty, string.Empty) { }
		public DimensionDescriptor(string dimensionName) : this(dimensionName, string.Empty) { }

		public DimensionDescriptor(string dimensionName, string levelName)
		{
			DimensionName = dimensionName ?? string.Empty;
			LevelName = levelName ?? string.Empty;
			NamedSetName = string.Empty;
			Members = new DimensionMemberDescriptorCollection();
			ParentList = new List<string>();
			MemberSortOrder = MemberSortOrder.SchemaOrder;
		}

		public DimensionDescriptor Clone()
		{
			DimensionDescriptor d = (DimensionDescriptor)MemberwiseClone();
			d.Members = new DimensionMemberDescriptorCollection();
			d.Members.AddRange(Members);
			d.ParentList = new List<string>(ParentList);
			return d;
		}

		// The dimension and level this descriptor names (level: unique name or name; empty = default level).
		internal Dimension FindDimension(CubeDataSchema schema)
		{
			return schema.Dimensions.FindByName(DimensionName) ?? schema.Dimensions.FindByUniqueName(DimensionName);
		}

		internal Level FindLevel(CubeDataSchema schema)
		{
			Dimension d = FindDimension(schema);
			if (d == null)
				return null;
			foreach (Hierarchy h in d.Hierarchies)
				foreach (Level l in h.Levels)
					if (LevelName.Length > 0 && (l.UniqueName == LevelName || l.Name == LevelName))
						return l;
			return d.GetDefaultLevel();
		}

		public void GetPrevNextLevelNames(CubeDataSchema schema, bool regularOnly, ref string deeper, ref string higher)
		{
			Level l = FindLevel(schema);
			deeper = higher = string.Empty;
			if (l == null)
				return;
			LevelCollection levels = l.ParentHierarchy.Levels;
			int i = levels.IndexOf(l);
			if (i + 1 < levels.Count)
				deeper = levels[i + 1].UniqueName;
			if (i > 0 && levels[i - 1].LevelType != LevelType.All)
				higher = levels[i - 1].UniqueName;
		}

		public bool DrillDownLevel(CubeDataSchema schema) { return MoveLevel(schema, true); }
		public bool DrillUpLevel(CubeDataSchema schema) { return MoveLevel(schema, false); }

		bool MoveLevel(CubeDataSchema schema, bool down)
		{
			string deeper = string.Empty, higher = string.Empty;
			GetPrevNextLevelNames(schema, true, ref deeper, ref higher);
			string target = down ? deeper : higher;
			if (target.Length == 0)
				return false;
			LevelName = target;
			Members.Clear();
			ParentList.Clear();
			return true;
		}

		public override bool Equals(object obj)
		{
			DimensionDescriptor d = obj as DimensionDescriptor;
			if (d == null || d.DimensionName != DimensionName || d.LevelName != LevelName || d.NamedSetName != NamedSetName
				|| d.MemberSortOrder != MemberSortOrder || d.ShowAllParentLevels != ShowAllParentLevels || d.Members.Count != Members.Count)
				return false;
			for (int i = 0; i < Members.Count; i++)
				if (d.Members[i] != Members[i])
					return false;
			return true;
		}

		public override int GetHashCode() { return DimensionName.GetHashCode(); }

		public static bool operator ==(DimensionDescriptor a, DimensionDescriptor b) { return Equals(a, b); }
		public static bool operator !=(DimensionDescriptor a, DimensionDescriptor b) { return !Equals(a, b); }
	}

	public class DimensionDescriptorCollection : List<DimensionDescriptor>
	{
		public DimensionDescriptor FindByName(string dimensionName)
		{
			return Find(d => d.DimensionName == dimensionName);
		}
	}

	public class MemberSortingAndFiltering
	{
		public FilterTopBottomType FilterTopBottomType { get; set; }
		public bool FilterTopBottomBreaksHierarchy { get; set; }
		public double FilterTopBottomValue { get; set; }
		public FilterTopBottomValueType FilterTopBottomValueType { get; set; }
		public string FilterTopBottomMeasure { get; set; }
		public FilterCondition FilterCondition { get; set; }
		public string FilterMeasure { get; set; }
		public double FilterValue { get; set; }
		public double FilterValue2 { get; set; }
		public MemberSortOrder SortOrder { get; set; }
		public bool SortBreaksHierarchy { get; set; }
		public string SortMeasure { get; set; }

		// The editor shows FilterTopBottomValue in an up-down box that starts at 1, so an unset filter holds 10 (percent).
		public MemberSortingAndFiltering()
		{
			FilterTopBottomMeasure = FilterMeasure = SortMeasure = string.Empty;
			FilterTopBottomValue = 10;
		}

		public MemberSortingAndFiltering Clone() { return (MemberSortingAndFiltering)MemberwiseClone(); }

		public bool IsSortedOrFiltered()
		{
			return SortOrder != MemberSortOrder.None || FilterTopBottomType != FilterTopBottomType.None || FilterCondition != FilterCondition.None;
		}

		public bool IsHierarchyBroken()
		{
			return (SortOrder != MemberSortOrder.None && SortBreaksHierarchy)
				|| (FilterTopBottomType != FilterTopBottomType.None && FilterTopBottomBreaksHierarchy);
		}
	}

	public class AxisDescriptor
	{
		public DimensionDescriptorCollection Dimensions { get; private set; }
		public MemberSortingAndFiltering SortingAndFiltering { get; set; }

		public AxisDescriptor()
		{
			Dimensions = new DimensionDescriptorCollection();
			SortingAndFiltering = new MemberSortingAndFiltering();
		}

		public AxisDescriptor Clone()
		{
			AxisDescriptor a = new AxisDescriptor();
			foreach (DimensionDescriptor d in Dimensions)
				a.Dimensions.Add(d.Clone());
			a.SortingAndFiltering = SortingAndFiltering.Clone();
			return a;
		}
	}

	public class AxisDescriptorCollection : List<AxisDescriptor> { }
}
