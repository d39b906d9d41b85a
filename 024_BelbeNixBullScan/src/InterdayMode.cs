namespace BelbeNix.BullScan
{
	/// <summary>
	/// Control the handling of partial bars
	/// </summary>
	public enum InterdayMode
	{
		/// <summary>
		/// Values are fixed; LastComplete is zero, so it is the default for an unset field.
		/// </summary>
		LastComplete	=	0,
		IncludePartial	=	1,
		Rolling			=	2
	}
}
