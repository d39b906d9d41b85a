/*
 * Shows a list of colours as rows and reports them back as ARGB integers. Each row has a "Level n"
 * label, a second label in the highlight text colour and a ColorBox. Setting ColorList rebuilds
 * every row through Populate. Each box's ColorChanged event repaints the two labels of its own
 * row, so the three private lists must stay index-aligned.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using BelbeNix.Controls;
using BelbeNix.Common;

namespace BelbeNix.ChartsFramework
{
	public class ColorPanel : Panel
	{
		/// <summary>
		/// Each read builds a new collection from the boxes in row order, so changing the returned
		/// list does not change the panel.
		/// </summary>
		public IList ColorList
		{
			get
			{ 
				Collection<int> list = new Collection<int>();
				foreach (ColorBox cb in colorBoxList)
				{
					list.Add(cb.Color.ToArgb());
				}
				return list;
			}
			set { Populate(value); }
		}

		private Collection<Label> labelList = new Collection<Label>();
		private Collection<Label> highlightLabelList = new Collection<Label>();
		private Collection<ColorBox> colorBoxList = new Collection<ColorBox>();

		public ColorPanel()
		{
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			base.OnPaint (pe);
		}

		/// <summary>
		/// A null or empty list returns early and leaves the existing rows as they are. Rows are 25
		/// pixels apart starting at y = 4, so the third row (count 2) sits at y = 54, with its
		/// highlight label at x = 54 and its box at x = 104.
		/// </summary>
		private void Populate(IList colorList)
		{
			// validation
			if (colorList == null || colorList.Count == 0) {return;}

			// reset
			labelList.Clear();
			highlightLabelList.Clear();
			colorBoxList.Clear();
			Controls.Clear();

			// create subcontrol
			int textWidth = 45;
			int textHeight = 20;
			int count = 0;
			int x = 4;
			int ox = 4;
			foreach (int value in colorList)
			{
				int y = ox+25*count;

				// level label (setting area)
				Label label = new Label();
				label.TextAlign = ContentAlignment.MiddleLeft;
				label.Text = "Level "+(count+1);
				label.Size = new Size(textWidth, textHeight);
				label.Location = new Point(x, y);
				Controls.Add(label);
				labelList.Add(label);

				// default label for highlight (only used for highlight)
				Label label2 = new Label();
				label2.TextAlign = ContentAlignment.MiddleLeft;
				label2.Text = "Level "+(count+1);
				label2.Size = new Size(textWidth, textHeight);
				label2.Location = new Point(x+textWidth+5, y);
				label2.ForeColor = Color.FromKnownColor(KnownColor.HighlightText);
				Controls.Add(label2);
				highlightLabelList.Add(label2);

				// color box
				ColorBox cb = new ColorBox();
				cb.Color = Color.FromArgb(value);
				cb.Location = new Point(x+2*textWidth+10, y);
				Controls.Add(cb);
				colorBoxList.Add(cb);

				// bind
				cb.ColorChanged += new EventHandler(cb_ColorChanged);
				label.BackColor = cb.Color;

				label2.BackColor = cb.Color;

				count++;
			}
		}

		/// <summary>
		/// Finds the sender's row by its position in colorBoxList and copies the new colour onto
		/// both labels of that row.
		/// </summary>
		private void cb_ColorChanged(object sender, EventArgs e)
		{
			int zindex = colorBoxList.IndexOf((ColorBox)sender);
			if (zindex >= -1 && zindex < labelList.Count)
			{
				labelList[zindex].BackColor = ((ColorBox)sender).Color;
				highlightLabelList[zindex].BackColor = ((ColorBox)sender).Color;
			}
		}

	}
}
