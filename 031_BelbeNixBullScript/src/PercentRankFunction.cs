using System;
using System.Collections;

namespace BelbeNix.BullScript
{
	/// <summary>
	/// Summary description for PercentRankFunction.
	/// </summary>
	internal class PercentRankFunction : IFunction
	{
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
				return 2;
			}
		}

		/// <summary>
		/// Gets the type of the specified argument
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public ArgumentType GetArgumentType(int index)
		{
			if (index == 0)
				return ArgumentType.Expression;

			return ArgumentType.StaticArg;
		}

		/// <summary>
		/// Statically validates this argument is allowed
		/// </summary>
		public void StaticallyValidateArgument (int argNumber, Expression argument)
		{
			if (argNumber == 1)
			{
				object o = argument.StaticEvaluate();

				if (!Expression.IsNumber (o))
					throw new ParseException (ParseException.ErrorType.NonStaticArgument, "Argument 2 to sum must be a constant integer");
			}
		}

		/// <summary>
		/// Gets the DataRequirements for this function
		/// </summary>
		/// <param name="arguments"></param>
		/// <returns></returns>
		public DataRequirements DataRequired(Hashtable userArgs, Expression[] arguments)
		{
			if (arguments.Length > 1)
			{
				try
				{
					// A window of N bars needs N-1 bars of history; a value that is not a constant
					// falls back to needing all data.
					return new DataRequirements (-(FunctionUtils.ExpressionToInt (arguments[1], userArgs)-1), 0);
				}
				catch (ConstCastException)
				{
					return new DataRequirements (0, 0, true, true);
				}
			}
			else
				return new DataRequirements (0, 0, true);
		}
		
		/// <summary>
		/// Executes the function
		/// </summary>
		/// <param name="context"></param>
		/// <param name="arguments"></param>
		/// <param name="index"></param>
		/// <returns></returns>
		public object Execute (Context context, Expression[] arguments, int index, ArrayList previous)
		{
			int subIdx = index;

			if (arguments.Length == 2)
			{
				object obj = arguments[1].Evaluate (context, index, null);

				if (Expression.IsNumber (obj))
					subIdx = Expression.ObjectToInt (obj) - 1;
				else
					return null;
			}

			if (subIdx < 0 || subIdx > index)
				return null;

			ArrayList lastCache = FunctionUtils.GetCache (context, this);
			// The per-bar value cache is keyed on lastCache so it is kept apart from the result
			// cache.
			ArrayList objCache = FunctionUtils.GetCache (context, lastCache);

			// This is some sort of subindex
			int lastIdx = index - subIdx - 1;

			if (lastIdx >= 0 && lastIdx < lastCache.Count)
				return lastCache[lastIdx];

			double count = 0;

			// The index we will start with at the time was one above our current index
			int global_start = index - subIdx;

			object cur = null;
            object older = null;
			bool firstVal = false;
			object cacheVal = null;

			// cur is the newest value in the window; each older value strictly below it adds one
			// to the count.
			for (int i = index; i >= global_start; --i)
			{
                older = null;

                if (i < objCache.Count && objCache[i] != null)
				{
					if (cur == null)
					{
						cur = objCache[i];
					}
					else
						older = objCache[i];
				}
				else
				{
					if (cur == null)
					{
						cur = arguments[0].Evaluate (context, i, null);
						firstVal = true;

						cacheVal = cur;
					}
					else
					{
						older = arguments[0].Evaluate (context, i, null);
						firstVal = false;

						cacheVal = older;
					}

					while (objCache.Count < i)
						objCache.Add (null);

					if (objCache.Count == i)
						objCache.Add (cacheVal);
					else
						objCache[i] = cacheVal;
				}

				if (older != null)
				{
					if (cur is int)
						count += (int)cur > (int)older ? 1 : 0;
					else if (cur is double)
						count += (double)cur > (double)older ? 1 : 0;
				}
			}

			// Percentage of the other values in the window lower than the current one; 3 of 4
			// lower gives 75.
			double per = (100.0*count) / subIdx;

			if (lastIdx == lastCache.Count)
			{
				lastCache.Add (per);
			}

			return per;
		}


		/// <summary>
		/// Executes a static version of the tooltip
		/// </summary>
		/// <param name="arguments"></param>
		/// <returns></returns>
		public object ExecuteStatic(Expression[] arguments)
		{
			// we're the BullDesk, we don't use statics
			throw new NonStaticExpressionException();
		}

		#endregion
	}
}
