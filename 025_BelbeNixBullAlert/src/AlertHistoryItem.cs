/*
 * Records one firing of an alert: the alert's id and line type, its securities, a copy of its
 * criteria and its settings. It also stores when and at what value the alert triggered, plus
 * free-form notes. Read-only properties derive display values from the first security group and
 * the first criterion. When those are absent or of another shape, the properties fall back to
 * empty text, LastPrice or zero. Serialize writes a Transaction element, and Deserialize reads the
 * same element names back, keeping field defaults for missing elements or unparsable values.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using BelbeNix.BullScan;
using BelbeNix.BullCharts.Common;
using BelbeNix.Utils;

namespace BelbeNix.BullAlert
{
    public class AlertHistoryItem
    {
        /// <summary>
        /// Starts empty, so TriggeredSecurity returns null until a constructor or Deserialize
        /// supplies groups.
        /// </summary>
        SecurityGroupCollection _symbolGroups = new SecurityGroupCollection();
        int _alertId = 0;
        int _alertLineType = 0;
        /// <summary>
        /// Null until the Alert constructor or a Criteria element sets it. The criterion-based
        /// properties check for null before reading it.
        /// </summary>
        CriteriaCollection _criteria = null;
        AlertDataSource _currentAlertDataSource;
        AlertSetting _currentAlertSetting;
        AlertMethod _currentAlertMethod = AlertMethod.PopCharts;
        DateTime _triggeredDataTime = DateTime.MinValue;
        DateTime _timeWhenRunTriggeredScan = DateTime.MinValue;
        double _triggeredValue = 0;
        string _notes = "";
        static private readonly decimal SchemaVersion = 1.0M;


        /// <summary>
        /// Only the first security of the first group counts. Returns null when there are no groups
        /// or that group has no securities.
        /// </summary>
        public Security TriggeredSecurity
        {
            get
            {
                if (_symbolGroups.Count > 0)
                {
                    SecurityList securities = _symbolGroups[0].GetSecurities();
                    if (securities.Count > 0)
                    {
                        return securities[0];
                    }
                }
                return null;
            }
        }

        public string Symbol
        {
            get
            {
                Security security = this.TriggeredSecurity;
                if (security != null)
                {
                    // Line type 1 gets a " (/)" suffix, as in "ABC (/)". Other types show the bare
                    // symbol, and no security gives an empty string.
                    return _alertLineType == 1 ? security.Symbol + " (/)" : security.Symbol;
                }
                return "";
            }
        }

        /// <summary>
        /// Returns the Field of the first value of the first criterion, when that criterion is a
        /// BasicCriteria and its first value is a PriceValue. Any other shape falls back to
        /// LastPrice.
        /// </summary>
        public PriceField ConditionField
        {
            get
            {
                if (_criteria != null &&
                    _criteria.Count > 0 &&
                    _criteria[0] is BasicCriteria)
                {
                    BasicCriteria criteria = (BasicCriteria)_criteria[0];
                    if (criteria.Values[0] is PriceValue)
                    {
                        return ((PriceValue)criteria.Values[0]).Field;
                    }
                }
                return PriceField.LastPrice;
            }
        }

        public string Condition
        {
            get
            {
                if (_criteria != null &&
                    _criteria.Count > 0 &&
                    _criteria[0] is BasicCriteria)
                {
                    BasicCriteria criteria = (BasicCriteria)_criteria[0];
                    return EnumUtils.GetConditionSymbol(criteria.Condition);
                }
                return "";
            }
        }

        /// <summary>
        /// Only a BasicCriteria with exactly two values, the second being a NumberValue, yields a
        /// target. Anything else gives 0.
        /// </summary>
        public double AlertTargetValue
        {
            get
            {
                if (_criteria != null &&
                    _criteria.Count > 0 &&
                    _criteria[0] is BasicCriteria)
                {
                    BasicCriteria criteria = (BasicCriteria)_criteria[0];
                    // Only support simple criteria
                    if (criteria.Values.Length == 2 &&
                        criteria.Values[1] is BelbeNix.BullScan.NumberValue)
                    {
                        return ((BelbeNix.BullScan.NumberValue)criteria.Values[1]).Number;
                    }
                }
                return 0;
            }
        }

        public int AlertLineType
        {
            get { return _alertLineType; }
            set { _alertLineType = value; }
        }

        public DateTime TriggeredDataTime
        {
            get { return _triggeredDataTime; }
            set { _triggeredDataTime = value; }
        }

        public DateTime TimeWhenRunTriggeredScan
        {
            get { return _timeWhenRunTriggeredScan; }
            set { _timeWhenRunTriggeredScan = value; }
        }

        public double TriggeredValue
        {
            get { return _triggeredValue; }
            set { _triggeredValue = value; }
        }

        public string NotifyMethod
        {
            get { return _currentAlertMethod.ToString(); }
        }

        public int AlertId
        {
            get
            {
                return _alertId;
            }
        }

        public string Notes
        {
            get { return _notes; }
            set { _notes = value; }
        }

        public string TriggeredDataTimeString
        {
            get
            {
                // Items from the Cmesignal source show the date only ("d"). Every other source
                // shows date and time ("G"), both in the current culture.
                if (_currentAlertDataSource == AlertDataSource.Cmesignal)
                    return _triggeredDataTime.ToString("d");
                
                return _triggeredDataTime.ToString("G");
            }
        }

        public AlertHistoryItem()
        {
        }

        public AlertHistoryItem(Alert alert)
        {
            _alertId = alert.Id;
            _alertLineType = alert.AlertLineType;
            _symbolGroups = alert.SymbolGroups;
            // Criteria go into a new collection built from each criterion's Clone(), so the item
            // does not hold the alert's collection object.
            _criteria = new CriteriaCollection();
            foreach (ICriteria cri in alert.Criteria)
            {
                _criteria.Add(cri.Clone());
            }
            _currentAlertSetting = alert.CurrentAlertSetting;
            _currentAlertMethod = alert.CurrentAlertMethod;
            _currentAlertDataSource = alert.CurrentAlertDataSource;
            _notes = alert.Notes;
        }

        public void Serialize(XmlWriter writer)
        {
            writer.WriteStartElement("Transaction");

            writer.WriteElementString("AlertId", _alertId.ToString());
            writer.WriteElementString("AlertLineType", _alertLineType.ToString());

            AlertUtils.SeriazeSecurities(writer, _symbolGroups);
            _criteria.Serialize(writer);
            writer.WriteElementString("Settings", _currentAlertSetting.ToString());
            writer.WriteElementString("DataSource", _currentAlertDataSource.ToString());
            writer.WriteElementString("AlertMethod", _currentAlertMethod.ToString());
            // Dates are written with "G" and the value with the default ToString, both in the
            // current culture. Deserialize parses them back with DateTime.Parse and Double.Parse,
            // which also follow the current culture, so a file read under another culture may fall
            // back to defaults.
            writer.WriteElementString("TriggeredDataTime", _triggeredDataTime.ToString("G"));
            writer.WriteElementString("TimeWhenRunTriggeredScan", _timeWhenRunTriggeredScan.ToString("G"));
            writer.WriteElementString("TriggeredValue", _triggeredValue.ToString());
            writer.WriteElementString("Notes", _notes);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads the child elements of one Transaction and ignores unknown tags. An element missing
        /// from the file leaves that field at its constructor default.
        /// </summary>
        public static AlertHistoryItem Deserialize(XmlReader reader)
        {
            AlertHistoryItem item = new AlertHistoryItem();

            XmlHelper xmlReader = new XmlHelper(reader);
            while (xmlReader.ReadThisLevel(true))
            {
                string tag = reader.Name;
                switch (tag)
                {
                    case "AlertId":
                        item._alertId = XmlConvert.ToInt32(xmlReader.ReadText());
                        break;
                    case "AlertLineType":
                        item._alertLineType = XmlConvert.ToInt32(xmlReader.ReadText());
                        break;
                    case "Securities":
                        List<Security> securities = AlertUtils.DeSeriazeSecurities(reader);
                        // Each Securities element becomes a new unnamed group, so only the first
                        // such element feeds TriggeredSecurity and Symbol.
                        item._symbolGroups.Add(new AlertSecurityGroup("", securities));
                        break;
                    case "Criteria":
                        item._criteria = CriteriaCollection.Deserialize(reader);
                        break;
                    case "Settings":
                        item._currentAlertSetting = EnumUtils.ParseAlertSetting(xmlReader.ReadText());
                        break;
                    case "DataSource":
                        item._currentAlertDataSource = EnumUtils.ParseAlertDataSource(xmlReader.ReadText());
                        break;
                    case "AlertMethod":
                        item._currentAlertMethod = EnumUtils.ParseAlertMethod(xmlReader.ReadText());
                        break;
                    case "TriggeredDataTime":
                        try
                        {
                            // A parse failure is swallowed and the date stays at
                            // DateTime.MinValue. The same holds for the two parses below.
                            item.TriggeredDataTime = DateTime.Parse(xmlReader.ReadText());
                        }
                        catch
                        {
                        }
                        break;
                    case "TimeWhenRunTriggeredScan":
                        try
                        {
                            item._timeWhenRunTriggeredScan = DateTime.Parse(xmlReader.ReadText());
                        }
                        catch
                        {
                        }
                        break;
                    case "TriggeredValue":
                        try
                        {
                            item._triggeredValue = Double.Parse(xmlReader.ReadText());
                        }
                        catch
                        {
                        }
                        break;
                    case "Notes":
                        item._notes = xmlReader.ReadText();
                        // A null result is replaced with "" so that ToString's Trim has a string
                        // to work on.
                        item._notes = item._notes == null ? "" : item._notes;
                        break;
                }
            }
            return item;
        }

        public override string ToString()
        {
            // Builds a one-line summary: the short date, the symbol, then in brackets the
            // condition field, condition symbol and target with three decimals, then the trimmed
            // notes. A target of 1.5 is written as 1.500.
            return _triggeredDataTime.ToShortDateString()
                + ", " + Symbol + ", [" + ConditionField.ToString()
                + Condition + AlertTargetValue.ToString("N3") + "] " + _notes.Trim();
        }
    }
}
