namespace BelbeNix.BullScan
{
	/// <summary>
	/// Stored values; renumbering would change the meaning of saved settings.
	/// </summary>
	public enum BatchScanType
	{
		NormalScan				=	0,
		UsePrecedingScanResult	=	1,
		UseSameSecurityList		=	2
	}
}
