/*
 * Names pyramid rules: disabled, trigger, or dollar or percent profit alone, with trigger, or
 * either.
 */
namespace BelbeNix.BullScan.TradeSim
{
	public enum TradePyramids
	{
		Disabled			=	0,
		Trigger				=	1,
		DollarProfit		=	2,
		DollarProfitAndTrigger	=	3,
		DollarProfitOrTrigger	=	4,
		PercentProfit		=	5,
		PercentProfitAndTrigger	=	6,
        PercentProfitOrTrigger  =   7
	}
}
