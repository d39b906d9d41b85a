using System;
using System.Collections;
using BelbeNix.Data;

namespace BelbeNix.BullScript
{
	/// <summary>
	/// Summary description for MovingAverageFunction.
	/// </summary>
	internal class MovingAverageFunction : IFunction
	{

		private Parser _parser;


		public MovingAverageFunction()
		{
			_parser = null;
		}

		public MovingAverageFunction(Parser parser)
		{
			_parser = parser;
		}

		/// <summary>
		/// A special constructor to allow data to be loaded externally from scripts.
		/// For example by indicators that require a moving average.  This is for
		/// exponential type moving averages only.
		/// </summary>
		/// <param name="exponentialPercentage">The percentage to use in the moving average
		/// calculation, normalized (ie not a percentage between 1-100, but normalized between
		/// 0.0-1.0).</param>
		public MovingAverageFunction(double exponentialPercentage)
		{
			_exponentialPercent = exponentialPercentage;
		}


		#region IFunction Members

		/// <summary>
		/// Returns any user arguments defined for this function
		/// </summary>
		/// <returns>null if not defined</returns>
		public UserArgument[] GetUserArguments(Expression[] arguments)
		{
			return null;
		}

		/// <summary>
		/// Minimum arguments to this function
		/// </summary>
		/// <returns></returns>
		public int MinArguments
		{
			get
			{
				return 2;
			}
		}

		/// <summary>
		/// Maximum arguments to this function
		/// </summary>
		/// <returns></returns>
		public int MaxArguments
		{
			get
			{
				return 3;
			}
		}

		/// <summary>
		/// Gets the type of the specified argument
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public ArgumentType GetArgumentType(int index)
		{
			switch (index)
			{
				case 0: return ArgumentType.Expression;
				case 1: return ArgumentType.StaticArg;
				case 2: return ArgumentType.StaticArg;
				default:
					throw new ParseException (ParseException.ErrorType.IllegalFunctionArgs, "Internal Error: Illegal argument " + index + " to ma");
			}
		}

		/// <summary>
		/// Statically validates this argument is allowed
		/// </summary>
		public void StaticallyValidateArgument (int argNumber, Expression argument)
		{
			if (argNumber == 1)
			{
				object o = argument.StaticEvaluate();

				if (!(o is int) || ((int)o) <= 0)
					throw new ParseException (ParseException.ErrorType.NonStaticArgument, "Argument 2 to ma must be a positive static integer");
			}
			else if (argNumber == 2)
			{
				object o = argument.StaticEvaluate();

				if (!(o is MovingAveEnumExpression.Type))
					throw new ParseException (ParseException.ErrorType.NonStaticArgument, "Argument 3 to ma must be a moving average type");
			}
		}

		/// <summary>
		/// Executes a simple moving average
		/// </summary>
		/// <param name="context"></param>
		/// <param name="expression"></param>
		/// <param name="periods"></param>
		/// <param name="index"></param>
		/// <returns></returns>
		private object ExecuteSimple(Context context, Expression expr, int periods, int index)
		{
			Expression[] args = new Expression[2];
			args[0] = expr;
			args[1] = new IntExpression(periods);

			object sum = _sum.Execute(context, args, index, null);

			if (sum == null)
				return null;
			else if (sum is double)
				return (double)sum / (double)periods;
			else if (sum is int)
				return (double)(int)sum / (double)periods;
			else
				return null;
		}

		/// <summary>
		/// Exponential moving average
		/// </summary>
		/// <param name="context"></param>
		/// <param name="expression"></param>
		/// <param name="periods"></param>
		/// <param name="index"></param>
		/// <returns></returns>
		private object ExecuteExponential(Context context, Expression expr, int periods, int index)
		{
			int historical = expr.DataRequired (context.UserArguments).historical;
			ArrayList cache = FunctionUtils.GetCache (context, this);

			if (cache.Count > index)
				return cache[index];

			// A fixed percentage from the external constructor overrides the period; otherwise the
			// usual 2/(n+1) factor applies, so 9 periods give 0.2.
			double percent = _exponentialPercent != 0 ? _exponentialPercent : (2.0 / ((double)periods + 1.0));
			double opercent = 1.0 - percent;

			// Only bars past the end of the cache are computed; earlier indexes are served from
			// it, so requests must never skip ahead of what later bars depend on.
			int elementsToCache = index + 1 - cache.Count;

			for (int i = 0; i != elementsToCache; ++i)
			{
				object o = DataFunction.ExecuteExpression (context, expr, index - elementsToCache + i + 1, cache);

				double val = 0.0;

				if (o is double)
					val = (double)o;
				else if (o is int)
					val = (int)o;

				// Until the expression has enough history the seed is the value itself, so the
				// average starts at the first usable bar instead of decaying from zero.
				double prev = cache.Count <= historical ? val : (double)cache[cache.Count-1];
				cache.Add ((val*percent)+(prev*opercent));
			}

			return cache[cache.Count - 1];
		}

		/// <summary>
		/// Wilders smoothing moving average
		/// </summary>
		/// <param name="context"></param>
		/// <param name="expression"></param>
		/// <param name="periods"></param>
		/// <param name="index"></param>
		/// <returns></returns>
		private object ExecuteWilders(Context context, Expression expr, int periods, int index)
		{
			int historical = expr.DataRequired (context.UserArguments).historical;

			// If we are in the beginning index of the expression, return simple
			if (index < historical+periods)
				return ExecuteSimple (context, expr, periods, index);


			ArrayList cache = FunctionUtils.GetCache (context, this);

			if (cache.Count > index)
				return cache[index];

			for (int globalIndex = cache.Count; globalIndex <= index; ++globalIndex)
			{
				object expVal = DataFunction.ExecuteExpression (context, expr, globalIndex, cache);

				double expdbl = 0;

				if (expVal is double)
					expdbl = (double)expVal;
				else if (expVal is int)
					expdbl = (int)expVal;

				// i counts bars since the expression first had its required history; negative
				// positions are stored as zero placeholders.
				int i = globalIndex - historical;

				if (i < 0)
				{
					expVal = 0;
				}
				else
				{
					double prev = i == 0 ? 0 : (double)cache[cache.Count-1];

					// During the first period the cache holds a running sum, which is divided by
					// the period on its last bar to seed the smoothing. With 3 periods and values
					// 2, 4, 6 the cache holds 2, 6, then 4.
					if (i < periods-1)
					{
						expVal = prev+expdbl;
					}
					else if (i == periods-1)
					{
						expVal = (prev+expdbl)/(double)periods;
					}
					else
					{
						// After seeding, each value keeps (n-1)/n of the previous one, so with n =
						// 3, prev 4 and new 7 the result is 5.
						expVal = (expdbl+((double)periods-1)*prev)/(double)periods;
					}
				}

				cache.Add (expVal);
			}

			if (index >= (periods-1)+historical)
				return (double)cache[cache.Count-1];
			else
				return null;
		}

		/// <summary>
		/// Executes an elastic volume weighted moving average
		/// </summary>
		/// <param name="context"></param>
		/// <param name="expression"></param>
		/// <param name="periods"></param>
		/// <param name="index"></param>
		/// <returns></returns>
		private object ExecuteEVWMA(Context context, Expression expr, int periods, int index)
		{
			ArrayList cache = FunctionUtils.GetCache (context, this);

			if (cache.Count > index)
				return cache[index];

			int elementsToCache = index + 1 - cache.Count;

			for (int i = 0; i != elementsToCache; ++i)
			{
				int globalIndex = index - elementsToCache + i + 1;

				object obj = DataFunction.ExecuteExpression (context, expr, globalIndex, cache);

				double data = 0;

				if (obj is double)
					data = (double)obj;
				else if (obj is int)
					data = (int)obj;

				// A null entry from a zero average volume restarts the average from zero rather
				// than failing the cast.
				double prev = (cache.Count == 0)||(cache[cache.Count-1] == null) ?
					0 : (double)cache[cache.Count-1];

				// Average volume
				Expression[] args = new Expression[1];
				args[0] = new VolumeExpression();
				object volumeSum = _sum.Execute (context, args, globalIndex, null);

				double avgVolume = 0;

				if (volumeSum is double)
					avgVolume = (double)volumeSum;
				else if (volumeSum is int)
					avgVolume = (int)volumeSum;
				else
					return null;

				// Average volume is taken over all bars up to this one, not over the period.
				avgVolume /= (double)(globalIndex+1);

				double k = avgVolume * (double)periods;
				double vol = context.Range[globalIndex].Volume;

				// Zero volume so far would divide by zero, so null is cached for that bar.
				if (k == 0.0)
					cache.Add (null);
				else
					cache.Add (((k-vol)*prev+vol*data) / k);
			}

			return cache[cache.Count - 1];
		}


		/// <summary>
		/// Executes a volume adjusted moving average
		/// </summary>
		private object ExecuteVolumeAdjusted(Context context, Expression expr, int periods, int index)
		{
			ArrayList cache = FunctionUtils.GetCache (context, this);
			SymbolData range = context.Range;

			double res;


			// Volume Adjusted
			if (cache.Count == 0)
			{
				double aveVol = 0;

				foreach (Interval interval in range)
					aveVol += interval.Volume;

				aveVol /= range.Count;

				res = aveVol * 0.67;
				cache.Add (res);
			}
			else
			{
				res = (double)cache[0];
			}

			double accumVol = 0;
			double accums = 0;
			double sumN = (double)periods;

			bool zeroVolume = true;

			// Walks backwards, counting each bar as volume/unit bars, until the accumulated bar
			// count reaches the period; the last bar contributes only the remainder.
			for (int i = index; i >= 0; --i)
			{
				object obj = expr.Evaluate (context, i, null);

				if (obj == null)
				{
					return null;
				}
				else
				{
					double data = Expression.ObjectToDouble (obj);

					double numerOfBars = range[i].Volume / res;

					if (accumVol + numerOfBars >= sumN)
					{
						accums += (sumN-accumVol) * data;
						zeroVolume = false;
						break;
					}

					accumVol += numerOfBars;
					accums += data * numerOfBars;
				}
			}

			// If the history runs out before reaching the period, no value is returned.
			if (zeroVolume)
				return null;

			return accums / sumN;
		}

		/// <summary>
		/// Executes a variable moving average
		/// </summary>
		private object ExecuteVariable (Context context, Expression expr, int periods, int index)
		{
			// The variable average needs 21 leading bars; the first usable bar is index 21.
			if (index < 21 || context.Range.Count < 22)
				return null;

			ArrayList cache = FunctionUtils.GetCache (context, this);

			double estimate = 0;

			// If we're at 21 and our estimate is not valid, go ahead and
			// update it to the first value
			if (index == 21 || cache.Count < 22)
			{
				object obj = DataFunction.ExecuteExpression (context, expr, 21, cache);
			
				estimate = 0.0;

				if (Expression.IsNumber (obj))
					estimate = Expression.ObjectToDouble (obj);
			}

			// Cache the first 21 data points as zeros since those values aren't meaningful
			for (int i = cache.Count; i < 21; ++i)
				cache.Add (0.0);

			if (cache.Count == 21)
				cache.Add (estimate);

			// Cached, return it (but only do this after we've cached the first 22 estimate
			// points above, obviously)
			if (index == 21)
				return estimate;

			
			double alpha2 = 2.0 / (periods+1.0);

			if (_parser == null)
				throw new RuntimeException("Parser set to null when trying to calculate variable moving average.");

			Formula cmoFormula = _parser["cmo"];

			if (cmoFormula == null)
				throw new RuntimeException("Could not get CMO formula.");

			// The CMO formula is looked up by name from the parser and is run with a fixed length
			// of 9.
			object[] cmoArgs = new object[]{ expr, 9 };

			if (cache.Count > index)
				return cache[index];

			double CMO = (double) cache[cache.Count - 1];

			for (int i = cache.Count; i <= index; ++i)
			{
				object cmoObj = cmoFormula.Evaluate ((IList)cmoArgs,
					context.Cache, context.Range, context.SymbolProvider, i, 1, null)[0,0];

				if (cmoObj != null)
					cmoObj = (double)cmoObj;

				double cmoVal = 0.0;

				if (Expression.IsNumber (cmoObj))
					cmoVal = Expression.ObjectToDouble (cmoObj);

				// Divide CMO by 100 to get into a form we can use in the EMA calculation
				cmoVal /= 100.0;

				// Get rid of negative values
				if (cmoVal < 0.0)
					cmoVal = -(cmoVal);

				// Get data for expr
				object exprObj = DataFunction.ExecuteExpression (context, expr, i, cache);

				double exprVal = 0.0;

				if (Expression.IsNumber (exprObj))
					exprVal = Expression.ObjectToDouble (exprObj);

				// Calculate EMA up to idx
				CMO = (alpha2 * cmoVal * exprVal) + (1 - alpha2 * cmoVal) * CMO;
				cache.Add (CMO);
			}

			return CMO;
		}

		/// <summary>
		/// Gets the DataRequirements for this function
		/// </summary>
		/// <param name="arguments"></param>
		/// <returns></returns>
		public DataRequirements DataRequired(Hashtable userArgs, Expression[] arguments)
		{
			MovingAveEnumExpression.Type type = MovingAveEnumExpression.Type.Simple;

			if (arguments.Length == 3)
			{
				Context c = new Context();
				c.UserArguments = userArgs;

				object obj = arguments[2].Evaluate (c, -1, null);

				if (!(obj is MovingAveEnumExpression.Type))
					throw new RuntimeException ("Unexpected value passed as moving average type");

				type = (MovingAveEnumExpression.Type)obj;
			}

			int periods = FunctionUtils.ExpressionToInt (arguments[1], userArgs);

			switch (type)
			{
				case MovingAveEnumExpression.Type.VolumeAdjusted:
					return new DataRequirements (0, 0, true, true);
				case MovingAveEnumExpression.Type.Exponential:
				case MovingAveEnumExpression.Type.Wilders:
					// Exponential and Wilders ask for about three periods of extra history so the
					// recursive seed has settled.
					return new DataRequirements (-(periods-1), 0, -(3*periods-1), true, false);
				case MovingAveEnumExpression.Type.Variable:
					return new DataRequirements (-21, 0, true, false);
				case MovingAveEnumExpression.Type.Simple:
				case MovingAveEnumExpression.Type.Triangular:
				case MovingAveEnumExpression.Type.Weighted:
					return new DataRequirements (-(periods-1), 0, false, false);
				default:
					return new DataRequirements (-(periods-1), 0, false, false);
			}
		}
		
		/// <summary>
		/// Executes the function
		/// </summary>
		/// <param name="context"></param>
		/// <param name="arguments"></param>
		/// <param name="index"></param>
		/// <returns></returns>
		public object Execute(Context context, Expression[] arguments, int index, ArrayList prev)
		{
			MovingAveEnumExpression.Type type = MovingAveEnumExpression.Type.Simple;

			if (arguments.Length == 3)
			{
				object obj = arguments[2].Evaluate (context, index, prev);

				if (!(obj is MovingAveEnumExpression.Type))
					throw new RuntimeException ("Unexpected value passed as moving average type");

				type = (MovingAveEnumExpression.Type)obj;
			}

			object periodsObj = arguments[1].Evaluate (context, index, null);

			int n = 0;

			if (periodsObj is int)
				n = (int)periodsObj;
			else if (periodsObj is double)
				n = (int)(double)periodsObj;
			else
				return null;

			switch (type)
			{
				case MovingAveEnumExpression.Type.Simple:
					return ExecuteSimple (context, arguments[0], n, index);
				case MovingAveEnumExpression.Type.Exponential:
					return ExecuteExponential (context, arguments[0], n, index);
				case MovingAveEnumExpression.Type.Wilders:
					return ExecuteWilders (context, arguments[0], n, index);
				case MovingAveEnumExpression.Type.ElasticVolumeWeighted:
					return ExecuteEVWMA (context, arguments[0], n, index);
				case MovingAveEnumExpression.Type.Variable:
					return ExecuteVariable (context, arguments[0], n, index);
				case MovingAveEnumExpression.Type.VolumeAdjusted:
					return ExecuteVolumeAdjusted (context, arguments[0], n, index);
				default:
				{
					// These below are all types that keep history.  Start at step 0
					if (n <= 0)
						return null;


					ArrayList cache = null;

                    // Triangular uses one extra bar, so its window is n+1.
                    if (type == MovingAveEnumExpression.Type.Triangular)
						n++;

					// Fewer bars than the window yields null rather than a partial average.
					if (n > (index+1))
						return null;

					cache = FunctionUtils.GetCache (context, arguments[0]);

					double[] nCache = new double[n];

					// Fill the cache
					for (int i = 0; i != n; ++i)
					{
						object obj = DataFunction.ExecuteExpression (context, arguments[0], index+1-n+i, cache);

						if (obj == null)
							nCache[i] = 0;
						else if (obj is double)
							nCache[i] = (double)obj;
						else if (obj is int)
							nCache[i] = (int)obj;
						else
							throw new RuntimeException ("Illegal type passed to ma function");
					}

					switch (type)
					{
						case MovingAveEnumExpression.Type.EndPoint:
						{
							double w =0;
							double c = nCache.Length;

							for (int i = 0; i != nCache.Length; ++i)
							{
								double val = (double)(i+1);

								// Weights 3i-c-1 run from negative at the oldest bar to positive
								// at the newest; scaled by 2/(c(c+1)) this gives the end point of
								// the least-squares line.
								w += (3*val-c-1) * nCache[i];
							}

							return (2/(c*(c+1)) * w);
						}
						case MovingAveEnumExpression.Type.Triangular:
						{
							// esplit is n/2 rounded up; with n = 7 there are four averages of four
							// bars each.
							int esplit = n/2 + (n%2 == 1 ? 1 : 0);

							double[] subMAs = new double[esplit];

							// Calculate SMAs of length esplit, but we need esplit number of them
							// E.g.
							//
							// 4-SMA would be calculated using the following 3 SMAs
							// 1 2 3 4 5 6 7
							// S S S
							//   S S S
							//     S S S
							//

							for (int j = 0; j != subMAs.Length; ++j)
							{
								for (int b = 0; b != esplit; ++b)
								{
									subMAs[j] += nCache[nCache.Length-(esplit+j)+b];
								}
								subMAs[j] /= (double)esplit;
							}

							// Now sum the sub SMAs
							double triSum = 0;

							for (int i = 0; i != subMAs.Length; ++i)
							{
								triSum += subMAs[i];
							}

							return triSum / subMAs.Length;
						}
						case MovingAveEnumExpression.Type.TimeSeries:
						{
							LineOfBestFit lf = LineOfBestFit.Calculate (nCache, 0, nCache.Length, index-(n-1));

							// The fitted line is evaluated one bar past the current index.
							return lf.YIntercept + lf.Slope * (index+1);
						}
						case MovingAveEnumExpression.Type.Weighted:
						{
							double sum = 0;
							int weight = 0;

							for (int i = 0; i != n; ++i)
							{
								sum += nCache[i] * (i+1);
								weight += (i+1);
							}

							return sum / weight;
						}
						default:
							throw new RuntimeException ("Unrecognized moving average type: " + type.ToString());
					}
				}
			}
		}

		/// <summary>
		/// Executes a static version of the tooltip
		/// </summary>
		/// <param name="arguments"></param>
		/// <returns></returns>
		public object ExecuteStatic(Expression[] arguments)
		{
			// we're the BullDesk, we don't use statics
			throw new NonStaticExpressionException();
		}

		#endregion

		private SumFunction _sum = new SumFunction ();
		
		/// <summary>
		/// Kept as a field but not used by the shown code.
		/// </summary>
		private VhfFunction _vhf = new VhfFunction ();

		/// <summary>
		/// Percentage used in exponential type moving average.  Typically between
		/// 0.0 and 1.0
		/// </summary>
		private double _exponentialPercent = 0.0;
	}
}
