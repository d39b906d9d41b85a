/*
 * Holds an editable copy of a TextPlot's pen, font, alignments and pane alignment mode. Editor
 * changes land here and reach the plot when Apply copies them over. It creates the TextPlotProps
 * editor and draws a coloured "T" as the plot's list entry. It saves and loads its settings as XML
 * attributes plus a Font child node.
 */
using System;
using System.Drawing;
using System.Xml;
using BelbeNix.Controls;
using BelbeNix.Charts.Data;

using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{
	/// <summary>Information on plotting text labels at data points</summary>
	public class TextPlotInfo : PlotInfo
	{
		TextPlot plot;
		private PenInfo pen;
		private FontInfo font;
		StringAlignment horz;
		StringAlignment vert;
		int paneVertAlignMode;

		#region Constructor

		public TextPlotInfo(TextPlot plot)
			: base(plot)
		{
			this.plot = plot;

			// Pen and font are cloned, so editing this info leaves the plot untouched until Apply.
			Pen = plot.Pen.Clone();
			Font = plot.Font.Clone();
			Horz = plot.HorzAlignment;
			Vert = plot.VertAlignment;
			PaneVerAlignmentMode = plot.PaneVerAlignmentMode;
		}

		#endregion


		#region Overrides

		public override object Clone()
		{
			// MemberwiseClone keeps the same plot reference; pen and font are cloned again so that
			// copies do not share them.
			TextPlotInfo copy = (TextPlotInfo)MemberwiseClone();
			copy.pen = pen.Clone();
			copy.font = font.Clone();

			return copy;
		}

		#endregion


		#region Interaction

		public override string InfoTypePlural
		{
			get
			{
				return "text";
			}
		}

		public override PlotProps CreatePropertyEditor()
		{
			return new TextPlotProps() { TextPlotInfo = this };
		}

		public override Plot Plot
		{
			get
			{
				return plot;
			}
		}

		public PenInfo Pen
		{
			get { return pen; }
			set { pen = value; }
		}

		public StringAlignment Horz
		{
			get { return horz; }
			set { horz = value; }
		}

		public StringAlignment Vert
		{
			get { return vert; }
			set { vert = value; }
		}

		public FontInfo Font
		{
			get { return font; }
			set { font = value; }
		}

		public int PaneVerAlignmentMode
		{
			get { return paneVertAlignMode; }
			set { paneVertAlignMode = value; }
		}

		#endregion


		#region Implementation

		public override void Apply()
		{
			// The info's own pen and font objects are handed to the plot rather than copies.
			plot.Pen = Pen;
			plot.Font = Font;
			plot.HorzAlignment = Horz;
			plot.VertAlignment = Vert;
			plot.PaneVerAlignmentMode = PaneVerAlignmentMode;
			base.Apply();
		}

		#endregion


		#region Draw

		public override void DrawListItem(CheckedListBoxEx.CheckedDrawItemEventArgs e, Rectangle bounds, bool selected)
		{
			// draw icon
			base.DrawListItem(e, bounds, selected);

			StringFormat sf = new System.Drawing.StringFormat();
			sf.Alignment = StringAlignment.Center;
			sf.LineAlignment = StringAlignment.Center;
			// A "T" in the pen colour marks the entry as a text plot, drawn centred over the base
			// icon's bounds.
			using (Font font = new System.Drawing.Font("Courier New", 9))
				using (Brush brush = new SolidBrush(pen.Color))
					e.Graphics.DrawString("T", font, brush, bounds, sf);

			e.DrawFocusRectangle();
		}

		#endregion


		#region Serialisation

		protected override void WriteNodes(XmlWriter writer)
		{
			font.Serialize(writer);
		}

		protected override void WriteAttributes(XmlWriter writer)
		{
			// The colour is stored as its ARGB integer; on reading, only that colour is used to
			// rebuild the pen.
			writer.WriteAttributeString("color", XmlConvert.ToString(Pen.Color.ToArgb()));
			// Alignments are written as enum names, which Enum.Parse turns back when read.
			writer.WriteAttributeString("horzAlign", horz.ToString());
			writer.WriteAttributeString("vertAlign", vert.ToString());
			writer.WriteAttributeString("paneAlign", XmlConvert.ToString(paneVertAlignMode));

			base.WriteAttributes(writer);
		}

		protected override void ReadAttribute(string name, string value)
		{
			switch (name)
			{
				case "color":
					Pen = new PenInfo(Color.FromArgb(XmlConvert.ToInt32(value)));
					break;

				case "horzAlign":
					horz = (StringAlignment)Enum.Parse(typeof(StringAlignment), value);
					break;

				case "vertAlign":
					vert = (StringAlignment)Enum.Parse(typeof(StringAlignment), value);
					break;

				case "paneAlign":
					// A value that does not parse leaves the mode at 0, the data-following mode.
					int.TryParse(value, out paneVertAlignMode);
					break;

				default:
					// Any other attribute goes to the base class.
					base.ReadAttribute(name, value);
					break;
			}
		}

		protected override void ReadNodes(XmlReader reader)
		{
			XmlHelper helper = new XmlHelper(reader);
			// Walks the child elements at this level; only Font is read and the others are passed
			// over.
			while (helper.ReadThisLevel(true))
			{
				string name = reader.Name;

				if (name == "Font")
					font = FontInfo.Deserialize(reader);
			}
		}

		#endregion
	}
}
