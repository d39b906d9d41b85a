using System.Collections;
using BelbeNix.Data;
using BelbeNix.Common;


namespace BelbeNix.BullScript
{
	internal class MidFunction : IFunction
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
					// High and low take the same arguments, so the mid value needs the same
					// history.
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
			object hi = _h.Execute (context, arguments, index, null);
			object low = _l.Execute (context, arguments, index, null);

			if (hi == null || low == null)
				return null;

			double hiD = 0;
			double lowD = 0;

			if (Expression.IsNumber (hi))
				hiD = Expression.ObjectToDouble (hi);
			else
				return null;

			if (Expression.IsNumber (low))
				lowD = Expression.ObjectToDouble (low);
			else
				return null;

			// Mid is the average of the highest and lowest values in the window.
			return (hiD + lowD) / 2;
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


		private HighLowFunction _h = new HighLowFunction (HighLowType.High);
		private HighLowFunction _l = new HighLowFunction (HighLowType.Low);
	}
}
