namespace BelbeNix.Controls.Grid
{

		/// <summary>
		/// None turns selection off; Row and Column select a whole line at a time.
		/// </summary>
		public enum SelectionMode
		{
			None,
			SingleCell,
			Row,
			Column,
			// Names the managers' grids use: Row mode selects several rows with Ctrl and Shift.
			Multiple = Row,
			MultiRow = Row
		}
}
