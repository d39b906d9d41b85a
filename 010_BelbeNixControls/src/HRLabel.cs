using System;
using System.Drawing;
using System.Windows.Forms;

namespace BelbeNix.Controls
{
    /// <summary>
    /// Section heading: the label's text followed by an etched horizontal rule to the right edge.
    /// </summary>
    public class HRLabel : Label
    {
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            int textWidth = TextRenderer.MeasureText(e.Graphics, Text, Font).Width;
            int y = ClientSize.Height / 2;
            if (textWidth < ClientSize.Width)
            {
                e.Graphics.DrawLine(SystemPens.ControlDark, textWidth, y, ClientSize.Width, y);
                e.Graphics.DrawLine(SystemPens.ControlLightLight, textWidth, y + 1, ClientSize.Width, y + 1);
            }
        }
    }
}
