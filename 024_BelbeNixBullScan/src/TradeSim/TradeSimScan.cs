/*
 * Describes a TradeSim scan: a list of trades plus a record date window, currency and volume
 * multipliers and a file-processing flag, saved as and loaded from a TradeSimScan XML element.
 * Script generation runs over the enabled trades in list order in one of two modes. Scan mode
 * emits a filter that passes every security, and marker mode emits a price-target header used for
 * linking. Validation first checks whether the TradeSim DLL is present, a result cached once per
 * process in static flags. It then checks the date window and finally each enabled trade, and it
 * returns the first error message or null.
 */
using System;
using System.Collections;
using System.Xml;
using BelbeNix.BullCharts.Common;
using BelbeNix.BullScript;
using BelbeNix.BullScript.MSX;
using BelbeNix.Utils;

namespace BelbeNix.BullScan.TradeSim
{
	public class TradeSimScan : Scan
	{
		private TradeCollection _trades;
		private static bool _tradeSimInstalled;
		private static bool _tradeSimChecked;
		/// <summary>
		/// MinValue and MaxValue mean the window has no bound, and Serialize omits either date
		/// while it still holds its default.
		/// </summary>
		private DateTime _startRecordDate= DateTime.MinValue;
		private DateTime _endRecordDate= DateTime.MaxValue;
		/// <summary>
		/// A value of 1.0 means no scaling; Serialize writes the attribute only when the value
		/// differs from 1.0.
		/// </summary>
		public decimal _currencyMultiplier= 1.0M;
		public decimal _volumeMultiplier= 1.0M;

		/// <summary>
		/// The default constructor passes false to the base constructor, which takes it as
		/// makeName.
		/// </summary>
		public TradeSimScan()
			: this(false)
		{}

		public TradeSimScan(bool makeName)
			: base(makeName)
		{
			_trades= new TradeCollection();
			
			BarsToLoad = 500;
		}

		// perform a deep copy
		public override Scan Clone()
		{
			// The memberwise copy shares the trade collection, so it is replaced and each trade is
			// cloned to keep edits to the copy off the source.
			TradeSimScan newScan =  (TradeSimScan) this.MemberwiseClone();
			newScan._trades= new TradeCollection();
			foreach (Trade t in _trades)
				newScan.Trades.Add(t.Clone());
			return newScan;
		}

		protected override string DefaultName
		{
			get
			{
				return "TradeSim Scan";
			}
		}

		public TradeCollection Trades
		{
			get
			{
				return _trades;
			}
			set
			{
				// Null is refused so that the loops over _trades elsewhere in the class can
				// enumerate without a check.
				if (value == null)
					throw new ArgumentNullException("Trades");

				_trades = value;
			}
		}

		public DateTime StartRecordDate
		{
			get
			{
				return _startRecordDate;
			}
			set
			{
				_startRecordDate = value;
			}
		}

		public DateTime EndRecordDate
		{
			get
			{
				return _endRecordDate;
			}
			set
			{
				_endRecordDate = value;
			}
		}

		public decimal CurrencyMultiplier
		{
			get
			{
				return _currencyMultiplier;
			}
			set
			{
				_currencyMultiplier = value;
			}
		}

		public decimal VolumeMultiplier
		{
			get
			{
				return _volumeMultiplier;
			}
			set
			{
				_volumeMultiplier = value;
			}
		}

		public bool _suppressFileProcessing;
		public bool SuppressFileProcessing
		{
			get
			{
				return _suppressFileProcessing;
			}
			set
			{
				_suppressFileProcessing = value;
			}
		}

		#region ExportImport

		internal static Scan ReadXmlTradeSimScan(XmlReader reader)
		{
			TradeSimScan scan = new TradeSimScan();

			// Attributes that are missing leave the constructor defaults in place, and unknown
			// ones are ignored.
			while (reader.MoveToNextAttribute())
			{
				switch (reader.Name)
				{
					case "defaultScan":
						scan.OriginalName = reader.Value;
						break;
					case "startDate":
						scan.StartRecordDate= XmlConvert.ToDateTime(reader.Value);
						break;
					case "endDate":
						scan.EndRecordDate= XmlConvert.ToDateTime(reader.Value);
						break;
					case "currencyMult":
						scan.CurrencyMultiplier= XmlConvert.ToDecimal(reader.Value);
						break;
					case "volumeMult":
						scan.VolumeMultiplier= XmlConvert.ToDecimal(reader.Value);
						break;
					case "suppressFileProcessing":
						scan.SuppressFileProcessing= XmlConvert.ToBoolean(reader.Value);
						break;
				}
			}

			XmlHelper helper= new XmlHelper(reader);

			while (helper.ReadThisLevel(true))
			{
				// Child elements are matched by name, so their order in the file does not matter,
				// and any unknown element is skipped.
				switch (reader.Name)
				{
					case "Information":
						Scan.ReadXmlInformation(reader, scan);
						break;
					case "Trades":
						scan.Trades= TradeCollection.Deserialize(reader);
						break;
					case "Data":
						Scan.ReadXmlData(reader, scan);
						break;
					case "Results":
						Scan.ReadXmlResults(reader, scan);
						break;
				}
			}
			return scan;
		}

		public override void Serialize(XmlWriter writer)
		{
			writer.WriteStartElement("TradeSimScan");

			WriteXmlCommonScanAttributes(writer);
			if (StartRecordDate != DateTime.MinValue)
				writer.WriteAttributeString("startDate", XmlConvert.ToString(StartRecordDate));
			if (EndRecordDate != DateTime.MaxValue)
				writer.WriteAttributeString("endDate", XmlConvert.ToString(EndRecordDate));
			if (CurrencyMultiplier != 1.0M)
				writer.WriteAttributeString("currencyMult", XmlConvert.ToString(CurrencyMultiplier));
			if (VolumeMultiplier != 1.0M)
				writer.WriteAttributeString("volumeMult", XmlConvert.ToString(VolumeMultiplier));
			if (SuppressFileProcessing)
				writer.WriteAttributeString("suppressFileProcessing", XmlConvert.ToString(SuppressFileProcessing));

			// Children are written in the order Information, Trades, Data, Results; the reader
			// accepts any order.
			WriteXmlInformationTag(writer);
			_trades.Serialize(writer);
			WriteXmlDataTag(writer);
			WriteXmlResultsTag(writer);
			writer.WriteEndElement();//TradeSimScan
		}
		#endregion

		#region BullScript/MarkerScript Generation
		public override string GetBullScript()
		{
			return GetBullScript(ScriptType.Scan);
		}

		public string GetBullScript(ScriptType scriptType)
		{
			ScriptBuilder sb = new ScriptBuilder();
			if (scriptType == ScriptType.Markers)
			{
				sb.Append("[target=Price]" + "\r\n\r\n");
			}
			else
			{
				// Scan mode lets every security through; the trades' own script that follows does
				// the work.
				sb.Append("{Condition: return all securities }\r\n");
				sb.Append("filter := true;\r\n" +
				          "filter;\r\n" +
				          "\r\n");
			}

			string scanName = Path.TextToFileName(Name);
			int count = 1;
			bool isFirst = true;
			foreach (Trade trade in this.Trades)
			{
				if (trade.Enabled)
				{
					// The suffix counts positions in the whole list, disabled trades included.
					// With three trades where the first is disabled, the enabled ones get "2" and
					// "3", and two trades give numbered suffixes even if one is disabled.
					string suffix = Trades.Count < 2 ? "" : count.ToString();
					trade.GetBullScript(sb, scriptType, suffix, scanName, isFirst, this);
					// isFirst stays true only until the first enabled trade has written its
					// script.
					isFirst= false;
				}
				count++;
			}
			return sb.ToString();
		}

		#endregion

		#region Various overridden methods
		public override IList ColumnNames()
		{
			return new ArrayList();
		}

		public override void PopulateBullScriptInfo(Parser parser)
		{
			if (parser==null)
				throw new ArgumentNullException("parser");

			foreach (Trade trade in _trades)
			{
				trade.PopulateBullScriptInfo(parser);
			}
		}

		public override ScanEditor CreateEditor()
		{
			return new TradeSimScanEditor(this);
		}

		public override string ScanType
		{
			get
			{
				return "TradeSim Scan";
			}
		}

		public override string ValidateScan(Parser parser)
		{
			if (!TradeSimInstalled)
			{
				return "The TradeSim DLL could not be found.\r\n" +
					"This is a TradeSim scan and requires the TradeSim plug-in DLL\r\n"+
					"to be installed in the BullCharts 'External Function DLLs' folder.";
			}
			// An end date earlier than the start date leaves no days to record, so the scan is
			// refused before any trade is checked.
			if (_endRecordDate < _startRecordDate)
			{
				return "This TradeSim scan could not be run because\r\n"+
						"the 'ignore trades before' date for this scan\r\n"+
						"is after the 'ignore trades after' date.\r\n"+
						"Edit the scan to correct this problem.";
			}
			string result=null;
			foreach (Trade t in Trades)
			{
				if (t.Enabled)
				{
					// Disabled trades are not validated, and the first enabled trade that fails
					// stops the loop with its message.
					result= t.ValidateTrade(parser);
					if (result != null)
						return result;
				}
			}
			return null;
		}

		public static bool TradeSimInstalled
		{
			get
			{
				if (!_tradeSimChecked)
				{
					// The flag is checked again inside the lock so that only one thread tries to
					// load the DLL; any exception counts as not installed, and the checked flag is
					// set either way so the load is tried once per process.
					lock (typeof(TradeSimScan))
					{
						if (!_tradeSimChecked)
						{
							try
							{
								if (MsxDll.LoadDLL("TradeSim") != null)
								{
									_tradeSimInstalled = true;
								}
							}
							catch
							{}
							_tradeSimChecked = true;
						}
					}
				}
				return _tradeSimInstalled;
			}
		}
		#endregion

		public override string LinkingScript()
		{
			return GetBullScript(ScriptType.Markers);
		}

		public override CriteriaCollection LinkingCriteria()
		{
			// Only enabled trades whose entry or exit trigger is criteria-based add criteria,
			// entry before exit and in trade order.
			return GetAllCriteria();
		}

		private CriteriaCollection GetAllCriteria()
		{
			CriteriaCollection results = new CriteriaCollection();

			foreach (Trade t in Trades)
			{
				if (t.Enabled)
				{
					if (t.EntryTrigger.TriggerType == TriggerType.Criteria)
						results.AddRange( t.EntryTrigger.Criteria );
					if (t.ExitTrigger.TriggerType == TriggerType.Criteria)
						results.AddRange( t.ExitTrigger.Criteria );
				}
			}

			return results;
		}

	}
}
