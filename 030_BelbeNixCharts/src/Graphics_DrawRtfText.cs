namespace BelbeNix.Common
{
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Draws rich text into a rectangle of a Graphics (the printed notes pane): the text of the
	/// RTF, wrapped to the rectangle, in the notes' default font and colour.
	/// </summary>
	internal sealed class Graphics_DrawRtfText
	{
		private Graphics_DrawRtfText() {}

		public static void DrawRtfText(Graphics g, string rtf, Rectangle rect)
		{
			using (RichTextBox box = new RichTextBox())
			{
				box.Rtf = rtf;
				using (Brush brush = new SolidBrush(box.ForeColor))
					g.DrawString(box.Text, box.Font, brush, rect);
			}
		}
	}
}
