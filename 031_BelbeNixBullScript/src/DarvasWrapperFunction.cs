/*
 * Returns one field of a Darvas result. Argument 1 is evaluated to a raw DarvasInfo, and the field
 * chosen by the constructor's Result is read from it; any other value gives null.
 */
using System.Collections;

namespace BelbeNix.BullScript {
  internal class DarvasWrapperFunction : IFunction {
		private DarvasFunction.Result _result;

    public DarvasWrapperFunction(DarvasFunction.Result result) {
			_result = result;
    }

    public UserArgument[] GetUserArguments(Expression[] arguments) { return null; }
    public int MinArguments { get { return 1; } }
    public int MaxArguments { get { return 1; } }

		public void StaticallyValidateArgument(int arg, Expression expr) {}
		public ArgumentType GetArgumentType(int index) { return ArgumentType.Expression; }

		public DataRequirements DataRequired(Hashtable userArgs, Expression[] arguments) {
			return new DataRequirements(0, 0, true);
		}

		public object Execute(Context context, Expression[] arguments, int index, ArrayList p) {
			object o = arguments[0].Evaluate(context, index, null);
			DarvasFunction.DarvasInfo d = o as DarvasFunction.DarvasInfo;
			if( d == null ) return null;
			return d.GetResult(_result);
		}

		public object ExecuteStatic(Expression[] arguments) { throw new NonStaticExpressionException(); }
  }
}
