using System;
using System.Drawing;
using System.Globalization;
using System.Xml;

namespace BelbeNix.Utils
{
    /// <summary>
    /// The settings of a font (family name, size in points, style) kept apart from a GDI+ Font,
    /// so they can be saved and compared; CreateFont makes the Font to draw with.
    /// </summary>
    [Serializable]
    public class FontInfo
    {
        private string _fontFamily;
        private float _size;
        private FontStyle _style;

        public FontInfo(string fontFamily, float size) : this(fontFamily, size, FontStyle.Regular)
        {
        }

        public FontInfo(string fontFamily, float size, FontStyle style)
        {
            _fontFamily = fontFamily;
            _size = size;
            _style = style;
        }

        public FontInfo(Font font) : this(font.FontFamily.Name, font.SizeInPoints, font.Style)
        {
        }

        public string FontFamily
        {
            get { return _fontFamily; }
            set { _fontFamily = value; }
        }

        public float Size
        {
            get { return _size; }
            set { _size = value; }
        }

        public FontStyle Style
        {
            get { return _style; }
            set { _style = value; }
        }

        public Font CreateFont()
        {
            return new Font(_fontFamily, _size, _style);
        }

        public FontInfo Clone()
        {
            return (FontInfo)MemberwiseClone();
        }

        /// <summary>
        /// True when family (ignoring case), size and style all match.
        /// </summary>
        public bool SameValue(FontInfo font)
        {
            return font != null && string.Compare(_fontFamily, font._fontFamily, true, CultureInfo.InvariantCulture) == 0
                && _size == font._size && _style == font._style;
        }

        /// <summary>
        /// The text Parse reads back, e.g. "Arial", 8.25, Bold, Italic.
        /// </summary>
        public override string ToString()
        {
            return "\"" + _fontFamily + "\", " + _size.ToString("R", CultureInfo.InvariantCulture) + ", " + _style.ToString();
        }

        public static FontInfo Parse(string value)
        {
            // The family may hold commas, so it is taken from between the quotes first.
            string family;
            string rest;
            if (value.StartsWith("\""))
            {
                int end = value.IndexOf('"', 1);
                family = value.Substring(1, end - 1);
                rest = value.Substring(end + 1).TrimStart(' ', ',');
            }
            else
            {
                int comma = value.IndexOf(',');
                family = value.Substring(0, comma).Trim();
                rest = value.Substring(comma + 1);
            }
            string[] parts = rest.Split(new char[] { ',' }, 2);
            float size = float.Parse(parts[0].Trim(), CultureInfo.InvariantCulture);
            FontStyle style = FontStyle.Regular;
            if (parts.Length > 1 && parts[1].Trim().Length > 0)
                style = (FontStyle)Enum.Parse(typeof(FontStyle), parts[1].Trim(), true);
            return new FontInfo(family, size, style);
        }

        /// <summary>
        /// Writes the font as one empty element, e.g. &lt;Font family="Arial" size="8.25" style="Bold"/&gt;.
        /// </summary>
        public void Serialize(XmlWriter writer)
        {
            writer.WriteStartElement("Font");
            writer.WriteAttributeString("family", _fontFamily);
            writer.WriteAttributeString("size", XmlConvert.ToString(_size));
            writer.WriteAttributeString("style", _style.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads a font from the Font element the reader stands on and leaves the reader there,
        /// so the caller's XmlHelper steps past it.
        /// </summary>
        public static FontInfo Deserialize(XmlReader reader)
        {
            string family = reader.GetAttribute("family");
            string size = reader.GetAttribute("size");
            string style = reader.GetAttribute("style");
            FontInfo font = new FontInfo(family == null ? "Arial" : family, size == null ? 8f : XmlConvert.ToSingle(size),
                style == null ? FontStyle.Regular : (FontStyle)Enum.Parse(typeof(FontStyle), style, true));
            return font;
        }
    }
}
