/*
 * Computes an oscillator as the difference between two moving averages of one fixed expression,
 * which is supplied at construction. The two averages use two constant periods and share one
 * averaging method. The result is given in points or as a percent of the second average, as the
 * fourth argument selects. DataRequired and Execute both pass the expression, a period and the
 * method to the averages, putting the second period in for the second one.
 */
using System;
using System.Collections;

namespace BelbeNix.BullScript {

internal class GenericOscillatorFunction : IFunction {
    Expression _expr;
    MovingAverageFunction _f1 = new MovingAverageFunction();
    MovingAverageFunction _f2 = new MovingAverageFunction();

    public GenericOscillatorFunction(Expression expr) {
        _expr = expr;
    }
    public UserArgument[] GetUserArguments(Expression[] arguments) { return null; }
    public int MinArguments { get { return 4; } }
    public int MaxArguments { get { return 4; } }
    public ArgumentType GetArgumentType(int index) { return ArgumentType.StaticArg; }

    public void StaticallyValidateArgument(int arg, Expression expr) {
        switch( arg ) {
            case 0:
            case 1:
                // A constant that is not numeric leaves v at 0 and is rejected like a zero or
                // negative period.
                int v = 0;
                object o = expr.StaticEvaluate();
                if( o is int ) v = (int)o;
                else if( o is double ) v = (int)(double)o;
                if( v <= 0 )
                    throw new ParseException(ParseException.ErrorType.IllegalFunctionArgs,
                        "Argument " + (arg+1) + " to oscillator must be a positive constant integer");
                break;
            case 2:
                try {
                    if( !(expr.StaticEvaluate() is MovingAveEnumExpression.Type) )
                        throw new ParseException(ParseException.ErrorType.IllegalFunctionArgs,
                            "Argument 3 to oscillator must be a moving average method");
                }
                catch( NonStaticExpressionException ) {
                    throw new ParseException(ParseException.ErrorType.IllegalFunctionArgs,
                            "Argument 3 to oscillator must be a moving average method");
                }
                break;
            case 3:
                try {
                    if( !(expr.StaticEvaluate() is ROCEnumExpression.Type) )
                        throw new NonStaticExpressionException();
                }
                catch( NonStaticExpressionException ) {
                    throw new ParseException(ParseException.ErrorType.IllegalFunctionArgs,
                        "Argument 4 to oscillator must be a difference method");
                }
                break;
        }
    }

    public DataRequirements DataRequired(Hashtable userArgs, Expression[] arguments) {
        // The requirement is the larger of the two averages' needs.
        Expression[] args = new Expression[] { _expr, arguments[0], arguments[2] };
        DataRequirements d = _f1.DataRequired(userArgs, args);
        args[1] = arguments[1];
        return d.Max(_f2.DataRequired(userArgs, args));
    }

    public object Execute(Context context, Expression[] arguments, int index, ArrayList previous) {
        Expression[] args = new Expression[] { _expr, arguments[0], arguments[2] };
        object o1 = _f1.Execute(context, args, index, null);
        args[1] = arguments[1];
        object o2 = _f2.Execute(context, args, index, null);

        // If either average is unavailable, the oscillator is null.
        if( o1 == null || o2 == null ) return null;
        double p1 = (double)o1;
        double p2 = (double)o2;

        // The method is read straight from the argument node's Value. Example: averages 105 and
        // 100 give 5 in points and 5 in percent, while 95 and 100 give -5 either way.
        if( ((ROCEnumExpression)arguments[3]).Value == ROCEnumExpression.Type.Percent ) {
            return ((p1 - p2) / p2) * 100;
        }
        else {
            return (p1 - p2);
        }
    }

    public object ExecuteStatic(Expression[] arguments) { throw new NonStaticExpressionException(); }
}

}
