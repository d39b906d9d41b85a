/*
 * A serializable record of one grid column's field name, width and sort direction.
 */
using System;

namespace PortfolioManager.Core.View
{
	[Serializable]
	public class ColumnInfo
	{
		public ColumnInfo()
		{
		}

		public string FieldName;
		public int Width;
		public Xceed.Grid.SortDirection SortDirection;
	}
}
