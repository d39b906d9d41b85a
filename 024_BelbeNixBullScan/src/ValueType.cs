/*
 * Names six kinds of value, from a plain number to fundamental data.
 */
namespace BelbeNix.BullScan
{
	public enum ValueType
	{
		Number			=	0,
		BullScript		=	1,
		Indicator		=	2,
		Marker			=	3,
		Price			=	4,
		Fundamental		=	5
	}
}
