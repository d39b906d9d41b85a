/*
 * Builds a generated script in one StringBuilder as lines of the form "name := expr;", using
 * generated names _varN and _tmpN. AssignToVar emits each distinct expression only once.
 * AddUserScript copies a user script into the same buffer through ModifyScript. ModifyScript
 * prefixes each variable the script assigns (_usr1_, _usr2_, ...), applies the current
 * substitutions, and assigns each statement that lacks an assignment to resultName.
 * CheckUserScript validates a script with a Parser and returns an error text or null.
 */
using System;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using BelbeNix.Controls;
using BelbeNix.Data;

namespace BelbeNix.BullScript
{
	public class ScriptBuilder
	{
		/// <summary>
		/// Maps exact expression text to its variable. For example, AssignToVar("a+b") twice emits
		/// "_var1 := a+b;" once and returns "_var1" both times.
		/// </summary>
		Hashtable _assignedVars = new Hashtable();

		Hashtable _substitutions = new Hashtable();

		/// <summary>
		/// Counters start at 1, and NewVar calls made directly also advance _var.
		/// </summary>
		int _var = 1;
		int _tmp = 1;
		int _usr = 1;
		StringBuilder _sb = new StringBuilder();

		public ScriptBuilder()
		{
		}

		public string NewVar()
		{
			return "_var"+(_var++);
		}

		public string AssignToVar(string expression)
		{
			if (expression == null)
				throw new ArgumentNullException("expression");

			if (_assignedVars.Contains(expression))
				return (string) _assignedVars[expression];

			string variable = NewVar();

			_sb.Append(variable);
			_sb.Append(" := ");
			_sb.Append(expression);
			_sb.Append(";\r\n");

			_assignedVars.Add(expression, variable);

			return variable;
		}

		public string NewTmp()
		{
			return "_tmp"+(_tmp++);
		}

		public StringBuilder SB
		{
			get { return _sb; }
		}

		/// <summary>
		/// A null expression removes the substitution, and any other value replaces it.
		/// </summary>
		public void SetSubstitution(string variable, string expression)
		{
			if (expression == null)
			{
				if (_substitutions.ContainsKey(variable))
					_substitutions.Remove(variable);
			}
			else
			{
				_substitutions[variable] = expression;
			}
		}

		public void Append(string text)
		{
			_sb.Append(text);
		}

		public void AppendFormat(string format, object arg1)
		{
			_sb.AppendFormat(format, arg1);
		}

		public void AppendFormat(string format, object arg1, object arg2)
		{
			_sb.AppendFormat(format, arg1, arg2);
		}

		public void AppendFormat(string format, object arg1, object arg2, object arg3)
		{
			_sb.AppendFormat(format, arg1, arg2, arg3);
		}

		public void AssignToTemp(string expression)
		{
			_sb.Append(NewTmp());
			_sb.Append(" := ");
			_sb.Append(expression);
			_sb.Append(";\r\n");
		}

		public void AssignToTemp(string expression, object arg1)
		{
			_sb.Append(NewTmp());
			_sb.Append(" := ");
			_sb.AppendFormat(expression, arg1);
			_sb.Append(";\r\n");
		}

		public void AssignToTemp(string expression, object arg1, object arg2)
		{
			_sb.Append(NewTmp());
			_sb.Append(" := ");
			_sb.AppendFormat(expression, arg1, arg2);
			_sb.Append(";\r\n");
		}

		public void AssignToTemp(string expression, object arg1, object arg2, object arg3)
		{
			_sb.Append(NewTmp());
			_sb.Append(" := ");
			_sb.AppendFormat(expression, arg1, arg2, arg3);
			_sb.Append(";\r\n");
		}

		public override string ToString()
		{
			return _sb.ToString();
		}

		public void AddUserScript(string userScript, string resultName, bool keepAttributes)
		{
			// The first call gives "_usr1_", so an assigned x becomes _usr1_x.
			string usrVar = "_usr" + (_usr++) + "_";

			ModifyScript(_sb, userScript, usrVar, resultName, keepAttributes, _substitutions);
		}

		public static string ModifyScript(string script, string varPrefix, string resultName, bool keepAttributes, Hashtable substitutions)
		{
			StringBuilder sb = new StringBuilder();

			ModifyScript(sb, script, varPrefix, resultName, keepAttributes, substitutions);

			return sb.ToString();
		}

		static void ModifyScript(StringBuilder sb, string script, string varPrefix, string resultName, bool keepAttributes, Hashtable substitutions)
		{
			// Names match case-insensitively. Substitutions are copied first, so an assignment to
			// a substituted name keeps the substitution.
			Hashtable renames = new Hashtable(CaseInsensitiveHashCodeProvider.Default, CaseInsensitiveComparer.Default);

			if (substitutions != null)
			{
				foreach (DictionaryEntry entry in substitutions)
					renames.Add(entry.Key, entry.Value);
			}

			Tokenizer.ParseTokenResult[] tokens = Tokenizer.Tokenize(script);

			// Holds the text between the previous token's end and this token.
			string[] textBefore = new string[tokens.Length];

			int charPos = 0;
			for (int t = 0; t < tokens.Length; t++)
			{
				int tokenStart = tokens[t].Position;
				if (tokenStart != charPos)
					textBefore[t] = script.Substring(charPos, tokenStart - charPos);
				else
					textBefore[t] = "";

				// After the loop, charPos is the end of the last token, used later for the
				// trailing text.
				charPos = tokens[t].EndToken;
			}

			string prevToken = "";
			string prevTextBefore = "";

			bool ignoring = false;
			bool usedPrev = false;
			bool needIdent = true;
			bool combineTwo = false;

			// Output lags one token behind: prevToken is written only when the next token is seen,
			// so a following ":=" can register its rename first.
			for (int t = 0; t < tokens.Length; t++)
			{
				string token = tokens[t].Token;
				string textBeforeThis = textBefore[t];

				// Tokens inside square brackets are never renamed and are copied only when
				// keepAttributes is set.
				if (ignoring)
				{
					if (prevToken == "[")
					{
						sb.Append(prevTextBefore);
						if (keepAttributes)
							sb.Append("[");
						prevToken = "";
						prevTextBefore = "";
					}

					if (token == "]")
					{
						ignoring = false;
					}

					if (keepAttributes)
						sb.Append(token);

					usedPrev = false;
				}
				else
				{
					if (token == "[")
						ignoring = true;
					// With prefix _usr1_, "x := 1" registers x, and the held x is then written as
					// _usr1_x.
					if (token == ":=")
					{
						needIdent = false;
						if (!renames.Contains(prevToken))
							renames.Add(prevToken, varPrefix + prevToken);
					}

					sb.Append(prevTextBefore);

					// A semicolon ends the statement, so the next statement is checked again for
					// an assignment.
					if (prevToken == ";")
					{
						sb.Append(";");
						needIdent = true;
					}
					else if (combineTwo)
					{
						// A statement that starts without an assignment is prefixed with
						// "resultName := ", so "a+b" becomes "res := a+b".
						if (needIdent && resultName != null)
							sb.Append(resultName + " := ");

						if (!usedPrev && renames.Contains(prevToken))
							sb.Append(renames[prevToken].ToString());
						else
							sb.Append(prevToken);
						needIdent = false;
					}

					// An identifier right after "." is a member name and is not renamed.
					usedPrev = prevToken == ".";
					prevToken = token;
					prevTextBefore = textBeforeThis;

					if (token != "[")
						combineTwo = true;
				}
			}

			// Flushes the last held token by the same rules.
			sb.Append(prevTextBefore);

			if (needIdent && resultName != null)
				sb.Append(resultName + " := ");

			if (!usedPrev && renames.Contains(prevToken))
				sb.Append(renames[prevToken].ToString());
			else
				sb.Append(prevToken);

			// Ensures the final statement ends with a semicolon.
			if (prevToken != ";")
				sb.Append(";");

			// Copies any text after the last token, then ends with CRLF.
			string rest = script.Substring(charPos, script.Length - charPos);
			sb.Append(rest);

			if (!rest.EndsWith("\r\n"))
				sb.Append("\r\n");
		}

		/// <summary>
		/// Returns null when the script is acceptable, or else a message; for example, two outputs
		/// with oneResOnly set give the exact-count message.
		/// </summary>
		public static string CheckUserScript(Parser parser, string script, bool oneResOnly, bool allowInputs)
		{
			if (parser == null)
				throw new ArgumentNullException("parser");
			if (script == null)
				throw new ArgumentNullException("script");

			Formula fml;
			try
			{
				fml = parser.ParseFormula(script);
			}
			catch (ParseException exc)
			{
				return exc.Message;
			}

			if (oneResOnly && fml.Outputs != 1)
				return "There must be exactly one result, but " + fml.Outputs + " are returned.";
			if (!allowInputs && fml.GetArguments().Length > 0)
				return "Input functions may not be used here, including 'expression' and 'parameter'.";

			return null;
		}
	}
}
