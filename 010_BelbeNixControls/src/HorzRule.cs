using System;
using System.Drawing;
using System.Windows.Forms;

namespace BelbeNix.Controls
{
	/// <summary>
	/// A caption followed by an etched horizontal line across the rest of the control, used to
	/// head a group of settings.
	/// </summary>
	public class HorzRule : Control
	{
		public HorzRule()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw
				| ControlStyles.SupportsTransparentBackColor, true);
			SetStyle(ControlStyles.Selectable, false);
			TabStop = false;
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			int x = 0;
			if (Text.Length > 0)
			{
				Size size = TextRenderer.MeasureText(e.Graphics, Text, Font, Size, TextFormatFlags.NoPadding);
				TextRenderer.DrawText(e.Graphics, Text, Font, new Point(0, (Height - size.Height) / 2),
					Enabled ? ForeColor : SystemColors.GrayText, TextFormatFlags.NoPadding);
				x = size.Width + 4;
			}
			if (x < Width)
			{
				int y = Height / 2;
				e.Graphics.DrawLine(SystemPens.ControlDark, x, y, Width, y);
				e.Graphics.DrawLine(SystemPens.ControlLightLight, x, y + 1, Width, y + 1);
			}
		}
	}
}
