using System.Collections;
using BelbeNix.Data;
using BelbeNix.Common;


namespace BelbeNix.BullScript
{
	/// <summary>
	/// Summary description for ValueWhenFunction.
	/// </summary>
	internal class ValueWhenFunction : IFunction
	{
		private class CachedData
		{
			public object result;
			public int index;
			/// <summary>
			/// indexUpTo marks the last bar checked for the condition; only the newest entry's
			/// value is kept current.
			/// </summary>
			public int indexUpTo;
		}


		#region IFunction Members

		/// <summary>
		/// Returns any user arguments defined for this function
		/// </summary>
		/// <returns>null if not defined</returns>
		public UserArgument[] GetUserArguments(Expression[] arguments)
		{
			return null;
		}

		/// <summary>
		/// Minimum arguments to this function
		/// </summary>
		/// <returns></returns>
		public int MinArguments
		{
			get
			{
				return 2;
			}
		}

		/// <summary>
		/// Maximum arguments to this function
		/// </summary>
		/// <returns></returns>
		public int MaxArguments
		{
			get
			{
				return 3;
			}
		}

		/// <summary>
		/// Gets the type of the specified argument
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public ArgumentType GetArgumentType(int index)
		{
			if (index == 1)
				return ArgumentType.Expression;

			return ArgumentType.Normal;
		}

		/// <summary>
		/// Statically validates this argument is allowed
		/// </summary>
		public void StaticallyValidateArgument (int argNumber, Expression argument)
		{
		}

		/// <summary>
		/// Gets the DataRequirements for this function
		/// </summary>
		/// <param name="arguments"></param>
		/// <returns></returns>
		public DataRequirements DataRequired(Hashtable userArgs, Expression[] arguments)
		{
			return new DataRequirements (0);
		}
		
		/// <summary>
		/// Executes the function
		/// </summary>
		/// <param name="context"></param>
		/// <param name="arguments"></param>
		/// <param name="index"></param>
		/// <returns></returns>
		public object Execute(Context context, Expression[] arguments, int index, ArrayList previous)
		{
			int which = 1;

			if (arguments.Length == 3)
			{
				object obj = arguments[0].Evaluate (context, index, null);

				// Grab constant, which acts like how many matching conditions to go back
				if (obj is int)
					which = (int)obj;
				else if (obj is double)
					which = (int)(double)obj;
				else
					return null;
			}


			if (which <= 0)
				return null;
			

			ArrayList cache = FunctionUtils.GetCache (context, this);

			if (cache.Count == 0)
			{
				CachedData cd = new CachedData();
				// A sentinel entry with index -1 keeps the cache non-empty, so searches can fall
				// through to it.
				cd.index = -1;
				cd.indexUpTo = -1;
				cd.result = null;
				cache.Add (cd);
			}

			int old = ((CachedData)cache[cache.Count-1]).indexUpTo + 1;

			while (old <= index)
			{
				// The condition and the value are always the last two arguments; the optional
				// count comes first.
				object obj = arguments[arguments.Length-2].Evaluate (context, old, null);

				if (Expression.ObjectTrue (obj))
				{
					CachedData cd = new CachedData();
					cd.index = old;
					cd.indexUpTo = old;
					cd.result = arguments[arguments.Length-1].Evaluate (context, old, previous);
					cache.Add (cd);
				}

				++old;
			}

			((CachedData)cache[cache.Count-1]).indexUpTo = old-1;


			// Okay, we're at the current index, walk backwards in the list until we find our
			// index
			int i;

			for (i = cache.Count-1; i != -1; --i)
			{
				if (((CachedData)cache[i]).index <= index)
				{
					// which counts matching bars back from the latest one at or before index, so
					// which = 2 gives the one before it.
					i -= (which-1);
					break;
				}
			}

			// With fewer matches than asked the result is null; slot 0 is the sentinel and returns
			// null.
			if (i < 0)
				return null;

			return ((CachedData)cache[i]).result;
		}

		/// <summary>
		/// Executes a static version of the tooltip
		/// </summary>
		/// <param name="arguments"></param>
		/// <returns></returns>
		public object ExecuteStatic(Expression[] arguments)
		{
			throw new NonStaticExpressionException();
		}

		#endregion
	}
}
