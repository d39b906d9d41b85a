/*
 * Parser holds every named script formula in one table, looked up case-insensitively by name or
 * alias, behind a singleton that is created on first use. Creating the singleton first registers
 * the built-in formulas, which are written in the script language. It then reads the script files
 * from the indicator, function and custom-indicator directories. Files that fail are retried pass
 * after pass, so a script that calls another one loads once that one is in the table. ParseFormula
 * tokenizes a script and splits it at semicolons and attribute brackets into assignments and
 * expressions on a Formula. It then registers the formula under each of its aliases. Removal and
 * unnamed parses unhook the dependency links so that NeededBy stays accurate.
 */
using System;
using System.IO;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;

using Microsoft.Win32;

using BelbeNix.Controls;
using System.Windows.Forms;
using BelbeNix.Common;

namespace BelbeNix.BullScript
{
	/// <summary>
	/// The constructor is private, so the only instance is the one Instance creates; creating it
	/// runs the whole load with a progress window and, when any script fails, an error dialog.
	/// </summary>
	public class Parser
	{
		private static Parser _instance;
		/// <summary>
		/// Built lazily by IsKeyword and compared case-insensitively; only the keys matter, and
		/// every value is null.
		/// </summary>
		private static Hashtable _keywordList;
		private static StringCollection _tradeSimKeywords;

        public static readonly string BullScriptExtension = ".bss";

		/// <summary>
		/// Keys are formula names and aliases, so several keys can point to the same Formula; a
		/// missing key reads as null.
		/// </summary>
		private Hashtable _formulae = new Hashtable(StringComparer.CurrentCultureIgnoreCase);
		/// <summary>
		/// These three paths are recorded by LoadIndicatorsAndSignals and reused by DeleteScript,
		/// so they stay null until the first load.
		/// </summary>
		private string _functionPath = null;
		private string _indicatorPath = null;
        private string _customPath = null;

		/// <summary>
		/// Set only while ParseFormula runs and cleared in its finally block; CurrentFormula
		/// exposes it to parsing code called during that time.
		/// </summary>
		private Formula _current = null;

		/// <summary>
		/// Replaced by a new table at the start of every ParseFormula, so a registered call lasts
		/// for one parse only.
		/// </summary>
		private Hashtable _functionCalls = new Hashtable();

        private ProgressForm progress = new ProgressForm();

		private Parser()
		{
			// Load Built-In Functions

            progress.Show();
            progress.Text = "BullCharts: Loading Indicators";

			// Built-ins go in first so that file scripts calling them resolve in the first load
			// pass.
			ParseBuiltInFunctions();

			// Load Other Formulas
			LoadIndicatorsAndSignals();

            progress.Close();
		}

		public static Parser Instance
		{
			get
			{
				// The first access does the full load, including the disk reads and any dialog.
				if (_instance == null)
					_instance = new Parser();

				return _instance;
			}
		}

		/// <summary>
		/// Names already in the table are skipped, so this only adds scripts that are new on disk;
		/// a changed file whose name is already loaded is not read again.
		/// </summary>
		public void RefreshIndicatorsAndSignals()
		{
			LoadIndicatorsAndSignals();
		}

		/// <summary>
		/// Each entry goes through the same ParseFormula as file scripts, so a formula must come
		/// after the ones it calls (stebandbot and stebandtop use steyx), and a repeated name
		/// throws FormulaMultiplyDefined.
		/// </summary>
		private void ParseBuiltInFunctions()
		{
			ParseFormula("fib", "k := param(\"The fibonacci number to get\",1,1);(1/sqrt(5)) * (((1 + sqrt(5))/2)^k - ((1 - sqrt(5))/2)^k)");
			ParseFormula("firstvalue", "expr := expression(\"The expression to evaluate\"); if(isundefined(previous(undefined)),expr,previous(undefined))");

            // Alert
			ParseFormula("alert", "arg := expression(\"The condition to alert on\");periods := input(\"The number of periods over which to alert\",1,1);if(sum(if(arg,1,0),periods) or (periods > barnumber and sum(if(arg,1,0))),1,0)");

			ParseFormula("aroonup", "periods := input(\"The number of periods over which to calculate\",14,1);((periods - highestbars(H,periods+1))/periods)*100");
			ParseFormula("aroondown", "periods := input(\"The number of periods over which to calculate\",14,1);((periods - lowestbars(L,periods+1))/periods)*100");

			// Standard Error of the Estimate
			ParseFormula("steyx", "Standard Error", "y := expression; x := barnumber;n := input(\"Periods to calculate over\",14,1);sqrt((sum(y^2,n)*n - sum(y,n)^2 - (n*sum(x*y,n) - sum(x,n)*sum(y,n))^2/(n*sum(x^2,n) - sum(x,n)^2))/(n*(n-2)))");

			// Standard Error Bands
			ParseFormula("stebandbot","expr := expression; n := input(\"Periods to calculate over\",14,1); errors := input(\"Number of standard errors\",1,1);linearreg(expr,n) - errors*steyx(expr,n)");
			ParseFormula("stebandtop","expr := expression; n := input(\"Periods to calculate over\",14,1); errors := input(\"Number of standard errors\",1,1);linearreg(expr,n) + errors*steyx(expr,n)");

			// Correlation Coefficient
			ParseFormula("correl", "x := expression;y := expression;n := input(\"Number of periods\",14,1);(sum(x*y,n)*n - sum(x,n)*sum(y,n)) /sqrt((n*sum(x^2,n) - sum(x,n)^2)*(n*sum(y^2,n) - sum(y,n)^2))");
			ParseFormula("rsq", "x := barnumber; y := expression; n := input(\"Number of periods\",14,1);(sum(x*y,n) - sum(x,n)*sum(y,n)/n)^2 /((sum(x^2,n) - sum(x,n)^2/n) *(sum(y^2,n) - sum(y,n)^2/n))");

			// Price Channel
			ParseFormula("pricechannelhigh", "n := input(\"Number of periods\");hist(highest(H,n),1)");
			ParseFormula("pricechannellow", "n := input(\"Number of periods\");hist(lowest(L,n),1)");

			// Keltner Channel
			ParseFormula("keltnertop", "n := input(\"Length of Moving Average\",10); MA((H+L+C)/3,n,S) + MA((H-L),n,S)");
			ParseFormula("keltnerbot", "n := input(\"Length of Moving Average\",10); MA((H+L+C)/3,n,S) - MA((H-L),n,S)");

			// Constants
			ParseFormula("pi", Math.PI.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
			// Truth values are plain formulas that return 1 and 0.
			ParseFormula("true", "1");
			ParseFormula("false", "0");

			// Useful general functions
			ParseFormula("peak","n := input(\"Nth time ago\"); expr := expression; mc := input(\"Minimum Change\"); z :=zigzag(expr,mc,%); valuewhen(n,z>future(z,1) and z>hist(z,1),expr);");
			ParseFormula("trough","n := input(\"Nth time ago\"); expr := expression; mc := input(\"Minimum Change\"); z :=zigzag(expr,mc,%); valuewhen(n,z<future(z,1) and z<hist(z,1),expr);");
			ParseFormula("peakbars", "n := input(\"Nth time ago\"); expr := expression; mc := input(\"Minimum Change\"); z :=zigzag(expr,mc,%); barnumber-valuewhen(n,z>future(z,1) and z>hist(z,1),barnumber);");
			ParseFormula("troughbars", "n := input(\"Nth time ago\"); expr := expression; mc := input(\"Minimum Change\"); z :=zigzag(expr,mc,%); barnumber-valuewhen(n,z<future(z,1) and z<hist(z,1),barnumber);");
			ParseFormula("anytrue", "expr := expression; n := input(\"Number of periods\",10,1); if(sum(if(expr,1,0),n)>0,1,0);");
			ParseFormula("alltrue", "expr := expression; n := input(\"Number of periods\",10,1); if(sum(if(expr,1,0),n)=n,1,0);");
			ParseFormula("anyfalse", "expr := expression; n := input(\"Number of periods\",10,1); if(sum(if(expr,1,0),n)<n,1,0);");
			ParseFormula("allfalse", "expr := expression; n := input(\"Number of periods\",10,1); if(sum(if(expr,1,0),n)=0,1,0);");

			ParseFormula("onorskipped","d := inputdate(\"Date\"); now >= d and (barnumber=1 or wait(hist(now,1),-1) < d);");
			// Draws a line through the last two bars where the X flag is set. For example, y1=10
			// at x1=100 and y2=8 at x2=90 give grad=(8-10)/(90-100)=0.2 and offset=10-0.2*100=-10,
			// so bar 95 plots 9. Bars outside x1..x2 are undefined unless extended, and a nonzero
			// dir hides lines whose slope has the opposite sign.
			ParseFormula("trendline","expr1 := expression(\"Y value\");expr2 := expression(\"X flag\");er := param(\"Extend right\",0);el := param(\"Extend left\",0);dir := param(\"Direction\",0);y1 := lastvalue( valuewhen(1, expr2, expr1));y2 := lastvalue( valuewhen(2, expr2, expr1));x1 := lastvalue( valuewhen(1, expr2, barnumber));x2 := lastvalue( valuewhen(2, expr2, barnumber));grad := lastvalue((y2-y1)/(x2-x1));offset := lastvalue(y1 - grad*x1);if (barnumber < min(x1,x2) and not(el), undefined,if (barnumber > max(x1,x2) and not(er), undefined,if (dir <> 0 and dir*grad<0, undefined,barnumber * grad + offset ) ) );");

		}

		// Goes through the custom indicators and signals directories and loads them
		private void LoadIndicatorsAndSignals()
		{
            string wildCard = "*" + BullScriptExtension;
            // Attempt to load the file..
            _indicatorPath = IndicatorPath;
            // An empty array when the directory is missing lets the loops below add nothing.
            string[] indicatorFiles = new string[0];
            if (Directory.Exists(_indicatorPath))
                indicatorFiles = Directory.GetFiles(_indicatorPath, wildCard);

            _functionPath = FunctionPath;
            string[] functionFiles = new string[0];
            if (Directory.Exists(_functionPath))
                functionFiles = Directory.GetFiles(_functionPath, wildCard);

            _customPath = CustomIndicatorPath;
            // Attempt to load the file..
            string[] customindicatorFiles = new string[0];
            if (Directory.Exists(_customPath))
                customindicatorFiles = Directory.GetFiles(_customPath, wildCard);

			// Indicators come first, then functions, then custom indicators; this order decides
			// which file wins when two directories hold the same name.
			ArrayList files = new ArrayList();

			foreach (string file in indicatorFiles)
				files.Add(new FileDetails(file, FormulaType.Indicator));

			foreach (string file in functionFiles)
				files.Add(new FileDetails(file, FormulaType.Function));

            foreach (string file in customindicatorFiles)
                files.Add(new FileDetails(file, FormulaType.CustomIndicator));

			// Starting at 1 forces the first pass. Each pass counts its successes and the loop
			// stops after a pass that loads nothing. For example, if A calls B and A comes first:
			// pass 1 fails A and loads B, pass 2 loads A, and pass 3 has no files and ends the
			// loop.
			int lastCount = 1;

			ArrayList failedFiles = new ArrayList();
			ArrayList failedFilesMessages = new ArrayList();

			DateTime dt;
			TimeSpan ts;

            int numFiles;
            int ii;

            // Do first pass to load all indicators and signals..
			while (lastCount != 0)
			{
				lastCount = 0;
				// Reset on every pass so that only the failures of the final pass, the one with no
				// successes, are reported.
				failedFilesMessages = new ArrayList();
				failedFiles = new ArrayList();

                numFiles = files.Count;
                ii = 0;

				foreach (FileDetails data in files)
				{
                    ii++;
                    // numFiles is at least 1 inside the loop; at ii=3 of 12 the bar shows 25.
                    if (progress != null)
                        progress.setProgressBar(ii * 100 / numFiles, data.Name);

                   // Skips built-ins, formulas loaded earlier and a second file of the same name;
                   // such a file is not added to failedFiles, so it is dropped rather than
                   // retried.
                   if (_formulae.ContainsKey(data.Name))
                        continue;
					bool good = true;

					try
                    {
                        dt = System.DateTime.Now;
						// Name and description are both the file name, which UniqueValues relies
						// on to count the formula as an official one.
						ParseFormula(data.Name,data.Name, data.Data);
                        ts = System.DateTime.Now - dt;
                        // Only loads slower than five seconds are logged.
                        if (ts.TotalSeconds > 5)
                            Logger.Log("Loading " + data.Name + " time spent:" + ts.TotalSeconds + " secs");
                    }
					catch (ParseException e)
					{
						failedFiles.Add(data);
						good = false;
						// Messages are kept only while no file in this pass has succeeded; in the
						// final pass nothing succeeds, so every failure there gets its message,
						// and any partial list from an earlier pass is discarded by the reset.
						if (lastCount == 0)
						{
							string msg = e.Message + String.Format("\r\nLocation: {0} {1}", e.Begin, e.End);

                            BelbeNix.Controls.MessageList.Message failedMessage = new BelbeNix.Controls.MessageList.Message(data.Name, msg);
							failedMessage.Icon = SystemIcons.Warning;
							failedFilesMessages.Add(failedMessage);
						}
					}

					if (good)
					{
						lastCount++;
						// Flags from the file are copied onto the stored formula only after a
						// successful parse, when the lookup by name finds it.
						Formula newFormula = this[data.Name];
						newFormula.ReadOnly = data.ReadOnly;
						newFormula.FormulaType = data.FormulaType;
					}
				}

				// The next pass retries only the failures of this one.
				files = failedFiles;
			}

			/* Now generate a useful error message */
			if (failedFilesMessages.Count > 0)
			{
                // The dialog is modal, so loading waits until the user closes it.
                using (BelbeNix.Controls.MessageListDialog form = new BelbeNix.Controls.MessageListDialog())
				{
                    form.Text = "Script Errors";
					form.Title = "The following scripts could not be loaded:";
					form.AddItems(failedFilesMessages);

					form.ShowDialog();
				}
			}
		}

		/// <summary>
		/// The Directories where the expressions, functions, and custom indicators
		/// are stored
		/// Retrieved from (in order) Registry, a Directory called Indicators, Functions, and CustomIndicators in the
		/// Startup directory
		/// </summary>
		public static string FunctionPath
		{
			get
			{
                return GetPath("FunctionPath", "Functions");
			}
		}

		public static string IndicatorPath
		{
			get
			{
                return GetPath("IndicatorPath", "Indicators");
            }
        }

        public static string CustomIndicatorPath
        {
            get
            {
                return GetPath("CustomIndicatorPath", "CustomIndicators");
            }
        }

        public static string ScanPath
        {
            get
            {
                return GetPath("ScanPath", "Scans");
            }
        }

        /// <summary>
        /// Returns null for any type without a script directory.
        /// </summary>
        public static string GetScriptPath(FormulaType type)
        {
            switch (type)
            {
                case FormulaType.CustomIndicator:
                    return CustomIndicatorPath;
                case FormulaType.Indicator:
                    return IndicatorPath;
                case FormulaType.Function:
                    return FunctionPath;
                case FormulaType.Scan:
                    return ScanPath;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Reads a string value under the preferences key in HKEY_LOCAL_MACHINE, falling back to a
        /// folder under the startup directory; for example, GetPath("FunctionPath","Functions")
        /// with no value set returns the startup path combined with "Functions". CreateSubKey
        /// creates the key when it is absent and opens it writable; nothing is written back.
        /// </summary>
        public static string GetPath(string keyName, string defValue)
        {
            string regName = Preferences.RegistryPath;
            string regValue = keyName;
            string defaultPath = System.IO.Path.Combine(Application.StartupPath, defValue);

            RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(regName);
            string path = (string)key.GetValue(regValue, defaultPath);
            key.Close();
            return path;
        }
			
		/// <summary>
		/// The Expression/Function given the described name.
		/// If the name is null, returns null
		/// </summary>
		public Formula this[string name]
		{
			// The guard is needed because Hashtable throws ArgumentNullException on a null key.
			get
			{
				if (name == null)
					return null;
				else
					return (Formula) _formulae[name];
			}
		}

		/// <summary>
		/// The names of all the formulas in the parser. For Loaded Formulas,
		/// this is what the Script is saved under. For formuas with no name, such
		/// as "Plots", the name given is the description
		/// </summary>
		public ICollection Formulae
		{
			get
			{
				// Aliases are keys too, so one formula can appear here under several names.
				return _formulae.Keys;
			}
		}

        /// <summary>
        /// The different categories availabe in all the formulas
        /// </summary>
        public StringCollection Categories
        {
            get
            {
                StringCollection list = new StringCollection();
                // Formulas without a category attribute are counted under "General".
                IDictionary dict = UniqueValues("category", "General");

                foreach (string key in dict.Keys)
                    list.Add(key);

                return list;
            }
        }

        /// <summary>
        /// Returns all the unique values for a given attribute
        /// and the number of formulas which have this attribute
        /// If a formula doesn't have the attribute, the specified default is used
        /// The object is a Dictionary object, with uses the Attribute value string
        /// as the key, and the integer number of formulae which have that attribute
        /// value as the entry
        /// </summary>
        public IDictionary UniqueValues(string attribKey, string defaultVal)
        {
            IDictionary dict = new Hashtable();

            foreach (string name in Formulae)
            {
                Formula formula = this[name];

                // Counts each loaded script once; for file scripts the description is the file
                // name, so alias keys that differ from it are skipped.
                if (formula.Description != name)	// Must be an official Formula (as opposed to a plot / plot3d / plot4d / alertif etc)
                    continue;

                foreach (string attribValue in formula.AttributeValues(attribKey,defaultVal))
                {
                    // The count is stored boxed, so it is unboxed, incremented and stored back.
                    if (!dict.Contains(attribValue))
                        dict.Add(attribValue, 1);
                    else
                        dict[attribValue] = 1+(int)dict[attribValue];
                }
            }

            return dict;
        }

		public IDictionary FormulaDict
		{
			get
			{
				// Returns the live table, so changes made through it change what the parser sees.
				return _formulae;
			}
		}

		internal Formula CurrentFormula
		{
			get {return _current;}
		}

        /// <summary>
        /// Deletes the file of that name from every script directory where it exists, using the
        /// paths from the last load; the formula itself stays in the table.
        /// </summary>
        public void DeleteScript(String scriptName)
        {
            string[] paths = {_functionPath, _customPath, _indicatorPath };

            foreach (string path in paths)
            {
                string filename = System.IO.Path.Combine (path, scriptName + BullScriptExtension);
                if (File.Exists(filename))
                    File.Delete(filename);
            }
        }

        /// <summary>
        /// Unknown names do nothing. The file is named after the description and placed in the
        /// directory for the formula's type; StreamWriter replaces any existing file, while a
        /// formula with a password is written through Encryption.
        /// </summary>
        public void WriteScript(String formulaName)
        {
            Formula formula = this[formulaName];

            if (formula != null)
            {
                string filename = System.IO.Path.Combine(GetScriptPath(formula.FormulaType), formula.Description + BullScriptExtension);

                if (formula.Password != null)
                {
                    Encryption.WriteEncryptedScript(formula.Script, filename);
                }
                else
                {
                    TextWriter file = new StreamWriter(filename);
                    file.Write(formula.Script);
                    file.Close();
                }
            }
        }

		/// <summary>
		/// Parses the expression script. If Name is null, this is a once-off
		/// script (like for charting plotting) and is not stored in the Parser (so
		/// it can't be used anywhere else). If the name is not null and the script
		/// contains an undefined name, a ParseException is thrown. This function 
		/// also doesn't actually work out what values are required and what the actual
		/// final values are.
		/// </summary>
		public Formula ParseFormula(string script)
		{
			// "Once Off Name" - eg for completing parameters
			return ParseFormula(null,script);
		}

		/// <summary>
		/// The shorter overloads default the description to "" and the merging policy to
		/// Unspecified.
		/// </summary>
		public Formula ParseFormula(string name, string script)
		{
			return ParseFormula(name,"",script,Formula.ScaleMergingPolicy.Unspecified);
		}

		public Formula ParseFormula(string name, string description, string script)
		{
			return ParseFormula(name, description, script, Formula.ScaleMergingPolicy.Unspecified);
		}

		public Formula ParseFormula(string name, string script, Formula.ScaleMergingPolicy mergingPolicy)
		{
			return ParseFormula(name,"",script, mergingPolicy);
		}

		public Formula ParseFormula(string name, string description, string script, Formula.ScaleMergingPolicy mergingPolicy)
		{
			// Used for error checking at a later stage
			_functionCalls = new Hashtable();

			Formula formula;

			// Only named formulas are checked for duplicates; a null name can be parsed any number
			// of times.
			if (name != null && this[name] != null)
				throw new ParseException(ParseException.ErrorType.FormulaMultiplyDefined, "The given formula already exists", -1, -1,
					null, new string[]{name});

			// The formula is created before the try block so that the catch can unhook its
			// dependencies.
			formula = new Formula(name,script,description,mergingPolicy);
		
			_current = formula;

			try
			{
				Tokenizer.ParseTokenResult[] tokens = Tokenizer.Tokenize(script);

				// expressionStart is the first token of the statement being scanned; assignVarPos
				// is the position of the last ':=' seen, which may belong to an earlier statement.
				int expressionStart = 0;
				int assignVarPos = 0;

				// Parse Script
				for (int i=0; i!=tokens.Length; i++)
				{
					// A '[' at the start of a statement opens an attribute block; the scan runs to
					// the matching ']' and the next statement starts after it.
					if (tokens[i].Token == "[" && expressionStart == i)
					{
						int begining = i;

						while (i != tokens.Length && tokens[i].Token != "]")
						{
							i++;
						}

						if (i == tokens.Length)
						{
							throw new ParseException(ParseException.ErrorType.OpeningBracketNotMatched,
								"The attribute opening bracket was not matched",
								tokens[begining].Position,
								tokens[begining].Position + 1);
						}

						AttributeParser.ParseAttributes(tokens,begining,i,formula.Attributes);

						expressionStart = i + 1;
					}
					else if (tokens[i].Token == ":=")
					{
						// Exactly one token may come before ':='. For example, in "a b := 1" the
						// ':=' is two tokens past the start and is rejected here.
						if (i > expressionStart+1)
						{
							throw new ParseException(ParseException.ErrorType.IllegalLeftOfAssign,
								"To the left of an assignment, there must be just one variable (Perhaps a missing semi-colon?)",
								tokens[expressionStart].Position,
								tokens[i].Position);
						}

						if (i == expressionStart)
						{
							throw new ParseException(ParseException.ErrorType.IllegalLeftOfAssign,
								"There must be a variable name to the left of an assignment",
								tokens[i].Position,
								tokens[i].Position + 2);
						}

						Regex identTest = new Regex(@"^[a-zA-Z_][a-zA-Z_0-9]*$");

						if (!identTest.IsMatch(tokens[expressionStart].Token))
						{
							throw new ParseException(ParseException.ErrorType.IllegalIdentifier,
								"A variable must begin with a letter or underscore, and then contain only letters, numbers, and underscores",
								tokens[expressionStart].Position,
								tokens[expressionStart].Position + tokens[expressionStart].Token.Length);
						}

						// Names such as "c", "close" or "s" are keywords and cannot be assigned.
						if (Parser.IsKeyword(tokens[expressionStart].Token))
						{
							throw new ParseException(ParseException.ErrorType.IllegalIdentifier,
								"'" + tokens[expressionStart].Token + "' is a language keyword and may not be used as a variable name",
								tokens[expressionStart].Position,
								tokens[expressionStart].Position + tokens[expressionStart].Token.Length);
						}

						assignVarPos = i;
					}
					else if (tokens[i].Token == ";" || tokens[i].Token == "[")
					{
						// Empty statements, such as ";;" or text straight after an attribute
						// block, add nothing.
						if (i > expressionStart)
						{
							// A ':=' from an earlier statement sits at or before expressionStart,
							// so this only holds when the current statement has its own
							// assignment. The value range starts after ':=', leaving out the
							// variable name.
							if (assignVarPos > expressionStart)
							{
								formula.AddAssignment(this, tokens[expressionStart].Token, tokens, assignVarPos+1, i);
							}
							else
							{
								formula.AddExpression(this, tokens, expressionStart, i);
							}
						}

						if (tokens[i].Token == "[")
						{
							// A '[' in the middle of a statement ends it. Stepping back makes the
							// loop see the '[' again with expressionStart equal to its index, so
							// it is then read as an attribute block; for example, with '[' at 5,
							// the loop resumes at i=4 and expressionStart=5.
							i--;
						}

						expressionStart = i+1;
					}
				}

				// Handles a last statement that has no closing semicolon.
				if (expressionStart < tokens.Length)
				{
					if (assignVarPos > expressionStart)
					{
						formula.AddAssignment(this, tokens[expressionStart].Token, tokens, assignVarPos+1, tokens.Length);
					}
					else
					{
						formula.AddExpression(this, tokens, expressionStart, tokens.Length);
					}
				}

				// Scripts that hold only attributes or separators leave the formula invalid.
				if (!formula.Valid)
				{
					throw new ParseException(ParseException.ErrorType.EmptyFormula,"The formula is empty");
				}

				string aliases = formula.Attributes["alias"];
				char[] sep = {','};
				string[] arrAliases = new string[0];

				if (aliases != null)
				{
					// The alias attribute is split on commas without trimming, so "a, b" gives the
					// aliases "a" and " b".
					arrAliases = aliases.Split(sep);
					foreach (string alias in arrAliases)
					{
						formula.Aliases.Add(alias);
					}
				}

				// Every alias is checked before any is stored, so a clash leaves the table
				// unchanged.
				foreach (string alias in formula.Aliases)
				{
					if (_formulae[alias] != null)
					{
						throw new ParseException(ParseException.ErrorType.FormulaMultiplyDefined,
							"The alias '" + alias + "' is already the name of a formula",
							-1,-1);
					}
				}

				foreach (string alias in formula.Aliases)
				{
                    _formulae[alias] = formula;
				}
			}
			catch (Exception e)
			{
				// Undoes the dependency links made during the failed parse, so that formulas it
				// used do not keep it in their NeededBy list. Any exception that is not a
				// ParseException is rethrown as OtherException with an "Internal Error" message.
				foreach (Formula dependency in formula.Needs)
				{
					dependency.RemoveDependent(formula);
				}

				if (e is ParseException) throw e;

				throw new ParseException(ParseException.ErrorType.OtherException,"Internal Error: " + e.Message);
			}
			finally
			{
				_current = null;
			}
			
			// Unnamed, once-off formulas are unhooked even on success; otherwise they would count
			// as dependents and make RemoveFormula refuse to remove what they use.
			if (formula != null && formula.Name == null)
			{
				foreach (Formula f in formula.Needs)
					f.RemoveDependent(formula);
			}

			return formula;
		}

		/// <summary>
		/// Aliases of the original are always in the table, so each one is renamed through
		/// SuggestAliaName. For example, "ma2" becomes "ma3" when that is free. The new list is
		/// written in by replacing the exact text "alias=&lt;old list&gt;" in the script. Parse
		/// errors from the copy propagate to the caller.
		/// </summary>
		public Formula CopyFormula(string originName, string newName)
		{
			Formula origin = this[originName];

			if (origin == null)
				return null;

			string aliases = origin.Attributes["alias"];
			char[] sep = {','};
			string[] arrAliases = new string[0];

			bool foundChange = false;

			string arrNewAliases = "";

			if (aliases != null)
			{
				arrAliases = aliases.Split(sep);
				int i = 0;
				foreach (string alias in arrAliases)
				{
					string newAlias = alias;

					while (this._formulae[newAlias] != null)
					{
						newAlias = SuggestAliaName(newAlias);
						foundChange = true;
					}

					if (i == 0)
						arrNewAliases = newAlias;
					else
						arrNewAliases += "," + newAlias;

					i++;
				}
			}
			
			// The copy is stored with its new name as both name and description, like a loaded
			// file.
			ParseFormula(newName,newName,foundChange ? origin.Script.Replace("alias=" + aliases, "alias=" + arrNewAliases) : origin.Script);
			this[newName].ReadOnly = false;

			return this[newName];
		}

		/// <summary>
		/// Refuses when other formulas need this one and lists their names in the exception.
		/// Otherwise it unhooks the formula from those it uses and removes every alias key; the
		/// name given may itself be an alias.
		/// </summary>
		public void RemoveFormula(string name)
		{
			if (!_formulae.ContainsKey(name))
				throw new ParseException(ParseException.ErrorType.FormulaNotFoundRemoving,"Formula not found");

			Formula form = (Formula)_formulae[name];

			if (form.NeededBy.Count > 0)
			{
				string[] needers = new string[form.NeededBy.Count];
				for (int i=0; i!=needers.Length; i++)
				{
					needers[i] = ((Formula) form.NeededBy[i]).Name;
				}

				throw new ParseException(ParseException.ErrorType.FormulaNeededRemoving,
					"The formula being removed is needed by other formulae",
					-1,-1,null,needers);
			}

			// Remove Dependencies
			foreach (Formula f in form.Needs)
			{
				f.RemoveDependent(form);
			}

			foreach (string a in form.Aliases)
			{
				_formulae.Remove(a);
			}
		}

		/// <summary>
		/// Parses a single expression over all the tokens, with no statement splitting and no
		/// registration.
		/// </summary>
		public Expression ParseExpression(string expr)
		{
			Tokenizer.ParseTokenResult[] tokens = Tokenizer.Tokenize(expr);

			return ExpressionParser.Parse(this,tokens,0,tokens.Length);
		}

		public static bool IsBuiltinFunction(string name)
		{
			return FunctionUtils.GetFunction(name,null) != null;
		}

		public static bool IsOperator(string op)
		{
			switch (op)
			{
				case "+":
				case "-":
				case "*":
				case "/":
				case "=":
				case "<>":
				case "!=":
				case "<":
				case ">":
				case "<=":
				case ">=":
				case ":=":
					return true;
				default: 
					return false;
			}
		}

		/// <summary>
		/// The list holds the price fields with their one-letter forms, the moving-average methods
		/// with their abbreviations, and the logical operators.
		/// </summary>
		public static bool IsKeyword(string word)
		{
			if (_keywordList == null)
			{
				_keywordList = new Hashtable(StringComparer.CurrentCultureIgnoreCase);
				string[] words = {"and","or","not","o","h","l","c","v","open","high","low","close","volume","value","trades","oi","openinterest","points","percent","security",
								  "simple","exponential","timeseries","triangular","weighted","variable","volumeadjusted","s","e","t","tri","w","var"};

				foreach (string keyword in words)
					_keywordList.Add(keyword,null);
			}

			return _keywordList.Contains(word);
		}

		
		/// <summary>
		/// Trims and lowercases the word before checking; null or empty input returns false.
		/// </summary>
		public static bool IsTradeSimKeyword(string word)
        {
            if (string.IsNullOrEmpty(word)) return false;
            
			if (_tradeSimKeywords == null)
			{
				_tradeSimKeywords = new StringCollection();

				_tradeSimKeywords.Add("entryprice");
				_tradeSimKeywords.Add("entrytrigger");
			}

			return _tradeSimKeywords.Contains(word.Trim().ToLower());
		}
		

		internal object GetRegisteredFunctionCall(string call)
		{
			return _functionCalls[call];
		}

		/// <summary>
		/// A later registration of the same call text replaces the earlier one.
		/// </summary>
		internal void RegisterFunctionCall(string call, object obj)
		{
			_functionCalls[call] = obj;
		}

		/// <summary>
		/// Returns a name which does not currently exist and which returns the
		/// given script for this session.. If there are existing numbers
		/// appended to the end of the script, this number is incremented till
		/// a unique name is achieved
		/// </summary>
		public string SuggestFormulaName(string existingName)
		{
			// Strips an existing " (n)" suffix and continues from n+1. For example, "RSI (3)"
			// tries "RSI (4)" first; "RSI" already in use starts at "RSI (2)"; an unused name with
			// no suffix gets "RSI (1)". The loop ends at the first free name.
			string newName = existingName;
			int increment = 1;

			// Does the existing name currently exist
			if (this[existingName] != null) 
				increment = 2;

			if (existingName.EndsWith(")"))
			{
				// Try to work out if it already has a number on it
				try
				{
					Regex reg = new Regex(@"^(.*) \((\d+)\)$");

					Match m = reg.Match(existingName);
					if (m != Match.Empty && m.Groups.Count == 3)
					{
						newName = m.Groups[1].ToString();
						increment = int.Parse(m.Groups[2].ToString())+1;
					}
				}
				catch {}
			}

			while (true)
			{
				string tryName = string.Format("{0} ({1})", newName, increment);
				if (this[tryName] == null)
					return tryName;
				else
					increment++;
			}
		}

		/// <summary>
		/// Uses trailing digits rather than brackets. "ma2" restarts at "ma" with 2, and if that is
		/// taken it tries "ma3". A name with no trailing digits starts at 1, or at 2 when it
		/// already exists. A run of digits too long for int makes int.Parse throw OverflowException
		/// out of this method.
		/// </summary>
		public string SuggestAliaName(string existingName)
		{
			string newName = existingName;
			int increment = 1;

			// Does the existing name currently exist
			if (this._formulae[existingName] != null) 
				increment = 2;

			string endNumStr = "";
			for (int i=existingName.Length-1; i >= 0; i--)
			{
				if (Char.IsDigit(existingName[i]))
					endNumStr = existingName[i]  + endNumStr;
				else
				{
					break;
				}

			}

			if (endNumStr != "")
			{
				newName = existingName.Substring(0,existingName.Length - endNumStr.Length);
				increment = int.Parse(endNumStr);
			}

			while (true)
			{
				string tryName = string.Format("{0}{1}", newName, increment);
				if (this[tryName] == null)
					return tryName;
				else
					increment++;
			}
		}

		/// <summary>
		/// Opens the key read-only; returns false when the key or the value is missing, and
		/// otherwise expects the value to be stored as an integer.
		/// </summary>
		public static bool TestMode
		{
			get
			{
				RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Preferences.RegistryPath,false);
				
				if (key == null)
					return false;

				else if (key.GetValue("TestMode") == null)
					return false;

				return ((int) key.GetValue("TestMode") != 0);
			}
		}

		/// <summary>
		/// Reads the whole script when it is constructed. The file name without its extension
		/// becomes the formula name, and the read-only file attribute becomes the formula's flag.
		/// </summary>
		private class FileDetails
		{
			public string Name;
			public string Data;
			public bool ReadOnly;
            public FormulaType FormulaType;

			public FileDetails(string path, FormulaType type)
			{
                FormulaType = type;

				Name = Path.GetFileNameWithoutExtension ( path );

				FileInfo finfo = new FileInfo(path);
				ReadOnly = (finfo.Attributes & FileAttributes.ReadOnly) != 0;

				using ( Stream filestream = File.OpenRead(path))
				{
					TextReader temp = new StreamReader(filestream);
					// An encrypted file is recognised by its first line matching the encryption
					// header.
					bool isEncrypted = temp.ReadLine() == Encryption.EncryptionHeader;
				
					// The first reader buffers ahead of the line it returned, so the stream is
					// rewound before the contents are decrypted or read again from the start.
					filestream.Seek(0L, SeekOrigin.Begin);

					if (isEncrypted)
						this.Data = Encryption.Decrypt(filestream);
					else
					{
						temp = new StreamReader(filestream);
						this.Data = temp.ReadToEnd();
					}
				}
			}
		}
	}
}
