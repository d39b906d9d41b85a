/*
 * Represents a security identified only by its upper-cased symbol. Name lookup, interval and
 * market requests, and intraday support are passed to the current data source from SourceManager.
 * It also keeps the display colour's position in the application colour list, which the
 * DisplayColor and ColorIndex setters keep in step. Equality, hashing and the fallback ordering
 * use the symbol; ordering normally goes through the shared SecComparer.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Runtime.Serialization;
using System.Xml;
using BelbeNix.BullCharts.Common;
using BelbeNix.BullSignal.Interval;

using BelbeNix.BullSignal.MarketInterval;
using BelbeNix.Data;
using BelbeNix.Utils;

namespace BelbeNix.ChartsFramework.Data
{
    [Serializable]
    public class GenericSecurity : Security, ISerializable, IComparable, IColorIndex
    {
        private string _symbol = null;
        /// <summary>
        /// Position of the display colour in AppRoot.Root.ColorList, or -1 when there is none.
        /// </summary>
        private int _colorIndex = 0;

        public GenericSecurity(string symbol)
        {
            if (symbol == null)
                throw new ArgumentNullException("symbol");

            _symbol = symbol.ToUpper();
        }

        public GenericSecurity(string symbol, string comment)
        {
            if (symbol == null)
                throw new ArgumentNullException("symbol");

            _symbol = symbol.ToUpper();
            _comment = comment;
        }

        /// <summary>
        /// An out-of-range index or a missing colour list gives no colour and index -1. Otherwise
        /// the colour is read from the list. The fields are set directly, so the given index is
        /// kept rather than looked up again by colour.
        /// </summary>
        public GenericSecurity(string symbol, int colorSeq, string comment) :
            this(symbol)
        {
            _comment = comment;
            
            if ((colorSeq < 0) || 
                ((AppRoot.Root.ColorList == null)) ||
                (colorSeq >= AppRoot.Root.ColorList.Count))
            {
                _colorIndex = -1;
                _displayColor = Color.Empty;
            }
            else
            {
                _colorIndex = colorSeq;
                _displayColor = Color.FromArgb((int)AppRoot.Root.ColorList[colorSeq]);
            }
        }

        #region Serialization

        protected GenericSecurity(SerializationInfo info, StreamingContext context)
        {
            Serialization.DeSerialize(this, info, context, typeof(GenericSecurity));
        }

        [System.Security.Permissions.SecurityPermission(
            System.Security.Permissions.SecurityAction.LinkDemand, 
            SerializationFormatter=true)]
        
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context) 
        {
            Serialization.Serialize(this, info, context, typeof(GenericSecurity));
        }

        /// <summary>
        /// Writes only the symbol, with each pipe escaped, so "A|B" becomes "A\|B".
        /// </summary>
        public override string SerializeAsString()
        {
            return _symbol.Replace("|", "\\|");
        }

        #endregion Serialization

        #region ISecurity Members

        public override string Symbol
        {
            get
            {
                return _symbol;
            }
        }

        /// <summary>
        /// Returns null when no data source is set; otherwise the source resolves the name from the
        /// symbol.
        /// </summary>
        public override string Name
        {
            get
            {
                if (SourceManager.DataSource == null)
                    return null;

                return SourceManager.DataSource.GetSecurityName(Symbol);
            }
        }

        /// <summary>
        /// The source supplies its configured request type; only the symbol is added here.
        /// </summary>
        public override IntervalRequest CreateIntervalRequest()
        {
            IntervalRequest req = SourceManager.DataSource.CreateIntervalRequest();
            req.Symbol = Symbol;
            return req;
        }

        public override bool SupportsIntradayIntervals
        {
            get
            {
                if (SourceManager.DataSource == null)
                    return false;

                return SourceManager.DataSource.SupportsIntradayIntervals;
            }
        }

        #endregion ISecurity Members

        /// <summary>
        /// Setting a colour recomputes _colorIndex by looking up its ARGB value in the colour list,
        /// so a colour not in the list gets the lookup's no-match result.
        /// </summary>
        public override Color DisplayColor
        {
            get
            {
                return base.DisplayColor;
            }
            set
            {
                base.DisplayColor = value;
                _colorIndex = AppRoot.Root.ColorList.IndexOf(value.ToArgb());
            }
        }

        #region IColorIndex Members

        /// <summary>
        /// The setter stores the index and then sets DisplayColor, whose setter recomputes the
        /// index from the colour. The final value therefore comes from that lookup and can land on
        /// another entry with the same colour.
        /// </summary>
        public int ColorIndex
        {
            get
            {
                return _colorIndex;
            }
            set
            {
                if ((value < 0) ||
                    (value >= AppRoot.Root.ColorList.Count))
                {
                    _colorIndex = -1;
                    this.DisplayColor = Color.Empty;
                }
                else
                {
                    _colorIndex = value;
                    this.DisplayColor = Color.FromArgb(
                        (int)AppRoot.Root.ColorList[value]);
                }
            }
        }

        #endregion

        #region Overridden Object Functions

        public override bool Equals(object o)
        {
            GenericSecurity s = o as GenericSecurity;
            if (s == null)
                return false;

            return s._symbol == _symbol;
        }

        public override int GetHashCode()
        {
            return _symbol.GetHashCode();
        }

        #endregion Overridden Object functions

        /// <summary>
        /// The data source picks the request type from this symbol, and the given securities are
        /// copied into a new ArrayList.
        /// </summary>
        public override MarketIntervalRequest CreateMarketIntervalRequest(
            BullCharts.Common.SecurityList securities)
        {
            MarketIntervalRequest req =
              SourceManager.DataSource.CreateMarketIntervalRequest(Symbol);

            req.Securities = new ArrayList(securities);
            return req;
        }

        public override void Serialize(XmlWriter writer)
        {
            Misc.SerializeSecurity(writer, this);
        }

        /// <summary>
        /// Uses the shared comparer whenever it is set. Otherwise non-GenericSecurity objects sort
        /// before this one, and others compare by symbol with string.CompareTo.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (SecComparer != null)
            {
                return SecComparer.Compare(this, obj);
            }

            if (!(obj is GenericSecurity))
                return 1;

            GenericSecurity s = (GenericSecurity)obj;
            return Symbol.CompareTo(s.Symbol);
        }

        /// <summary>
        /// Copies the symbol and the colour. A comment is cut before its first "|wl|", so
        /// "note|wl|extra" becomes "note".
        /// </summary>
        public override Security Clone()
        {
            GenericSecurity sec = new GenericSecurity(_symbol);
            sec.DisplayColor = this.DisplayColor;

            if (this.Comment.IndexOf("|wl|") > -1)
            {
                sec.Comment = this.Comment.Substring(
                    0, this.Comment.IndexOf("|wl|"));
            }
            else
            {
                sec.Comment = this.Comment;
            }
            return sec;
        }

        /// <summary>
        /// Built once, when the class is first initialised, from AppRoot.Root.ColorList as it is at
        /// that moment, and shared by every CompareTo call.
        /// </summary>
        public static SecurityComparer SecComparer =
            new SecurityComparer(SortRule.AtoZ, 
            AppRoot.Root.ColorList, 
            BelbeNix.Controls.Grid.SortDirection.Ascending);
    }
}
