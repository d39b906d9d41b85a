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
		Rolling			=	2,
		// The names the main window's scan properties use for the same modes.
		CompletedIntervals			=	LastComplete,
		IncludeIncompleteInterval	=	IncludePartial,
		RollingInterval				=	Rolling
	}
}
