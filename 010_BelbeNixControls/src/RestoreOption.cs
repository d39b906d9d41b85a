using System;

namespace BelbeNix.Controls
{
	/// <summary>
	/// What DataGridViewEx.RestoreGridInfo puts back: the columns, the sort, or both.
	/// </summary>
	[Flags]
	public enum RestoreOption
	{
		ColumnInfo = 1,
		SortInfo = 2
	}
}
