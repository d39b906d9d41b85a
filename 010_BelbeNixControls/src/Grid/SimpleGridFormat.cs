using System.Windows.Forms;
using System.ComponentModel.Design;

namespace BelbeNix.Controls.Grid
{
	/// <summary>
	/// A simple format provider for the grid.
	/// </summary>
	public class SimpleGridFormat : IGridFormat
	{
		public CellFormat Format
		{
			get	{ return _format; }
			set	{ _format = value; }
		}

		public CellFormat GetFormat(int viewRow, int viewColumn, int dataRow, int dataColumn)
		{
			// The same Format is returned for every cell, whatever the position arguments.
			return Format;
		}

		CellFormat _format = new CellFormat();
	}
}
