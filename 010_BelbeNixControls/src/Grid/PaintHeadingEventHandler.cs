/*
 * Gives the signature for heading-painting handlers, which receive PaintHeadingEventArgs.
 */
namespace BelbeNix.Controls.Grid
{

		public delegate void PaintHeadingEventHandler(object sender, PaintHeadingEventArgs e);
}
