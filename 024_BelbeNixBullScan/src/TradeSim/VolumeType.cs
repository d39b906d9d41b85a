/*
 * Names four volume choices: lowest, entry, exit and average, numbered zero to three.
 */
namespace BelbeNix.BullScan.TradeSim
{
	public enum VolumeType
	{
		Lowest		=	0,
		Entry		=	1,
		Exit		=	2,
		Average		=	3
	}
}
