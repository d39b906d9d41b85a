using System;
using System.Collections;

namespace BelbeNix.BullScript
{
	/// <summary>
	/// The value of an expression a number of bars away: hist(expr, n) looks n bars back,
	/// ref(expr, n) counts the other way (ref(C,-1) is the bar before), future(expr, n) looks n
	/// bars ahead. A bar outside the data gives null.
	/// </summary>
	internal class HistFunction : IFunction
	{
		private int _barsBackPerUnit;

		public HistFunction(int barsBackPerUnit)
		{
			_barsBackPerUnit = barsBackPerUnit;
		}

		public int MinArguments { get { return 2; } }
		public int MaxArguments { get { return 2; } }

		public ArgumentType GetArgumentType(int index)
		{
			return index == 0 ? ArgumentType.Expression : ArgumentType.Normal;
		}

		public void StaticallyValidateArgument(int argNumber, Expression argument) { }

		public UserArgument[] GetUserArguments(Expression[] arguments) { return null; }

		public DataRequirements DataRequired(Hashtable userArgs, Expression[] arguments)
		{
			try
			{
				int back = _barsBackPerUnit * FunctionUtils.ExpressionToInt(arguments[1], userArgs);
				return back >= 0 ? new DataRequirements(-back, 0) : new DataRequirements(0, -back);
			}
			catch (ConstCastException)
			{
				return new DataRequirements(0, 0, true, true);
			}
		}

		public object Execute(Context context, Expression[] arguments, int index, ArrayList previous)
		{
			object n = arguments[1].Evaluate(context, index, null);
			if (!Expression.IsNumber(n))
				return null;

			int target = index - _barsBackPerUnit * Expression.ObjectToInt(n);
			if (target < 0 || target >= context.Range.Count)
				return null;

			return arguments[0].Evaluate(context, target, previous);
		}

		public object ExecuteStatic(Expression[] arguments)
		{
			throw new NonStaticExpressionException();
		}
	}

	/// <summary>
	/// previous([default]): the value the statement it stands in had on the bar before; on the
	/// first bar the default (undefined if none). Asks the statement to fill in its earlier bars
	/// when they are not known yet.
	/// </summary>
	internal class PreviousFunction : IFunction
	{
		public int MinArguments { get { return 0; } }
		public int MaxArguments { get { return 1; } }
		public ArgumentType GetArgumentType(int index) { return ArgumentType.Normal; }
		public void StaticallyValidateArgument(int argNumber, Expression argument) { }
		public UserArgument[] GetUserArguments(Expression[] arguments) { return null; }

		public DataRequirements DataRequired(Hashtable userArgs, Expression[] arguments)
		{
			return new DataRequirements(0, 0, true);
		}

		public object Execute(Context context, Expression[] arguments, int index, ArrayList previous)
		{
			if (index <= 0)
				return arguments.Length == 0 ? null : arguments[0].Evaluate(context, index, null);

			if (previous == null || previous.Count < index)
				throw new NeedPreviousException();

			return previous[index - 1];
		}

		public object ExecuteStatic(Expression[] arguments)
		{
			throw new NonStaticExpressionException();
		}
	}

	/// <summary>
	/// undefined: no value.
	/// </summary>
	internal class UndefinedFunction : NoArgFunction
	{
		public override DataRequirements DataRequired(Hashtable userArguments, Expression[] arguments)
		{
			return new DataRequirements();
		}

		public override object Execute(Context context, Expression[] arguments, int index, ArrayList previous)
		{
			return null;
		}
	}

	/// <summary>
	/// isundefined(expr) is 1 where expr has no value, else 0; isdefined(expr) the other way round.
	/// </summary>
	internal class IsUndefinedFunction : StaticFunction
	{
		private bool _undefined;

		public IsUndefinedFunction(bool undefined)
		{
			_undefined = undefined;
		}

		public override int MinArguments { get { return 1; } }
		public override int MaxArguments { get { return 1; } }
		public override ArgumentType GetArgumentType(int index) { return ArgumentType.Normal; }

		protected override object Run(object[] arguments)
		{
			return (arguments[0] == null) == _undefined ? 1 : 0;
		}
	}

	/// <summary>
	/// barnumber: 1 on the first bar of the data, counting up.
	/// </summary>
	internal class IntervalNumberFunction : NoArgFunction
	{
		public override DataRequirements DataRequired(Hashtable userArguments, Expression[] arguments)
		{
			return new DataRequirements();
		}

		public override object Execute(Context context, Expression[] arguments, int index, ArrayList previous)
		{
			return index + 1;
		}
	}

	/// <summary>
	/// now: the date and time the bar starts at.
	/// </summary>
	internal class NowFunction : NoArgFunction
	{
		public override DataRequirements DataRequired(Hashtable userArguments, Expression[] arguments)
		{
			return new DataRequirements(0);
		}

		public override object Execute(Context context, Expression[] arguments, int index, ArrayList previous)
		{
			return context.Range[index].StartTime;
		}
	}

	/// <summary>
	/// date(year, month, day[, hour, minute, second]).
	/// </summary>
	internal class DateFunction : StaticFunction
	{
		public override int MinArguments { get { return 3; } }
		public override int MaxArguments { get { return 6; } }
		public override ArgumentType GetArgumentType(int index) { return ArgumentType.Normal; }

		protected override object Run(object[] arguments)
		{
			int[] parts = new int[6];
			for (int i = 0; i != arguments.Length; i++)
			{
				if (!Expression.IsNumber(arguments[i]))
					return null;
				parts[i] = Expression.ObjectToInt(arguments[i]);
			}
			try
			{
				return new DateTime(parts[0], parts[1], parts[2], parts[3], parts[4], parts[5]);
			}
			catch (ArgumentOutOfRangeException)
			{
				return null;
			}
		}
	}

	/// <summary>
	/// wait(expr, n): expr, with its first value held back n more bars (a negative n starts it
	/// sooner, where expr copes with the missing history itself).
	/// </summary>
	internal class WaitFunction : IFunction
	{
		private string _name;

		public WaitFunction() : this("wait")
		{
		}

		protected WaitFunction(string name)
		{
			_name = name;
		}

		public int MinArguments { get { return 2; } }
		public int MaxArguments { get { return 2; } }

		public ArgumentType GetArgumentType(int index)
		{
			return index == 0 ? ArgumentType.Expression : ArgumentType.StaticArg;
		}

		public void StaticallyValidateArgument(int argNumber, Expression argument)
		{
			if (argNumber == 1 && !Expression.IsNumber(argument.StaticEvaluate()))
				throw new ParseException(ParseException.ErrorType.NonStaticArgument, "Argument 2 to " + _name + " must be a constant integer");
		}

		public UserArgument[] GetUserArguments(Expression[] arguments) { return null; }

		public virtual DataRequirements DataRequired(Hashtable userArgs, Expression[] arguments)
		{
			return new DataRequirements(-FunctionUtils.ExpressionToInt(arguments[1], userArgs), 0);
		}

		public object Execute(Context context, Expression[] arguments, int index, ArrayList previous)
		{
			return arguments[0].Evaluate(context, index, previous);
		}

		public object ExecuteStatic(Expression[] arguments)
		{
			throw new NonStaticExpressionException();
		}
	}

	/// <summary>
	/// lastvalue(expr): the value expr has on the last bar of the data, on every bar.
	/// </summary>
	internal class LastValueFunction : IFunction
	{
		public int MinArguments { get { return 1; } }
		public int MaxArguments { get { return 1; } }
		public ArgumentType GetArgumentType(int index) { return ArgumentType.Expression; }
		public void StaticallyValidateArgument(int argNumber, Expression argument) { }
		public UserArgument[] GetUserArguments(Expression[] arguments) { return null; }

		public DataRequirements DataRequired(Hashtable userArgs, Expression[] arguments)
		{
			return new DataRequirements(0, 0, true, true);
		}

		public object Execute(Context context, Expression[] arguments, int index, ArrayList previous)
		{
			ArrayList cache = FunctionUtils.GetCache(context, this);
			if (cache.Count == 0)
				cache.Add(DataFunction.ExecuteExpression(context, arguments[0], context.Range.Count - 1, null));
			return cache[0];
		}

		public object ExecuteStatic(Expression[] arguments)
		{
			throw new NonStaticExpressionException();
		}
	}

	/// <summary>
	/// loadsymbol("symbol", expr): expr worked out on another symbol's bars, lined up with the
	/// bars of the chart's own symbol.
	/// </summary>
	internal class LoadSymbolFunction : IFunction
	{
		public int MinArguments { get { return 2; } }
		public int MaxArguments { get { return 2; } }

		public ArgumentType GetArgumentType(int index)
		{
			return index == 0 ? ArgumentType.String : ArgumentType.Expression;
		}

		public void StaticallyValidateArgument(int argNumber, Expression argument) { }
		public UserArgument[] GetUserArguments(Expression[] arguments) { return null; }

		public DataRequirements DataRequired(Hashtable userArgs, Expression[] arguments)
		{
			return new DataRequirements(0, 0, true, true);
		}

		public object Execute(Context context, Expression[] arguments, int index, ArrayList previous)
		{
			string symbol = arguments[0].Evaluate(context, index, null) as string;
			if (symbol == null)
				return null;

			context.PushActiveSymbol(symbol);
			try
			{
				if (index >= context.Range.Count)
					return null;
				return arguments[1].Evaluate(context, index, null);
			}
			finally
			{
				context.PopActiveSymbol();
			}
		}

		public object ExecuteStatic(Expression[] arguments)
		{
			throw new NonStaticExpressionException();
		}
	}

	/// <summary>
	/// requires(expr, n): expr, declaring that it needs n bars of data; the needs of expr itself
	/// are not worked out.
	/// </summary>
	internal class RequiresFunction : WaitFunction
	{
		public RequiresFunction() : base("requires")
		{
		}

		public override DataRequirements DataRequired(Hashtable userArgs, Expression[] arguments)
		{
			return new DataRequirements(-(FunctionUtils.ExpressionToInt(arguments[1], userArgs) - 1), 0);
		}
	}
}
