/*
 * Supports an OLAP chart and grid view. LevelEntry and CustomLabelComparer supply orderings, and
 * the static OlapHelper maps KPI tuple members to registered images, resolves members from hash
 * codes, splits and filters member path strings, and rebuilds a dimension descriptor's member
 * list. RegisterKpiImages fills the manager with image bands keyed by the same image-type strings
 * that GetKpiImageForMember later passes to GetKpiImage. BuildMemberDescriptors drives
 * AddMemberWithChildren, CanAddMember and the hierarchy comparers, which share a pathMembers list
 * that the recursion shrinks as it goes. imageNames is filled once by the static constructor and
 * only read afterwards.
 */
using System;
using System.Collections.Generic;
using Dundas.Olap.Data;
using Dundas.Olap.Manager;
using Dundas.Charting.WinControl;

/// <summary>
/// Pairs a level name with a position. Sorting uses the position, while equality and hashing use
/// only the name, so two entries with the same name but different positions are Equal yet compare
/// as unequal.
/// </summary>
internal class LevelEntry : IComparable
{
    public int Position = 0;
    public string LevelName = string.Empty;

    private LevelEntry() { }
    public LevelEntry(string levelName, int position)
    {
        this.LevelName = levelName;
        this.Position = position;
    }
    #region IComparable Members

    /// <summary>
    /// Against another LevelEntry this orders by Position, so 2 versus 5 gives -1. Against a string
    /// it compares the level name with that string. Any other argument, including null, compares as
    /// 0.
    /// </summary>
    public int CompareTo(object obj)
    {
        if (obj is LevelEntry)
        {
            LevelEntry nameInfo = (LevelEntry)obj;
            if (this.Position > nameInfo.Position) return 1;
            if (this.Position == nameInfo.Position) return 0;
            return -1;
        }
        else if (obj is string)
        {
            return this.LevelName.CompareTo((string)obj);
        }
        return 0;
    }

    /// <summary>
    /// Hashes the name only, matching Equals, so a LevelEntry used as a key is found again by name
    /// regardless of Position.
    /// </summary>
    public override int GetHashCode()
    {
        return this.LevelName.GetHashCode();
    }

    /// <summary>
    /// Accepts either a LevelEntry or a plain string and compares the name in both cases; any other
    /// object falls back to reference equality.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj is LevelEntry)
        {
            if (((LevelEntry)obj).LevelName == this.LevelName)
            {
                return true;
            }
            return false;
        }
        else if (obj is string)
        {
            if ((string)obj == this.LevelName)
            {
                return true;
            }
            return false;
        }
        return base.Equals(obj);
    }

    #endregion
}

/// <summary>
/// Orders custom labels by RowIndex first and then by their From/To ranges within a row. Labels
/// whose ranges overlap, or either argument that is not a CustomLabel, compare as 0.
/// </summary>
internal class CustomLabelComparer : System.Collections.IComparer
{
    #region IComparer Members

    public int Compare(object x, object y)
    {
        CustomLabel cs = x as CustomLabel;
        CustomLabel ct = y as CustomLabel;
        if (cs != null && ct != null)
        {
            if (cs.RowIndex < ct.RowIndex) return -1;
            if (cs.RowIndex > ct.RowIndex) return 1;
            // A label that ends where the other starts comes first, so in the same row [0,2] sorts
            // before [2,4]; touching ranges do not count as overlap.
            if (cs.To <= ct.From) return -1;
            if (cs.From >= ct.To) return 1;
        }
        return 0;
    }

    #endregion
}

internal static class OlapHelper
{
    /// <summary>
    /// Built once by the static constructor and only read by GetImageName.
    /// </summary>
    private static Dictionary<string, string> imageNames;

    /// <summary>
    /// Returns the image for the KPI member in the tuple, found at the same position that the KPI
    /// dimension holds on the axis. It returns an empty string when the axis has no KPI dimension
    /// or the member matches neither suffix, and null when the named KPI is not in the schema.
    /// imageType stays empty on the empty-string paths but is already set when null is returned.
    /// </summary>
    internal static string GetKpiImageForMember(OlapManager manager, Dundas.Olap.Data.Tuple tuple,
        int axisType, object value, out string imageType)
    {
        Dundas.Olap.Data.AxisDescriptor axis = manager.GetAxisDescriptor(
            (DataAxisType)axisType);
        int kpiIndex = -1;
        int index = 0;
        imageType = string.Empty;
        // Records the index of the first dimension whose name is OlapManager.KpisName; tuple
        // members are read with the same index.
        foreach (Dundas.Olap.Data.DimensionDescriptor
                 dimension in axis.Dimensions)
        {
            if (dimension.DimensionName == OlapManager.KpisName)
            {
                kpiIndex = index;
                break;
            }
            index++;
        }

        if (kpiIndex > -1)
        {
            Dundas.Olap.Data.Member member = tuple.Members[kpiIndex];
            // Drops a fixed prefix, the decoded string's length plus four characters, from the
            // unique name, leaving the KPI name and its suffix.
            string kpiName =
                member.UniqueName.Substring(StringDecoder.Decode("ᒶᓎᓊᓜᓞᓛᓎᓜ").Length + 4);
            string graphic = string.Empty;
            // The lowercased name is tested for the suffix; the original name then has its last
            // six characters cut and is trimmed before the schema lookup.
            if (kpiName.ToLower().EndsWith(StringDecoder.Decode("ᓝᓛᓎᓗᓍᓆ")))
            {
                // This image-type string is the same encoded value used as the key for the last
                // two groups in RegisterKpiImages.
                imageType = StringDecoder.Decode("ᓝᓛᓎᓗᓍ");
                kpiName = kpiName.Substring(0, kpiName.Length - 6)
                         .Trim();
                CubeDataSchema schema = manager.GetDataSchema();
                Kpi trendKpi = schema.KPIs.FindByName(kpiName);
                if (trendKpi != null)
                {
                    graphic = trendKpi.TrendGraphic;
                }
                else
                {
                    return null;
                }
            }
            else if (kpiName.ToLower().EndsWith(StringDecoder.Decode("ᓜᓝᓊᓝᓞᓜᓆ")))
            {
                // Same steps as the branch above, but this branch cuts seven characters and uses
                // the KPI's StatusGraphic, under the image type that RegisterKpiImages uses for
                // its first three groups.
                imageType = StringDecoder.Decode("ᓜᓝᓊᓝᓞᓜ");
                kpiName = kpiName.Substring(0, kpiName.Length - 7)
                         .Trim();
                CubeDataSchema schema = manager.GetDataSchema();
                Kpi statusKpi = schema.KPIs.FindByName(kpiName);
                if (statusKpi != null)
                {
                    graphic = statusKpi.StatusGraphic;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return string.Empty;
            }

            // The cell value must convert to decimal; a value that cannot be converted makes
            // Convert.ToDecimal throw.
            decimal kpiValue = Convert.ToDecimal(value);
            return manager.GetKpiImage(imageType, graphic, kpiValue);
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Registers fifteen images in five groups of three. Each group pairs an image type with a
    /// graphic name and gives one image for each of three value bands: 0.5 to 1, -0.4999 to 0.4999,
    /// and -0.5 to -1.
    /// </summary>
    internal static void RegisterKpiImages(OlapManager manager)
    {
        if (manager == null)
        {
            // A null manager is ignored instead of raising an error.
            return;
        }
        manager.AddKpiImage(StringDecoder.Decode("ᓜᓝᓊᓝᓞᓜ"), StringDecoder.Decode("ᒻᓘᓊᓍᒉᓜᓒᓐᓗᓜ"), 0.5M, 1M,
                        StringDecoder.Decode("ᓔᓙᓒᒖᓜᓝᓊᓝᓞᓜᒖᓛᓘᓊᓍᒚᒗᓐᓒᓏ"));
        manager.AddKpiImage(StringDecoder.Decode("ᓜᓝᓊᓝᓞᓜ"), StringDecoder.Decode("ᒻᓘᓊᓍᒉᓜᓒᓐᓗᓜ"), -0.4999M, 0.4999M,
                        StringDecoder.Decode("ᓔᓙᓒᒖᓜᓝᓊᓝᓞᓜᒖᓛᓘᓊᓍᒚᒗᓐᓒᓏ"));
        manager.AddKpiImage(StringDecoder.Decode("ᓜᓝᓊᓝᓞᓜ"), StringDecoder.Decode("ᒻᓘᓊᓍᒉᓜᓒᓐᓗᓜ"), -0.5M, -1M,
                        StringDecoder.Decode("ᓔᓙᓒᒖᓜᓝᓊᓝᓞᓜᒖᓛᓘᓊᓍᒚᒗᓐᓒᓏ"));

        manager.AddKpiImage(StringDecoder.Decode("ᓜᓝᓊᓝᓞᓜ"), StringDecoder.Decode("ᒽᓛᓊᓏᓏᓒᓌᒉᓕᓒᓐᓑᓝᓜ"), 0.5M, 1M,
                        StringDecoder.Decode("ᓔᓙᓒᒖᓜᓝᓊᓝᓞᓜᒖᓕᓒᓐᓑᓝᓜᒖᓐᓛᓎᓎᓗᒗᓐᓒᓏ"));
        manager.AddKpiImage(StringDecoder.Decode("ᓜᓝᓊᓝᓞᓜ"), StringDecoder.Decode("ᒽᓛᓊᓏᓏᓒᓌᒉᓕᓒᓐᓑᓝᓜ"), -0.4999M, 0.4999M,
                        StringDecoder.Decode("ᓔᓙᓒᒖᓜᓝᓊᓝᓞᓜᒖᓕᓒᓐᓑᓝᓜᒖᓢᓎᓕᓕᓘᓠᒗᓐᓒᓏ"));
        manager.AddKpiImage(StringDecoder.Decode("ᓜᓝᓊᓝᓞᓜ"), StringDecoder.Decode("ᒽᓛᓊᓏᓏᓒᓌᒉᓕᓒᓐᓑᓝᓜ"), -0.5M, -1M,
                        StringDecoder.Decode("ᓔᓙᓒᒖᓜᓝᓊᓝᓞᓜᒖᓕᓒᓐᓑᓝᓜᒖᓛᓎᓍᒗᓐᓒᓏ"));

        manager.AddKpiImage(StringDecoder.Decode("ᓜᓝᓊᓝᓞᓜ"), StringDecoder.Decode("ᒼᓖᓒᓕᓎᓢᒉᓏᓊᓌᓎᓜ"), 0.5M, 1M,
                        StringDecoder.Decode("ᓔᓙᓒᒖᓜᓝᓊᓝᓞᓜᒖᓏᓊᓌᓎᓜᒖᓑᓊᓙᓙᓢᒗᓐᓒᓏ"));
        manager.AddKpiImage(StringDecoder.Decode("ᓜᓝᓊᓝᓞᓜ"), StringDecoder.Decode("ᒼᓖᓒᓕᓎᓢᒉᓏᓊᓌᓎᓜ"), -0.4999M, 0.4999M,
                        StringDecoder.Decode("ᓔᓙᓒᒖᓜᓝᓊᓝᓞᓜᒖᓏᓊᓌᓎᓜᒖᓗᓘᓛᓖᓊᓕᒗᓐᓒᓏ"));
        manager.AddKpiImage(StringDecoder.Decode("ᓜᓝᓊᓝᓞᓜ"), StringDecoder.Decode("ᒼᓖᓒᓕᓎᓢᒉᓏᓊᓌᓎᓜ"), -0.5M, -1M,
                        StringDecoder.Decode("ᓔᓙᓒᒖᓜᓝᓊᓝᓞᓜᒖᓏᓊᓌᓎᓜᒖᓜᓊᓍᒗᓐᓒᓏ"));


        // These three calls repeat the graphic name and image files of the group above under the
        // other image type.
        manager.AddKpiImage(StringDecoder.Decode("ᓝᓛᓎᓗᓍ"), StringDecoder.Decode("ᒼᓖᓒᓕᓎᓢᒉᓏᓊᓌᓎᓜ"), 0.5M, 1M,
                        StringDecoder.Decode("ᓔᓙᓒᒖᓜᓝᓊᓝᓞᓜᒖᓏᓊᓌᓎᓜᒖᓑᓊᓙᓙᓢᒗᓐᓒᓏ"));
        manager.AddKpiImage(StringDecoder.Decode("ᓝᓛᓎᓗᓍ"), StringDecoder.Decode("ᒼᓖᓒᓕᓎᓢᒉᓏᓊᓌᓎᓜ"), -0.4999M, 0.4999M,
                        StringDecoder.Decode("ᓔᓙᓒᒖᓜᓝᓊᓝᓞᓜᒖᓏᓊᓌᓎᓜᒖᓗᓘᓛᓖᓊᓕᒗᓐᓒᓏ"));
        manager.AddKpiImage(StringDecoder.Decode("ᓝᓛᓎᓗᓍ"), StringDecoder.Decode("ᒼᓖᓒᓕᓎᓢᒉᓏᓊᓌᓎᓜ"), -0.5M, -1M,
                        StringDecoder.Decode("ᓔᓙᓒᒖᓜᓝᓊᓝᓞᓜᒖᓏᓊᓌᓎᓜᒖᓜᓊᓍᒗᓐᓒᓏ"));


        manager.AddKpiImage(StringDecoder.Decode("ᓝᓛᓎᓗᓍ"), StringDecoder.Decode("ᒼᓝᓊᓗᓍᓊᓛᓍᒉᓊᓛᓛᓘᓠ"), 0.5M, 1M,
                        StringDecoder.Decode("ᓔᓙᓒᒖᓝᓛᓎᓗᓍᒖᓊᓛᓛᓘᓠᒚᒗᓐᓒᓏ"));
        manager.AddKpiImage(StringDecoder.Decode("ᓝᓛᓎᓗᓍ"), StringDecoder.Decode("ᒼᓝᓊᓗᓍᓊᓛᓍᒉᓊᓛᓛᓘᓠ"), -0.4999M, 0.4999M,
                        StringDecoder.Decode("ᓔᓙᓒᒖᓝᓛᓎᓗᓍᒖᓊᓛᓛᓘᓠᒙᒗᓐᓒᓏ"));
        manager.AddKpiImage(StringDecoder.Decode("ᓝᓛᓎᓗᓍ"), StringDecoder.Decode("ᒼᓝᓊᓗᓍᓊᓛᓍᒉᓊᓛᓛᓘᓠ"), -0.5M, -1M,
                        StringDecoder.Decode("ᓔᓙᓒᒖᓝᓛᓎᓗᓍᒖᓊᓛᓛᓘᓠᒖᒚᒗᓐᓒᓏ"));
    }

    /// <summary>
    /// Resolves a member from two string hash codes: the level is matched by the hash of either its
    /// UniqueName or its Name, and the member by the hash of its UniqueName. Any name with an equal
    /// hash code matches, and the first hit in schema order wins.
    /// </summary>
    internal static Member FindMemberByHash(OlapManager manager,
        int measureUniqueNameHash,
        int memberUniqueNameHash)
    {
        Level level = null;
        CubeDataSchema schema = manager.GetDataSchema();
        foreach (Dimension dimension in schema.Dimensions)
        {
            foreach (Hierarchy hierarchy in dimension.Hierarchies)
            {
                foreach (Level levelTemp in hierarchy.Levels)
                {
                    if (measureUniqueNameHash ==
                            levelTemp.UniqueName.GetHashCode() ||
                        measureUniqueNameHash == levelTemp.Name.GetHashCode())
                    {
                        // Keeps the most recently matched level even when none of its members
                        // matches, so the KPI fallback below can attach to it.
                        level = levelTemp;
                        foreach (Member m in levelTemp.Members)
                        {
                            if (m.UniqueName.GetHashCode() ==
                                memberUniqueNameHash)
                            {
                                return m;
                            }
                        }
                    }
                }
            }
        }
        // The fallback runs only when some level matched. It then builds a new Member from the KPI
        // expression whose hash matches, using the expression's measure name as the unique name.
        if (level != null && schema.KPIs != null)
        {
            KpiExpression expr =
                schema.KPIs.FindExpressionByHash(memberUniqueNameHash);
            if (expr != null)
            {
                Member m = new Member();
                m.UniqueName = expr.MeasureName;
                m.Name = expr.Name;
                m.ParentLevel = level;
                return m;
            }
        }
        return null;
    }

    /// <summary>
    /// Fills the image-name table with four entries. The keys are distinct, so Dictionary.Add does
    /// not throw here.
    /// </summary>
    static OlapHelper()
    {
        imageNames = new Dictionary<string, string>();
        imageNames.Add(StringDecoder.Decode("ᒿᓊᓕᓞᓎ"), StringDecoder.Decode("ᒴᒹᒲᒿᓊᓕᓞᓎ"));
        imageNames.Add(StringDecoder.Decode("ᒽᓛᓎᓗᓍ"), StringDecoder.Decode("ᒴᒹᒲᒽᓛᓎᓗᓍ"));
        imageNames.Add(StringDecoder.Decode("ᒼᓝᓊᓝᓞᓜ"), StringDecoder.Decode("ᒴᒹᒲᒼᓝᓊᓝᓞᓜ"));
        imageNames.Add(StringDecoder.Decode("ᒰᓘᓊᓕ"), StringDecoder.Decode("ᒴᒹᒲᒰᓘᓊᓕ"));
    }

    /// <summary>
    /// Splits a path string on either of two separators and drops empty pieces. Each separator
    /// begins with the character appended back below and ends with the one prepended back, so with
    /// pieces A, B and C the result is A plus that first character, the last character plus B plus
    /// the first character, and the last character plus C. Only the middle of each separator is
    /// lost.
    /// </summary>
    internal static string[] SplitMemberPath(string texts)
    {
        string[] items =
            texts.Split(new string[] { StringDecoder.Decode("ᓆᒕᓄ"), StringDecoder.Decode("ᓆᒕᒉᓄ") },
                        StringSplitOptions.RemoveEmptyEntries);

        // A single piece, or an empty result, is returned without changes.
        if (items.Length > 1)
        {
            items[0] = items[0] + StringDecoder.Decode("ᓆ");
            for (int c = 1; c < items.Length - 1; c++)
            {
                items[c] = StringDecoder.Decode("ᓄ") + items[c] + StringDecoder.Decode("ᓆ");
            }
            items[items.Length - 1] = StringDecoder.Decode("ᓄ") + items[items.Length - 1];
        }
        return items;
    }

    /// <summary>
    /// Removes every path string in which at least one piece resolves, by unique name and then by
    /// name, to a member of the named dimension. Pieces that resolve to no member are ignored.
    /// </summary>
    internal static void RemoveMembersInDimension(System.Collections.ArrayList items,
        CubeDataSchema schema, string dimensionName)
    {
        for (int c = 0; c < items.Count; c++)
        {
            string item = (string)items[c];
            string[] snItems = SplitMemberPath(item);
            bool needRemove = false;
            foreach (string snItem in snItems)
            {
                Member m = schema.FindMemberByUniqueName(snItem, false);
                if (m == null)
                {
                    m = schema.FindMemberByName(snItem, false);
                }
                if (m != null)
                {
                    if (m.GetDimension().Name == dimensionName)
                    {
                        needRemove = true;
                        break;
                    }
                }
            }

            if (needRemove)
            {
                // Decrementing c after removing the item keeps the loop from skipping the item
                // that moves into this slot.
                items.RemoveAt(c--);
            }
        }
    }

    /// <summary>
    /// Rebuilds the descriptor's member list from the selected members. If some selected members
    /// have ancestors that are not selected, those ancestors are collected as path members and the
    /// list is built as a tree through AddMemberWithChildren. Otherwise the list is cleared and
    /// refilled in order.
    /// </summary>
    internal static void BuildMemberDescriptors(Dundas.Olap.Data.DimensionDescriptor dimensionDesc,
        Dundas.Olap.Data.MemberCollection members, CubeDataSchema schema)
    {
        // The level is looked up by name and then by unique name; it may remain null, which
        // CanAddMember accepts.
        Level level = schema.FindLevelByName(dimensionDesc.LevelName);
        if (level == null)
        {
            level = schema.FindLevelByUniqueName(dimensionDesc.LevelName);
        }

        List<Member> pathMembers = new List<Member>();
        List<Member> memberTemp = new List<Member>();
        // Walks up from each member and collects unselected ancestors in top-down order. The chain
        // is discarded when a selected ancestor is reached, and kept when it reaches an ancestor
        // already collected.
        foreach (Member m in members)
        {
            Member pm = m.ParentMember;
            memberTemp.Clear();
            while (pm != null)
            {
                if (members.FindByUniqueName(pm.UniqueName) != null)
                {
                    memberTemp.Clear();
                    break;
                }
                else if (pathMembers.Contains(pm))
                {
                    break;
                }

                memberTemp.Insert(0, pm);

                pm = pm.ParentMember;
            }


            if (memberTemp.Count > 0)
            {
                pathMembers.AddRange(memberTemp);
            }
        }
        // Ancestors sort before their descendants, and unrelated members sort by LevelDepth.
        pathMembers.Sort(new Comparison<Member>(CompareMembers));

        if (pathMembers.Count > 0)
        {
            // AddMemberWithChildren removes descendants from pathMembers as it recurses, so c
            // advances only when a call leaves the count unchanged; otherwise the entry now at c
            // is handled next.
            for (int c = 0; c < pathMembers.Count;)
            {
                int previousCount = pathMembers.Count;
                Member member = pathMembers[c];
                AddMemberWithChildren(schema, dimensionDesc, level, members, member, pathMembers);

                if (pathMembers.Count == previousCount)
                {
                    c++;
                }
            }
        }
        else
        {
            // No ancestors were needed, so the selected members are listed flat in their original
            // order.
            dimensionDesc.Members.Clear();
            foreach (Member m in members)
            {
                Dundas.Olap.Data.DimensionMemberDescriptor desc =
                    new Dundas.Olap.Data.DimensionMemberDescriptor(m.Name,
                                                                   m.UniqueName);
                dimensionDesc.Members.Add(desc);
            }
        }
    }

    /// <summary>
    /// Adds member, then each of its selected children in the sort order of MemberSortOrder, and
    /// recurses into children that are path members, giving a depth-first order with each parent
    /// ahead of its children. Only member's own unique name goes into ParentList, and only when its
    /// descriptor was added.
    /// </summary>
    private static void AddMemberWithChildren(CubeDataSchema schema,
                          Dundas.Olap.Data.DimensionDescriptor dimensionDesc,
                          Dundas.Olap.Data.Level level,
                          Dundas.Olap.Data.MemberCollection members,
                          Dundas.Olap.Data.Member member,
                          List<Dundas.Olap.Data.Member> pathMembers)
    {
        Dundas.Olap.Data.MemberCollection childMembers =
            member.GetFilteredAndSortedChildMemberList(schema,
                                                     dimensionDesc.MemberSortOrder);

        Dundas.Olap.Data.DimensionMemberDescriptor memberDesc
            = new Dundas.Olap.Data.DimensionMemberDescriptor(member.Name,
                                                             member.
                                                                 UniqueName);
        if (CanAddMember(dimensionDesc, memberDesc, level))
        {
            dimensionDesc.Members.Add(memberDesc);
            dimensionDesc.ParentList.Add(memberDesc.MemberUniqueName);
        }
        for (int c = 0; c < childMembers.Count; c++)
        {
            Dundas.Olap.Data.Member memberChild = childMembers[c];
            if (members.FindByUniqueName(memberChild.UniqueName) != null)
            {
                memberDesc = new Dundas.Olap.Data.DimensionMemberDescriptor
                    (
                    memberChild.Name, memberChild.UniqueName);
                if (CanAddMember(dimensionDesc, memberDesc, level))
                {
                    dimensionDesc.Members.Add(memberDesc);
                }
            }
            else if (pathMembers.Contains(memberChild))
            {
                AddMemberWithChildren(schema, dimensionDesc, level, members, memberChild, pathMembers);
                // Removing the child after its subtree is written keeps the outer loop in
                // BuildMemberDescriptors from writing it again.
                pathMembers.Remove(memberChild);
            }
        }
    }

    /// <summary>
    /// Rejects a descriptor that the list already contains, and the hierarchy's default member when
    /// the level and its hierarchy are known.
    /// </summary>
    private static bool CanAddMember(Dundas.Olap.Data.DimensionDescriptor dimensionDesc,
                          Dundas.Olap.Data.DimensionMemberDescriptor
                              memberDesc,
                          Dundas.Olap.Data.Level level)
    {
        if (dimensionDesc.Members.Contains(memberDesc))
        {
            return false;
        }

        if (level != null && level.ParentHierarchy != null)
        {
            if (level.ParentHierarchy.DefaultMemberUniqueName
                    == memberDesc.MemberUniqueName)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Returns true when testMember is any ancestor of member, not just its direct parent,
    /// comparing by UniqueName. A member is never its own parent here.
    /// </summary>
    private static bool IsParent(Dundas.Olap.Data.Member member,
                                 Dundas.Olap.Data.Member testMember)
    {
        Dundas.Olap.Data.Member parentMember = member.ParentMember;
        while (parentMember != null)
        {
            if (parentMember.UniqueName == testMember.UniqueName)
            {
                return true;
            }
            parentMember = parentMember.ParentMember;
        }
        return false;
    }

    /// <summary>
    /// A descendant sorts after its ancestor: for a child and its grandparent, IsParent(child,
    /// grandparent) is true and 1 is returned. Members in separate branches fall back to
    /// LevelDepth, so equal depths give 0.
    /// </summary>
    private static int CompareByHierarchy(Dundas.Olap.Data.Member first,
                          Dundas.Olap.Data.Member second)
    {
        if (IsParent(first, second))
        {
            return 1;
        }
        else if (IsParent(second, first))
        {
            return -1;
        }
        else
        {
            return first.LevelDepth.CompareTo(second.LevelDepth);
        }
    }

    private static int CompareMembers(Member first, Member second)
    {
        return CompareByHierarchy(first, second);
    }

    /// <summary>
    /// A name that is not in the table gives an empty string rather than an exception.
    /// </summary>
    internal static string GetImageName(string name)
    {
        if (imageNames.ContainsKey(name))
        {
            return imageNames[name];
        }
        return string.Empty;
    }
}
