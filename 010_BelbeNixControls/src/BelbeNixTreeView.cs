namespace BelbeNix.Controls
{
	/// <summary>
	/// The tree the symbol and workspace managers use: a MultiSelectTreeView, which with
	/// MultiSelect off selects one node; a right mouse-up sets CanShowContextMenu, a left one
	/// clears it, so the managers' MouseUp handlers show their context menus on right-clicks.
	/// </summary>
	public class BelbeNixTreeView : MultiSelectTreeView
	{
		protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
		{
			CanShowContextMenu = e.Button == System.Windows.Forms.MouseButtons.Right;
			base.OnMouseUp(e);
		}
	}
}
