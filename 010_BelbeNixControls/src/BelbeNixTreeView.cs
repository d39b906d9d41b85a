namespace BelbeNix.Controls
{
	/// <summary>
	/// The tree the symbol and workspace managers use: a MultiSelectTreeView, which with
	/// MultiSelect off selects one node and shows the context menu when CanShowContextMenu is set.
	/// </summary>
	public class BelbeNixTreeView : MultiSelectTreeView
	{
	}
}
