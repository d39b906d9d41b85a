using System;
using System.Xml;
using System.Collections;
using BelbeNix.BullScript;
using BelbeNix.Utils;

namespace BelbeNix.BullScan
{
	/// <summary>
	/// A scan defined directly by BullScript, either as a complete script or as columns and a filter.
	/// </summary>
	public class BullScriptScan : Scan
	{
		private BullScriptMode _mode;
		private string _bullScript = "";
		private string _filter = "";
		private IList _columns = new ArrayList();

		/// <summary>Constructs an empty BullScriptScan.</summary>
		public BullScriptScan()
			: base(false)
		{
		}

		/// <summary>Constructs an empty BullScriptScan.</summary>
		public BullScriptScan(bool makeName)
			: base(makeName)
		{
		}

		/// <summary>Returns a copy of the BullScriptScan.</summary>
		public override Scan Clone()
		{
			BullScriptScan copy = (BullScriptScan)this.MemberwiseClone();
			copy._columns = new ArrayList();
			foreach (Column column in _columns)
			{
				Column columnCopy = new Column();
				columnCopy.Name = column.Name;
				columnCopy.BullScript = column.BullScript;
				columnCopy.Decimals = column.Decimals;
				copy._columns.Add(columnCopy);
			}
			return copy;
		}

		/// <summary>Reads a BullScriptScan from an XML stream.</summary>
		/// <param name="reader">The XmlReader to read from.</param>
		/// <returns>The BullScriptScan.</returns>
		internal static Scan ReadXmlBullScriptScan(XmlReader reader)
		{
			// Create the new scan
			BullScriptScan scan = new BullScriptScan();

			// Attributes are read first, while the reader is still on the root element.
			while (reader.MoveToNextAttribute())
			{
				if (reader.Name.Equals("defaultScan"))
					scan.OriginalName = reader.Value;
			}

			// Loop through each element in the scan
			XmlHelper helper = new XmlHelper(reader);
			while (helper.ReadThisLevel(true))
			{
				switch (reader.Name)
				{
					case "Information":
						ReadXmlInformation(reader, scan);
						break;
					// A single BullScript element means the whole scan is one script.
					case "BullScript":
						scan.BullScript = ReadXmlBullScript(reader);
						scan.Mode = BullScriptMode.Complete;
						break;
					// A BullScriptParts element switches the scan to column and filter mode.
					case "BullScriptParts":
						ReadXmlBullScriptParts(reader, scan);
						break;
					case "Data":
						ReadXmlData(reader, scan);
						break;
					case "Results":
						ReadXmlResults(reader, scan);
						break;
				}
			}

			// Return the scan
			return scan;
		}

		/// <summary>Reads a BullScript tag from an XML stream.</summary>
		/// <param name="reader">The XmlReader to read from.</param>
		/// <returns>The script.</returns>
		protected static string ReadXmlBullScriptTag(XmlReader reader)
		{
			// Stays null when no BullScript child exists; callers decide the fallback.
			string script = null;

			// Loop through each element in the scan
			XmlHelper helper = new XmlHelper(reader);
			while (helper.ReadThisLevel(true))
			{
				if (reader.Name.Equals("BullScript"))
					script = ReadXmlBullScript(reader);
			}
			return script;
		}

		/// <summary>Reads the BullScript from an XML stream.</summary>
		/// <param name="reader">The XmlReader to read from.</param>
		/// <returns>The BullScript.</returns>
		protected static string ReadXmlBullScript(XmlReader reader)
		{
			// Returns to the element from its attributes so IsEmptyElement applies to the element
			// itself.
			reader.MoveToElement();
			// An empty element has no content, so an empty string is returned without reading.
			if (reader.IsEmptyElement)
				return "";
			else
				return reader.ReadString();
		}

		/// <summary>Reads the BullScript parts from an XML stream.</summary>
		/// <param name="reader">The XmlReader to read from.</param>
		/// <param name="scan">The scan to read into.</param>
		protected static void ReadXmlBullScriptParts(XmlReader reader, BullScriptScan scan)
		{
			// Switch into parts mode
			scan.Mode = BullScriptMode.Columns;
			XmlHelper helper = new XmlHelper(reader);
			while (helper.ReadThisLevel(true))
			{
				switch (reader.Name)
				{
					case "Column":
						ReadXmlColumn(reader, scan);
						break;
					case "Filter":
						scan.Filter = ReadXmlBullScriptTag(reader);
						break;
				}
			}
		}

		/// <summary>Reads a Column tag from an XML stream.</summary>
		/// <param name="reader">The XmlReader to read from.</param>
		/// <param name="scan">The scan to read it into.</param>
		protected static void ReadXmlColumn(XmlReader reader, BullScriptScan scan)
		{
			// Create column
			Column column = new Column();

			// Process attributes
			while (reader.MoveToNextAttribute())
			{
				switch (reader.Name)
				{
					case "name":
						column.Name = reader.Value;
						break;
					case "decimals":
						column.Decimals = XmlConvert.ToInt32(reader.Value);
						break;
				}
			}

			// Process tags
			column.BullScript = ReadXmlBullScriptTag(reader) ?? "";

			// Add the column
			scan.Columns.Add(column);
		}

		/// <summary>Writes the BullScript to an XML stream.</summary>
		/// <param name="writer">The XmlWriter to write to.</param>
		public override void Serialize(XmlWriter writer)
		{
			// Write out the root element
			writer.WriteStartElement("BullScriptScan");
			WriteXmlCommonScanAttributes(writer);
			WriteXmlInformationTag(writer);

			// Write out either a single BullScript block or the parts version
			if (this.Mode == BullScriptMode.Complete)
			{
				// An empty complete script writes no BullScript element.
				if (this.BullScript != null && this.BullScript.Length > 0)
				{
					writer.WriteStartElement("BullScript");
					writer.WriteCData(this.BullScript);
					writer.WriteEndElement();
				}
			}
			else
			{
				// Write the parts of the BullScript out
				writer.WriteStartElement("BullScriptParts");

				// Write out the columns
				foreach (Column column in this.Columns)
				{
					// Write the start of the tag
					writer.WriteStartElement("Column");
					// An empty name is left out; GetBullScript then uses a default name from the
					// column's position.
					if (column.Name != "")
						writer.WriteAttributeString("name", column.Name);

					// Write the decimals
					writer.WriteAttributeString("decimals", XmlConvert.ToString(column.Decimals));
					
					// Write the block out
					if (!column.IsEmpty)
					{
						writer.WriteStartElement("BullScript");
						writer.WriteCData(column.BullScript);
						writer.WriteEndElement();
					}

					// Finish off the tag
					writer.WriteEndElement();
				}

				// Write out the filter
				if (this.Filter.Trim() != "")
				{
					writer.WriteStartElement("Filter");
					writer.WriteStartElement("BullScript");
					writer.WriteCData(this.Filter);
					writer.WriteEndElement();
					writer.WriteEndElement();
				}

				// Finish off the whole thing
				writer.WriteEndElement();
			}

			// Write out the rest
			WriteXmlDataTag(writer);
			WriteXmlResultsTag(writer);
			writer.WriteEndElement();
		}

		/// <summary>Writes the criteria tag to an XML stream.</summary>
		/// <param name="writer">The XmlWriter to write to.</param>
		protected void WriteXmlCriteriaTag(XmlWriter writer)
		{
			// Write out the criteria
			writer.WriteStartElement("BullScript");
			writer.WriteEndElement();
		}

		/// <summary>Gets or sets the BullScript</summary>
		/// <exception cref="ArgumentNullException">New value is null.</exception>
		public string BullScript
		{
			get
			{
				return _bullScript;
			}
			set
			{
				if (value == null)
				{
					throw new  ArgumentNullException("BullScript");
				}
				_bullScript = value;
			}
		}

		/// <summary>Gets or sets the BullScript editing mode.</summary>
		public BullScriptMode Mode
		{
			get
			{
				return _mode;
			}
			set
			{
				_mode = value;
			}
		}

		/// <summary>Gets or sets the Filter.</summary>
		public string Filter
		{
			get
			{
				return _filter;
			}
			set
			{
				_filter = value;
			}
		}

		/// <summary>Gets or sets the Columns</summary>
		/// <exception cref="ArgumentNullException">New value is null.</exception>
		public IList Columns
		{
			get
			{
				return _columns;
			}
			set
			{
				if (value == null)
				{
					throw new  ArgumentNullException("Columns");
				}
				_columns = value;
			}
		}

		/// <summary>Returns the BullScript for this scan.</summary>
		public override string GetBullScript()
		{
			// Check if we have a complete script
			if (this.Mode == BullScriptMode.Complete)
				return this.BullScript;

			// Get the column blocks script
			ScriptBuilder builder = new ScriptBuilder();
			if (this.Columns.Count > 0)
			{
				builder.Append("{Calculations}\r\n");
				int i = 0;
				foreach (Column column in this.Columns)
				{
					// Check the column is not empty
					string variable = Column.Variable(i++);
					if (!column.IsEmpty)
						builder.AddUserScript(column.BullScript, variable, false);
				}
			}

			// Get the filter
			builder.Append("\r\n{Condition}\r\n");
			string filter = this.Filter;
			// A blank filter becomes true, so every security passes.
			if (filter.Trim() == "")
				filter = "true";
			builder.AddUserScript(filter, "filter", false);
			builder.Append("filter;\r\n");

			// Get the column values
			if (this.Columns.Count > 0)
			{
				builder.Append("\r\n{Columns}\r\n");
				int i = 0;
				foreach (Column column in this.Columns)
				{
					// Get the value
					string name = column.Name;
					// A missing name becomes a positional default, e.g. index 1 gives "Col B".
					if (string.IsNullOrEmpty(name))
						name = Column.MakeName(i);
					string variable = Column.Variable(i++);
					// Empty columns produce no output column but still use up their letter.
					if (!column.IsEmpty)
						builder.AppendFormat("[name=\"{0}\"; dp={1}] {2};\r\n", name, column.Decimals, variable);
				}
			}
	
			// Show the resultant script
			return builder.ToString();
		}

		/// <summary>Gets a list of friendly names for the columns this scan returns.</summary>
		/// <returns>An IList of column names.</returns>
		public override IList ColumnNames()
		{
			return new ArrayList();
		}

		/// <summary>This kind of scan has no BullScript info to get.</summary>
		public override void PopulateBullScriptInfo(Parser parser)
		{

		}

		/// <summary>Creates a ScanEditor capable of editing this Scan.</summary>
		/// <returns>The ScanEditor.</returns>
		public override ScanEditor CreateEditor()
		{
			return new BullScriptScanEditor(this);
		}

		/// <summary>Returns a text string describing the scan type.</summary>
		public override string ScanType
		{
			get { return "BullScript Scan"; }
		}

		/// <summary>Class to hold a column.</summary>
		public class Column
		{
			/// <summary>The name for the column.</summary>
			public string Name;
			/// <summary>The BullScript used to compute the value for the column.</summary>
			public string BullScript;
			/// <summary>The number of decimals to use to display it.</summary>
			public int Decimals;

			/// <summary>Gets the name of the variable that should be used for a column.</summary>
			/// <param name="i">The index of the column.</param>
			public static string Variable(int i)
			{
				// Index 0 gives colA and index 2 gives colC; letters follow the character codes
				// from 'A'.
				return "col" + ((char)((int)'A' + i)).ToString();
			}

			/// <summary>Gets the default name that should be used for a column.</summary>
			/// <param name="i">The index of the column.</param>
			public static string MakeName(int i)
			{
				return "Col " + ((char)((int)'A' + i)).ToString();
			}

			/// <summary>Returns true if the column is empty of script.</summary>
			public bool IsEmpty
			{
				get
				{
					return this.BullScript.Trim() == "";
				}
			}
		}

		/// <summary>Checks what's wrong with the scan, if anything.</summary>
		/// <param name="parser">A Parser to check against.</param>
		/// <returns>A description of the error, or null if there isn't one.</returns>
		public override string ValidateScan(Parser parser)
		{
			try
			{
				switch (this.Mode)
				{
					case BullScriptMode.Complete:				// Check there's something there
						// An empty script while notes hold text suggests the script went into the
						// notes.
						if (this.BullScript == "" && Notes != "")
							return "There was no BullScript in this scan.\r\n\r\nHas the BullScript been typed into the notes box by mistake?";

						// Check for a user entry
						int argumentCount = parser.ParseFormula(this.BullScript).GetArguments().Length;
						// Scripts that take input arguments cannot be run as a scan and are
						// rejected.
						if (argumentCount != 0)
							return "There was no BullScript in this scan.\r\nInput functions may not be used here, including 'expression' and 'parameter'.";
						break;

					case BullScriptMode.Columns:				// Check each of the parts
						
						// Define variables so user can use these
						string script;
						string prefix = "";
						int i = 0;
						foreach (Column column in this.Columns)
						{
							// Letter matches Column.Variable, so messages and declared variables
							// use the same column letter.
							char codeSymbol = (char)((int)'A' + i);
							script = column.BullScript;
							if (script != "")
							{
								script = ScriptBuilder.CheckUserScript(parser, script, true, false);
								if (script != null)
									return "There was a problem with the script for column " + codeSymbol.ToString() + ":\r\n" + script;
								// Each checked column declares its variable so the filter can
								// refer to colA, colB and so on when checked alone.
								prefix += "col" + codeSymbol.ToString() + " := 0; ";
							}
							i++;
						}

						// Do the same for the filter
						if (this.Filter.Trim() != "")
						{
							// The filter is checked with the column variables declared before it.
							string filterScript = prefix + this.Filter;
							script = ScriptBuilder.CheckUserScript(parser, filterScript, true, false);
							if (script != null)
								return "There was a problem with the filter script:\r\n" + script;
						}
						break;
				}

				// No problems discovered
				return null;
			}
			catch (ApplicationException e)
			{
				return "A problem was found with the BullScript for this scan:\r\n" + e.Message;
			}
		}
	}
}
