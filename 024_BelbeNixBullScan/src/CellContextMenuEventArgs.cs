using System;
using System.Data;
using System.Windows.Forms;

namespace BelbeNix.BullScan
{
	public delegate void CellContextMenuEventHandler(object sender, CellContextMenuEventArgs e);

	/// <summary>
	/// Handlers may set Cancel to stop the default handling, or replace Menu to show their own.
	/// </summary>
	public class CellContextMenuEventArgs : EventArgs
	{
		public DataRow	Row;			// Associated data row
		public DataColumn Column;		// Associated data column
		public ContextMenu	Menu;		// "Cancel" to use this menu
		public bool		Cancel;

		// Constructor
		public CellContextMenuEventArgs (DataRow row, DataColumn col, ContextMenu menu)
		{
			Row		= row;
			Column	= col;
			Menu	= menu;
			// Defaults to false so that the default handling runs unless a handler sets Cancel.
			Cancel	= false;
		}
	}
}
