/*
 * Wraps one MSSymbolRef as a chartable Security: symbol, name, equality, hashing and serialization
 * all go through that reference, so two instances over equal references are equal. Display colour
 * and _colorIndex are kept in step through AppRoot.Root.ColorList, where -1 and Color.Empty mean
 * no listed colour. There are three persistence forms: a single string through SerializeAsString
 * and Deserialize(string), an XML Security element written by Serialize with SerializeLocation
 * inside it, and runtime serialization through the shared Serialization helper. Price requests
 * created here run synchronously and carry this security's symbol reference.
 */
using System;
using System.Xml;
using System.Collections;
using System.Drawing;

using BelbeNix.ChartsFramework.Data;
using BelbeNix.BullCharts.Common;
using BelbeNix.Controls.Grid;
using BelbeNix.Data;
using BelbeNix.MetaStock;
using System.Runtime.Serialization;
using BelbeNix.BullSignal.Interval;
using BelbeNix.BullSignal.MarketInterval;

namespace BelbeNix.ChartsFramework.Data
{
    #region MetaStockSecurity
    /// <summary>
    /// Represents a MetaStock symbol.
    /// </summary>
    [Serializable]
    public class MetaStockSecurity : Security, IMSSecurity, ISecurity, IComparable, IColorIndex
    {
        #region constructor

        /// <summary>
        /// The reference is required because every member reads through it.
        /// </summary>
        public MetaStockSecurity(MSSymbolRef symbolRef)
        {
            if (symbolRef == null)
                throw new ArgumentNullException("symbolRef");

            _symbolRef = symbolRef;
        }

        #endregion

        #region Serializable

        /// <summary>
        /// Deserialization constructor; fields are restored by the shared helper for this type.
        /// </summary>
        protected MetaStockSecurity(SerializationInfo info, StreamingContext context)
        {
            BelbeNix.Utils.Serialization.DeSerialize(this, info, context, typeof(MetaStockSecurity));
        }
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, SerializationFormatter = true)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            BelbeNix.Utils.Serialization.Serialize(this, info, context, typeof(MetaStockSecurity));
        }

        #endregion

        #region Serialization

        public override string SerializeAsString()
        {
            return _symbolRef.Serialize();
        }

        /// <summary>
        /// SecurityParser sends strings whose second field is "ms" here.
        /// </summary>
        public static MetaStockSecurity Deserialize(string value)
        {
            return new MetaStockSecurity(MSSymbolRef.Deserialize(value));
        }

        /// <summary>
        /// Writes a MetaStock element around the reference's own XML; Serialize calls this inside
        /// its Security element.
        /// </summary>
        public override void SerializeLocation(XmlWriter writer)
        {
            writer.WriteStartElement("MetaStock");
            _symbolRef.Serialize(writer, false);
            writer.WriteEndElement();
        }

        /// <summary>
        /// skipLoadInfo skips the LoadInfo call on the reference that was read. A colorSeq outside
        /// 0 to Count-1, or a missing colour list, gives index -1 and an empty colour; for example,
        /// colorSeq 3 with a three-entry list gives -1.
        /// </summary>
        public static MetaStockSecurity Deserialize(XmlReader reader, 
            string symbol, int colorSeq, string comment, bool skipLoadInfo)
        {
            MSSymbolRef symbolRef = MSSymbolRef.Deserialize(reader, symbol);

            if (skipLoadInfo == false)
                symbolRef.LoadInfo();

            MetaStockSecurity sec = new MetaStockSecurity(symbolRef);

            if (colorSeq < 0
                || AppRoot.Root.ColorList == null
                || colorSeq >= AppRoot.Root.ColorList.Count)
            {
                sec.ColorIndex = -1;
                sec.DisplayColor = Color.Empty;
            }
            else
            {
                // The DisplayColor setter then recomputes _colorIndex with IndexOf, so if the list
                // holds the same colour twice the first position is kept.
                sec.ColorIndex = colorSeq;
                sec.DisplayColor = Color.FromArgb((int)AppRoot.Root.ColorList[colorSeq]);
            }

            sec.Comment = comment;

            return sec;
        }

        #endregion

        #region Security overrides

        public override string Symbol
        {
            get { return _symbolRef.Symbol; }
        }

        public override string Name
        {
            get { return _symbolRef.Name; }
        }

        /// <summary>
        /// A synchronous request tied to this security's reference.
        /// </summary>
        public override IntervalRequest CreateIntervalRequest()
        {
            SearchingIntervalRequest request = new SearchingIntervalRequest();
            request.SymbolRef = _symbolRef;
            request.RunAsync = false;
            return request;
        }


        public override bool SupportsIntradayIntervals
        {
            get { return false; }
        }

        public override Color DisplayColor
        {
            get { return base.DisplayColor; }
            set
            {
                base.DisplayColor = value;
                // Keeps _colorIndex in step with the colour; a colour not in the list gives -1.
                // A null ColorList also gives -1.
                _colorIndex = AppRoot.Root.ColorList == null ? -1 : AppRoot.Root.ColorList.IndexOf(value.ToArgb());
            }
        }

        /// <summary>
        /// Index into the AppRoot.Root.ColorList list of preferred display colours
        /// </summary>
        public int ColorIndex
        {
            get { return _colorIndex; }
            set
            {
                // Out-of-range values clear the colour. The index set here is then recomputed by
                // the DisplayColor setter; for example, if entries 2 and 5 hold the same colour,
                // setting 5 leaves ColorIndex at 2.
                if (value < 0 || AppRoot.Root.ColorList == null || value >= AppRoot.Root.ColorList.Count)
                {
                    _colorIndex = -1;
                    DisplayColor = Color.Empty;
                }
                else
                {
                    _colorIndex = value;
                    DisplayColor = Color.FromArgb((int)AppRoot.Root.ColorList[value]);
                }
            }
        }

        #endregion

        #region Object overrides

        /// <summary>
        /// Equality and hashing both come from the reference, which keeps them consistent for hash
        /// tables; null and any other type compare unequal.
        /// </summary>
        public override bool Equals(object o)
        {
            MetaStockSecurity sec = o as MetaStockSecurity;
            if (sec == null)
                return false;

            return _symbolRef.Equals(sec._symbolRef);
        }

        public override int GetHashCode()
        {
            return _symbolRef.GetHashCode();
        }

        #endregion

        #region Abstract Security implementation
        /// <summary>
        /// Returns "M" only when the active source is not MetaStock, so the letter appears only
        /// while the application runs on another source.
        /// </summary>
        public override string TagLetter()
        {
            if (SourceManager.Source != BelbeNix.ChartsFramework.Data.Source.MetaStock)
                return ("M");
            else
                return null;
        }
        /// <summary>
        /// Every item in securities must be a MetaStockSecurity, because the foreach casts each one
        /// and throws InvalidCastException otherwise.
        /// </summary>
        public override MarketIntervalRequest CreateMarketIntervalRequest(SecurityList securities)
        {
            MSMarketIntervalRequest request = new MSMarketIntervalRequest();

            ArrayList securitiesAsArrayList = new ArrayList();
            foreach (MetaStockSecurity sec in securities)
            {
                securitiesAsArrayList.Add(sec);
            }

            request.Securities = securitiesAsArrayList;
            return request;
        }

        #endregion

        #region Misc properties

        public MSSymbolRef SymbolRef
        {
            get { return _symbolRef; }
        }


        #endregion

        #region BullAlert support

        /// <summary>
        /// Builds a path under the reference's folder, in the fixed subfolder, from the symbol, an
        /// optional "_" plus the period, and the extension. For example, BHP, Weekly and xml give
        /// BHP_Weekly.xml once the name has been made file-safe.
        /// </summary>
        protected override string IntelliChartsPath(string extension, bool addTimePeriod, string timePeriod)
        {
            string symbol = Symbol + (addTimePeriod ? "_" + timePeriod : "");
            symbol = BelbeNix.BullCharts.Common.Misc.MakeValidIntelliChartsFileName(symbol);
            return System.IO.Path.Combine(_symbolRef.Path, "BullCharts IntelliCharts\\" + symbol + "." + extension);
        }


        #endregion

        /// <summary>
        /// A non-null static SecComparer takes precedence, so the default order is by colour list
        /// and the symbol comparison runs only when SecComparer is null. This instance sorts after
        /// any object that is not a MetaStockSecurity.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (SecComparer != null)
                return SecComparer.Compare(this, obj);

            if (!(obj is MetaStockSecurity))
                return 1;

            return this.Symbol.CompareTo(((MetaStockSecurity)obj).Symbol);
        }

        #region ICloneable

        /// <summary>
        /// Copies the reference and the display colour, and the colour setter rebuilds _colorIndex.
        /// </summary>
        public override Security Clone()
        {
            return new MetaStockSecurity(_symbolRef) { DisplayColor = this.DisplayColor };
        }


        #endregion

        #region --< Serialize - XmlWriter >--

        /// <summary>
        /// Writes the symbol, colour index and comment attributes, then the location element; the
        /// colour attribute is recomputed from DisplayColor and is -1 when the colour is not in the
        /// list.
        /// </summary>
        public override void Serialize(XmlWriter writer)
        {
            writer.WriteStartElement("Security");
            if (_symbolRef != null)
                writer.WriteAttributeString("symbol", _symbolRef.SecInfo.szSymbol);
            int colorIndex = AppRoot.Root.ColorList.IndexOf(this.DisplayColor.ToArgb());
            writer.WriteAttributeString("color", colorIndex.ToString());
            writer.WriteAttributeString("comment", Comment);

            SerializeLocation(writer);


            writer.WriteEndElement();
        }

        #endregion //--< Serialize - XmlWriter >--


        // fields

        MSSymbolRef _symbolRef;

        /// <summary>
        /// Shared by all instances and created at type initialization, ordering by the colour list
        /// as it stood then.
        /// </summary>
        public static SecurityComparer SecComparer = new SecurityComparer(SortRule.Color, AppRoot.Root.ColorList, SortDirection.Ascending);

        /// <summary>
        /// -1 means no listed colour, and the DisplayColor setter keeps this in step.
        /// </summary>
        int _colorIndex;            // index into colour list
    }

    #endregion
}
