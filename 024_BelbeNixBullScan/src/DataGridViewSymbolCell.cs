/*
 * DataGridViewSymbolColumn stores a DataView and the index of its Security column, and installs
 * DataGridViewSymbolCell as the cell template. Each cell paints its text, then reads those values
 * back from its owning column to draw the row's Security tag over the cell.
 */
using System.Drawing;
using System.Windows.Forms;
using BelbeNix.BullCharts.Common;

namespace BelbeNix.BullScan
{
	#region DataGridviewSymbolColumn

	public class DataGridViewSymbolColumn : DataGridViewTextBoxColumn
	{
		private System.Data.DataView _view;
		private int _secColumn;

		public System.Data.DataView View {get {return _view;}}
		public int SecColumn {get {return _secColumn;}}

		public DataGridViewSymbolColumn(System.Data.DataView view, int secColumn)
		{
			_view = view;
			_secColumn = secColumn;
			this.CellTemplate = new DataGridViewSymbolCell();
		}

		public override object Clone()
		{
			// The base clone has no access to these private fields, so they are copied onto the
			// clone explicitly.
			DataGridViewSymbolColumn cloned = (DataGridViewSymbolColumn) base.Clone();

			cloned._view = _view;
			cloned._secColumn = _secColumn;

			return cloned;
		}
	}

	#endregion

	#region DataGridViewSymbolCell

	public class DataGridViewSymbolCell : DataGridViewTextBoxCell
	{
		protected override void Paint(System.Drawing.Graphics graphics, System.Drawing.Rectangle clipBounds, System.Drawing.Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, 
			object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, 
			DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
		{
			base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, 
				formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);

			try
			{
				// The cast assumes the cell belongs to a DataGridViewSymbolColumn. A failed cast
				// or a bad row index is swallowed, and a non-Security value is skipped, leaving
				// only the text.
				DataGridViewSymbolColumn column = (DataGridViewSymbolColumn) this.OwningColumn;
				Security security = column.View[rowIndex].Row[column.SecColumn] as Security;

				if(security != null)
					security.DrawTag(graphics, cellBounds);
			}
			catch
			{
			}
		}
	}

	#endregion
}
