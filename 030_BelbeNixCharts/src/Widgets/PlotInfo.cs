/*
 * Holds an editable copy of a plot's settings, starting with visibility: the constructor copies
 * the plot's Visible flag, edits change only the copy, and Apply writes it back. Serialize and
 * Deserialize store the copy as a Plot XML element, with derived classes adding fields through the
 * attribute and node hooks. DrawListItem paints the entry as a checkbox row in a checked list box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BelbeNix.Charts.Data;
using BelbeNix.Controls;
using BelbeNix.Utils;
using System.Xml;

namespace BelbeNix.Charts.Widgets
{	
	public abstract class PlotInfo : ICloneable
	{
        private bool _visible;

        protected PlotInfo(Plot plot)
        {
            _visible = plot.Visible;
        }

        public abstract string InfoTypePlural { get; }

        public abstract object Clone();

        public abstract PlotProps CreatePropertyEditor();

        public abstract Plot Plot { get; }

        /// <summary>
        /// Writes the copied visibility onto the plot; until this runs, changes to Visible affect
        /// only the copy.
        /// </summary>
        public virtual void Apply()
        {
            Plot.Visible = _visible;
        }

        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; }
        }

        public override string ToString()
        {
            return Plot.ShortName;
        }

        public virtual void DrawListItem(CheckedListBoxEx.CheckedDrawItemEventArgs e, Rectangle bounds, bool selected)
        {
            Graphics g = e.Graphics;
            Color fgColor;
            if (!selected)
            {
                e.DrawBackground();
                fgColor = e.ForeColor;
            }
            else
            {
                g.FillRectangle(SystemBrushes.Highlight, e.ItemBounds);
                fgColor = SystemColors.HighlightText;
            }

            e.DrawCheckbox();

            // The text area stops bounds.Width plus 8 pixels short of the item's right edge,
            // leaving that strip free of text.
            Rectangle text = new Rectangle(e.ItemBounds.Left, e.ItemBounds.Top, e.ItemBounds.Width - bounds.Width - 8, e.ItemBounds.Height);
            e.DrawText(fgColor, text);
        }

        #region ISerializable Members

        public void Serialize(XmlWriter writer)
        {
            writer.WriteStartElement("Plot");
            WriteAttributes(writer);
            WriteNodes(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads every attribute of the current element first, then lets ReadNodes take the child
        /// content. It does not read a start tag itself, so the reader must already be on the
        /// element.
        /// </summary>
        public void Deserialize(XmlReader reader)
        {
            while (reader.MoveToNextAttribute())
            {
                ReadAttribute(reader.Name, reader.Value);
            }
            ReadNodes(reader);
        }

        protected virtual void WriteAttributes(XmlWriter writer)
        {
            writer.WriteAttributeString("visible", XmlConvert.ToString(_visible));
        }

        /// <summary>
        /// Unknown attribute names are ignored, so overrides can handle their own names and pass
        /// the rest to the base.
        /// </summary>
        protected virtual void ReadAttribute(string name, string value)
        {
            if (name == "visible")
                _visible = XmlConvert.ToBoolean(value);
        }

        protected virtual void WriteNodes(XmlWriter writer) { }

        protected virtual void ReadNodes(XmlReader reader) { }

        #endregion
    }
}
