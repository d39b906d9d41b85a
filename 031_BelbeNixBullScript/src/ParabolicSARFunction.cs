using System;
using System.Collections;
	
namespace BelbeNix.BullScript
	{
    // Parabolic SAR
    // param1 = af step, param2 = max af
	///////////////////////////////////////////////////////////
	// parabolic sar = sar [today] = sar[n-1] + af(ep[n-1]-sar[n-1])
	// ep = extreme point, = highest high in uptrend, lowest low in downtrend
	// af(acceleration factor) is reset to the step value on a reversal and increased by the step whenever EP is changed
	// up to the max value
	// when data crosses the SAR, the trend reverses
	///////////////////////////////////////////////////////////
	
	
	internal class ParabolicSARFunction : IFunction
	{
		public class SarInfo
			{
			public double AF;
			public double EP;
			public double SAR;
			public int Sign;	// 1 => Uptrend
									// -1 => Downtrend
			public bool Defined;
			
			public SarInfo()
				{
				}
			
			public SarInfo(double AF, double EP, double SAR, int Sign, bool Defined)
				{
				this.AF = AF;
				this.EP = EP;
				this.SAR = SAR;
				this.Sign = Sign;
				this.Defined = Defined;
				}
			}
		
		public UserArgument[] GetUserArguments(Expression[] arguments)
		{
			return null;
		}
		
		public int MinArguments
		{
			get { return 2; }
		}
		
		public int MaxArguments
		{
			get { return 2; }
		}
		
		public ArgumentType GetArgumentType(int index)
		{
			return ArgumentType.StaticArg;
		}
		
		public void StaticallyValidateArgument(int argNumber, Expression argument)
		{
			object val = argument.StaticEvaluate();
			if (!(val is double) && !(val is int))
				{
				throw new ParseException(ParseException.ErrorType.IllegalFunctionArgs,
					"Argument " + (argNumber+1) + " to sar must be a number");
				}
		}
		
		public DataRequirements DataRequired(Hashtable userArgs, Expression[] arguments)
		{
			// The calculations depend only on previous data, so we don't need
			// to request anything extra.
			return new DataRequirements(0, 0, true);
		}
		
		//
		// We calculate SAR at each index of Range and cache the
		// accumulated values. Values are only returned once a
		// reversal has defined the SAR.
		//
		public object Execute(Context context, Expression[] arguments, int index, ArrayList prev)
		{
			ArrayList cache = FunctionUtils.GetCache(context, this);
			SymbolData range = context.Range;
			// Cached bars are answered directly; undefined ones stay null until the first
			// reversal.
			if (index < cache.Count)
				{
				SarInfo s = (SarInfo)cache[index];
				if (s.Defined)
					return s.SAR;
				return null;
				}
			//
			// 'param2' is the maximum acceleration factor, 'param1' the step.
			//
			double sarp2 = 0.2;
			object arg = arguments[1].Evaluate(context, index, cache);
			if (arg is int)
				sarp2 = (int)arg;
			else
				sarp2 = (double)arg;
			double sarp1_initial = 0.02;	// default value 'param1'
			arg = arguments[0].Evaluate(context, index, cache);
			if (arg is int)
				sarp1_initial = (int)arg;
			else
				sarp1_initial = (double)arg;	
			SarInfo info;
			// The seed bar starts in an uptrend with the SAR at the first high and the EP at the
			// first low, so the first real crossing reverses the trend and defines the SAR.
			if (cache.Count == 0)
				{
				info = new SarInfo();
				info.EP = (double)range[0].Low;
				info.AF = sarp2;
				info.SAR = (double)range[0].High;
				info.Sign = 1;
				info.Defined = false;
				cache.Add(info);
				}
			else
				info = (SarInfo)cache[cache.Count-1];
				
			// The series is computed to the end of the range on the first uncached request, so
			// later requests hit the cache.
			for (int i = cache.Count; i < range.Count; i++)
				{
				SarInfo next = new SarInfo();
				next.Sign = info.Sign;
				next.Defined = info.Defined;
				double hh = (double)(info.Sign == 1 ? range[i].High : range[i].Low);
				double ll = (double)(info.Sign == 1 ? range[i].Low : range[i].High);
				// Math.Sign times Sign checks direction for both trends: the EP keeps the old
				// extreme unless this bar goes beyond it.
				if (Math.Sign(info.EP - hh) == info.Sign)
					next.EP = info.EP;
				else
					next.EP = hh;
				// The AF grows by the step only when the EP moved, and it is capped at the
				// maximum.
				if (Math.Sign(next.EP - info.EP) == info.Sign)
					next.AF = Math.Min(info.AF + sarp1_initial, sarp2);
				else
					next.AF = info.AF;
				next.SAR = info.SAR + info.AF * (info.EP - info.SAR);
				// The SAR may not cross the previous two bars' lows in an uptrend or highs in a
				// downtrend.
				double dif = (double)(next.Sign == 1 ? range[i-1].Low : range[i-1].High);
				if (Math.Sign(next.SAR - dif) == next.Sign)
					next.SAR = dif;
				if (i > 1)
					{
					dif = (double)(next.Sign == 1 ? range[i-2].Low : range[i-2].High);
					if (Math.Sign(next.SAR - dif) == next.Sign)
						next.SAR = dif;
					}
				// When price crosses the SAR the trend flips, the SAR jumps to the old EP, the EP
				// becomes this bar's opposite extreme and the AF resets to the step.
				if (Math.Sign(next.SAR - ll) == next.Sign)
					{
					next.EP = ll;
					next.AF = sarp1_initial;
					next.SAR = info.EP;
					next.Sign = -info.Sign;
					next.Defined = true;
					}
		
				cache.Add(next);
				info = next;
				}
			if (index < cache.Count)
				{
				SarInfo s = (SarInfo)cache[index];
				if (s.Defined)
					return s.SAR;
				}
			return null;
			}
		
		public object ExecuteStatic(Expression[] arguments)
		{
			throw new NonStaticExpressionException();
		}
	}
	
	}
