/*
 * Computes a vertical horizontal filter on closing prices. It divides the range between the
 * highest and lowest close in the window by the sum of the absolute close-to-close changes. The
 * window length is the optional argument and is 28 by default.
 */
using System;
using System.Collections;

namespace BelbeNix.BullScript {

internal class VhfFunction : IFunction {

    public UserArgument[] GetUserArguments(Expression[] arguments) { return null; }
    public int MinArguments { get { return 0; } }
    public int MaxArguments { get { return 1; } }
    public ArgumentType GetArgumentType(int index) { return ArgumentType.Normal; }
    public void StaticallyValidateArgument(int arg, Expression expr) { }

    public DataRequirements DataRequired(Hashtable userArgs, Expression[] arguments) {
        if( arguments.Length == 1 ) {
            try {
                return new DataRequirements(-(FunctionUtils.ExpressionToInt(arguments[0], userArgs) - 1));
            }
            catch (ConstCastException) {
                return new DataRequirements(0, 0, true, true);
            }
        }
        else return new DataRequirements(-27);
    }

    public object Execute(Context context, Expression[] arguments, int index, ArrayList previous) {
        int length = 28;
        SymbolData vals = context.Range;

        if( arguments.Length == 1 ) {
            object o = arguments[0].Evaluate(context, index, null);
            if( o is int ) length = (int)o;
            else if( o is double ) length = (int)(double)o;
            else return null;
        }

        // The change sum reaches one close before the window, so index must be at least length.
        // Example with length 2 and closes 10, 12, 11: at index 2 the range is 12-11=1, the
        // changes sum to 1+2=3, and the result is 1/3.
        if( index < length ) return null;
        double sum= 0;
        double max = double.MinValue;
        double min = double.MaxValue;
        for(int i=0; i != length; ++i) {
            double close = (double) vals[index-i].Close;
            if( close > max ) max = close;
            if( close < min ) min = close;

            double diff = (double)vals[index-i].Close - (double)vals[index-i-1].Close;
            sum += Math.Abs(diff);
        }
        if( max == double.MinValue ) return null;
        return (max - min) / sum;
    }

    public object ExecuteStatic(Expression[] arguments) { throw new NonStaticExpressionException(); }

}

}
