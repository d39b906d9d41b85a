/*
 * Computes each bar's true range: the largest of high minus low and the distances from the
 * previous close to this bar's high and low. On the first bar it uses just high minus low.
 * Example: a previous close of 10 with high 12 and low 11 gives 2.
 */
using System;
using System.Collections;

namespace BelbeNix.BullScript {

  internal class TrueRangeFunction : NoArgFunction {
    public override DataRequirements DataRequired(Hashtable userArgs, Expression[] arguments) {
      return new DataRequirements(-1);
    }
    public override object Execute(Context context, Expression[] arguments, int index, ArrayList previous) {
      SymbolData valSource = context.Range;
      double dif = (double)valSource[index].High - (double)valSource[index].Low;
      if( index == 0 ) return dif;
      double hdc = Math.Abs((double)valSource[index-1].Close - (double)valSource[index].High);
      double ldc = Math.Abs((double)valSource[index-1].Close - (double)valSource[index].Low);
      return Math.Max(Math.Max(dif, hdc), ldc);
    }
    public TrueRangeFunction() { }
  }
}
