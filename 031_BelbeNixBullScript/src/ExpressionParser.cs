using System;
using System.Collections;

namespace BelbeNix.BullScript
{
	/// <summary>
	/// This class puts tokens together to make expressions.
	/// It acts as a bottom-up parser.
	/// </summary>
	internal class ExpressionParser
	{
		/// <summary>
		/// Parses an expression.
		/// </summary>
		/// <param name="expr">The string to parse.</param>
		/// <returns>A tree of Expressions.</returns>
		internal static Expression ParseExpression(Parser parser, string expr)
		{
			// The whole token list is parsed. The recursive overload only ever sees sub-ranges of
			// it.
			Tokenizer.ParseTokenResult[] tokens = Tokenizer.Tokenize(expr);
			return Parse(parser, tokens, 0, tokens.Length);
		}

		/// <summary>
		/// Parses a list of tokens into a tree of expression objects.
		/// </summary>
		/// <param name="tokens">The list of tokens.</param>
		/// <param name="start">The index of the first token to look at.</param>
		/// <param name="end">The index of the last token to look at.</param>
		/// <returns>A tree of Expressions terminated with a Top-Level Expression.</returns>
		public static TopLevelExpression Parse(Parser parser, Tokenizer.ParseTokenResult[] tokens, int start, int end)
		{
			// Only the root is wrapped in a TopLevelExpression. Recursive calls go to the private
			// overload.
			return new TopLevelExpression(ParseExpression(parser, tokens, start, end));
		}

		/// <summary>
		/// Parses a list of tokens into a tree of expression objects.
		/// </summary>
		/// <param name="tokens">The list of tokens.</param>
		/// <param name="start">The index of the first token to look at.</param>
		/// <param name="end">The index of the last token to look at.</param>
		/// <returns>An expression object representing the whole tree of expressions.</returns>
		/// <remarks>
		/// The algorithm is rather simple: First check if there are enclosing brackets; if so
		/// evaluate the expression enclosed first and if it is the whole expression, return the
		/// value of that evaluation. Count the number of brackets; if it is nonzero, remove tokens
		/// from the list until the brackets are correct; if there was a token removed and of lowest
		/// precedence, parse what was removed now.
		/// Check out all the tokens; find the lowest precedence operator. One with no lower precedence
		/// will remain. If we destroyed some brackets before, parse the operators on one side of
		/// the operator first, making sure that the brackets are balanced on that side of the
		/// operator. In this way the brackets that we destroyed are recreated. Then evaluate the
		/// operator's side(s).
		/// </remarks>
		private static Expression ParseExpression(Parser parser, Tokenizer.ParseTokenResult[] tokens, int start, int end)
		{
			// first check if there is nothing in this expression
			if (tokens.Length == 0)
			{
				throw new ParseException(ParseException.ErrorType.ExpressionExpected, "No expression found");
			}

			if (start >= end)
			{
				// The range can begin past the last token, e.g. the empty right side of "1+". The
				// error then points at the last token.
				if (start >= tokens.Length) start = tokens.Length - 1;
				throw new ParseException(ParseException.ErrorType.ExpressionExpected, "Expression expected", tokens[start].Position, tokens[start].Position);
			}

			// these flags indicate the context for minus-operator parsing
			bool canPreceed = false;
			// canPreceed means the previous token can end an operand, so a following operator is
			// binary. inFunction means the previous token was a name or ')', so a following '('
			// opens a call.
			bool inFunction = false;

			int parensLevel = 0;
			// Holds the index of the first '(' seen. That index is reported when an opening
			// bracket is left unmatched.
			int minusPos = -1;
			int lowestPrecedencePos = -1;
			bool lowestPrecedenceIsBinary = false;

			// first we check if there are surrounding brackets
			int minParensLevel = -1;

			// get the lowest parentheses level 1..n so we know how many surrounding brackets we have
			for (int i = start; i != end; i++)
			{
				// This finds the lowest depth of any non-bracket token. For "((a))" it is 2, so
				// two pairs are stripped. For "(a)+(b)" the '+' sits at depth 0, so nothing is
				// stripped.
				if (minParensLevel == -1 && tokens[i].Token != "(")
				{
					minParensLevel = parensLevel;
				}
				else if (tokens[i].Token != ")" && parensLevel < minParensLevel)
				{
					minParensLevel = parensLevel;
				}

				if (tokens[i].Token == "(") parensLevel++;
				if (tokens[i].Token == ")") parensLevel--;
			}

			// The depth is reset for the operator scan. Stripping only ever removes pairs proven
			// to enclose the whole range.
			parensLevel = 0;

			// now remove them
			while (minParensLevel > 0 && tokens[start].Token == "(" && tokens[end-1].Token == ")")
			{
				// The lowest paren written to remove is the leftmost bracket
				if (minusPos == -1)
				{
					minusPos = start;
				}
				start++; end--; minParensLevel--;
			}

			// this method can be called recursively, so we check this
			if (end == start)
			{
				if (start >= tokens.Length) start = tokens.Length - 1;
				throw new ParseException(ParseException.ErrorType.ExpressionExpected, "Expression expected", tokens[start].Position, tokens[start].Position);
			}

			Expression result;
			
			if ((end - start) == 1)
			{
				// trivial case with one value
				result = ParseAtom(parser, tokens[start].Token, tokens[start].Position);
			}
			else
			{
				// iterate through the list of tokens to analyze the operators
				for (int i = start; i != end; i++)
				{
					if (tokens[i].Token == "(")
					{
						if (inFunction && parensLevel == 0 && lowestPrecedencePos == -1)
						{
							lowestPrecedencePos = i;
							lowestPrecedenceIsBinary = false;
						}
						parensLevel++;

						if (minusPos == -1) minusPos = i;

						canPreceed = false;
						inFunction = false;
					}
					else if (tokens[i].Token == ")")
					{
						parensLevel--;

						if (parensLevel < 0) throw new ParseException(ParseException.ErrorType.ClosingBracketNotMatched, "Closing bracket not matched", tokens[i].Position, tokens[i].Position + 1);

						canPreceed = true;
						inFunction = true;
					}
					else if (parensLevel == 0 && canPreceed && GetBinaryOperatorPrecedence(tokens[i].Token) != -1)
					{
						// we're not within brackets;
						// context is correct for a binary operator parse
						// get the least precedent operator
						if (lowestPrecedencePos == -1 || GetBinaryOperatorPrecedence(tokens[i].Token) >= GetBinaryOperatorPrecedence(tokens[lowestPrecedencePos].Token))
						{
							// Using ">=" means a later operator of equal precedence wins, so the
							// split falls at the rightmost one. "a-b-c" parses as (a-b)-c, and
							// 2^3^2 parses as (2^3)^2, which is 64.
							lowestPrecedencePos = i;
							lowestPrecedenceIsBinary = true;
						}
						inFunction = false;
						canPreceed = false;
					}
					else if (tokens[i].Token[0] == '_' || Char.IsLetter(tokens[i].Token[0]))
					{
						// A name token, so a following '(' starts a function call.
						inFunction = true;
						canPreceed = true;
					}
					else if (tokens[i].Token == "-" || tokens[i].Token == "+" || tokens[i].Token.ToLower() == "not")
					{
						// this can be either an operator or not
						inFunction = false;
						// After a sign or "not" an operand is expected. A '-' reaching this branch
						// is therefore unary. In "-a*b" the '*' is the split point, so the
						// negation applies to "a" alone.
						canPreceed = false;
					}
					else
					{
						// Numbers and strings end an operand.
						inFunction = false;
						canPreceed = true;
					}
				}

				// now check our bracketing is okay
				if (parensLevel > 0) throw new ParseException(ParseException.ErrorType.OpeningBracketNotMatched, "Opening bracket not matched", tokens[minusPos].Position, tokens[minusPos].Position + 1);

				// this next part creates an Expression instead of atom
				if (lowestPrecedenceIsBinary)
				{
					// this next part splits the remaining parts,
					// either side of the found lowest precedence
					// operator, into parts that are ready to parse
					int leftStart = start;
					// The operator token itself belongs to neither side.
					int leftEnd = end;
					int rightStart = start;
					int rightEnd = end;
					leftEnd = lowestPrecedencePos;
					rightStart = lowestPrecedencePos + 1;

					// handle the special case of security(security-id)
					// for backwards compatibility
					if (leftEnd - leftStart == 1 && String.Compare(tokens[leftStart].Token, "security", true) == 0)
					{
						// "security.field" is accepted only when the left side is the single token
						// "security" and the right side is one token.
						if (tokens[lowestPrecedencePos].Token == "." && rightEnd - rightStart == 1)
						{
							// we're okay
							try
							{
								// An unrecognised field makes the constructor throw, and that is
								// reported as an illegal right side of the dot.
								result = new SecurityExpression(tokens[rightStart].Token.ToLower());
							}
							catch (Exception)
							{
								throw new ParseException(ParseException.ErrorType.IllegalRightOfDot,
									"The Security field " + tokens[rightStart].Token + " was not recognised.",
									tokens[rightStart].Position, tokens[rightEnd - 1].Position);
							}
						}
						else
						{
							throw new ParseException(ParseException.ErrorType.IllegalRightOfDot,
								"The Security keyword must be followed by a . and a field.",
								tokens[lowestPrecedencePos].Position, tokens[rightEnd - 1].Position);
						}
					}
					else
					{
						Expression leftExpression = ParseExpression(parser, tokens, leftStart, leftEnd);

						// A dot selects a variable of another formula, so no expression is built
						// for the right side.
						if (tokens[lowestPrecedencePos].Token == ".")
						{
							if (rightEnd - rightStart != 1)
							{
								throw new ParseException(ParseException.ErrorType.IllegalRightOfDot, "There must be a variable name to the right of a dot", tokens[lowestPrecedencePos].Position, tokens[lowestPrecedencePos].Position + 1);
							}

							if (!(leftExpression is FunctionCallExpression))
							{
								throw new ParseException(ParseException.ErrorType.IllegalLeftOfDot, "To the left of a dot must be a formula", tokens[lowestPrecedencePos].Position, tokens[lowestPrecedencePos].Position + 1);
							}

							IFunction function = ((FunctionCallExpression) leftExpression).Function;

							if (!(function is FormulaFunction))
							{
								throw new ParseException(ParseException.ErrorType.IllegalLeftOfDot, "To the left of a dot must be a formula", tokens[lowestPrecedencePos].Position, tokens[lowestPrecedencePos].Position + 1);
							}

							// The formula is looked up again by name, because the call expression
							// only carries its result.
							Formula formula = parser[((FormulaFunction) function).Name];

							if (formula == null)
								throw new ParseException(ParseException.ErrorType.UnknownFormula, "Unknown Formula: " + ((FormulaFunction) function).Name);

							if (!formula.HasVariable(tokens[rightStart].Token))
							{
								throw new ParseException(ParseException.ErrorType.VariableNotFoundInFormula, "There is no variable '" + tokens[rightStart].Token + "' in the formula '" + ((FormulaFunction) function).Name + "'", tokens[leftStart].Position, tokens[rightStart].Position + tokens[rightStart].Token.Length);
							}
							else
							{
								// The result is the variable's own expression, not a call.
								result = formula.GetVariableExpression(tokens[rightStart].Token);
							}
						}
						else
						{
							Expression rightExpression = ParseExpression(parser, tokens, rightStart, rightEnd);

							// Lower-cased so that "AND" and "Or" match.
							switch (tokens[lowestPrecedencePos].Token.ToLower())
							{
								case "^":
									result = new PowExpression(leftExpression, rightExpression);
									break;
								case "/":
									result = new DivideExpression(leftExpression, rightExpression);
									break;
								case "*":
									result = new MultiplyExpression(leftExpression, rightExpression);
									break;
								case "+":
									result = new AddExpression(leftExpression, rightExpression);
									break;
								case "-":
									result = new SubtractExpression(leftExpression, rightExpression);
									break;
								case ">":
									result = new GreaterThanExpression(leftExpression, rightExpression);
									break;
								case "<":
									result = new LessThanExpression(leftExpression, rightExpression);
									break;
								case ">=":
									result = new GreaterThanOrEqualToExpression(leftExpression, rightExpression);
									break;
								case "<=":
									result = new LessThanOrEqualToExpression(leftExpression, rightExpression);
									break;
								case "!=":
									result = new NotEqualToExpression(leftExpression, rightExpression);
									break;
								case "<>":
									result = new NotEqualToExpression(leftExpression, rightExpression);
									break;
								case "=":
									result = new EqualToExpression(leftExpression, rightExpression);
									break;
								case "and":
									result = new AndExpression(leftExpression, rightExpression);
									break;
								case "or":
									result = new OrExpression(leftExpression, rightExpression);
									break;
								default:
									// This is reachable only if the precedence table lists an
									// operator that this switch lacks. "." never gets here because
									// it is handled above.
									throw new ParseException(ParseException.ErrorType.UnknownOperator, "Internal Parse Error", -1, -1, null, null);
							}
						}
					}
				}
				else if (tokens[start].Token == "-")
				{
					// this case is a negate operator
					result = new NegateExpression(ParseExpression(parser, tokens, start + 1, end));
				}
				else if (tokens[start].Token == "+")
				{
					// this case is a unary plus operator - pointless but allowed
					result = new IdentityExpression(ParseExpression(parser, tokens, start + 1, end));
				}
				else if (tokens[start].Token.ToLower() == "not")
				{
					// not operator - also pointless
					result = new NotExpression(ParseExpression(parser, tokens, start + 1, end));
				}
				else if (lowestPrecedencePos != -1 && tokens[lowestPrecedencePos].Token == "(")
				{
					// this is a function; we must check that it is one
					// differentiate from brackets

					// check correct function syntax
					if (start != lowestPrecedencePos - 1 || tokens[end - 1].Token != ")")
					{
						// The name must be the one token directly before '(' and the range must
						// end with ')'. For example, "f(1) 2" is rejected.
						throw new ParseException(ParseException.ErrorType.InvalidFunctionCallSyntax, "Invalid function call syntax", tokens[start].Position, tokens[lowestPrecedencePos].Position);
					}

					// build the string in case we need to save this function call for future use
					System.Text.StringBuilder fnExpressionString = new System.Text.StringBuilder();
					// Tokens are joined without spaces, so "f(a, b)" and "f(a,b)" share one
					// registry entry.
					for (int i = start; i != end; i++) fnExpressionString.Append(tokens[i].Token);
					string fnExpression = fnExpressionString.ToString();

					// check if the function is registered for reuse
					object reuseResult = parser.GetRegisteredFunctionCall(fnExpression);

					if (reuseResult != null)
					{
						((FunctionCallExpression) reuseResult).CacheResults = true;
						// Every identical call text returns the same expression object, and
						// caching is turned on once that object is shared.
						result = (Expression) reuseResult;
					}
					else
					{
						// Compared case-insensitively. Its first argument chooses how the
						// remaining arguments are parsed.
						bool isExtFml = string.Compare(tokens[start].Token, "extfml", true) == 0;
						Expression[] parameters = ParseFunctionParameterList(parser, tokens, lowestPrecedencePos, end, isExtFml);

						if (tokens[start].Token.ToLower() == "formula" || tokens[start].Token.ToLower() == "fml")
						{
							// this is a reference to an external formula

							// check that the first parameter is a string - this is the name of the formula and must be static
							if (parameters.Length < 1)
							{
								throw new ParseException(ParseException.ErrorType.IncorrectNumberofArguments, "The 'formula' function must be provided at least 1 argument");
							}

							try
							{
								int offset = 0;
								// The first argument must evaluate statically to a string. It may
								// end in a 1-based "[n]" suffix, e.g. "Trend[2]" gives the name
								// "Trend" and offset 1.
								string formulaName = (string)parameters[0].StaticEvaluate();

								if (formulaName.EndsWith("]"))
								{
									try
									{
										System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("^(.*)\\[(\\d+)\\]$");
										System.Text.RegularExpressions.Match match = regex.Match(formulaName);

										if (match != System.Text.RegularExpressions.Match.Empty && match.Groups.Count == 3)
										{
											// The name is replaced before the index is parsed. An
											// index too large for int therefore leaves the
											// stripped name with offset 0.
											formulaName = match.Groups[1].ToString();
											offset = int.Parse(match.Groups[2].ToString()) - 1;
										}
									}
									catch (Exception)
									{
									}
								}

								Formula sourceFormula = parser[formulaName];

								if (sourceFormula == null)
								{
									throw new ParseException(ParseException.ErrorType.UnknownFormula, "The formula '" + formulaName + "' was not found");
								}

								IFunction formulaRef = new FormulaFunction(formulaName, sourceFormula.ResultExpression(offset));
								// The dependency is recorded only after the formula has been
								// found.
								parser.CurrentFormula.MakeDependentOn(sourceFormula);

								// The name argument is dropped, and the remaining arguments go to
								// the formula.
								Expression[] fmlArgs = new Expression[parameters.Length - 1];

								for (int i = 0; i != fmlArgs.Length; i++) fmlArgs[i] = parameters[i+1];

								result = new FunctionCallExpression(formulaRef, fmlArgs);
							}
							catch (ParseException pe)
							{
								// Rethrown so that the generic handler below does not turn an
								// unknown-formula error into a non-static one.
								throw pe;
							}
							catch (Exception)
							{
								// A non-string name, a null name or a non-static first argument
								// all end up here.
								throw new ParseException(ParseException.ErrorType.NonStaticArgument, "Argument 1 to the 'formula' function must be a constant string");
							}
						}
						else
						{
							// find the function
							IFunction function = FunctionUtils.GetFunction(tokens[start].Token, parser);

							// try to find it as a formula
							if (function == null)
							{
								// Built-in functions take precedence over formulas of the same
								// name.
								Formula sourceFormula = parser[tokens[start].Token];
								
								if (sourceFormula != null)
								{
									function = new FormulaFunction(tokens[start].Token, sourceFormula.ResultExpression());
									parser.CurrentFormula.MakeDependentOn(sourceFormula);
								}
							}

							if (function == null)
							{
								throw new ParseException(ParseException.ErrorType.UnknownFormula, "Function '" + tokens[start].Token + "' not found", tokens[start].Position, tokens[start].Position + tokens[start].Token.Length, new String[] {tokens[start].Token}, null);
							}

							if (parameters.Length < function.MinArguments || parameters.Length > function.MaxArguments)
							{
								string argCountErrorMsg = (function.MinArguments == function.MaxArguments) ? function.MinArguments + " expected" : "between " + function.MinArguments + " and " + function.MaxArguments + " expected";
								throw new ParseException(ParseException.ErrorType.IncorrectNumberofArguments, parameters.Length + " arguments passed to " + tokens[start].Token + ", " + argCountErrorMsg, tokens[start].Position, tokens[end - 1].Position + 1);
							}

							// check each parameter whether it needs to evalutable statically
							for (int j = 0; j != parameters.Length; j++)
							{
								// Static arguments are evaluated at parse time. Any
								// NonStaticExpressionException other than ConstCastException is
								// reported as an error.
								if (function.GetArgumentType(j) == ArgumentType.StaticArg)
								{
									try
									{
										object result2 = parameters[j].StaticEvaluate();
										function.StaticallyValidateArgument(j, parameters[j]);
									}
									catch (NonStaticExpressionException nse)
									{
										// const cast exceptions are allowed
										if (!(nse is ConstCastException))
										{
											throw new ParseException(ParseException.ErrorType.NonStaticArgument, "Argument " + (j + 1) + " to function '" + tokens[start].Token + "' must be a constant integer", tokens[start].Position, tokens[end - 1].Position + 1);
										}
									}
								}
							}

							FunctionCallExpression functionCall = new FunctionCallExpression(function, parameters);

							// try to work out whether we can replace the parsed function with a value
							Expression constantExpression = null;
							// A call with no user arguments whose static evaluation gives an int,
							// double, string or null is replaced by a literal. Any other value
							// type stays a run-time call.
							try
							{
								UserArgument[] userArgs = functionCall.GetUserArguments();
								// Only NonStaticExpressionException is swallowed. Any other
								// exception from static evaluation propagates out of parsing.
								object staticValue = functionCall.StaticEvaluate();

								if (userArgs == null || userArgs.Length == 0)
								{
									// yes, we can - the return value is a const value
									if (staticValue is int)
									{
										constantExpression = new IntExpression((int) staticValue);
									}
									else if (staticValue is double)
									{
										constantExpression = new DoubleExpression((double) staticValue);
									}
									else if (staticValue is string)
									{
										constantExpression = new StringExpression((string) staticValue);
									}
									else if (staticValue == null)
									{
										constantExpression = new NullExpression();
									}
								}
							}
							catch (NonStaticExpressionException)
							{
							}

							if (constantExpression != null)
							{
								result = constantExpression;
							}
							else
							{
								// no, run-time evaluation is required

								UserArgument[] uargs = functionCall.GetUserArguments();
								if (uargs == null || uargs.Length == 0)
								{
									// Calls are registered for reuse only when they have no user
									// arguments, no new data can change them, and they are not
									// ExtFml.
									DataRequirements dd = functionCall.DataRequired(new System.Collections.Hashtable());

									// only store result for reuse if there will never be new data.
									if (!dd.newHistoricalDataCanChange && !dd.newFutureDataCanChange && !isExtFml)
									{
										parser.RegisterFunctionCall(fnExpression, functionCall);
									}
								}

								result = functionCall;
							}
						}
					}
				}
				else
				{
					// For example "a b", which is two operands with no operator between them.
					throw new ParseException(ParseException.ErrorType.OperatorExpected, "Operator expected; none found", tokens[start].Position, tokens[end - 1].Position);
				}
			}

			return result;
		}

		/// <summary>
		/// Parse the list of parameters that make up a function.
		/// </summary>
		/// <param name="tokens">All the tokens in the expression to be parsed</param>
		/// <param name="start">The token that contains the opening parenthesis</param>
		/// <param name="end">The token that contains the closing parenthesis</param>
		/// <returns>An array of Expressions that make up the arguments</returns>
		private static Expression[] ParseFunctionParameterList(Parser parser, Tokenizer.ParseTokenResult[] tokens, int start, int end, bool isExtFml)
		{
			// start is the index of '(' and end is one past the matching ')'. "()" yields an empty
			// array.
			if (end - start < 2 || tokens[start].Token != "(" || tokens[end-1].Token != ")")
			{
				throw new ParseException(ParseException.ErrorType.InvalidFunctionCallSyntax, "Function call list in invalid format", tokens[start].Position, tokens[end - 1].Position + tokens[end - 1].Token.Length);
			}

			if (end-start == 2)
			{
				return new Expression[0];
			}

			// The final ')' at end-1 acts as the separator after the last argument.
			start++;

			ArrayList result = new ArrayList();
			int parenLevel = 0;

			int lasti = start;

			MSX.MsxFunction msxFn = null;

			// search for commas at this level
			for (int i = start; i != end; i++)
			{
				if (tokens[i].Token == "(")
				{
					parenLevel++;
				}
				else if (tokens[i].Token == ")" && i < end-1)
				{
					// since we did not get parsed yet there could be unmatched ')'s at the end
					parenLevel--;
					if (parenLevel < 0)
					{
						// tokens[i+1] exists because i < end-1 in this branch.
						throw new ParseException(ParseException.ErrorType.OperatorExpected, "Unexpected '" + tokens[i+1].Token + "' was found where an operator was expected", tokens[i+1].Position, tokens[i+1].EndToken);
					}
				}
				else if ((parenLevel == 0 && tokens[i].Token == ",") || i == end - 1)
				{
					// found a parameter seperator
					int startParse = lasti;
					// Splits at depth-0 commas or at the final ')'. An empty argument such as in
					// "f(1,)" makes the recursive parse throw ExpressionExpected.
					int endParse = i;
					Expression parsedExpression;
					if (msxFn == null) {
						parsedExpression = ParseExpression(parser, tokens, startParse, endParse);
						if (isExtFml) {
							// For ExtFml the first argument must be a string literal naming the
							// external function. Each later argument is parsed according to that
							// function's declared type.
							if (!(parsedExpression is StringExpression)) throw new ParseException(ParseException.ErrorType.IllegalFunctionArgs, "First argument to ExtFml must be a DLL and function name.", startParse, endParse);
							string name = (string)((StringExpression)parsedExpression).StaticEvaluate();
							try {
								msxFn = MSX.MsxFunction.LoadFunction(name);
							} catch (Exception e) {
								throw new ParseException(ParseException.ErrorType.IllegalFunctionArgs, e.Message, startParse, endParse);
							}
							if (msxFn== null) throw new ParseException(ParseException.ErrorType.IllegalFunctionArgs, name + " external function could not be found.", startParse, endParse);
						}
					} else {
						// result.Count includes the name, so the current argument's declaration is
						// Arguments[result.Count-1]. With 2 declared arguments, a third one throws
						// here.
						if (msxFn.Arguments.Length < result.Count) throw new ParseException(ParseException.ErrorType.IncorrectNumberofArguments, "Too many arguments", start, end);
						MSX.MsxArgument ma = msxFn.Arguments[result.Count-1];
						if (ma.ArgType == MSX.MsxArgType.Enum) {
							if (endParse - startParse != 1) throw new ParseException(ParseException.ErrorType.IllegalFunctionArgs, "Expected one of " + ma.EnumList(), startParse, endParse);
							// An enum argument keeps its raw token text and is not parsed, so its
							// names need not be known identifiers.
							parsedExpression = new StringExpression(tokens[startParse].Token);
						} else {
							parsedExpression = ParseExpression(parser, tokens, startParse, endParse);
						}
					}
					result.Add(parsedExpression);
					lasti = i + 1;
				}
			}
			// After the name, ExtFml needs exactly as many arguments as were declared.
			if (msxFn != null && result.Count-1 < msxFn.Arguments.Length) throw new ParseException(ParseException.ErrorType.IncorrectNumberofArguments, "Not enough arguments", start, end);
			return (Expression[]) result.ToArray(typeof(Expression));
		}

		/// <summary>
		/// Using a string representing a binary operator, this function returns the relative precedence rating of that
		/// operator. -1 means no precedence; 0 means the highest precedence (brackets).
		/// </summary>
		/// <param name="op">The operator to look at.</param>
		/// <returns>The operator's precedence.</returns>
		private static int GetBinaryOperatorPrecedence(string op)
		{
			// A larger number binds more loosely and is chosen first as the split point. "(" never
			// reaches the binary branch, so "." is the tightest binary operator.
			switch (op.ToLower())
			{
				case "(":
					return 0;
				case ".":
					return 1;
				case "^":
					return 2;
				case "/":
				case "*":
					return 3;
				case "+":
				case "-":
					return 4;
				case ">":
				case "<":
				case ">=":
				case "<=":
				case "!=":
				case "<>":
				case "=":
					return 5;
				case "and":
					return 6;
				case "or":
					return 7;
				default:
					return -1;
			}
		}

		/// <summary>
		/// Using a token, make an expression out of it.
		/// </summary>
		/// <param name="token">The token.</param>
		/// <param name="position">The position of the token</param>
		/// <returns>The terminal expression represented by the token.</returns>
		private static Expression ParseAtom(Parser parser, string token, int position)
		{
			// Checked in this order: number, string, bar fields, enum names, built-in function,
			// formula, variable of the current formula, trade-sim keyword.
			string origToken = token;
			token = token.ToLower();
			// Int is tried first, so "5" gives an int and "5.0" a double. "3000000000" overflows
			// int and becomes a double. The invariant culture means '.' is always the decimal
			// point.
			if (Char.IsDigit(token[0]) || token[0] == '.')
			{
				try
				{
					// try as int
					return new IntExpression(int.Parse(token, System.Globalization.NumberFormatInfo.InvariantInfo));
				}
				catch (Exception)
				{
					// try as 64-bit float
					try
					{
						return new DoubleExpression(double.Parse(token, System.Globalization.NumberFormatInfo.InvariantInfo));
					}
					catch (Exception)
					{
						throw new ParseException(ParseException.ErrorType.NumberIncorrectlyFormatted, "Number was not in the correct format", position, position + token.Length);
					}
				}
			}
			else if (token[0] == '"')
			{
				// The original case is restored so that string contents are kept exactly as
				// written.
				token = origToken;
				if (token[token.Length-1] != '"')
				{
					throw new ParseException(ParseException.ErrorType.StringNotTerminated, "End of string not found", position, position + token.Length);
				}
				// Only the surrounding quotes are removed.
				return new StringExpression(token.Substring(1, token.Length - 2));
			}
			else if (token == "o" || token == "open")
			{
				// These short names are matched before any variable lookup, so variables called o,
				// h, l, c, v or oi can never be referenced.
				return new OpenExpression();
			}
			else if (token == "h" || token == "high")
			{
				return new HighExpression();
			}
			else if (token == "l" || token == "low")
			{
				return new LowExpression();
			}
			else if (token == "c" || token == "close")
			{
				return new CloseExpression();
			}
			else if (token == "v" || token == "volume")
			{
				return new VolumeExpression();
			}
			else if (token == "value")
			{
				return new ValueExpression();
			}
			else if (token == "trades")
			{
				return new TradesExpression();
			}
			else if (token == "oi" || token == "openinterest")
			{
				return new OpenInterestExpression();
			}
			else if (MovingAveEnumExpression.Member(token))
			{
				return new MovingAveEnumExpression(token);
			}
			else if (ROCEnumExpression.Member(token))
			{
				return new ROCEnumExpression(token);
			}
			else
			{
				// we have to check whether it might reference a function, a formula, a variable, or none of the above.
				IFunction function = FunctionUtils.GetFunction(token, parser);

				// and a function that refers to a formula
				if (function == null)
				{
					Formula sourceFormula = parser[token];

					if (sourceFormula != null)
					{
						function = new FormulaFunction(token, sourceFormula.ResultExpression());
						parser.CurrentFormula.MakeDependentOn(sourceFormula);
					}
				}

				if (function != null)
				{
					// A function can be used without parentheses only if it accepts zero
					// arguments.
					if (function.MinArguments != 0)
					{
						throw new ParseException(ParseException.ErrorType.IncorrectNumberofArguments, token + " must be given some parameters", position, position + token.Length);
					}

					// call a function without parameters
					return new FunctionCallExpression(function, new Expression[] {});
				}
				else if (parser.CurrentFormula.HasVariable(token))
				{
					// until we find otherwise, assume that it is a variable
					return parser.CurrentFormula.GetVariableExpression(token);
				}
				else
				{
					// next, check if it's an operator that's being used as an atom
					if (Parser.IsOperator(token))
					{
						throw new ParseException(ParseException.ErrorType.UnrecognizedSymbol, "The operator '" + token + "' was found where a value was expected", position, position + token.Length);
					}
					// it can't be an operator; report an error
					if (token[0] == '}')
					{
						throw new ParseException(ParseException.ErrorType.UnrecognizedSymbol, "End of comment found with no matching start-of-comment", position, position + token.Length);
					}
					// ',' and '(' are excluded here and fall through to the unrecognised-symbol
					// error below.
					if (!Char.IsLetterOrDigit(token[0]) && token[0] != '_' && token[0] != ',' && token[0] != '(')
					{
						throw new ParseException(ParseException.ErrorType.UnrecognizedSymbol, "Illegal characters found: '" + token + "'", position, position + token.Length);
					}
				}

				// not sure what this could be; perhaps beyond the scope of the parser
				if (Parser.IsTradeSimKeyword(token))
				{
					// dynamic expression
					return new TradeSimExpression(token);
				}
				else
				{
					// The symbol is passed as Required so that callers know which name was
					// missing.
					throw new ParseException(ParseException.ErrorType.UnrecognizedSymbol, "Unrecognized symbol: " + token, position, position + token.Length, new String[] {token}, null);
				}
			}
		}
	}
}
