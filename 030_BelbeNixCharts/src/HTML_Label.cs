/*
 * Draws label text that may contain font color tags as a row of differently colored segments, then
 * resizes the label to fit what it drew. updateText sets the text. OnPaint splits it with
 * Common.Utils.getTxtColorList when a font tag is present and draws the segments one after
 * another. onMouseEvent raises mouseEventHandler with an action string chosen by the caller.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BelbeNix.Common;
using System.Collections.Generic;

namespace BelbeNix.Charts
{
    public class MouseEventEventArgs : EventArgs
    {
        // Events
        public string action { get;  set; }

        // Methods
        public MouseEventEventArgs()
        {
        }
    }

    public class HTML_Label : Label
    {
        // Events
        public EventHandler<MouseEventEventArgs> mouseEventHandler;

        // Methods
        public void updateText(string text)
        {
            // A zero-width label is given a 10-pixel width so it has area to paint; the real width
            // is computed only in OnPaint.
            if ((this.Width <= 0) && text.Length > 0)
            {
                this.Width = 10;
            }
            this.Text = text;
        }

        public void onMouseEvent(string action)
        {
            if (mouseEventHandler != null)
            {
                MouseEventEventArgs e = new MouseEventEventArgs();
                e.action = action;
                mouseEventHandler(this, e);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            List<TxtColor> list = new List<TxtColor>();

            Graphics graphics = e.Graphics;
            if (this.Text.IndexOf("<font") > -1)
            {
                list = Common.Utils.getTxtColorList(this.Text, this.ForeColor, this.Font);
            }
            else
            {
                list.Add(new TxtColor(this.Text, this.ForeColor, this.Font));
            }

            float x = 0f;
            float width = graphics.MeasureString("T", this.Font).Width;
            SizeF size = graphics.MeasureString("Ty", this.Font);
            float height = size.Height;
            float extraWidth = size.Width - width;
            // MeasureString pads each result, so each segment's advance drops this spacing. If T
            // measures 12 and Ty 19, the y adds 7 and spacing is 5, so a segment 40 wide moves x
            // by 35.
            float spacing = width - extraWidth;
            foreach (TxtColor color in list)
            {
                SolidBrush brush = new SolidBrush(color.Color);
                graphics.DrawString(color.Text, color.Font, brush, x, 0f);
                size = graphics.MeasureString(color.Text, color.Font);
                x += (size.Width - spacing);
                if (size.Height > height)
                {
                    height = size.Height;
                }
            }
            // The label sizes itself to the drawn width plus spacing, and to the tallest segment
            // plus 5.
            this.Width = (int)(x + spacing);
            this.Height = ((int)height) + 5;
        }


        // Fields
        public int LetterSpacingAdjustment = -5;
    }
}
