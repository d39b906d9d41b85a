/*
 * Fits a least-squares straight line to a run of values and projects it forward. LineOfBestFit and
 * LineOfBestFitD do the same fit in double and in decimal arithmetic. LinearRegressionFuncion
 * evaluates its first argument on the last lookback bars, fits those values with the bar indices
 * as x, and returns the line's value at the current bar plus a look-ahead.
 */
using System.Collections;

namespace BelbeNix.BullScript {
    struct LineOfBestFit
    {
        public double Slope;
        public double YIntercept;
        /// <summary>
        /// Calculates a line of best fit.
        /// </summary>
        /// <param name="vals">The values to fit</param>
        /// <param name="start">The starting index to use in the calculation.</param>
        /// <param name="end">The last index+1 to use in the calculation.</param>
        public static LineOfBestFit Calculate(double[] vals, int start, int end, int xoffs)
        {
            double sumX = 0;
            double sumY = 0;
            double sumXX = 0;
            double sumYY = 0;
            double sumXY = 0;
            // The loop compares with !=, so end must not be below start. Each x is the array index
            // plus xoffs, which lets callers fit against bar numbers instead of 0-based positions.
            for( int i=start; i!=end; i++ )
            {
                double xx = i+xoffs;
                double yy = vals[i];
                sumX += xx;
                sumY += yy;
                sumXX += xx*xx;
                sumYY += yy*yy;
                sumXY += xx*yy;
            }
            // Worked example: x values 8, 9, 10 with y values 1, 2, 3 give n 3, sumX 27, sumY 6,
            // sumXX 245 and sumXY 56. The slope is (168-162)/(735-729) = 1 and the intercept is
            // (6-27)/3 = -7.
            double n = end-start;
            double xbar = sumX/n;
            double ybar = sumY/n;

            LineOfBestFit ret = new LineOfBestFit();
            // With a single point, the numerator and the denominator are both exactly 0, so the
            // slope is NaN. An empty range also divides by n = 0.
            ret.Slope = (n*sumXY-sumX*sumY)/(n*sumXX-sumX*sumX);
            ret.YIntercept = (sumY-ret.Slope*sumX)/n;
            return ret;
        }
    }
    struct LineOfBestFitD
    {
        public decimal Slope;
        public decimal YIntercept;

        /// <summary>
        /// Decimal version of the same fit. In decimal, a zero denominator, such as a single point,
        /// throws DivideByZeroException instead of producing NaN.
        /// </summary>
        public static LineOfBestFitD Calculate(decimal[] vals, int start, int end, int xoffs)
        {
            decimal sumX = 0;
            decimal sumY = 0;
            decimal sumXX = 0;
            decimal sumYY = 0;
            decimal sumXY = 0;
            for( int i=start; i!=end; i++ )
            {
                decimal xx = (decimal)(i+xoffs);
                decimal yy = vals[i];
                sumX += xx;
                sumY += yy;
                sumXX += xx*xx;
                sumYY += yy*yy;
                sumXY += xx*yy;
            }
            decimal n = (decimal)(end-start);
            decimal xbar = sumX/n;
            decimal ybar = sumY/n;

            LineOfBestFitD ret = new LineOfBestFitD();
            ret.Slope = (n*sumXY-sumX*sumY)/(n*sumXX-sumX*sumX);
            ret.YIntercept = (sumY-ret.Slope*sumX)/n;
            return ret;
        }
    }

    /// <summary>
    /// Arguments are an expression, a constant positive lookback count, and an optional look-ahead
    /// count. _defLookAhead is used when the look-ahead is absent, and _fnName names the function
    /// in error messages.
    /// </summary>
    internal class LinearRegressionFuncion : IFunction
    {
        private int _defLookAhead;
        private string _fnName;
        public LinearRegressionFuncion(int defLookAhead, string fnName)
        {
            _defLookAhead = defLookAhead;
            _fnName = fnName;
        }
        #region IFunction Members

        public UserArgument[] GetUserArguments(Expression[] arguments)
        {
            return null;
        }

        public int MinArguments
        {
            get
            {
                return 2;
            }
        }

        public int MaxArguments
        {
            get
            {
                return 3;
            }
        }

        public ArgumentType GetArgumentType(int index)
        {
            switch(index)
            {
                case 0:
                    return ArgumentType.Expression;
                case 1:
                case 2:
                    return ArgumentType.StaticArg;
                default:
                    throw new ParseException(ParseException.ErrorType.IllegalFunctionArgs,
                        "Internal Error: Illegal argument "+index+" to linregslope");
            }
        }

        /// <summary>
        /// Argument 0 is not checked here. Arguments 1 and 2 must be constant numbers, and the
        /// lookback must be above zero.
        /// </summary>
        public void StaticallyValidateArgument(int argNumber, Expression argument)
        {
            if (argNumber == 1 || argNumber == 2)
            {
                object intex = argument.StaticEvaluate();
                if (!Expression.IsNumber(intex))
                    throw new ParseException(ParseException.ErrorType.IllegalFunctionArgs, "Argument "+(argNumber+1)+" to "+_fnName+" must be a constant integer");
                if (argNumber == 1 && Expression.ObjectToInt(intex)<=0)
                    throw new ParseException(ParseException.ErrorType.IllegalFunctionArgs, "Argument 2 to "+_fnName+" must be a positive integer");
            }
        }

        /// <summary>
        /// Requests the lookback minus one, negated: a lookback of 14 gives -13, the bars before
        /// the current one. If the argument cannot be cast to a constant, it falls back to
        /// DataRequirements(0, 0, true, true).
        /// </summary>
        public DataRequirements DataRequired(Hashtable userArgs, Expression[] arguments)
        {
            try
            {
                return new DataRequirements(-(FunctionUtils.ExpressionToInt(arguments[1], userArgs) - 1));
            }
            catch(ConstCastException)
            {
                return new DataRequirements(0, 0, true, true);
            }
        }

        public object Execute(Context context, Expression[] arguments, int index, ArrayList previous)
        {
            ArrayList cache = FunctionUtils.GetCache(context, this);
            int lookback=0;
            // The lookback may evaluate to an int or a double; a double is truncated.
            object o = arguments[1].Evaluate(context, index, null);
            if (o is int)
                lookback = (int)o;
            else
                lookback = (int)(double)o;
            // There are not enough bars yet. At index 4 only five bars exist, so a lookback of 6
            // returns null.
            if( lookback > index + 1 )
                return null;

            int nAhead = _defLookAhead;
            if( arguments.Length>=3 )
            {
                object a = arguments[2].Evaluate(context, index, null);
                if (a is int)
                    nAhead = (int)a;
                else
                    nAhead = (int)(double)a;
            }

            // update our cache
            double[] ys = new double[lookback];
            for( int n=0; n!=lookback; n++ )
            {
                // ys[0] holds the oldest bar, index-lookback+1, and ys[lookback-1] holds the
                // current bar.
                ys[n] = Expression.ObjectToDouble(arguments[0].Evaluate(context,index-lookback+n+1,null));
                if( cache.Count==lookback-n ) 
                    cache.Add(ys[ys.Length-1]);
            }

            // The offset makes each x equal to its bar index. For index 10, lookback 3 and values
            // 1, 2, 3, the line is y = x - 7, so nAhead 0 returns 3 and nAhead 2 returns 5.
            LineOfBestFit b = LineOfBestFit.Calculate(ys, 0, ys.Length, index-(lookback-1));

            return b.Slope*(index+nAhead)+b.YIntercept;
        }

        /// <summary>
        /// The result depends on bar data, so it can never be folded to a constant.
        /// </summary>
        public object ExecuteStatic(Expression[] arguments)
        {
            throw new NonStaticExpressionException();
        }

        #endregion
    }
}
