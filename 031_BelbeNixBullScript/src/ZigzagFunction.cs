/*
 * Builds a zigzag line over a whole series and caches it. Pivots are found where the expression
 * reverses by at least a threshold, in points or percent, and each bar between two pivots gets a
 * value interpolated linearly between them. The line is rebuilt from scratch whenever the cache is
 * shorter than the source, and each call returns its cached bar. When the context has a range
 * without zero values, that range is used instead, and indexes beyond it give null. With the
 * constructor flag set, only pivot bars keep a value.
 */
using System;
using System.Collections;

namespace BelbeNix.BullScript {
  internal class ZigzagFunction : IFunction {
    bool _peaksAndTroughsOnly;
    
    public ZigzagFunction(bool peaksAndTroughsOnly) {
      _peaksAndTroughsOnly = peaksAndTroughsOnly;
    }

    public UserArgument[] GetUserArguments(Expression[] arguments) { return null; }
    public int MinArguments { get { return 3; } }
    public int MaxArguments { get { return 3; } }
		public ArgumentType GetArgumentType(int index) {
			switch( index ) {
				case 0:
					return ArgumentType.Expression;
				case 1:
				case 2:
					return ArgumentType.StaticArg;
				default:
					throw new ParseException(ParseException.ErrorType.IllegalFunctionArgs,
						"Internal Error: Illegal argument " + index + " to zigzag");
			}
		}
    public void StaticallyValidateArgument(int argNumber, Expression argument) {
      try {
        if( argNumber == 2 && !(argument.StaticEvaluate() is ROCEnumExpression.Type) ) {
          throw new NonStaticExpressionException();
        }
      }
      catch( NonStaticExpressionException ) {
        throw new ParseException(ParseException.ErrorType.NonStaticArgument,
					"Argument 3 to the zigzag function must be PERCENT or POINTS");
      }
    }

    public DataRequirements DataRequired(Hashtable userArgs, Expression[] arguments) {
      return new DataRequirements(0, 0, true, true);
    }

    public object ExecuteStatic(Expression[] arguments) { throw new NonStaticExpressionException(); }

    public object Execute(Context context, Expression[] arguments, int index, ArrayList p) {
      ROCEnumExpression.Type percType = (ROCEnumExpression.Type)arguments[2].Evaluate(context, index, p);
      ArrayList vals = FunctionUtils.GetCache(context, this);

			SymbolData valSource = context.Range;
      if( context.RangeWithoutZeroValue != null ) {
        valSource = context.RangeWithoutZeroValue;
        if( valSource.Count <= index ) return null;
      }
			object oval = arguments[1].Evaluate(context, index, null);
			if( oval == null ) return null;
			double dif;
			if( oval is int ) dif = (int)oval;
			else if( oval is double ) dif = (double)oval;
			else return null;

      if( vals.Count < valSource.Count ) {
        if( valSource.Count < 2 ) return null;

        // finalMin is set once a trough is recorded, while the line rises toward the next peak;
        // firstRange stays true until the first reversal, so either direction may start the line.
        bool finalMin = false;
        bool firstRange = true;
        vals.Clear();

        ArrayList peaksAndTroughs = new ArrayList();
        ArrayList peaksAndTroughsLevels = new ArrayList();

        double curp = -1;
        double curt = -1;

        int curpi = -1, curti = -1;
        double cur = double.NaN;
        for(int i=0; i!=valSource.Count; ++i) {
          object o = arguments[0].Evaluate(context, i, null);
          if( o == null || o is string ) {
            vals.Add(null);
            continue;
          }
          if( o is int )        cur = (int)o;
          else                  cur = (double)o;

          if( peaksAndTroughs.Count == 0 ) {
            peaksAndTroughs.Add(i);
            peaksAndTroughsLevels.Add(cur);
            curp = cur; curt = cur;
            curpi = i; curti = i;
          }
          else {
            if( cur >= curp ) {
              curp = cur;
              curpi = i;
              // While rising, a new high also restarts the trough, so a drop is measured from the
              // latest peak; the mirror rule below does the same for rises.
              if( finalMin && !firstRange ) {
                curt = cur; curti = i;
              }
            }
            if( cur <= curt ) {
              curt = cur;
              curti = i;
              if( !finalMin && !firstRange ) {
                curp = cur; curpi = i;
              }
            }
            bool overOne = false;
            if( percType == ROCEnumExpression.Type.Points ) {
              if( curp != curt )
                if( curp - curt >= dif) overOne = true;
            }
            else {
              // In percent mode the threshold is a percent of the peak when looking for a drop
              // after it, and otherwise of the trough: with a trough of 100 and 5 percent, a rise
              // of 5 is needed.
              double dot = curt;
              if( finalMin ) dot = curp;
              double dollars = dot * (dif/100);
              if( curp != curt )
                if( curp - curt >= dollars ) overOne = true;
            }
            // Only a reversal whose extreme is the current bar records the opposite pivot. Example
            // in points with threshold 5: values 10, 16, 11 give pivots at bars 0 and 1, and bar 1
            // is recorded at bar 2.
            if( overOne ) {
              if( ((finalMin | firstRange) && curti == i) ) {
                if( !firstRange ){
                  peaksAndTroughs.Add(curpi);
                  peaksAndTroughsLevels.Add(curp);
                }
                curpi = i; curp = cur;
                finalMin = false; firstRange = false;
              }
              else if(((!finalMin | firstRange) && curpi == i))  {
                if( !firstRange ) {
                  peaksAndTroughs.Add(curti);
                  peaksAndTroughsLevels.Add(curt);
                }
                curti = i; curt = cur;
                finalMin = true; firstRange = false;
              }
            }
          }
        }
        // add on the last one
        if( peaksAndTroughs.Count != 0 && (int)peaksAndTroughs[peaksAndTroughs.Count-1] != valSource.Count -1 && valSource.Count != 0 ) {
          // The last bar becomes the final pivot, at the last numeric value read, so the line
          // reaches the end of the series.
          peaksAndTroughs.Add(valSource.Count -1);
          peaksAndTroughsLevels.Add(cur);
        }

        int at = 0;
        // A single pivot gives a one-point line at its own level.
        if( peaksAndTroughs.Count == 1 ) vals.Add(peaksAndTroughsLevels[0]);
        // Filling starts after any entries already cached, such as nulls for missing inputs or the
        // single-pivot value.
        for(int i = vals.Count; i != valSource.Count; ++i) {
          double yLow = (double)peaksAndTroughsLevels[at];
          double yHi = (double)peaksAndTroughsLevels[at+1];
          double xLow = (int)peaksAndTroughs[at];
          double xHi = (int)peaksAndTroughs[at+1];

          // Example: pivots (0, 10) and (4, 20) give 15 at bar 2.
          double y = ((yHi * (i - xLow)) + (yLow * (xHi - i))) / (xHi - xLow);

          if( !(xLow != i && xHi != i) || _peaksAndTroughsOnly == false )
            vals.Add(y);
          else
            vals.Add(null);
          // Reaching a pivot's bar moves on to the next pair of pivots.
          if( i == (int)peaksAndTroughs[at+1] ) ++at;
        }
      }
      return vals[index];
    }
  }
}
