/*
 * Holds two series functions: cross, which compares two expressions on the current bar and the bar
 * before, and stdev, which reads its expression over a window of bars ending at the current one
 * through DataFunction.ExecuteExpression. Each declares its look-back through DataRequired and
 * refuses static folding, since its result depends on bar data.
 */
using System;
using System.Collections;

namespace BelbeNix.BullScript
{
	/// <summary>
	/// cross(a, b): 1 on the bar where a moves above b (a above b now, not above it on the bar
	/// before), else 0; undefined where either side has no value.
	/// </summary>
	internal class CrossFunction : IFunction
	{
		public int MinArguments { get { return 2; } }
		public int MaxArguments { get { return 2; } }
		public ArgumentType GetArgumentType(int index) { return ArgumentType.Expression; }
		public void StaticallyValidateArgument(int argNumber, Expression argument) { }
		public UserArgument[] GetUserArguments(Expression[] arguments) { return null; }

		public DataRequirements DataRequired(Hashtable userArgs, Expression[] arguments)
		{
			// One bar before the current one is needed, because the crossing test reads both
			// arguments at index - 1.
			return new DataRequirements(-1, 0);
		}

		public object Execute(Context context, Expression[] arguments, int index, ArrayList previous)
		{
			// The first bar has no bar before it, so no crossing can be decided there.
			if (index < 1)
				return null;

			object a = arguments[0].Evaluate(context, index, previous);
			object b = arguments[1].Evaluate(context, index, previous);
			object aBefore = arguments[0].Evaluate(context, index - 1, previous);
			object bBefore = arguments[1].Evaluate(context, index - 1, previous);

			if (!Expression.IsNumber(a) || !Expression.IsNumber(b) || !Expression.IsNumber(aBefore) || !Expression.IsNumber(bBefore))
				return null;

			// A side counts as above only when Compare yields 1, so equal values are not above.
			bool above = (int) GreaterThanExpression.Compare(Expression.ObjectToDouble(a), Expression.ObjectToDouble(b)) == 1;
			bool aboveBefore = (int) GreaterThanExpression.Compare(Expression.ObjectToDouble(aBefore), Expression.ObjectToDouble(bBefore)) == 1;

			// Example: a=5, b=4 now and a=3, b=4 before gives above=true, aboveBefore=false, so 1.
			return above && !aboveBefore ? 1 : 0;
		}

		public object ExecuteStatic(Expression[] arguments)
		{
			throw new NonStaticExpressionException();
		}
	}

	/// <summary>
	/// stdev(expr, n): standard deviation of expr over the last n bars, of the whole population
	/// or, when made for samples, with n-1 below the line.
	/// </summary>
	internal class StandardDeviationFunction : IFunction
	{
		private bool _sample;

		public StandardDeviationFunction(bool sample)
		{
			_sample = sample;
		}

		public int MinArguments { get { return 2; } }
		public int MaxArguments { get { return 2; } }

		public ArgumentType GetArgumentType(int index)
		{
			return index == 0 ? ArgumentType.Expression : ArgumentType.StaticArg;
		}

		public void StaticallyValidateArgument(int argNumber, Expression argument)
		{
			if (argNumber == 1)
			{
				object o = argument.StaticEvaluate();
				// A sample deviation divides by n-1, so it needs at least 2 bars; a population
				// deviation needs 1.
				if (!Expression.IsNumber(o) || Expression.ObjectToInt(o) < (_sample ? 2 : 1))
					throw new ParseException(ParseException.ErrorType.NonStaticArgument, "Argument 2 to stdev must be a positive constant integer");
			}
		}

		public UserArgument[] GetUserArguments(Expression[] arguments) { return null; }

		public DataRequirements DataRequired(Hashtable userArgs, Expression[] arguments)
		{
			try
			{
				// The window includes the current bar, so n bars reach n-1 back: n=20 gives -19.
				return new DataRequirements(-(FunctionUtils.ExpressionToInt(arguments[1], userArgs) - 1), 0);
			}
			catch (ConstCastException)
			{
				// A period that depends on the data cannot be sized ahead, so it falls back to the
				// same flags HistFunction uses.
				return new DataRequirements(0, 0, true, true);
			}
		}

		public object Execute(Context context, Expression[] arguments, int index, ArrayList previous)
		{
			object periods = arguments[1].Evaluate(context, index, null);
			if (!Expression.IsNumber(periods))
				return null;

			int n = Expression.ObjectToInt(periods);
			// Too few bars gives undefined: index 3 with n=5 would start at bar -1.
			if (n < (_sample ? 2 : 1) || index - n + 1 < 0)
				return null;

			double[] values = new double[n];
			double mean = 0;
			for (int i = 0; i != n; i++)
			{
				// The window starts at index - n + 1: index 10 with n=3 reads bars 8, 9 and 10;
				// any undefined value in it makes the result undefined.
				object o = DataFunction.ExecuteExpression(context, arguments[0], index - n + 1 + i, null);
				if (!Expression.IsNumber(o))
					return null;
				values[i] = Expression.ObjectToDouble(o);
				mean += values[i];
			}
			mean /= n;

			double squares = 0;
			foreach (double v in values)
				squares += (v - mean) * (v - mean);

			// Values 1, 2, 3 give mean 2 and squares 2, so sqrt(2/3) ≈ 0.816 for a population or
			// sqrt(2/2) = 1 for a sample.
			return Math.Sqrt(squares / (_sample ? n - 1 : n));
		}

		public object ExecuteStatic(Expression[] arguments)
		{
			throw new NonStaticExpressionException();
		}
	}
}
