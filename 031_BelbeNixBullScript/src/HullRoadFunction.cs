/*
 * Produces a per-bar score from least-squares lines fitted to up to 52 recent closes, gated by
 * traded value, an ATR-based upper band and four caller thresholds, and returns null for bars
 * without a computed entry. Execute fills a per-context cache in bar order. CalcNextValue reads
 * the previous entry's band and score and the last four scores, so every earlier bar must already
 * have an entry. The band uses a 13-bar simple average of true range.
 */
using System;
using System.Collections;
using BelbeNix.Data;

namespace BelbeNix.BullScript
{
    internal class HullRoadFunction : IFunction
    {
        MovingAverageFunction _fATR = new MovingAverageFunction();
        Expression[] _argsATR = new Expression[3];
        
        public HullRoadFunction()
        {
            _argsATR[0] = new FunctionCallExpression(new TrueRangeFunction(), new Expression[0]);
            _argsATR[1] = new IntExpression(13);     // 计算TR均线周期值
            _argsATR[2] = new MovingAveEnumExpression("SIMPLE");
        }
        
        public UserArgument[] GetUserArguments(Expression[] arguments)
        {
            return null;
        }
        
        public int MinArguments { 	
            get { return 4; } 
        }
		
        public int MaxArguments { 
            get{ return 4; } 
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
            return new DataRequirements(53, 0, true, true);
        }
		
        public object Execute(Context context, Expression[] arguments, int index, ArrayList p)
		{
			ArrayList cache = FunctionUtils.GetCache(context, this);
			while (index >= cache.Count)
				cache.Add(CalcNextValue(context, cache, arguments));
			UDRoad ret = cache[index] as UDRoad;
			if (ret == null || !ret.Ok)
				return null;
			return (double)ret.Road;
		}
		
		private UDRoad CalcNextValue(Context context, ArrayList cache, Expression[] arguments)
		{
			try
			{
				int iIndex = cache.Count;
				// Bars 0 to 51 get a not-Ok default with zero Road and UD; later bars read these
				// as prevUD, prevRoad and fit inputs.
				if (iIndex < 52) // Ignore first 52, they are bad
					return new UDRoad();
				
				IntervalCollection range = context.Range.Intervals;
				decimal dmin = (decimal)Expression.ObjectToDouble(arguments[0].Evaluate(context, iIndex, null));               // maximum acceleration before ignition
				decimal dmin1 = (decimal)Expression.ObjectToDouble(arguments[1].Evaluate(context, iIndex, null));              // maximum acceleration
				decimal dmin2 = (decimal)Expression.ObjectToDouble(arguments[2].Evaluate(context, iIndex, null));              // minimum traded value before ignition
				decimal dmin3 = (decimal)Expression.ObjectToDouble(arguments[3].Evaluate(context, iIndex, null));             // minimum traded value during ignition
				decimal SY5, SX5, SX2Y5, SY2, SXY5, SX13Y5W;
				SY5 = SX5 = SX2Y5 = SY2 = SXY5 = SX13Y5W = 0M; // Initialize to zero
				decimal minroad = decimal.MaxValue;
				decimal slp56;
				slp56 = 0;
				int stack = -1;
				decimal min6turnratio = decimal.MaxValue;
				decimal volume = 0;
				
				// Walking back from iIndex, SY5 sums bar positions and SX5 sums closes. The index
				// only falls, so the break can trip only on the first pass, when iIndex lies
				// beyond the range.
				for (int period = 1; period <= 52; period++)
				{
					if (iIndex - period + 1 >= range.Count)
						break;
					decimal X = (decimal)(iIndex - period + 1);
					decimal Y5 = range[iIndex - period + 1].Close;
					SY5 += X;
					SX5 += Y5;
					SX2Y5 += X*X;
					SY2 += Y5*Y5;
					SXY5 += X*Y5;
					if (period <= 13)
					{
						volume = volume + (range[iIndex - period + 1].Volume*(range[iIndex - period + 1].High + range[iIndex - period + 1].Low))/2;
						// SX13Y5W becomes the mean close of the latest 13 bars and serves as
						// CloseAve below.
						if (period == 13) 
							SX13Y5W = SX5/13;
					}
					// Lines are fitted only for periods 7 to 13, which feed minroad (the lowest
					// line value at iIndex), and for 26 to 52, which feed the lowest
					// slope-to-value ratio.
					if (period >= 7 && period <= 13 || period >= 26)
					{
						decimal sx = SY5 / period;
						decimal sy = SX5/period;
						decimal slope = (period*SXY5 - SY5*SX5)/(period*SX2Y5 - SY5*SY5);
						decimal Slopen = (SX5 - slope*SY5)/period;
						decimal y = Slopen + slope*iIndex;
						if (period >= 7 && period <= 13)
						{
							if (y < minroad)
								minroad = y;
						}
						if (period >= 26)
						{
							// Only period 26 skips a non-positive value. A zero value at a later
							// period throws DivideByZeroException and leaves the bar not-Ok.
							if (period == 26 && y <= 0) // A non-positive line at 26 is skipped
								continue;
							decimal turnratio = slope/y;
							if (turnratio < min6turnratio)
							{
								stack = period;
								min6turnratio = turnratio;
							}
						}
					} // if period  >= 7      
				} // Loop on all periods
				if (minroad == decimal.MaxValue || min6turnratio == decimal.MaxValue) // Failed
					return new UDRoad();

				decimal road = minroad;
				// The long cast truncates toward zero; for example, a ratio of -0.01 gives -52.
				slp56 = (decimal)(long)(new decimal(5200)*min6turnratio); // Rate of acceleration of road
				decimal amount = volume;
				
				// Get Latest ATR ratio{road/ATR}
				decimal prevUD = ((UDRoad)cache[iIndex - 1]).UD;
				decimal CloseAve = SX13Y5W;   // 13 Week Close Ave
				object o = _fATR.Execute(context, _argsATR, iIndex, null);
				decimal ratioATR = (o is double)?(decimal)(double)o:0M;
				
				// Example: road 100, ATR 2 and CloseAve 100 give UD 105.236, which is then lowered
				// to prevUD if higher and kept no lower than road. On the first computed bar
				// prevUD is 0, so a positive road ends with UD equal to road.
				decimal UD = road + 2.618M*road*ratioATR/CloseAve;
				if (UD > prevUD)
					UD = prevUD;
				if (road > UD)
					UD = road;
				decimal[] values = new decimal[5];
				for (int i = 0; i < 4; i++)
				{
					values[i] = ((UDRoad)cache[iIndex - 4 + i]).Road;
				}
				values[4] = slp56;
				
				LineOfBestFitD l = LineOfBestFitD.Calculate(values, 0, 5, iIndex - 4); // Last four cached values plus today's
				
				decimal predictRoad = l.YIntercept + l.Slope*iIndex;
				long predictor = (long)predictRoad;
				// The fit runs over bars iIndex-4 to iIndex with this bar's raw score last. When
				// both the raw score and the fitted value at iIndex are -30 or lower, the
				// truncated fitted value replaces the score.
				if (slp56 <= -30 && predictor <= -30)
					slp56 = predictor;
				
				// Restictive after effect methods
				decimal mind = dmin1;		// influence of AC after ignition
				decimal mind1 = dmin;		// influence of AC just before ignition
				decimal mind2 = dmin2;		// influence of volume before ignition
				decimal mind3 = dmin3;		// influence of volume in ignition cycle

				decimal prevRoad = ((UDRoad)cache[iIndex - 1]).Road;
				// The first matching rule zeroes the score: it is above dmin1; the previous score
				// was zero and it is above dmin; the previous score was zero and traded value is
				// under dmin2; the previous score was negative and traded value is under dmin3; or
				// UD equals road.
				if (slp56 > mind) // Effect of AC after ignition
					slp56 = 0;
				else if (slp56 > mind1 && prevRoad == 0) 
					slp56 = 0; // Effect of AC just before ignition
				else if (prevRoad == 0 && amount < mind2) // Effect of volume only before initial ignition
					slp56 = 0;
				else if (prevRoad < 0 && amount < mind3) // Effect of volume on ongoing ignition
					slp56 = 0;
				else if (road == UD)  // Effect of ATR
					slp56 = 0;
				
				UDRoad udr = new UDRoad();
				udr.Road = slp56;
				udr.UD = UD;
				udr.Ok = true;
				return udr;
			}
			catch (DivideByZeroException)
			{
				// A zero denominator or CloseAve, or a value out of decimal or long range, leaves
				// this bar not-Ok.
				return new UDRoad();
			}
			catch (OverflowException)
			{
				return new UDRoad();
			}
		}

        public object ExecuteStatic(Expression[] arguments)
        {
                throw new NonStaticExpressionException();
        }
		
        internal class UDRoad
        {
            internal decimal Road = 0;
            internal decimal UD = 0;
            internal bool Ok = false;
        }
	}
}
