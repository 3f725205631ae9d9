// Stands in for the outside Dundas.Olap.Data library (written from its callers).
// A small data provider over an in-memory cube: a fact table plus a CubeDefinition.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Dundas.Olap.Data
{
	// Dimensions (each: levels = fact columns from coarse to fine), summed measures (fact columns), named sets.
	public class CubeDefinition
	{
		internal List<KeyValuePair<string, string[]>> dimensions = new List<KeyValuePair<string, string[]>>();
		internal List<string> measures = new List<string>();
		internal List<KeyValuePair<string, string[]>> namedSets = new List<KeyValuePair<string, string[]>>();

		public void AddDimension(string name, params string[] levelColumns) { dimensions.Add(new KeyValuePair<string, string[]>(name, levelColumns)); }
		public void AddMeasure(string column) { measures.Add(column); }
		public void AddNamedSet(string name, params string[] memberUniqueNames) { namedSets.Add(new KeyValuePair<string, string[]>(name, memberUniqueNames)); }
	}

	public class InMemoryDataProvider
	{
		static readonly CultureInfo inv = CultureInfo.InvariantCulture;
		readonly CubeDataSchema schema = new CubeDataSchema();
		readonly int rowCount;
		readonly Dictionary<Dimension, Member[]> leaves = new Dictionary<Dimension, Member[]>();
		readonly Dictionary<Member, double[]> measureValues = new Dictionary<Member, double[]>();
		readonly List<Member> measureMembers = new List<Member>();

		public string CubeName { get; private set; }

		public InMemoryDataProvider(string cubeName, DataTable facts, CubeDefinition definition)
		{
			CubeName = cubeName;
			rowCount = facts.Rows.Count;

			Hierarchy mh = AddHierarchy(CubeDataSchema.MeasureDimensionName, DimensionType.Measure);
			mh.ParentDimension.Visible = false;
			Level ml = AddLevel(mh, "MeasuresLevel", LevelType.Regular, null);
			ml.Caption = CubeDataSchema.MeasureDimensionName;
			foreach (string col in definition.measures)
			{
				string un = "[Measures].[" + col + "]";
				schema.Measures.Add(new Measure { Name = col, UniqueName = un, Caption = col, GroupName = string.Empty });
				Member m = AddMember(ml, null, col, un);
				double[] v = new double[rowCount];
				for (int r = 0; r < rowCount; r++)
					v[r] = facts.Rows[r][col] is DBNull ? 0 : Convert.ToDouble(facts.Rows[r][col], inv);
				measureValues[m] = v;
				measureMembers.Add(m);
			}

			foreach (KeyValuePair<string, string[]> dd in definition.dimensions)
			{
				Hierarchy h = AddHierarchy(dd.Key, DimensionType.Regular);
				Level all = AddLevel(h, "(All)", LevelType.All, null);
				Member allMember = AddMember(all, null, "All", "[" + dd.Key + "].[All]");
				h.DefaultMemberUniqueName = allMember.UniqueName;
				foreach (string col in dd.Value)
					AddLevel(h, col, LevelType.Regular, col);
				Member[] rowLeaves = leaves[h.ParentDimension] = new Member[rowCount];
				for (int r = 0; r < rowCount; r++)
				{
					Member m = allMember;
					m.recordCount++;
					for (int i = 1; i < h.Levels.Count; i++)
					{
						string v = Convert.ToString(facts.Rows[r][h.Levels[i].column], inv);
						string un = (i == 1 ? h.UniqueName : m.UniqueName) + ".[" + v + "]";
						Member c = schema.FindMemberByUniqueName(un, false) ?? AddMember(h.Levels[i], m, v, un);
						m = c;
						m.recordCount++;
					}
					rowLeaves[r] = m;
				}
				// Schema order: members sorted by key under their parent; level lists follow that order.
				for (int i = 1; i < h.Levels.Count; i++)
					h.Levels[i].Members.Clear();
				OrderChildren(allMember);
			}

			foreach (KeyValuePair<string, string[]> ns in definition.namedSets)
			{
				NamedSet set = new NamedSet { Name = ns.Key };
				List<string> hierarchies = new List<string>();
				foreach (string un in ns.Value)
				{
					Member m = schema.FindMemberByUniqueName(un, false);
					if (m == null)
						continue;
					set.members.Add(m);
					if (!hierarchies.Contains(m.ParentLevel.ParentHierarchy.UniqueName))
						hierarchies.Add(m.ParentLevel.ParentHierarchy.UniqueName);
				}
				set.Dimensions = string.Join(",", hierarchies.ToArray());
				schema.NamedSets.Add(set);
			}
		}

		Hierarchy AddHierarchy(string name, DimensionType type)
		{
			Dimension d = new Dimension { Name = name, UniqueName = "[" + name + "]", Caption = name, DimensionType = type, Visible = true };
			Hierarchy h = new Hierarchy { Name = name, UniqueName = d.UniqueName, Caption = name, DefaultMemberUniqueName = string.Empty, ParentDimension = d };
			d.Hierarchies.Add(h);
			schema.Dimensions.Add(d);
			return h;
		}

		static Level AddLevel(Hierarchy h, string name, LevelType type, string column)
		{
			Level l = new Level { Name = name, UniqueName = h.UniqueName + ".[" + name + "]", Caption = name, LevelType = type, LevelDepth = h.Levels.Count, ParentHierarchy = h, column = column };
			h.Levels.Add(l);
			return l;
		}

		Member AddMember(Level level, Member parent, string name, string uniqueName)
		{
			Member m = new Member { Name = name, UniqueName = uniqueName, Caption = name, ParentLevel = level, ParentMember = parent };
			schema.members[uniqueName] = m;
			level.Members.Add(m);
			if (parent != null)
				parent.children.Add(m);
			return m;
		}

		static void OrderChildren(Member m)
		{
			CubeDataSchema.StableSort(m.children, (a, b) =>
			{
				double x, y;
				if (double.TryParse(a.Name, NumberStyles.Float, inv, out x) && double.TryParse(b.Name, NumberStyles.Float, inv, out y))
					return x.CompareTo(y);
				return string.CompareOrdinal(a.Name, b.Name);
			});
			foreach (Member c in m.children)
			{
				c.ParentLevel.Members.Add(c);
				OrderChildren(c);
			}
		}

		// Reads a plain comma-separated file (first line = column names, no quoting); all-numeric columns become double.
		public static DataTable ReadCsv(string path)
		{
			string[] lines = File.ReadAllLines(path).Where(l => l.Trim().Length > 0).ToArray();
			string[] names = lines[0].Split(',');
			string[][] rows = lines.Skip(1).Select(l => l.Split(',').Select(s => s.Trim()).ToArray()).ToArray();
			DataTable t = new DataTable(Path.GetFileNameWithoutExtension(path));
			for (int c = 0; c < names.Length; c++)
			{
				double d;
				bool numeric = rows.All(r => r[c].Length == 0 || double.TryParse(r[c], NumberStyles.Float, inv, out d));
				t.Columns.Add(names[c].Trim(), numeric ? typeof(double) : typeof(string));
			}
			foreach (string[] r in rows)
			{
				DataRow row = t.NewRow();
				for (int c = 0; c < names.Length; c++)
					row[c] = r[c].Length == 0 ? DBNull.Value : t.Columns[c].DataType == typeof(double) ? (object)double.Parse(r[c], inv) : r[c];
				t.Rows.Add(row);
			}
			return t;
		}

		public CubeDataSchema GetDataSchema(string cubeName)
		{
			return schema;
		}

		public CellSet ExecuteCellSet(string cubeName, CubeDataSchema schema, bool nonEmptyOnly, AxisDescriptorCollection axes, AxisDescriptor slicer, bool flag)
		{
			return Execute(nonEmptyOnly, axes, slicer, null);
		}

		// expandedTuples: Tuple.ToUniqueString() of drilled-down tuples; their children take their place on the axis.
		public CellSet ExecuteCellSet(string cubeName, CubeDataSchema schema, bool nonEmptyOnly, AxisDescriptorCollection axes, AxisDescriptor slicer, bool flag, ICollection<string> expandedTuples)
		{
			CellSet cs = Execute(nonEmptyOnly, axes, slicer, expandedTuples);
			foreach (Member m in this.schema.members.Values)
				m.DrilledDown = false;
			UpdateMemberMetadata(cs, expandedTuples);
			return cs;
		}

		// Marks as DrilledDown the members that end an expanded tuple (a leading part of a tuple of the cell set).
		public void UpdateMemberMetadata(CellSet cellSet, ICollection<string> expandedTuples)
		{
			foreach (Axis a in cellSet.Axes)
				foreach (Tuple t in a.TupleSet)
					for (int k = 1; k <= t.Members.Count; k++)
						if (expandedTuples.Contains(Key(t.Members.Take(k))))
							t.Members[k - 1].DrilledDown = true;
		}

		static string Key(IEnumerable<Member> members)
		{
			return string.Join(",", members.Select(m => m.UniqueName).ToArray());
		}

		// ************************************************************
		// Query
		// ************************************************************

		class Query
		{
			public List<int> rows;
			public Member measure;
			public ICollection<string> expanded;
		}

		CellSet Execute(bool nonEmptyOnly, AxisDescriptorCollection axes, AxisDescriptor slicer, ICollection<string> expanded)
		{
			Query q = new Query { rows = Enumerable.Range(0, rowCount).ToList(), measure = measureMembers.FirstOrDefault(), expanded = expanded };
			foreach (DimensionDescriptor dd in slicer.Dimensions)
			{
				if (dd.Members.Count == 0 && !dd.IsNamedSetUsed)
					continue;
				List<Member> ms = DescriptorMembers(dd);
				Member measure = ms.FirstOrDefault(m => measureValues.ContainsKey(m));
				if (measure != null)
					q.measure = measure;
				else if (ms.Count > 0)
					q.rows = q.rows.Where(r => ms.Any(m => Matches(m, r))).ToList();
			}

			List<Member[]>[] tuples = new List<Member[]>[2];
			for (int a = 0; a < 2; a++)
				tuples[a] = BuildAxis(axes[a], q);

			double?[,] values = Values(tuples[0], tuples[1], q);
			if (nonEmptyOnly)
			{
				List<int> cols = Enumerable.Range(0, tuples[0].Count).Where(c => Enumerable.Range(0, values.GetLength(1)).Any(r => values[c, r] != null)).ToList();
				List<int> rws = Enumerable.Range(0, tuples[1].Count).Where(r => Enumerable.Range(0, values.GetLength(0)).Any(c => values[c, r] != null)).ToList();
				tuples[0] = cols.Select(i => tuples[0][i]).ToList();
				tuples[1] = rws.Select(i => tuples[1][i]).ToList();
				values = Values(tuples[0], tuples[1], q);
			}

			CellSet cs = new CellSet();
			for (int a = 0; a < 2; a++)
			{
				Axis axis = new Axis { Name = "Axis" + a };
				foreach (Member[] members in tuples[a])
				{
					Tuple t = new Tuple { OrdinalPosition = axis.TupleSet.Count, ParentAxis = axis };
					t.Members.AddRange(members);
					axis.TupleSet.Add(t);
				}
				cs.Axes.Add(axis);
			}
			cs.cells = new Cell[values.GetLength(0), values.GetLength(1)];
			for (int c = 0; c < values.GetLength(0); c++)
				for (int r = 0; r < values.GetLength(1); r++)
					cs.cells[c, r] = new Cell { Value = values[c, r], FormattedValue = values[c, r] == null ? string.Empty : values[c, r].Value.ToString("#,##0.##", inv) };
			return cs;
		}

		// Cell values; an empty axis counts as one position holding every fact.
		double?[,] Values(List<Member[]> cols, List<Member[]> rows, Query q)
		{
			double?[,] v = new double?[Math.Max(1, cols.Count), Math.Max(1, rows.Count)];
			for (int c = 0; c < v.GetLength(0); c++)
				for (int r = 0; r < v.GetLength(1); r++)
				{
					IEnumerable<Member> members = (c < cols.Count ? cols[c] : new Member[0]).Concat(r < rows.Count ? rows[r] : new Member[0]);
					v[c, r] = Sum(members, null, q);
				}
			return v;
		}

		// Sum of the measure (the given one, else the tuple's measure member, else the query's) over the matching facts; null if none match.
		double? Sum(IEnumerable<Member> members, Member measure, Query q)
		{
			Member[] ms = members.ToArray();
			Member mm = measure ?? ms.FirstOrDefault(m => measureValues.ContainsKey(m)) ?? q.measure;
			if (mm == null)
				return null;
			double[] values = measureValues[mm];
			double sum = 0;
			bool any = false;
			foreach (int r in q.rows)
			{
				if (!ms.All(m => Matches(m, r)))
					continue;
				sum += values[r];
				any = true;
			}
			return any ? sum : (double?)null;
		}

		bool Matches(Member m, int row)
		{
			Member[] rowLeaves;
			Dimension d = m.GetDimension();
			return d == null || !leaves.TryGetValue(d, out rowLeaves) || m.IsAncestorOrSelfOf(rowLeaves[row]);
		}

		Member FindMeasure(string name)
		{
			return measureMembers.FirstOrDefault(m => m.Name == name || m.UniqueName == name || m.Caption == name);
		}

		// Members a descriptor names: its named set, its chosen members, or all members of its level
		// (with the parent levels above when ShowAllParentLevels), measure members for the measures dimension.
		List<Member> DescriptorMembers(DimensionDescriptor dd)
		{
			if (dd.IsNamedSetUsed)
			{
				NamedSet set = schema.NamedSets.FindByName(dd.NamedSetName);
				return set == null ? new List<Member>() : set.members.ToList();
			}
			if (dd.Members.Count > 0)
				return dd.Members.Select(d => schema.FindMemberByUniqueName(d.MemberUniqueName, true)).Where(m => m != null).ToList();
			Level level = dd.FindLevel(schema);
			if (level == null)
				return new List<Member>();
			if (!dd.ShowAllParentLevels || level.LevelType == LevelType.All)
				return CubeDataSchema.Sort(level.Members, dd.MemberSortOrder);
			List<Member> list = new List<Member>();
			foreach (Member m in level.ParentHierarchy.Levels[0].Members)
				AddDescendants(m, level.LevelDepth, list);
			return list;
		}

		static void AddDescendants(Member m, int depth, List<Member> list)
		{
			foreach (Member c in m.children)
			{
				list.Add(c);
				if (c.LevelDepth < depth)
					AddDescendants(c, depth, list);
			}
		}

		List<Member[]> BuildAxis(AxisDescriptor ad, Query q)
		{
			List<Member[]> result = new List<Member[]>();
			List<List<Member>> lists = ad.Dimensions.Select(dd => DescriptorMembers(dd)).ToList();
			if (lists.Count == 0 || lists.Any(l => l.Count == 0))
				return result;
			MemberSortingAndFiltering sf = ad.SortingAndFiltering;
			bool sorting = sf.SortOrder == MemberSortOrder.Ascending || sf.SortOrder == MemberSortOrder.Descending;
			Member sortMeasure = FindMeasure(sf.SortMeasure);
			Func<Member[], double> sortValue = t => Sum(t, sortMeasure, q) ?? 0;
			Comparison<Member[]> order = (a, b) => sf.SortOrder == MemberSortOrder.Descending ? sortValue(b).CompareTo(sortValue(a)) : sortValue(a).CompareTo(sortValue(b));

			// A member's children in the list: the members whose nearest listed ancestor it is.
			List<Dictionary<Member, List<Member>>> kids = new List<Dictionary<Member, List<Member>>>();
			List<List<Member>> roots = new List<List<Member>>();
			foreach (List<Member> list in lists)
			{
				HashSet<Member> set = new HashSet<Member>(list);
				Dictionary<Member, List<Member>> k = new Dictionary<Member, List<Member>>();
				List<Member> r = new List<Member>();
				foreach (Member m in list.Distinct())
				{
					Member p = m.ParentMember;
					while (p != null && !set.Contains(p))
						p = p.ParentMember;
					if (p == null)
						r.Add(m);
					else
					{
						if (!k.ContainsKey(p))
							k[p] = new List<Member>();
						k[p].Add(m);
					}
				}
				kids.Add(k);
				roots.Add(r);
			}

			Action<int, Member[], List<Member>> emit = null;
			emit = (pos, prefix, siblings) =>
			{
				List<Member[]> group = siblings.Select(m => prefix.Concat(new[] { m }).ToArray()).ToList();
				if (sorting && !sf.SortBreaksHierarchy)
					CubeDataSchema.StableSort(group, order);
				foreach (Member[] t in group)
				{
					Member m = t[pos];
					// a drilled-down member is replaced by its children
					bool drilled = q.expanded != null && q.expanded.Contains(Key(t)) && m.children.Count > 0;
					if (!drilled && pos == lists.Count - 1)
						result.Add(t);
					else if (!drilled)
						emit(pos + 1, t, roots[pos + 1]);
					List<Member> children;
					children = kids[pos].TryGetValue(m, out children) ? new List<Member>(children) : new List<Member>();
					if (drilled)
						children.AddRange(m.children.Where(c => !children.Contains(c)));
					if (children.Count > 0)
						emit(pos, prefix, children);
				}
			};
			emit(0, new Member[0], roots[0]);

			if (sf.FilterCondition != FilterCondition.None)
			{
				Member fm = FindMeasure(sf.FilterMeasure);
				result = result.Where(t => Test(sf, Sum(t, fm, q) ?? 0)).ToList();
			}
			if (sf.FilterTopBottomType != FilterTopBottomType.None)
			{
				Member fm = FindMeasure(sf.FilterTopBottomMeasure);
				bool top = sf.FilterTopBottomType == FilterTopBottomType.Top;
				List<Member[]> ranked = new List<Member[]>(result);
				CubeDataSchema.StableSort(ranked, (a, b) => top ? (Sum(b, fm, q) ?? 0).CompareTo(Sum(a, fm, q) ?? 0) : (Sum(a, fm, q) ?? 0).CompareTo(Sum(b, fm, q) ?? 0));
				int n;
				if (sf.FilterTopBottomValueType == FilterTopBottomValueType.AbsoluteValue)
					n = Math.Max(0, (int)sf.FilterTopBottomValue);
				else
				{
					// Percentage: the first ranked tuples whose running sum reaches that share of the total.
					double total = ranked.Sum(t => Sum(t, fm, q) ?? 0), running = 0;
					n = 0;
					while (n < ranked.Count && (n == 0 || running < total * sf.FilterTopBottomValue / 100))
						running += Sum(ranked[n++], fm, q) ?? 0;
					if (sf.FilterTopBottomValue <= 0)
						n = 0;
				}
				HashSet<Member[]> kept = new HashSet<Member[]>(ranked.Take(n));
				result = sf.FilterTopBottomBreaksHierarchy ? ranked.Take(n).ToList() : result.Where(kept.Contains).ToList();
			}
			if (sorting && sf.SortBreaksHierarchy)
				CubeDataSchema.StableSort(result, order);

			// Grand total after the members: the (All) member of each dimension, with each measure of the axis.
			List<List<Member>> totals = lists.Select(l => measureValues.ContainsKey(l[0]) ? l.Distinct().ToList() : new List<Member> { Top(l[0]) }).ToList();
			if (result.Count > 0 && lists.Any(l => !measureValues.ContainsKey(l[0])) && totals.All(l => l[0] != null) && !lists.Any(l => l.Any(m => m.IsTopLevelMember)))
			{
				IEnumerable<Member[]> cross = new[] { new Member[0] };
				foreach (List<Member> l in totals)
					cross = cross.SelectMany(t => l.Select(m => t.Concat(new[] { m }).ToArray())).ToList();
				result.AddRange(cross);
			}
			return result;
		}

		// The (All) member above m, null if its hierarchy has none.
		static Member Top(Member m)
		{
			while (m.ParentMember != null)
				m = m.ParentMember;
			return m.IsTopLevelMember ? m : null;
		}

		static bool Test(MemberSortingAndFiltering sf, double v)
		{
			double a = sf.FilterValue, b = sf.FilterValue2;
			switch (sf.FilterCondition)
			{
				case FilterCondition.Equal: return v == a;
				case FilterCondition.NotEqual: return v != a;
				case FilterCondition.Greater: return v > a;
				case FilterCondition.GreaterOrEqual: return v >= a;
				case FilterCondition.Less: return v < a;
				case FilterCondition.LessOrEqual: return v <= a;
				case FilterCondition.Between: return v >= Math.Min(a, b) && v <= Math.Max(a, b);
				case FilterCondition.NotBetween: return v < Math.Min(a, b) || v > Math.Max(a, b);
			}
			return true;
		}
	}
}
