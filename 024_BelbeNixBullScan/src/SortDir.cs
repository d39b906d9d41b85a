/*
 * Names the two sort directions, ascending as zero and descending as one.
 */
namespace BelbeNix.BullScan
{
	public enum SortDir
	{
		Ascending			=	0,
		Descending			=	1
	}
}
