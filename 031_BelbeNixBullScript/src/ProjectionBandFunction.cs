/*
 * Holds two indicators. ProjectionBandFuncion projects, for each bar, a line with the fitted slope
 * of the last period highs (upper) or lows (lower), placed so it sits on one side of every price
 * in that window. MacdFunction subtracts a 26-period exponential average of closes from a
 * 12-period one, using two private MovingAverageFunction instances with fixed arguments.
 */
using System;
using System.Collections;
	
namespace BelbeNix.BullScript
	{
	
	internal class ProjectionBandFuncion : IFunction
	{
		private bool _upper;
		
		public ProjectionBandFuncion(bool upper)
		{
			_upper = upper;
		}
		
		public UserArgument[] GetUserArguments(Expression[] arguments)
		{
			return null;
		}
		
		public int MinArguments
		{
			get { return 1; }
		}
		
		public int MaxArguments
		{
			get { return 1; }
		}
		
		public ArgumentType GetArgumentType(int index)
		{
			return ArgumentType.StaticArg;
		}
		
		public void StaticallyValidateArgument(int argNumber, Expression argument)
		{
			if (argNumber == 0)
				{
				object val = argument.StaticEvaluate();
				int period = 0;
				if (val is int)
					period = (int)val;
				else if (val is double)
					period = (int)((double)val);
				else
					throw new ParseException(ParseException.ErrorType.IllegalFunctionArgs,
						"Argument to projection band function must be a constant integer");
				// Non-integers are truncated first, so 0.5 becomes 0 and is rejected.
				if (period <= 0)
					throw new ParseException(ParseException.ErrorType.IllegalFunctionArgs,
						"Argument to projection band function must be a positive integer");
				}
		}
		
		public DataRequirements DataRequired(Hashtable userArgs, Expression[] arguments)
		{
			try
				{
				int period = FunctionUtils.ExpressionToInt(arguments[0], userArgs);
				// For example, period 5 gives DataRequirements(-4).
				return new DataRequirements(-(period - 1));
				}
			catch (ConstCastException)
				{
				return new DataRequirements(0, 0, true, true);
				}
		}
		
		public object Execute(Context context, Expression[] arguments, int index, ArrayList previous)
		{
			int period = 0;
			object val = arguments[0].Evaluate(context, index, previous);
			SymbolData range = context.Range;
			if (val is int)
				period = (int)val;
			else
				period = (int)((double)val);
			// The window needs period bars ending at index; for example, period 5 yields null
			// before index 4.
			if (period-1 > index)
				return null;
			// prices runs from oldest to newest, so prices[period-1] is the bar at index.
			double[] prices = new double[period];
			for (int i = 0; i != period; i++)
				{
				prices[i] = (_upper ? (double)range[index-period+i+1].High :
					(double)range[index-period+i+1].Low);
				}
			double slope = LineOfBestFit.Calculate(prices, 0, prices.Length, index-period+1).Slope;
			//
			// Now calculate the projection line, biased so that
			// we keep everything on one side of the data
			double y_intercept = (_upper ? Double.MinValue : Double.MaxValue);
			for (int i = 0; i != period; i++)
				{
				// Each price is carried forward along the slope to the last bar; the upper band
				// keeps the highest result and the lower band the lowest. Example: highs 10, 12,
				// 11 with slope 0.5 give 11, 12.5 and 11, so the result is 12.5.
				double y = prices[i] + slope * (period - i - 1);
				if (_upper && y > y_intercept)
					y_intercept = y;
				else if (!_upper && y < y_intercept)
					y_intercept = y;
				}
			return y_intercept;
			}
		
		public object ExecuteStatic(Expression[] arguments)
		{
			throw new NonStaticExpressionException();
		}
	}
	
	internal class MacdFunction : NoArgFunction
	{
		/// <summary>
		/// The constants are 2/(n+1): 2/27 = 0.074074 and 2/13 = 0.153846.
		/// </summary>
		private MovingAverageFunction _f26 = new MovingAverageFunction(0.074074);
		private Expression[] _args26 = new Expression[3];
		private MovingAverageFunction _f12 = new MovingAverageFunction(0.153846);
		private Expression[] _args12 = new Expression[3];
		
		public MacdFunction()
		{
			_args26[0] = new CloseExpression();
			_args26[1] = new IntExpression(26);
			_args26[2] = new MovingAveEnumExpression("EXPONENTIAL");
			//
			_args12[0] = new CloseExpression();
			_args12[1] = new IntExpression(12);
			_args12[2] = new MovingAveEnumExpression("EXPONENTIAL");
		}
		
		public override DataRequirements DataRequired(Hashtable userArgs, Expression[] arguments)
		{
			return _f26.DataRequired(userArgs, _args26).Max(_f12.DataRequired(userArgs, _args12));
		}
		
		public override object Execute(Context context, Expression[] arguments, int index, ArrayList previous)
		{
			object o1 = _f26.Execute(context, _args26, index, null);
			object o2 = _f12.Execute(context, _args12, index, null);
			// The result is null until both averages have a value; after that it is the 12-period
			// average minus the 26-period one.
			if (o1 == null || o2 == null)
				return null;
			return (double)o2 - (double)o1;
		}
	}
	}
