/*
 * Expression that evaluates to null, both per bar and statically; ResultExpression returns one
 * when no output matches.
 */
namespace BelbeNix.BullScript
{
	internal class NullExpression:Expression
	{
        public override object Evaluate(Context context, int index, System.Collections.ArrayList previous)
        {
			return null;
		}

		public override object StaticEvaluate()
		{
			return null;
		}
	}
}
