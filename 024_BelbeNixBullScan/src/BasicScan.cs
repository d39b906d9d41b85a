using System;
using System.Collections;
using BelbeNix.BullScript;
using BelbeNix.Utils;
using System.Xml;

namespace BelbeNix.BullScan
{
	/// <summary>
	/// This scan version has criteria only.
	/// </summary>
	public class BasicScan : Scan
	{
		CriteriaCollection _criteria;

		/// <summary>Returns or sets whether criteria will be ANDed (true) or simply added (false).</summary>
		public bool MatchAll
		{
			get
			{
				return _criteria.MatchAll;
			}
			set
			{
				_criteria.MatchAll = value;
			}
		}
	
		/// <summary>Gets or sets the scan's criteria collection.</summary>
		/// <exception cref="ArgumentNullException">The new values are null.</exception>
		public CriteriaCollection Criteria
		{
			get
			{
				return _criteria;
			}
			set
			{
				if (value == null)
				{
					throw new  ArgumentNullException("Criteria");
				}
				_criteria = value;
			}
		}

		/// <summary>Constructs an empty BasicScan.</summary>
		public BasicScan()
			: this(false)
		{
		}

		/// <summary>Constructs an empty BasicScan.</summary>
		public BasicScan(bool makeName)
			: base(makeName)
		{
			// Make the criteria
			_criteria = new CriteriaCollection();
		}

		/// <summary>Makes a copy of the BasicScan.</summary>
		public override Scan Clone()
		{
			// Make the copy
			BasicScan scan = (BasicScan)this.MemberwiseClone();

			// Clone the criteria also...
			scan._criteria = new CriteriaCollection();
			// MemberwiseClone leaves both scans sharing one criteria collection, so the copy gets
			// a new collection of cloned criteria.
			foreach (ICriteria criteria in _criteria)
			{
				scan._criteria.Add(criteria.Clone());
			}

			return scan;
		}

		/// <summary>Reads a BasicScan from an XML stream.</summary>
		/// <param name="reader">The XmlReader to read from.</param>
		/// <returns>The BasicScan.</returns>
		internal static Scan ReadXmlBasicScan(XmlReader reader)
		{
			// Create the new scan
			BasicScan scan = new BasicScan();

			// Attributes are read before the child loop, while the reader is still on the Scan
			// element.
			while (reader.MoveToNextAttribute())
			{
				if (reader.Name.Equals("defaultScan"))
					scan.OriginalName = reader.Value;
			}

			// Loop through each element in the scan
			XmlHelper helper = new XmlHelper(reader);
			while (helper.ReadThisLevel(true))
			{
				// Unrecognised child elements are skipped, so files with extra tags still load.
				switch (reader.Name)
				{
					case "Information":
						ReadXmlInformation(reader, scan);
						break;
					case "Criteria":
						scan.Criteria = CriteriaCollection.Deserialize(reader);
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

		/// <summary>Writes the BasicScan to an XML stream.</summary>
		/// <param name="writer">The XmlWriter to write to.</param>
		public override void Serialize(XmlWriter writer)
		{
			// Write out the root element
			writer.WriteStartElement("Scan");
			// Attributes go on the root element, so they must be written before any child element.
			WriteXmlCommonScanAttributes(writer);
			WriteXmlInformationTag(writer);
			// Child order matches the cases ReadXmlBasicScan recognises; it also accepts them in
			// any order.
			_criteria.Serialize(writer);
			WriteXmlDataTag(writer);
			WriteXmlResultsTag(writer);
			writer.WriteEndElement();
		}

		/// <summary>Returns the BullScript for this scan.</summary>
		public override string GetBullScript()
		{
			ScriptBuilder script = new ScriptBuilder();
			string variableName = "_var";
			// Building the criteria script assigns variables on the criteria; the finally block
			// releases them even if building fails.
			try
			{
				// Add all the criteria
				_criteria.GetBullScript(script, variableName, "filter", true, true);
				script.Append("filter;\r\n\r\n");

				// Add the data columns
				script.Append("{Columns}\r\n");
				// Holds the previous column's attributes so a textformat style does not carry over
				// to the next column.
				IDictionary lastAttributes = null;
				foreach (IValue val in this.Columns)
				{
					// Get the value
					string columnAttributes = "";
					IDictionary attributes = val.GetAttributes();
					if (attributes != null)
					{
						foreach (DictionaryEntry entry in val.GetAttributes())
						{
							columnAttributes += "; " + entry.Key + "=\"" + entry.Value.ToString() + "\"";
						}
					}

					// Make sure there's a default decimals if not specified
					if ((attributes == null) || !(attributes.Contains("dp") || attributes.Contains("textformat")))
						columnAttributes += "; dp=\"3\"";

					// Style any price as headline for Tree View
					if (((lastAttributes != null) && (attributes == null || !attributes.Contains("textformat"))) && lastAttributes.Contains("textformat"))
						columnAttributes += "; textformat=\"default\"";

					// A null column script gives an empty expression; "Date" is emitted as Now.
					string columnScript = val.ColumnBullScript == null ? "" : val.ColumnBullScript.Equals("Date") ? "Now" : val.ColumnBullScript;
					script.AppendFormat("[name=\"{0}\"{1}] {2};\r\n", val.ColumnName, columnAttributes, columnScript);
					lastAttributes = attributes;
				}

				// Add a score value (NEW OVER 2.2)
				if (!MatchAll)
				{
					// The score is the weighted sum as a percentage of all enabled importances.
					// For importances 2 and 3, total is 5 and the column is
					// round(_varScore*100/5).
					int total = 0;
					foreach (ICriteria criteria in this._criteria.EnabledCriteria)
					{
						total += criteria.Importance;
					}
					script.Append("[name=\"Score\"; dp=\"0\"] ");
					if (total > 0)
						script.AppendFormat("round({0}Score*100/{1});\r\n", variableName, total);
					else
						script.Append("100;\r\n");
				}

				// Show the resultant script
				return script.ToString();
			}
			finally
			{
				_criteria.UnassignVariables();
			}
		}

		/// <summary>Returns all the columns used by the script.</summary>
		public IValue[] Columns
		{
			get
			{
				IList list = new ArrayList();
				Hashtable seenCols = new Hashtable();
				// Only enabled criteria contribute columns, in first-seen order.
				foreach (ICriteria criteria in this._criteria.EnabledCriteria)
				{
					// Boolean conditions produce no column.
					if ((criteria is BasicCriteria)
						&& BasicCriteria.IsBoolean(((BasicCriteria)criteria).Condition))
					{
						// Do nothing for binary criteria
					}
					else
					{
						foreach (IValue val in criteria.Values)
						{
							// No need to include a column that contains a value we already know from the summary
							if (val is NumberValue)
								continue;

							string script = val.BullScript;
							// Values with identical BullScript text share one column.
							if (!seenCols.Contains(script))
							{
								seenCols.Add(script, null);
								list.Add(val);
							}
						}
					}
				}
				IValue[] vals = new IValue[list.Count];
				list.CopyTo(vals, 0);
				return vals;
			}
		}

		/// <summary>Gets a list of friendly names for the columns this scan returns.</summary>
		/// <returns>An IList of column names.</returns>
		public override IList ColumnNames()
		{
			IValue[] values = this.Columns;
			ArrayList names = new ArrayList();
			foreach (IValue val in values)
			{
				names.Add(val.ColumnName);
			}
			// Score is added last, matching where GetBullScript writes its Score column.
			if (!(this.Criteria.MatchAll))
				names.Add("Score");
			return names;
		}

		/// <summary>Populates the criteria with functions from the parser.</summary>
		/// <param name="parser">The Parser to retrieve information from.</param>
		public override void PopulateBullScriptInfo(Parser parser)
		{
			// Validate arguments
			if (parser == null)
			{
				throw new  ArgumentNullException("parser");
			}

			// Retrieve BullScript info for each criteria
			foreach (ICriteria criteria in Criteria)
			{
				criteria.PopulateBullScriptInfo(parser);
			}
		}

		/// <summary>Creates a ScanEditor capable of editing this Scan.</summary>
		/// <returns>The ScanEditor.</returns>
		public override ScanEditor CreateEditor()
		{
			return new BasicScanEditor(this);
		}

		/// <summary>Returns a text string describing the scan type.</summary>
		public override string ScanType
		{
			get { return "Normal Scan"; }
		}

		/// <summary>Checks what's wrong with the scan, if anything.</summary>
		/// <param name="parser">A Parser to check against.</param>
		/// <returns>A description of the error, or null if there isn't one.</returns>
		public override string ValidateScan(Parser parser)
		{
			// There's no validatoin ...
			return null;
		}

		/// <summary>Returns the criteria that provide linking.</summary>
		public override CriteriaCollection LinkingCriteria()
		{
			// Disabled criteria take no part in linking.
			return this.Criteria.EnabledCriteria;
		}
	}
}
