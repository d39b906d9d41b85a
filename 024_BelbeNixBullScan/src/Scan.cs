/*
 * Defines the abstract scan model: common settings exposed as properties, plus shared XML read and
 * write helpers that subclasses call from their own serialization code. Deserialize(path) opens a
 * file, Deserialize(Stream, string) picks the binary or XML format from the first byte, and
 * Deserialize(XmlReader) checks the schema version and dispatches on the root element name to a
 * subclass reader. Subclasses supply the BullScript, column names, editor, validation and cloning.
 * EffectiveBarsToLoad and EffectiveScanDate turn the stored -1 and DateTime.MaxValue markers into
 * concrete values for a run.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using BelbeNix.BullCharts.Common;
using BelbeNix.BullScript;
using BelbeNix.Collections;
using BelbeNix.Controls;
using BelbeNix.Data;
using BelbeNix.Utils;

namespace BelbeNix.BullScan
{
	/// <summary>
	/// The base class for scans. Implements the most basic functionality
	/// </summary>
	public abstract class Scan : IDirectoryItem, ICloneable
	{
		#region CONSTANTS
		/// <summary>
		/// Written into every saved scan as schemaVersion, and files with a larger value are
		/// refused on load. For example, 1.2 is rejected, while 1.0 or a missing attribute (read as
		/// 0) is accepted.
		/// </summary>
		private static readonly decimal SchemaVersion = 1.1M;
		#endregion

		#region Member Variables
		private string _name = "Scan";
		private string _originalName;
		private string _description = "";
		private string _category = "";
		private string _author = "";
		private string _notes = "";
		private string _notesFormat = "text/rtf";
		private string _sortColumn = "Symbol";
		private SortDir _sortDir;
		/// <summary>
		/// -1 means no row limit and is written as "all".
		/// </summary>
		private int _limitRows = -1;
		/// <summary>
		/// -1 means automatic: EffectiveBarsToLoad derives a count from the script, and the file
		/// stores "auto".
		/// </summary>
		private int _barsToLoad = -1;
		private bool _liveScan;
		private Period _period = Period.Daily;
		private BelbeNix.BullCharts.Common.SecurityGroupCollection _symbolGroups;
		private bool _snapshotScanOnly;
		private InterdayMode _interdayMode;
		/// <summary>
		/// DateTime.MaxValue means no fixed date. EffectiveScanDate then looks up the latest data,
		/// and UseLiveScan can be true.
		/// </summary>
		private DateTime _scanDate = DateTime.MaxValue;
		private string _fileName;
		private bool _newlyCreatedScan;
		#endregion

		abstract public Scan Clone();

		abstract public void Serialize(System.Xml.XmlWriter writer);

		abstract public void PopulateBullScriptInfo(Parser parser);

		abstract public string GetBullScript();

		abstract public IList ColumnNames();

		abstract public ScanEditor CreateEditor();

		#region Construction
		public Scan() : this(false)
		{
		}

		/// <summary>
		/// With makeName true, the name comes from ScanCollection.Scans.CreateName using
		/// DefaultName; otherwise it stays "Scan". A fresh group collection is always created, so
		/// SymbolGroups is non-null unless a caller assigns null.
		/// </summary>
		public Scan(bool makeName)
		{
			if(makeName)
				_name = ScanCollection.Scans.CreateName(DefaultName);

			_symbolGroups = new BelbeNix.BullCharts.Common.SecurityGroupCollection();
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Routes ICloneable callers to the subclass's typed Clone.
		/// </summary>
		object ICloneable.Clone()
		{
			return this.Clone();
		}
		#endregion

		#region Serialisation
		public static Scan Deserialize(string path)
		{
			using(Stream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
			{
				// The name built from the file name replaces any name read from inside the file.
				// FileName is set only when loading returned a scan.
				string scanName = BelbeNix.Utils.Path.FileNameToText(System.IO.Path.GetFileNameWithoutExtension(path));
				Scan scan = Deserialize(fs, scanName);

				if(scan != null)
					scan.FileName = path;
				return scan;
			}
		}

		public static Scan Deserialize(Stream stream, string scanName)
		{
			Scan loadedScan = null;

			int firstByte = stream.ReadByte();
			// Seeking back requires a seekable stream. An empty stream makes ReadByte return -1
			// and is treated as XML.
			stream.Seek(0, SeekOrigin.Begin);

			// The first byte will be 0 if it is a BinaryScan, as the first byte of content in a
			// .sc file is always the ' ' at the beginning of new XmlDocument()
			if(firstByte == 0)
			{
				loadedScan = BinaryScan.Deserialize(stream);
			}
			else
			{
				// Disposing the StreamReader also closes the underlying stream.
				using(StreamReader reader = new StreamReader(stream))
				{
					XmlTextReader xmlRdr = new XmlTextReader(reader);
					
					xmlRdr.MoveToContent();
					loadedScan = Deserialize(xmlRdr);
				}
			}

			if(loadedScan != null)
				loadedScan.Name = scanName;
			return loadedScan;
		}

		/// <summary>
		/// Expects the reader on the root element, and appVersion only enriches the error message.
		/// After the attributes are scanned, the reader returns to the element so the subclass
		/// reader starts there. An unknown root name throws.
		/// </summary>
		public static Scan Deserialize(XmlReader reader)
		{
			if(reader.IsEmptyElement)
				throw new System.ApplicationException("Scan file was empty.");

			// Check the version
			decimal schemaVersion = 0;
			string appVersion = "";
			while(reader.MoveToNextAttribute())
			{
				if(reader.Name=="schemaVersion")
					schemaVersion = XmlConvert.ToDecimal(reader.Value);
				if(reader.Name=="appVersion")
					appVersion = " Version " + reader.Value + ".";
			}

			if(schemaVersion > SchemaVersion)
				throw new System.ApplicationException("Scan was created with newer version of BullCharts." + appVersion);

			reader.MoveToElement();

			switch(reader.Name)
			{
				case "Scan":
					return BasicScan.ReadXmlBasicScan(reader);

				case "BullScriptScan":
					return BullScriptScan.ReadXmlBullScriptScan(reader);

				case "TradeSimScan":
					return BelbeNix.BullScan.TradeSim.TradeSimScan.ReadXmlTradeSimScan(reader);

				default:
					throw new System.ApplicationException("Scan file type '" + reader.Name + "' is not recognised.");
			}
		}

		#region ReadXmlInformation
		protected static void ReadXmlInformation(XmlReader reader, Scan scan)
		{
			XmlHelper helper = new XmlHelper(reader);
			// Only Name, Description, Category, Author and Notes children are handled; other
			// elements at this level are ignored here.
			while(helper.ReadThisLevel(true))
			{
				switch(reader.Name)
				{
					case "Name":
						scan.Name = reader.ReadString();
						break;
					case "Description":
						scan.Description = reader.ReadString();
						break;
					case "Category":
						scan.Category = reader.ReadString();
						break;
					case "Author":
						scan.Author = reader.ReadString();
						break;				
					case "Notes":
						ReadXmlNotes(reader, scan);
						break;				
				}
			}
		}
		#endregion

		#region ReadXmlData
		protected static void ReadXmlData(XmlReader reader, Scan scan)
		{
			// Each attribute is parsed in its own try, so a malformed value is skipped and the
			// property keeps its previous value. If both includeCurrent and rollingPeriod are
			// true, whichever comes later wins; false values leave InterdayMode unchanged.
			while(reader.MoveToNextAttribute())
			{
				try
				{
					switch(reader.Name)
					{
						case "bars":
							if(reader.Value=="auto")
								scan._barsToLoad = -1;
							else
								scan.BarsToLoad = XmlConvert.ToInt32(reader.Value);
							break;
						case "live":
							scan.LiveScan = XmlConvert.ToBoolean(reader.Value);
							break;
						case "period":
							scan.Period = PeriodInfo.Parse(reader.Value);
							break;
						case "includeCurrent":
							if(XmlConvert.ToBoolean(reader.Value))
								scan.InterdayMode = InterdayMode.IncludePartial;
							break;
						case "rollingPeriod":
							if(XmlConvert.ToBoolean(reader.Value))
								scan.InterdayMode = InterdayMode.Rolling;
							break;
					}
				}
				catch
				{}			
			}

			// SymbolGroups
			XmlHelper helper = new XmlHelper(reader);
			// Child elements other than SymbolGroups are ignored.
			while(helper.ReadThisLevel(true))
			{
				if(reader.Name == "SymbolGroups")
					ReadXmlSymbolGroups(reader, scan);
			}
		}
		#endregion

		#region ReadXmlResults
		protected static void ReadXmlResults(XmlReader reader, Scan scan)
		{
			// Each attribute failure is swallowed here too. "dir" gives ascending only for exactly
			// "asc"; any other text gives descending.
			while(reader.MoveToNextAttribute())
			{
				try
				{
					switch(reader.Name)
					{
						case "sort":
							scan.SortColumn = reader.Value;
							break;
						case "dir":
							scan.SortDirection = reader.Value=="asc"?SortDir.Ascending:SortDir.Descending;
							break;
						case "rows":
							if(reader.Value=="all")
								scan.LimitRows = -1;
							else
								scan.LimitRows = XmlConvert.ToInt32(reader.Value);
							break;
					}
				}
				catch
				{}
			}
		}
		#endregion

		#region ReadXmlSymbolGroups
		protected static void ReadXmlSymbolGroups(XmlReader reader, Scan scan)
		{
			// Existing groups are cleared first, so a SymbolGroups element replaces them rather
			// than merging. Needs Preferences.SymbolGroupReader set; a group that throws or comes
			// back null is skipped.
			scan.SymbolGroups.Clear();
			XmlHelper helper = new XmlHelper(reader);

			while(helper.ReadThisLevel(true))
			{
				try
				{
					BelbeNix.BullCharts.Common.ISecurityGroup group = Preferences.SymbolGroupReader.ReadXmlSecurityGroup(reader);

					if(group != null)
						scan.SymbolGroups.Add(group);
				}
				catch {}
			}
		}
		#endregion

		#region ReadXmlNotes
		protected static void ReadXmlNotes(XmlReader reader, Scan scan)
		{
			// Notes default to plain text when no type attribute is present.
			scan.NotesFormat = "text/plain";

			while(reader.MoveToNextAttribute())
			{
				if(reader.Name=="type")
				{
					// An unrecognised type returns before the content is read, so Notes keeps its
					// previous value.
					if(reader.Value=="text/rtf" || reader.Value=="text/plain")
						scan.NotesFormat = reader.Value;
					else
						return;
				}
			}
			// Returns the reader from the attributes to the element so ReadString reads the notes
			// text.
			reader.MoveToElement();
			scan.Notes = reader.ReadString();
		}
		#endregion

		#region WriteXmlCommonScanAttributes
		protected void WriteXmlCommonScanAttributes(XmlWriter writer)
		{
			writer.WriteAttributeString("schemaVersion", XmlConvert.ToString(SchemaVersion));
			writer.WriteAttributeString("appName", Preferences.AppName);
			writer.WriteAttributeString("appVersion", Preferences.ProductVersionWithoutFourth());
			// defaultScan is written only when OriginalName is non-empty and differs from the
			// current name.
			if (OriginalName != null && OriginalName.Length > 0 && OriginalName != Name)
				writer.WriteAttributeString("defaultScan", OriginalName);
		}
		#endregion

		#region WriteXmlInformationTag
		protected void WriteXmlInformationTag(XmlWriter writer)
		{
			// Information
			writer.WriteStartElement("Information");
			writer.WriteElementString("Name", _name);

			WriteIfUsed(writer, "Description", _description);
			WriteIfUsed(writer, "Category", _category);
			WriteIfUsed(writer, "Author", _author);
			// The length check guarantees at least one character before the last one is inspected.
			// CDATA keeps RTF markup unescaped.
			if(_notes != null && _notes.Length > 0)
			{
				writer.WriteStartElement("Notes");
				writer.WriteAttributeString("type", _notesFormat);
				string notes = _notes;

				// The notes boxes seems to add an extra \0 at the end of the content
				if(notes[notes.Length-1] == '\0')
					notes = notes.Substring(0, notes.Length - 1);

				writer.WriteCData(notes);
				writer.WriteEndElement();
			}

			writer.WriteEndElement();
		}
		#endregion

		#region WriteXmlDataTag
		protected void WriteXmlDataTag(XmlWriter writer)
		{
			// Data
			writer.WriteStartElement("Data");
			writer.WriteAttributeString("bars", _barsToLoad == -1 ? "auto" : XmlConvert.ToString(_barsToLoad));
			writer.WriteAttributeString("period", PeriodInfo.ToString(_period));
			writer.WriteAttributeString("live", XmlConvert.ToString(_liveScan));

			// The interday flags are written only for periods ordered after Daily. On load, their
			// absence leaves InterdayMode as the scan already holds it.
			if(_period > Period.Daily)
			{
				writer.WriteAttributeString("includeCurrent", XmlConvert.ToString(_interdayMode == InterdayMode.IncludePartial));
				writer.WriteAttributeString("rollingPeriod", XmlConvert.ToString(_interdayMode == InterdayMode.Rolling));
			}

			if(this.SymbolGroups != null)
			{
				writer.WriteStartElement("SymbolGroups");
				foreach(BelbeNix.BullCharts.Common.ISecurityGroup group in this.SymbolGroups)
					group.Serialize(writer);
				writer.WriteEndElement();
			}

			writer.WriteEndElement();
		}
		#endregion

		#region WriteXmlResultsTag
		protected void WriteXmlResultsTag(XmlWriter writer)
		{
			// Results
			writer.WriteStartElement("Results");
			// Sort and direction are omitted when the column is "Score", so on load SortColumn and
			// SortDirection keep the values the scan already has.
			if(_sortColumn != "Score")
			{
				writer.WriteAttributeString("sort", _sortColumn);
				writer.WriteAttributeString("dir", _sortDir==SortDir.Ascending ? "asc" : "desc");
			}
			writer.WriteAttributeString("rows", _limitRows==-1 ? "all" : XmlConvert.ToString(_limitRows));
			writer.WriteEndElement();
		}
		#endregion

		#region WriteIfUsed
		protected static void WriteIfUsed(XmlWriter writer, string name, string value)
		{
			if(value != null && value.Length > 0)
				writer.WriteElementString(name, value);
		}
		#endregion
		#endregion

		#region Properties
		// The default name
		virtual protected string DefaultName {get {return "Scan";}}

		public BelbeNix.BullCharts.Common.SecurityGroupCollection SymbolGroups
		{
			get { return _symbolGroups; }
			set { _symbolGroups = value; }
		}

		// Bars to load
		public int BarsToLoad
		{
			get{return _barsToLoad;}
			set{_barsToLoad = value;}
		}

		public string OriginalName
		{
			get {return _originalName;}
			set {_originalName = value;}
		}

		// This is what should be used to get the number of bars to load
		// all the way up the call stack!
		public int EffectiveBarsToLoad(Parser parser)
		{
			// Take the user specified value
			if(_barsToLoad != -1)
				return _barsToLoad;

			// Parses the scan's own BullScript. User arguments, or any parse failure, end in the
			// catch and yield ScanExecuter.DefaultBarsToLoad. Otherwise the result is the largest
			// historicalRecommended plus one, raised to at least the default when any requirement
			// says new data can change history. Example: recommendations 20 and 50 give 51; with
			// that flag set and a default of 100, it becomes 100.
			try
			{
				Formula formula = parser.ParseFormula(GetBullScript());
				UserArgument[] myArgs = formula.GetArguments();

				// If it has user arguments, fail
				if(myArgs != null && myArgs.Length > 0)
					throw new ApplicationException("Params required");

				System.Collections.ArrayList refFunctions = new System.Collections.ArrayList();
				DataRequirements[] myRequirements = formula.GetDataRequirements(refFunctions);
		
				int historicalBars = 0;
				bool useLiveData = false;

				foreach(DataRequirements dr in myRequirements)
				{
					if(dr.newHistoricalDataCanChange)
						useLiveData = true;

					if(dr.historicalRecommended > historicalBars)
						historicalBars = dr.historicalRecommended;
				}

				historicalBars++;

				if(useLiveData)
					historicalBars = Math.Max(historicalBars, ScanExecuter.DefaultBarsToLoad);

				return historicalBars;
			}
			catch
			{
				return ScanExecuter.DefaultBarsToLoad;
			}
		}

		// The number of rows (symbols) to limit the scan to
		public int LimitRows
		{
			get{return _limitRows;}
			set{_limitRows = value;}
		}
		// Sorting values
		public string SortColumn
		{
			get{return _sortColumn;}
			set{_sortColumn = value;}
		}
		public SortDir SortDirection
		{
			get{return _sortDir;}
			set{_sortDir = value;}
		}

		// The name of the scan
		public string Name
		{
			get{return _name;}
			set{_name = value;}
		}
		// The filename of the scan
		public string FileName
		{
			get{return _fileName;}
			set{_fileName = value;}
		}
		// The scans description
		public string Description
		{
			get{return _description;}
			set{_description = value;}
		}
		// The scans author
		public string Author
		{
			get{return _author;}
			set{_author = value;}
		}
		// The scans category
		public string Category
		{
			get{return _category;}
			set{_category = value;}
		}
		// The notes for the scan
		public string Notes
		{
			get{return _notes;}
			set
			{
				// Null is stored as an empty string, so this setter never leaves Notes null.
				if(value == null)
					_notes = "";
				else
					_notes = value;
			}
		}
		// The format for the notes
		public string NotesFormat
		{
			get{return _notesFormat;}
			set{_notesFormat = value;}
		}
		// Use interday data
		public InterdayMode InterdayMode
		{
			get {return _interdayMode;}
			set {_interdayMode = value;}
		}

		// The date for a scan
		public DateTime ScanDate
		{
			get {return _scanDate;}
			set {_scanDate = value;}
		}
		// Do we renew the data after it is trimmed
		public bool LiveScan
		{
			get {return _liveScan;}
			set {_liveScan = value;}
		}
		public bool UseLiveScan
		{
			// True only when LiveScan is set and no fixed scan date was chosen.
			get { return LiveScan && _scanDate == DateTime.MaxValue;}
		}

		// The period of the scan
		public Period Period
		{
			get {return _period;}
			set {_period = value;}
		}
		// The scan date that will be used to trim the data in. We just default to the latest datem (if we can)
		public DateTime EffectiveScanDate
		{			
			get 
			{ 
				// A fixed date wins. Otherwise periods below Daily use the last minute-data date,
				// and others use the end of the daily range. Any failure, such as DataSource being
				// unset, falls back to DateTime.Today.
				if(_scanDate != DateTime.MaxValue)
					return _scanDate;
				else
				{
					try
					{
						if(Period < Period.Daily)
							return BelbeNix.BullSignal.BullStore.GetLastMinuteDataDate("");
						else
							return Preferences.DataSource.DailyDataRange("").End;
					}
					catch
					{
						return DateTime.Today;
					}
				}
			}
		}

		// To indicate that the scan has just been created inside a scan folder (so that we 
		// can run the diuag dialog immediately)
		public bool NewlyCreatedScan
		{
			get {return _newlyCreatedScan;}
			set {_newlyCreatedScan = value;}
		}

		// Snapshot scans cannot be viewed in history
		public bool SnapshotScanOnly
		{
			get {return _snapshotScanOnly;}
			set {_snapshotScanOnly = value;}
		}

		/// <summary>
		/// The base returns null; subclasses can override this and LinkingScript to supply linking
		/// criteria or script.
		/// </summary>
		virtual public CriteriaCollection LinkingCriteria()
		{
			return null;
		}

		virtual public string LinkingScript()
		{
			return null;
		}

		abstract public string ScanType {get;}
		#endregion

		#region Methods
		// Validate the scan
		abstract public string ValidateScan(Parser parser);

		#endregion
	}
}
