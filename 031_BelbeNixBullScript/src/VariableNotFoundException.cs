/*
 * Signals a missing formula variable; Message always returns this fixed text.
 */
namespace BelbeNix.BullScript
{
	public class VariableNotFoundException : BullScriptException
	{
		public override string Message
		{
			get
			{
				return "The variable does not exist in the formula";
			}
		}

		public VariableNotFoundException() {}
	}
}
