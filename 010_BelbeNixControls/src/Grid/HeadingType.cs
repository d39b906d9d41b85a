/*
 * Selects which kind of heading, column, row or corner, IGridData.GetHeading returns.
 */
namespace BelbeNix.Controls.Grid
{

		public enum HeadingType
		{
			Column,
			Row,
			Corner
		}
}
