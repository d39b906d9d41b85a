/*
 * Computes the commodity channel index over a constant number of bars. The typical price
 * (high+low+close)/3 is averaged, and its mean absolute deviation from that average is scaled by
 * 0.015. The result is the latest typical price's distance from the average, divided by that
 * scaled deviation. The typical-price expression is parsed once in the constructor and reused,
 * with the bar count, as the moving average's arguments.
 */
using System;
using System.Collections;

namespace BelbeNix.BullScript {
  internal class CommodityChannelIndexFunction : IFunction {
    IFunction _ma = new MovingAverageFunction();
    Expression[] _maargs = new Expression[2];

    public CommodityChannelIndexFunction(Parser parser) {
      _maargs[0] = ExpressionParser.ParseExpression(parser, "(H+L+C)/3");
    }

    public UserArgument[] GetUserArguments(Expression[] arguments) { return null; }
    public int MinArguments { get { return 1; } }
    public int MaxArguments { get { return 1; } }
		public ArgumentType GetArgumentType(int index) { return ArgumentType.StaticArg; }

    public void StaticallyValidateArgument(int argNumber, Expression argument) {
      try {
        object o = argument.StaticEvaluate();
        if( !(o is int) && !(o is double) )
          throw new NonStaticExpressionException();
      }
      catch(NonStaticExpressionException) {
        throw new ParseException(
          ParseException.ErrorType.IllegalFunctionArgs,
          "Parameter to cci must be a constant integer");
      }
    }

    public DataRequirements DataRequired(Hashtable userArgs, Expression[] arguments) {
			try {
				// With length 20 this asks for 19 bars before the current one.
				return new DataRequirements(-1 * (FunctionUtils.ExpressionToInt(arguments[0], userArgs) - 1));
			}
			catch(ConstCastException) {
				return new DataRequirements(0, 0, true, true);
			}
		}

    public object ExecuteStatic(Expression[] arguments) { throw new NonStaticExpressionException(); }

    public object Execute(Context context, Expression[] arguments, int index, ArrayList previous) {
			int length = FunctionUtils.ExpressionToInt(arguments[0], context.UserArguments);
			// Bars before the first full window return null, so with length 20 the first value is
			// at index 19.
			if( index < length - 1 ) return null;

			_maargs[1] = new IntExpression(length);
			double avg = 0;
			object o = _ma.Execute(context, _maargs, index, previous);
			if( o == null ) return null;
			if( o is int ) avg = (int)o;
			else if( o is double ) avg = (double) o;
			else return null;

			double dev = 0;
			for(int i=0; i!=length; ++i) {
				object priceObj = _maargs[0].Evaluate(context, index - i, previous);
				double d;
				if( priceObj is double) d = (double)priceObj;
				else if( priceObj is int ) d = (int)priceObj;
				else d = 0;
				dev += Math.Abs(avg - d);
			}
			dev /= length;
			dev *= .015;

			object lastObj = _maargs[0].Evaluate(context, index, previous);
			double last, cur;
			if( lastObj is double )	last = (double)lastObj;
			else if( lastObj is int )	last = (int)lastObj;
			else last = 0;

			cur = (double)(last - avg) / (double)dev;
			return cur;
    }
  }
}
