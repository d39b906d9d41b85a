/*
 * Holds one parsed script as an ordered list of statements, each either a named variable
 * assignment or an unnamed output expression, with a per-statement dictionary of plot attributes.
 * The parser adds statements through AddAssignment or AddExpression, which append them via
 * NewStatement. Output counts, plot kinds, argument lists and data requirements are all found by
 * walking that list and numbering only the unnamed statements. Evaluate maps the caller's
 * arguments onto the formula's user arguments by ID, prepares a result list per statement in the
 * cache, then fills an outputs-by-items grid bar by bar. Needs and NeededBy record links between
 * formulas, added in pairs by MakeDependentOn.
 */
namespace BelbeNix.BullScript 
{
	using System;
	using System.Collections;
	using System.Collections.Specialized;
    using System.Windows.Forms;

	public class Formula 
	{
		/// <summary>
		/// Last argument list stored by GetArguments; GetArgumentCache returns it without walking
		/// the statements again.
		/// </summary>
		private UserArgument[] _userArgument = null;
		/// <summary>
		/// Returned by ReadOnly outside test mode, and as the fallback when the script file cannot
		/// be inspected.
		/// </summary>
		public bool _readOnly = true;
		private string _script = null;
		private string _description = null;
		public string Name;
		
		/// <summary>
		/// Formula-wide attributes. NewStatement copies the entries present at that moment into the
		/// new statement's plot attributes, so attributes set later do not reach statements already
		/// added.
		/// </summary>
		public StringDictionary Attributes = new StringDictionary();
		/// <summary>
		/// Formulas this one depends on, kept free of repeats by MakeDependentOn and searched in
		/// DependsOn.
		/// </summary>
		public ArrayList Needs = new ArrayList();
		/// <summary>
		/// Reverse links: formulas whose Needs list contains this one, added by MakeDependentOn on
		/// the other formula.
		/// </summary>
		public ArrayList NeededBy = new ArrayList();
		public enum ScaleMergingPolicy 
		{
			MergeWithPrice,
			MergeWithVolume,
			PercentScale,
            NewScale,
			Unspecified
		}
		public ScaleMergingPolicy MergingPolicy;
      
		public FormulaType FormulaType = FormulaType.Function;
		public StringCollection Aliases = new StringCollection();

		/// <summary>
		/// Parallel arrays: _plotAttributes[i] belongs to _statements[i], and both grow together in
		/// NewStatement.
		/// </summary>
		private Statement[] _statements = new Statement[0];
		private StringDictionary[] _plotAttributes = new StringDictionary[0];
		
		/// <summary>
		/// The name, when given, also becomes the first alias. Description is set through its
		/// property, so a null or empty description reads back as Name.
		/// </summary>
		internal Formula(string name, string script, string description, ScaleMergingPolicy mergingPolicy) 
		{
			if (name != null) Aliases.Add(name);
			Name = name;
			_script = script;
			Description = description;
			MergingPolicy = mergingPolicy;
		}

		
		/// <summary>
		/// Attaches the current user arguments to the new statement's expression, then replaces
		/// both parallel arrays with copies one entry longer. The new statement and a fresh
		/// attribute dictionary go in the last slot. Each call copies every existing entry, so
		/// adding n statements costs on the order of n squared copies.
		/// </summary>
		private void NewStatement(Statement newStatement) 
		{
			UserArgument[] args = GetArguments();
			// Arguments come from the statements already added, since the new statement is not yet
			// in _statements.
			if (args != null && args.Length != 0) newStatement.Expr.AdditionalArguments = args;

			Statement[] temp = new Statement[_statements.Length+1];
			StringDictionary[] plotAttribs = new StringDictionary[_statements.Length+1];
			for (int i=0; i!=_statements.Length; ++i) 
			{
				temp[i] = _statements[i];
				plotAttribs[i] = _plotAttributes[i];
			}
			temp[_statements.Length] = newStatement;
			// The new statement's plot attributes are a snapshot of Attributes at this point.
			plotAttribs[plotAttribs.Length-1] = new StringDictionary();
            foreach (string s in Attributes.Keys)
                plotAttribs[plotAttribs.Length - 1][s] = Attributes[s];
			_statements = temp;
			_plotAttributes = plotAttribs;
		}
		
		/// <summary>
		/// Variable names are compared case-insensitively through HasVariable, so 'X' and 'x'
		/// collide and throw. A null variable makes an output statement and skips the check.
		/// </summary>
		internal void AddAssignment(Parser parser, string variable, Tokenizer.ParseTokenResult[] tokens, int start, int end) 
		{
			if (variable != null) if (HasVariable(variable)) 
			{
				throw new ParseException(ParseException.ErrorType.MultiplyDefinedSymbol, "The variable '" + variable + "' is defined more than once");
			}

            // Flags the statement if any token in [start, end) equals 'extfml', ignoring case.
            // Evaluate computes flagged outputs even when reqCols does not request them.
            bool usesExtFml = false;
            for (int i = start; i < end; i++)
                if (String.Compare(tokens[i].Token, "extfml", true) == 0)
                    usesExtFml = true;
			NewStatement(new Statement(variable, ExpressionParser.Parse(parser, tokens, start, end), usesExtFml));
		}

		/// <summary>
		/// Output statements are assignments with no variable name.
		/// </summary>
		internal void AddExpression(Parser parser, Tokenizer.ParseTokenResult[] tokens, int start, int end) 
		{
			AddAssignment(parser, null, tokens, start, end);
		}

		/// <summary>
		/// Counts unnamed statements, which are the formula's outputs; named statements are
		/// intermediate variables.
		/// </summary>
		public int Outputs 
		{
			get 
			{
				int outputs = 0;
				foreach (Statement s in _statements) 
				{
					if (s.Variable == null) outputs += 1;
				}
				return outputs;
			}
		}

		/// <summary>
		/// The output index advances for every unnamed statement, plot or not, so it stays aligned
		/// with GetPlotAttributes numbering. Example: outputs with linestyle unset, 'marker' and
		/// 'fill' give 1 plot.
		/// </summary>
		public int Plots 
		{
			get 
			{
				int plots = 0;
				int output = 0;
				foreach (Statement s in _statements) 
				{
					if (s.Variable == null) 
					{
						if (IsNormalPlot(output)) plots += 1;
						++output;
					}
				}
				return plots;
			}
		}

		/// <summary>
		/// Same walk as Plots, but counts outputs whose linestyle is marker or signal. Outputs with
		/// no linestyle are not counted.
		/// </summary>
		public int MarkerCount
		{
			get
			{
				int plots = 0;
				int output = 0;
				foreach (Statement s in _statements)
				{
					if (s.Variable == null)
					{
						if (IsMarkerPlot(output)) plots += 1;
						++output;
					}
				}
				return plots;
			}
		}

		/// <summary>
		/// An output with no linestyle is a normal plot. Text, marker and any style starting with
		/// 'fill' are not, compared in lower case. A 'signal' style passes here while IsMarkerPlot
		/// also counts it.
		/// </summary>
		public bool IsNormalPlot(int outputIndex)
		{
            string lineStyle = GetPlotAttributes(outputIndex)["linestyle"];
            if (lineStyle == null) return true;
            lineStyle = lineStyle.ToLower();
            return lineStyle != "text" && lineStyle != "marker" && !lineStyle.StartsWith("fill");
        }

        public bool IsMarkerPlot(int outputIndex)
        {
            string lineStyle = GetPlotAttributes(outputIndex)["linestyle"];
            if (lineStyle == null) return false;
            lineStyle = lineStyle.ToLower();
            return lineStyle == "marker" || lineStyle == "signal";
        }

		/// <summary>
		/// Returns one requirement per output, in output order. Caller values are matched by
		/// position: the first occurrence of each user-argument ID takes the next value. Example:
		/// IDs a, b, a, c with args [1, 2] give a=1 and b=2, and c gets no entry because the values
		/// ran out. Any failure is rethrown as a RuntimeException that carries only the message.
		/// </summary>
		public DataRequirements[] GetDataRequirements(IList args) 
		{
			try 
			{
				DataRequirements[] result = new DataRequirements[Outputs];
				UserArgument[] userArgs = GetArgumentsNoDuplicates();
				Hashtable userArgsHash = new Hashtable();

				if (args != null && userArgs != null && args.Count != 0 && userArgs.Length != 0) 
				{
					int ptr = 0;
					for (int i = 0; i!=userArgs.Length; ++i) 
					{
						if (!userArgsHash.ContainsKey(userArgs[i].ID) && ptr != args.Count) 
						{
							userArgsHash.Add(userArgs[i].ID, args[ptr]);
							++ptr;
						}
					}
				}

				int pos = 0;
				foreach (Statement s in _statements) 
				{
					if (s.Variable == null) 
					{
						result[pos] = s.Expr.DataRequired(userArgsHash);
						++pos;
                    }
                }
				return result;
			}
			catch (Exception e) 
			{
				throw new RuntimeException("Error 905: " + e.Message);
			}
		}

        /// <summary>
        /// Wraps the interval collection in a SymbolData that is disposed when evaluation returns
        /// or throws.
        /// </summary>
        public object[,] Evaluate(IList args, IBullScriptCache cache, BelbeNix.Data.IntervalCollection range, ISymbolProvider symbolProvider, int index, int numItems, bool[] reqCols)
        {
            using (SymbolData sd = new SymbolData(range))
            {
                return Evaluate(args, cache, sd, symbolProvider, index, numItems, reqCols);
            }       
        }

		/// <summary>
		/// Returns a grid indexed [output, item] for bars index through index+numItems-1. Data
		/// requirements are computed before the try block, so their errors arrive already wrapped
		/// by GetDataRequirements.
		/// </summary>
		internal object[,] Evaluate(IList args, IBullScriptCache cache, SymbolData range, ISymbolProvider symbolProvider, int index, int numItems, bool[] reqCols) 
		{
			DataRequirements[] dataRequirements = GetDataRequirements(args);


            if (cache == null)
            {
                // null cache? provide a hashtable-based temporary cache
                cache = new BullScriptHashCache();
            }

			try 
			{
				UserArgument[] userArgs = GetArgumentsNoDuplicates();
				Hashtable userArgsHash = new Hashtable();
                // Same positional mapping as GetDataRequirements, so argument values line up
                // between requirements and evaluation.
                if (args != null && userArgs != null && args.Count != 0 && userArgs.Length != 0) 
				{
					int ptr = 0;
					for (int i = 0; i!=userArgs.Length; ++i) 
					{
						if (!userArgsHash.ContainsKey(userArgs[i].ID) && ptr != args.Count) 
						{
							userArgsHash.Add(userArgs[i].ID, args[ptr]);
							++ptr;
						}
					}
				}

				int numOutputs = Outputs;
				var result = new object[numOutputs, numItems];
				// One result list per statement, stored in the cache under that statement's
				// expression and passed as 'previous' to its Evaluate. Later calls that use the
				// same cache get the same lists back.
				ArrayList[] cachedResults = new ArrayList[_statements.Length];
				for (int i = 0; i!=cachedResults.Length; ++i) 
				{
					if (cache != null)
					{
						cachedResults[i] = cache[_statements[i].Expr];
						if (cachedResults[i] == null) 
						{
							cachedResults[i] = new ArrayList();
							cache[_statements[i].Expr] = cachedResults[i];
						}
					}
					else
					{
						cachedResults[i] = new ArrayList();
					}
				}

                // With the extend_to_right attribute, builds a second SymbolData from
                // range.Intervals and strips trailing bars whose Close is exactly zero. Stripping
                // stops at the first nonzero close found from the end. Example: closes 5, 0, 7, 0,
                // 0 keep 5, 0, 7.
                SymbolData rangeWithoutZeroValue = null;
                if (Attributes.ContainsKey("extend_to_right"))
                {
                    rangeWithoutZeroValue = new SymbolData(new BelbeNix.Data.IntervalCollection(range.Intervals, false));
                    bool toComp = true;
                    int compI = rangeWithoutZeroValue.Count - 1;
                    while (toComp && compI >= 0)
                    {
                        if (rangeWithoutZeroValue[compI].Close == 0.0M)
                            rangeWithoutZeroValue.Intervals.RemoveAt(compI);
                        else
                            toComp = false;
                        compI--;
                    }
                }

                // One context serves every statement on every bar; only VariableValueCache is
                // cleared at the start of each bar.
                using (Context context = new Context()) 
				{
					context.UserArguments = userArgsHash;
					context.Cache = cache;
					context.PrimaryFormula = this;
					context.PrimaryRange = range;
                    context.RangeWithoutZeroValue = rangeWithoutZeroValue;
					context.SymbolProvider = symbolProvider;
					context.VariableValueCache = new Hashtable();
					for (int j = 0; j!=numItems; ++j) 
					{
						int outputIndex = 0;
						context.VariableValueCache.Clear();
						for (int i=0; i!=_statements.Length; ++i) 
						{
							if (_statements[i].Variable == null) 
							{
								// An output is computed when no column filter is given, when its
								// statement uses extfml, or when reqCols is true at its output
								// index; otherwise the cell stays null. outputIndex still advances
								// for skipped outputs.
								if (reqCols == null || _statements[i].UsesExtFml || (reqCols.Length > outputIndex && reqCols[outputIndex])) 
								{
									// Bars before the output's historical requirement give null.
									// Example: with historical 14, index 10 and numItems 10, items
									// 0 to 3 are null and bars 14 to 19 are evaluated.
									if (index + j >= dataRequirements[outputIndex].historical)
										result[outputIndex, j] = _statements[i].Expr.Evaluate(context, index + j, cachedResults[i]);
									else
										result[outputIndex, j] = null;
								} 
								else
								{
									result[outputIndex, j] = null;
								}
								++outputIndex;								
							} 
						}
					}
				}

				return result;
            }
			catch (Exception ex) 
			{
				// Unlike GetDataRequirements, this keeps the original exception as the inner
				// exception.
				throw new RuntimeException("Error 905: " + ex.Message, ex);
			}
		}

		/// <summary>
		/// Returns the list stored by the last GetArguments call, otherwise computes it now.
		/// </summary>
		public UserArgument[] GetArgumentCache() 
		{
			if (_userArgument != null) return _userArgument; else return GetArguments();
		}

		/// <summary>
		/// Removes repeated IDs, keeping the first occurrence and the original order. A new array
		/// is built only when something was removed, and the result is never null.
		/// </summary>
		public UserArgument[] GetArguments() 
		{
			UserArgument[] result = GetArgumentsNoDuplicates();
			if (result!=null && result.Length > 1) 
			{
				Hashtable seen = new Hashtable();
				ArrayList uniqueArgs = new ArrayList();
				foreach (UserArgument u in result) if (!seen.ContainsKey(u.ID)) 
				{
					seen.Add(u.ID, null);
					uniqueArgs.Add(u);
				}
				if (result.Length != uniqueArgs.Count) 
				{
					result = new UserArgument[uniqueArgs.Count];
					for (int i=0; i!=result.Length; ++i) result[i] = (UserArgument) uniqueArgs[i];
				}
			}

			if (result == null) 
			{
				result = new UserArgument[0];
			} 
			else _userArgument = result;
			return result;
		}

		/// <summary>
		/// One default value per argument, in GetArguments order.
		/// </summary>
		public object[] GetDefaultArguments() 
		{
			UserArgument[] _args = GetArguments();
			object[] result = new object[_args.Length];
			for (int i=0; i!=_args.Length; ++i) result[i] = _args[i].DefaultValue;
			return result;
		}

		/// <summary>
		/// Collects the user arguments of every statement in statement order, repeats included.
		/// </summary>
		private UserArgument[] GetArgumentsWithDuplicates() 
		{
			ArrayList result = new ArrayList();
			foreach (Statement s in _statements) 
			{
				UserArgument[] tmp = s.Expr.GetUserArguments();
				if (tmp != null && tmp.Length != 0) result.AddRange(tmp);
			}
			return (UserArgument[]) result.ToArray(typeof(UserArgument));
		}

		private UserArgument[] GetArgumentsNoDuplicates() 
		{
			// return without indicators or those who are extenally supported
			ArrayList result = new ArrayList();
            UserArgument[] tmp = null;
			FunctionCallExpression fce;

			foreach (Statement s in _statements) 
			{
                // Only each statement's top-level child is inspected. Input and parameter
                // functions, and functions outside the listed group, give their user arguments;
                // calls to the listed group give none.
                if (s.Expr.Child is BullScript.FunctionCallExpression)
                {
                    fce = s.Expr.Child as FunctionCallExpression;
                    if (fce.Function is BelbeNix.BullScript.ParamFunction ||
                        fce.Function is BelbeNix.BullScript.InputDateFunction ||
                        fce.Function is BelbeNix.BullScript.InputFunction ||
                        fce.Function is BelbeNix.BullScript.InputMAEnumFunction ||
                        fce.Function is BelbeNix.BullScript.InputROCEnumFunction ||
                        fce.Function is BelbeNix.BullScript.InputTextFunction)
                    {
                        tmp = s.Expr.GetUserArguments();
                    }
                    else if (fce.Function is BelbeNix.BullScript.ZigzagFunction ||
                        fce.Function is BelbeNix.BullScript.LastValueFunction ||
                        fce.Function is BelbeNix.BullScript.IntervalNumberFunction ||
                        fce.Function is BelbeNix.BullScript.FormulaFunction ||
                        fce.Function is BelbeNix.BullScript.MovingAverageFunction ||
                        fce.Function is BelbeNix.BullScript.CrossFunction ||
                        fce.Function is BelbeNix.BullScript.LoadSymbolFunction ||
                        fce.Function is BelbeNix.BullScript.IfFunction)
                    {
                    }
                    else
                    {
                        tmp = s.Expr.GetUserArguments();
                    }
                }
                else if (s.Expr.Child is BullScript.SubExpression)
                {
                    tmp = s.Expr.GetUserArguments();
                }
			}
			
			if (tmp != null && tmp.Length != 0) result.AddRange(tmp);
			return (UserArgument []) result.ToArray(typeof(UserArgument));
		}

		/// <summary>
		/// Case-insensitive match against named statements only; variable must not be null.
		/// </summary>
		public virtual bool HasVariable(string variable) 
		{
			foreach (Statement s in _statements) 
			{
                if (s.Variable != null && s.Variable.ToLower() == variable.ToLower())
					return true;
			}
			return false;
		}

        /// <summary>
        /// Returns arguments[k], where k counts the statements up to and including the named one
        /// whose top-level child is a function call. Example: if statements one and three are calls
        /// and two is not, a name matching the third gives arguments[1]. Returns null if the name
        /// is not found, its child is not a call, or k is past the array.
        /// </summary>
        public object getValueByVariableName(String name, Object[] arguments)
        {
            Object result = null;
            int counter = -1;
            foreach (Statement s in _statements)
            {
                if (s.Expr.Child is BullScript.FunctionCallExpression)
                {
                    counter++;
                }
                if (s.Variable != null)
                {
                    if (s.Variable.ToLower().Equals(name.ToLower()))
                    {
                        if (s.Expr.Child is BullScript.FunctionCallExpression)
                        {
                            if (arguments.Length > counter && counter > -1)
                                return arguments[counter];
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Throws VariableNotFoundException through GetVariableExpression when no statement has the
        /// name.
        /// </summary>
        internal UserArgument[] GetVariableArguments(string variable) 
		{
			return GetVariableExpression(variable.ToLower()).GetUserArguments();
		}

        /// <summary>
        /// Wraps the matching expression in a new SubExpression that carries the name as written in
        /// the script; evaluating it passes no previous-results list to the wrapped expression.
        /// </summary>
        public virtual Expression GetVariableExpression(string variable)
        {
            foreach (Statement s in _statements)
            {
                if (s.Variable != null && s.Variable.ToLower() == variable.ToLower())
                {
                    SubExpression res = new SubExpression(s.Expr);
                    res.Variable = s.Variable.ToString();
                    return res;
                }
            }
            throw new BelbeNix.BullScript.VariableNotFoundException();
        }

		internal Expression ResultExpression() 
		{
			return ResultExpression(0);
		}

        /// <summary>
        /// number counts outputs from zero; the post-decrement makes the statement where it reaches
        /// zero the match. Example: number 1 returns the second unnamed statement. Past the last
        /// output, a NullExpression is returned instead of throwing.
        /// </summary>
        internal Expression ResultExpression(int number)
        {
            for (int i = 0; i != _statements.Length; ++i)
            {
                if (_statements[i].Variable == null)
                {
                    if (number-- == 0)
                    {
                        return new SubExpression(_statements[i].Expr);
                    }
                }
            }
            return new NullExpression();
        }


		/// <summary>
		/// plotnum counts outputs from zero, not statements; an index past the last output returns
		/// null.
		/// </summary>
		public StringDictionary GetPlotAttributes(int plotnum) 
		{
			for (int i=0; i!=_statements.Length; ++i) 
			{
				Statement stmt = _statements[i];
				if (stmt.Variable == null) 
				{
					--plotnum;
					if (plotnum < 0) 
					{
						return _plotAttributes[i];
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Formula declares no == operator, so this compares references.
		/// </summary>
		public bool DependsOn(Formula fml) 
		{
			foreach (Formula f in Needs) if (f == fml) return true;
			return false;
		}

        /// <summary>
        /// Add a dependincy - this formula will depend on the fml provided.
        /// </summary>
        /// <param name="fml">Formula that this formula depends on</param>
		internal void MakeDependentOn(Formula fml) 
		{
			if (DependsOn(fml)) return;		// mustn't link twice
            // Both sides are updated so that Needs and NeededBy mirror each other.
            Needs.Add(fml);
            fml.NeededBy.Add(this);
		}

        /// <summary>
        /// The fml provided no longer depends on this formula.
        /// </summary>
        /// <param name="fml">Formula that no longer depends on this one. It will still list this formula in its Needs.</param>
		internal void RemoveDependent(Formula fml) 
		{
			NeededBy.Remove(fml);
		}

		/// <summary>
		/// Variable is null for output statements; the constructor rejects a null expression.
		/// </summary>
		struct Statement 
		{
			public string Variable;
			public TopLevelExpression Expr;
            public bool UsesExtFml;
            public Statement(string variable, TopLevelExpression expr, bool usesExtFml)
			{
				if (expr == null) throw new ArgumentNullException("expr");
				Variable = variable;
				Expr = expr;
                UsesExtFml = usesExtFml;
			}
		}

		/// <summary>
		/// Returns a value indicating if this formula is 'valid' (has
		/// at least one output statement). 
		/// </summary>
		internal bool Valid 
		{
			get 
			{
				return Outputs > 0;
			}
		}

		public string Password 
		{
			get 
			{
				if (!Attributes.ContainsKey("password")) return null;
				return Attributes["password"];
			}
		}

        public string Script
        {
            get { return _script; }
        }

		public string Description 
		{
	  		get 
	  		{
				// A null or empty description falls back to Name.
				return (_description != null && _description != "") ? _description : Name;
			}
			set { _description = value; }
		}

        /// <summary>
        /// Returns a string array of all the attribute values associated to this formula.  If not set use defaultVal if it is set.
        /// </summary>
        /// <param name="attribKey">Attribute to seek values for.</param>
        /// <returns>The attribute values in an array.</returns>
        public string[] AttributeValues(string attribKey, string defaultVal)
        {
            // Values are split on '|' and trimmed. Example: 'General | Trend' gives [General,
            // Trend].
            string attribVal;
            if (Attributes.ContainsKey(attribKey))
                attribVal = Attributes[attribKey];
            else
            {
                if (defaultVal == null)
                    return new string[0];
                attribVal = defaultVal;
            }
            string[] attribVals = attribVal.Split('|');
            for (int i = 0; i < attribVals.Length; i++)
                attribVals[i] = attribVals[i].Trim();
            return attribVals;
        }

        /// <summary>
        /// Exact, case-sensitive match against the trimmed values.
        /// </summary>
        public bool HasAttribValue(string catName, string attribKey, string defaultVal)
        {
            string[] attribVals = AttributeValues(attribKey, defaultVal);
            foreach (string attribVal in attribVals)
                if (attribVal == catName)
                    return true;
            return false;
        }

        public bool InCategory(String category)
        {
            // A formula with no category attribute counts as General.
            return HasAttribValue(category, "category", "General");
        }

      public bool ReadOnly
      {
         get
         {
            // Outside test mode use the stored flag
            if (!Parser.TestMode)
               return _readOnly;

            // In test mode use the script file's read-only attribute
            try
            {
               string sFile = null;
               // The path is this formula type's script folder plus Name and the script extension.
               // Any error while building it or reading its attributes falls back to the stored
               // flag.
               sFile = System.IO.Path.Combine(Parser.GetScriptPath(FormulaType), Name + Parser.BullScriptExtension);
               if (sFile == null)
                  return _readOnly;
               System.IO.FileInfo info = new System.IO.FileInfo(sFile);
               return (info.Attributes & System.IO.FileAttributes.ReadOnly) != 0;
            }
            catch (System.Exception)
            {
               return _readOnly;
            }
         }
         set
         {
            _readOnly = value;
         }
      }

        public string Target
        {
            get 
            {
                // Returned in lower case; 'default' when the attribute is absent.
                if (Attributes.ContainsKey("target")) return Attributes["target"].ToLower();
                return "default";
            }
        }

        public bool HasMarker
        {
            get
            {
                // Scans the plot attributes of every statement, named ones included, whereas
                // MarkerCount looks only at outputs.
                foreach (StringDictionary attribs in _plotAttributes)
                {
                    if (attribs.ContainsKey("linestyle"))
                    {
                        string style = attribs["linestyle"].ToLower();
                        if (style == "marker" || style == "signal") return true;
                    }
                }
                return false;
            }
        }

        public string RegPath
        {
            get
            {
                // Name is converted to file-name form and placed under the IndDefaults key of the
                // preferences registry path.
                string name = BelbeNix.Utils.Path.TextToFileName(Name);
                return Preferences.RegistryPath + "\\IndDefaults\\" + name;
            }
        }

        public bool AttributeEquals(string attribute, string value)
        {
            if (!Attributes.ContainsKey(attribute)) return false;
            string actualValue = Attributes[attribute];
            // Case-insensitive comparison of values; a missing attribute gives false.
            return string.Compare(actualValue, value, true) == 0;
        }

        public override string ToString()
        {
            return Description;
        }

        public bool CheckPassword(IWin32Window owner)
        {
            // With no password attribute, access is granted without a prompt. Otherwise the dialog
            // receives the stored password, and the result is true only if it closes with OK.
            if (Password == null) return true;
            using (PromptPassword p = new PromptPassword())
            {
                p.Password = Password;
                return p.ShowDialog(owner) == DialogResult.OK;
            }
        }

        
    }
}
