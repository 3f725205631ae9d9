// Stands in for the outside Dundas.Olap.Data library (written from its callers).
namespace Dundas.Olap.Data
{
	public enum MemberSortOrder { None = 0, Ascending = 1, Descending = 2, SchemaOrder, MemberNameAscending, MemberNameDescending, RecordCountDescending }

	// Any and All both name the (All) level.
	public enum LevelType { All = 0, Any = 0, Regular = 1 }

	public enum DimensionType { Regular, TimeDimension, Measure }

	// 7 and 8 take two operands (FilterValue, FilterValue2).
	public enum FilterCondition { None, Equal, NotEqual, Greater, GreaterOrEqual, Less, LessOrEqual, Between, NotBetween }

	public enum FilterTopBottomType { None, Top, Bottom }

	public enum FilterTopBottomValueType { Percentage, AbsoluteValue }
}
