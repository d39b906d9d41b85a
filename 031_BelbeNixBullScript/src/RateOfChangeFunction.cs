/*
 * Computes the rate of change of an expression between the current bar and the bar a constant
 * distance back. The result is a plain difference or a percent of the earlier value. Parse-time
 * checks require a numeric distance and a PERCENT or POINTS third argument, and DataRequired asks
 * for that many earlier bars.
 */
using System;
using System.Collections;

namespace BelbeNix.BullScript {

	internal class RateOfChangeFunction : IFunction {

		public UserArgument[] GetUserArguments(Expression[] arguments) { return null; }
		public int MinArguments { get { return 3; } }
		public int MaxArguments { get { return 3; } }
		public ArgumentType GetArgumentType(int index) {
			switch(index) {
				case 0:
					return ArgumentType.Expression;
				case 1:
					return ArgumentType.StaticArg;
				case 2:
					return ArgumentType.StaticArg;
				default:
					return ArgumentType.Normal;
			}
		}

    public void StaticallyValidateArgument(int arg, Expression expr) {
      if( arg == 1) {
        try {
          object o = expr.StaticEvaluate();
          if( !(o is int) && !(o is double) ) throw new NonStaticExpressionException();
        }
        catch( NonStaticExpressionException ) {
          throw new ParseException(ParseException.ErrorType.IllegalFunctionArgs,
            "The second parameter to ROC must be a constant integer");
        }
      }
      // This block runs for every argument but tests only the third; a non-constant third argument
      // is turned into the same parse error.
      try {
        if( arg == 2 && !(expr.StaticEvaluate() is ROCEnumExpression.Type) )
          throw new NonStaticExpressionException();
      }
      catch( NonStaticExpressionException ) {
        throw new ParseException(ParseException.ErrorType.NonStaticArgument,
					"Argument 3 to the roc function must be PERCENT or POINTS");
      }
    }

		public DataRequirements DataRequired(Hashtable userArgs, Expression[] arguments) {
			try {
				return new DataRequirements(-FunctionUtils.ExpressionToInt(arguments[1], userArgs));
			}
			catch(ConstCastException) {
				return new DataRequirements(0, 0, true, true);
			}
		}

		public object Execute(Context context, Expression[] arguments, int index, ArrayList previous) {
			int dist = 0;
			object distObj = arguments[1].Evaluate(context, index, null);
			if( distObj is int ) dist = (int)distObj;
			else if( distObj is double ) dist = (int)(double)distObj;
			else return null;
			// The base bar must exist: with distance 5, bars 0 to 4 return null and the first
			// value is at index 5.
			if( dist < 0 || dist > index) return null;

			object baseObj = arguments[0].Evaluate(context, index - dist, null);
			object currentObj = arguments[0].Evaluate(context, index, null);
			double f1 = 0;
			if( baseObj is double ) f1 = (double)baseObj;
			else if( baseObj is int ) f1 = (int)baseObj;
			else return null;

			double f2 = 0;
			if( currentObj is double ) f2 = (double)currentObj;
			else if( currentObj is int ) f2 = (int)currentObj;
			else return null;

			object typeObj = arguments[2].Evaluate(context, index, previous);
			if( !(typeObj is ROCEnumExpression.Type) )
				throw new RuntimeException("Invalid argument 3 passed to rate of change");

			// Example: base 100 and current 110 give 10 points or 10 percent; in percent mode a
			// base of 0 gives null, since there is nothing to divide by.
			double val = f2 - f1;
			ROCEnumExpression.Type type = (ROCEnumExpression.Type)typeObj;
			if( type == ROCEnumExpression.Type.Percent )
				if( f1 == 0 ) return null;
				else return (val / f1) * 100;
			else return val;
		}

		public object ExecuteStatic(Expression[] arguments) { throw new NonStaticExpressionException(); }

	}
}
