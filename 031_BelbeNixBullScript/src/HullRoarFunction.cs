/*
 * Produces a per-bar score from least-squares lines through up to 52 recent closes, gated by
 * traded value, an ATR-based lower band and four caller thresholds, and returns null for bars
 * without a computed entry. Execute fills a per-context cache in bar order, and CalcNextValue
 * reads the previous entry's band and score plus the last four scores. The band uses a 52-bar
 * simple average of true range from a private MovingAverageFunction.
 */
using System;
using System.Collections;
using BelbeNix.Data;

namespace BelbeNix.BullScript
{
    internal class HullRoarFunction : IFunction
    {
        MovingAverageFunction _fATR = new MovingAverageFunction();
        Expression[] _argsATR = new Expression[3];
        
        public HullRoarFunction()  // 构造函数——————————————————————————
        {
            _argsATR[0] = new FunctionCallExpression(new TrueRangeFunction(), new Expression[0]);
            _argsATR[1] = new IntExpression(52);     // 计算TR均线周期值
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
			LDRoar ret = cache[index] as LDRoar;
			if (ret == null || !ret.Ok)
				return null;
			return (double)ret.Roar;
		}
		
		private LDRoar CalcNextValue(Context context, ArrayList cache, Expression[] arguments)
		{
			try
			{
				int iIndex = cache.Count;
				// Bars 0 to 51 get a not-Ok default with zero Roar and LD; later bars read these
				// as prevLD, prevROAR and fit inputs.
				if (iIndex < 52) // Ignore first 52, they are bad
					return new LDRoar();
				
				IntervalCollection range = context.Range.Intervals;
				decimal dmin = (decimal)Expression.ObjectToDouble(arguments[0].Evaluate(context, iIndex, null));               // minimum acceleration before ignition
				decimal dmin1 = (decimal)Expression.ObjectToDouble(arguments[1].Evaluate(context, iIndex, null));              // minimum acceleration
				decimal dmin2 = (decimal)Expression.ObjectToDouble(arguments[2].Evaluate(context, iIndex, null));              // minimum traded value before ignition
				decimal dmin3 = (decimal)Expression.ObjectToDouble(arguments[3].Evaluate(context, iIndex, null));             // minimum traded value during ignition
				decimal SY5, SX5, SX2Y5, SY2, SXY5;
				
				SY5 = SX5 = SX2Y5 = SY2 = SXY5 = 0M; // Initialize to zero
				decimal maxroar = decimal.MinValue;
				decimal xatmaxroar = decimal.MinValue;
				
				decimal roar26 = decimal.MinValue; // Value of the Roar at 26
				decimal slp26 = decimal.MinValue; // Value of the Slope at 26
				decimal SumPV = 0;
				
				// Walking back from iIndex, SY5 sums bar positions and SX5 sums closes. The break
				// can trip only on the first pass, when iIndex is beyond the range.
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
					if (period >= 13)
					{
						decimal sx = SY5 / period;
						decimal sy = SX5/period;
						decimal slope = (period * SXY5 - SY5 * SX5) / (period * SX2Y5 - SY5 * SY5);
						decimal Slopen = (SX5 - slope*SY5)/period;
						decimal y = Slopen + slope*iIndex;
						// From period 13 on, the line with the highest value at iIndex wins, and
						// its value two bars earlier becomes roar.
						if (y > maxroar)
						{
							maxroar = y;
							xatmaxroar = Slopen + slope*(iIndex - 2);
						}
						// calculate roar26
						if (period == 26) 
						{ 
							roar26 = y; 
							slp26 = slope; 
						}
					}
					if (period <= 13)
					{
						// accumulate traded value
						SumPV += ((range[iIndex - period + 1].Volume*(range[iIndex - period + 1].High + range[iIndex - period + 1].Low))/2);
					}
				}
				// This is still MinValue only when no line was fitted.
				if (xatmaxroar == decimal.MinValue) // Failed
					return new LDRoar();
				
				decimal roar = xatmaxroar;
				decimal amount = SumPV;
				
				// Get Latest ATR ratio{roar/ATR}
				decimal prevLD = ((LDRoar)cache[iIndex - 1]).LD;
				decimal CloseAve = SX5/52;
				object o = _fATR.Execute(context, _argsATR, iIndex, null);
				decimal ratioATR = (o is double)?(decimal)(double)o:0M;

				// Example: roar 100, ATR 2 and CloseAve 100 give LD 94.764, which is then raised
				// to prevLD if lower and capped at roar.
				decimal LD = roar - 2.618M*roar*ratioATR/CloseAve;
				if (LD < prevLD)
					LD = prevLD;
				if (roar < LD)
					LD = roar;
				
				// Rate of Acceleration i.e. roarofar
				decimal roarofar = 0;
				if (roar26 >  0)
					roarofar = (long)(5200*slp26/roar26);
					
				decimal[] values = new decimal[5];
				for (int i = 0; i < 4; i++)
				{
					values[i] = ((LDRoar)cache[iIndex - 4 + i]).Roar;
				}
				values[4] = roarofar;
				
				LineOfBestFitD l = LineOfBestFitD.Calculate(values, 0, 5, iIndex - 4); // Last four cached values plus today's
				
				decimal predictROAR = l.YIntercept + l.Slope*iIndex;
				long predictor = (long)predictROAR;
				// When both the raw score and the fitted value at iIndex over the last four scores
				// plus this one are 30 or more, the truncated fitted value replaces the score.
				if (roarofar >= 30 && predictor >= 30)
					roarofar = predictor;
				
				decimal mind = dmin1;		// influence of AC after ignition
				decimal mind1 = dmin;		// influence of AC just before ignition
				decimal mind2 = dmin2;		// influence of volume before ignition
				decimal mind3 = dmin3;		// influence of volume in ignition cycle
				decimal prevROAR = ((LDRoar)cache[iIndex - 1]).Roar;
				// The first matching rule zeroes the score: it is below dmin1; the previous score
				// was zero and it is below dmin; the previous score was zero and traded value is
				// under dmin2; the previous score was positive and traded value is under dmin3; or
				// the band was capped at roar.
				if (roarofar < mind) // Effect of AC after ignition
					roarofar = 0;
				else if (roarofar < mind1 && prevROAR == 0)
					roarofar = 0;
				else if (prevROAR == 0 && amount < mind2)
					roarofar = 0;
				else if (prevROAR > 0 && amount < mind3)
					roarofar = 0;
				else if (roar == LD)  // Effect of ATR
					roarofar = 0;
				
				LDRoar ldr = new LDRoar();
				ldr.Roar = roarofar;
				ldr.LD = LD;
				ldr.Ok = true;
				return ldr;
			}
			catch (DivideByZeroException)
			{
				// A zero CloseAve or denominator, or a value out of decimal or long range, leaves
				// this bar not-Ok.
				return new LDRoar();
			}
			catch (OverflowException)
			{
				return new LDRoar();
			}
		}

		public object ExecuteStatic(Expression[] arguments)
		{
			throw new NonStaticExpressionException();
		}
        /// <summary>
        /// Ok stays false for bars that were skipped or failed, and Execute reports those bars as
        /// null.
        /// </summary>
        internal class LDRoar
        {
            internal decimal Roar = 0;
            internal decimal LD = 0;
            internal bool Ok = false;
        }
    }
}
