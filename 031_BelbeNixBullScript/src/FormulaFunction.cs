using System;
using System.Collections;

namespace BelbeNix.BullScript
{
	/// <summary>
	/// Calls another formula: its output is evaluated with the call's arguments bound, in order,
	/// to the inputs that formula declares. Inputs left out keep their defaults.
	/// </summary>
	internal class FormulaFunction : IFunction
	{
		private string _name;
		private Expression _result;
		private UserArgument[] _inputs;

		public FormulaFunction(string name, Expression resultExpression)
		{
			_name = name;
			_result = resultExpression;

			// The inputs of the called formula, first occurrence of each kept, in script order.
			ArrayList inputs = new ArrayList();
			Hashtable seen = new Hashtable();
			UserArgument[] all = resultExpression.GetUserArguments();
			if (all != null)
			{
				foreach (UserArgument u in all)
				{
					if (!seen.ContainsKey(u.ID))
					{
						seen.Add(u.ID, null);
						inputs.Add(u);
					}
				}
			}
			_inputs = (UserArgument[]) inputs.ToArray(typeof(UserArgument));
		}

		public string Name
		{
			get { return _name; }
		}

		public int MinArguments
		{
			get { return 0; }
		}

		public int MaxArguments
		{
			get { return _inputs.Length; }
		}

		public ArgumentType GetArgumentType(int index)
		{
			return _inputs[index].Type;
		}

		public void StaticallyValidateArgument(int argNumber, Expression argument)
		{
		}

		/// <summary>
		/// The called formula's inputs are bound by the call, so the call declares none itself.
		/// </summary>
		public UserArgument[] GetUserArguments(Expression[] arguments)
		{
			return null;
		}

		public DataRequirements DataRequired(Hashtable userArgs, Expression[] arguments)
		{
			Hashtable calleeArgs = new Hashtable();
			for (int i = 0; i != arguments.Length; i++)
			{
				object value = _inputs[i].Type == ArgumentType.Expression ? null : FunctionUtils.StaticValue(arguments[i], userArgs);
				calleeArgs[_inputs[i].ID] = value != null ? value : arguments[i];
			}
			return _result.DataRequired(calleeArgs);
		}

		public object Execute(Context context, Expression[] arguments, int index, ArrayList previous)
		{
			Context callee = context.ShallowCopy();
			callee.UserArguments = new Hashtable();
			// A date input takes its value as it is; the other inputs work out expressions.
			for (int i = 0; i != arguments.Length; i++)
			{
				if (_inputs[i].Type == ArgumentType.Date)
					callee.UserArguments[_inputs[i].ID] = arguments[i].Evaluate(context, index, null);
				else
					callee.UserArguments[_inputs[i].ID] = new CallerExpression(arguments[i], context);
			}

			// Each call site keeps the called formula's results apart from other calls to it.
			ArrayList holder = FunctionUtils.GetCache(context, this);
			if (holder.Count == 0)
				holder.Add(new BullScriptHashCache());
			callee.Cache = (IBullScriptCache) holder[0];
			callee.VariableValueCache = null;

			return _result.Evaluate(callee, index, null);
		}

		/// <summary>
		/// Folds only a formula without inputs, such as a constant.
		/// </summary>
		public object ExecuteStatic(Expression[] arguments)
		{
			if (_inputs.Length != 0)
				throw new NonStaticExpressionException();
			return _result.StaticEvaluate();
		}

		/// <summary>
		/// An argument of the call, evaluated in the calling formula's context.
		/// </summary>
		private class CallerExpression : Expression
		{
			private Expression _expr;
			private Context _context;

			public CallerExpression(Expression expr, Context context)
			{
				_expr = expr;
				_context = context;
			}

			public override object Evaluate(Context context, int index, ArrayList previous)
			{
				return _expr.Evaluate(_context, index, null);
			}

			public override object StaticEvaluate()
			{
				return _expr.StaticEvaluate();
			}

			public override DataRequirements DataRequired(Hashtable userArgs)
			{
				return _expr.DataRequired(_context.UserArguments);
			}
		}
	}
}
