/*
 * Builds the data behind an OLAP grid by turning the current OlapManager cell set into header
 * trees and a DataTable of serialized cell strings. Refresh resets the per-pass state and walks
 * each axis through processTuple and processNamedSetTuple, which build HeaderItem trees and call
 * back AddKnownColumn for axis 0 (one DataTable column per tuple) and AddRowToTable for axis 1
 * (one row per tuple). When subtotals are built, createTuple runs an extra cell-set query for each
 * parent totals tuple and stores it in gridData.TotalsCellSets, where findRowColumn later finds it
 * for total cells. The header builders share mutable state (indices, rowslist, rowHolder,
 * lastRowUniqueName, hasDrilled, tupleMembers, currentHeaders) that only Refresh and processTuple
 * reset, so they are valid only inside a refresh pass. With swapAxes on, the finished table is
 * transposed by createChartTable and the layouts change places.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Text;
using Dundas.Olap.Data;
using Dundas.Olap.Manager;
using Dundas.Olap.WinUIControls;
using Tuple = Dundas.Olap.Data.Tuple;

/// <summary>
/// This is all of the data that is exposed publicly
/// </summary>
[Serializable()]
internal class OlapGridModel : System.Runtime.Serialization.ISerializable, IDisposable
{
    #region Private members

    /// <summary>
    /// Descriptor of the member being handled in processNamedSetTuple; it is reassigned for each
    /// member and passed into addMemberRow, so it only means something during a refresh pass.
    /// </summary>
    DimensionDescriptor filterDimension = null;
    /// <summary>
    /// One AxisDescriptor per cell-set axis, rebuilt in Refresh from every tuple on that axis;
    /// createTuple pairs the other axis's entry with a new descriptor to query totals and extends
    /// the current axis's entry.
    /// </summary>
    private AxisDescriptor[] filterAxisDescriptor = null;
    /// <summary>
    /// Members of the last non-total tuple seen on the axis while building the hierarchy; the two
    /// addMemberRow overloads compare it with the next tuple to emit the parent totals rows between
    /// them.
    /// </summary>
    private MemberCollection tupleMembers = null;
    private bool showSubTotals = false;
    /// <summary>
    /// Raised at the end of every Refresh that reaches the layout step; listeners are added and
    /// removed through AddChangedListener and RemoveChangedListener.
    /// </summary>
    private event EventHandler dataChanged;
    /// <summary>
    /// Set to true in Refresh as soon as any axis descriptor holds a dimension, and nothing in the
    /// class sets it back to false; HasDrillableDimensions also needs isReady.
    /// </summary>
    private bool hasDimensions = false;
    private bool isReady = false;

    OlapGridElementStyle interlacedRowsStyle;
    OlapGridElementStyle dataAreaStyle;
    ElementStyleHolder titleHolder;
    OlapGridElementStyle totalsStyle;

    /// <summary>
    /// Start offset of each tuple member's hierarchy inside rowslist, filled by
    /// CollectDimensionMembers; addMemberRow adds a member's level depth to it to get a cache slot.
    /// </summary>
    List<int> indices;
    /// <summary>
    /// Axis dimension descriptors keyed by dimension name, rebuilt on each Refresh;
    /// GetTypedDimension tries a member's dimension UniqueName first and its Name second.
    /// </summary>
    Dictionary<string, DimensionDescriptor> dimensionsByName;
    int currentOrdinal;
    /// <summary>
    /// Top-level header list for the axis being processed; processTuple replaces it and Refresh
    /// stores it as that axis's headers.
    /// </summary>
    List<HeaderItem> currentHeaders;
    /// <summary>
    /// Cell set from the last Refresh; its TotalsCellSets dictionary holds the extra totals
    /// queries, keyed by tuple unique string.
    /// </summary>
    CellSet gridData;
    HorizontalGridLayout rowHeaders;
    VerticalGridLayout columnHeaders;
    Dundas.Olap.Manager.OlapManager olapManager;
    string emptyCellValue;
    CountSource countSource;

    bool formatCells = true;
    string errorTooltipText = StringDecoder.Decode("ᒿᓊᓕᓞᓎᒉᓒᓜᒉᓞᓗᓊᓟᓊᓒᓕᓊᓋᓕᓎᒗ");
    /// <summary>
    /// Header sizes default to 30 and their setters accept only values from 0 to 100.
    /// </summary>
    int headerWidth = 30;
    int headerHeight = 30;
    bool showAlternateRows = true;
    /// <summary>
    /// Unique strings of parent tuples already met above a descriptor's typed level; it is cleared
    /// per axis and checked before marking a row for a totals cell.
    /// </summary>
    List<string> hasDrilled = new List<string>();
    /// <summary>
    /// Cache of level lookups per dimension descriptor, including lookups that found nothing
    /// (stored as null); Refresh clears it.
    /// </summary>
    Dictionary<DimensionDescriptor, Dundas.Olap.Data.Level> filterDimensionDescriptorLevel = new Dictionary<DimensionDescriptor, Dundas.Olap.Data.Level>();
    /// <summary>
    /// For each DataTable column in order, the ordinal of its column tuple; AddRowToTable uses
    /// offsets[i] as the first GetCell coordinate, so it must stay aligned with dataTable.Columns.
    /// </summary>
    List<int> offsets = new List<int>();
    /// <summary>
    /// Header items grouped under their parent tuple's unique string, so children built before
    /// their parent row can be moved under it once that row appears.
    /// </summary>
    Dictionary<string, List<HeaderItem>> rowHolder = new Dictionary<string, List<HeaderItem>>();
    /// <summary>
    /// Parent unique string of the most recently created header item; addMemberRow compares a new
    /// item's key with it to detect that the item is the parent of the previous rows.
    /// </summary>
    string lastRowUniqueName = string.Empty;
    List<HeaderItem> lastLevelRowlist = new List<HeaderItem>();
    /// <summary>
    /// Positional cache of header items, indexed by hierarchy offset plus level depth; slots that
    /// were skipped hold null.
    /// </summary>
    List<HeaderItem> rowslist = new List<HeaderItem>();
    /// <summary>
    /// Table of serialized CellValue strings shared by both layouts after Refresh; Refresh and
    /// createChartTable dispose and replace it.
    /// </summary>
    DataTable dataTable = new DataTable();
    /// <summary>
    /// True by default, so a freshly built model transposes its table and exchanges the layouts on
    /// every Refresh.
    /// </summary>
    bool swapAxes = true;
    bool allowDrillDown = true;
    /// <summary>
    /// Index of the axis processTuple is walking; -1 until the first refresh. createTuple and
    /// AddRowToTable derive the opposite axis from it.
    /// </summary>
    int memberHandlingRowAxisIndex = -1;
    #endregion

    #region constructors

    /// <summary>
    /// Creates default styles and layouts with title word wrap and subtotals turned on; the
    /// deserialization constructor chains here so the layouts exist before their styles are
    /// restored.
    /// </summary>
    public OlapGridModel()
    {
        totalsStyle = new OlapGridElementStyle(StringDecoder.Decode("ᒽᓘᓝᓊᓕ"));
        titleHolder = new ElementStyleHolder();
        titleHolder.GetElementStyle().WordWrap = true;
        showSubTotals = true;
        rowHeaders = new HorizontalGridLayout();
        interlacedRowsStyle = new OlapGridElementStyle(StringDecoder.Decode("ᒲᓗᓝᓎᓛᓕᓊᓌᓎᓍ"));
        dataAreaStyle = new OlapGridElementStyle(StringDecoder.Decode("ᒻᓎᓐᓞᓕᓊᓛ"));
        columnHeaders = new VerticalGridLayout();
    }

    /// <summary>
    /// Wraps the given layouts instead of creating empty ones; unlike the default constructor it
    /// leaves the title style's word wrap as it is.
    /// </summary>
    public OlapGridModel(IGridLayout row, IGridLayout column)
    {
        totalsStyle = new OlapGridElementStyle(StringDecoder.Decode("ᒽᓘᓝᓊᓕ"));
        titleHolder = new ElementStyleHolder();
        showSubTotals = true;
        rowHeaders = new HorizontalGridLayout(row);
        interlacedRowsStyle = new OlapGridElementStyle(StringDecoder.Decode("ᒲᓗᓝᓎᓛᓕᓊᓌᓎᓍ"));
        dataAreaStyle = new OlapGridElementStyle(StringDecoder.Decode("ᒻᓎᓐᓞᓕᓊᓛ"));
        columnHeaders = new VerticalGridLayout(column);
    }

    //Deserialization constructor
    private OlapGridModel(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : this()
    {
        // Each key read here must match the key written in GetObjectData, or GetValue throws
        // during deserialization.
        dataAreaStyle = (OlapGridElementStyle)info.GetValue(StringDecoder.Decode("ᒻᓘᓠᒼᓝᓢᓕᓎ"), typeof(OlapGridElementStyle));
        interlacedRowsStyle = (OlapGridElementStyle)info.GetValue(StringDecoder.Decode("ᒲᓗᓝᓎᓛᓕᓊᓌᓎᓍᒻᓘᓠᒼᓝᓢᓕᓎ"), typeof(OlapGridElementStyle));
        GetTitleHolder().SetElementStyle((OlapGridElementStyle)info.GetValue(StringDecoder.Decode("ᒽᓒᓝᓕᓎᒼᓝᓢᓕᓎ"), typeof(OlapGridElementStyle)));
        // this() leaves swapAxes at true, so a stored false makes SetSwapAxes run swapHeaders,
        // which only changes anything when the column layout already has headers.
        SetSwapAxes(info.GetBoolean(StringDecoder.Decode("ᒽᓛᓊᓗᓜᓙᓘᓜᓎᓍ")));
        rowHeaders.SetStyle((OlapGridElementStyle)info.GetValue(StringDecoder.Decode("ᒻᓘᓠᒱᓎᓊᓍᓎᓛᒼᓝᓢᓕᓎ"), typeof(OlapGridElementStyle)));
        columnHeaders.SetStyle((OlapGridElementStyle)info.GetValue(StringDecoder.Decode("ᒬᓘᓕᓞᓖᓗᒱᓎᓊᓍᓎᓛᒼᓝᓢᓕᓎ"), typeof(OlapGridElementStyle)));
    }

    #endregion

    #region interface
    /// <summary>
    /// With no rows, the manager's no-data title is used, or a fixed fallback when there is no
    /// manager; otherwise the manager builds the title, with the title label passed in only when it
    /// is not empty.
    /// </summary>
    internal string GetDisplayTitle()
    {
        if (dataTable == null || dataTable.Rows.Count == 0)
        {
            if (GetOlapManager() != null)
            {
                return olapManager.LocalizableStrings.NoDataChartTitle;
            }
            return StringDecoder.Decode("ᒷᓘᒉᒭᓊᓝᓊᒉᒪᓟᓊᓒᓕᓊᓋᓕᓎ");
        }
        if (olapManager != null)
        {
            if (String.Empty == GetTitleHolder().GetLabel())
            {
                return olapManager.GetDataTitle();
            }
            return olapManager.GetDataTitle(GetTitleHolder().GetLabel());
        }

        return GetTitleHolder().GetLabel();
    }

    /// <summary>
    /// Points every style at the grid, including the two layout styles; call it again after any
    /// style or layout is replaced, because the new objects do not point at the grid.
    /// </summary>
    internal void ApplyStyles(OlapGrid grid)
    {
        totalsStyle.Grid = grid;
        titleHolder.GetElementStyle().Grid = grid;
        rowHeaders.GetStyle().Grid = grid;
        interlacedRowsStyle.Grid = grid;
        dataAreaStyle.Grid = grid;
        columnHeaders.GetStyle().Grid = grid;
    }

    /// <summary>
    /// Striping needs the option on, a non-empty back colour in the interlaced style, and an odd
    /// index: index 3 is striped, index 0 and 2 are not.
    /// </summary>
    internal bool IsAlternateRow(int index)
    {
        return (showAlternateRows && interlacedRowsStyle.BackColor != System.Drawing.Color.Empty && index % 2 != 0);
    }

    /// <summary>
    /// Columns without the decoded total flag count as non-total; AddKnownColumn and
    /// createChartTable always set it.
    /// </summary>
    internal bool IsTotalColumn(DataColumn column)
    {
        if (!column.ExtendedProperties.ContainsKey(StringDecoder.Decode("ᓝᓘᓝᓊᓕ")))
            return false;
        return (bool)column.ExtendedProperties[StringDecoder.Decode("ᓝᓘᓝᓊᓕ")];
    }

    /// <summary>
    /// Indexes past the row layout's items, or a null item, give false.
    /// </summary>
    internal bool IsTotalRow(int index)
    {
        if (index < rowHeaders.GetItems().Count)
        {
            HeaderItem item = rowHeaders.GetItems()[index];
            if (item != null)
                return item.GetItemType() == HeaderItemType.Total;
        }
        return false;
    }

    #region methods
    /// <summary>
    ///  checks if the member is a calculation memeber or KPI member
    /// </summary>
    /// <param name="member"></param>
    /// <returns></returns>
    internal bool IsMeasureMember(Member member)
    {
        // The dimension Name is compared with the literal "Measures" and with the KPI dimension
        // name; any missing link in the parent chain gives false.
        return member != null
            && member.ParentLevel != null
            && member.ParentLevel.ParentHierarchy != null
            && member.ParentLevel.ParentHierarchy.ParentDimension != null
            && (member.ParentLevel.ParentHierarchy.ParentDimension.Name == "Measures"
            || member.ParentLevel.ParentHierarchy.ParentDimension.Name == Dundas.Olap.Manager.OlapManager.KpisName);
    }

    internal bool IsTotalHeader(HeaderItem ht)
    {
        return (HeaderItemType.Total == ht.GetItemType());
    }

    #endregion

    /// <summary>
    /// The decoded format receives the parent dimension caption and the member caption.
    /// </summary>
    private string createMemberDescription(Member member)
    {
        return string.Format(StringDecoder.Decode("ᓤᒙᓦᒣᒉᓤᒚᓦ"), GetParentDimension(member), member.Caption);
    }

    private string getParentHierarchyNameForMember(Member member)
    {
        if ( member.ParentLevel != null && member.ParentLevel.ParentHierarchy != null)
        return member.ParentLevel.ParentHierarchy.Caption;
        return string.Empty;

    }

    /// <summary>
    /// The first member is added alone; each later member is combined with a separator through the
    /// decoded format, using a line break for tooltips and a decoded inline separator otherwise. A
    /// null or empty tuple gives an empty string.
    /// </summary>
    private string createSummaryText(Tuple tuple, bool forToolTip)
    {
        StringBuilder sb = new StringBuilder();
        if (tuple != null && tuple.Members.Count > 0)
        {
            Member firstMember = tuple.Members[0];
            sb.Append(createMemberDescription(firstMember));
            for (int i = 1; i < tuple.Members.Count; i++)
            {
                firstMember = tuple.Members[i];
                sb.AppendFormat(StringDecoder.Decode("ᓤᒚᓦᓤᒙᓦ"), createMemberDescription(firstMember), (forToolTip ? Environment.NewLine : StringDecoder.Decode("ᒕᒉ")));
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// Both indexes must fall inside their layouts, otherwise the result is empty. The row summary
    /// gets a trailing separator only when it is not empty, so that the column summary follows it.
    /// </summary>
    internal string GetCellTooltip(int row, int column, bool forToolTip)
    {
        HeaderItem rowLabels = null;
        HeaderItem colLabels = null;
        if (row < rowHeaders.GetItems().Count)
        {
            rowLabels = rowHeaders.GetItems()[row];
        }
        if (column < columnHeaders.GetItems().Count)
        {
            colLabels = columnHeaders.GetItems()[column];
        }
        if ( rowLabels ==null || colLabels== null)
        {
            return string.Empty;
        }

        string rowSummary= string.Empty;
        string colSummary= string.Empty;
        rowSummary = createSummaryText(rowLabels.GetTuple(), forToolTip);

        if ( rowSummary.Length >0)
        {
            if (forToolTip)
            {
                rowSummary = rowSummary + Environment.NewLine;
            }
            else
            {
                rowSummary = rowSummary + StringDecoder.Decode("ᒕᒉ");
            }
        }
        colSummary = createSummaryText(colLabels.GetTuple(), forToolTip);
        return rowSummary + colSummary;
   }

    /// <summary>
    /// When swapAxes is set the meaning of rows is inverted: GetRowTuple then reads rowHeaders and
    /// GetColumnTuple reads columnHeaders; with swapAxes off the two are exchanged. An index past
    /// the chosen layout gives null.
    /// </summary>
    private Tuple GetTupleForMember(int index, bool rows)
    {
        if (swapAxes)
            rows = !rows;
        Tuple tuple = null;
        GridLayoutBase labels;
        if (!rows)
            labels = rowHeaders;
        else
            labels = columnHeaders;
        if (index < labels.GetItems().Count)
        {
            HeaderItem lc = labels.GetItems()[index];
            tuple = lc.GetTuple();
        }
        return tuple;
    }

    internal Tuple GetRowTuple(int index)
    {
        return GetTupleForMember(index, true);
    }

    internal Tuple GetColumnTuple(int index)
    {
        return GetTupleForMember(index, false);
    }

    /// <summary>
    /// Compares string hash codes: a level matches when the hash of its UniqueName or Name equals
    /// rowLabelIndex, and then a member of that level when the hash of its UniqueName equals
    /// columnLabelIndex. The first match in schema order wins; level keeps the last matching level
    /// even if the result is null.
    /// </summary>
    internal Member FindMemberByHash(int rowLabelIndex, int columnLabelIndex, out Dundas.Olap.Data.Level level)
    {
        level = null;
        CubeDataSchema schema = olapManager.GetDataSchema();
        
        foreach (Dundas.Olap.Data.Dimension dim in schema.Dimensions)
        {
            foreach (Hierarchy hierarchy in dim.Hierarchies)
            {
                foreach (Dundas.Olap.Data.Level tupleLevel in hierarchy.Levels)
                {
                    if (rowLabelIndex == tupleLevel.UniqueName.GetHashCode() || rowLabelIndex == tupleLevel.Name.GetHashCode())
                    {
                        level = tupleLevel;

                        foreach (Member tupleMember in level.Members)
                        {
                            if (tupleMember.UniqueName.GetHashCode() == columnLabelIndex)
                            {
                                return tupleMember;
                            }
                        }
                    }
                }
            }
        }
        return null;
    }

    internal void LoadAxis(Dundas.Olap.Manager.DataAxisType axisType, string dimensionName, bool createNew)
    {
        AxisDescriptor axisDescriptor = olapManager.GetAxisDescriptor(axisType);
    }

    /// <summary>
    /// A member without a level gives an empty string. A member of a hierarchy named "Measures"
    /// gives the literal "Measures"; any other gives its dimension caption.
    /// </summary>
    private string GetParentDimension( Member member)
    {
        if (member.ParentLevel == null)
            return string.Empty;
        if (member.ParentLevel.ParentHierarchy.Name != "Measures")
        {
            return member.ParentLevel.ParentHierarchy.ParentDimension.Caption;
        }
        return "Measures";
    }

    /// <summary>
    /// This function will generate a table for one row value
    /// </summary>
    void AddRowToTable(Tuple tuple)
    {
        // One slot per column; cells that cannot be found stay null in the loaded row.
        object[] vals = new object[offsets.Count];

        for (int i = 0; i < offsets.Count; i++)
        {
            Cell cell = null;
            // Both properties are set by AddKnownColumn, so this runs only on a table built by
            // AddKnownColumn and before createChartTable transposes it.
            bool isTotalColumn = (bool)dataTable.Columns[i].ExtendedProperties[StringDecoder.Decode("ᓝᓘᓝᓊᓕ")];
            Tuple columnTuple = (Tuple)dataTable.Columns[i].ExtendedProperties[StringDecoder.Decode("ᒽᓞᓙᓕᓎ")];
            
            // A total on either side cannot come from the main cell set; findRowColumn picks the
            // totals cell set and returns the axis-0 tuple as Value, which is used first to match
            // the main lookup's coordinate order.
            if (isTotalColumn || tuple.IsTotals)
            {
                CellSet cellSet;
                KeyValuePair<Tuple,Tuple> tuples = this.findRowColumn(tuple,columnTuple, out cellSet);
              
                if (cellSet != null && tuples.Value != null && tuples.Key != null)
                {
                    cell = cellSet.GetCell(new int[] { tuples.Value.OrdinalPosition, tuples.Key.OrdinalPosition});
                }
                cellSet = null;
            }
            else
            {
                // Column ordinal first, row ordinal second, the coordinate order the main cell set
                // uses for axis 0 and axis 1.
                cell = gridData.GetCell(new int[] { offsets[i], tuple.OrdinalPosition });
            }

            if (cell != null)
            {
                string formattedCellValue = string.Empty;
                // A cell with no value shows the empty-cell text; otherwise the provider's
                // formatted text is kept as plain text, not an image.
                CellValue cellValue = new CellValue(cell.Value == null ? GetEmptyCellValue() : cell.FormattedValue, false);
                if (cell.Value != null)
                {
                    if (formatCells)
                    {
                       int tupleAxis;
                        // tupleAxis is the other axis: processing axis 1 gives 0, and processing
                        // axis 0 gives 1.
                        if (memberHandlingRowAxisIndex == 0)
                            tupleAxis = 1;
                        else
                            tupleAxis = 0;
                        // The row tuple is checked for a KPI image on its own axis first and the
                        // column tuple on the other axis second; any non-empty result replaces the
                        // text and marks the cell as an image.
                        formattedCellValue = getFormattedCellText(tuple, memberHandlingRowAxisIndex, cell.Value);
                        if (string.IsNullOrEmpty(formattedCellValue))
                        {
                            formattedCellValue = getFormattedCellText(columnTuple, tupleAxis, cell.Value);
                        }

                    }
                    if (!string.IsNullOrEmpty(formattedCellValue))
                    {
                        cellValue = new CellValue(formattedCellValue, true);
                    }
                }
                // A cell that has the decoded property is flagged as marked; IsCellError reads the
                // flag back from the stored string.
                if (cell.Properties.FindByName(StringDecoder.Decode("ᓎᓛᓛᓘᓛᒬᓘᓍᓎ")) != null)
                {
                    cellValue.isMarked = true;
                }

                vals[i] = cellValue.SerializeCellValue();
            }
        }
        // LoadDataRow with true accepts the new row at once, so the table holds no pending
        // changes.
        dataTable.LoadDataRow(vals, true);
    }

    private string getFormattedCellText(Tuple tuple, int axisIndex, object cellValue)
    {
        string cellStyle;
        // Only the returned text is used; the style the helper returns is discarded.
        return OlapHelper.GetKpiImageForMember(GetOlapManager(), tuple, axisIndex, cellValue, out cellStyle);
    }

    /// <summary>
    /// Linear search by ordinal; null when no tuple on the axis has that ordinal.
    /// </summary>
    private Tuple getParentTuple(Axis tupleAxis, int index)
    {
        foreach (Tuple tup in tupleAxis.TupleSet)
        {
            if (tup.OrdinalPosition == index)
            {
                return tup;
            }
        }
        return null;

    }

    /// <summary>
    /// Adds the known column.
    /// </summary>
    /// <param name="tuple">The tuple.</param>
    void AddKnownColumn(Tuple tuple)
    {
        // A column counts as a total when its tuple is a totals tuple or a measures-only tuple
        // whose other members are all top level.
        System.Data.DataColumn column = new System.Data.DataColumn();
        column.ExtendedProperties.Add(StringDecoder.Decode("ᓝᓘᓝᓊᓕ"), tuple.IsTotals || IsDummyTupleForMeasuresDimension(tuple));
        dataTable.Columns.Add(column);
        // The column keeps its tuple so AddRowToTable can pass it to findRowColumn and to the KPI
        // formatting.
        column.ExtendedProperties.Add(StringDecoder.Decode("ᒽᓞᓙᓕᓎ"), tuple);
        if (tuple.IsTotals)
        {
            // Every column records its tuple ordinal, total or not, so offsets stays one-to-one
            // with the columns.
            offsets.Add(tuple.OrdinalPosition);
        }
        else
        {
            offsets.Add(tuple.OrdinalPosition);
        }
    }
    
    /// <summary>
    /// Returns null when the totals style's WordWrap flag is off (the same flag Refresh uses to
    /// decide on building the hierarchy) or when the parent already owns a total cell, so each
    /// parent gets at most one.
    /// </summary>
    private HeaderCell createTotalCell(string uniqueName, HeaderItem parent, bool isTotal)
    {
        if (!GetTotalsStyle().WordWrap)
        {
            return null;
        }
        if (parent != null && parent.GetTotalCell() != null)
        {
            return null;
        }
        HeaderCell totalCell = new HeaderCell(StringDecoder.Decode("ᒽᓘᓝᓊᓕ"), HeaderState.None);
        totalCell.SetParent(parent);
        if (parent != null)
        {
            totalCell.SetTuple(parent.GetTuple());
        }
        if (parent != null)
        {
            parent.SetTotalCell(totalCell);
        }
        // The key is the given unique name plus a decoded suffix, keeping it apart from the key of
        // the row it totals.
        totalCell.SetKey(uniqueName + StringDecoder.Decode("ᒗᒽᓘᓝᓊᓕ"));
        return totalCell;
    }

    /// <summary>
    /// Copies every member but the last and then adds the last member's parent, so a last member
    /// with no parent yields a shorter tuple. The tuple must have at least one member. The last
    /// member's missing ParentLevel is resolved from the schema and written back onto the member.
    /// </summary>
    private Tuple createParentTuple(Tuple tuple)
    {
        Tuple parentTuple = new Tuple();
        Member member;
        for (int i = 0; i < tuple.Members.Count - 1; i++)
        {
            member = tuple.Members[i];
            parentTuple.Members.Add(member);
        }
        member = tuple.Members[tuple.Members.Count - 1];
        if (member.ParentLevel == null)
        {
            Level level = olapManager.GetDataSchema().FindLevelByUniqueName(member.LevelUniqueName);
            member.ParentLevel = level;
        }
        if (member.ParentMember != null)
        {
            parentTuple.Members.Add(member.ParentMember);
        }
        return parentTuple;
    }

    private HeaderItem getCachedHeader(string uniqueName, long index)
    {
        // Out-of-range positions and slots whose item has a different key both give null, so a
        // stale slot is never reused for another tuple.
        if (index < 0L || rowslist.Count - 1 < index)
        {
            return null;
        }
        int position = (int)index;
        HeaderItem item = rowslist[position];
        if (item != null && item.GetKey() == uniqueName)
        {
            return item;
        }
        return null;
    }

    /// <summary>
    /// Finds or creates the header item for a tuple and hooks it into the tree. Its slot in
    /// rowslist is the member's hierarchy offset plus its level depth; for example indices [0, 3]
    /// and a second-member depth of 2 give slot 5, with the parent at slot 4 when the parent's
    /// depth is 1. Returns true only when a new item has no parent and is therefore a new root.
    /// </summary>
    private bool addMemberRow(Member member, List<HeaderItem> rowList, bool addTotal, out bool totalInserted, Tuple tuple, HeaderItem parent, DimensionDescriptor typedDimension)
    {
        string uniqueName = tuple.ToUniqueString();
        string parentUniqueName = createParentTuple(tuple).ToUniqueString();
        totalInserted = false;
        bool isNewRoot = true;
        // indices must have been filled by CollectDimensionMembers for this tuple, or the lookup
        // throws or picks a wrong slot.
        long index = indices[tuple.Members.Count - 1];
        long parentIndex = index;
        if (member.ParentMember != null)
        {
            parentIndex += member.ParentMember.LevelDepth;
        }
        // A cached header for the parent tuple takes priority over the parent passed in by the
        // caller.
        HeaderItem cachedParent = getCachedHeader(parentUniqueName, parentIndex);
        if (cachedParent != null)
        {
            parent = cachedParent;
        }
        HeaderCell totalCell = null;
        index += member.LevelDepth;
        HeaderItem item = getCachedHeader(uniqueName, index);
        if (item == null)
        {
            // Falls back to the member Name when the caption is empty.
            string caption = string.Empty != member.Caption ? member.Caption : member.Name;
            item = new HeaderItem(caption, calculateHeaderState(member, tuple, typedDimension));
            item.SetKey(uniqueName);
            item.SetParent(parent);
            cacheHeader(item, index);
            if (parent != null)
            {
                if (addTotal)
                {
                    // The parent's total cell is added before its first child and only below level
                    // 0; clearing addTotal afterwards stops the insert step at the end from adding
                    // it again.
                    if (parent.GetTotalCell() == null && member.LevelDepth > 0L)
                    {
                        totalCell = createTotalCell(member.ParentMember.UniqueName, parent, true);
                        if (totalCell != null)
                        {
                            parent.SetTotalCell(totalCell);
                            parent.GetChildren().Add(totalCell);
                        }
                    }
                    addTotal = false;
                }
                parent.GetChildren().Add(item);
                isNewRoot = false;
            }
            List<HeaderItem> siblings = null;
            // Every new item is registered under its parent tuple, whether or not that parent
            // exists yet.
            if (!rowHolder.TryGetValue(parentUniqueName, out siblings))
            {
                siblings = new List<HeaderItem>();
                rowHolder[parentUniqueName] = siblings;
            }
            siblings.Add(item);
            if (item != null)
            {
                rowList.Add(item);
            }
            // The previous new item recorded this tuple as its parent, so the rows already held
            // under this key are detached from their old parents and from the top-level list, then
            // moved under the new item.
            if (lastRowUniqueName == uniqueName)
            {
                List<HeaderItem> children = null;
                if (rowHolder.TryGetValue(uniqueName, out children))
                {
                    HeaderItem oldParent;
                    foreach (HeaderItem child in children)
                    {
                        oldParent = child.GetParent();
                        if (oldParent != null)
                        {
                            oldParent.GetChildren().Remove(child);
                        }
                        child.SetParent(item);
                        currentHeaders.Remove(child);
                    }
                    item.GetChildren().AddRange(children);
                    foreach (HeaderItem child in children)
                    {
                        child.SetParent(item);
                    }
                    rowHolder.Remove(uniqueName);
                }
                // A totals tuple also gets its own total cell here, once.
                if (tuple.IsTotals)
                {
                    if (item.GetTotalCell() == null)
                    {
                        totalCell = createTotalCell(member.UniqueName, item, true);
                        if (totalCell != null)
                        {
                            item.SetTotalCell(totalCell);
                            item.GetChildren().Add(totalCell);
                        }
                    }
                    addTotal = false;
                }
            }
            // Recording the parent key lets the next new item detect that it is this item's
            // parent.
            lastRowUniqueName = parentUniqueName;
        }
        else
        {
            // A cached item is reused: it is listed again, given a total cell if its tuple is a
            // totals tuple, and never treated as a new root.
            if (tuple.IsTotals)
            {
                if (item.GetTotalCell() == null)
                {
                    totalCell = createTotalCell(member.UniqueName, item, true);
                    if (totalCell != null)
                    {
                        item.SetTotalCell(totalCell);
                        item.GetChildren().Add(totalCell);
                    }
                }
                addTotal = false;
            }
            isNewRoot = false;
            rowList.Add(item);
        }

        // A total cell is still wanted for a child that is not a total: it is keyed by the tuple
        // with the last member replaced by its parent, but it is only inserted when
        // createTotalCell returns one for this parent.
        if (addTotal && member.ParentMember != null && !tuple.IsTotals)
        {
            Tuple parentTuple = new Tuple();
            for (int i = 0; i < tuple.Members.Count - 1; i++)
            {
                parentTuple.Members.Add(tuple.Members[i]);
            }
            parentTuple.Members.Add(member.ParentMember);
            totalCell = createTotalCell(parentTuple.ToUniqueString(), parent, true);
        }
        if (totalCell != null)
        {
            if (addTotal)
            {
                // The total is placed first in the caller's list, and totalInserted tells the
                // caller that this happened.
                rowList.Insert(0, totalCell);
                totalInserted = true;
            }
        }
        // The item always ends up holding the tuple passed in, which may be a shared grid tuple
        // from createTuple.
        item.SetTuple(tuple);
        return isNewRoot;
    }

    /// <summary>
    /// Pads rowslist with nulls up to the position and stores the item there. For example, with
    /// Count 2 and position 4 the loop adds three nulls, giving Count 5, and slot 4 receives the
    /// item. Negative positions are ignored.
    /// </summary>
    private void cacheHeader(HeaderItem item, long index)
    {
        int position = (int)index;
        if (position < 0)
        {
            return;
        }
        for (int i = rowslist.Count - 1; i < position; i++)
        {
            rowslist.Add(null);
        }
        rowslist[position] = item;
    }

    /// <summary>
    /// Drilling must be allowed by the model and by the manager, and the member's dimension must be
    /// on an axis; a member without children is always None. Expanded needs both the member's own
    /// flag and the manager to agree that the tuple is drilled down; otherwise the state is
    /// Collapsed.
    /// </summary>
    private HeaderState calculateHeaderState(Member m, Tuple tpl, DimensionDescriptor typedDimension)
    {
        if (!allowDrillDown || !GetOlapManager().CanDrillDownMembers()
            || null == typedDimension)
        {
            return HeaderState.None;
        }
        if (!m.HasChildMembers)
        {
            return  HeaderState.None;
        }

        if (!m.DrilledDown || !olapManager.IsMemberDrilledDown(tpl))
        {
            return HeaderState.Collapsed;
        }
        return HeaderState.Expanded;
    }

    /// <summary>
    /// True when the first member is not a measure and every member is either a measure or top
    /// level; for example a top-level "All" member followed by a measure gives true, and an empty
    /// tuple gives false.
    /// </summary>
    private bool IsDummyTupleForMeasuresDimension(Tuple tuple)
    {
        if (tuple.Members.Count == 0 ||
            IsMeasureMember(tuple.Members[0]))
            return false;
        foreach (Member member in tuple.Members)
        {
            if (!IsMeasureMember(member) && !member.IsTopLevelMember)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Resolves a missing ParentLevel by level unique name and then by name, writing it back onto
    /// the member, and looks up the descriptor by dimension UniqueName and then Name. Needs
    /// dimensionsByName from Refresh. Exceptions are passed to the manager, and whatever was found
    /// so far is returned.
    /// </summary>
    DimensionDescriptor GetTypedDimension(Member m)
    {
        DimensionDescriptor dimensionDescriptor = null;
        if (m == null)
            return null;

        try
        {
            if (m.ParentLevel == null)
            {

                Level lev = olapManager.GetDataSchema().FindLevelByUniqueName(m.LevelUniqueName);
                if (lev == null)
                {
                    lev = olapManager.GetDataSchema().FindLevelByName(m.LevelUniqueName);
                    if (lev == null)
                        return null;
                }
                m.ParentLevel = lev;
            }
            if (!this.dimensionsByName.TryGetValue(m.ParentLevel.ParentHierarchy.ParentDimension.UniqueName, out dimensionDescriptor))
                this.dimensionsByName.TryGetValue(m.ParentLevel.ParentHierarchy.ParentDimension.Name, out dimensionDescriptor);
        }
        catch (Exception e)
        {
            olapManager.OnErrorDetected(e);
        }

        return dimensionDescriptor;
    }

    /// <summary>
    /// A member that is not drilled down never counts. Otherwise it counts when its descriptor
    /// lists it as a parent, or when the manager reports the prefix tuple (members before the index
    /// plus this member) as drilled down, except when that prefix is a measures-only tuple.
    /// </summary>
    private bool IsMemberItsOwnParent(MemberCollection members, int memberIndex, Member newMember)
    {
        if (newMember == null)
            return false;
        if (!newMember.DrilledDown)
            return false;
        DimensionDescriptor dim = GetTypedDimension(newMember);
        if (
            null != dim &&
            dim.ParentList.Contains(newMember.UniqueName))
        {
            return true;
        }
        Tuple tup = new Tuple();
        for (int i = 0; i < members.Count; i++)
        {
            if (i != memberIndex)
            {
                tup.Members.Add(members[i]);
            }
            else
            {
                tup.Members.Add(newMember);
                break;
            }
        }
        if (IsDummyTupleForMeasuresDimension(tup))
        {
            return false;
        }
        return GetOlapManager().IsMemberDrilledDown(tup);

    }

    /// <summary>
    /// Stops at the first member whose Name is empty, or at the first member with a non-top-level
    /// parent that is drilled down without being its own parent; in both cases it returns true.
    /// </summary>
    private bool IsTopLevelMemberDrilledDown(Tuple tup)
    {
        for (int i = 0; i < tup.Members.Count; i++)
        {
            Member m = tup.Members[i];
            if ( m.Name == string.Empty)
            {
                return true;
            }
            if (m.ParentMember != null && !m.ParentMember.IsTopLevelMember)
            {
                if (m.ParentMember.DrilledDown && !IsMemberItsOwnParent(tup.Members, i, m.ParentMember))
                {
                    return true;
                }
            }
            
        }
        return false;
    }

    /// <summary>
    /// Looks up the descriptor's level in the current cube schema by unique name and then by name,
    /// and caches the result even when it is null, so a missing level is not looked up again until
    /// Refresh clears the cache.
    /// </summary>
    private Level GetTypedLevel(DimensionDescriptor typedDim)
    {
        Level typedLevel = null;
        if (null == typedDim)
            return null;
        if (filterDimensionDescriptorLevel.ContainsKey(typedDim))
        {
            typedLevel = filterDimensionDescriptorLevel[typedDim];
        }
        else
        {
            typedLevel = olapManager.DataProvider.GetDataSchema(olapManager.CurrentCubeName).FindLevelByUniqueName(typedDim.LevelName);
            if (typedLevel == null)
            {
                typedLevel = olapManager.DataProvider.GetDataSchema(olapManager.CurrentCubeName).FindLevelByName(typedDim.LevelName);

            }
            filterDimensionDescriptorLevel[typedDim] = typedLevel;
        }
        return typedLevel;
    }

    private void processNamedSetTuple(Tuple tuple, TupleAction otherTupleMethod, List<HeaderItem> rowList, bool buildRowHierarchy, bool isInSecondPartOfRowAxis )
    {
        // A null tuple, including one createTuple declined to build, is ignored without moving
        // currentOrdinal.
        if (tuple == null )  
        {
            return;
        }
        MemberCollection members = tuple.Members;
        // In hierarchy mode each non-total tuple is first compared with the previous one to emit
        // the parent totals between them; the LastTuple pass stops right after that comparison.
        if (buildRowHierarchy && !tuple.IsTotals)
        {
            if (tupleMembers.Count > 0)
            {
                MemberCollection tmpTuple = new MemberCollection(this);
                foreach (Member m in members)
                {
                    tmpTuple.Add(m);
                }
                addMemberRow(tmpTuple, otherTupleMethod, buildRowHierarchy);
            }
            if (isInSecondPartOfRowAxis)
            {
                return;
            }
            tupleMembers.Clear();
            foreach (Member m in members)
            {
                tupleMembers.Add(m);
            }
        }

        bool showRow = true;
        bool totalInserted = false;
        HeaderItem rowSupportingObject = null;

        // A measures-only tuple gets a single root total cell and, when totals are on, a callback;
        // it never gets a member header.
        if (IsDummyTupleForMeasuresDimension(tuple))
        {
            if (buildRowHierarchy)
            {
                HeaderCell totalCell = createTotalCell(tuple.ToUniqueString(), null, false);
                if (totalCell != null)
                {
                    totalCell.SetTuple(tuple);
                    rowList.Add(totalCell);
                }
                if (totalsStyle.WordWrap)
                {
                    currentOrdinal = tuple.OrdinalPosition;
                    otherTupleMethod(tuple);
                }
            }
            currentOrdinal++;
            return;
        }
        // Without subtotals the axis is built flat, and drilled-down tuples are then dropped
        // because their children are shown instead.
        if (!showSubTotals)
        {
            buildRowHierarchy = false;
        }
        if (!buildRowHierarchy && olapManager.IsMemberDrilledDown(tuple))
        {
            currentOrdinal++;
            return;
        }
        // indices must be reset for this tuple before any addMemberRow call below uses it.
        CollectDimensionMembers(tuple.Members);

        bool tupleHasMeasureDescriptor = false;
        if (members[members.Count-1].ParentLevel != null)
        {
            tupleHasMeasureDescriptor = IsMeasureMember(members[members.Count-1]);
        }

        for (int tupleIndex = 0; tupleIndex < members.Count; tupleIndex++)
        {
            Member m = members[tupleIndex];

            string caption = m.ToString();
            // One empty or hidden member drops the whole tuple, with no header and no callback.
            if (string.Empty == caption
                || !m.Visible)
            {
                currentOrdinal++;
                return;
            }
            Dundas.Olap.Data.Level typedLevel = null;
            filterDimension = GetTypedDimension(m);
            if (null != filterDimension)
            {
                typedLevel = GetTypedLevel(filterDimension);
            }
            // A member that is its own drilled parent hides the row whenever totals or subtotals
            // are off; the break skips the remaining members and, through showRow, the callback.
            if (IsMemberItsOwnParent(members, tupleIndex, m))
            {
                if (!totalsStyle.WordWrap || !showSubTotals)
                {
                    showRow = false;
                    break;
                }
            }
            bool doExcludes = false;
            // A top-level member yields a row only in hierarchy mode with totals on, and for a
            // non-total tuple only when every later member is also top level.
            if (m.IsTopLevelMember)
            {
                if (!totalsStyle.WordWrap || !buildRowHierarchy)
                {
                    currentOrdinal++;
                    return;
                }
                if (!tuple.IsTotals)
                {
                    for (int nextMemberIndex = tupleIndex + 1; nextMemberIndex < members.Count; nextMemberIndex++)
                    {
                        Member nextMember = members[nextMemberIndex];
                        if (!nextMember.IsTopLevelMember)
                        {
                            currentOrdinal++;
                            return;
                        }

                    }
                }
                // The total cell goes under the header built for the previous member of this
                // tuple.
                if ( buildRowHierarchy && rowSupportingObject != null && null != filterDimension)
                {
                    HeaderCell newParent = createTotalCell(rowSupportingObject.GetKey(), rowSupportingObject, false);
                    if (newParent != null)
                    {
                        rowSupportingObject.SetTotalCell(newParent);
                        rowList.Add(newParent);
                    }

                }
             }
            else
            {
                if (buildRowHierarchy)
                {
                    int prevMemberIndex = tupleIndex - 1;
                    if (prevMemberIndex > -1)
                    {
                        Member prevmember = members[prevMemberIndex];
                        // For a non-first member whose previous member sits in a dimension with an
                        // All level, and no measure in play, the previous header gets a total
                        // cell; the tuple is dropped if that previous member is its own drilled
                        // parent.
                        if (!IsMeasureMember(prevmember) && !IsMeasureMember(m) && null != filterDimension && !tupleHasMeasureDescriptor && m.LevelDepth != 0
                            && (prevmember.ParentLevel.Members.Count > 0) &&
                                  (prevmember.ParentLevel.Members[0].ParentLevel.LevelType == LevelType.All))
                        {
                            if (rowSupportingObject != null)
                            {
                                HeaderCell newParent = createTotalCell(rowSupportingObject.GetKey(), rowSupportingObject, false);
                                if (newParent != null)
                                {
                                    rowSupportingObject.SetTotalCell(newParent);
                                    rowList.Add(newParent);
                                }

                            }
                            if (IsMemberItsOwnParent(members, prevMemberIndex, prevmember))
                            {
                                currentOrdinal++;
                                return;
                            }
                        }
                    }
                }

                // Members above their descriptor's typed level give no row; their parent tuple is
                // only recorded in hasDrilled.
                if (typedLevel != null && m.ParentLevel.LevelDepth < typedLevel.LevelDepth && !tuple.IsTotals)
                {
                    Tuple parentTuple = createTuple(tuple.Members, tupleIndex, m);
                    if (!hasDrilled.Contains(parentTuple.ToUniqueString()))
                    {
                        hasDrilled.Add(parentTuple.ToUniqueString());
                    }
                    return;
                }

                HeaderItem lastItem = null;
                // The last member, whose parent is drilled and has not been seen in hasDrilled,
                // asks addMemberRow for a totals cell through doExcludes.
                if (tupleIndex == members.Count - 1
                    && m.ParentMember != null
                    && IsMemberItsOwnParent(tuple.Members, tupleIndex, m.ParentMember)
                    && totalsStyle.WordWrap
                )
                {
                    if (buildRowHierarchy &&
                        !hasDrilled.Contains(createTuple(tuple.Members, tupleIndex, m.ParentMember).ToUniqueString())
                       )
                    {
                        doExcludes = true;
                    }

                }

                Member innerMostMember = m;
                HeaderItem firstItem = null;
                List<HeaderItem> tmprowslist = new List<HeaderItem>();
                bool shownamedsettuple = false;

                // Walks from the member up through its ancestors, building one header per level;
                // the first one built is the innermost, and ancestors built later are marked
                // Expanded when drilling is possible.
                do
                {
                    if (firstItem != null)
                    {
                        filterDimension = GetTypedDimension(innerMostMember);
                    }
                    tmprowslist.Clear();
                    Tuple tmpTuple = createTuple(members, tupleIndex, innerMostMember);
                    // Only the step that rebuilds the original tuple keeps its IsTotals flag;
                    // ancestor steps use grid tuples or new ones.
                    if (tmpTuple.ToUniqueString() == tuple.ToUniqueString())
                    {
                        tmpTuple.IsTotals = tuple.IsTotals;
                        doExcludes = tuple.IsTotals;
                    }

                    shownamedsettuple = addMemberRow(innerMostMember,
                            tmprowslist,
                            doExcludes,
                            out totalInserted,
                            tmpTuple,
                            rowSupportingObject,
                            filterDimension);

                    int prevTopLevelRowIndex = tmprowslist.Count - 1;

                    if (prevTopLevelRowIndex > -1)
                    {
                        lastItem = tmprowslist[prevTopLevelRowIndex];
                    }

                    if (!shownamedsettuple)
                    {
                        tmprowslist.Clear();
                    }

                    if (firstItem == null)
                    {
                        firstItem = lastItem;
                    }
                    else if (allowDrillDown && GetOlapManager().CanDrillDownMembers() && null != filterDimension)
                    {
                        lastItem.SetState(HeaderState.Expanded);
                    }

                    // this will cause us to repeat for all of the top level members
                    if (filterDimension == null || typedLevel == null || (!filterDimension.ShowAllParentLevels && typedLevel.LevelDepth >= innerMostMember.ParentLevel.LevelDepth))
                    {
                        break;
                    }

                    // Ancestor steps never ask for totals cells.
                    innerMostMember = innerMostMember.ParentMember;
                    doExcludes = false;
                } while (innerMostMember != null && LevelType.All != innerMostMember.ParentLevel.LevelType);

                // After the rows are added, the next member of the tuple nests under the innermost
                // header just built.
                rowList.AddRange(tmprowslist);
                lastItem = firstItem;

                if (lastItem != null)
                {
                    rowList = lastItem.GetChildren();
                    rowSupportingObject = lastItem;
                }
            }
        }

        if (showRow)
        {
            // The callback gets the original tuple, so table columns or rows follow the axis
            // order, not the header order.
            currentOrdinal = tuple.OrdinalPosition;
            otherTupleMethod(tuple);
        }
    }

    /// <summary>
    /// Collects the dimension members and calculates the offsets to inserting new members.
    /// </summary>
    void CollectDimensionMembers(MemberCollection memberCollection)
    {
        // Example: members from hierarchies with 3 and 4 levels give indices [0, 3]; a member
        // without a level adds nothing, so the next member starts at the same offset.
        int offset = 0;
        indices = new List<int>();
        for (int i = 0; i < memberCollection.Count; i++)
        {
            indices.Add(offset);
            if (memberCollection[i].ParentLevel != null)
                offset += memberCollection[i].ParentLevel.ParentHierarchy.Levels.Count;
        }

    }

    /// <summary>
    /// Builds the prefix of mc before index plus the given member, then returns the grid's own
    /// tuple with the same unique string when there is one, so the result carries cell-set
    /// ordinals.
    /// </summary>
    private Tuple createTuple(MemberCollection mc, int index, Member member)
    {
        Tuple newTuple = new Tuple();
        int i;
        for (i = 0; i < index; i++)
        {
            newTuple.Members.Add(mc[i]);
        }
        newTuple.Members.Add(member);

        Tuple parentTuple = gridData.GetTupleByUniqueName(newTuple.ToUniqueString());
        if (parentTuple == null)
            return newTuple;

        return parentTuple;
    }

    private void traceTuple(Tuple tuple)
    {
        // Writes the tuple's unique string and one line per member to the trace listeners.
        System.Diagnostics.Trace.WriteLine(StringDecoder.Decode("ᓍᓞᓖᓙᓒᓗᓐᒉᓝᓞᓙᓕᓎᒦ") + tuple.ToUniqueString());
        for (int i = 0; i < tuple.Members.Count; i++)
        {
            System.Diagnostics.Trace.WriteLine (string.Format(StringDecoder.Decode("ᓖᓎᓖᓋᓎᓛᓄᓤᒙᓦᓆᒦᓤᒚᓦ"), i, tuple.Members[i].UniqueName));
        }

    }

    /// <summary>
    /// Forwards the sender and arguments unchanged to every registered listener.
    /// </summary>
    protected void OnDataChanged(object sender, EventArgs e)
    {
        if (dataChanged != null)
        {
            dataChanged(sender, e);
        }
    }

    /// <summary>
    /// Used as a CountSource for the row axis in Refresh.
    /// </summary>
    private int getRowCount()
    {
        return dataTable.Rows.Count;

    }

    private int getColumnCount()
    {
        return dataTable.Columns.Count;
    }

    void processTuple(int index, TupleAction columnOrRowCallback, bool buildHierarchy)
    {
        // Sets the axis that createTuple and AddRowToTable read, then resets the per-axis header
        // state before any tuple is processed.
        memberHandlingRowAxisIndex = index;

        currentHeaders = new List<HeaderItem>();
        lastRowUniqueName = string.Empty;

        Axis axis = gridData.Axes[index];
        hasDrilled.Clear();
        tupleMembers = new MemberCollection(this);

        foreach (Tuple tuple in axis.TupleSet)
        {
            processNamedSetTuple(tuple, columnOrRowCallback, currentHeaders, buildHierarchy, false);
        }

        if (buildHierarchy)
        {
            // Without a LastTuple the members still pending from the last tuple are flushed with a
            // null target, which walks each of them up to the root.
            if (axis.LastTuple == null)
            {
                if (tupleMembers.Count>0)
                {
                    addMemberRow(null, columnOrRowCallback, buildHierarchy);
                }
                tupleMembers.Clear();
                return;
            }
            processNamedSetTuple(axis.LastTuple, columnOrRowCallback, currentHeaders, buildHierarchy, true);
        }
    }

    /// <summary>
    /// For each member position from innermost outward, walks the previous tuple's member up its
    /// parents and processes the totals tuple of each step, until it reaches the parent shared with
    /// the new tuple mc. When mc's member is deeper, mc is moved up one parent and compared again.
    /// mc null means flushing the final tuple; those tuples are built as total tuples.
    /// </summary>
    private void addMemberRow(MemberCollection mc, TupleAction columnOrRowCallback, bool buildRowHierarchy)
    {
        for (int memberIndex = tupleMembers.Count-1; memberIndex > -1 ; memberIndex--)
        {
            Member member = tupleMembers[memberIndex];
           
            // Copy of tupleMembers up to and including memberIndex; the member at memberIndex is
            // replaced as the walk rises.
            MemberCollection newMemberCollection = new MemberCollection(this);
           
           int i = 0;
           foreach (Member m in tupleMembers)
           {
               if (i++ >= memberIndex+1)
               {
                   break;
               }
               newMemberCollection.Add(m);
           }

           while (member != null && member.ParentLevel != null &&  member.ParentLevel.Members != null)
            {

                if (mc != null)
                {
                    if (mc[memberIndex].ParentLevel == null)
                    {
                        mc[memberIndex].ParentLevel = olapManager.GetDataSchema().FindLevelByUniqueName(mc[memberIndex].LevelUniqueName);
                    }
                    // Stops at a shared parent, provided the members before it also match, because
                    // the totals above that point belong to the next tuple.
                    if (member.ParentMember == mc[memberIndex].ParentMember && member.ParentMember != null
                        && (memberIndex <= 0 || tupleMembers[memberIndex - 1].UniqueName == mc[memberIndex - 1].UniqueName))
                    {
                        break;
                    }

                    if (member.LevelDepth < mc[memberIndex].LevelDepth)
                    {
                        if (mc[memberIndex].ParentMember == null)
                        {
                            break;

                        }
                        mc[memberIndex] = mc[memberIndex].ParentMember;
                        continue;
                    }

                }
                // createTuple keeps the members before memberIndex and replaces this member with
                // its parent, then queries totals for it; a null result is ignored by
                // processNamedSetTuple.
                Tuple t = createTuple(newMemberCollection, memberIndex, mc == null);
               processNamedSetTuple(t, columnOrRowCallback, currentHeaders, buildRowHierarchy, false);
                member = member.ParentMember;
                if (member != null)
                {
                    newMemberCollection[memberIndex] = member;
                }
            }
        }
    }

    private void addMemberForChart(Member member, Dundas.Olap.Data.AxisDescriptor ad)
    {
        // Adds the member to the axis descriptor: it looks for a descriptor of the same dimension
        // whose hierarchy, taken from its first member or from the manager, matches the member's
        // hierarchy. When there is none it appends a new descriptor for the dimension and level
        // name, and finally adds the member unless an equal member descriptor is already present.
        Dundas.Olap.Data.Dimension dimension = member.GetDimension(olapManager.GetDataSchema());
        DimensionDescriptor typedDim = null;
        Level typedLevel = member.ParentLevel;
        Hierarchy memberHierarchy =null;
        if (typedLevel != null)
        {
            memberHierarchy = typedLevel.ParentHierarchy;
        }
        for (int i = 0; i < ad.Dimensions.Count; i++)
        {
            Hierarchy hierarchy = null; 
            if (null != ad.Dimensions[i] && dimension.UniqueName == ad.Dimensions[i].DimensionName)
            {

                if (ad.Dimensions[i].Members.Count > 0)
                {
                    DimensionMemberDescriptor dmd = ad.Dimensions[i].Members[0];
                    Member m = olapManager.GetDataSchema().FindMemberByUniqueName(dmd.MemberUniqueName, true);
                    // if the hierarchy does not match up the the actual tuple hierarchy AND has
                    // show parents then we need to add the respective missing tuple/hierarchies
                    if (m != null && m.ParentLevel != null)
                    {
                        hierarchy = m.ParentLevel.ParentHierarchy;
                    }
                    else
                    {
                        hierarchy = olapManager.GetDimensionDescriptorHierarchy(ad.Dimensions[i]);
                    }

                }
                // A member without a level matches the first descriptor of the dimension that has
                // a hierarchy.
                if (hierarchy!= null && (memberHierarchy == null || hierarchy.UniqueName == memberHierarchy.UniqueName))
                {
                    typedDim = ad.Dimensions[i];
                    break;
                }
            }
        }
        if (null == typedDim)
        {
            if (typedLevel != null)
            {
                typedDim = new DimensionDescriptor(dimension.UniqueName, typedLevel.Name);
            }
            else
            {
                typedDim = new DimensionDescriptor(dimension.UniqueName);
            }
            ad.Dimensions.Add(typedDim);
        }
        DimensionMemberDescriptor dm = new DimensionMemberDescriptor(member.Name,member.UniqueName);
        if (!typedDim.Members.Contains(dm))
        {
            typedDim.Members.Add(dm);
        }
    }

    /// <summary>
    /// Each member of the tuple is added in turn to the descriptor.
    /// </summary>
    private void addMemberForChart(Tuple tuple, AxisDescriptor ad)
    {
        foreach (Member member in tuple.Members)
        {
            addMemberForChart(member, ad);
        }
    }

    /// <summary>
    /// Builds a non-total tuple.
    /// </summary>
    private Tuple createTuple(MemberCollection mc, int index)
    {
        return createTuple(mc, index, false);
    }

    /// <summary>
    /// Builds the totals tuple for mc: members before index are kept and each member from index on
    /// is replaced by its parent. It returns null when any of those members has no level, is a
    /// measure or has no parent, or when the checks below fail. Otherwise it queries a cell set for
    /// the tuple against the opposite axis and stores it in gridData.TotalsCellSets.
    /// </summary>
    private Tuple createTuple(MemberCollection mc, int index, bool isTotalTuple)
    {
        
        Tuple newTuple = new Tuple();
        newTuple.IsTotals = true;
        Dundas.Olap.Data.AxisDescriptor newAd = new Dundas.Olap.Data.AxisDescriptor();

        for (int i = 0; i < index; i++)
        {
            Member m = mc[i];
            addMemberForChart(m, newAd);
            newTuple.Members.Add(m);
        }
        int j;
        for (j = index; j < mc.Count; j++)
        {
            Member m = mc[j];

            if (m.ParentLevel == null)
                return null;
            if (IsMeasureMember(m))
                return null;
            if (m.ParentMember == null)
                return null;

                newTuple.Members.Add(m.ParentMember);
                addMemberForChart(m.ParentMember, newAd);
        }

        if (isTotalTuple)
        {
            if (!IsDummyTupleForMeasuresDimension(newTuple) && !isMeasureTuple(newTuple))
            {
                return null;
            }
        }
        else if (!isMeasureTuple(newTuple))
        {
            return null;
        }
        if (!showSubTotals && !IsDummyTupleForMeasuresDimension(newTuple))
            return null;

        // The query's other side is the axis not being processed: processing axis 1 uses axis 0,
        // and with swapAxes the order becomes [axis-0 descriptor, new descriptor]; processing axis
        // 0 gives [new descriptor, axis-1 descriptor].
        int sourceAxisIndex;
        if (memberHandlingRowAxisIndex != 0)
            sourceAxisIndex = 0;
        else
            sourceAxisIndex = 1;

        AxisDescriptorCollection reverseAxis = new AxisDescriptorCollection();
        if (sourceAxisIndex == 0 && swapAxes)
        {
            reverseAxis.Add(filterAxisDescriptor[sourceAxisIndex]);
            reverseAxis.Add(newAd);

        }
        else
        {
            reverseAxis.Add(newAd);
            reverseAxis.Add(filterAxisDescriptor[sourceAxisIndex]);

        }
        // The current axis's descriptor also gains the new tuple's members, so later totals
        // queries for the other axis include this total.
        addMemberForChart(newTuple, filterAxisDescriptor[memberHandlingRowAxisIndex]);
        // A query whose descriptors hold no measures or KPI dimension is not run and no tuple is
        // returned.
        bool error = DetectException(reverseAxis);
        if (error)
        {
            return null;
        }

        CellSet cellSet = olapManager.DataProvider.ExecuteCellSet(olapManager.CurrentCubeName, olapManager.GetDataSchema(), olapManager.NonEmptyCellsOnly, reverseAxis,
            olapManager.GetAxisDescriptor(DataAxisType.Filter), true);
        // synch up "member metaData"

        olapManager.UpdateMemberMetadata(cellSet);
        // Stored under the tuple's unique string; findRowColumn finds it there when AddRowToTable
        // meets this tuple.
        gridData.TotalsCellSets[newTuple.ToUniqueString()] = cellSet;
        cellSet = null;
        return newTuple;
    }

    /// <summary>
    /// Determines whether [is measure tuple] [the specified new tuple].
    /// </summary>
    /// <param name="newTuple">The new tuple.</param>
    /// <returns>
    /// 	<c>true</c> if [is measure tuple] [the specified new tuple]; otherwise, <c>false</c>.
    /// </returns>
    private bool isMeasureTuple(Tuple newTuple)
    {
        // Goes through the members counting those accepted so far; a parentless or top-level
        // member after at least one accepted member ends the check with true. Measures and KPI
        // descriptors are accepted. Other members need a typed level no deeper than their own
        // level, unless the descriptor shows all parent levels; a member without a descriptor
        // gives false.
        int tupCount = 0;
        foreach (Member member in newTuple.Members)
        {
            if (member.ParentMember == null || member.IsTopLevelMember)
            {
                if (tupCount > 0)
                    return true;
            }

            DimensionDescriptor dim = GetTypedDimension(member);
            if (null != dim)
            {
                if ("Measures" == dim.DimensionName ||
                    Dundas.Olap.Manager.OlapManager.KpisName == dim.DimensionName
                )
                {
                    tupCount++;
                    continue;
                }
            }
            Level lev = GetTypedLevel(dim);
            if (lev == null
                || ( lev.LevelDepth > member.ParentLevel.LevelDepth && !dim.ShowAllParentLevels))
            {
                return false;
            }
            tupCount++;
        }

        return true;
    }

    /// <summary>
    /// Returns false as soon as any descriptor is named "[Measures]" or the KPI name, and true
    /// otherwise, including for an empty collection.
    /// </summary>
    private bool DetectException(AxisDescriptorCollection reverseAxis)
    {
        foreach (AxisDescriptor ad in reverseAxis)
        {
            foreach (DimensionDescriptor dim in ad.Dimensions)
            {
                if (dim.DimensionName == "[Measures]" || dim.DimensionName == Dundas.Olap.Manager.OlapManager.KpisName)
                {
                    return false;
                }
            }
        }
        return true;

    }

    /// <summary>
    /// With no totals cell set for either tuple, both are looked up in the main grid. Otherwise the
    /// row tuple's totals set is tried first and then the column's, and the pair is ordered so that
    /// Value is the tuple found on axis 0. A missing tuple gives a default pair with null Key and
    /// Value and a null cellSet.
    /// </summary>
    private KeyValuePair<Tuple,Tuple> findRowColumn(Tuple tuple, Tuple columnTuple, out CellSet cellSet)
    {
        Tuple[] tuples =  new Tuple[2];
        Tuple[] temptuples = new Tuple[2];
        if ( !gridData.TotalsCellSets.ContainsKey(tuple.ToUniqueString())   &&
            !gridData.TotalsCellSets.ContainsKey(columnTuple.ToUniqueString()))
        {
            cellSet = gridData;
                return new KeyValuePair<Tuple,Tuple>(gridData.GetTupleByUniqueName(tuple.ToUniqueString()),
                    gridData.GetTupleByUniqueName(columnTuple.ToUniqueString()));

        }
        else
        {
            cellSet = null;
            temptuples[0] = tuple;
            temptuples[1] = columnTuple;
            foreach (Tuple temptuple in temptuples)
            {
                string tupleUniqueName = temptuple.ToUniqueString();
                if (gridData.TotalsCellSets.ContainsKey(tupleUniqueName))
                {
                    cellSet = gridData.TotalsCellSets[tupleUniqueName];
                    break;
                }
            }
            if (cellSet != null)
            {
                tuples[0] = cellSet.GetTupleByUniqueName(tuple.ToUniqueString());
                tuples[1] = cellSet.GetTupleByUniqueName(columnTuple.ToUniqueString());
                if (tuples[0] != null && tuples[1] != null)
                {
                    if (tuples[0].ParentAxis.Name != cellSet.Axes[0].Name)
                    {
                        return new KeyValuePair<Tuple, Tuple>(tuples[0], tuples[1]);
                    }
                    else
                    {
                        return new KeyValuePair<Tuple, Tuple>(tuples[1], tuples[0]);
                    }
                }
                
                cellSet = null;
            }

        }
        return default(KeyValuePair<Tuple, Tuple>);
    }

    private Tuple getTupleForUniqueName(string uniqueName)
    {
        Tuple tuple = new Tuple();
        CubeDataSchema schema = this.olapManager.GetDataSchema();
        string rowLabelUniqueName = uniqueName;
        // The key is a comma-separated list of "levelHash/memberHash" pairs in hex; for example
        // "1a2b/ff" gives level hash 6699 and member hash 255. An entry without '/' or with bad
        // hex throws, and an entry that resolves to no member is skipped.
        string[] values = rowLabelUniqueName.Split(',');
        foreach (string value in values)
        {
            string[] idPair = value.Split('/');
            int rowLabelIndex = Int32.Parse(idPair[0], System.Globalization.NumberStyles.AllowHexSpecifier);
            int columnLabelIndex = Int32.Parse(idPair[1], System.Globalization.NumberStyles.AllowHexSpecifier);

            Member member = OlapHelper.FindMemberByHash(olapManager, rowLabelIndex, columnLabelIndex);
            if (member != null)
            {
                tuple.Members.Add(member);
            }
        }
        return tuple;
        
    }

    /// <summary>
    /// Swaps the rows and the columns of the data table.
    /// </summary>
    void createChartTable()
    {
        // the rows turn into columns under the column headers: a total row's header makes a total column
        List<HeaderItem> rowItems = columnHeaders.GetItems();
        // newTable becomes the kept data table: it is not disposed here
        DataTable newTable = new DataTable();
        {
            // Builds one new column per old row, flagged as a total when that row's header is a
            // total, then one new row per old column; the new columns carry no tuple property.
            int i = 0;
            for (i = 0; i < dataTable.Rows.Count; i++)
            {
                System.Data.DataColumn column = new System.Data.DataColumn();
                column.ExtendedProperties[StringDecoder.Decode("ᓝᓘᓝᓊᓕ")]= i < rowItems.Count && IsTotalHeader(rowItems[i]);
                newTable.Columns.Add(column);
            }
            for (i = 0; i < dataTable.Columns.Count; i++)
            {
                object[] vals = new object[dataTable.Rows.Count];
                for (int j = 0; j < dataTable.Rows.Count; j++)
                {
                    vals[j] = dataTable.Rows[j][i];
                }
                newTable.LoadDataRow(vals, true);
            }
            // The old table is disposed before the new one takes its place, so any earlier
            // reference from ExportTable or GetTable points at a disposed table.
            dataTable.Dispose();
            dataTable = newTable;

        }

    }

    /// <summary>
    /// Reads ChildMembers on every ancestor of every member in the current data and discards the
    /// result; nothing happens without a connection or data.
    /// </summary>
    private void loadParentMembers()
    {
        if (olapManager != null && olapManager.IsConnected)
        {
            CellSet cellSet = olapManager.GetCurrentData();
            if (cellSet == null)
            {
                return;
            }
            foreach (Axis axis in cellSet.Axes)
            {
                foreach (Tuple tuple in axis.TupleSet)
                {
                    foreach (Member member in tuple.Members)
                    {
                        Member parent = member;
                        while (parent.ParentMember != null)
                        {
                            parent = parent.ParentMember;
                            object children = parent.ChildMembers;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the live table instance; it is replaced on the next Refresh or axis swap.
    /// </summary>
    internal DataTable ExportTable()
    {
        return dataTable;
    }

    internal void DrillDownByKey(string key)
    {
        // The key must use the hash format that getTupleForUniqueName parses.
        Tuple tuple = getTupleForUniqueName(key);
        DrillDownMember(tuple);
    }

    internal void DrillDownMember(Tuple tuple)
    {
        olapManager.DrillDownMember(tuple);
    }

    internal void DrillUpByKey(string key)
    {
        Tuple tuple = getTupleForUniqueName(key);
        DrillUpMember(tuple);
    }

    internal void DrillUpMember(Tuple tuple)
    {
        // Ancestors are loaded before the manager drills up.
        loadParentMembers();
        olapManager.DrillUpMember(tuple);
    }

    /// <summary>
    /// Rebuilds everything from the manager's current data, and only when both the manager and the
    /// data exist. The order matters: caches and the table are reset, then the dimension map and
    /// per-axis descriptors are built, then each axis is walked, empty results are cleared, the
    /// table is transposed if needed, and finally the layouts and the change event are updated.
    /// </summary>
    internal void Refresh()
    {
        if (olapManager == null)
        {
            return;
        }
        gridData = olapManager.GetCurrentData();
        if (gridData == null)
        {
            return;
        }
        // Header caches from the last pass would otherwise match new tuples by key and slot.
        rowHolder.Clear();
        rowslist.Clear();
        CountSource[] counters = new CountSource[] { new CountSource(getColumnCount), new CountSource(getRowCount) };
        GridLayoutBase[] layouts = new GridLayoutBase[] { columnHeaders, rowHeaders };
        List<HeaderItem>[] headers = new List<HeaderItem>[2];
        // Axis 0 tuples become columns and axis 1 tuples become rows.
        TupleAction[] actions = new TupleAction[] { new TupleAction(AddKnownColumn), new TupleAction(AddRowToTable) };
        // With swapAxes, rowHeaders receives axis 0 headers and columnHeaders receives axis 1
        // headers.
        if (swapAxes)
        {
            layouts = new GridLayoutBase[] { rowHeaders, columnHeaders };
        }
        if (dataTable != null)
        {
            dataTable.Dispose();
        }
        dataTable = new DataTable();
        currentOrdinal = 0;
        offsets.Clear();
        dimensionsByName = new Dictionary<string, DimensionDescriptor>();
        // a descriptor's level may have changed since the last refresh
        filterDimensionDescriptorLevel.Clear();
        // The first descriptor met for a dimension name wins, taken across all axis types in enum
        // order.
        foreach (DataAxisType axisType in Enum.GetValues(typeof(DataAxisType)))
        {
            foreach (DimensionDescriptor dimension in olapManager.GetAxisDescriptor(axisType).Dimensions)
            {
                hasDimensions = true;
                if (!dimensionsByName.ContainsKey(dimension.DimensionName))
                {
                    dimensionsByName.Add(dimension.DimensionName, dimension);
                }
            }
        }
        // One descriptor per cell-set axis, indexed by axis position; createTuple reads the
        // opposite entry and extends the current one.
        filterAxisDescriptor = new AxisDescriptor[2];
        int axisIndex = 0;
        foreach (Axis axis in gridData.Axes)
        {
            filterAxisDescriptor[axisIndex] = new AxisDescriptor();
            foreach (Tuple tuple in axis.TupleSet)
            {
                addMemberForChart(tuple, filterAxisDescriptor[axisIndex]);
            }
            axisIndex++;
        }
        // The loop covers every report axis descriptor but the last. Hierarchy building follows
        // the totals style's WordWrap flag and is turned off when sorting or filtering breaks the
        // hierarchy.
        for (int i = 0; i < olapManager.CurrentOlapReport.AxisDescriptors.Length - 1; i++)
        {
            currentOrdinal = 0;
            MemberSortingAndFiltering sortingAndFiltering = olapManager.CurrentOlapReport.AxisDescriptors[i].SortingAndFiltering;
            bool buildHierarchy = GetTotalsStyle().WordWrap;
            countSource = counters[i];
            if (sortingAndFiltering.IsSortedOrFiltered() && sortingAndFiltering.IsHierarchyBroken())
            {
                buildHierarchy = false;
            }
            processTuple(i, actions[i], buildHierarchy);
            headers[i] = currentHeaders;
        }
        // When either axis has no headers, both header lists and the whole table are cleared, so
        // nothing partial is shown.
        if (headers[0].Count == 0)
        {
            headers[1].Clear();
        }
        if (headers[1].Count == 0)
        {
            headers[0].Clear();
        }
        if (headers[1].Count == 0)
        {
            dataTable.Rows.Clear();
            dataTable.Columns.Clear();
        }
        if (swapAxes)
        {
            // The column layout holds axis 1 headers before createChartTable reads its items to
            // flag total columns.
            columnHeaders.SetHeaders(headers[1]);
            createChartTable();
        }
        for (int i = 0; i < olapManager.CurrentOlapReport.AxisDescriptors.Length - 1; i++)
        {
            // Both layouts end up sharing the one current table, and each layout's previous table
            // is disposed first.
            if (layouts[i].GetTable() != null)
            {
                layouts[i].GetTable().Dispose();
                layouts[i].SetTable(null);
            }
            layouts[i].SetTable(dataTable);
            layouts[i].SetHeaders(headers[i]);
        }
        OnDataChanged(this, EventArgs.Empty);
    }

    /// <summary>
    /// Exchanges the two layouts' headers and transposes the table at once, without a new query; it
    /// does nothing when the column layout has no headers.
    /// </summary>
    private void swapHeaders()
    {
        if (columnHeaders.GetHeaders() == null)
        {
            return;
        }
        List<HeaderItem> headers = new List<HeaderItem>();
        headers.AddRange(columnHeaders.GetHeaders());
        columnHeaders.SetHeaders(rowHeaders.GetHeaders());
        rowHeaders.SetHeaders(headers);
        createChartTable();
    }

    /// <summary>
    /// Writes only styles and the swap flag, under the same keys the deserialization constructor
    /// reads; data and headers are rebuilt by Refresh.
    /// </summary>
    public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
        info.AddValue(StringDecoder.Decode("ᒻᓘᓠᒼᓝᓢᓕᓎ"), dataAreaStyle);
        info.AddValue(StringDecoder.Decode("ᒲᓗᓝᓎᓛᓕᓊᓌᓎᓍᒻᓘᓠᒼᓝᓢᓕᓎ"), interlacedRowsStyle);
        info.AddValue(StringDecoder.Decode("ᒽᓒᓝᓕᓎᒼᓝᓢᓕᓎ"), titleHolder.GetElementStyle());
        info.AddValue(StringDecoder.Decode("ᒽᓛᓊᓗᓜᓙᓘᓜᓎᓍ"), swapAxes);
        info.AddValue(StringDecoder.Decode("ᒻᓘᓠᒱᓎᓊᓍᓎᓛᒼᓝᓢᓕᓎ"), GetRowHeaders().GetStyle());
        info.AddValue(StringDecoder.Decode("ᒬᓘᓕᓞᓖᓗᒱᓎᓊᓍᓎᓛᒼᓝᓢᓕᓎ"), GetColumnHeaders().GetStyle());
    }

    public string GetErrorTooltipText()
    {
        return errorTooltipText;
    }

    public void SetErrorTooltipText(string value)
    {
        errorTooltipText = value;
    }

    public bool GetFormatCells()
    {
        return formatCells;
    }

    public void SetFormatCells(bool value)
    {
        formatCells = value;
    }

    internal DataTable GetTable()
    {
        return dataTable;
    }

    internal void SetTable(DataTable value)
    {
        dataTable = value;
    }

    internal Dictionary<string, DimensionDescriptor> GetDimensionsByName()
    {
        return dimensionsByName;
    }

    internal bool GetShowSubTotals()
    {
        return showSubTotals;
    }

    internal void SetShowSubTotals(bool value)
    {
        showSubTotals = value;
    }

    internal bool HasDrillableDimensions()
    {
        return isReady && hasDimensions;
    }

    internal bool GetIsReady()
    {
        return isReady;
    }

    internal void SetIsReady(bool value)
    {
        isReady = value;
    }

    internal int GetHeaderWidth()
    {
        return headerWidth;
    }

    /// <summary>
    /// Accepts 0 to 100 inclusive and throws ArgumentException otherwise; for example 101 throws.
    /// </summary>
    internal void SetHeaderWidth(int value)
    {
        if (value < 0 || value > 100)
        {
            throw new ArgumentException(StringDecoder.Decode("ᒽᓑᓎᒉᓟᓊᓕᓞᓎᒉᓌᓊᓗᓗᓘᓝᒉᓋᓎᒉᓕᓎᓜᓜᒉᓝᓑᓊᓗᒉᒙᒉᓊᓗᓍᒉᓋᓒᓐᓐᓎᓛᒉᓝᓑᓊᓗᒉᒚᒙᒙ"));
        }
        headerWidth = value;
    }

    internal int GetHeaderHeight()
    {
        return headerHeight;
    }

    /// <summary>
    /// Same 0 to 100 inclusive range as the header width.
    /// </summary>
    internal void SetHeaderHeight(int value)
    {
        if (value < 0 || value > 100)
        {
            throw new ArgumentException(StringDecoder.Decode("ᒽᓑᓎᒉᓟᓊᓕᓞᓎᒉᓌᓊᓗᓗᓘᓝᒉᓋᓎᒉᓕᓎᓜᓜᒉᓝᓑᓊᓗᒉᒙᒉᓊᓗᓍᒉᓋᓒᓐᓐᓎᓛᒉᓝᓑᓊᓗᒉᒚᒙᒙ"));
        }
        headerHeight = value;
    }

    internal HorizontalGridLayout GetRowHeaders()
    {
        return rowHeaders;
    }

    internal void SetRowHeaders(HorizontalGridLayout value)
    {
        rowHeaders = value;
    }

    internal VerticalGridLayout GetColumnHeaders()
    {
        return columnHeaders;
    }

    internal void SetColumnHeaders(VerticalGridLayout value)
    {
        columnHeaders = value;
    }

    public OlapGridElementStyle GetInterlacedRowsStyle()
    {
        return interlacedRowsStyle;
    }

    public void SetInterlacedRowsStyle(OlapGridElementStyle value)
    {
        interlacedRowsStyle = value;
    }

    public OlapGridElementStyle GetDataAreaStyle()
    {
        return dataAreaStyle;
    }

    public void SetDataAreaStyle(OlapGridElementStyle value)
    {
        dataAreaStyle = value;
    }

    public ElementStyleHolder GetTitleHolder()
    {
        return titleHolder;
    }

    public void SetTitleHolder(ElementStyleHolder value)
    {
        titleHolder = value;
    }

    public OlapGridElementStyle GetTotalsStyle()
    {
        return totalsStyle;
    }

    public void SetTotalsStyle(OlapGridElementStyle value)
    {
        totalsStyle = value;
    }

    public bool GetShowAlternateRows()
    {
        return showAlternateRows;
    }

    public void SetShowAlternateRows(bool value)
    {
        showAlternateRows = value;
    }

    internal Dundas.Olap.Manager.OlapManager GetOlapManager()
    {
        return olapManager;
    }

    /// <summary>
    /// Setting the same manager again does nothing; a new manager takes effect on the next Refresh.
    /// </summary>
    internal void SetOlapManager(Dundas.Olap.Manager.OlapManager value)
    {
        if (value == olapManager)
            return;
        olapManager = value;
    }

    public string GetEmptyCellValue()
    {
        // A null value is returned as an empty string, so AddRowToTable never writes null text for
        // empty cells.
        if (emptyCellValue == null)
        {
            return string.Empty;
        }
        return emptyCellValue;
    }

    public void SetEmptyCellValue(string value)
    {
        emptyCellValue = value;
    }

    public bool GetAllowDrillDown()
    {
        return allowDrillDown;
    }

    public void SetAllowDrillDown(bool value)
    {
        allowDrillDown = value;
    }

    public bool GetSwapAxes()
    {
        return swapAxes;
    }

    /// <summary>
    /// An unchanged value does nothing; a change swaps the headers and transposes the current table
    /// at once, so it must not follow a Refresh that already applied the new value.
    /// </summary>
    public void SetSwapAxes(bool value)
    {
        if (value == swapAxes)
        {
            return;
        }
        swapAxes = value;
        swapHeaders();
    }

    public void AddChangedListener(EventHandler value)
    {
        dataChanged += value;
    }

    public void RemoveChangedListener(EventHandler value)
    {
        dataChanged -= value;
    }

    /// <summary>
    /// Calls DisposeResources with false, which releases nothing.
    /// </summary>
    ~OlapGridModel()
    {
        DisposeResources(false);
    }

    /// <summary>
    /// Only the disposing path releases anything: it disposes both layouts, the table and the title
    /// holder, clears and drops the lists and maps, and drops the manager. The model cannot be
    /// refreshed afterwards.
    /// </summary>
    protected void DisposeResources(bool disposing)
    {
        if (disposing)
        {
            if (columnHeaders != null)
            {
                rowHeaders.Dispose();
                columnHeaders.Dispose();
                rowHeaders = null;
                columnHeaders = null;
            }
            gridData = null;
            if (offsets != null)
            {
                offsets.Clear();
                offsets = null;
            }
            if (dimensionsByName != null)
            {
                dimensionsByName.Clear();
                dimensionsByName = null;
            }
            if (rowslist != null)
            {
                rowslist.Clear();
            }
            SetOlapManager(null);
            if (rowHolder != null)
            {
                rowHolder.Clear();
                rowHolder = null;
            }
            if (lastLevelRowlist != null)
            {
                lastLevelRowlist.Clear();
                lastLevelRowlist = null;
            }
            if (dataTable != null)
            {
                if (currentHeaders != null)
                {
                    currentHeaders.Clear();
                    currentHeaders = null;
                }
                dataTable.Dispose();
                dataTable = null;
            }
            interlacedRowsStyle = null;
            dataAreaStyle = null;
            totalsStyle = null;
            if (titleHolder != null)
            {
                titleHolder.Dispose();
            }
            titleHolder = null;
            countSource = null;
            if (indices != null)
            {
                indices.Clear();
                indices = null;
            }
            if (rowslist != null)
            {
                rowslist.Clear();
                rowslist = null;
            }
            lastRowUniqueName = null;
            gridData = null;
        }
    }

    /// <summary>
    /// Suppresses finalization once the managed parts are released.
    /// </summary>
    public void Dispose()
    {
        DisposeResources(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Arguments are column first and row second. Non-string cells and strings that do not parse
    /// count as unmarked.
    /// </summary>
    internal bool IsCellError(int column, int row)
    {
        string text = dataTable.Rows[row][column] as string;
        CellValue cellValue = CellValue.ParseCellValue(text);
        return cellValue != null && cellValue.isMarked;
    }

    #endregion

    /// <summary>
    /// Holds one grid cell: its text, whether the text is an image, and whether the cell is marked.
    /// A cell travels through the DataTable as a single string of two Boolean flags followed by its
    /// UTF-8 text in Base64.
    /// </summary>
    [Serializable]
    internal class CellValue
    {
        internal string text;
        internal bool isImage;
        internal bool isMarked;

        internal CellValue()
        {
        }

        internal CellValue(string val, bool isImage)
        {
            text = val;
            this.isImage = isImage;
        }

        /// <summary>
        /// Splits on commas and needs at least three parts; the Base64 alphabet contains no commas.
        /// Bad Boolean or Base64 parts throw instead of returning null.
        /// </summary>
        public static CellValue ParseCellValue(string value)
        {
            if (value == null)
            {
                return null;
            }
            CellValue cellValue = new CellValue();
            string[] parts = value.Split(',');
            if (parts.Length < 3)
            {
                return null;
            }
            cellValue.isMarked = bool.Parse(parts[0]);
            cellValue.isImage = bool.Parse(parts[1]);
            byte[] bytes = Convert.FromBase64String(parts[2]);
            cellValue.text = Encoding.UTF8.GetString(bytes);
            return cellValue;
        }

        /// <summary>
        /// Joins the marked flag, the image flag and the Base64 text with a decoded separator, the
        /// layout ParseCellValue reads back.
        /// </summary>
        public string SerializeCellValue()
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            return isMarked.ToString() + StringDecoder.Decode("ᒕ") + isImage.ToString() + StringDecoder.Decode("ᒕ") + Convert.ToBase64String(bytes);
        }

        public override string ToString()
        {
            return text;
        }
    }

    #region delegates definition for column and tupel
    /// <summary>
    /// Delegate definition to add tuple to columns/rows.
    /// </summary>
    /// <param name="tuple">The tuple.</param>
    private delegate void TupleAction(Tuple tuple);

    /// <summary>
    /// Supplies the current row or column count of the table; Refresh keeps one per axis.
    /// </summary>
    private delegate int CountSource();
    #endregion
}
