namespace BelbeNix.BullScript
{
	using System.Collections;

	/// <summary>
	/// Wraps another expression so it evaluates as a unit; user arguments, data needs and static
	/// values all pass straight through to the child.
	/// </summary>
	internal class SubExpression:Expression
	{
        private Expression _child = null;

		public SubExpression(Expression child)
		{
			_child = child;
		}

		public override UserArgument[] GetUserArguments()
		{
			return _child.GetUserArguments();
		}

		public override DataRequirements DataRequired(Hashtable userArgs)
		{
			return _child.DataRequired(userArgs);
		}

        public override object Evaluate(Context context, int index, System.Collections.ArrayList previous)
        {
            // Passing null rather than previous keeps the outer call's cached results from being
            // used as this child's history.
            return _child.Evaluate(context, index, null);   // sub expressions do not include previous nested function calls
        }

		public override object StaticEvaluate()
		{
			return _child.StaticEvaluate();
		}

        /// <summary>
        /// Returns the expression encapsulated by this SubExpression.
        /// </summary>
        public Expression Child
        {
            get { return _child; }
        }
	}
}
