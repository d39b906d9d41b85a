/*
 * Leaf expressions that read one field of the bar at the given index from context.Range. None of
 * them has a value before run time, so StaticEvaluate always throws NonStaticExpressionException.
 * Because of that, the parser never folds a call over these fields into a constant. Each subclass
 * only names its field and casts the value it reads. Every field comes back as a double except
 * Trades, which comes back as an int.
 */
using System;
using System.Collections;

namespace BelbeNix.BullScript
{
	/// <summary>
	/// Base class for all expressions that access the interval data (OHLCVT).
	/// </summary>
	internal abstract class IntervalDataExpression : Expression
	{
		public override object StaticEvaluate()
		{
			// Throwing here is how the parser learns that the expression depends on bar data.
			throw new NonStaticExpressionException();
		}

		public override DataRequirements DataRequired(Hashtable userArgs)
		{
			// Every subclass reports the same requirement, because each reads only the bar at the
			// index it is given.
			return new DataRequirements(0);
		}

		/// <summary>
		/// Field name as text, one fixed value for each subclass.
		/// </summary>
		public abstract string FieldName { get; }
	}

	internal class OpenExpression : IntervalDataExpression
	{
		public override string FieldName { get { return "Open"; } }

		/// <summary>
		/// index must lie within context.Range; previous is not used by any of these fields.
		/// </summary>
		public override object Evaluate(BullScript.Context context, int index, ArrayList previous)
		{
			return (double) context.Range[index].Open;
		}
	}

	internal class HighExpression : IntervalDataExpression
	{
		public override string FieldName { get { return "High"; } }

		public override object Evaluate(BullScript.Context context, int index, ArrayList previous)
		{
			return (double) context.Range[index].High;
		}
	}

	internal class LowExpression : IntervalDataExpression
	{
		public override string FieldName { get { return "Low"; } }

		public override object Evaluate(BullScript.Context context, int index, ArrayList previous)
		{
			return (double) context.Range[index].Low;
		}
	}

	internal class CloseExpression : IntervalDataExpression
	{
		public override string FieldName { get { return "Close"; } }

		public override object Evaluate(BullScript.Context context, int index, ArrayList previous)
		{
			return (double) context.Range[index].Close;
		}
	}

	internal class VolumeExpression : IntervalDataExpression
	{
		public override string FieldName { get { return "Volume"; } }

		public override object Evaluate(BullScript.Context context, int index, ArrayList previous)
		{
			return (double) context.Range[index].Volume;
		}
	}

	internal class ValueExpression : IntervalDataExpression
	{
		public override string FieldName { get { return "Value"; } }

		public override object Evaluate(BullScript.Context context, int index, ArrayList previous)
		{
			return (double) context.Range[index].Value;
		}
	}

	internal class TradesExpression : IntervalDataExpression
	{
		public override string FieldName { get { return "Trades"; } }

		public override object Evaluate(BullScript.Context context, int index, ArrayList previous)
		{
			// The value is boxed as an int, not a double, so callers that check the result type
			// see a different type for this field than for the others.
			return (int) context.Range[index].Trades;
		}
	}

	internal class OpenInterestExpression : IntervalDataExpression
	{
		public override string FieldName { get { return "OpenInterest"; } }

		public override object Evaluate(BullScript.Context context, int index, ArrayList previous)
		{
			return (double) context.Range[index].OpenInterest;
		}
	}
}
