/*
 * Paints a DataGrid text column, then lets the Security held in another column of the same row
 * draw its tag over the cell.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BelbeNix.Controls;
using BelbeNix.BullCharts.Common;

namespace BelbeNix.BullScan
{
	public class DataGridSymbolColumn : DataGridStaticTextColumn
	{
		private System.Data.DataView _view;
		private int _secColumn;

		public DataGridSymbolColumn(System.Data.DataView view, int secColumn)
		{
			_view = view;
			_secColumn = secColumn;
		}

		protected override void Paint(System.Drawing.Graphics g, System.Drawing.Rectangle bounds, System.Windows.Forms.CurrencyManager source, int rowNum, System.Drawing.Brush backBrush, System.Drawing.Brush foreBrush, bool alignToRight)
		{
			base.Paint(g, bounds, source, rowNum, backBrush, foreBrush, alignToRight);

			try
			{
				// The row is found through _view by rowNum, so the view must match the grid's row
				// order; any exception just leaves the text.
				Security security = _view[rowNum].Row[_secColumn] as Security;

				if(security != null)
					security.DrawTag(g, bounds);
			}
			catch(Exception)
			{
			}
		}
	}
}
