/*
 * Names three pyramid thresholds: exit price, entry price and daily range.
 */
namespace BelbeNix.BullScan.TradeSim
{
	public enum PyramidThresholdType
	{
		ExitPrice		=	0,
		EntryPrice		=	1,
		DailyRange		=	2
	}
}
