using System;
using System.Collections;

namespace BelbeNix.BullScript
{
	/// <summary>
	/// Summary description for SumFunction.
	/// </summary>
	internal class SumFunction : IFunction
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
				return 1;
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
		public object Execute(Context context, Expression[] arguments, int index, ArrayList previous)
		{
			bool totalSum = true;

			int subIdx = index;

			if (arguments.Length == 2)
			{
				object obj = arguments[1].Evaluate (context, index, null);

				if (Expression.IsNumber (obj))
					subIdx = Expression.ObjectToInt (obj) - 1;
				else
					return null;

				totalSum = false;
			}

			if (subIdx < 0 || subIdx > index)
				return null;


			ArrayList lastCache = FunctionUtils.GetCache (context, this);
			ArrayList objCache = FunctionUtils.GetCache (context, lastCache);

			// This is some sort of subindex
			int lastIdx = totalSum ? index : (index - subIdx - 1);

			if (lastIdx >= 0 && lastIdx < lastCache.Count)
				return lastCache[lastIdx];
			else if (lastIdx == lastCache.Count && lastCache.Count > 0)
			{
				object obj;

				if (index < objCache.Count && objCache[index] != null)
				{
					obj = objCache[index];
				}
				else
				{
					obj = arguments[0].Evaluate (context, index, null);

					// Gaps are filled with nulls so that cache position matches bar index.
					while (objCache.Count < index)
						objCache.Add (null);

					if (index == objCache.Count)
						objCache.Add (obj);
					else
						objCache[index] = obj;
				}


				double a = 0;

				if (Expression.IsNumber (obj))
					a = Expression.ObjectToDouble (obj);
				
				double other = 0;

				if (!totalSum)
				{
					int newSubIdx = (index - subIdx - 1);
					object droppedObj = null;

					if (newSubIdx < objCache.Count && objCache[newSubIdx] != null)
					{
						droppedObj = objCache[newSubIdx];
					}
					else
					{
						droppedObj = arguments[0].Evaluate (context, newSubIdx, null);

						while (objCache.Count < newSubIdx)
							objCache.Add (null);

						if (newSubIdx == objCache.Count)
							objCache.Add (droppedObj);
						else
							objCache[newSubIdx] = droppedObj;
					}

					if (droppedObj is int)
						other = (int)droppedObj;
					else if (droppedObj is double)
						other = (double)droppedObj;
				}

				lastCache.Add ((double)lastCache[lastCache.Count-1]
					+ a
					- other);

				return (double)lastCache[lastCache.Count-1];
			}
			else
			{
				double prev = 0;
				int start = index - subIdx;

				// A running total resumes from the last cached total instead of starting again at
				// bar 0.
				if (totalSum && lastCache.Count > 0)
				{
					prev = (double)lastCache[lastCache.Count-1];
					start = lastCache.Count;
				}

				for (int i = start; i <= index; ++i)
				{
					object val;

					if (i < objCache.Count && objCache[i] != null)
					{
						val = objCache[i];
					}
					else
					{
						val = arguments[0].Evaluate (context, i, null);

						while (objCache.Count < i)
							objCache.Add (null);

						if (objCache.Count == i)
							objCache.Add (val);
						else
							objCache[i] = val;
					}

					if (val is int)
						prev += (int)val;
					else if (val is double)
						prev += (double)val;

					if (totalSum && i == lastCache.Count)
					{
						lastCache.Add (prev);
					}
				}

				if (lastIdx == lastCache.Count)
				{
					lastCache.Add (prev);
				}

				return prev;
			}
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
