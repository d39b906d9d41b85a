/*
 * Lists the three arithmetic operations a spread can apply: addition, subtraction, division.
 */
namespace BelbeNix.Charts.Data
{
	public enum SpreadType 
	{
		Addition, Subtraction, Division
	}
}
