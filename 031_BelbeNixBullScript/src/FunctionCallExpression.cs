/*
 * Expression node that calls an IFunction with its argument expressions. User arguments and data
 * requirements are combined from the function and from every argument. When CacheResults is set,
 * results are memoized per bar index in the context cache, keyed by this node.
 */
using System.Collections;

namespace BelbeNix.BullScript
{
    internal class FunctionCallExpression : Expression
    {

        private IFunction _function;
        private Expression[] _arguments;
        /// <summary>
        /// Counter shared by all instances; eval records its value at this node's latest
        /// evaluation.
        /// </summary>
        static int evalNums = 0;
        int eval = -1;
        /// <summary>
        /// When true and the context has a cache, Evaluate stores results in that cache under this
        /// node.
        /// </summary>
        public bool CacheResults = false;

        public FunctionCallExpression(IFunction function, Expression[] arguments)
        {
            _function = function;
            _arguments = arguments;
        }

        public override UserArgument[] GetUserArguments()
        {
            // The function's own arguments come first, then those of each argument expression,
            // merged in turn by CombineUserArguments.
            UserArgument[] result = _function.GetUserArguments(_arguments);

            foreach (Expression e in _arguments)
            {
                result = CombineUserArguments(result, e.GetUserArguments());
            }
            return result;
        }

        public override DataRequirements DataRequired(Hashtable userArgs)
        {
            // if we are a RequiresFunction then don't check our arguments
            // because they are not required for evaluation.
            if (_function is RequiresFunction)
            {
                return _function.DataRequired(userArgs, _arguments);
            }
            else
            {
                // calc argument data requirements
                DataRequirements argsDRQ = new DataRequirements();
                foreach (Expression e in _arguments)
                {
                    // Requirements of all argument expressions are merged with Max. If either side
                    // then needs no data, it is merged with the function's requirement by Max;
                    // otherwise the two are added.
                    argsDRQ.Max(e.DataRequired(userArgs));
                }

                // current function data requirements
                DataRequirements currentDRQ = _function.DataRequired(userArgs, _arguments);

                if (currentDRQ.needNoData || argsDRQ.needNoData)
                    return argsDRQ.Max(currentDRQ);
                else
                    return argsDRQ.Add(currentDRQ);
            }
        }

        public override object Evaluate(Context context, int index, System.Collections.ArrayList previous)
        {
            ArrayList cachedResults = null;
            IBullScriptCache cache = context.Cache;

            if (CacheResults && cache != null)
            {
                cachedResults = cache[this];

                if (cachedResults == null)
                    cache[this] = cachedResults = new ArrayList();

                // A cached non-null value for this bar skips the call, so a null result is
                // recomputed on every request.
                if (index < cachedResults.Count && cachedResults[index] != null)
                    return cachedResults[index];
            }    

            eval = evalNums++;
            object result = _function.Execute(context, _arguments, index, previous);

            // cache result
            if (cachedResults != null && cachedResults.Count == index)
            {
                cachedResults.Add(result);
            }

            return result;
        }

		public override object StaticEvaluate()
		{
			return _function.ExecuteStatic(_arguments);
		}

        /// <summary>
        /// Returns the function called by this FunctionCallExpression.
        /// </summary>
        public IFunction Function 
        {
            get { return _function; }
        }
    }
}
