using System.Collections;

namespace BelbeNix.BullScript
{
	/// <summary>
	/// A function that scripts can call by name. The parser checks the argument count and the
	/// static arguments, and may fold a call whose value does not depend on the data.
	/// </summary>
	public interface IFunction
	{
		int MinArguments { get; }

		int MaxArguments { get; }

		ArgumentType GetArgumentType(int index);

		/// <summary>
		/// Throws ParseException when a static argument is not allowed.
		/// </summary>
		void StaticallyValidateArgument(int argNumber, Expression argument);

		/// <summary>
		/// The inputs this call declares, or null if none.
		/// </summary>
		UserArgument[] GetUserArguments(Expression[] arguments);

		/// <summary>
		/// The bars this function needs besides what its arguments need.
		/// </summary>
		DataRequirements DataRequired(Hashtable userArgs, Expression[] arguments);

		object Execute(Context context, Expression[] arguments, int index, ArrayList previous);

		/// <summary>
		/// Throws NonStaticExpressionException when the value depends on the data.
		/// </summary>
		object ExecuteStatic(Expression[] arguments);
	}

	/// <summary>
	/// How a function argument, or a user argument, is given.
	/// </summary>
	public enum ArgumentType
	{
		Normal,
		StaticArg,
		Expression,
		String,
		Date,
		MovingAverageEnum,
		ROCEnum,
		PriceField
	}

	/// <summary>
	/// Where a formula comes from, which also decides the folder its script file is saved in.
	/// </summary>
	public enum FormulaType
	{
		Function,
		Indicator,
		CustomIndicator,
		Scan,
		Continuation,
		// The main window's name for the indicators of the library folder.
		IndicatorFormula = Indicator
	}

	public enum HighLowType
	{
		High,
		Low
	}

	/// <summary>
	/// One input the user can set for a formula. A struct, so a fresh array can be filled in place.
	/// </summary>
	public struct UserArgument
	{
		public int ID;
		public string Description;
		public object DefaultValue;
		public object MinValue;
		public object MaxValue;
		public ArgumentType Type;
		public string[] Options;

		public bool IsEnum
		{
			get { return Options != null; }
		}
	}

	/// <summary>
	/// Per-bar results kept between evaluations, keyed by the expression or function that made them.
	/// </summary>
	public interface IBullScriptCache
	{
		ArrayList this[object key] { get; set; }
	}

	/// <summary>
	/// Loads the bars of another symbol for security() and loadsymbol().
	/// </summary>
	public interface ISymbolProvider
	{
		BelbeNix.Data.IntervalCollection LoadSymbol(string symbol);
	}
}
