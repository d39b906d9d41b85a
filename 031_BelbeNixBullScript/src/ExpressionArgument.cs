/*
 * Holds a function argument as formula text and parses it into an Expression through a Parser the
 * first time the tree is needed. It also turns argument values into display text, and into type
 * and value string pairs and back. The parsed tree is marked as not serialized, and changing
 * Formula clears it. GetArgAsStrings and GetArgFromStrings share the tags "null", "int", "double",
 * "string", "date" and "expression", so a value written by one can be read back by the other.
 */
using System;
using System.Security.Permissions;
using System.Runtime.Serialization;
using System.Globalization;

namespace BelbeNix.BullScript
{
	/// <summary>
	/// Base class for all function arguments that are expressions
	/// </summary>
	[Serializable]
	public class ExpressionArgument : ISerializable
	{
		/// <summary>
		/// Cache filled by GetExpression; null means the formula has not been parsed yet.
		/// </summary>
		[NonSerializedAttribute] private Expression _expression;
		private string _formula;
		private string _display;

		public ExpressionArgument()
		{
		}

		public ExpressionArgument(string formula)
		{
			_formula = formula;
		}

		public Expression GetExpression(Parser parser)
		{
			// Only the first call parses, so later calls return the cached tree even when given
			// another parser. Stripping also applies inside string literals: a formula holding "a
			// b" is parsed as "ab".
			if (_expression == null)
				// remove any spaces and apostrophes
				_expression = parser.ParseExpression(_formula.Replace(" ", "").Replace("'", ""));
			return _expression;
		}

		protected ExpressionArgument(SerializationInfo info, StreamingContext context)
		{
			Utils.Serialization.DeSerialize(this, info, context, typeof(ExpressionArgument));
		}

		[SecurityPermissionAttribute(SecurityAction.LinkDemand, SerializationFormatter=true)]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			Utils.Serialization.Serialize(this, info, context, typeof(ExpressionArgument));
		}

		/// <summary>
		/// Display falls back to the formula text until it is set; setting it to null brings the
		/// fallback back.
		/// </summary>
		public string Display { get { return _display == null ? _formula : _display; } set { _display = value; } }

		public string Formula
		{
			get
			{
				return _formula;
			}
			set
			{
				_formula = value;
				// Clearing the cache makes the next GetExpression parse the new text instead of
				// returning the old tree.
				_expression = null;
			}
		}

		public override string ToString()
		{
			return Display;
		}
		
		/// <summary>
		/// Display text for a value: null gives an empty string, dates use the current culture's
		/// short date pattern, and members of the two enum types map through their Names tables by
		/// their integer value.
		/// </summary>
		public static string GetArgFormatted(object arg)
		{
			if (arg == null)
				return "";
			else if (arg is DateTime)
				return ((DateTime) arg).ToString("d");
			else if (arg is MovingAveEnumExpression.Type)
				return MovingAveEnumExpression.Names[(int) arg];
			else if (arg is ROCEnumExpression.Type)
				return ROCEnumExpression.Names[(int)arg];
			else
				return arg.ToString();
		}

		/// <summary>
		/// Any type outside the six handled throws. Doubles use the round-trip "R" format with the
		/// invariant culture and dates use the "u" format, so that GetArgFromStrings can parse them
		/// back exactly.
		/// </summary>
		public static void GetArgAsStrings(object arg, out string type, out string value)
		{
			if (arg == null)
			{
				type = "null";
				value = "";
			}
			else if (arg is ExpressionArgument)
			{
				type = "expression";
				value = ((ExpressionArgument) arg).Formula;
			}
			else if (arg is int)
			{
				type = "int";
				value = ((int) arg).ToString();
			}
			else if (arg is double)
			{
				type = "double";
				value = ((double) arg).ToString("R", CultureInfo.InvariantCulture);
			}
			else if (arg is string)
			{
				type = "string";
				value = (string) arg;
			}
			else if (arg is DateTime)
			{
				type = "date";
				value = ((DateTime) arg).ToString("u");
			}
			else
				throw new ApplicationException("Unknown argument: " + arg.GetType().Name);
		}

		/// <summary>
		/// An unknown tag throws. An "expression" value becomes a new ExpressionArgument that is
		/// not parsed until GetExpression is called.
		/// </summary>
		public static object GetArgFromStrings(string type, string value)
		{
			switch (type)
			{
				case "null":
					return null;
				case "int":
					return int.Parse(value);
				case "double":
					// Written with the invariant culture; text saved before that in a culture with
					// another decimal separator still reads with the current culture.
					double d;
					if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
						return d;
					return double.Parse(value);
				case "string":
					return value;
				case "date":
					// The "u" text ends in Z, and AdjustToUniversal returns it as a UTC time, so
					// the clock value that was written is the one read back.
					return DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
				case "expression":
					ExpressionArgument expArg = new ExpressionArgument();
					expArg.Formula = value;
					return expArg;
				default:
					throw new ApplicationException("Unknown Argument type attribute.");
			}
		}
	}
}
