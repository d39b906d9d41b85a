/*
 * Lists whether snapping applies to rows, columns, both or neither.
 */
namespace BelbeNix.Controls.Grid
{

		public enum SnapStyle
		{
			None,
			Row,
			Column,
			Both
		}
}
