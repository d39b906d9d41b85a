/*
 * Names two BullScript modes, Complete and Columns, numbered zero and one.
 */
namespace BelbeNix.BullScan
{
	public enum BullScriptMode
	{
		Complete		=	0,
		Columns			=	1
	}
}
