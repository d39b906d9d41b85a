using System.Windows.Forms;
using System.Drawing;

namespace BelbeNix.Controls.Grid
{
		/// <summary>
		/// Any editor must finish through LeaveEditor to keep its value or CancelEditor to drop it.
		/// </summary>
		public interface ICellEditor
		{
			/// <summary>
			/// Starts cell editing.
			/// </summary>
			/// <param name="grid">The grid whose cell value is to be edited</param>
			/// <param name="bounds">The location the editor is to appear in the grid parameter</param>
			/// <param name="row">The data row of the cell to be edited</param>
			/// <param name="column">The data column of the cell to be edited</param>
			/// <param name="newData">The current value if the cell is editable. Otherwise this parameter is null</param>
			void StartEditor(Grid grid, Rectangle bounds, int row, int column, string newData);

            /// <summary>
            /// Stops cell editing and copies the new data to the data source
            /// </summary>
            void LeaveEditor();

            /// <summary>
            /// Stops cell editing and releases the editor's resources.
            /// </summary>
            void CancelEditor();

			/// <summary>
			/// When true, the grid is expected to select the cell before the editor starts.
			/// </summary>
			bool SelectBeforeEditing
			{
				get;
			}
			/// <summary>
			/// Receives key presses forwarded by the grid while an edit is in progress.
			/// </summary>
			void OnKeyDown(KeyEventArgs e);
		}

}
