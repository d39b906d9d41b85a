using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BelbeNix.Controls.Grid
{
		/// <summary>
		/// Rows and columns here are data-source positions, which may differ from view positions
		/// once sorted.
		/// </summary>
		public interface IGridData
		{
			/// <summary>
			/// Raised when cell values change, separate from SizeChanged, which covers row or
			/// column count changes.
			/// </summary>
			event EventHandler DataChanged;
			event EventHandler SizeChanged;
			
			int ColumnCount { get; }
			int RowCount { get; }
			/// <summary>
			/// True while a new row is being added, so RowCount may include a row not yet
			/// committed.
			/// </summary>
			bool InInsertingNowRow { get; }

            /// <summary>
            /// Get the value contained in the cell at the specified row and column in the data source.
            /// </summary>
            /// <param name="row">The row number in the data source of the cell whose value is sought</param>
            /// <param name="column">The column number of the cell whose value is sought</param>
            /// <returns>The value contained in the cell at the specified row and column in the data source</returns>
            object GetCell(int row, int column);
            /// <summary>
            /// Returns the heading for the view at the specified number in the data source
            /// </summary>
            /// <param name="viewNumber">The number of the heading whose value is being sought</param>
            /// <param name="dataNumber">The number of the heading's data from which its value is get</param>
            /// <param name="type">A value indicating whether the sought-after header is for a row or column</param>
            /// <returns>The value for the heading with the specified number in the data source</returns>
            string GetHeading(int viewNumber, int dataNumber, HeadingType type);

			/// <summary>
			/// Returns the source object behind a data row so a selection can be matched again
			/// after the data changes.
			/// </summary>
			object GetBaselineObject(int row);

			/// <summary>
			/// Maps baseline objects back to their current row numbers.
			/// </summary>
			Collection<int> GetSimulaObjects(System.Collections.IList baselineObjects);
			/// <summary>
			/// Lets each cell pick its own editor, so different columns can use different editors.
			/// </summary>
			ICellEditor GetCellEditor(int row, int column);
        }

}
