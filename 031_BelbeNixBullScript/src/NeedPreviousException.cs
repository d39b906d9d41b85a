/*
 * Carries no message or data; only its type identifies it.
 */
namespace BelbeNix.BullScript
{
	public class NeedPreviousException : BullScriptException
	{
		public NeedPreviousException() {}
	}
}
