/*
 * Loads the external function named by the static first argument, evaluates its inputs across
 * every bar at once, and stores the whole output series in the context cache under this function
 * object. Later bars are served from that cache, so the external call runs once per function
 * object and cache.
 */
using System;
using System.Collections;
using BelbeNix.BullScript.MSX;

namespace BelbeNix.BullScript
{
	/// <summary>
	/// extfml("Dll.Function", args...): a function of an external function DLL, worked out over
	/// all the bars on first use.
	/// </summary>
	internal class ExtFmlFunction : IFunction
	{
		public int MinArguments { get { return 1; } }
		public int MaxArguments { get { return 10; } }

		public ArgumentType GetArgumentType(int index)
		{
			return index == 0 ? ArgumentType.StaticArg : ArgumentType.Normal;
		}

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
			{
				MsxFunction function = MsxFunction.LoadFunction((string) arguments[0].StaticEvaluate());
				if (function == null)
					throw new RuntimeException("External function " + arguments[0].StaticEvaluate() + " could not be found.");

				int n = context.Range.Count;
				object[] values = new object[function.Arguments.Length];
				for (int a = 0; a != values.Length; a++)
				{
					Expression arg = arguments[a + 1];
					// A data-array input becomes a series holding the argument's value on every
					// bar; any other input is evaluated only once, at bar 0.
					if (function.Arguments[a].ArgType == MsxArgType.DataArray)
					{
						double[] series = new double[n];
						for (int i = 0; i != n; i++)
							series[i] = Expression.ObjectToDouble(arg.Evaluate(context, i, null));
						values[a] = series;
					}
					else
						values[a] = arg.Evaluate(context, 0, null);
				}
				cache.AddRange(function.Calculate(context.Range, values));
			}
			// A bar past the end of the returned series gives undefined.
			return index < cache.Count ? cache[index] : null;
		}

		public object ExecuteStatic(Expression[] arguments)
		{
			throw new NonStaticExpressionException();
		}
	}
}
