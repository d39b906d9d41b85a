/*
 * Produces a per-bar score from least-squares lines fitted to recent closes, gated by traded
 * value, an ATR-based lower band and three caller thresholds, and returns null for bars without a
 * computed entry. Execute grows a per-context cache strictly in bar order, and CalcNextValue reads
 * the previous entry's band and score, so each bar depends on the one before it. The band uses a
 * 7-bar simple average of true range, taken from a private MovingAverageFunction with fixed
 * arguments.
 */
using System;
using System.Collections;
using BelbeNix.Data;

namespace BelbeNix.BullScript
{
    internal class HullActTradeRoarFunction : IFunction
    {
        MovingAverageFunction _fATR = new MovingAverageFunction();
        Expression[] _argsATR = new Expression[3];
        
        public HullActTradeRoarFunction()
        {
            _argsATR[0] = new FunctionCallExpression(new TrueRangeFunction(), new Expression[0]);
            _argsATR[1] = new IntExpression(7);
            _argsATR[2] = new MovingAveEnumExpression("SIMPLE");
        }
        
        public UserArgument[] GetUserArguments(Expression[] arguments)
        {
            return null;
        }
        
        public int MinArguments { 	
            get { return 3; } 
        }
		
        public int MaxArguments { 
            get{ return 3; } 
        }
		
        public ArgumentType GetArgumentType(int index)
        {	
            return ArgumentType.StaticArg;		
        }
		
        public void StaticallyValidateArgument(int arg, Expression expr)
        {	
        }
		
        public DataRequirements DataRequired(Hashtable userArgs, Expression[] arguments)
        {
                return new DataRequirements(22, 0, true, true);
        }
		
        public object Execute(Context context, Expression[] arguments, int index, ArrayList p)
		{
			ArrayList cache = FunctionUtils.GetCache(context, this);
			while (index >= cache.Count)
				cache.Add(CalcNextValue(context, cache, arguments));
			LDRoar ret = cache[index] as LDRoar;
			if (ret == null || !ret.Ok)
				return null;
			return (double)ret.Roar;
		}
		
		private LDRoar CalcNextValue(Context context, ArrayList cache, Expression[] arguments)
		{
			try
			{
				int nodata = cache.Count;
				// Bars 0 to 21 get a not-Ok default whose LD and Roar are zero, so bar 22 starts
				// from prevLD = 0 and prevROAR = 0.
				if (nodata < 22) // Ignore first 22, they are bad
					return new LDRoar();
				
				IntervalCollection range = context.Range.Intervals;
				decimal param1 = (decimal)Expression.ObjectToDouble(arguments[0].Evaluate(context, nodata, null));
                decimal param2 = (decimal)Expression.ObjectToDouble(arguments[1].Evaluate(context, nodata, null));              
		        decimal param3 = (decimal)Expression.ObjectToDouble(arguments[2].Evaluate(context, nodata, null));
		        
				decimal SY5, SX5, SX2Y5, SY2, SXY5;
				SY5 = SX5 = SX2Y5 = SY2 = SXY5 = 0M;
				
				decimal roar = decimal.MinValue;
				decimal slpratio = decimal.MinValue; // highest ratio of slope over line value
				decimal roarfin = default(decimal);
				decimal slp40 = default(decimal);
				decimal volume20 = default(decimal);
				decimal volume = default(decimal);
				
				// Walks back one bar per period from nodata. SY5 sums bar positions and SX5 sums
				// closes, so the sums describe the least-squares line through the last period
				// closes. Because the bar index falls as period grows, the break can only trip on
				// the first pass, when nodata lies beyond the range.
				for (int period = 1; period <= 20; period ++)
				{
					if (nodata - period + 1 >= range.Count)
						break;
					decimal X = (decimal)(nodata - period + 1);
					decimal Y5 = range[nodata - period + 1].Close;
					SY5 += X;
					SX5 += Y5;
					SX2Y5 += X*X;
					SY2 += Y5*Y5;
					SXY5 += X*Y5;
					
				    if (period <= 8)
				    {
				        decimal currentdayVolume = range[nodata - period + 1].Volume*(range[nodata - period + 1].High+range[nodata - period + 1].Low)/2;
				        volume += currentdayVolume;
				        if (period <= 4)
				        volume20 += currentdayVolume;
				    }
					
							// statistics , denominator , variance
					decimal nSumXY5 = (period*SXY5 - SY5*SX5);
					decimal nSumX2Y5 = (period*SX2Y5 - SY5*SY5); 
					// With a single point, n·Σx² − (Σx)² is zero, so period 1 always skips the
					// fit.
					if (nSumX2Y5 == default(decimal))
						continue;
						
				    decimal X5 = SY5/period;
				    decimal Y5ave = SX5/period;
				    decimal slope = nSumXY5/nSumX2Y5;  // Calculate Slope = slope coefficient b
				    
					decimal Slopen = (SX5 - slope*SY5)/period;  
					decimal CloseLsqr = Slopen + slope*nodata;     // Least square fit = c + bx  
					
					// Over periods 7 to 13, roar keeps the highest line value at the bar before
					// nodata.
					if (period >= 7 && period <= 13)
					{
						decimal prevLsqr = Slopen + slope*(nodata - 1);  // line value at the previous bar
						if (prevLsqr > roar)
							roar = prevLsqr;
					}
					// From period 13 on, the line with the largest slope-to-value ratio among
					// positive line values supplies roarfin and slp40.
					if (period >= 13)
					{
						if (CloseLsqr == 0)
							continue;
						decimal ratio = slope/CloseLsqr;
						if (CloseLsqr > 0 && ratio > slpratio)
						{
							roarfin = CloseLsqr;
							slp40 = slope;
							slpratio = ratio;
						}
					}
				} // for 
				
				if (roar == decimal.MinValue) // incomplete sample , return
					return new LDRoar();
				
						// Get Latest ATR ratio{roar/ATR}
				decimal prevLD = ((LDRoar)cache[nodata - 1]).LD; 
				// The mean close of the 20-bar window.
				decimal CloseAve = SX5/20;
				object o = _fATR.Execute(context, _argsATR, nodata, null);
				decimal ratioATR = (o is double)?(decimal)(double)o:0M; 
				// The constant is 1.414, and a non-numeric ATR counts as 0. Example: roar 100, ATR
				// 2 and CloseAve 100 give LD 97.172, which is then raised to prevLD if lower and
				// capped at roar.
				decimal LD = roar - new decimal(1414, 0, 0, false, 3)*roar*ratioATR/CloseAve ;
				if (LD < prevLD)
					LD = prevLD;
				if (roar < LD) //current lowerband test 
					LD = roar;
				
				decimal roarofar = 0;
				if (roarfin > new decimal(0))
					roarofar = (long)(new decimal(5200)*slp40/roarfin);
				
		// Operator Input
      		decimal mind = param1;      		// [0] influence of AC
      		decimal mind2 = param2;      		// [1] influence of volume before the ignition
      		decimal mind3 = param3;      		// [2] influence of volume in primary ignition cycle
			decimal prevROAR = ((LDRoar)cache[nodata - 1]).Roar;
      		// The first matching rule zeroes the score: it is below param1; the previous score was
      		// zero and the 4-bar traded value is under param2; the previous score was positive and
      		// the 8-bar value is under param3; or the band was capped at roar.
      		if (roarofar < mind) // Effect of AC
      			roarofar = 0;
      		else if (prevROAR == 0 && volume20 < mind2) // Effect of volume only before initial ignition
      			roarofar = 0;
      		else if (prevROAR > 0 && volume < mind3) // Effect of volume on ongoing ignition 
      			roarofar = 0;
      		else if (roar == LD)  // Effect of ATR
      			roarofar = 0;			
			LDRoar ldr = new LDRoar();
			ldr.Roar = roarofar;
			ldr.LD = LD;
			ldr.Ok = true;
			return ldr;
			}
			catch (OverflowException)
			{
				// A zero CloseAve, or a value out of decimal or long range, leaves this bar
				// not-Ok, and Execute reports it as null.
				return new LDRoar();
			}
			catch (DivideByZeroException)
			{
				return new LDRoar();
			}
		}

		public object ExecuteStatic(Expression[] arguments)
		{
			throw new NonStaticExpressionException();
		}
        internal class LDRoar
        {
            internal decimal Roar;
            internal decimal LD;
            internal bool Ok = false;
        }
    }
}
