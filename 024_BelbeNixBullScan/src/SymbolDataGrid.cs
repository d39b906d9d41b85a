using System;
using System.Data;
using System.Collections;
using System.Windows.Forms;
using BelbeNix.Controls;
using BelbeNix.BullCharts.Common;
using System.Text;

namespace BelbeNix.BullScan
{
	/// <summary>
	/// Summary description for SymbolDataGrid.
	/// </summary>
	public class SymbolDataGrid : DataGridEx
	{
		//----------------------------------------------------------------------
		ArrayList _selectedObjList = new ArrayList();
		/// <summary>
		/// Security object of the current row, matched by reference after the sort to put the
		/// current cell back.
		/// </summary>
		object _currentCellObject;

		//----------------------------------------------------------------------
		protected override void OnCellMouseDown(DataGridViewCellMouseEventArgs e)
		{
			// Row index -1 is a column header click, which is what starts a sort, so the selection
			// is captured here before the base class sorts.
			if (e.RowIndex == -1)
			{
				if (DataSource is DataView && DataMember == "")
				{
					int securityColumn = FindSecurityColumn();
					if (securityColumn == -1)
						return;

					DataView dv = (DataView)DataSource;
					if (dv.Count == 0)
						return;
					// This scan repeats FindSecurityColumn, and both test only the first row of
					// the view; a column whose first value isn't a Security is never chosen.
					int cols = dv.Table.Columns.Count;
					for (securityColumn=0; securityColumn<cols; securityColumn++)
					{
						if (dv[0][securityColumn] is Security)
							break;
					}
					if (securityColumn == cols)
						return;

					// Save all selected rows, so we can reselect them later.
					_selectedObjList.Clear();
					// The grid row index is used directly as the DataView index, which relies on
					// grid rows matching the view order one to one.
					foreach (DataGridViewRow row in SelectedRows)
						_selectedObjList.Add(dv[row.Index][securityColumn]);

					// Save the current cell
					if (CurrentRow != null)
						_currentCellObject = dv[CurrentRow.Index][securityColumn];
				}
			}

			// Need to call base class at the end.
			base.OnCellMouseDown (e);
		}

		//----------------------------------------------------------------------
		protected override void OnSorted(EventArgs e)
		{
			// A header has been clicked
			base.OnSorted (e);

			// Only a header click fills the list, so a sort started any other way with nothing
			// saved leaves the selection alone.
			if (DataSource is DataView && _selectedObjList.Count != 0)
			{
				int securityColumn = FindSecurityColumn();
				if (securityColumn == -1)
					return;

				DataView dv = (DataView)DataSource;
				if (dv.Count == 0)
					return;

				// Restore the current cell after resorting.
				this.CurrentCell = null;
				if (_currentCellObject != null)
				{
					for (int row=0; row<dv.Count; row++)
					{
						// This is a reference comparison, so it matches only the same Security
						// instance that was saved, not an equal copy.
						if (dv[row][securityColumn] == _currentCellObject)
						{
							// The current cell always goes to column 0 of the matching row,
							// whichever column was current before.
							this.CurrentCell = this.Rows[row].Cells[0];
							break;
						}
					}
				}

				// Restore rows selection after resorting.
				foreach (object sec in _selectedObjList)
				{
					for (int row=0; row<dv.Count; row++)
					{
						if (dv[row][securityColumn] == sec)
						{
							// Each saved object selects only its first matching row, and rows no
							// longer in the view are skipped silently.
							this.Rows[row].Selected = true;
							break;
						}
					}
				}

				// Clearing here means a later sort without a new header click doesn't reapply an
				// old selection.
				_selectedObjList.Clear();
				_currentCellObject = null;
			}
		}

		//----------------------------------------------------------------------
		private int FindSecurityColumn()
		{
			// Returns -1 when the view is empty or no column of row 0 holds a Security.
			int securityColumn = -1;
			DataView dv = (DataView)DataSource;
			if (dv.Count == 0)
				return securityColumn;

			int cols = dv.Table.Columns.Count;
			for (securityColumn=0; securityColumn<cols; securityColumn++)
			{
				if (dv[0][securityColumn] is Security)
					break;
			}
			if (securityColumn == cols)
				return -1;
			else
				return securityColumn;
		}
		//----------------------------------------------------------------------
		public void CopySymbolsToClipboard(bool selectedOnly, int securityColumn)
		{
			if (! (DataSource is DataView))
				return;

			// Get all symbols.
			DataTable dt = ((DataView)DataSource).Table;
			// Row count comes from the bound view, which matches the grid rows even when the view
			// is filtered; values are read through the table's DefaultView.
			int rows = ((DataView)DataSource).Count;

			StringBuilder sb = new StringBuilder();
			for (int i=0; i<rows; i++)
			{
				if (! selectedOnly || Rows[i].Selected)
				{
					// Special case for Bull security column.
					if (dt.DefaultView[i][securityColumn] is Security)
						sb.Append(((Security)dt.DefaultView[i][securityColumn]).Symbol);
					else
						sb.Append(dt.DefaultView[i][securityColumn].ToString().Trim());
					// Every symbol is followed by CRLF, including the last, so the text pastes as
					// one symbol per line.
					sb.Append("\r\n");
				}
			}

			// Copy all text to clipboard.
			Clipboard.SetDataObject(sb.ToString());
		}
		//----------------------------------------------------------------------
	}
}
