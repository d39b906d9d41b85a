/*
 * Defines one trading system and converts it between three forms: XML, generated BullScript, and a
 * validation message. A system is made of entry and exit triggers, entry and exit prices, and
 * optional pyramiding, trigger delay, time stop, initial stop and profit stop. Optional settings
 * count as unset while they hold a marker value: int.MinValue, decimal.MinValue, null or the
 * default description. Serialize writes a setting only when it is set, and Deserialize leaves
 * anything absent at the constructor's value, so a written trade reads back the same.
 * GetBullScript emits each component's script, then TradeSim set-up calls, then one RecordTrades
 * call that ties the named variables together. TradeCollection holds several systems, writes them
 * under one Trades element and drops any that fail to load.
 */
using System;
using System.Xml;

using BelbeNix.Utils;

namespace BelbeNix.BullScan.TradeSim
{
    /// <summary>
    /// A single system's settings. Optional features are switched off by marker values rather than
    /// separate flags, and Serialize, WriteTradeSimVariableSettings and GetBullScript all test the
    /// same markers.
    /// </summary>
    public class Trade : ICloneable
    {
        public const string DefaultDescription = "Trade System";
        /// <summary>
        /// ValidateTrade puts this text in front of the exit trigger, exit price and initial stop
        /// scripts. It gives EntryPrice and EntryTrigger a definition before those scripts are
        /// checked. When the full script is generated, GetBullScript supplies those two names
        /// through substitutions instead.
        /// </summary>
        public const string ExitScriptValidationPrefix = "EntryPrice:=C; EntryTrigger:=false;\r\n";

        /// <summary>
        /// The Description setter keeps this non-null and non-empty, so GetBullScript can call
        /// Replace on it without a null check.
        /// </summary>
        private string _description = DefaultDescription;
        private bool _enabled;

        private PositionType _positionType;
        private VolumeType _volumeType;
        private bool _enablePriceFilter;

        private TradeTrigger _entryTrigger;
        private TradePrice _entryPrice;

        private TradePyramids _tradePyramids;
        private PyramidThresholdType _pyramidThresholdType;
        private decimal _pyramidThreshold;
        private int _pyramidMaxHeight;

        private TradeTrigger _exitTrigger;
        private TradePrice _exitPrice;

        /// <summary>
        /// Null means the system has no initial stop. GetBullScript then passes the literal 0 in
        /// the stop argument, and Serialize writes no InitialStop element.
        /// </summary>
        private string _initialStopScript;
        private bool _enableProtectiveStop;
        private int _protectiveStopInactivityDelay;
        private bool _setExitPriceToInitialStop;
        private bool _useClosingPriceAsStopThreshold;

        /// <summary>
        /// int.MinValue means unset, and every reader of this field tests for exactly that value.
        /// Zero is a real delay and is written out.
        /// </summary>
        private int _exitTriggerDelay = int.MinValue;
        private int _timeStop = int.MinValue;

        /// <summary>
        /// decimal.MinValue means no profit stop. Any other value, including 0, turns the profit
        /// stop on in both the XML and the script.
        /// </summary>
        private decimal _profitStopPercent = decimal.MinValue;
        private int _profitStopInactivityDelay;
        private bool _setExitPriceToProfitStop;

        /// <summary>
        /// All four component objects are created here, and their setters reject null, so later
        /// code reads them without null checks. Enabled defaults to true, which is why Serialize
        /// writes the enabled attribute only when it is false.
        /// </summary>
        public Trade()
        {
            _entryTrigger = TradeTrigger.CreateDefault();
            _exitTrigger =  TradeTrigger.CreateDefault();
            _entryPrice = TradePrice.CreateDefault();
            _exitPrice = TradePrice.CreateDefault();
            _positionType = PositionType.Long;
            _enabled = true;
        }

        #region ICloneable Members

        /// <summary>
        /// MemberwiseClone copies the enums, numbers, flags and strings. Each of the four component
        /// references is then replaced with the result of its own Clone, so the copy does not share
        /// those trigger and price objects with the source.
        /// </summary>
        public Trade Clone()
        {
            Trade t = (Trade) this.MemberwiseClone();

            // Even though MemberwiseClone is probably shallow copying the following members, 
            // be explicit and clone them again.

            if (_entryTrigger != null)
                t._entryTrigger = _entryTrigger.Clone();

            if (_entryPrice != null)
                t._entryPrice = _entryPrice.Clone();

            if (_exitTrigger != null)
                t._exitTrigger = _exitTrigger.Clone();

            if (_exitPrice != null) 
                t._exitPrice = _exitPrice.Clone();

            return t;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Serialize this object into the given xml stream.
        /// </summary>
        /// <param name="writer">The xml stream to which the data should be output.</param>
        public void Serialize(XmlWriter writer)
        {
            writer.WriteStartElement("Trade");
            // Absence of the attribute means enabled, which matches the constructor default.
            if (!_enabled)                					
                writer.WriteAttributeString("enabled", XmlConvert.ToString(_enabled));
            // The default description is left out, and Deserialize then keeps the constructor's
            // default, so the round trip still matches.
            if (this.Description != Trade.DefaultDescription)
                writer.WriteElementString("Description", this.Description);

            writer.WriteElementString("Position", this.PositionType.ToString());

            _entryTrigger.Serialize(writer, "EntryTrigger");
            _exitTrigger.Serialize(writer, "ExitTrigger");
            _entryPrice.Serialize(writer, "EntryPrice");
            _exitPrice.Serialize(writer, "ExitPrice");

            // With pyramiding disabled no element is written. Deserialize sets Disabled before
            // reading, so a missing element reads back as off.
            if (this.TradePyramids != TradePyramids.Disabled)
            {
                writer.WriteStartElement("TradePyramiding");
                writer.WriteAttributeString("method", this.TradePyramids.ToString());
                // The Trigger method uses no threshold. WriteTradeSimVariableSettings passes 0 for
                // it, so neither threshold attribute is stored.
                if (this.TradePyramids != TradePyramids.Trigger)
                {
                    writer.WriteAttributeString("threshold", XmlConvert.ToString(this.PyramidThreshold));
                    writer.WriteAttributeString("thresholdType", this.PyramidThresholdType.ToString());
                }
                writer.WriteAttributeString("maxHeight", XmlConvert.ToString(this.PyramidMaxHeight));
                writer.WriteEndElement();
            }

            if (this.ExitTriggerDelay != int.MinValue)
                writer.WriteElementString("ExitTriggerDelay", XmlConvert.ToString(this.ExitTriggerDelay));

            if (this.TimeStop != int.MinValue)
                writer.WriteElementString("TimeStop", XmlConvert.ToString(this.TimeStop));

            // The stop attributes are written only when a script exists, so protective-stop
            // settings on a trade without an initial stop are not saved.
            if (this.InitialStopScript != null)
            {
                writer.WriteStartElement("InitialStop");

                writer.WriteAttributeString("protectiveStop", XmlConvert.ToString(this.EnableProtectiveStop));
                if (this.EnableProtectiveStop)
                {
                    // An inactivity delay of 0 or less is left out and reads back as the field
                    // default of 0.
                    if (this.ProtectiveStopInactivityDelay > 0)
                        writer.WriteAttributeString("inactivityDelay", XmlConvert.ToString(this.ProtectiveStopInactivityDelay));
                    writer.WriteAttributeString("exitAtThreshold", XmlConvert.ToString(this.SetExitPriceToInitialStop));
                    writer.WriteAttributeString("useClosePrice", XmlConvert.ToString(this.UseClosingPriceAsStopThreshold));
                }

                // The script goes in a CDATA section so that characters such as < and & are kept
                // as written. ReadXmlBullScript returns the first CDATA node it finds.
                writer.WriteStartElement("BullScript");
                writer.WriteCData(this.InitialStopScript);
                writer.WriteEndElement();

                writer.WriteEndElement();
            }

            if (this.ProfitStopPercent != decimal.MinValue)
            {
                writer.WriteStartElement("ProfitStop");
                writer.WriteAttributeString("percent", XmlConvert.ToString(this.ProfitStopPercent));
                writer.WriteAttributeString("exitAtThreshold", XmlConvert.ToString(this.SetExitPriceToProfitStop));
                if (this.ProfitStopInactivityDelay > 0)
                    writer.WriteAttributeString("inactivityDelay", XmlConvert.ToString(this.ProfitStopInactivityDelay));
                writer.WriteEndElement();
            }

            writer.WriteElementString("VolumeType", this.VolumeType.ToString());
            // The element acts as a presence-only flag. Deserialize sets EnablePriceFilter to true
            // whenever it sees it and ignores any content.
            if (this._enablePriceFilter)
                writer.WriteElementString("EnablePriceFilter", null);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Returns a Trade object who's properties have been initialized to the 
        /// xml data stream given.
        /// </summary>
        /// <param name="reader">The xml data containing the Trade definition</param>
        /// <returns>The Trade object</returns>
        public static Trade Deserialize(XmlReader reader)
        {
            // An empty Trade element yields null. TradeCollection.Deserialize skips null results
            // instead of adding them.
            if (reader.IsEmptyElement)
                return null;

            Trade t = new Trade();
            // Pyramiding is forced off here so that it stays off unless a TradePyramiding element
            // follows.
            t.TradePyramids = TradePyramids.Disabled;
            // The attributes are read while the reader is still on the Trade element, before the
            // helper loop moves on to the child elements.
            while (reader.MoveToNextAttribute() == true)
            {
                switch (reader.Name)
                {
                    case "enabled": t._enabled = XmlConvert.ToBoolean(reader.Value); break;
                }
            }

            XmlHelper h = new XmlHelper(reader);

            // Child element names not listed below are skipped, so extra elements do not stop the
            // load.
            while (h.ReadThisLevel(true))
            {
                switch (reader.Name)
                {
                    case "Description": t.Description = h.ReadText(); break;
                    case "EntryTrigger": t.EntryTrigger = TradeTrigger.Deserialize(reader); break;
                    case "ExitTrigger": t.ExitTrigger = TradeTrigger.Deserialize(reader); break;
                    case "EntryPrice": t.EntryPrice = TradePrice.Deserialize(reader); break;
                    case "ExitPrice": t.ExitPrice = TradePrice.Deserialize(reader); break;
                    case "TradePyramiding": Trade.ReadXmlTradePyramiding(reader, t); break;
                    case "InitialStop": Trade.ReadXmlInitialStop(reader, t); break;
                    case "ProfitStop": Trade.ReadXmlProfitStop(reader, t); break;
                    case "ExitTriggerDelay": t.ExitTriggerDelay = XmlConvert.ToInt32(h.ReadText()); break;
                    // Enum.Parse is case-sensitive here and throws on an unknown name.
                    // TradeCollection.Deserialize catches that and drops the whole trade.
                    case "Position": t.PositionType = (PositionType) Enum.Parse(typeof(PositionType), h.ReadText()); break;
                    case "VolumeType": t.VolumeType = (VolumeType) Enum.Parse(typeof(VolumeType), h.ReadText()); break;
                    case "TimeStop": t.TimeStop = XmlConvert.ToInt32(h.ReadText()); break;
                    case "EnablePriceFilter": t.EnablePriceFilter = true; break;
                }
            }

            if (t.EntryTrigger == null)
                throw new System.Exception("Entry Trigger details could not be loaded");
            if (t.ExitTrigger == null)
                throw new System.Exception("Exit Trigger details could not be loaded");
            if (t.EntryPrice == null)
                throw new System.Exception("Entry Price details could not be loaded");
            if (t.ExitPrice == null)
                throw new System.Exception("Exit Price details could not be loaded");

            return t;
        }

        /// <summary>
        /// Only the attributes that are present are assigned; the rest keep their earlier values.
        /// For example, method="Trigger" with no threshold leaves PyramidThreshold at 0.
        /// </summary>
        private static void ReadXmlTradePyramiding(XmlReader reader, Trade trade)
        {
            while (reader.MoveToNextAttribute() == true)
            {
                try
                {
                    switch (reader.Name)
                    {
                        case "method": trade.TradePyramids = (TradePyramids) Enum.Parse(typeof(TradePyramids), reader.Value); break;
                        case "threshold": trade.PyramidThreshold = XmlConvert.ToDecimal(reader.Value); break;
                        case "maxHeight": trade.PyramidMaxHeight = XmlConvert.ToInt32(reader.Value); break;
                        case "thresholdType": trade.PyramidThresholdType = (PyramidThresholdType)Enum.Parse(typeof(PyramidThresholdType), reader.Value); break;
                    }
                }
                catch (Exception ex)
                {
                    // The wrapped message names the failing attribute and its raw text, for
                    // example maxHeight='abc'. The parse error is kept as the inner exception.
                    throw new ApplicationException("Error reading TradePyramiding attribute " + reader.Name + "='" + reader.Value + "'.", ex);
                }
            }
        }

        /// <summary>
        /// The stop settings come from attributes first, and then the script from a BullScript
        /// child. Any other child element is ignored.
        /// </summary>
        private static void ReadXmlInitialStop(XmlReader reader, Trade trade)
        {
            while (reader.MoveToNextAttribute() == true)
            {
                try
                {
                    switch (reader.Name)
                    {
                        // protectiveStop is always written by Serialize, so it is normally
                        // present. The other three attributes appear only when the protective stop
                        // was on.
                        case "protectiveStop": trade.EnableProtectiveStop = XmlConvert.ToBoolean(reader.Value); break;
                        case "inactivityDelay": trade.ProtectiveStopInactivityDelay = XmlConvert.ToInt32(reader.Value); break;
                        case "exitAtThreshold": trade.SetExitPriceToInitialStop = XmlConvert.ToBoolean(reader.Value); break;
                        case "useClosePrice": trade.UseClosingPriceAsStopThreshold = XmlConvert.ToBoolean(reader.Value); break;
                    }
                }
                catch (Exception ex)
                {
                    throw new ApplicationException("Error reading InitialStop attribute " + reader.Name + "='" + reader.Value + "'.", ex);
                }
            }
            XmlHelper h = new XmlHelper(reader);
            while (h.ReadThisLevel(true))
            {
                if (reader.Name == "BullScript")
                    trade.InitialStopScript = ReadXmlBullScript(reader);
            }
        }

        /// <summary>
        /// When percent is missing, ProfitStopPercent stays at decimal.MinValue, so the profit stop
        /// remains off even though the element exists.
        /// </summary>
        private static void ReadXmlProfitStop(XmlReader reader, Trade trade)
        {
            while (reader.MoveToNextAttribute() == true)
            {
                try
                {
                    switch (reader.Name)
                    {
                        case "percent": trade.ProfitStopPercent = XmlConvert.ToDecimal(reader.Value); break;
                        case "exitAtThreshold": trade.SetExitPriceToProfitStop = XmlConvert.ToBoolean(reader.Value); break;
                        case "inactivityDelay": trade.ProfitStopInactivityDelay = XmlConvert.ToInt32(reader.Value); break;
                    }
                }
                catch (Exception ex)
                {
                    throw new ApplicationException("Error reading ProfitStop attribute " + reader.Name + "='" + reader.Value + "'.", ex);
                }
            }
        }

        private static string ReadXmlBullScript(XmlReader reader)
        {
            try
            {
                // <BullScript/> reads as an empty script. That is still non-null, so the trade
                // keeps an initial stop with empty text.
                if (reader.IsEmptyElement)
                    return "";

                XmlHelper h = new XmlHelper(reader);
                while (h.ReadThisLevel(false))
                {
                    // The first CDATA node wins. Plain text outside CDATA is not read, and a
                    // script with no CDATA yields "".
                    if (reader.NodeType == XmlNodeType.CDATA)
                        return reader.Value;
                }
                return "";
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Error reading BullScript tag.", ex);
            }
        }

        #endregion

        /// <summary>
        /// Null is rejected. An empty string falls back to DefaultDescription, so the getter never
        /// returns "".
        /// </summary>
        public string Description
        {
            get {return _description;}
            set
            {
                if (value == null) throw new ArgumentNullException("Description");
                if (value == "")
                {
                    _description = Trade.DefaultDescription;
                    return;
                }
                _description = value;
            }
        }

        public bool Enabled
        {
            get {return _enabled;}
            set {_enabled = value;}
        }

        public TradeTrigger EntryTrigger
        {
            get {return _entryTrigger;}
            set 
            {
                if (value == null) throw new ArgumentNullException("EntryTrigger");
                _entryTrigger = value;
            }
        }

        public TradeTrigger ExitTrigger
        {
            get {return _exitTrigger;}
            set 
            {
                if (value == null) throw new ArgumentNullException("ExitTrigger");
                _exitTrigger = value;
            }
        }

        public TradePrice EntryPrice
        {
            get {return _entryPrice;}
            set 
            {
                if (value == null) throw new ArgumentNullException("EntryPrice");
                _entryPrice = value;
            }
        }

        public TradePrice ExitPrice
        {
            get {return _exitPrice;}
            set 
            {
                if (value == null) throw new ArgumentNullException("ExitPrice");
                _exitPrice = value;
            }
        }

        public PositionType PositionType
        {
            get {return _positionType;}
            set {_positionType = value;}
        }

        public VolumeType VolumeType
        {
            get {return _volumeType;}
            set {_volumeType = value;}
        }

        public bool EnablePriceFilter
        {
            get { return _enablePriceFilter; }
            set { _enablePriceFilter = value; }
        }
        
        #region Trade Pyramiding

        public TradePyramids TradePyramids
        {
            get {return _tradePyramids;}
            set {_tradePyramids = value;}
        }

        public decimal PyramidThreshold
        {
            get {return _pyramidThreshold;}
            set { _pyramidThreshold = value;}
        }

        public PyramidThresholdType PyramidThresholdType
        {
            get { return _pyramidThresholdType; }
            set { _pyramidThresholdType = value; }
        }

        public int PyramidMaxHeight
        {
            get {return _pyramidMaxHeight;}
            set {_pyramidMaxHeight = value;}
        }

        #endregion

        public int ExitTriggerDelay
        {
            get { return _exitTriggerDelay; }
            set { _exitTriggerDelay = value; }
        }

        public int TimeStop
        {
            get {return _timeStop;}
            set {_timeStop = value;}
        }

        #region Initial Stop

        public string InitialStopScript
        {
            get {return _initialStopScript;}
            set {_initialStopScript = value;}
        }

        public bool EnableProtectiveStop
        {
            get { return _enableProtectiveStop; }
            set { _enableProtectiveStop = value; }
        }

        public int ProtectiveStopInactivityDelay
        {
            get {return _protectiveStopInactivityDelay;}
            set {_protectiveStopInactivityDelay = value;}
        }

        public bool SetExitPriceToInitialStop
        {
            get { return _setExitPriceToInitialStop; }
            set { _setExitPriceToInitialStop = value; }
        }

        public bool UseClosingPriceAsStopThreshold
        {
            get { return _useClosingPriceAsStopThreshold; }
            set { _useClosingPriceAsStopThreshold = value; }
        }


        #endregion

        #region Profit Stop

        public decimal ProfitStopPercent
        {
            get {return _profitStopPercent;}
            set {_profitStopPercent = value;}
        }

        public int ProfitStopInactivityDelay
        {
            get {return _profitStopInactivityDelay;}
            set {_profitStopInactivityDelay = value;}
        }

        public bool SetExitPriceToProfitStop
        {
            get { return _setExitPriceToProfitStop; }
            set { _setExitPriceToProfitStop = value; }
        }


        #endregion

        /// <summary>
        /// Writes the whole script for this system into sb. The suffix keeps variable names
        /// distinct when several systems share one builder. The order matters: entry parts first,
        /// then substitutions, then exit parts and the stop, then the clearing of substitutions,
        /// then settings, then RecordTrades. Only the exit-side scripts and the initial stop see
        /// the EntryTrigger and EntryPrice substitutions.
        /// </summary>
        public void GetBullScript(BelbeNix.BullScript.ScriptBuilder sb, ScriptType scriptType, string suffix, string fileName, bool isFirst, TradeSimScan scan)
        {
            if (sb == null) throw new ArgumentNullException("sb");
            if (suffix == null) throw new ArgumentNullException("suffix");
            if (fileName == null) throw new ArgumentNullException("fileName");

            // With suffix "2" and description "Breakout", the header becomes {-- Trading System 2
            // : "Breakout" --}. With an empty suffix, no space is inserted. A } in the description
            // is removed so it cannot end the comment block early.
            string pre = (suffix == "") ? "" : " ";
            sb.Append("\r\n{-- Trading System" + pre + suffix + " : \"" +  Description.Replace("}", "") + "\" --}\r\n");

            _entryTrigger.GetBullScript(sb, "_et" + suffix, "EntryTrigger" + suffix);
            _entryPrice.GetBullScript(sb, "EntryPrice" + suffix);
            // From here until it is cleared below, a script that mentions EntryTrigger is
            // rewritten to the suffixed variable, for example EntryTrigger2.
            sb.SetSubstitution("EntryTrigger", "EntryTrigger" + suffix);
            // A plain EntryPrice in the exit-side scripts becomes the entry price at the most
            // recent entry trigger, for example valuewhen(1,EntryTrigger2,EntryPrice2).
            string pr = "valuewhen(1,EntryTrigger" + suffix + ",EntryPrice" + suffix + ")";
            // With a one-bar delay, the condition also accepts the bar after a trigger, giving
            // valuewhen(1,EntryTrigger2 or hist(EntryTrigger2,1),EntryPrice2).
            if (EntryPrice.DelayOneBar)
                pr = "valuewhen(1,EntryTrigger" + suffix + " or hist(EntryTrigger" + suffix + ",1),EntryPrice" + suffix + ")";
            sb.SetSubstitution("EntryPrice", pr);
            _exitTrigger.GetBullScript(sb, "_xt" + suffix, "ExitTrigger" + suffix);
            _exitPrice.GetBullScript(sb, "ExitPrice" + suffix);

            // Without a stop script, the literal 0 fills the initial stop argument of
            // RecordTrades.
            string initialStop = "0";
            if (this.InitialStopScript != null)
            {
                initialStop = "InitialStop" + suffix;
                sb.AddUserScript(this.InitialStopScript, initialStop, false);
            }
            // The substitutions are cleared so that they do not change scripts that later systems
            // write into the same builder.
            sb.SetSubstitution("EntryTrigger", null);
            sb.SetSubstitution("EntryPrice", null);

            if (scriptType == ScriptType.Markers)
                sb.Append("\r\n[linestyle=noplot]\r\n");
            else
                sb.Append("\r\n[visible=no]\r\n");
            sb.Append("ExtFml(\"TradeSim.Initialize\");\r\n");
            WriteTradeSimVariableSettings(sb, scriptType, scan, suffix);

			// Double quotes are removed because the name is placed inside name="..." attributes
			// below.
			string name = Description.Replace("\"", "");

			// In marker mode, the RecordTrades result is stored in trigger{suffix} so the marker
			// lines below can test it. Otherwise the result is shown as a visible named plot.
			if (scriptType == ScriptType.Markers)
                sb.AppendFormat("\r\ntrigger{0} := ", suffix);
            else
			sb.AppendFormat("\r\n[name=\"{0} Trades\"; dp=0; visible=yes]\r\n", name);

            sb.Append("ExtFml(\"TradeSim.RecordTrades\",\r\n");
            sb.Append("\t\"" + fileName + "\",\r\n");
            // Arguments follow a fixed order: file, position in upper case (LONG or SHORT), entry
            // trigger, entry price, initial stop, exit trigger and exit price. The empty suffix on
            // the position and initialStop is there because those values need no suffix added.
            WriteVar(sb, "", this.PositionType.ToString().ToUpper());
            WriteVar(sb, suffix, "EntryTrigger");
            WriteVar(sb, suffix, "EntryPrice");
            WriteVar(sb, "", initialStop);
            WriteVar(sb, suffix, "ExitTrigger");
            WriteVar(sb, suffix, "ExitPrice");

            // Only the call made with isFirst set passes START; every later system passes
            // CONTINUE.
            if (isFirst)
                sb.Append("\tSTART);\r\n");
            else
                sb.Append("\tCONTINUE);\r\n");

            if (scriptType == ScriptType.Markers)
            {
                sb.Append("[linestyle=marker]\r\n");
                sb.AppendFormat("[name=\"{0} Entry\"; marker={1}]\r\n", name, this.PositionType == PositionType.Long ? "long" : "short");
                // An entry marker shows when the result is 1 or 3 and an exit marker when it is 2
                // or 3, so 3 draws both on one bar. For a short position, the marker directions
                // are swapped.
                sb.AppendFormat("trigger{0}=1 or trigger{0}=3;\r\n", suffix);
                sb.AppendFormat("[name=\"{0} Exit\"; marker={1}]\r\n", name, this.PositionType == PositionType.Long ? "short" : "long");
                sb.AppendFormat("trigger{0}=2 or trigger{0}=3;\r\n", suffix);
            }
        }

        /// <summary>
        /// Writes the TradeSim configuration calls that sit between Initialize and RecordTrades.
        /// Each call is made only when its setting differs from its default or unset value, so a
        /// plain system produces only the volume info line.
        /// </summary>
        private void WriteTradeSimVariableSettings(BelbeNix.BullScript.ScriptBuilder sb, ScriptType scriptType, TradeSimScan scan, string suffix)
        {
            if (scan != null)
            {
                // The {0:d,M,yyyy} format writes the day, the month and the four-digit year
                // separated by commas, with no leading zeros. The MinValue and MaxValue dates mean
                // no limit.
                if (scan.StartRecordDate != DateTime.MinValue)
                    sb.AppendFormat("ExtFml(\"TradeSim.SetStartRecordDate\",{0:d,M,yyyy});\r\n", scan.StartRecordDate);
                if (scan.EndRecordDate != DateTime.MaxValue)
                    sb.AppendFormat("ExtFml(\"TradeSim.SetStopRecordDate\",{0:d,M,yyyy});\r\n", scan.EndRecordDate);
                if (scan.VolumeMultiplier != decimal.One)
                    sb.AppendFormat("ExtFml(\"TradeSim.SetVolumeMultiplier\",{0});\r\n", scan.VolumeMultiplier);
                if (scan.CurrencyMultiplier != decimal.One)
                    sb.AppendFormat("ExtFml(\"TradeSim.SetCurrencyMultiplier\",{0});\r\n", scan.CurrencyMultiplier);
            }

            // Marker scripts always suppress file processing. Other scripts do so only when the
            // scan asks for it.
            if (scriptType == ScriptType.Markers || (scan != null && scan.SuppressFileProcessing))
                sb.Append("ExtFml(\"TradeSim.SuppressFileProcessing\");\r\n");

            if (scriptType == ScriptType.Markers)
                sb.Append("ExtFml(\"TradeSim.SetReturnInfoType\",AllTriggers);\r\n");

            if (this.TradePyramids != TradePyramids.Disabled)
            {
                // The Trigger method ignores the stored threshold and always sends 0.
                decimal thresh = (this.TradePyramids == TradePyramids.Trigger) ? 0 : this.PyramidThreshold;
                sb.AppendFormat("ExtFml(\"TradeSim.EnableTradePyramiding\",{0},{1},{2});\r\n", this.TradePyramids, thresh, this.PyramidMaxHeight);
                if (this.TradePyramids != TradePyramids.Trigger)
                {
                    sb.AppendFormat("ExtFml(\"TradeSim.SetPyramidProfitThresholdDetection\",{0});\r\n", this.PyramidThresholdType);
                }
            }

            if (this.ExitTriggerDelay != int.MinValue)
                sb.AppendFormat("ExtFml(\"TradeSim.SetExitTriggerDelay\",{0});\r\n", this.ExitTriggerDelay);

            if (this.TimeStop != int.MinValue)
                sb.AppendFormat("ExtFml(\"TradeSim.SetTimeStop\",{0});\r\n", this.TimeStop);

            if (this.ProfitStopPercent != decimal.MinValue)
            {
                sb.AppendFormat("ExtFml(\"TradeSim.SetProfitStop\",{0});\r\n", this.ProfitStopPercent);
                if (this.ProfitStopInactivityDelay > 0)
                    sb.AppendFormat("ExtFml(\"TradeSim.SetProfitStopInactivityDelay\",{0});\r\n", ProfitStopInactivityDelay);
                if (this.SetExitPriceToProfitStop)
                    sb.Append("ExtFml(\"TradeSim.SetExitPriceToProfitStop\");\r\n");
            }

            if (this.EnableProtectiveStop)
            {
                // The inactivity delay is passed even when it is 0, unlike in Serialize, which
                // leaves out delays that are not positive.
                sb.AppendFormat("ExtFml(\"TradeSim.EnableProtectiveStop\",{0});\r\n", this.ProtectiveStopInactivityDelay);
                if (this.SetExitPriceToInitialStop)
                    sb.Append("ExtFml(\"TradeSim.SetExitPriceToInitialStop\");\r\n");
                if (this.UseClosingPriceAsStopThreshold)
                    sb.Append("ExtFml(\"TradeSim.UseClosingPriceAsStopThreshold\");\r\n");
            }

            if (_entryPrice.DelayOneBar)
                sb.Append("ExtFml(\"TradeSim.EnableDelayOfEntryByOneBar\");\r\n");
            if (_exitPrice.DelayOneBar)
                sb.Append("ExtFml(\"TradeSim.EnableDelayOfAllExitsByOneBar\");\r\n");

            if (EnablePriceFilter)
                sb.Append("ExtFml(\"TradeSim.EnablePriceFilter\");\r\n");

            // The volume type name is written in upper case, in the same way as the position name
            // in RecordTrades.
            sb.AppendFormat("ExtFml(\"TradeSim.SetVolumeInfoType\",{0});\r\n", _volumeType.ToString().ToUpper());
        }

        /// <summary>
        /// Appends a tab, the name, the suffix and a comma with a line break. For example, suffix
        /// "2" and EntryTrigger produce EntryTrigger2 followed by a comma.
        /// </summary>
        private void WriteVar(BelbeNix.BullScript.ScriptBuilder sb, string suffix, string var)
        {
            sb.Append("\t");
            sb.Append(var);
            sb.Append(suffix);
            sb.Append(",\r\n");
        }

        /// <summary>
        /// Returns null when all scripts parse. Otherwise it returns one message naming this system
        /// and the first failing part. The checks run in order and stop at the first error. Only
        /// ApplicationException is caught, so other exceptions from the parser reach the caller.
        /// </summary>
        public string ValidateTrade(BelbeNix.BullScript.Parser parser)
        {
            try
            {
                string error = EntryTrigger.Validate(parser);
                if (error != null)
                    throw new ApplicationException("An error was found in the entry trigger script:\r\n" + error);

                error = EntryPrice.Validate(parser);
                if (error != null)
                    throw new ApplicationException("An error was found in the entry price script:\r\n" + error);

                // The exit-side scripts are checked with the prefix because they may refer to
                // EntryPrice and EntryTrigger. The entry scripts are checked without it.
                error = ExitTrigger.Validate(parser, Trade.ExitScriptValidationPrefix);
                if (error != null)
                    throw new ApplicationException("An error was found in the exit trigger script:\r\n" + error);

                error = ExitPrice.Validate(parser, Trade.ExitScriptValidationPrefix);
                if (error != null)
                    throw new ApplicationException("An error was found in the exit price script:\r\n" + error);

                if (this.InitialStopScript != null)
                {
                    // The initial stop is checked with the same prefix as the exit scripts,
                    // because GetBullScript also adds it while the entry substitutions are active.
                    string fullScript = Trade.ExitScriptValidationPrefix + this.InitialStopScript;
                    error = BelbeNix.BullScript.ScriptBuilder.CheckUserScript(parser, fullScript, true, false);
                    if (error != null)
                        throw new ApplicationException("An error was found in the initial stop:\r\n" + error);
                }
            }
            catch (ApplicationException ex)
            {
                // For example, a bad entry trigger gives "A problem was found with the system
                // 'Breakout' in this scan." followed by the entry trigger line and the parser's
                // text.
                return "A problem was found with the system '" + this.Description + "' in this scan.\r\n" + ex.Message;
            }
            return null;
        }

        /// <summary>
        /// Passes the parser to the two trigger objects only; the price objects are not given it.
        /// </summary>
        public void PopulateBullScriptInfo(BelbeNix.BullScript.Parser parser)
        {
            if (parser == null) throw new ArgumentNullException("parser");

            _entryTrigger.PopulateBullScriptInfo(parser);
            _exitTrigger.PopulateBullScriptInfo(parser);
        }
    }

    /// <summary>
    /// A simple collection of Trade objects.
    /// </summary>
    public class TradeCollection : System.Collections.CollectionBase
    {
        public TradeCollection() {}

        /// <summary>
        /// Returns the index the trade was stored at, as given by the underlying list.
        /// </summary>
        public int Add(Trade value)
        {
            return List.Add(value);
        }

        public Trade this[int index]
        {
            get {return (Trade) List[index];}
            set {List[index] = value;}
        }

        public void CopyTo(Trade[] array, int index)
        {
            List.CopyTo(array, index);
        }

        public void Insert(int index, Trade value)
        {
            List.Insert(index, value);
        }

        public void Remove(Trade value)
        {
            List.Remove(value);
        }

        public bool Contains(Trade value)
        {
            return List.Contains(value);
        }

        public int IndexOf(Trade value)
        {
            return List.IndexOf(value);
        }

        /// <summary>
        /// Each trade writes its own Trade element inside one Trades element, in list order.
        /// TradeCollection.Deserialize reads them back in the same order.
        /// </summary>
        public void Serialize(XmlWriter writer)
        {
            writer.WriteStartElement("Trades");
            foreach (object obj in this)
                ((Trade) obj).Serialize(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Returns a TradeCollection object whose items have been initialized from the 
        /// xml data stream given. Trades that could not be loaded are skipped.
        /// </summary>
        /// <param name="reader">The xml data containing the Trades definition</param>
        /// <returns>The TradeCollection object</returns>
        public static TradeCollection Deserialize(XmlReader reader)
        {
            TradeCollection tc = new TradeCollection();

            XmlHelper h = new XmlHelper(reader);
            while (h.ReadThisLevel(true))
            {
                try
                {
                    Trade t = null;
                    switch (reader.Name)
                    {
                        // Children with other names leave t null and are skipped. A Trade that
                        // throws while loading is also dropped, and reading continues with the
                        // next element.
                        case "Trade": t = Trade.Deserialize(reader); break;
                    }
                    if (t != null)
                        tc.Add(t);
                }
                catch 
                {
                }
            }
            return tc;
        }

        /// <summary>
        /// Each call builds a new collection holding the same Trade objects, not clones. Changing a
        /// trade found through it changes the trade in this collection, but adding to or removing
        /// from the result does not.
        /// </summary>
        public TradeCollection EnabledTrades
        {
            get
            {
                TradeCollection tc = new TradeCollection();
                foreach (Trade t in this)
                    if (t.Enabled)
                        tc.Add(t);
                return tc;
            }
        }
    }
}
