/*
 * Supplies the CellFormat for a cell from both its view and data coordinates.
 */
namespace BelbeNix.Controls.Grid
{
		public interface IGridFormat
		{
			CellFormat GetFormat(int viewRow, int viewColumn, int dataRow, int dataColumn);
		}
}
