/*
 * Wraps a call to a named indicator formula as a scan value, holding its argument list and the
 * output index chosen. The class reads and writes an Indicator XML element whose Argument children
 * carry a type tag. It turns the same data into script text: formula("Name[n]", args…) in general,
 * or ma(...) for a plain moving average. It also builds descriptions and column headers.
 * PopulateBullScriptInfo must run against a parser before the marker and ribbon flags, the output
 * name and the ribbon column mask hold real values. Those fields are not part of the XML form, so
 * an object returned by Deserialize holds their defaults until that call. Ribbon outputs are
 * combined with every earlier output so that only the first true output counts.
 */
using System;
using System.Xml;
using System.Collections;
using BelbeNix.BullScript;
using System.Collections.Specialized;
using System.Runtime.Serialization;
using System.Security.Permissions;
using BelbeNix.Utils;

namespace BelbeNix.BullScan
{
	/// <summary>
	/// Summary description for IndicatorValue.
	/// </summary>
	[Serializable]
	public class IndicatorValue : ModifyableValue, ISerializable
	{
		//----------------------------------------------------------------------
		private string _indicatorName;
		/// <summary>
		/// The elements may be null, int, double, string, DateTime or ExpressionArgument; Serialize
		/// throws on any other kind.
		/// </summary>
		private object[] _arguments;
		/// <summary>
		/// The user column alias returned by Name and ColumnName.
		/// </summary>
		private string _name = null;
		/// <summary>
		/// These three fields are set only by PopulateBullScriptInfo and are read by ColumnName,
		/// BullScriptRaw, Description and ColumnBullScript.
		/// </summary>
		[NonSerialized] private bool _isMarker;
		[NonSerialized] private bool _isRibbon;
		[NonSerialized] private string _outputName;
		/// <summary>
		/// Stored 0-based; BuildFormula adds a "[n]" suffix only when the index is above 0.
		/// </summary>
		private int _resultIndex = 0;	// Note: This is 0-based.
		/// <summary>
		/// The "{0}" placeholder receives the argument list from BuildArgList. For ribbon outputs
		/// it is replaced by a nested if-chain.
		/// </summary>
		[NonSerialized] private string _colScriptMask = "{0}";

		//----------------------------------------------------------------------
		public IndicatorValue()
		{

		}

		//----------------------------------------------------------------------
		protected IndicatorValue(SerializationInfo info, StreamingContext context)
		: base(info, context)
		{
			Serialization.DeSerialize(this, info, context, typeof(IndicatorValue));
		}

		//----------------------------------------------------------------------
		[SecurityPermission(SecurityAction.LinkDemand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData (info, context);
			Serialization.Serialize(this, info, context, typeof(IndicatorValue));
		}

		//----------------------------------------------------------------------
		public override void Serialize(XmlWriter writer)
		{
			writer.WriteStartElement("Indicator");

			writer.WriteAttributeString("name", _indicatorName);
			// Written 0-based through XmlConvert, so output index 2 is stored as result="2".
			writer.WriteAttributeString("result", System.Xml.XmlConvert.ToString(_resultIndex));
			if (_name != null && _name.Length > 0)
				writer.WriteAttributeString("alias", _name);

			// A null or empty argument array both produce no Arguments element. Reading back gives
			// null, because ReadXmlArguments assigns only when it found at least one Argument.
			if (_arguments != null && _arguments.Length != 0)
			{
				writer.WriteStartElement("Arguments");
				foreach (object arg in _arguments)
				{
					writer.WriteStartElement("Argument");
					// The type tag lets ReadXmlArgument rebuild the same CLR type; for example the
					// int 14 becomes <Argument type="int">14</Argument>.
					if (arg == null)
						writer.WriteAttributeString("type", "null");
					else if (arg is ExpressionArgument)
					{
						ExpressionArgument ea = (ExpressionArgument)arg;
						writer.WriteAttributeString("type", "expression");
						// The alias is written only when it differs from the formula. On read, a
						// missing alias falls back to the formula, so the display text survives
						// the round trip.
						if (ea.Display != ea.Formula)
							writer.WriteAttributeString("alias", ea.Display);
						writer.WriteString(ea.Formula);
					}
		 			else if (arg is int)
					{
						writer.WriteAttributeString("type", "int");
						writer.WriteString(XmlConvert.ToString((int)arg));
					}
					else if (arg is double)
					{
						writer.WriteAttributeString("type", "double");
						// XmlConvert gives culture-invariant text, so 0.5 is written as "0.5"
						// whatever the locale.
						writer.WriteString(XmlConvert.ToString((double)arg));
					}
		 			else if (arg is string)
					{
						writer.WriteAttributeString("type", "string");
						writer.WriteString((string)arg);
					}
					else if (arg is DateTime)
					{
						writer.WriteAttributeString("type", "date");
						writer.WriteString(XmlConvert.ToString((DateTime)arg));
					}
					else
						throw new ApplicationException("Unknown argument: " + arg.GetType().Name);

					writer.WriteEndElement(); // Argument
				}
				writer.WriteEndElement(); // Arguments
			}

			ModifySerialize(writer);

			writer.WriteEndElement(); // Indicator
		}

		//----------------------------------------------------------------------
		public static IndicatorValue Deserialize(XmlReader reader)
		{
			// Unknown attributes are ignored, and a missing "name" leaves IndicatorName null.
			IndicatorValue iv = new IndicatorValue();

			// Read attributes.
			while (reader.MoveToNextAttribute())
			{
				switch (reader.Name)
				{
					case "name":	iv._indicatorName = reader.Value; break;
					// Unknown attributes are ignored, and a missing "result" keeps the default of
					// 0.
					case "result":	iv._resultIndex = XmlConvert.ToInt32(reader.Value); break;
					case "alias":	iv._name = reader.Value; break;
				}
			}

			// Read nested elements.
			reader.MoveToElement();

			XmlHelper helper = new XmlHelper(reader);
			while (helper.ReadThisLevel(true))
			{
				// Child elements other than Arguments and Modifier are ignored.
				switch (reader.Name)
				{
					case "Arguments": ReadXmlArguments(reader, iv); break;
					case "Modifier": iv.ReadXmlModifier(reader); break;
				}
			}

			return iv;
		}

		//----------------------------------------------------------------------
		private static void ReadXmlArguments(XmlReader reader, IndicatorValue res)
		{
			// An empty <Arguments/> leaves Arguments null, the same as having no element.
			if (reader.IsEmptyElement)
				return;

			ArrayList args = new ArrayList();
			XmlHelper helper = new XmlHelper(reader);
			while (helper.ReadThisLevel(true))
			{
				// Non-Argument children are skipped, and arguments keep their document order.
				if (reader.Name == "Argument")
					args.Add(ReadXmlArgument(reader));
			}
			if (args.Count > 0)
				res.Arguments = (object[])args.ToArray(typeof(object));
		}

		//----------------------------------------------------------------------
		private static object ReadXmlArgument(XmlReader reader)
		{
			string type = null;
			string alias = null;

			// Read attributes.
			if (reader.MoveToAttribute("type"))
				type = reader.Value;
			else
				throw new ApplicationException("Missing type attribute in Argument tag.");

			if (reader.MoveToAttribute("alias"))
				alias = reader.Value;

			// All the values are their text value.
			reader.MoveToElement();
			// Each value is the element's text content, converted according to the type tag.
			switch (type)
			{
				case "null":	return null;
				case "int":		return XmlConvert.ToInt32(reader.ReadString());
				case "double":	return XmlConvert.ToDouble(reader.ReadString());
				case "string":	return reader.ReadString();
				case "date":	return XmlConvert.ToDateTime(reader.ReadString());
				case "expression":
					ExpressionArgument ea = new ExpressionArgument();
					ea.Formula = reader.ReadString();
					// A missing alias means the display text equals the formula, which is what
					// Serialize omits.
					ea.Display = alias != null ? alias : ea.Formula;
					return ea;
			}

			// Unknown type.
			throw new ApplicationException("Unknown Argument type attribute.");
		}

		//----------------------------------------------------------------------
		public string IndicatorName
		{
			get	{ return _indicatorName; }
			set {_indicatorName = value; }
		}

		//----------------------------------------------------------------------
		public bool IsMarker
		{
			get	{ return _isMarker; }
		}

		//----------------------------------------------------------------------
		public bool IsRibbon
		{
			get	{ return _isRibbon; }
		}

		//----------------------------------------------------------------------
		public override string ColumnName
		{
			get
			{
				// First, check for a user defined column alias (called "Name" in this class).
				if (Name != null && Name.Length > 0)
					return Name;
				// The alias takes precedence, and ModifyColumnName is not applied to it. Otherwise
				// the name is abbreviated when an output name that differs from the indicator name
				// is set, or when the name is longer than 10 characters.
				string columnName = _indicatorName;
				// Build full column name.
				if ((_outputName != null && _outputName != columnName) || _indicatorName.Length > 10)
					columnName = BelbeNix.Utils.StringTools.MakeAcronym(columnName, 6);
				// This compares against the possibly abbreviated name. For example, "RSI" with
				// output "Signal" gives MakeAcronym("RSI", 6) + " Signal", while output "RSI"
				// leaves plain "RSI".
				if (_outputName != null && _outputName != columnName)
					columnName += " " + _outputName;
				return ModifyColumnName(columnName);
			}
		}

		//----------------------------------------------------------------------
		public string OutputName
		{
			get	{ return _outputName; }
			set {_outputName = value; }
		}

		//----------------------------------------------------------------------
		public int ResultIndex
		{
			get	{ return _resultIndex; }
			set {_resultIndex = value; }
		}

		//----------------------------------------------------------------------
		public object[] Arguments
		{
			get	{ return _arguments; }
			set {_arguments = value; }
		}

		//----------------------------------------------------------------------
		public override string BullScriptRaw
		{
			get
			{
				// Special case for plot("MA",...)
				try
				{
					// The shortcut applies when there is no marker and either exactly 3 arguments,
					// or 5 whose 4th and 5th are zero. It emits them in the order ma(arg0, arg2,
					// arg1), so [C, "Simple", 14] becomes ma(C,14,"Simple"). A null argument array
					// throws here, and the empty catch falls through to the general form.
					if (_indicatorName == "Moving Average")
					{
						if (_arguments.Length == 3 || _arguments.Length == 5)
						{
							if (!IsMarker)	// Not a marker.
							{
								if (_arguments.Length == 3 ||	// We now need no offset or shift, or if there is offset or shifts, they must be no zero.
									!(ArgIsNotZero(3) || ArgIsNotZero(4)))
									return string.Format("ma({0},{2},{1})", GetArgString(_arguments[0]), GetArgString(_arguments[1]), GetArgString(_arguments[2]));
							}
						}
					}
				}
				catch	// If we cant use MA faster plot script, then dont worry
				{}

				// In the general form, the quoted indicator name is followed by all arguments in
				// stored order.
				string allArgs = BuildArgList();

				// A non-ribbon value, or output 0 of a ribbon, needs a single formula call.
				if (!_isRibbon || _resultIndex==0)
					return BuildFormula(_indicatorName, allArgs, _resultIndex);

				// Ribbon indicators needs to check all previous output values as well.
				string all = "";
				// For output index 2 this gives ((not formula("X", a)) and (not formula("X[2]",
				// a)) and formula("X[3]", a)).
				for (int i=0; i<_resultIndex; i++)
					all += "(not " + BuildFormula(_indicatorName, allArgs, i) + ") and ";
				all += BuildFormula(_indicatorName, allArgs, _resultIndex);
				return "(" + all + ")";
			}
		}

		//----------------------------------------------------------------------
		private string BuildFormula(string indicatorName, string argList, int index)
		{
			// Converts the 0-based index to a 1-based script suffix: index 1 gives "Name[2]".
			string ind = "";
			if (index > 0)
				ind = "[" + (index+1).ToString() + "]";
			return "formula(\"" + indicatorName + ind + "\"" + argList + ")";
		}
		//----------------------------------------------------------------------
		private string BuildArgList()
		{
			// Each argument is prefixed with ", " so the list can follow the quoted name directly;
			// with no arguments it is "".
			string res = "";
			if (_arguments != null)
			{
				foreach (object arg in _arguments)
					res += ", " + GetArgString(arg);
			}

			return res;
		}
		//----------------------------------------------------------------------
		private string GetArgString(object arg)
		{
			// A null argument yields empty text. The type checks below then override the default
			// ToString text.
			string res = arg != null ? arg.ToString() : "";

			if (arg is BelbeNix.BullScript.ExpressionArgument)
				res = ((ExpressionArgument)arg).Formula;
			if (arg is DateTime)
			{
				DateTime dt = (DateTime)arg;
				// A value with no time part uses date(y,M,d); any other value also gets hour,
				// minute and second.
				if (dt == dt.Date)
					res = string.Format("date({0:yyyy,M,d})", dt);
				else
					res = string.Format("date({0:yyyy,M,d,H,m,s})", dt);
			}
			if (arg is string)
				res = "\"" + res + "\"";
			if (arg is double)
				res = ((double)arg).ToString("0.##################", System.Globalization.CultureInfo.InvariantCulture);
			return res;
		}
		//----------------------------------------------------------------------
		public override string Description
		{
			get
			{
				switch (_indicatorName)
				{
					case "Moving Average":
						return DescriptionMA();
				}
				return DescriptionDefault();
			}
		}
		//----------------------------------------------------------------------
		private string DescriptionMA()
		{
			try
			{
				// The checks mirror the ma(...) shortcut in BullScriptRaw, so the short
				// description appears exactly when the short script would.
				if (IsMarker)
					return DescriptionDefault();

				if (_arguments.Length != 3 && _arguments.Length != 5)
					return DescriptionDefault();

				if (_arguments.Length == 5)
				{
					if (ArgIsNotZero(3) || ArgIsNotZero(4))
						return DescriptionDefault();
				}

				// Arguments whose text is C, Simple and 14 give "14 bar simple MA of C".
				string descr = string.Format("{2} bar {1} MA of {0}", _arguments[0], _arguments[1].ToString().ToLower(), _arguments[2]);
				return ModifyDescription(descr);
			}
			catch
			{
				// Any exception, such as a null argument array, falls back to the generic text.
				return DescriptionDefault();
			}
		}

		//----------------------------------------------------------------------
		private bool ArgIsNotZero(int argId)
		{
			// Callers pass 3 or 4 only once the array is known to have 5 elements.
			object arg = _arguments[argId];

			// Only an int or double equal to zero counts as zero. A null, string or expression
			// argument counts as non-zero and so blocks the MA shortcut.
			if (arg is double && (double)arg == 0.0)
				return false;
			if (arg is int && (int)arg == 0)
				return false;
			return true;
		}

		//----------------------------------------------------------------------
		private string DescriptionDefault()
		{
			string args = "";
			if (_arguments != null)
			{
				foreach (object arg in _arguments)
				{
					if (args.Length > 0)
						args += ", ";
					if (arg is DateTime)
					{
						DateTime dt = (DateTime)arg;
						// Dates use the current culture: the short date pattern when there is no
						// time part, otherwise the general pattern.
						if (dt == dt.Date)
							args += dt.ToString("d");
						else
							args += dt.ToString("g");
					}
					else
						args += arg.ToString();
				}
				if (args.Length > 0)
					args = " (" + args + ")";
			}

			string descr = _indicatorName + args;
			// The output name is appended only when it differs from the indicator name, mirroring
			// ColumnName.
			if (_outputName != null && _outputName != _indicatorName)
				descr += " " + _outputName;
			return ModifyDescription(descr);
		}
		//----------------------------------------------------------------------
		public string Name
		{
			get {return _name != null ? _name : "";}
			set {_name = value;}
		}
		//----------------------------------------------------------------------
		public override bool CacheInVariable
		{
		 	get { return true; }
		}
		//----------------------------------------------------------------------
		public override IDictionary GetAttributes()
		{
			return null;
		}
		//----------------------------------------------------------------------
		public override string ColumnBullScript
		{
			get
			{
				// A non-marker uses the base script. A marker that is not a ribbon wraps the base
				// script so the column shows "True" or "False".
				if (!_isMarker)
					return base.ColumnBullScript;
				if (!_isRibbon)
					return string.Format("if({0},\"True\",\"False\")", base.ColumnBullScript);
				string allArgs = BuildArgList();
				// For two outputs named Up and Down the mask becomes if(formula("X",
				// a),"Up",if(formula("X[2]", a),"Down",undefined)), which ModifyBullScript then
				// adjusts.
				return ModifyBullScript(string.Format(_colScriptMask, allArgs));
			}
		}
		//----------------------------------------------------------------------
		public override void PopulateBullScriptInfo(Parser parser)
		{
			int dayOffset;
			decimal percentOffset;
			try
			{
				// May rewrite the indicator name and arguments in place. A non-zero day offset
				// adds to DaysAgo, and a percent offset of −5 becomes a Minus change of 5 with
				// Percent set.
				LegacyScript.ConvertLegacyScript(parser, ref _indicatorName, ref _arguments, out dayOffset, out percentOffset);
				if (dayOffset != 0)
					DaysAgo += dayOffset;
				if (percentOffset != decimal.Zero)
				{
					ChangeType = percentOffset>decimal.Zero ? ChangeType.Plus : ChangeType.Minus;
					Percent = true;
					ChangeAmount = (double)Math.Abs(percentOffset);
				}
				// An unknown indicator returns here with the flags and output name left unchanged.
				Formula f = parser[_indicatorName];
				if (f == null)
					return;
				StringDictionary info = f.GetPlotAttributes(_resultIndex);
				if (info == null)
					return;
				if (info.ContainsKey("name"))
					_outputName = info["name"];
				// The comparison is case-insensitive. Every ribbon output is treated as a marker.
				_isRibbon = (info.ContainsKey("target") && info["target"].ToLower() == "ribbon");
				// Need to find out if this is a marker plot, so we can generate the appropriate ColumnScript.
				_isMarker = _isRibbon || f.IsMarkerPlot(_resultIndex);

				// Add an expression argument for any string arguments so that they get parsed on compile.
				try
				{
					UserArgument[] uargs = f.GetArguments();
					if (_arguments != null && uargs != null && uargs.Length == _arguments.Length)
					{
						for (int i=0; i<uargs.Length; i++)
						{
							// Applies only when the argument counts match. A string passed to a
							// parameter not declared as String becomes an expression, so
							// GetArgString writes it unquoted.
							if (_arguments[i] is string && uargs[i].Type != ArgumentType.String)
								_arguments[i] = new ExpressionArgument((string)_arguments[i]);
						}
					}
				}
				catch {} // Wont work for buildin indicator

				if (_isRibbon)
				{
					_colScriptMask = "undefined";
					// The chain is built from the last output back to the first, so output 0 is
					// the outermost test. Quotes in output names are backslash-escaped, and a
					// missing name gives "".
					for (int i=f.Outputs-1; i>=0; i--)
					{
						info = f.GetPlotAttributes(i);
						string name = info.ContainsKey("name") ? info["name"].Replace("\"", "\\\"") : "";
						_colScriptMask = "if(" + BuildFormula(_indicatorName, "{0}", i) + ",\"" + name + "\"," + _colScriptMask + ")";
					}
				}
			}
			catch {}		// Thrown if we can't find indicator. This is OK, as it may be defined by the portfolio using plugin.
		}
		//----------------------------------------------------------------------
	}
}
