/*
 * Thrown during static evaluation; the parser still accepts it for arguments that must be
 * constant.
 */
namespace BelbeNix.BullScript
{
	public class ConstCastException : NonStaticExpressionException
	{
		public ConstCastException() {}
	}
}
