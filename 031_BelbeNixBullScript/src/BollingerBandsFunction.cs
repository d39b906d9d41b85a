/*
 * Computes one Bollinger band per bar: the moving average of an expression, plus a chosen number
 * of standard deviations for the top band or minus it for the bottom band. The period and the
 * average type are constant arguments checked at parse time. Execute passes the first three
 * arguments to a moving average and the first two to a standard deviation, then combines the two
 * results. If any piece is null, the bar's value is null.
 */
using System;
using System.Collections;

namespace BelbeNix.BullScript {
    
internal class BollingerBandsFunction : IFunction {
    private bool _up;
    /// <summary>
    /// These argument buffers are fields that Execute refills on every call, so overlapping calls
    /// on one instance share them.
    /// </summary>
    MovingAverageFunction _movavg = new MovingAverageFunction();
    Expression[] _args = new Expression[3];

    StandardDeviationFunction _stdev = new StandardDeviationFunction(false);
    Expression[] _stdargs = new Expression[2];

    public BollingerBandsFunction(bool up) {
        _up = up;
    }

    public UserArgument[] GetUserArguments(Expression[] arguments) { return null; }

    public int MinArguments { get { return 4; } }
    public int MaxArguments { get { return 4; } }

    public ArgumentType GetArgumentType(int index) {
        switch(index) {
            case 0:
                return ArgumentType.Expression;
            case 1:
                return ArgumentType.StaticArg;
            case 2:
                return ArgumentType.StaticArg;
            case 3:
                return ArgumentType.Normal;
            default:
                return ArgumentType.Normal;
        }
    }

    public void StaticallyValidateArgument(int arg, Expression expr) {
        if( arg == 1 ) {
            if( !(expr.StaticEvaluate() is int) && !(expr.StaticEvaluate() is double) ) {
                string s = _up ? "bbandtop" : "bbandbot";
                throw new ParseException(ParseException.ErrorType.NonStaticArgument,
                    "argument 2 to "+s+" must be a constant integer");
            }
        }
        if( arg == 2 ) {
            if( !(expr.StaticEvaluate() is MovingAveEnumExpression.Type) ) {
                string s = _up ? "bbandtop" : "bbandbot";
                throw new ParseException(ParseException.ErrorType.NonStaticArgument,
                    "argument 3 to "+s+" must be a moving average type");
            }
        }
    }

    /// <summary>
    /// Both helpers report their data needs and the larger is kept, so the band has enough history
    /// for whichever one reaches further back.
    /// </summary>
    public DataRequirements DataRequired(Hashtable userArgs, Expression[] arguments) {
        Expression[] avgArgs = new Expression[]{arguments[0], arguments[1], arguments[2]};
        DataRequirements d1 = _movavg.DataRequired(userArgs, avgArgs);
        Expression[] stdArgs = new Expression[]{ arguments[0], arguments[1] };
        DataRequirements d2 = _stdev.DataRequired(userArgs, stdArgs);
        return d1.Max(d2);
    }

    public object Execute(Context context, Expression[] arguments, int index, ArrayList previous) {
        double std = 0;
        // Argument 4, the deviation multiplier, is evaluated per bar and may be an int or a
        // double; any other value gives null.
        object o = arguments[3].Evaluate(context, index, previous);
            // arguments[0] is expression
        if( o is double ) std = (double)o;
        else if( o is int ) std = (int)o;
        else return null;
        // Negating the multiplier turns the same formula into the bottom band: with average 50,
        // deviation 2 and multiplier 2, the top band is 54 and the bottom band is 46.
        if( !_up ) std *= -1;

        _args[0] = arguments[0];
        _args[1] = arguments[1];
        _args[2] = arguments[2];
        object o1 = _movavg.Execute(context, _args, index, null);
        if( o1 == null ) return null;

        _stdargs[0] = arguments[0];
        _stdargs[1] = arguments[1];
        object o2 = _stdev.Execute(context, _stdargs, index, null);
        if( o2 == null ) return null;

        return (double)o1 + std * (double)o2;
    }

    public object ExecuteStatic(Expression[] arguments) { throw new NonStaticExpressionException(); }

}

}
