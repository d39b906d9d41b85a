/*
 * Names long and short positions, long as zero, short as one.
 */
namespace BelbeNix.BullScan.TradeSim
{
	public enum PositionType
	{
		Long	=	0,
		Short	=	1
	}
}
