/*
 * Parser error that carries a numeric code, a message, the character span of the problem and
 * optional lists of names. Message is always rebuilt through ToString, so the message text is
 * never passed to the base exception. The two-argument constructor leaves Begin and End at zero.
 * Required and WouldInvalidate stay null unless the six-argument constructor supplies them.
 */
using System;

namespace BelbeNix.BullScript
{
	public class ParseException : BullScriptException
	{
		public enum ErrorType
		{
			ExpressionExpected = 101,
			OpeningBracketNotMatched = 102,
			ClosingBracketNotMatched = 103,
			IllegalRightOfDot = 104,
			IllegalLeftOfDot = 105,
			UnknownFormula = 106,
			VariableNotFoundInFormula = 107,
			InvalidFunctionCallSyntax = 108,
			IncorrectNumberofArguments = 109,
			NonStaticArgument = 110,
			OperatorExpected = 111,
			NumberIncorrectlyFormatted = 112,
			StringNotTerminated = 113,
			UnrecognizedSymbol = 114,
			MultiplyDefinedSymbol = 115,
			FormulaMultiplyDefined = 116,
			IllegalLeftOfAssign = 117,
			IllegalIdentifier = 118,
			EmptyFormula = 119,
			FormulaNeededRemoving = 120,
			OpeningCommentNotMatched = 121,

			// these errors would only occur if there was a bug in the parser
			UnknownOperator = 901,
			IllegalFunctionArgs = 902,
			FormulaNotFoundRemoving = 903,
			OtherException = 904
		};

		private ErrorType _id;
		private String _message;
		private int _begin;
		private int _end;
		private String[] _required = null;
		private String[] _invalidate = null;

		public ParseException(ErrorType id, string message)
		{
			this._id = id;
			this._message = message;
		}

		public ParseException(ErrorType id, string message, int begin, int end)
		{
			this._id = id;
			this._message = message;
			this._begin = begin;
			this._end = end;
		}

		/// <summary>
		/// The expression parser uses this form for unknown names, passing the name in required and
		/// leaving invalidate null.
		/// </summary>
		public ParseException(ErrorType id, string message, int begin, int end, string[] required, string[] invalidate)
		{
			this._id = id;
			this._message = message;
			this._begin = begin;
			this._end = end;
			this._required = required;
			this._invalidate = invalidate;
		}

		public override string ToString()
		{
			// For example, ExpressionExpected with "No expression found" gives "Error 101: No
			// expression found".
			return "Error " + (int) _id + ": " + _message;	
		}

		public override string Message
		{
			get
			{
				return ToString();
			}
		}

		public int Begin
		{
			get
			{
				return _begin;
			}
		}

		public int End
		{
			get
			{
				return _end;
			}
		}

		public String[] Required
		{
			get
			{
				return _required;
			}
		}

		public String[] WouldInvalidate
		{
			get
			{
				return _invalidate;
			}
		}

		public ErrorType ID
		{
			get
			{
				return _id;
			}
		}
	}
}
