/*
 * Four shared read-only integer codes, -1 to -4, all distinct from any non-negative value.
 */
namespace BelbeNix.Charts
{
	public class Placement
	{
		static public readonly int DragEntireWidget = -1;
		static public readonly int DontDragWidget = -2;
		static public readonly int CancelPlacement = -3;
		static public readonly int ContinueDrawWidget = -4;
	}
}
