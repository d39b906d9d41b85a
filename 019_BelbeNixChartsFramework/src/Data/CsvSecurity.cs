/*
 * Represents a security whose price data comes from one CSV file, with the symbol derived from the
 * file name and the file path as its identity. The path is what every persisted form keeps: the
 * pipe-delimited string, the XML CsvFile element and the binary serialisation helpers. The string
 * and XML readers rebuild through the path constructor and then override the symbol. Requests,
 * equality and hashing all work from the path.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using BelbeNix.BullCharts.Common;
using BelbeNix.BullSignal;
using BelbeNix.BullSignal.Interval;

using BelbeNix.BullSignal.MarketInterval;

using BelbeNix.Data;
using BelbeNix.Utils;

namespace BelbeNix.ChartsFramework.Data
{
    [Serializable]
    public class CsvSecurity : Security
    {
        private string _symbol = null;
        private string _path = null;

        /// <summary>
        /// Derives the symbol from the file name by dropping the extension, trimming, and cutting
        /// at the first space, so "C:\data\ABC.XY daily.csv" gives "ABC.XY". After the Trim no
        /// space can sit at index 0, so the &gt; 0 test catches every remaining space.
        /// </summary>
        public CsvSecurity(string path)
        {
            if (path == null)
                throw new ArgumentNullException("path");

            _path = path;
            _symbol = System.IO.Path.GetFileNameWithoutExtension(_path).Trim();
            if (_symbol.IndexOf(" ") > 0)
            {
                _symbol = _symbol.Split(' ')[0];
            }
        }

        #region Serialization

        protected CsvSecurity(SerializationInfo info, StreamingContext context)
        {
            Serialization.DeSerialize(this, info, context, typeof(CsvSecurity));
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, SerializationFormatter=true)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context) 
        {
            Serialization.Serialize(this, info, context, typeof(CsvSecurity));
        }

        #region IAccessString Members

        /// <summary>
        /// Carets are doubled before pipes are escaped, so the carets added for pipes are not
        /// doubled again; "a|b^c" becomes "a^|b^^c".
        /// </summary>
        private string Delim(string value)
        {
            return value.Replace("^", "^^").Replace("|", "^|");
        }

        public override string SerializeAsString()
        {
            return Delim(_symbol) + "|csv|" + Delim(_path);
        }

        /// <summary>
        /// Splits on unescaped pipes with caret as the escape, takes the path from the third part
        /// and then restores the stored symbol from the first, so a symbol that differs from the
        /// file name survives the round trip. Fewer than three parts throws on the index.
        /// </summary>
        public static CsvSecurity Deserialize(string value)
        {
            string[] parts = StringTools.Split(value, '|', '^');

            return new CsvSecurity(parts[2])
            {
                _symbol = parts[0],
            };
        }

        #endregion IAccessString Members

        #region Xml Serialization

        // Xml Serialization:
        // <security symbol="ANZ.AX" type="CsvFile">
        //   <CsvFile version="1" path="C:\ANZ.AX.csv" />
        // </security>

        public override void SerializeLocation(XmlWriter writer)
        {
            writer.WriteStartElement("CsvFile");
            writer.WriteAttributeString("version", XmlConvert.ToString(1));
            writer.WriteAttributeString("path", _path);
            writer.WriteEndElement();                
        }

        /// <summary>
        /// Reads the attributes of the element the reader is positioned on; only version 1 with a
        /// path is accepted. A non-null symbol from the enclosing element replaces the one derived
        /// from the file name.
        /// </summary>
        public static CsvSecurity Deserialize(XmlReader reader, string symbol)
        {
            int version = 0;
            string path = null;

            // Read the attributes.
            while (reader.MoveToNextAttribute())
            {
                if (reader.Name == "version")
                    version = XmlConvert.ToInt32(reader.Value);
                if (reader.Name == "path")
                    path = reader.Value;
            }

            if (version != 1)
                throw new ApplicationException("Unknown version in CsvFile tag");
            if (path == null)
                throw new ApplicationException("Path not specified in CsvFile tag");

            CsvSecurity csv = new CsvSecurity(path);
            if (symbol != null)
                csv._symbol = symbol;
            return csv;
        }

        #endregion Xml Serialization

        #endregion Security Members

        #region ISecurity Members

        public override string Symbol
        {
            get { return _symbol; }
        }

        public override string Name
        {
            get { return Symbol; }
        }

        public override IntervalRequest CreateIntervalRequest()
        {
            CsvIntervalRequest req = new CsvIntervalRequest();
            req.Path = _path;
            req.RunAsync = false;
            // Do not chain CSV symbols to db.

            return req;
        }

        public override bool SupportsIntradayIntervals
        {
            get { return false; }
        }

        #endregion ISecurity Members

        #region Overridden Object Functions

        /// <summary>
        /// Equality depends on the exact path whatever the symbols are, and GetHashCode hashes the
        /// same path, so the two stay consistent in hashtables.
        /// </summary>
        public override bool Equals(object o)
        {
            CsvSecurity s = o as CsvSecurity;
            if (s == null)
                return false;

            return s._path == _path;
        }

        public override int GetHashCode()
        {
            return _path.GetHashCode();
        }

        #endregion Overridden Object functions

        public override string TagLetter()
        {
            return "T";
        }

        /// <summary>
        /// Every item in the list must be a CsvSecurity, because the foreach casts each one; each
        /// item adds its own path-based request to the combined request.
        /// </summary>
        public override MarketIntervalRequest CreateMarketIntervalRequest(
            BelbeNix.BullCharts.Common.SecurityList securities)
        {
            SimpleMarketIntervalRequest req =
                new SimpleMarketIntervalRequest();

            foreach (CsvSecurity sec in securities)
            {
                req.AddRequest(
                    sec.CreateIntervalRequest(), sec);
            }
         
            return req;
        }

        /// <summary>
        /// Places the file in a fixed subfolder beside the CSV. With symbol ABC.XY, period Daily
        /// and extension xml, the name is ABC.XY_Daily.xml, provided MakeValidFileName leaves it
        /// unchanged.
        /// </summary>
        protected override string IntelliChartsPath(string extension,
            bool addTimePeriod, string timePeriod)
        {
            string name = BelbeNix.Utils.Path.MakeValidFileName(Symbol +
                (addTimePeriod ? "_" + timePeriod : ""), false);

            return System.IO.Path.Combine(
                System.IO.Path.GetDirectoryName(_path),
                "BullCharts IntelliCharts\\" + name + "." + extension);
        }

        /// <summary>
        /// Rebuilds from the path, so the symbol is derived from the file name again and an
        /// overridden symbol is not carried over; only the display colour is copied.
        /// </summary>
        public override Security Clone()
        {
            CsvSecurity csv = new CsvSecurity(_path);
            csv.DisplayColor = this.DisplayColor;
            return csv;
        }
    }

}
