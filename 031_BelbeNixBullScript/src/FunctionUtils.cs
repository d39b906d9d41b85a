using System;
using System.Collections;

namespace BelbeNix.BullScript
{
	/// <summary>
	/// The table of built-in functions, and helpers the functions share.
	/// </summary>
	internal class FunctionUtils
	{
		/// <summary>
		/// A new function object for the given name (any case), or null if no built-in function
		/// has that name. Every call gets its own object, because functions keep their per-bar
		/// results in the context cache under themselves.
		/// </summary>
		public static IFunction GetFunction(string name, Parser parser)
		{
			switch (name.ToLower())
			{
				// Maths
				case "abs": return new AbsFunction();
				case "sign": return new SignFunction();
				case "if": return new IfFunction();
				case "min": return new MinFunction();
				case "max": return new MaxFunction();
				case "exp": return new ExpFunction();
				case "log": return new LogFunction();
				case "sqrt": return new SqrtFunction();
				case "asin": return new AsinFunction();
				case "acos": return new AcosFunction();
				case "atan": return new AtanFunction();
				case "sin": return new SinFunction();
				case "cos": return new CosFunction();
				case "tan": return new TanFunction();
				case "sinh": return new SinHFunction();
				case "cosh": return new CosHFunction();
				case "tanh": return new TanHFunction();
				case "int": return new IntFunction();
				case "ceiling": return new CeilingFunction();
				case "floor": return new FloorFunction();
				case "frac": return new FractionalFunction();
				case "round": return new RoundFunction();

				// User inputs
				case "input": return new InputFunction();
				case "param": return new ParamFunction();
				case "expression": return new ExpressionFunction();
				case "inputtext": return new InputTextFunction();
				case "inputdate": return new InputDateFunction();
				case "inputma": return new InputMAEnumFunction();
				case "inputroc": return new InputROCEnumFunction();

				// Bars and time
				case "hist": return new HistFunction(1);
				case "ref": return new HistFunction(-1);
				case "future": return new HistFunction(-1);
				case "previous": return new PreviousFunction();
				case "undefined": return new UndefinedFunction();
				case "isundefined": return new IsUndefinedFunction(true);
				case "isdefined": return new IsUndefinedFunction(false);
				case "barnumber": return new IntervalNumberFunction();
				case "now": return new NowFunction();
				case "date": return new DateFunction();
				case "wait": return new WaitFunction();
				case "lastvalue": return new LastValueFunction();
				case "loadsymbol": return new LoadSymbolFunction();
				case "requires": return new RequiresFunction();
				case "dateadd": return new DateAddFunction();
				case "datediff": return new DateDiffFunction();

				// Series
				case "cross": return new CrossFunction();
				case "sum":
				case "cum": return new SumFunction();
				case "ma": return new MovingAverageFunction(parser);
				case "stdev": return new StandardDeviationFunction(false);
				case "hhv":
				case "highest": return new HighLowFunction(HighLowType.High);
				case "llv":
				case "lowest": return new HighLowFunction(HighLowType.Low);
				case "hhvbars":
				case "highestbars": return new HighLowBarsFunction(HighLowType.High);
				case "llvbars":
				case "lowestbars": return new HighLowBarsFunction(HighLowType.Low);
				case "highestsincebars": return new HighLowSinceBarsFunction(HighLowType.High);
				case "lowestsincebars": return new HighLowSinceBarsFunction(HighLowType.Low);
				case "mid": return new MidFunction();
				case "valuewhen": return new ValueWhenFunction();
				case "zigzag": return new ZigzagFunction(false);
				case "percentrank": return new PercentRankFunction();
				case "roc": return new RateOfChangeFunction();
				case "linearreg": return new LinearRegressionFuncion(0, "linearreg");
				case "tsf": return new LinearRegressionFuncion(1, "tsf");
				case "projbandtop": return new ProjectionBandFuncion(true);
				case "projbandbot": return new ProjectionBandFuncion(false);
				case "macd": return new MacdFunction();
				case "bbandtop": return new BollingerBandsFunction(true);
				case "bbandbot": return new BollingerBandsFunction(false);
				case "cci": return new CommodityChannelIndexFunction(parser);
				case "oscp": return new GenericOscillatorFunction(new CloseExpression());
				case "oscv": return new GenericOscillatorFunction(new VolumeExpression());
				case "vhf": return new VhfFunction();
				case "truerange": return new TrueRangeFunction();
				case "sar": return new ParabolicSARFunction();
				case "fractaldimension": return new FractalDimensionFunction();
				case "cbl": return new CountbackLinesFunction();
				case "darvastop": return new DarvasFunction(DarvasFunction.Result.TopLevel);
				case "darvasbot": return new DarvasFunction(DarvasFunction.Result.BottomLevel);
				case "darvastopcount": return new DarvasFunction(DarvasFunction.Result.TopCount);
				case "darvasbotcount": return new DarvasFunction(DarvasFunction.Result.BottomCount);
				case "darvasboxnumber": return new DarvasFunction(DarvasFunction.Result.BoxNumber);
				case "hullroar": return new HullRoarFunction();
				case "hullroad": return new HullRoadFunction();
				case "hullacttraderoar": return new HullActTradeRoarFunction();
				case "extfml": return new ExtFmlFunction();

				default: return null;
			}
		}

		/// <summary>
		/// The scratch list kept under key for this evaluation; made empty on first use.
		/// </summary>
		public static ArrayList GetCache(Context context, object key)
		{
			if (context.Cache == null)
				context.Cache = new BullScriptHashCache();

			ArrayList cache = context.Cache[key];
			if (cache == null)
			{
				cache = new ArrayList();
				context.Cache[key] = cache;
			}
			return cache;
		}

		/// <summary>
		/// The whole number a period argument stands for, with input() values taken from userArgs.
		/// Throws ConstCastException when the value depends on the data.
		/// </summary>
		public static int ExpressionToInt(Expression expr, Hashtable userArgs)
		{
			object o = StaticValue(expr, userArgs);

			if (o is int)
				return (int)o;
			else if (o is double)
				return (int)(double)o;
			else
				throw new ConstCastException();
		}

		/// <summary>
		/// The value of an expression that reads no bars, with input() values taken from userArgs,
		/// or null if it reads bars.
		/// </summary>
		public static object StaticValue(Expression expr, Hashtable userArgs)
		{
			Context context = new Context();
			context.UserArguments = userArgs;
			try
			{
				return expr.Evaluate(context, -1, null);
			}
			catch (Exception)
			{
				return null;
			}
		}
	}

	/// <summary>
	/// Reads an argument expression at another bar for functions that walk back over the data.
	/// </summary>
	internal class DataFunction
	{
		/// <summary>
		/// The value of expr at index, or null for a bar before the first or after the last. The
		/// caller's own list is passed for reference and is not changed.
		/// </summary>
		public static object ExecuteExpression(Context context, Expression expr, int index, ArrayList cache)
		{
			if (index < 0 || context.Range == null || index >= context.Range.Count)
				return null;

			return expr.Evaluate(context, index, null);
		}
	}
}
