// Stands in for the outside Dundas.Olap.Data library (written from its callers).
using System.Collections.Generic;

namespace Dundas.Olap.Data
{
	public class Tuple
	{
		public MemberCollection Members { get; private set; }
		public bool IsTotals { get; set; }
		public int OrdinalPosition { get; internal set; }
		public Axis ParentAxis { get; internal set; }
		public bool Visible { get { return true; } }

		public Tuple() { Members = new MemberCollection(this); }

		// Member unique names joined by commas, e.g. "[Product].[Bikes],[Measures].[Sales]".
		public string ToUniqueString()
		{
			string[] names = new string[Members.Count];
			for (int i = 0; i < names.Length; i++)
				names[i] = Members[i].UniqueName;
			return string.Join(",", names);
		}
	}

	public class TupleCollection : List<Tuple> { }

	public class Axis
	{
		public string Name { get; internal set; }
		public TupleCollection TupleSet { get; private set; }
		public Tuple LastTuple { get { return TupleSet.Count > 0 ? TupleSet[TupleSet.Count - 1] : null; } }

		public Axis() { TupleSet = new TupleCollection(); }
	}

	public class AxisCollection : List<Axis> { }

	public class CellPropertyCollection : Dictionary<string, object>
	{
		public object FindByName(string name)
		{
			object v;
			return TryGetValue(name, out v) ? v : null;
		}
	}

	public class Cell
	{
		public object Value { get; internal set; }
		public string FormattedValue { get; internal set; }
		public CellPropertyCollection Properties { get; private set; }

		public Cell() { FormattedValue = string.Empty; Properties = new CellPropertyCollection(); }
	}

	public class CellSet
	{
		public AxisCollection Axes { get; private set; }
		public Dictionary<string, CellSet> TotalsCellSets { get; private set; }
		internal Cell[,] cells;

		public CellSet()
		{
			Axes = new AxisCollection();
			TotalsCellSets = new Dictionary<string, CellSet>();
			cells = new Cell[0, 0];
		}

		// coordinates[0] = position on Axes[0], coordinates[1] = position on Axes[1] (0 when that axis is empty).
		public Cell GetCell(int[] coordinates)
		{
			int c = coordinates.Length > 0 ? coordinates[0] : 0, r = coordinates.Length > 1 ? coordinates[1] : 0;
			return c < cells.GetLength(0) && r < cells.GetLength(1) && c >= 0 && r >= 0 ? cells[c, r] : null;
		}

		public Tuple GetTupleByUniqueName(string uniqueName)
		{
			foreach (Axis a in Axes)
				foreach (Tuple t in a.TupleSet)
					if (t.ToUniqueString() == uniqueName)
						return t;
			return null;
		}
	}
}
