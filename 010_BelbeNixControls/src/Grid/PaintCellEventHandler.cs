/*
 * Gives the signature for cell-painting handlers, which receive PaintCellEventArgs.
 */
namespace BelbeNix.Controls.Grid
{

		public delegate void PaintCellEventHandler(object sender, PaintCellEventArgs e);
}
