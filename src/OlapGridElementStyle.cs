/*
 * Holds the appearance values of one kind of grid element (alignment, colours, border, font,
 * padding, word wrap) and ties them to a named entry in OlapGridStyleRegistry. Each public setter
 * stores its value and, when the style is attached to a grid, makes that grid rebuild. Setting
 * StyleName pulls values from the registry entry of that name, either by full copy or by filling
 * only unset fields. The ShouldSerialize methods let the designer persist only values that differ
 * from that entry. MergeWith and CopyFrom combine two styles by writing fields directly.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Dundas.Olap.WinUIControls
{
	/// <summary>
	/// Style of certain elements within OlapGrid
	/// </summary>
	[ToolboxItem(false)]
	[Serializable()]
	public class OlapGridElementStyle : Component
	{

		private OlapGrid m_grid = null;
		private string m_styleName;
		private OlapGridAlignment m_alignment;
		private OlapGridAlignment m_alignmentVertical;
		private bool m_wordWrap = false;
		/// <summary>
		/// Color.Empty, a border width of 0, border style None, alignment Auto, a null font and
		/// word wrap false all act as unset markers that MergeWith fills from another style.
		/// </summary>
		private Color m_foreColor = Color.Empty;
		private Color m_backColor = Color.Empty;
		private Color m_borderColor = Color.Empty;
		private DataGridViewCellBorderStyle m_borderStyle;
		private int m_borderWidth;
		private OlapGridPadding m_padding;
		private string m_textFormat;
		private Font m_font = null;

		/// <summary>
		/// Starts true, so a style whose StyleName setter has never run reports itself as updating.
		/// InheritFrom copies such a registry entry in full instead of merging it.
		/// </summary>
		private bool m_isUpdating = true;

		/// <summary>
		/// Creates new element style based.
		/// </summary>
		public OlapGridElementStyle()
		{
			m_padding = new OlapGridPadding();
		}

		/// <summary>
		/// Creates new element style based on style provided.
		/// </summary>
		/// <param name="styleName">Style element.</param>
		public OlapGridElementStyle(string styleName)
			: this()
		{
			m_styleName = styleName;
		}

		#region Internal Properties
		internal bool IsUpdating
		{
			get
			{
				return m_isUpdating;
			}
			set
			{
				m_isUpdating = value;
			}
		}


		internal OlapGrid Grid
		{
			get
			{
				return m_grid;
			}
			set
			{
				m_grid = value;
			}
		}

		internal string StyleName
		{
			get
			{
				return m_styleName;
			}
			set
			{
				m_styleName = value;
				// The registry entry registered under the new name is applied to this instance; an
				// unregistered name leaves all values as they are. The flag is true during that
				// call and false afterwards, whatever it was before.
				m_isUpdating = true;
				// Applies changed attributes to current instance of Element Style
				OlapGridStyleRegistry.GetInstance().InheritFrom(this);
				m_isUpdating = false;
			}
		}
		#endregion

		/// <summary>
		/// Padding of each side within bounding rectangle.
		/// </summary>
		[Category("Appearance"), RefreshProperties(RefreshProperties.Repaint)]
		public virtual OlapGridPadding Padding
		{
			get
			{
				return m_padding;
			}
			set
			{
				m_padding = value;
				relayout();
			}
		}

		/// <summary>
		/// Horizontal alignment of text within element rectangle.
		/// </summary>
		[Category("Appearance"), RefreshProperties(RefreshProperties.Repaint)]
		public virtual OlapGridAlignment Alignment
		{
			get
			{
				return m_alignment;
			}
			set
			{
				m_alignment = value;
				relayout();
			}
		}

		/// <summary>
		/// Vertical alignment of text within element rectangle.
		/// </summary>
		[Category("Appearance"), RefreshProperties(RefreshProperties.Repaint)]
		public virtual OlapGridAlignment AlignmentVertical
		{
			get
			{
				return m_alignmentVertical;
			}
			set
			{
				m_alignmentVertical = value;
				relayout();
			}
		}

		/// <summary>
		/// Font of elements.
		/// </summary>
		[Category("Appearance"), RefreshProperties(RefreshProperties.Repaint), NotifyParentProperty(true)]
		public Font Font
		{
			get
			{
				return m_font;
			}
			set
			{
				m_font = value;
				this.relayout();
			}
		}

		/// <summary>
		/// Background color of elements.
		/// </summary>
		[Category("Appearance"), RefreshProperties(RefreshProperties.Repaint)]
		public System.Drawing.Color BackColor
		{
			get
			{
				return m_backColor;
			}
			set
			{
				m_backColor = value;
				this.relayout();
			}
		}

		/// <summary>
		/// Border color of elements.
		/// </summary>
		[Category("Appearance"), RefreshProperties(RefreshProperties.Repaint)]
		public System.Drawing.Color BorderColor
		{
			get
			{
				return m_borderColor;
			}
			set
			{
				m_borderColor = value;
				this.relayout();
			}
		}

		/// <summary>
		/// BorderStyle of elements.
		/// </summary>
		[Category("Appearance"), RefreshProperties(RefreshProperties.Repaint)]
		public System.Windows.Forms.DataGridViewCellBorderStyle BorderStyle
		{
			get
			{
				return m_borderStyle;
			}
			set
			{
				m_borderStyle = value;
				this.relayout();
			}
		}

		internal int BorderWidth
		{
			get
			{
				return m_borderWidth;
			}
			set
			{
				m_borderWidth = value;
				relayout();
			}
		}

		/// <summary>
		/// Foreground color of elements.
		/// </summary>
		[Category("Appearance")]
		public System.Drawing.Color ForeColor
		{
			get
			{
				return m_foreColor;
			}
			set
			{
				m_foreColor = value;
				this.relayout();
			}
		}

		internal bool WordWrap
		{
			get
			{
				return m_wordWrap;
			}
			set
			{
				m_wordWrap = value;
			}
		}
		#region Reset Property Methods
		//	Methods are used to reset properties (needed for design mode)
		internal bool ShouldSerializeWordWrap()
		{
			// Returns true only when the value differs from the registry entry of the same style
			// name. A null value or an unregistered name counts as matching, so it is not
			// serialized. The registry drops the leading "Cell" of the name, so WordWrap is the
			// property compared here.
			return !OlapGridStyleRegistry.GetInstance().MatchesProperty(m_styleName, @"CellWordWrap", m_wordWrap);
		}

		internal bool ShouldSerializeAlignment()
		{
			return !OlapGridStyleRegistry.GetInstance().MatchesProperty(m_styleName, @"CellAlignment", m_alignment);
		}

		internal bool ShouldSerializeAlignmentVertical()
		{
			return !OlapGridStyleRegistry.GetInstance().MatchesProperty(m_styleName, @"CellAlignmentVertical", m_alignmentVertical);
		}

		internal bool ShouldSerializePadding()
		{
			return !OlapGridStyleRegistry.GetInstance().MatchesProperty(m_styleName, @"CellPadding", this.Padding);
		}

		internal bool ShouldSerializeFont()
		{
			// A null font matches by definition, so ShouldSerializeFont returns false for it.
			return !OlapGridStyleRegistry.GetInstance().MatchesProperty(m_styleName, @"CellFont", this.Font);
		}

		internal bool ShouldSerializeBackColor()
		{
			return !OlapGridStyleRegistry.GetInstance().MatchesProperty(m_styleName, @"CellBackColor", this.BackColor);
		}

		internal bool ShouldSerializeBorderColor()
		{
			return !OlapGridStyleRegistry.GetInstance().MatchesProperty(m_styleName, @"CellBorderColor", this.BorderColor);
		}

		internal bool ShouldSerializeBorderStyle()
		{
			return !OlapGridStyleRegistry.GetInstance().MatchesProperty(m_styleName, @"CellBorderStyle", this.BorderStyle);
		}

		internal bool ShouldSerializeBorderWidth()
		{
			return !OlapGridStyleRegistry.GetInstance().MatchesProperty(m_styleName, @"CellBorderWidth", this.BorderWidth);
		}

		internal bool ShouldSerializeForeColor()
		{
			// Example: a HeaderCell style whose ForeColor is still White matches its registry
			// entry, so ForeColor is not serialized.
			return !OlapGridStyleRegistry.GetInstance().MatchesProperty(m_styleName, @"CellForeColor", this.m_foreColor);
		}
		#endregion

		private void relayout()
		{
			// A style with no grid only stores values; an attached one makes its grid rebuild on
			// every public property change.
			if (m_grid != null)
			{
				m_grid.RebuildGrid();
			}
		}

		/// <summary>
		/// Merges element style with style provided within a parameter.
		/// </summary>
		/// <param name="s1">Style to merge with.</param>
		public void MergeWith(OlapGridElementStyle s1)
		{
			// Null input leaves the style unchanged.
			if (s1 == null)
			{
				return;
			}
			// Padding merges by its own rules. Every other field is taken from s1 only where this
			// style still holds its unset marker. Fields are written directly, so merging does not
			// rebuild the grid.
			m_padding.Merge(s1.m_padding);
			if (m_alignment == OlapGridAlignment.Auto)
			{
				m_alignment = s1.m_alignment;
			}
			if (m_alignmentVertical == OlapGridAlignment.Auto)
			{
				m_alignmentVertical = s1.m_alignmentVertical;
			}
			if (Color.Empty == m_backColor)
			{
				m_backColor = s1.BackColor;
			}
			if (DataGridViewCellBorderStyle.None == m_borderStyle)
			{
				m_borderStyle = s1.m_borderStyle;
			}
			// Example: a border width of 0 here and 1 in s1 ends as 1, while a width of 2 here
			// stays 2.
			if (m_borderWidth == 0)
			{
				m_borderWidth = s1.BorderWidth;
			}
			if (Color.Empty == m_borderColor)
			{
				m_borderColor = s1.BorderColor;
			}
			if (m_font == null)
			{
				m_font = s1.m_font;
			}
			if (Color.Empty == m_foreColor)
			{
				m_foreColor = s1.ForeColor;
			}
			// False counts as unset, so an explicit false here gives way to true in s1.
			if (false == m_wordWrap)
			{
				m_wordWrap = s1.WordWrap;
			}
		}

		/// <summary>
		/// Copies style from element passed as parameter.
		/// </summary>
		/// <param name="element">Referece to element style to copy from</param>
		public void CopyFrom(OlapGridElementStyle element)
		{
			if (element == null)
			{
				return;
			}
			// Padding goes through its own Clone method with the source padding. All other values
			// are overwritten unconditionally, unset markers included. The style name and grid are
			// left untouched, and no rebuild is triggered.
			this.Padding.Clone(element.Padding);
			m_alignment = element.m_alignment;
			m_alignmentVertical = element.m_alignmentVertical;
			m_wordWrap = element.m_wordWrap;
			m_backColor = element.BackColor;
			m_borderStyle = element.m_borderStyle;
			m_borderColor = element.BorderColor;
			m_borderWidth = element.BorderWidth;
			m_font = element.Font;
			m_foreColor = element.ForeColor;
			m_wordWrap = element.WordWrap;
		}
	}
}
