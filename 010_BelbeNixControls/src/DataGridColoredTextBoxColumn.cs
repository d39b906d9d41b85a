/*
 * Paints a text box column whose text colour for each row comes from another column of the bound
 * row, which holds an ARGB integer as a string.
 */
using System;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

namespace BelbeNix.Controls
{
	public class DataGridColoredTextBoxColumn : DataGridTextBoxColumn
	{
		public int ColorCol;
		public DataTable DataTable;

		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
		{
			try
			{
				// For example, "-65536" parses to 0xFFFF0000, which is opaque red. Any failure
				// keeps the default brush, and the cell is painted either way.
				if (rowNum < source.Count)
					foreBrush = new SolidBrush(Color.FromArgb(int.Parse((string)((DataRowView)source.List[rowNum]).Row[ColorCol])));
			}
			catch(Exception)
			{}
			finally
			{
				base.Paint(g,bounds,source,rowNum,backBrush,foreBrush,alignToRight);
			}
		}
	}
}
