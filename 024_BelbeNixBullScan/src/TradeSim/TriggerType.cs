/*
 * Names the two ways to define a trigger: BullScript or criteria.
 */
namespace BelbeNix.BullScan.TradeSim
{
	public enum TriggerType
	{
		BullScript		=	0,
		Criteria		=	1
	}
}
