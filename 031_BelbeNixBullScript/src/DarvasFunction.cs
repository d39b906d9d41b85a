/*
 * Builds Darvas boxes over the whole price range in one pass and caches a DarvasInfo for each bar,
 * so later calls read their bar straight from the cache. A rise starts when the trigger condition
 * holds. The forming box is confirmed once enough bars have passed since its high (argument 1) and
 * since its low (argument 2). At that point the earlier bars of the box are back-filled with its
 * top, bottom, stop and number. A low at or under the stop ends the box, and the constructor's
 * Result picks which field a call returns.
 */
using System;
using System.Collections;

namespace BelbeNix.BullScript {
  internal class DarvasFunction : IFunction {

		public enum Result {
			TopLevel = 0,
			BottomLevel = 1,
			StopLevel = 2,
			TopCount = 3,
			BottomCount = 4,
			BoxNumber = 5,
			Raw = 6,
		}

		/// <summary>
		/// Holds the results for one bar; Raw returns the object itself, so a wrapper function can
		/// later pick a single field from it.
		/// </summary>
		internal class DarvasInfo {
			internal object GetResult(Result result) {
				switch( result ) {
					case Result.TopLevel:
						return Top;
					case Result.BottomLevel:
						return Bottom;
					case Result.StopLevel:
						return Stop;
					case Result.TopCount:
						return TopCount;
					case Result.BottomCount:
						return BottomCount;
					case Result.BoxNumber:
						return BoxNumber;
					case Result.Raw:
						return this;
					default:
						throw new BullScriptException("Unknown result type.");
				}
			}

			internal object Top = null;
			internal object Bottom = null;
			internal object Stop = null;
			internal object TopCount = null;
			internal object BottomCount = null;
			internal object BoxNumber = null;
		}
  	
		private Result _result;
		Expression[] _args = new Expression[2];
		public DarvasFunction(Result result) {
			_result = result;
		}

		public UserArgument[] GetUserArguments(Expression[] arguments) { return null; }
		public int MinArguments { get { return 5; } }
		public int MaxArguments { get { return 5; } }
		public ArgumentType GetArgumentType(int index) {
			switch(index) {
				case 0:
					return ArgumentType.StaticArg;
				case 1:
					return ArgumentType.StaticArg;
				case 2:
					return ArgumentType.StaticArg;
				case 3:
					return ArgumentType.Expression;
				case 4:
					return ArgumentType.Expression;
				default:
					return ArgumentType.StaticArg;
			}
		}

		/// <summary>
		/// This name is used only in validation messages; it covers five result kinds and throws
		/// for the others.
		/// </summary>
		private string FuncName {
			get { 
				switch( _result ) {
					case Result.TopLevel:		return "darvastop";
					case Result.BottomLevel:	return "darvasbot";
					case Result.TopCount:		return "darvastopcount";
					case Result.BottomCount:	return "darvasbotcount";
					case Result.BoxNumber:		return "darvasboxnumber";
					default:
						throw new BullScriptException("Unknown result type.");
				}
			}
		}
		public void StaticallyValidateArgument(int arg, Expression expr) {
			object o = expr.StaticEvaluate();
			// Only the first two arguments, the time and reversal counts, are checked here, and
			// both must be constant integers of at least 2.
			if( arg < 2 ) {
				if( !(o is int) ) throw new ParseException(ParseException.ErrorType.NonStaticArgument,
												"arguments to " + FuncName + " must be constant integers");
				if( (int)o < 2 ) throw new ParseException(ParseException.ErrorType.NonStaticArgument,
												"arguments to " + FuncName + " equal to or greater than 2");
			}
		}

		public DataRequirements DataRequired(Hashtable userArgs, Expression[] arguments) {
			return new DataRequirements(0, 0, true, true);
		}

    public object Execute(Context context, Expression[] arguments, int index, ArrayList p) {
			ArrayList s = FunctionUtils.GetCache(context, this);
			if( context.Range.Count == s.Count ) {
				DarvasInfo i = (DarvasInfo) s[index];
				return i.GetResult(_result);
			}

			int minTime = (int)Expression.ObjectToDouble(arguments[0].Evaluate(context, index, p));
			int minReverse = (int)Expression.ObjectToDouble(arguments[1].Evaluate(context, index, p));
			double penny = Expression.ObjectToDouble(arguments[2].Evaluate(context, index, p));
			if( minTime <= 1 || minReverse <= 1 ) return null;
			bool upMove = false;
			double lastTop = 0;
			double lastBot = 0;
			int curBoxLow = 0;
			int curBoxHigh = 0;
			bool inBox = false;
			double recordedTop = 0;
			double recordedBot = 0;
			double recordedStop = 0;
			int box = 0;

			for(int i=0; i < context.Range.Count; ++i) {
				double newHigh = (double)context.Range[i].High;
				double newLow = (double)context.Range[i].Low;

				bool newBox = false;
				// A low at or under the stop closes the box and resets the box counter to zero.
				if( newLow <= recordedStop && inBox ) {
					inBox = false;
					box = 0;
					upMove = false;
				}
				else if( upMove ) {
					// A new high at or above the tracked top restarts the search, and the !upMove
					// block below can then begin a fresh rise on this same bar.
					if( newHigh >= lastTop ) {
						upMove = false;
					}
					else {
						if( newLow <= lastBot ) {
							curBoxLow = i;
							lastBot = newLow;
						}
						// Example: with minTime 3 and minReverse 2, a high at bar 10 and the
						// lowest low at bar 11 confirm the box at bar 13.
						if( i >= curBoxHigh + minTime && i >= curBoxLow + minReverse) {
							recordedTop = lastTop;
							recordedBot = lastBot;
							// The stop sits penny percent below the box bottom, rounded down to
							// cents: a bottom of 20.37 with penny 2 gives 19.9626, stored as
							// 19.96.
							recordedStop = lastBot - (lastBot * penny / 100);
							recordedStop = System.Math.Floor(recordedStop * 100) / 100;

							inBox = true; box++;
							upMove = false;
							newBox = true;
							
							// set previous boxes and their top/bot counts
							for(int j=curBoxHigh; j<i; ++j) {
									(s[j] as DarvasInfo).Top = recordedTop;
									(s[j] as DarvasInfo).Bottom = recordedBot;
									(s[j] as DarvasInfo).Stop = recordedStop;
									(s[j] as DarvasInfo).BoxNumber = box;
							}
							// Only bars up to i-1 are already cached, so these loops number the
							// bars after the high and after the low, and the bound check skips bar
							// i, whose counts are set when it is built below.
							for(int j=0; j<minTime; ++j)
								if( j+curBoxHigh+1 < s.Count )
									(s[j+curBoxHigh+1] as DarvasInfo).TopCount = j+1;
							for(int j=0; j<minReverse-1; ++j)
								if( j+curBoxLow+1 < s.Count )
									(s[j+curBoxLow+1] as DarvasInfo).BottomCount = j+1;

							// Jumping past the trigger check keeps the confirming bar from
							// starting a new rise.
							goto breakout;
						}
					}
				}
				if( !upMove ) {
					
					bool changeScheme = false;
					// Outside a box the fifth argument is the trigger and inside one the fourth;
					// inside a box, a trigger also needs a high above the recorded top.
					if( !inBox && arguments.Length == 5 )
						changeScheme = Expression.ObjectTrue(arguments[4].Evaluate(context, i, null));
					else
						changeScheme = Expression.ObjectTrue(arguments[3].Evaluate(context, i, null));
					changeScheme = changeScheme && (!inBox || newHigh > recordedTop);
						
					if( changeScheme ) {
						upMove = true;
						lastBot = newLow;
						lastTop = newHigh;
						curBoxLow = i;
						curBoxHigh = i;
					}
				}
				breakout:

				DarvasInfo ret = new DarvasInfo();
				ret.Top      = inBox ? (object)recordedTop : null;
				ret.Bottom   = inBox ? (object)recordedBot : null;
				ret.Stop     = inBox ? (object)recordedStop : null;
				ret.BoxNumber = box;
				if( newBox ) {
					ret.TopCount = (i == curBoxHigh+minTime) ? (object)(minTime) : null;
					ret.BottomCount = (i == curBoxLow+minReverse) ? (object)(minReverse) : null;
				}
				s.Add(ret);
			}

			DarvasInfo ri = (DarvasInfo) s[index];
			return ri.GetResult(_result);
    }

    public object ExecuteStatic(Expression[] arguments) { throw new NonStaticExpressionException(); }

  }
}
