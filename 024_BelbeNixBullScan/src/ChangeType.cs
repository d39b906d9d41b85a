/*
 * Names no change and the four arithmetic operations, numbered zero to four.
 */
namespace BelbeNix.BullScan
{
	public enum ChangeType
	{
		None	=	0,
		Plus	=	1,
		Minus	=	2,
		Multiply=	3,
		Divide	=	4
	}
}
