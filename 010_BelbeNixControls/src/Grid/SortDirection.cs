namespace BelbeNix.Controls.Grid
{
		public enum SortDirection
		{
			/// <summary>
			/// None shows the column as unsorted and keeps the source's own row order.
			/// </summary>
			None,       
			Ascending,  
			Descending,
			// The name the symbol search uses for ascending order.
			Up = Ascending
		}
}
