/*
 * Converts an OlapGrid's appearance settings and six element styles to and from a compact XML
 * string. SaveGridToXml builds an XmlDocument whose root OlapGrid element carries grid-level
 * attributes and one child element per style, each written by WriteElementStyle. LoadGridFromXml
 * walks the same string with a forward-only XmlReader, sets grid properties from the root's
 * attributes, then passes the reader to ReadElementStyle once per style in the same order. Element
 * names are never checked while reading, so both methods must list the styles identically. Colors,
 * fonts, enums and booleans go through paired format and parse helpers so each written attribute
 * can be read back.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using Dundas.Olap.WinUIControls;

/// <summary>
/// Internal helper class for the XML serialization of the grid and its styles.
/// </summary>
internal class OlapGridXmlSerializer
{
    #region Simple Grid methods

    /// <summary>
    /// Load method for the XML serialization
    /// </summary>
    /// <param name="olapGrid">The olapGrid object to load into</param>
    /// <param name="xmlData">The XML source</param>
    /// <param name="advancedProperties">Flag to disable/enable advanced properties from being serialized.</param>
    internal static void LoadGridFromXml(OlapGrid olapGrid, string xmlData, bool advancedProperties)
    {
        // trap for empty data
        if (String.IsNullOrEmpty(xmlData))
        {
            // Null or empty input leaves every grid property and style unchanged.
            return;
        }

        using (TextReader textStream = new StringReader(xmlData))
        {
            //Initialize objects
            XmlReader reader = XmlReader.Create(textStream);

            // The first Read lands on the XML declaration and the second on the root OlapGrid
            // element, so the input is expected to start with a declaration as SaveGridToXml
            // writes it. Reads here and in ReadElementStyle step one node at a time, which matches
            // the unindented output of SaveGridToXml.
            reader.Read();
            reader.Read();

            // load the grid properties first to ensure that all default properties are set
            // before moving on with the serialization.
            olapGrid.ForeColor = ParseColor(reader.GetAttribute("ForeColor"));
            // ParseColor turns an absent or empty attribute into Color.Empty, so these two colors
            // are always overwritten, even when the attribute is missing.
            olapGrid.BackColor = ParseColor(reader.GetAttribute("BackColor"));
            olapGrid.BorderStyle = ParseBorderStyle(reader.GetAttribute("BorderStyle"));
            // InterlacedRows is required: GetAttribute returns null when it is absent, and
            // Boolean.Parse throws on null.
            olapGrid.InterlacedRows = Boolean.Parse(reader.GetAttribute("InterlacedRows"));
            // Check for this attribute before allowing it to override the current value.
            string attribVisible = reader.GetAttribute("Visible");
            // Visible is optional; when it is missing, the grid keeps its current visibility.
            if (attribVisible != null)
            {
                olapGrid.Visible = Boolean.Parse(attribVisible);
            }

            // obtain the advanced properties and ensure that they are set.
            if (advancedProperties)
            {
                // These four attributes are read without a null check, so the advancedProperties
                // flag must match the one used when saving. XML saved with the flag off has no
                // EnableMemberDrillDown or Orientation, and loading it with the flag on throws.
                olapGrid.EnableMemberDrillDown = Boolean.Parse(reader.GetAttribute("EnableMemberDrillDown"));
                olapGrid.Orientation = (OlapGridOrientation)Enum.Parse(typeof(OlapGridOrientation), reader.GetAttribute("Orientation"));
                // A missing EmptyCellValue or TitleText sets the property to null rather than
                // keeping the old value.
                olapGrid.EmptyCellValue = reader.GetAttribute("EmptyCellValue");
                olapGrid.TitleText = reader.GetAttribute("TitleText");

                // Check for this attribute before allowing it to override the current value.
                string attribContextMenu = reader.GetAttribute("ContextMenu");
                if (attribContextMenu != null)
                {
                    olapGrid.AddContextMenu = Boolean.Parse(attribContextMenu);
                }

                string attribSubTotals = reader.GetAttribute("SubTotals");
                if (attribSubTotals != null)
                {
                    olapGrid.SubTotalsVisible = Boolean.Parse(attribSubTotals);
                }

                // Empty strings are skipped, so a saved empty value (for example a null default
                // text formatted as "") does not overwrite the current setting.
                string rowsHeaderWidth = reader.GetAttribute("RowsHeaderWidth");
                if ( !String.IsNullOrEmpty( rowsHeaderWidth ) )
                {
                    olapGrid.SetDefaultRowText( rowsHeaderWidth );
                }

                string dataAreaWidth = reader.GetAttribute("DataAreaWidth");
                if (!String.IsNullOrEmpty(dataAreaWidth))
                {
                    olapGrid.SetDefaultHeaderText(dataAreaWidth);
                }

                string errorTooltipText = reader.GetAttribute("ErrorTooltipText");
                if (!String.IsNullOrEmpty(errorTooltipText))
                {
                    olapGrid.ErrorTooltipText = errorTooltipText;
                }
            }

            // ErrorBackColor is handled outside the advanced block, matching SaveGridToXml, which
            // always writes it. ColorToHex writes Color.Empty as "", which this check skips,
            // leaving the current color in place.
            string errorBackColor = reader.GetAttribute("ErrorBackColor");
            if ( !String.IsNullOrEmpty( errorBackColor ) )
            {
                olapGrid.ErrorBackColor = ParseColor( errorBackColor );
            }

            // load the additional style objects
            reader.Read();
            // This call order must match the WriteElementStyle order in SaveGridToXml. Each
            // ReadElementStyle leaves the reader on the next style element, so a different order
            // would apply one style's settings to another style.
            ReadElementStyle(olapGrid.ColumnsHeaderStyle, reader);
            ReadElementStyle(olapGrid.DataAreaStyle, reader);
            ReadElementStyle(olapGrid.InterlacedRowsStyle, reader);
            ReadElementStyle(olapGrid.RowsHeaderStyle, reader);
            ReadElementStyle(olapGrid.TotalsStyle, reader);
            ReadElementStyle(olapGrid.GetTitleStyle(), reader);
        }
    }

    /// <summary>
    /// Save method for the XML serialization
    /// </summary>
    /// <param name="olapGrid">The olapGrid object to save</param>
    /// <param name="advancedProperties">Flag to disable/enable advanced properties from being serialized.</param>
    internal static string SaveGridToXml(OlapGrid olapGrid, bool advancedProperties)
    {
        // xml data structure initialization
        XmlDocument doc = new XmlDocument();
        // The declaration node goes before the root element, which is what the two initial Read
        // calls in LoadGridFromXml step past.
        doc.AppendChild(doc.AppendChild(doc.CreateNode(XmlNodeType.XmlDeclaration, "", "")));

        XmlElement rootNode = doc.CreateElement("OlapGrid");
        doc.AppendChild(rootNode);

        // Colors are written as hex via ColorToHex, and ParseColor reads them back, so a round
        // trip keeps the alpha, red, green and blue values.
        rootNode.Attributes.Append(MakeAttribute(doc, "ForeColor", ColorToHex(olapGrid.ForeColor)));
        rootNode.Attributes.Append(MakeAttribute(doc, "BackColor", ColorToHex(olapGrid.BackColor)));
        // MakeAttribute formats enums and booleans as their names ("FixedSingle", "True"), which
        // Enum.Parse and Boolean.Parse in the load path accept.
        rootNode.Attributes.Append(MakeAttribute(doc, "BorderStyle", olapGrid.BorderStyle));
        rootNode.Attributes.Append(MakeAttribute(doc, "InterlacedRows", olapGrid.InterlacedRows));
        rootNode.Attributes.Append(MakeAttribute(doc, "Visible", olapGrid.Visible));

        // enable the advanced properties for serialization
        if (advancedProperties == true)
        {
            rootNode.Attributes.Append(MakeAttribute(doc, "EnableMemberDrillDown", olapGrid.EnableMemberDrillDown));
            rootNode.Attributes.Append(MakeAttribute(doc, "Orientation", olapGrid.Orientation));
            rootNode.Attributes.Append(MakeAttribute(doc, "EmptyCellValue", olapGrid.EmptyCellValue));
            rootNode.Attributes.Append(MakeAttribute(doc, "TitleText", olapGrid.TitleText));
            rootNode.Attributes.Append(MakeAttribute(doc, "ContextMenu", olapGrid.AddContextMenu));
            rootNode.Attributes.Append(MakeAttribute(doc, "SubTotals", olapGrid.SubTotalsVisible));
            rootNode.Attributes.Append(MakeAttribute(doc, "RowsHeaderWidth", olapGrid.GetDefaultRowText() ));
            rootNode.Attributes.Append(MakeAttribute(doc, "DataAreaWidth", olapGrid.GetDefaultHeaderText() ));
            rootNode.Attributes.Append(MakeAttribute(doc, "ErrorTooltipText", olapGrid.ErrorTooltipText));
        }

        rootNode.Attributes.Append(MakeAttribute(doc, "ErrorBackColor", ColorToHex(olapGrid.ErrorBackColor)));

        //Save style information
        WriteElementStyle(olapGrid.ColumnsHeaderStyle, doc, rootNode);
        WriteElementStyle(olapGrid.DataAreaStyle, doc, rootNode);
        WriteElementStyle(olapGrid.InterlacedRowsStyle, doc, rootNode);
        WriteElementStyle(olapGrid.RowsHeaderStyle, doc, rootNode);
        WriteElementStyle(olapGrid.TotalsStyle, doc, rootNode);
        WriteElementStyle(olapGrid.GetTitleStyle(), doc, rootNode);

        //Render and Output
        StringBuilder result = new StringBuilder();
        // The XmlWriter uses default settings, so no indentation whitespace is added between
        // elements.
        XmlWriter writer = XmlWriter.Create(result);
        doc.WriteContentTo(writer);
        // Closing the writer flushes its buffered output into the StringBuilder; reading result
        // before this could return incomplete XML.
        writer.Close();

        return result.ToString();
    }

    // Styles
    internal static void ReadElementStyle(OlapGridElementStyle style, XmlReader reader)
    {
        //Apply defaults
        OlapGridElementStyle defaultStyle = new OlapGridElementStyle();
        // The fresh default style takes the target's StyleName before CopyFrom, so the name
        // survives the reset. Any attribute absent from the XML then falls back to the default
        // instead of keeping a value from a previous load.
        defaultStyle.StyleName = style.StyleName;
        style.CopyFrom(defaultStyle);

        if (reader.GetAttribute("Alignment") != null)
        {
            // Attributes are read while the reader is still on the style element itself; once Read
            // is called, they are no longer reachable.
            style.Alignment = UnformatAlignment(reader.GetAttribute("Alignment"));
        }
        if (reader.GetAttribute("AlignmentVertical") != null)
        {
            style.AlignmentVertical = UnformatAlignment(reader.GetAttribute("AlignmentVertical"));
        }
        if (reader.GetAttribute("BackColor") != null)
        {
            style.BackColor = ParseColor(reader.GetAttribute("BackColor"));
        }
        if (reader.GetAttribute("ForeColor") != null)
        {
            style.ForeColor = ParseColor(reader.GetAttribute("ForeColor"));
        }
        if (reader.GetAttribute("BorderColor") != null)
        {
            style.BorderColor = ParseColor(reader.GetAttribute("BorderColor"));
        }
        if (reader.GetAttribute("BorderStyle") != null)
        {
            style.BorderStyle = ParseCellBorderStyle(reader.GetAttribute("BorderStyle"));
        }
        if (reader.GetAttribute("BorderWidth") != null)
        {
            style.BorderWidth = Int32.Parse(reader.GetAttribute("BorderWidth"));
        }
        // The "Hidden" attribute holds the WordWrap flag; WriteElementStyle writes WordWrap under
        // that same name, so the pair round-trips.
        string wordWrap = reader.GetAttribute( "Hidden" );
        if ( wordWrap != null )
        {
            style.WordWrap = Boolean.Parse( wordWrap );
        }

        // Moves to the style's first child (Padding or Font) if it has one. Otherwise it moves
        // straight to the next sibling style element, or to the root's closing tag after the last
        // style.
        reader.Read();
        bool delayRead = false;
        // Font and Padding are consumed in any order and their empty elements are stepped over.
        // The first node with any other name ends the loop without being consumed, whether it is
        // the style's end tag or the next style element.
        do
        {
            switch (reader.Name)
            {
                case "Font":
                    ApplyFontString(style, reader.GetAttribute("First"));
                    reader.Read();
                    break;

                case "Padding":
                    // All four padding attributes are required here; Int32.Parse throws on a
                    // missing one.
                    style.Padding.Left = Int32.Parse(reader.GetAttribute("Left"));
                    style.Padding.Top = Int32.Parse(reader.GetAttribute("Top"));
                    style.Padding.Right = Int32.Parse(reader.GetAttribute("Right"));
                    style.Padding.Bottom = Int32.Parse(reader.GetAttribute("Bottom"));
                    reader.Read();
                    break;

                default:
                    delayRead = true;
                    break;
            }
            if (delayRead == true)
            {
                break;
            }

        } while (true);

        // A style that had child elements was written with a closing tag, which is skipped here so
        // the reader rests on the next style. A childless style was written as an empty element,
        // so the reader is already on the next style.
        if (reader.NodeType == XmlNodeType.EndElement)
        {
            reader.Read();
        }
    }

    internal static void WriteElementStyle(OlapGridElementStyle style, XmlDocument doc, XmlElement parent)
    {
        // StyleName becomes the element name, so it must be a valid XML name or CreateElement
        // throws.
        XmlElement element = doc.CreateElement(style.StyleName);

        // Each part is written only when the style's ShouldSerialize method reports it. Omitted
        // attributes load back as the defaults applied in ReadElementStyle.
        if (style.ShouldSerializePadding())
        {
            XmlElement paddingElement = doc.CreateElement("Padding");
            paddingElement.Attributes.Append(MakeAttribute(doc, "Left", style.Padding.Left));
            paddingElement.Attributes.Append(MakeAttribute(doc, "Right", style.Padding.Right));
            paddingElement.Attributes.Append(MakeAttribute(doc, "Top", style.Padding.Top));
            paddingElement.Attributes.Append(MakeAttribute(doc, "Bottom", style.Padding.Bottom));
            element.AppendChild(paddingElement);
        }
        if (style.ShouldSerializeAlignment())
        {
            XmlAttribute attribute = doc.CreateAttribute("Alignment");
            attribute.Value = string.Format("{0}", style.Alignment);
            element.Attributes.Append(attribute);
        }
        if (style.ShouldSerializeAlignmentVertical())
        {
            XmlAttribute attrib = doc.CreateAttribute("AlignmentVertical");
            attrib.Value = string.Format("{0}", style.AlignmentVertical);
            element.Attributes.Append(attrib);
        }
        // Font is written whenever it is set, with no ShouldSerialize check, using the seven-field
        // string from FontToString.
        if (style.Font != null)
        {
            XmlElement firstElement = doc.CreateElement("Font");
            firstElement.Attributes.Append(MakeAttribute(doc, "First", FontToString(style)));
            element.AppendChild(firstElement);
        }
        if (style.ShouldSerializeBackColor())
        {
            element.Attributes.Append(MakeAttribute(doc, "BackColor", ColorToHex(style.BackColor)));
        }
        if (style.ShouldSerializeForeColor())
        {
            element.Attributes.Append(MakeAttribute(doc, "ForeColor", ColorToHex(style.ForeColor)));
        }
        if (style.ShouldSerializeBorderColor())
        {
            element.Attributes.Append(MakeAttribute(doc, "BorderColor", ColorToHex(style.BorderColor)));
        }
        if (style.ShouldSerializeBorderWidth())
        {
            element.Attributes.Append(MakeAttribute(doc, "BorderWidth", style.BorderWidth));
        }
        if (style.ShouldSerializeBorderStyle())
        {
            element.Attributes.Append(MakeAttribute(doc, "BorderStyle", style.BorderStyle));
        }
        if (style.ShouldSerializeWordWrap())
        {
            element.Attributes.Append(MakeAttribute(doc, "Hidden", style.WordWrap));
        }

        parent.AppendChild(element);
    }

    internal static DataGridViewCellBorderStyle ParseCellBorderStyle(string style)
    {
        // Null, empty and "Default" all map to None. Any other text must exactly match a
        // DataGridViewCellBorderStyle name, or Enum.Parse throws.
        if (style == null || string.Empty == style || "Default" == style)
        {
            return DataGridViewCellBorderStyle.None;
        }
        else
        {
            return (DataGridViewCellBorderStyle)Enum.Parse(typeof(DataGridViewCellBorderStyle), style);
        }
    }
    internal static BorderStyle ParseBorderStyle(string style)
    {
        // Same rule as ParseCellBorderStyle, for the grid's BorderStyle.
        if (style == null || string.Empty == style || "Default" == style)
        {
            return BorderStyle.None;
        }
        else
        {
            return (BorderStyle)Enum.Parse(typeof(BorderStyle), style);
        }
    }
    private static OlapGridAlignment UnformatAlignment(string alignment)
    {
        // Empty text yields Auto; unknown names make Enum.Parse throw.
        if (alignment == null || string.Empty == alignment)
        {
            return OlapGridAlignment.Auto;
        }
        else
        {
            return (OlapGridAlignment)Enum.Parse(typeof(OlapGridAlignment), alignment);
        }
    }

    internal static void ApplyColorString(string value, ref Color color)
    {
        // Unlike ParseColor, a null or empty value leaves the caller's color unchanged instead of
        // setting Color.Empty.
        if (value == null || string.Empty == value)
        {
            return;
        }
        color = ParseColor(value);
    }
    internal static Color ParseColor(string value)
    {
        if (value == null || string.Empty == value)
        {
            return Color.Empty;
        }

        // #rrggbb, or #aarrggbb for a color that is not opaque
        string[] components = new string[4];
        // The loop starts at 1 to skip the leading '#' and collects two-digit pairs. For
        // "#112233", indices 1, 3 and 5 fill components 0 to 2 with "0x11", "0x22" and "0x33". For
        // "#80112233", a fourth pair fills components[3].
        for (int i = 1; i < value.Length; i += 2)
        {
            components[(i - 1) / 2] = "0x" + value.Substring(i, 2);
        }

        if (components[3] != null)
        {
            // With four pairs, the first is the alpha value. The call recurses on "#" plus the
            // last six digits: "#80112233" becomes alpha 0x80 over ParseColor("#112233").
            return Color.FromArgb(Convert.ToInt32(components[0], 16), ParseColor("#" + value.Substring(3)));
        }
        // Convert.ToInt32 with base 16 accepts the "0x" prefix added above, so "0x11" gives 17.
        return Color.FromArgb(
                 Convert.ToInt32(components[0], 16),
                 Convert.ToInt32(components[1], 16),
                 Convert.ToInt32(components[2], 16)
                 );
    }

    internal static string FormatColor(Color color)
    {
        return ColorToHex(color);
    }
    internal static string ColorToHex(Color color)
    {
        // Color.Empty becomes "", which ParseColor turns back into Color.Empty.
        if (Color.Empty == color)
        {
            return "";
        }

        StringBuilder builder = new StringBuilder();
        // Alpha is written only when the color is not opaque. Opaque red gives "#ff0000";
        // half-transparent red gives "#80ff0000". These are the six- and eight-digit forms
        // ParseColor expects.
        builder.Append(color.A == 255 ? "#" : string.Format("#{0:x2}", color.A));
        builder.AppendFormat("{0:x2}", color.R);
        builder.AppendFormat("{0:x2}", color.G);
        builder.AppendFormat("{0:x2}", color.B);
        return builder.ToString();
    }

    internal static void ApplyFontString(OlapGridElementStyle style, string value)
    {
        if ( value == null )
        {
            return;
        }

        // The fields follow the FontToString layout, bold;italic;name;;size;strikeout;underline.
        // Index 3 is written empty and never read. For example,
        // "True;False;Arial;;9.75;False;False" gives a bold 9.75-size Arial font.
        string[] parts = value.Split(';');
        const int
            FONTBOLD = 0,
            FONTITALIC = 1,
            FONTNAME = 2,
            FONTSIZE = 4,
            FONTSTRIKEOUT = 5,
            FONTUNDERLINE = 6;

        FontStyle fontStyle = FontStyle.Regular;
        // Each flag adds its FontStyle bit to Regular. Boolean.Parse accepts the "True"/"False"
        // text that String.Format produced.
        if (bool.Parse(parts[FONTBOLD]))
        {
            fontStyle |= FontStyle.Bold;
        }
        if (bool.Parse(parts[FONTITALIC]))
        {
            fontStyle |= FontStyle.Italic;
        }
        if (bool.Parse(parts[FONTSTRIKEOUT]))
        {
            fontStyle |= FontStyle.Strikeout;
        }
        if (bool.Parse(parts[FONTUNDERLINE]))
        {
            fontStyle |= FontStyle.Underline;
        }

        // The size is formatted by String.Format and parsed by float.Parse, both in the current
        // culture.
        style.Font = new Font(parts[FONTNAME], float.Parse(parts[FONTSIZE]), fontStyle);
    }

    internal static string FontToString(OlapGridElementStyle style)
    {
        // The fourth placeholder is always an empty string. That keeps the size at index 4, where
        // ApplyFontString reads it.
        return String.Format(
            "{0};{1};{2};{3};{4};{5};{6}",
            style.Font.Bold,
            style.Font.Italic,
            style.Font.Name,
            "",
            style.Font.Size,
            style.Font.Strikeout,
            style.Font.Underline
        );
    }

    /// <summary>
    /// Used by the XML serialization to set an attribute value
    /// </summary>
    /// <param name="doc">XmlDocument into which the attribute will be appended</param>
    /// <param name="attrib">Attribute name </param>
    /// <param name="value">The attribute value</param>
    internal static XmlAttribute MakeAttribute(XmlDocument doc, string attrib, object value)
    {
        XmlAttribute attribute = doc.CreateAttribute(attrib);
        // "{0}" formats through the value's ToString, so booleans become "True"/"False", enums
        // become their names, and a null value becomes "".
        attribute.Value = string.Format("{0}", value);
        return attribute;
    }

    #endregion
}
