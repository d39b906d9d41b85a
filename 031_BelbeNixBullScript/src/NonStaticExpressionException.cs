/*
 * Thrown when an expression cannot be evaluated before run time; its message is fixed.
 */
namespace BelbeNix.BullScript
{
	public class NonStaticExpressionException : BullScriptException
	{
		public override string Message
		{
			get
			{
				return "The expression could not be statically evaluated";
			}
		}

		public NonStaticExpressionException() {}
	}
}
