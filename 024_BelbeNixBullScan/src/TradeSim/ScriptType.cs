/*
 * Names two script kinds, scan as zero and markers as one.
 */
namespace BelbeNix.BullScan.TradeSim
{
	public enum ScriptType
	{
		Scan		=	0,
		Markers		=	1
	}
}
