/*
 * Base for functions that take no arguments. Both argument bounds are zero and there are no user
 * arguments. Asking for an argument type throws a ParseException, and static evaluation throws
 * NonStaticExpressionException. Subclasses supply only data requirements and per-bar execution.
 */
using System.Collections;

namespace BelbeNix.BullScript
{
    abstract class NoArgFunction : IFunction
    {
        public abstract DataRequirements DataRequired(Hashtable userArguments, Expression[] arguments);

        public abstract object Execute(Context context, Expression[] arguments, int index, System.Collections.ArrayList previous);

        public UserArgument[] GetUserArguments(Expression[] arguments)
        {
            return null;
        }

        public int MinArguments
        {
            get { return 0; }
        }

        public int MaxArguments
        {
            get { return 0; }
        }

        public ArgumentType GetArgumentType(int index)
        {
            throw new ParseException(ParseException.ErrorType.IllegalFunctionArgs, "Internal error: Function takes no arguments");
        }

        public void StaticallyValidateArgument(int argNumber, Expression argument)
        {
            // Do nothing for no args function
        }

        public object ExecuteStatic(Expression[] arguments)
        {
            throw new NonStaticExpressionException();
        }
    }
}
