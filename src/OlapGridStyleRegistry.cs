/*
 * Keeps one process-wide set of default element styles, created on first use, and looks them up by
 * name. The constructor builds a global style, derives the header, selected-header, data and
 * corner styles from it by copying and overriding, and registers each style under its own name
 * plus aliases. MatchesProperty and GetFont read values from these entries, and InheritFrom
 * applies an entry to an element style.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Dundas.Olap.WinUIControls;

internal class OlapGridStyleRegistry
{
	private static OlapGridStyleRegistry s_gridStyle = null;

	private OlapGridElementStyle m_cornerCell = null;
	private OlapGridElementStyle m_headerCell = null;
	private OlapGridElementStyle m_headerCellSelected = null;
	private OlapGridElementStyle m_dataCell = null;
	private OlapGridElementStyle m_subtotalCell = null;
	private OlapGridElementStyle m_globalStyle = null;

	private SortedList<string, OlapGridElementStyle> m_styleList;

	private OlapGridStyleRegistry()
	{
		// Uses the name-taking constructor, which stores the name without consulting the registry.
		// The StyleName setter would call GetInstance before s_gridStyle is assigned, which would
		// build another registry.
		m_globalStyle = new OlapGridElementStyle(@"Global");
		m_headerCell = new OlapGridElementStyle(@"HeaderCell");
		m_headerCellSelected = new OlapGridElementStyle(@"HeaderCellSelected");
		m_dataCell = new OlapGridElementStyle(@"DataCell");
		m_subtotalCell = new OlapGridElementStyle(@"CellSubtotals");
		m_cornerCell = new OlapGridElementStyle(@"CornerHeaderCell");

		//default style attribute values
		m_globalStyle.BorderColor = Color.DarkGray;
		m_globalStyle.BorderStyle = DataGridViewCellBorderStyle.Single;
		m_globalStyle.BorderWidth = 1;
		m_globalStyle.BackColor = Color.White;
		m_globalStyle.ForeColor = Color.FromArgb(38, 72, 123);
		m_globalStyle.Alignment = OlapGridAlignment.Far;
		m_globalStyle.AlignmentVertical = OlapGridAlignment.Center;
		m_globalStyle.WordWrap = true;
		m_globalStyle.Font = new Font("Tahoma", 8f);

		// Each derived style first copies every global value and then overrides a few. The
		// subtotal style skips the copy and sets only centred alignment.
		m_cornerCell.CopyFrom(m_globalStyle);
		m_cornerCell.BackColor = Color.FromArgb(218, 226, 237);

		m_headerCell.CopyFrom(m_globalStyle);
		m_headerCell.Alignment = OlapGridAlignment.Near;
		m_headerCell.AlignmentVertical = OlapGridAlignment.Center;
		m_headerCell.BackColor = Color.FromArgb(76, 099, 134);
		m_headerCell.ForeColor = Color.White;
		m_headerCell.BorderColor = Color.DarkGray;
		m_headerCell.BorderStyle = DataGridViewCellBorderStyle.Raised;

		m_headerCellSelected.CopyFrom(m_globalStyle);
		m_headerCellSelected.BackColor = Color.FromArgb(255, 120, 147, 190);
		m_headerCellSelected.ForeColor = Color.White;
		m_headerCellSelected.Alignment = OlapGridAlignment.Near;
		m_headerCellSelected.AlignmentVertical = OlapGridAlignment.Center;
		m_headerCellSelected.BorderColor = Color.DarkGray;
		m_headerCellSelected.BorderStyle = DataGridViewCellBorderStyle.Raised;

		m_dataCell.CopyFrom(m_globalStyle);
		m_dataCell.ForeColor = Color.FromArgb(000, 048, 079);
		m_dataCell.Font = new Font(m_globalStyle.Font, FontStyle.Bold);

		m_subtotalCell.Alignment = OlapGridAlignment.Center;

		m_styleList = new SortedList<string, OlapGridElementStyle>();
		m_styleList.Add(@"HeaderCell", m_headerCell);
		m_styleList.Add(@"HeaderCellSelected", m_headerCellSelected);
		m_styleList.Add(@"DataCell", m_dataCell);
		m_styleList.Add(@"Global", m_globalStyle);
		m_styleList.Add(@"CornerHeaderCell", m_cornerCell);
		m_styleList.Add(@"CellSubtotals", m_subtotalCell);
		// the names the grid gives its styles
		m_styleList.Add(@"ColumnHeader", m_headerCell);
		m_styleList.Add(@"RowHeader", m_headerCell);
		m_styleList.Add(@"Regular", m_dataCell);
		m_styleList.Add(@"Interlaced", m_dataCell);
		m_styleList.Add(@"Total", m_cornerCell);
		m_styleList.Add(@"Title", m_subtotalCell);
	}

	/// <summary>
	/// evaluate if specific value is equal to one defined in style
	/// </summary>
	/// <param name="styleId">style</param>
	/// <param name="propName">attribute name</param>
	/// <param name="value">value to test in</param>
	/// <returns>true if value matches the style or isn't defined in it, otherwise false</returns>
	internal bool MatchesProperty(string styleId, string propName, object value)
	{
		if (value == null)
		{
			return true;
		}
		OlapGridElementStyle es;
		if (m_styleList.TryGetValue(styleId, out es))
		{
			bool rightValue = true;
			try
			{
				// the callers prefix the property names with "Cell"
				PropertyInfo propInfo = es.GetType().GetProperty(propName.Substring(4), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				object checkValue = propInfo.GetValue(es, null);
				rightValue = checkValue.Equals(value);
			}
			catch
			{
			}
			return rightValue;
		}
		else
		{
			return true;
		}
	}

	/// <summary>
	/// This method can get Font for specified element style
	/// </summary>
	/// <param name="styleId">Element style name</param>
	/// <returns>Font of element, null if there is no font defined</returns>
	internal Font GetFont(string styleId)
	{
		OlapGridElementStyle es;
		if (m_styleList.TryGetValue(styleId, out es))
		{
			return es.Font;
		}
		return null;
	}

	internal static OlapGridStyleRegistry GetInstance()
	{
		if (s_gridStyle == null)
		{
			s_gridStyle = new OlapGridStyleRegistry();
		}
		return s_gridStyle;
	}


	internal void InheritFrom(OlapGridElementStyle es)
	{
		OlapGridElementStyle st;
		// es.StyleName must not be null, because SortedList rejects null keys. An unregistered
		// name leaves es unchanged.
		if (m_styleList.TryGetValue(es.StyleName, out st))
		{
			// An entry still flagged as updating is copied in full; otherwise only the unset
			// fields of es are filled from it.
			if (!st.IsUpdating)
			{
				es.MergeWith(st);
			}
			else
			{
				es.CopyFrom(st);
			}
		}
	}
}
