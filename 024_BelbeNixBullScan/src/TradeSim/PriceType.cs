/*
 * Names the four bar prices, plus BullScript as a fifth source.
 */
namespace BelbeNix.BullScan.TradeSim
{
	public enum PriceType
	{
		Open		=	0,
		High		=	1,
		Low			=	2,
		Close		=	3,
		BullScript	=	4
	}
}
