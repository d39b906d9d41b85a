/*
 * Computes the fractal dimension of an expression over a sliding window of constant length,
 * caching one value per bar and filling the cache forward up to the requested index. Each window
 * is rescaled to the range 0 to 1. The length of the resulting curve, with horizontal steps of
 * 1/(length-1), is then summed, and the dimension is 1 + ln(sum) / ln(2(length-1)).
 */
using System;
using System.Collections;

namespace BelbeNix.BullScript {

internal class FractalDimensionFunction : IFunction {
  Expression[] _args = new Expression[1];
  Expression[] _stdargs = new Expression[2];

  public FractalDimensionFunction() { }

  public UserArgument[] GetUserArguments(Expression[] arguments) { return null; }
  public int MinArguments { get { return 2; } }
  public int MaxArguments { get { return 2; } }
	public ArgumentType GetArgumentType(int index) {
		if( index == 0 ) return ArgumentType.Expression;
		else return ArgumentType.StaticArg;
	}
  public void StaticallyValidateArgument(int arg, Expression expr) {
    if( arg == 1 ) {
      object o = expr.StaticEvaluate();
      if(	!(o is int) && !(o is double) ) {
        throw new ParseException(ParseException.ErrorType.NonStaticArgument, "argument to FractalDim must be a constant integer");
      }
      if( o is int && (int)o < 2 ) throw new ParseException(ParseException.ErrorType.IllegalFunctionArgs, "argument to FractalDim must be at least 2.");
      if( o is double && (double)o < 2 ) throw new ParseException(ParseException.ErrorType.IllegalFunctionArgs, "argument to FractalDim must be at least 2.");
    }
  }

	public DataRequirements DataRequired(Hashtable userArgs, Expression[] arguments) {
		try {
			return new DataRequirements(-(FunctionUtils.ExpressionToInt(arguments[1], userArgs) - 1), 0);
		}
		catch(ConstCastException) {
			return new DataRequirements(0, 0, true, true);
		}
  }

	public object Execute(Context context, Expression[] arguments, int index, ArrayList p) {
		ArrayList curs = FunctionUtils.GetCache(context, this);
		if( index < curs.Count ) {
			if( curs[index] == null ) return null;
			else return (double)curs[index];
		}
		object o = arguments[1].Evaluate(context, index, null);
		int length;
    if( o is int ) length = (int)o;
    else if( o is double ) length = (int)(double)o;
    else return null;

		// b is the squared horizontal step and c is the log denominator; both are shared by every
		// window.
		double b = 1 / (double)((length-1)*(length-1));
		double c = Math.Log( (double)( 2 * ( length - 1 ) ) );

		for(;curs.Count <= index;) {
			int i = curs.Count;
			// The first length-1 bars lack a full window and are stored as null.
			if( i < length - 1) {
				curs.Add(null);
				continue;
			}

			double a1 = Expression.ObjectToDouble(arguments[0].Evaluate(context, i, null));
			double h = a1;
			double ret = 0;
			for(int j = 1; j < length; ++j) {
				double tempVal = Expression.ObjectToDouble(arguments[0].Evaluate(context, i-j, null));
				if( tempVal > a1 ) a1 = tempVal;
				if( tempVal < h ) h = tempVal;
			}
			// A flat window, whose highest value equals its lowest, gives 1. Example: length 2
			// with values 0 and 1 rescales them to 1 and 0, so the sum is sqrt(2) and the result
			// is 1 + ln(sqrt 2)/ln 2 = 1.5.
			ret = 1;
			if( a1 > h ) {
				double sum = 0;
				double last = 0;
				for(int j=0; j < length; ++j) {
					double temp = Expression.ObjectToDouble(arguments[0].Evaluate(context, i-j, null));
					double b1 = (temp - h) / (a1 - h);
					if( j > 0 )
						sum += Math.Sqrt( (b1 - last) * (b1 - last) + b);
					last = b1;
				}

				if( sum > 0 )
					ret = 1 + Math.Log(sum) / c;
			}
			curs.Add(ret);
		}
		return curs[index];
	}

  public object ExecuteStatic(Expression[] arguments) { throw new NonStaticExpressionException(); }

}
}
