namespace BelbeNix.BullScan
{
	/// <summary>
	/// Stored values; renumbering would change the meaning of saved settings.
	/// </summary>
	public enum BatchScanType
	{
		NormalScan				=	0,
		UsePrecedingScanResult	=	1,
		UseSameSecurityList		=	2,
		// The names the main window's batch runner and options dialog use: one scan on its own,
		// each scan on the preceding results in one window, each on its own list in its own window.
		None					=	NormalScan,
		Current					=	NormalScan,
		Manual_Scan				=	NormalScan,
		Combined				=	NormalScan,
		MergeResults			=	UsePrecedingScanResult,
		PrecedingScan			=	UsePrecedingScanResult,
		ChainResults			=	UseSameSecurityList,
		SameInitialGroup		=	UseSameSecurityList
	}
}
