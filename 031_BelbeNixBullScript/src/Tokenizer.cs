using System;
using System.Collections;

namespace BelbeNix.BullScript
{
	/// <summary>
	/// Splits a script into tokens: names, numbers, "strings", operators and single characters.
	/// Comments run from '{' to '}' and are left out unless asked for.
	/// </summary>
	public class Tokenizer
	{
		public struct ParseTokenResult
		{
			public string Token;
			/// <summary>
			/// Offset of the first character of the token in the script.
			/// </summary>
			public int Position;
			/// <summary>
			/// Offset just past the last character of the token.
			/// </summary>
			public int EndToken;
		}

		private static readonly string[] _twoCharOperators = { ":=", "<=", ">=", "<>", "!=", "=<", "=>", "==" };

		public static ParseTokenResult[] Tokenize(string script)
		{
			return Tokenize(script, false);
		}

		public static ParseTokenResult[] Tokenize(string script, bool includeComments)
		{
			ArrayList result = new ArrayList();
			int i = 0;

			while (i < script.Length)
			{
				char c = script[i];
				int start = i;

				if (Char.IsWhiteSpace(c))
				{
					i++;
					continue;
				}

				if (c == '{')
				{
					// An unclosed comment runs to the end of the script.
					int close = script.IndexOf('}', i + 1);
					i = close < 0 ? script.Length : close + 1;
					if (includeComments)
						result.Add(MakeToken(script, start, i));
					continue;
				}

				if (Char.IsLetter(c) || c == '_')
				{
					while (i < script.Length && (Char.IsLetterOrDigit(script[i]) || script[i] == '_'))
						i++;
				}
				else if (Char.IsDigit(c) || (c == '.' && i + 1 < script.Length && Char.IsDigit(script[i + 1])))
				{
					// A number keeps one decimal point; letters stuck to the digits stay in the
					// token ("3x"), so the parser can report it.
					bool seenDot = false;
					while (i < script.Length)
					{
						char d = script[i];
						if (d == '.' && !seenDot && i + 1 < script.Length && Char.IsDigit(script[i + 1]))
							seenDot = true;
						else if (!Char.IsLetterOrDigit(d) && d != '_')
							break;
						i++;
					}
				}
				else if (c == '"')
				{
					// An unterminated string runs to the end of the script.
					int close = script.IndexOf('"', i + 1);
					i = close < 0 ? script.Length : close + 1;
				}
				else
				{
					i++;
					if (i < script.Length)
					{
						string pair = script.Substring(start, 2);
						foreach (string op in _twoCharOperators)
						{
							if (op == pair)
							{
								i++;
								break;
							}
						}
					}
				}

				result.Add(MakeToken(script, start, i));
			}

			return (ParseTokenResult[]) result.ToArray(typeof(ParseTokenResult));
		}

		private static ParseTokenResult MakeToken(string script, int start, int end)
		{
			ParseTokenResult token;
			token.Token = script.Substring(start, end - start);
			token.Position = start;
			token.EndToken = end;
			return token;
		}
	}
}
