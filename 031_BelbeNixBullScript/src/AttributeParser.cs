/*
 * Reads assignments of the form name = value; from the tokens strictly between begin and end into
 * a dictionary, using a four-state machine. Names are lowercased and may span several tokens, and
 * a value token that both starts and ends with a quote loses its quotes. Further value tokens
 * before the semicolon are appended.
 */
using System;
using System.Collections.Specialized;

namespace BelbeNix.BullScript {
	public class AttributeParser {
		public static void ParseAttributes(Tokenizer.ParseTokenResult[] tokens, int begin, int end, StringDictionary attributes) {
			State state = State.ExpectVariable;
			string variable = "";
			int curToken = begin + 1;
			while (curToken != end) {
				switch (state) {
					case State.ExpectVariable:
						variable = tokens[curToken].Token.ToLower();
						state = State.ExpectEquals;
						break;

					case State.ExpectEquals:
						if (tokens[curToken].Token != "=") {
							variable += " " + tokens[curToken].Token;
							break;
						}
						state = State.ExpectValue;
						break;

					case State.ExpectValue:
						string value = tokens[curToken].Token;
						if (value[0] == '"'  &&  value[value.Length - 1] == '"'  &&  value.Length > 1) {
							value = value.Substring(1, value.Length - 2);
						}
						attributes[variable] = value;
						state = State.ExpectSemicolon;
						break;

					case State.ExpectSemicolon:
						// An '=' after a value means the previous attribute was never closed, so
						// it raises a parse error.
						if (tokens[curToken].Token == "=") {
							throw new ParseException(ParseException.ErrorType.StringNotTerminated,
								"Unexpected '='. The previous attribute must be closed with a ';' to assign a new attribute, or the attribute value must be surrounded with '\"' to include an '=' in the value", 
								tokens[curToken].Position, tokens[curToken].EndToken);
						}
						if (tokens[curToken].Token != ";") {
							// Spacing is rebuilt from token positions: if the previous token ends
							// at 10 and this one starts at 12, two spaces are added before it.
							for (int j = tokens[curToken - 1].EndToken; j != tokens[curToken].Position; ++j) {
								attributes[variable] += " ";
							}
							attributes[variable] += tokens[curToken].Token;
							break;
						}
						variable = "";
						state = State.ExpectVariable;
						break;
				}
				++curToken;
			}
		}

		private enum State {
			ExpectVariable,
			ExpectEquals,
			ExpectValue,
			ExpectSemicolon,
		}
	}
}
