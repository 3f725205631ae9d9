// Stands in for the outside Dundas.Olap.Data library (written from its callers).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dundas.Olap.Data
{
	public class Member
	{
		public string Name { get; set; }
		public string UniqueName { get; set; }
		public string Caption { get; set; }
		public Level ParentLevel { get; set; }
		public Member ParentMember { get; internal set; }
		public bool DrilledDown { get; internal set; }
		public bool Visible { get; internal set; }
		public bool MembersOnDemandLoaded { get { return true; } }
		internal MemberCollection children;
		internal int recordCount;

		public Member()
		{
			Name = UniqueName = Caption = string.Empty;
			Visible = true;
			children = new MemberCollection(this);
		}

		public string LevelUniqueName { get { return ParentLevel == null ? string.Empty : ParentLevel.UniqueName; } }
		public int LevelDepth { get { return ParentLevel == null ? 0 : ParentLevel.LevelDepth; } }
		public bool HasChildMembers { get { return children.Count > 0; } }
		public bool IsTopLevelMember { get { return ParentLevel != null && ParentLevel.LevelType == LevelType.All; } }
		public object ChildMembers { get { return children; } }

		public Dimension GetDimension()
		{
			return ParentLevel == null || ParentLevel.ParentHierarchy == null ? null : ParentLevel.ParentHierarchy.ParentDimension;
		}

		public Dimension GetDimension(CubeDataSchema schema) { return GetDimension(); }

		public MemberCollection GetFilteredAndSortedChildMemberList(CubeDataSchema schema, MemberSortOrder order)
		{
			return CubeDataSchema.Sort(children, order);
		}

		public string GetFullCaption(CubeDataSchema schema, bool withLevel)
		{
			Dimension d = GetDimension(schema);
			return (d == null ? string.Empty : d.Caption + ": ") + (withLevel && ParentLevel != null ? ParentLevel.Caption + ": " : string.Empty) + ToString();
		}

		public override string ToString()
		{
			return Caption.Length > 0 ? Caption : Name;
		}

		internal bool IsAncestorOrSelfOf(Member m)
		{
			while (m != null && m.LevelDepth > LevelDepth)
				m = m.ParentMember;
			return m == this;
		}
	}

	public class MemberCollection : List<Member>
	{
		public MemberCollection(object owner) { }

		public Member FindByUniqueName(string uniqueName)
		{
			return Find(m => m.UniqueName == uniqueName);
		}
	}

	public class Level
	{
		public string Name { get; internal set; }
		public string UniqueName { get; internal set; }
		public string Caption { get; internal set; }
		public Hierarchy ParentHierarchy { get; internal set; }
		public MemberCollection Members { get; private set; }
		public LevelType LevelType { get; internal set; }
		public int LevelDepth { get; internal set; }
		public bool Visible { get { return true; } }
		internal string column;

		public Level() { Members = new MemberCollection(this); }

		public MemberCollection GetFilteredAndSortedMemberList(CubeDataSchema schema, MemberSortOrder order)
		{
			return CubeDataSchema.Sort(Members, order);
		}

		public override string ToString() { return Caption; }
	}

	public class LevelCollection : List<Level> { }

	public class Hierarchy
	{
		public string Name { get; internal set; }
		public string UniqueName { get; internal set; }
		public string Caption { get; internal set; }
		public string DefaultMemberUniqueName { get; internal set; }
		public string DisplayFolder { get { return string.Empty; } }
		public Dimension ParentDimension { get; internal set; }
		public LevelCollection Levels { get; private set; }
		public bool Visible { get { return true; } }
		public bool IsAttributeHierarchy { get { return false; } }

		public Hierarchy() { Levels = new LevelCollection(); }

		// The first level below (All).
		public Level GetDefaultLevel()
		{
			foreach (Level l in Levels)
				if (l.LevelType != LevelType.All)
					return l;
			return Levels.Count > 0 ? Levels[0] : null;
		}

		public override string ToString() { return Caption; }
	}

	public class HierarchyCollection : List<Hierarchy> { }

	public class Dimension
	{
		public string Name { get; internal set; }
		public string UniqueName { get; internal set; }
		public string Caption { get; internal set; }
		public DimensionType DimensionType { get; internal set; }
		public bool Visible { get; internal set; }
		public HierarchyCollection Hierarchies { get; private set; }

		public Dimension() { Hierarchies = new HierarchyCollection(); }

		public Hierarchy GetDefaultHierarchy() { return Hierarchies.Count > 0 ? Hierarchies[0] : null; }

		public Level GetDefaultLevel()
		{
			Hierarchy h = GetDefaultHierarchy();
			return h == null ? null : h.GetDefaultLevel();
		}

		public override string ToString() { return Caption; }
	}

	public class DimensionCollection : List<Dimension>
	{
		public Dimension FindByName(string name) { return Find(d => d.Name == name); }
		public Dimension FindByUniqueName(string uniqueName) { return Find(d => d.UniqueName == uniqueName); }
	}

	public class Measure
	{
		public string Name { get; internal set; }
		public string UniqueName { get; internal set; }
		public string Caption { get; internal set; }
		public string GroupName { get; internal set; }
		public bool Visible { get { return true; } }
		public override string ToString() { return Caption; }
	}

	public class MeasureCollection : List<Measure>
	{
		public MeasureCollection GetFilteredAndSortedMeasureList(CubeDataSchema schema, MemberSortOrder order)
		{
			MeasureCollection r = new MeasureCollection();
			r.AddRange(this);
			if (order == MemberSortOrder.Ascending || order == MemberSortOrder.MemberNameAscending)
				r.Sort((a, b) => string.Compare(a.Caption, b.Caption, StringComparison.CurrentCulture));
			else if (order == MemberSortOrder.Descending || order == MemberSortOrder.MemberNameDescending)
				r.Sort((a, b) => string.Compare(b.Caption, a.Caption, StringComparison.CurrentCulture));
			return r;
		}
	}

	public class KpiExpression
	{
		public string Name { get; set; }
		public string MeasureName { get; set; }
		public override string ToString() { return MeasureName; }
	}

	public class KpiExpressionCollection : List<KpiExpression> { }

	public class Kpi
	{
		public string Name { get; set; }
		public string Caption { get; set; }
		public string DisplayFolder { get; set; }
		public bool Visible { get; set; }
		public string TrendGraphic { get; set; }
		public string StatusGraphic { get; set; }
		public KpiExpressionCollection Methods { get; private set; }

		public string GetParentName() { return DisplayFolder; }
		public override string ToString() { return Caption; }
	}

	public class KpiCollection : List<Kpi>
	{
		public Kpi FindByName(string name) { return Find(k => k.Name == name); }

		public KpiExpression FindExpressionByHash(int hash)
		{
			foreach (Kpi k in this)
				foreach (KpiExpression e in k.Methods)
					if (e.MeasureName.GetHashCode() == hash)
						return e;
			return null;
		}
	}

	public class NamedSet
	{
		public string Name { get; internal set; }
		public string Dimensions { get; internal set; }
		public string DisplayFolder { get { return string.Empty; } }
		public bool Visible { get { return true; } }
		internal MemberCollection members = new MemberCollection(null);
		public override string ToString() { return Name; }
	}

	public class NamedSetCollection : List<NamedSet>
	{
		public NamedSet FindByName(string name) { return Find(s => s.Name == name); }
	}

	public class CubeDataSchema
	{
		public static string MeasureDimensionName { get { return "Measures"; } }
		public DimensionCollection Dimensions { get; private set; }
		public MeasureCollection Measures { get; private set; }
		public KpiCollection KPIs { get; private set; }
		public NamedSetCollection NamedSets { get; private set; }
		internal Dictionary<string, Member> members = new Dictionary<string, Member>();

		public CubeDataSchema()
		{
			Dimensions = new DimensionCollection();
			Measures = new MeasureCollection();
			KPIs = new KpiCollection();
			NamedSets = new NamedSetCollection();
		}

		IEnumerable<Level> AllLevels()
		{
			foreach (Dimension d in Dimensions)
				foreach (Hierarchy h in d.Hierarchies)
					foreach (Level l in h.Levels)
						yield return l;
		}

		public Level FindLevelByUniqueName(string uniqueName)
		{
			foreach (Level l in AllLevels())
				if (l.UniqueName == uniqueName)
					return l;
			return null;
		}

		public Level FindLevelByName(string name)
		{
			foreach (Level l in AllLevels())
				if (l.Name == name)
					return l;
			return null;
		}

		public Hierarchy FindHierarchyByUniqueName(string uniqueName)
		{
			foreach (Dimension d in Dimensions)
				foreach (Hierarchy h in d.Hierarchies)
					if (h.UniqueName == uniqueName)
						return h;
			return null;
		}

		public Member FindMemberByUniqueName(string uniqueName, bool loadIfNeeded)
		{
			Member m;
			return uniqueName != null && members.TryGetValue(uniqueName, out m) ? m : null;
		}

		public Member FindMemberByName(string name, bool loadIfNeeded)
		{
			foreach (Level l in AllLevels())
				foreach (Member m in l.Members)
					if (m.Name == name)
						return m;
			return null;
		}

		internal static MemberCollection Sort(MemberCollection list, MemberSortOrder order)
		{
			MemberCollection r = new MemberCollection(null);
			r.AddRange(list);
			Comparison<Member> c = null;
			if (order == MemberSortOrder.Ascending || order == MemberSortOrder.MemberNameAscending)
				c = (a, b) => string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCulture);
			else if (order == MemberSortOrder.Descending || order == MemberSortOrder.MemberNameDescending)
				c = (a, b) => string.Compare(b.ToString(), a.ToString(), StringComparison.CurrentCulture);
			else if (order == MemberSortOrder.RecordCountDescending)
				c = (a, b) => b.recordCount.CompareTo(a.recordCount);
			if (c != null)
				StableSort(r, c);
			return r;
		}

		internal static void StableSort<T>(List<T> list, Comparison<T> c)
		{
			T[] sorted = list.OrderBy(x => x, Comparer<T>.Create(c)).ToArray();
			list.Clear();
			list.AddRange(sorted);
		}
	}
}
