/*
 * Reports, for each bar, the high of the bar reached by twice stepping back to the nearest earlier
 * bar with a higher high, or null if either step finds none. Execute fills a per-context cache in
 * bar order and recomputes only when a bar's low sets a new running minimum.
 */
using System;
using System.Collections;
	
namespace BelbeNix.BullScript
	{
	
	internal class CountbackLinesFunction : IFunction
	{
		public UserArgument[] GetUserArguments(Expression[] arguments)
		{
			return null;
		}
		
		public int MinArguments
		{
			get { return 0; }
		}
		
		public int MaxArguments
		{
			get { return 0; }
		}
		
		public ArgumentType GetArgumentType(int index)
		{
			return ArgumentType.StaticArg;
		}
		
		public void StaticallyValidateArgument(int argNumber, Expression argument)
		{
		}
		
		public DataRequirements DataRequired(Hashtable userArgs, Expression[] arguments)
		{
			return new DataRequirements(0, 0, true);
		}
		
		//
		// This function is a pain to calculate without a 1 backwards indexable property
		//
		private int Countback(SymbolData range, int index)
			{
			if (index == -1)
				return -1;
			for (int i = index - 1; i != -1; i--)
				{
				if (range[i].High > range[index].High)
					return i;
				}
			return -1;
			}
		
        	private double CalculateValue(SymbolData range, int index)
        		{
        		// Example: highs 15, 12, 13, 11 at bar 3: step one reaches bar 2 (13 > 11) and
        		// step two reaches bar 0 (15 > 13), giving 15. A -1 from step one passes straight
        		// through as -1.
        		index = Countback(range, Countback(range, index));
        		if (index == -1)
        			return Double.NaN;
        		return (double)range[index].High;
        		}

		private class CachedValue
			{
			public double LLV;
			public double Result;
			
			public CachedValue(double llv, double result)
				{
				LLV = llv;
				Result = result;
				}
			}
		
		public object Execute(Context context, Expression[] arguments, int index, ArrayList prev)
			{
			SymbolData range = context.Range;
			double llv = Double.MaxValue;
			ArrayList cache = FunctionUtils.GetCache(context, this);
			while (index >= cache.Count)
				{
				if (cache.Count > 0)
					llv = Math.Min(llv, ((CachedValue)cache[cache.Count-1]).LLV);
				// Example: lows 10, 8, 9: bars 0 and 1 are computed, and bar 2 (9 is not below 8)
				// reuses bar 1's cache entry and so its result.
				if (cache.Count == 0 || (double)range[cache.Count].Low < llv)
					{
					double val = CalculateValue(range, cache.Count);
					cache.Add(new CachedValue((double)range[cache.Count].Low, val));
					}
				else
					cache.Add(cache[cache.Count-1]);
				}
			double result = ((CachedValue)cache[index]).Result;
			// NaN marks a bar whose second step found no higher high; it is reported as null.
			if (Double.IsNaN(result))
				return null;
			return result;
			}
		
		public object ExecuteStatic(Expression[] arguments)
		{
			throw new NonStaticExpressionException();
		}
		
	}
	
	}
