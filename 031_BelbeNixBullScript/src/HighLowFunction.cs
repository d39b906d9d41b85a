using System;
using System.Collections;
using BelbeNix.Data;
using BelbeNix.Common;


namespace BelbeNix.BullScript
{
	internal class HighLowFunction : IFunction
	{
		public HighLowFunction (HighLowType type)
		{
			_f = new HighLowBarsFunction (type);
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
			if (arguments.Length > 1)
			{
				try
				{
					return new DataRequirements (-(FunctionUtils.ExpressionToInt (arguments[1], userArgs)-1));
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
			object obj = _f.Execute (context, arguments, index, null);

			if (obj == null)
				return null;

			// The bar count from the bars function is turned back into an index to read the value
			// there.
			return arguments[0].Evaluate (context, index-(int)obj, previous);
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


		private HighLowBarsFunction _f;
	}


	/// <summary>
	/// This class returns the number of bars ago High was the highest value of the
	/// input expression for N bars or in all bars if N is left out.
	/// </summary>
	internal class HighLowBarsFunction : IFunction
	{
		/// <summary>
		/// Constructor.  Need to pass the type in since high and low function calls
		/// are both handled by this object.
		/// </summary>
		/// <param name="type"></param>
		public HighLowBarsFunction (HighLowType type)
		{
			_type = type;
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
			if (arguments.Length > 1)
			{
				try
				{
					return new DataRequirements (-(FunctionUtils.ExpressionToInt (arguments[1], userArgs)-1));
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
			bool total = true;
			// lb is how many bars before index the window starts; with no period the window covers
			// every bar.
			int lb = index;

			if (arguments.Length == 2)
			{
				object obj = arguments[1].Evaluate (context, index, null);

				if (obj is int)
					lb = (int)obj-1;
				else if (obj is double)
					lb = (int)(double)obj-1;
				else
					return null;

				total = false;
			}


			ArrayList cache = FunctionUtils.GetCache (context, this);

			if (lb < 0 || lb > index)
			{
				// A null is cached for an invalid window only at the next position, so indexes
				// stay aligned.
				if (index == cache.Count)
				{
					// Append to the cache even if we're bad so that we know this index
					// is invalid and we don't try again on the next access
					cache.Add (null);
				}
				return null;
			}
			else if (index < cache.Count && cache[index] != null)
				return index - (int)cache[index];


			double val = double.NaN;
			int a = -1;

			// Use our cache to branch off of if they want a total high/low and the
			// user has already computed up to the previos index or if they want a subindex
			// high/low and the last computation they calculated returned the same subindex

			if ((total || (index != lb)) && (index != 0) && (index == cache.Count) && (cache[index-1] != null))
			{
				// To note: cache access via previous index will return null if previous
				// invocation was invalid.  Invocations only become invalid if a future
				// index is accessed though.

				if (total || ((int)cache[index-1] != index-lb-1))
				{
					a = (int)cache[index-1];

					object obj = arguments[0].Evaluate (context, a, null);

					if (obj is int)
						val = (int)obj;
					else if (obj is double)
						val = (double)obj;

					lb = 0;
				}
			}
			
			for (int i = index-lb; i <= index; ++i)
			{
				object obj = arguments[0].Evaluate (context, i, null);

				double objval = 0;

				if (obj is int)
					objval = (int)obj;
				else if (obj is double)
					objval = (double)obj;
				else
					continue;


				// >= and <= make ties choose the most recent bar.
				if (Double.IsNaN(val)
					|| (_type == HighLowType.High && objval >= val)
					|| (_type == HighLowType.Low && objval <= val))
				{
					val = objval;
					a = i;
				}
			}

			if (index == cache.Count)
			{
				if (Double.IsNaN (val))
					cache.Add (null);
				else
					cache.Add (a);
			}

			if (Double.IsNaN (val))
				return null;
			else
				return index - a;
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


		private HighLowType _type;
	}


	internal class HighLowSinceBarsFunction : IFunction
	{
		public HighLowSinceBarsFunction (HighLowType type)
		{
			_type = type;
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
				return 3;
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
			if (index == 1 || index == 2)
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
			return new DataRequirements (0, 0, true);
		}
		
		/// <summary>
		/// Executes the function
		/// </summary>
		/// <param name="context"></param>
		/// <param name="expressions"></param>
		/// <param name="index"></param>
		/// <returns></returns>
		public object Execute(Context context, Expression[] arguments, int index, ArrayList previous)
		{
			ArrayList cache = FunctionUtils.GetCache (context, this);

			if (cache.Count > index)
				return cache[index];

			// Any request past the cache rebuilds the whole series from bar 0.
			cache.Clear();


			int lookBack = 0;
			object nObj = arguments[0].Evaluate (context, index, previous);

			if (nObj is int)
				lookBack = (int)nObj;
			else if (nObj is double)
				lookBack = (int)(double)nObj;
			else
				return null;

			if (lookBack <= 0)
				return null;


			double[] list = new double[lookBack];
			int[] idxCache = new int[lookBack];

			for (int c = 0; c !=idxCache.Length; ++c)
			{
				list[c] = 0;
				// int.MinValue marks a slot not yet filled; -1 marks a slot started on a bar with
				// no numeric value.
				idxCache[c] = int.MinValue;
			}
			

			for (int i = 0; i != context.Range.Count; ++i)
			{
				Expression arg = arguments[2];

				double val = 0;

				object oval = arg.Evaluate (context, i, previous);

				if (oval is int)
					val = (int)oval;
				else if (oval is double)
					val = (double)oval;
				else
					oval = null;

				object oSetTo = arguments[1].Evaluate (context, i, previous);

				if (Expression.ObjectTrue (oSetTo))
				{
					// Each time the condition holds the slots shift back, and slot 0 starts
					// tracking the extreme from this bar.
					for (int b = idxCache.Length-1; b != 0; --b)
					{
						list[b] = list[b-1];
						idxCache[b] = idxCache[b-1];
					}

					if (oval != null)
					{
						list[0] = val;
						idxCache[0] = i;
					}
					else
					{
						idxCache[0] = -1;
					}
				}

				if (oval != null)
				{
					for (int b = 0; b != idxCache.Length; ++b)
					{
						if (idxCache[b] == -1
							|| (val > list[b] && _type == HighLowType.High && idxCache[b] != int.MinValue)
							|| (val < list[b] && _type == HighLowType.Low && idxCache[b] != int.MinValue))
						{
							idxCache[b] = i;
							list[b] = val;
						}
					}
				}

				// The result is bars since the extreme in the oldest slot, that is, since lookBack
				// condition events ago.
				if (idxCache[idxCache.Length-1] == -1 || idxCache[idxCache.Length-1] == int.MinValue)
					cache.Add (null);
				else
					cache.Add (i-idxCache[idxCache.Length-1]);
			}
			

			if (index < cache.Count)
				return cache[index];

			return null;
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


		private HighLowType _type;
	}
}
