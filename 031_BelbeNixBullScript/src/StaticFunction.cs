/*
 * Base for functions whose result is computed from argument values alone. Execute evaluates each
 * argument at the bar and ExecuteStatic evaluates them statically; both pass the values in order
 * to Run. These functions report no user arguments and an empty DataRequirements.
 */
using System.Collections;

namespace BelbeNix.BullScript
{

    abstract class StaticFunction : IFunction
    {
        public abstract int MinArguments
        {
            get;
        }

        public abstract int MaxArguments
        {
            get;
        }

        public abstract ArgumentType GetArgumentType(int index);

        protected abstract object Run(object[] arguments);

        public UserArgument[] GetUserArguments(Expression[] arguments)
        {
            return null;
        }

        public virtual void StaticallyValidateArgument(int argNumber, Expression argument)
        {
            // do nothing - assume any argument is valid
        }

        public DataRequirements DataRequired(Hashtable userArgs, Expression[] arguments)
        {
            return new DataRequirements();
        }

        public object Execute(Context context, Expression[] arguments, int index, ArrayList previous)
        {
            // Each argument receives the same previous list that was passed to this call.
            object[] argumentValues = new object[arguments.Length];
            for (int i = 0; i != arguments.Length; ++i)
            {
                argumentValues[i] = arguments[i].Evaluate(context, index, previous);
            }

            return Run(argumentValues);
        }

        /// <summary>
        /// Fails if any argument's StaticEvaluate throws, so only fully static argument trees reach
        /// Run here.
        /// </summary>
        public object ExecuteStatic(Expression[] arguments)
        {
            object[] argumentValues = new object[arguments.Length];
            for (int i = 0; i != arguments.Length; ++i) 
                argumentValues[i] = arguments[i].StaticEvaluate();
            return Run(argumentValues);
        }
    }
}
