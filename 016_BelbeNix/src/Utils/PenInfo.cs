using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Xml;

namespace BelbeNix.Utils
{
    /// <summary>
    /// The settings of a pen (colour, width, dash) kept apart from a GDI+ Pen, so they can be
    /// saved, compared and copied; CreatePen makes the Pen to draw with.
    /// </summary>
    [Serializable]
    public class PenInfo
    {
        private Color _color;
        private float _width;
        private DashStyle _dashStyle;
        private float[] _dashPattern;

        public PenInfo() : this(Color.Black, 1f)
        {
        }

        public PenInfo(Color color) : this(color, 1f)
        {
        }

        public PenInfo(Color color, float width)
        {
            _color = color;
            _width = width;
            _dashStyle = DashStyle.Solid;
            _dashPattern = null;
        }

        /// <summary>
        /// A pen of width 1, dashed or solid.
        /// </summary>
        public PenInfo(Color color, bool dashed) : this(color, 1f)
        {
            _dashStyle = dashed ? DashStyle.Dash : DashStyle.Solid;
        }

        public Color Color
        {
            get { return _color; }
            set { _color = value; }
        }

        public float Width
        {
            get { return _width; }
            set { _width = value; }
        }

        public DashStyle DashStyle
        {
            get { return _dashStyle; }
            set { _dashStyle = value; }
        }

        /// <summary>
        /// The dash lengths, used only when DashStyle is Custom.
        /// </summary>
        public float[] DashPattern
        {
            get { return _dashPattern; }
            set { _dashPattern = value; }
        }

        public Pen CreatePen()
        {
            Pen pen = new Pen(_color, _width);
            pen.DashStyle = _dashStyle;
            // Setting a pattern would turn the pen Custom, so it is applied to Custom pens only.
            if (_dashStyle == DashStyle.Custom && _dashPattern != null && _dashPattern.Length > 0)
                pen.DashPattern = _dashPattern;
            return pen;
        }

        public PenInfo Clone()
        {
            PenInfo pen = (PenInfo)MemberwiseClone();
            if (_dashPattern != null)
                pen._dashPattern = (float[])_dashPattern.Clone();
            return pen;
        }

        public static PenInfo[] ClonePenArray(PenInfo[] pens)
        {
            if (pens == null)
                return null;
            PenInfo[] copy = new PenInfo[pens.Length];
            for (int i = 0; i < pens.Length; i++)
                copy[i] = pens[i] == null ? null : pens[i].Clone();
            return copy;
        }

        /// <summary>
        /// Pens are equal when colour (by ARGB value), width and dash match; the pattern counts
        /// only for Custom dashes.
        /// </summary>
        public override bool Equals(object obj)
        {
            PenInfo pen = obj as PenInfo;
            if (pen == null)
                return false;
            if (_color.ToArgb() != pen._color.ToArgb() || _width != pen._width || _dashStyle != pen._dashStyle)
                return false;
            if (_dashStyle != DashStyle.Custom)
                return true;
            if (_dashPattern == null || pen._dashPattern == null)
                return _dashPattern == pen._dashPattern;
            if (_dashPattern.Length != pen._dashPattern.Length)
                return false;
            for (int i = 0; i < _dashPattern.Length; i++)
            {
                if (_dashPattern[i] != pen._dashPattern[i])
                    return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            return _color.ToArgb() ^ _width.GetHashCode() ^ (int)_dashStyle;
        }

        /// <summary>
        /// Writes the pen as one empty element, e.g.
        /// &lt;Pen color="-16777216" width="1" dashStyle="Custom" dashPattern="3 3"/&gt;.
        /// </summary>
        public void Serialize(XmlWriter writer)
        {
            writer.WriteStartElement("Pen");
            writer.WriteAttributeString("color", XmlConvert.ToString(_color.ToArgb()));
            writer.WriteAttributeString("width", XmlConvert.ToString(_width));
            writer.WriteAttributeString("dashStyle", _dashStyle.ToString());
            if (_dashStyle == DashStyle.Custom && _dashPattern != null)
            {
                string[] values = new string[_dashPattern.Length];
                for (int i = 0; i < values.Length; i++)
                    values[i] = XmlConvert.ToString(_dashPattern[i]);
                writer.WriteAttributeString("dashPattern", string.Join(" ", values));
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads a pen from the Pen element the reader stands on. The reader is left on that
        /// element, so the caller's XmlHelper steps past it; a missing attribute keeps the
        /// default (black, width 1, solid).
        /// </summary>
        public static PenInfo Deserialize(XmlReader reader)
        {
            PenInfo pen = new PenInfo();
            string value = reader.GetAttribute("color");
            if (value != null)
                pen._color = Color.FromArgb(XmlConvert.ToInt32(value));
            value = reader.GetAttribute("width");
            if (value != null)
                pen._width = XmlConvert.ToSingle(value);
            value = reader.GetAttribute("dashStyle");
            if (value != null)
                pen._dashStyle = (DashStyle)Enum.Parse(typeof(DashStyle), value, true);
            value = reader.GetAttribute("dashPattern");
            if (value != null && value.Trim().Length > 0)
            {
                string[] words = value.Trim().Split(' ');
                pen._dashPattern = new float[words.Length];
                for (int i = 0; i < words.Length; i++)
                    pen._dashPattern[i] = XmlConvert.ToSingle(words[i]);
            }
            return pen;
        }
    }
}
