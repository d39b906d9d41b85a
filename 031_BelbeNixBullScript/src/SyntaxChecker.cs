/*
 * Checks the script in an editor box by parsing it, and on failure offers to rewrite it with
 * Convert and check it again, reporting each outcome in a message box. Convert walks Tokenizer
 * output and copies the text between tokens unchanged. It rewrites selected tokens: it reshapes
 * two function forms, normalizes comparison operators, drops some commas and plus signs, and
 * prefixes digit-led names. Wherever a parse succeeded, CheckScript calls RemoveFormula with the
 * parsed formula's first alias before leaving.
 */
using System;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using BelbeNix.BullScript.MSX;

namespace BelbeNix.BullScript
{
	public class SyntaxChecker
	{
		private class InputParamsComparer : IComparer
		{
			/// <summary>
			/// Orders numeric strings by value. A string that does not parse throws, which Convert
			/// catches to leave an input call unchanged. Example: "14" against "200" gives -1.
			/// </summary>
			public int Compare( Object x, Object y )  
			{
				string sX = (string)x;
				string sY = (string)y;

				double val = double.Parse( sX ) - double.Parse( sY );
				return val < 0 ? -1 : val > 0 ? 1 : 0;
			}
		}

		public static void CheckScript( Parser parser, SyntaxTextBox scriptEditor, bool wholeFormula )
		{
			CheckScript( parser, scriptEditor, wholeFormula, "");
		}

		public static void CheckScript( Parser parser, SyntaxTextBox scriptEditor, bool wholeFormula, string validationPrefix ) 
		{
			// A null prefix is treated as empty; the prefix is parsed ahead of the editor text but
			// is never written back to the editor.
			if ( validationPrefix == null )
				validationPrefix = "";

			string script = validationPrefix + scriptEditor.Text;
			// Line breaks become single CR characters before parsing.
			script = script.Replace("\r\n", "\r");

			try {
				Formula f = null;
				try {
					f = parser.ParseFormula(script);
					if ( !wholeFormula )
					{
						// For a partial script the extra user-script check runs too, and a
						// non-null message counts as an error.
						string errorMessage = ScriptBuilder.CheckUserScript( parser, script, true, false );
						if ( errorMessage != null )
						{
							// Removes the formula the parse just produced before reporting, so the
							// failed check does not leave it in the parser.
							if ( f != null && f.Aliases.Count > 0 )
								parser.RemoveFormula( f.Aliases[0] );
							throw new ApplicationException(errorMessage);
						}
					}
				} catch (ParseException pe) {
					// A formula already defined under the same name is not treated as a syntax
					// error; f stays null and the check passes.
					if ( pe.ID != ParseException.ErrorType.FormulaMultiplyDefined )
						throw pe; }

                MessageBox.Show( "The formula is a valid BullScript formula.", Preferences.AppName + " - Syntax Check Passed", MessageBoxButtons.OK, MessageBoxIcon.Asterisk );

				if ( f != null && f.Aliases.Count > 0 )
                    parser.RemoveFormula( f.Aliases[0] );
				return;
			} catch (ApplicationException exc) {
                DialogResult result = MessageBox.Show( "The following error was found in the formula:\r\n" + exc.Message + "\r\nOther errors may also be present. Would you like the\r\nsyntax checker to attempt to find and correct them?", Preferences.AppName + " - Errors found in formula", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation );
				if ( exc is ParseException ) {
					scriptEditor.Focus();
					// Puts the caret where the parse error begins.
					scriptEditor.SelectionStart = ((ParseException)exc).Begin;
				}
				// Only a Yes answer goes on to the automatic conversion.
				if ( result != DialogResult.Yes )
					return;
			}

			try {
				// Conversion runs on the editor text without the prefix and replaces the editor
				// content; a ParseException from Convert ends the check here.
				script = Convert( scriptEditor.Text );
				scriptEditor.Text = script; 
			} catch (ParseException pe) {
                MessageBox.Show( pe.Message + ".", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Hand );
				return;
			}

			try {
				script = validationPrefix + scriptEditor.Text;
				script = script.Replace("\r\n", "\r");
				// Second pass repeats the first check on the converted text; the finally block
				// removes the parsed formula whether or not the extra check fails.
				Formula converted = parser.ParseFormula( script );
				try {
					if ( !wholeFormula )
					{
						string errorMessage = ScriptBuilder.CheckUserScript( parser, script, true, false );
						if ( errorMessage != null )
							throw new ApplicationException(errorMessage);
					}
				} finally {
					if ( converted != null && converted.Aliases.Count > 0 )
						parser.RemoveFormula( converted.Aliases[0] );
				}
                MessageBox.Show("The formula has been modified and\r\nis now a valid BullScript formula.", Preferences.AppName + " - Syntax Checker Results", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			} catch (ApplicationException exc) {
                MessageBox.Show("The syntax checker has been run over the formula,\r\nbut there are still errors that must be corrected manually:\n\r" + exc.Message, Preferences.AppName + " - Syntax Checker Results", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				if ( exc is ParseException ) {
					scriptEditor.Focus();
					scriptEditor.SelectionStart = ((ParseException)exc).Begin;
				}
				return;
			}
		}

		/// <summary>
		/// Rebuilds the script token by token. Text between tokens is copied from the original, so
		/// whitespace and anything else the tokenizer leaves out survives. Any P token makes the
		/// result start with a line that defines P.
		/// </summary>
		public static string Convert( string script )
		{
			Tokenizer.ParseTokenResult[] results = Tokenizer.Tokenize( script );
			string preamble = "";
			bool betweenBrackets = false;
			StringBuilder newScript = new StringBuilder();

			for ( int i = 0; i != results.Length; i++ )
			{
				string token = results[i].Token;
				int lastPosition = 0;
				if ( i != 0 )
				{
					lastPosition = results[i-1].EndToken;
				}
				int currentTokenPosition = results[i].Position; 

				// Copies the gap between the previous token's end and this token's start.
				for ( int charPosition = lastPosition; charPosition != currentTokenPosition; charPosition++ )
				{
					newScript.Append( script[charPosition] );
				}

				// Everything from an opening square bracket up to the next closing one is copied
				// without rewriting.
				if ( ( token == "[" ) && ( betweenBrackets == false ) )
				{
					newScript.Append( token );
					betweenBrackets = true;
					continue;
				}
				else if ( betweenBrackets )
				{
					if ( token == "]" ) betweenBrackets = false;
					newScript.Append( token );
					continue;
				}

				if ( SyntaxChecker.UnsupportedFunction( token ) )
				{
					throw new ParseException( ParseException.ErrorType.UnrecognizedSymbol, "The function '" + token + "' is not supported by BullScript", results[i].Position, results[i].EndToken );
				}

				// Example: 3x is written as _3x, while a plain number such as 12 or 1.5 is left as
				// it is.
				if ( SyntaxChecker.NeedsUnderscore( token ) )
				{
					//If a token contains letter and number, attach '_' in front it.
					newScript.Append( "_" );    
				}

				// Drops a comma followed by an operator other than + or -, and, in the next check,
				// a comma that follows an operator.
				if ( ( token == "," ) && ( i + 1 != results.Length ) && ( Parser.IsOperator( results[i+1].Token ) ) && ( results[i+1].Token != "+" ) && ( results[i+1].Token != "-" ) )
				{
					continue;
				}

				if ( ( token == "," ) && ( i != 0 ) && ( Parser.IsOperator( results[i-1].Token ) ) )
				{
					continue;
				}

				// Drops a plus sign at the start of the script or right after a semicolon, and
				// each plus that directly follows another, so a ++ b becomes a + b.
				if ( ( token == "+" ) && ( !( (i != 0) && ( results[i-1].Token != ";" ) ) || ( results[i-1].Token == "+" ) ) )
				{
					continue;
				}

				if ( token.ToLower() == "fmlvar" )
				{
					// fmlvar(X, "Name") becomes formula(X).Name; the six tokens must be fmlvar, (,
					// the argument, a comma, the quoted name and ).
					if ( ( results.Length - i < 6 ) || ( results[i+1].Token != "(" ) || ( results[i+3].Token != "," ) || ( results[i+5].Token != ")" ) )
					{
						throw new ParseException( ParseException.ErrorType.IllegalFunctionArgs, "Illegal arguments to fmlvar" );
					}

					newScript.Append( "formula(" + results[i+2].Token + ")." );

					string formulaName = results[i+4].Token;

					// The name must be a quoted string with at least one character inside the
					// quotes.
					if ( ( formulaName.Length <= 2 ) || ( formulaName[0] != '"' ) || ( formulaName[formulaName.Length - 1] != '"' ) )
					{
						throw new ParseException( ParseException.ErrorType.IllegalFunctionArgs, "Illegal second argument to fmlvar" );
					}

					newScript.Append( formulaName.Substring( 1, formulaName.Length - 2 ) );

					// Skips to the closing bracket; the loop's increment moves past it, and the
					// next gap copy starts from its end.
					i += 5;
				}
				else if ( token.ToLower() == "input" )
				{
					// An input not followed by an opening bracket is copied as an ordinary name.
					if ( ( i + 1 == results.Length ) || ( results[i+1].Token != "(" ) )
					{
						newScript.Append( token );
						continue;
					}

					ArrayList args = new ArrayList();
					string currentArg = "";
					int endOfInput;

					// Collects comma-separated arguments up to the first closing bracket, joining
					// each argument's tokens without spaces, so - and 5 give -5. Nested brackets
					// are not tracked.
					for ( endOfInput = i + 2;  endOfInput < results.Length; endOfInput++ )
					{
						if ( ( results[endOfInput].Token == "," ) || ( results[endOfInput].Token == ")" ) )
						{
							args.Add( currentArg );
							currentArg = "";
							if ( results[endOfInput].Token == ")" ) break;
						}
						else
						{
							currentArg += results[endOfInput].Token;
						}
					}
					
					// Without a closing bracket, or with other than four arguments, only the word
					// input is copied and the remaining tokens go through the loop normally.
					if ( ( endOfInput == results.Length ) || ( args.Count != 4 ) )
					{
						newScript.Append( token );
						continue;
					}


					string variableName = (string)args[0];
					args.RemoveAt( 0 );
					try 
					{
						// Sorts the three numeric arguments and writes name, middle, smallest,
						// largest. Example: input(Periods, 1, 200, 14) sorts to 1, 14, 200 and
						// becomes input(Periods, 14, 1, 200).
						args.Sort( new SyntaxChecker.InputParamsComparer() );
						newScript.Append( "input(" + variableName + ", " + (string)args[1] + ", " + (string)args[0] + ", " + (string)args[2] + ")" );
						i = endOfInput;
					}
					catch( Exception )
					{
						// A non-numeric argument makes the sort throw; the call is then left for
						// the loop to copy token by token.
						newScript.Append( token );
						continue;
					}
				}
				else
				{
					if ( token.ToLower() == "p" )
					{
						// Several P tokens still give one preamble, and the P itself is copied
						// below.
						preamble = "P := expression;\n\r";
					}
					// A case-insensitive mov becomes ma; =<, => and == become <=, >= and =.
					if ( token.ToLower() == "mov" )
					{
						newScript.Append( "ma" );
					}
					else if ( token == "=<" )
					{
						newScript.Append( "<=" );
					}
					else if ( token == "=>" )
					{
						newScript.Append( ">=" );
					}
					else if ( token == "==" )
					{
						newScript.Append( "=" );
					}
					else newScript.Append( token );
				}
			}

			// Appends whatever follows the last token; with no tokens the whole script is copied.
			int lastIndex = results.Length != 0 ? results[results.Length-1].EndToken : 0;
			string lastCharacters = script.Substring( lastIndex, script.Length - lastIndex );
			newScript.Append( lastCharacters );

			return preamble + newScript.ToString();
		}

		/// <summary>
		/// True only for a token that starts with a digit and contains a letter somewhere.
		/// </summary>
		private static bool NeedsUnderscore( string token )
		{
			if ( ( token.Length == 0 ) || ( !Char.IsDigit( token[0] ) ) )
			{
				return false;
			}
			else
			{
				foreach ( char c in token )
				{
					if ( Char.IsLetter( c ) )
					{
						return true;
					}
				}
				return false;
			}
		}

		private static bool UnsupportedFunction( string token )
		{
			string lowerCaseToken = token.ToLower();
			return false;
		}
	}
}
