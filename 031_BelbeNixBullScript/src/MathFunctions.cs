/*
 * Implements the script's math built-ins on StaticFunction, whose Run receives the argument values
 * as objects. Numbers arrive boxed as int or double. Most functions convert them to double and
 * return null for non-numeric input or a NaN result, so a missing value carries through instead of
 * raising an error. BinaryMathFunction and UnaryMathFunction supply the argument counts and the
 * conversion, and their subclasses override only Eval; the other classes implement Run themselves.
 * Sine, cosine and tangent take degrees, and asin and acos return degrees.
 */
using System;

namespace BelbeNix.BullScript {
    #region protected abstract BinaryMathFunction
    /// <summary>
    /// Base for two-argument numeric functions. Subclasses supply only Eval.
    /// </summary>
    internal abstract class BinaryMathFunction : StaticFunction
    {
        protected abstract double Eval(double arg1, double arg2);

        #region MathFunctions overrides
        public override int MinArguments
        {
            get
            {
                return 2;
            }
        }
    
        public override int MaxArguments
        {
            get
            {
                return 2;
            }
        }

        public override ArgumentType GetArgumentType(int index)
        {
            return ArgumentType.Normal;
        }
    
        /// <summary>
        /// A non-numeric argument, including null, gives null, and so does a NaN result. Infinite
        /// results are returned as they are.
        /// </summary>
        protected override Object Run(Object[] arguments)
        {
            double arg1 = 0.0;
            if (arguments[0] is double)
                arg1 = (double)arguments[0];
            else if (arguments[0] is int)
                arg1 = (int)arguments[0];
            else
                return null;

            double arg2 = 0.0;
            if (arguments[1] is double)
                arg2 = (double)arguments[1];
            else if (arguments[1] is int)
                arg2 = (int)arguments[1];
            else
                return null;
            
            double result = Eval(arg1, arg2);
            if (Double.IsNaN(result))
                return null;
            else
                return result;
        }
        #endregion
    }
    #endregion

    #region protected abstract UnaryMathFunction
    /// <summary>
    /// Base for one-argument numeric functions. Subclasses supply only Eval.
    /// </summary>
    internal abstract class UnaryMathFunction : StaticFunction
    {
        protected abstract double Eval(double arg);

        #region MathFunctions overrides
        public override int MinArguments
        {
            get
            {
                return 1;
            }
        }
    
        public override int MaxArguments
        {
            get
            {
                return 1;
            }
        }

        public override ArgumentType GetArgumentType(int index)
        {
            return ArgumentType.Normal;
        }
    
        /// <summary>
        /// An int is widened before Eval. A NaN result, such as sqrt(-1), becomes null, while
        /// infinities pass through.
        /// </summary>
        protected override Object Run(Object[] arguments)
        {
            double arg = 0.0;
            if (arguments[0] is double)
                arg = Eval((double)arguments[0]);
            else if (arguments[0] is int)
                arg = Eval((int)arguments[0]);
            else
                return null;
            if (Double.IsNaN(arg))	
            {						
                return null;
            }
            else
            {
                return arg;
            }	
            
        }
        #endregion
    }
    #endregion
	
    #region public AbsFunction
    internal class AbsFunction : UnaryMathFunction
    {
        protected override double Eval(double arg)
        {
            return Math.Abs(arg);
        }
    }
    #endregion

    #region public SignFunction
    internal class SignFunction : UnaryMathFunction
    {
        /// <summary>
        /// Zero gives 0, and so does NaN, because both comparisons are false for it.
        /// </summary>
        protected override double Eval(double arg)
        {
            if (arg > 0)
                return 1;
            else if (arg < 0)
                return -1;
            else
                return 0;
        }
    }
    #endregion
	
    #region public IfFunction
    internal class IfFunction : StaticFunction
    {
        #region MathFunctions overrides
        public override int MinArguments
        {
            get
            {
                return 3;
            }
        }
    
        public override int MaxArguments
        {
            get
            {
                return 3;
            }
        }

        public override ArgumentType GetArgumentType(int index)
        {
            return ArgumentType.Normal;
        }
    
        protected override Object Run(Object[] arguments)
        {
            // Truth is decided by Expression.ObjectTrue. The chosen value is returned unconverted,
            // so the result's type follows the branch taken.
            return Expression.ObjectTrue(arguments[0])?arguments[1]:arguments[2];
        }	
            
        #endregion
    }
    #endregion

    #region public MinFunction
    internal class MinFunction : StaticFunction
    {
        #region MathFunctions overrides
        public override int MinArguments
        {
            get
            {
                return 2;
            }
        }
    
        public override int MaxArguments
        {
            get
            {
                return 1024;
            }
        }

        public override ArgumentType GetArgumentType(int index)
        {
            return ArgumentType.Normal;
        }
    
        protected override Object Run(Object[] arguments)
        {
            // double.MaxValue marks "nothing found yet". A null argument makes the whole result
            // null, and non-numeric values are skipped. For example, min(3, 2.5, 7) gives 2.5, and
            // the result is always a double even when the smallest value came in as an int. If no
            // numeric argument is found, MaxValue remains and null is returned.
            double minValue = double.MaxValue;
    
            foreach (Object arg in arguments)
            {
                if (arg == null)
                {
                    return null;
                }
                else if (arg is double && (double)arg < minValue)
                {
                    minValue = (double)arg;
                }
                else if (arg is int && (int)arg < minValue)
                {
                    minValue = (int)arg;
                }
            }
    
            return minValue == double.MaxValue ? null : (object)minValue;
        }	
        #endregion
    }
    #endregion

    #region public MaxFunction
    internal class MaxFunction : StaticFunction
    {
        #region MathFunctions overrides
        public override int MinArguments
        {
            get
            {
                return 2;
            }
        }
    
        public override int MaxArguments
        {
            get
            {
                return 1024;
            }
        }

        public override ArgumentType GetArgumentType(int index)
        {
            return ArgumentType.Normal;
        }
    
        protected override Object Run(Object[] arguments)
        {
            // Mirrors MinFunction with double.MinValue as the start. A null argument makes the
            // result null, and a result still at MinValue returns null.
            double maxValue = double.MinValue;
    
            foreach (Object arg in arguments)
            {
                if (arg == null)
                {
                    return null;
                }
                else if (arg is double && (double)arg > maxValue)
                {
                    maxValue = (double)arg;
                }
                else if (arg is int && (int)arg > maxValue)
                {
                    maxValue = (int)arg;
                }
            }
    
            return maxValue == double.MinValue ? null : (object)maxValue;
        }
        #endregion
    }
    #endregion

    #region Trigronometry Functions

    #region public ExpFunction
    internal class ExpFunction : UnaryMathFunction
    {
        protected override double Eval(double arg)
        {
            // Computes e to the power of the argument, so exp(1) equals Math.E.
            return Math.Pow(Math.E, (double)arg);
        }
    }
    #endregion

    #region public LogFunction
    internal class LogFunction : StaticFunction
    {
        #region MathFunctions overrides
        public override int MinArguments
        {
            get
            {
                return 1;
            }
        }
    
        public override int MaxArguments
        {
            get
            {
                return 2;
            }
        }

        public override ArgumentType GetArgumentType(int index)
        {
            return ArgumentType.Normal;
        }
    
        /// <summary>
        /// With one argument this is the natural log; a second argument is the base. NaN and
        /// infinite results become null, for example log(0), which is -Infinity, and log(-1), which
        /// is NaN.
        /// </summary>
        protected override Object Run(Object[] args)
        {
            double val = 0.0;
            if (args[0] is double)
                val = (double)args[0];
            else if (args[0] is int)
                val = (int)args[0];
            else
                return null;
            
            if( args.Length == 1 )
            {
                double result = Math.Log((double)val);
                if (Double.IsNaN(result) || Double.IsInfinity(result))
                    return null;
                else
                    return result;                
            }

            double newBase = 0.0;
            if (args[1] is double)
                newBase = (double)args[1];
            else if (args[1] is int)
                newBase = (int)args[1];
            else
                return null;

            double ret = Math.Log((double)val, (double)newBase);
            if (Double.IsNaN(ret) || Double.IsInfinity(ret))
                return null;
            else
                return ret;
        }	
        #endregion
    }
    #endregion

    #region public SqrtFunction
    internal class SqrtFunction : UnaryMathFunction
    {
        protected override double Eval(double arg)
        {
            return Math.Sqrt((double)arg);
        }
    }
    #endregion

    #region public AsinFunction
    internal class AsinFunction : UnaryMathFunction
    {
        protected override double Eval(double arg)
        {
            // The result is converted from radians to degrees, so asin(1) gives 90. Inputs outside
            // -1 to 1 give NaN, which the base class turns into null.
            return Math.Asin((double)arg) * 180 / Math.PI;
        }
    }
    #endregion

    #region public AcosFunction
    internal class AcosFunction : UnaryMathFunction
    {
        protected override double Eval(double arg)
        {
            // Returns degrees, so acos(0) gives 90.
            return Math.Acos((double)arg) * 180 / Math.PI;
        }
    }
    #endregion
    
    #region public AtanFunction
    internal class AtanFunction : StaticFunction
    {
        #region MathFunctions overrides
        public override int MinArguments
        {
            get
            {
                return 1;
            }
        }
    
        public override int MaxArguments
        {
            get
            {
                return 2;
            }
        }

        public override ArgumentType GetArgumentType(int index)
        {
            return ArgumentType.Normal;
        }
    
        /// <summary>
        /// A non-numeric argument stays at 0 instead of producing null. The result is in radians,
        /// as Math.Atan and Math.Atan2 return it, and Atan2 takes val as y and val2 as x.
        /// </summary>
        protected override Object Run(Object[] arguments)
        {
            double val = 0.0;
            if (arguments[0] is int)
                val = (int)arguments[0];
            else if( arguments[0] is double )
                val = (double)arguments[0];

            if( arguments.Length == 1 )
            {
                return Math.Atan((double)val);
            }
            else
            {
                double val2 = 0.0;
                if (arguments[1] is int)
                    val2 = (int)arguments[1];
                else if( arguments[1] is double )
                    val2 = (double)arguments[1];

                return Math.Atan2((double)val, val2);
            }
        }
        #endregion
    }
    #endregion
    
    #region public SinFunction
    internal class SinFunction : UnaryMathFunction
    {
        protected override double Eval(double arg)
        {
            // The argument is converted from degrees to radians first, so sin(30) is about 0.5.
            return Math.Sin((double)(arg) * Math.PI/180);
        }
    }
    #endregion
    
    #region public CosFunction
    internal class CosFunction : UnaryMathFunction
    {	
        protected override double Eval(double arg)
        {
            return Math.Cos((double)(arg) * Math.PI/180);
        }
    }
    #endregion
    
    #region public TanFunction
    internal class TanFunction : UnaryMathFunction
    {	
        protected override double Eval(double arg)
        {
            return Math.Tan((double)(arg) * Math.PI/180);
        }
    }
    #endregion
    #region public SinHFunction
    internal class SinHFunction : UnaryMathFunction
    {
        protected override double Eval(double arg)
        {
            // The argument is also scaled by π/180 here, so sinh(180) computes Math.Sinh(π).
            return Math.Sinh((double)(arg) * Math.PI/180);
        }
    }
    #endregion

    #region public CosHFunction
    internal class CosHFunction : UnaryMathFunction
    {	
        protected override double Eval(double arg)
        {
            return Math.Cosh((double)(arg) * Math.PI/180);
        }
    }
    #endregion

    #region public TanHFunction
    internal class TanHFunction : UnaryMathFunction
    {	
        protected override double Eval(double arg)
        {
            return Math.Tanh((double)(arg) * Math.PI/180);
        }
    }
    #endregion
    #endregion

    #region public IntFunction
    internal class IntFunction : StaticFunction
    {
        #region MathFunctions overrides
        public override int MinArguments
        {
            get
            {
                return 1;
            }
        }
    
        public override int MaxArguments
        {
            get
            {
                return 1;
            }
        }
    
        public override ArgumentType GetArgumentType(int index)
        {
            return ArgumentType.Normal;
        }
    
        /// <summary>
        /// null gives 0 and any string gives 1. A double is truncated toward zero, so -2.7 gives
        /// -2. Any other type throws a RuntimeException.
        /// </summary>
        protected override Object Run(Object[] arguments)
        {
            Object val = arguments[0];
            if (val == null)
                return 0;
            else if (val is string)
                return 1;
            else if (val is int)
                return (int)val;
            else if (val is double)
                return (int)(double)val;
            throw new RuntimeException("Unknown type");
        }
        #endregion
    }
    #endregion

    #region public CeilingFunction
    internal class CeilingFunction : UnaryMathFunction
    {
        protected override double Eval(double arg)
        {
            return Math.Ceiling((double)arg);
        }
    }
    #endregion

    #region public FloorFunction
    internal class FloorFunction : UnaryMathFunction
    {
        protected override double Eval(double arg)
        {
            return Math.Floor((double)arg);
        }
    }
    #endregion

    #region public FractionalFunction
    internal class FractionalFunction : UnaryMathFunction
    {
        protected override double Eval(double arg)
        {
            // Keeps the sign of the input: 2.75 gives 0.75 and -2.75 gives -0.75.
            return arg>0?arg-Math.Floor(arg):arg-Math.Ceiling(arg);
        }
    }
    #endregion
	
    #region public RoundFunction
    internal class RoundFunction : StaticFunction
    {
        public override int MinArguments
        {
            get
            {
                return 1;
            }
        }
    
        public override int MaxArguments
        {
            get
            {
                return 2;
            }
        }

        public override ArgumentType GetArgumentType(int index)
        {
            return ArgumentType.Normal;
        }
    
        /// <summary>
        /// Non-double values, such as ints and null, are returned unchanged. The optional second
        /// argument is the number of decimal places.
        /// </summary>
        protected override Object Run(Object[] args)
        {
            if (!(args[0] is double))
                return args[0];
            int places = 0;
            if( args.Length==2 )
            {
                if (args[1] is int)
                    places = (int)args[1];
                else if( args[1] is double )
                    places = (int)(double)args[1];
                else
                    return null;
            }

            // round to an integer?
            if( places==0 )
            {
                double d = (double)args[0];
                // Rounds halves away from zero: 2.5 gives 3 and -2.5 gives -3.
                if( d>=0.0 )
                    return Math.Floor((double)args[0]+0.5);
                else
                    return Math.Ceiling((double)args[0]-0.5);
            }

            // round to a fraction
            double val = (double)args[0];
            // Example with two places: 1.2345 becomes 123.45, adding 0.5 gives 123.95, the floor
            // is 123, and dividing by 100 gives 1.23. A negative places value skips both loops and
            // rounds to an integer.
            for( int n=0; n<places; n++ )
                val *= 10.0;
            if( val>=0.0 )
                val += 0.5;
            else
                val -= 0.5;
            val = val>=0.0 ? Math.Floor(val) : Math.Ceiling(val);
            for( int n=0; n<places; n++ )
                val /= 10.0;
            return val;
        }	
    }
    #endregion
}
