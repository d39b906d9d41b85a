/*
 * Holds live quote, trading and dividend figures for one security and raises PropertyChanged so
 * bound views can refresh. Raw updates arrive as name and value strings through setValue, which
 * parses each value and routes it to the matching property setter. Most setters store the value
 * and notify under a name, while some only store it. Derived figures such as Movement, PE,
 * DivYield and MarketCap are computed from the stored fields on read. The setters of Last, Volume
 * and IndPrice also notify the derived properties that depend on them, and VWAP is recomputed from
 * the current Sales whenever Volume is written.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Globalization;

namespace BellaTor.Objects
{
    public class Stock: INotifyPropertyChanged
    {
         
        /// <summary>
        /// Null until a date is assigned; there is no default date.
        /// </summary>
        private DateTime? exDate;
        private DateTime? divPayDate;
        private string code;
        private string name;
        /// <summary>
        /// Trade date and time are kept as text in yyyyMMdd and HHmmss form, and TradedDate and
        /// TradedTime parse them on read.
        /// </summary>
        private string tradedDate;
        private string tradedTime;
        private string status;
        private string divType;
        private string _sector;  
		private string _indGroup;
   
        private Int64 trades;
        private Int64 quanBid;
        private Int64 quanAsk;
        private Int64 buyers;
        private Int64 sellers;
        private Int64 vol;
        private Int64 surVol;
        private Int64 totalClassIssue;
        /// <summary>
        /// headlineID backs News and prevHdID backs PrevNews; only News raises a notification.
        /// </summary>
        private Int64 headlineID;
        private Int64 prevHdID;
        private decimal buyPrice;
        private decimal sellPrice;
        private decimal high;
        private decimal open;
        private decimal low;
        private decimal last;
        private decimal prev;
        private decimal sales;
        private decimal indPrice;
        /// <summary>
        /// The public fields below can be written directly as well as through their properties, and
        /// a direct write raises no notification; prevLast holds the Last value from before its
        /// most recent change.
        /// </summary>
        public decimal prevLast;
        /// <summary>
        /// Holds the VWAP from just before the latest Volume write.
        /// </summary>
        public decimal prevVWAP;
        public decimal vwap;
        public decimal assetBacking;
        public decimal eps;
        public decimal dps;
        public decimal divAmount;
        public decimal frankedPercent;
        public decimal grossDiv;
        public decimal totalAnnualDiv; 


        public event PropertyChangedEventHandler PropertyChanged;

        public string Code
        {
            get { return this.code; }
            // Write-once: a value is taken only while code is still null, and later assignments
            // are silently ignored; assigning null leaves it open to a later value, and no
            // notification is raised.
            set {
                if (this.code == null) { this.code = value; } 
            }
        }

        public string Name
        {
            get { return this.name; }
            set  
            {
                this.name = value;
                this.OnPropertyChanged("Name");
            }
        }

        public string Sector
        {
            get { return this._sector; }
            // Sector and IndGroup are stored without notifying, so bound views see changes only
            // when they read again.
            set
            {
                this._sector = value;
            }
        }
        public string IndGroup
        {
            get { return this._indGroup; }
            set
            {
                this._indGroup = value;
            }
        }


        public string TradedDateStr
        {
            get { return tradedDate;}
            set
            {
                this.tradedDate = value;
                // Notifies under the name TradedDate rather than this property's own name.
                this.OnPropertyChanged("TradedDate");
            }
        }

        public string TradedTimeStr
        {
            get { return tradedTime; }
            set
            {
                this.tradedTime = value;
                this.OnPropertyChanged("TradedTime");
            }
        }

        /// <summary>
        /// Joins the date and time text with a space and parses it exactly with the invariant
        /// culture; if either part is missing or malformed, the parse fails and DateTime.MinValue
        /// is returned, while valid text with time 093015 yields that date at 09:30:15.
        /// </summary>
        public DateTime TradedDate
        {
            get
            {
                DateTime.TryParseExact(this.TradedDateStr + " " + this.TradedTimeStr, "yyyyMMdd HHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var dt);
                return dt;
            }
        }


        /// <summary>
        /// Parses the same combined text as TradedDate, so both return the full date and time.
        /// </summary>
        public DateTime TradedTime
        {
            get
            {
                DateTime.TryParseExact(this.TradedDateStr + " " + this.TradedTimeStr, "yyyyMMdd HHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var dt);
                return dt;
            }
        }


        public string Status
        {
            get { return status; }
            set
            {
                this.status = value;
                this.OnPropertyChanged("Status");
            }
        }

        public Int64 Trades
        {
            get { return this.trades; }
            set
            {
                this.trades = value;
                this.OnPropertyChanged("Trades");
            }
        }


        public Int64 QuanBid
        {
            get { return this.quanBid; }
            set
            {               
                this.quanBid = value;
                this.OnPropertyChanged("QuanBid");             
            }
        }

        public Int64 QuanAsk
        {
            get { return this.quanAsk; }
            set
            {
                this.quanAsk = value;
                this.OnPropertyChanged("QuanAsk");
            }
        }

        public Int64 Buyers
        {
            get { return buyers; }
            set 
            {
                this.buyers = value;
                this.OnPropertyChanged("Buyers");
            }
        }

        public Int64 News
        {
            get { return headlineID; }
            set
            {
                this.headlineID = value;
                this.OnPropertyChanged("News");
            }
        }

        public Int64 PrevNews
        {
            get { return prevHdID;}
            set { prevHdID = value; }
        }
        

        public Int64 Sellers
        {
            get { return this.sellers; }
            set 
            {
                this.sellers = value;
                this.OnPropertyChanged("Sellers");
            }
        }

        public Int64 Volume
        {
            get { return this.vol; }
            set 
            {
                // Captured before the volume changes, so prevVWAP keeps the VWAP that held before
                // this update.
                this.prevVWAP = vwap;
                this.vol = value;
                // VWAP is recalculated only for positive volume, using whatever Sales holds now;
                // for zero or negative volume the old VWAP stays. Example: Sales 5000 and Volume
                // 2000 give VWAP 2.5.
                if (this.vol > 0)
                {
                    this.VWAP = this.Sales / this.vol;
                }
                
                // MktVolume depends on volume, so it is notified here too.
                this.OnPropertyChanged("Volume");
                this.OnPropertyChanged("MktVolume");

            }
        }

        public decimal MktVolume
        {
            // Volume times last price, e.g. 2000 at 2.5 gives 5000; it is notified from the Volume
            // setter but not from Last.
            get { return this.vol * this.last; } 
        }

        public decimal BuyPrice
        {
            get { return this.buyPrice; }
            set 
            {
                this.buyPrice = value;
                this.OnPropertyChanged("BuyPrice");
            }
        }

        public decimal SellPrice
        {
            get { return this.sellPrice; }
            set
            {
                this.sellPrice = value;
                this.OnPropertyChanged("SellPrice");
            }
        }

        public decimal High
        {
            get { return this.high; }
            set 
            {
                this.high = value;
                this.OnPropertyChanged("High");
    
            }
        }

        public decimal Open
        {
            get { return this.open; }
            set 
            {
                this.open = value;
                this.OnPropertyChanged("Open");
            }
        }

        public decimal Low
        {
            get { return this.low; }
            set
            {
                this.low = value;
                this.OnPropertyChanged("Low");
            }
        }

        public decimal Last
        {
            get { return this.last; }
            set
            {
                // Only a real change shifts the old price into prevLast and notifies Last and its
                // derived figures; writing the same price leaves prevLast intact. Example: last
                // 1.20 set to 1.25 makes prevLast 1.20.
                if(this.last != value)
                {
                    this.prevLast = this.last;
                    this.last = value;
                    this.OnPropertyChanged("Last");
                    this.OnPropertyChanged("Movement");
                    this.OnPropertyChanged("MovementPercent");
                    this.OnPropertyChanged("PE");
                }
                else
                {
                    this.last = value;
                }

            }
        }

        public decimal PrevClose
        {
            get { return prev; }
            set
            {
                this.prev = value;
                // Notifies under the name Prev; Movement and MovementPercent are not re-notified
                // here.
                this.OnPropertyChanged("Prev");
            }
        }


        public decimal Sales
        {
            get { return sales; }
            set
            {
                // Changing Sales alone does not recompute VWAP; that happens on the next Volume
                // write.
                sales = value;
                this.OnPropertyChanged("Sales");
            }
        }

        public decimal IndPrice
        {
            get { return indPrice; }
            set
            {
                indPrice = value;
                this.OnPropertyChanged("IndPrice");
                // Both derived figures depend on indPrice, so they are notified with it.
                this.OnPropertyChanged("IndPricePercent");
                this.OnPropertyChanged("IndPriceChange");
            }
        }

        public decimal IndPricePercent
        {
            get
            {
                // Both the indicative price and the previous close must be positive, or the result
                // is zero. Example: indPrice 10.5 with prev 10 gives 5.
                if (indPrice > 0M && prev > 0M)
                {
                    return (indPrice - prev) * 100 / prev;
                }

                return 0M;
            }
        }

        public decimal IndPriceChange
        {
            get
            {
                // Only indPrice is checked, so with prev at zero the change equals indPrice
                // itself; a zero or negative indPrice gives zero.
                if (indPrice > 0)
                {
                    return indPrice - prev;
                }

                return 0;
            }
        }

        public Int64 SurplusVolume
        {
            get { return surVol; }
            set
            {
                surVol = value;
                this.OnPropertyChanged("SurplusVolume");
            }
        }

        public decimal Movement
        {
            get
            {
                // Signed change from the previous close, e.g. last 2.10 against a close of 2.00
                // gives 0.10.
                return Last - PrevClose;
            }
        }
        public decimal MovementPercent
        {
            get
            {
                // A non-positive previous close returns zero instead of dividing. Example: last
                // 2.10 against 2.00 gives 5.
                if (PrevClose > 0M)
                {
                    return ((Last - PrevClose) * 100) / PrevClose;
                }
                else
                {
                    return 0;
                }
            }
        }

        public decimal MarketCap
        {
            // Computed on read; neither Last nor TotalClassIssue notifies under MarketCap.
            // Example: last 2.00 with 1,000,000 shares gives 2,000,000.
            get { return last * totalClassIssue; }
        }

        public decimal VWAP
        {
            get { return this.vwap; }
            set 
            {
                this.vwap = value;
                this.OnPropertyChanged("VWAP");
            }
        }

        public Int64 TotalClassIssue
        {
            get { return this.totalClassIssue; }
            set 
            {
                // Stored silently; MarketCap picks up the new count on its next read.
                this.totalClassIssue = value;
            }
        }

        public decimal AssetBacking 
        {
            get { return this.assetBacking; }
            set
            {
                this.assetBacking = value;
            }
        }

        public decimal PE
        {
            get {
                // Earnings of zero or less give a PE of zero instead of a division. Example: last
                // 12 with eps 1.5 gives 8.
                if (this.eps > 0M)
                {
                    return last / eps;
                }

                return 0M;
            }
        }

        public decimal EPS
        {
            get { return this.eps; }
            set
            {
                // Stored silently; PE is notified only when Last changes.
                this.eps = value;
            }
        }

        public decimal DPS
        {
            get { return this.dps; }
            set
            {
                this.dps = value;
            }
        }

        /// <summary>
        /// The dividend properties from here to TotalAnnualDPS are plain storage, with no
        /// notification and no cross-checks between them.
        /// </summary>
        public decimal DivAmount
        {
            get { return this.divAmount; }
            set
            {
                this.divAmount = value;
            }
        }

        public decimal DivYield
        {
            // Percentage of last price paid as dps, not TotalAnnualDPS, and zero when last is not
            // positive. Example: dps 0.10 at last 2.00 gives 5.
            get { if (last > 0M) { return 100 * (dps / last); } return 0M; }
        }

        public string DivType
        {
            get { return this.divType; }
            set
            {
                this.divType = value;
            }
        }

        public DateTime? DivPayableDate
        {
            get { return this.divPayDate; }
            set
            {
                this.divPayDate = value;
            }
        }

        public DateTime? ExDate
        {
            get { return this.exDate; }
            set
            {
                this.exDate = value;
            }
        }

        public decimal FrankedPercent
        {
            get { return this.frankedPercent; }
            set
            {
                this.frankedPercent = value;
            }
        }

        public decimal GrossDivAmount
        {
            get { return this.grossDiv; }
            set
            {
                this.grossDiv = value;
            }
        }

        public decimal TotalAnnualDPS
        {
            get { return this.totalAnnualDiv; }
            set
            {
                this.totalAnnualDiv = value;
            }
        }


        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate into a local keeps the null check and the call on the same
            // instance even if another thread unsubscribes in between; with no subscribers nothing
            // happens.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }


        /// <summary>
        /// Use to filter from the incoming price updates
        /// </summary>
        /// <param name="varName"></param>
        /// <param name="value"></param>
        public void setValue(string varName, string value)
        {
            // Lowercasing makes the match ignore case; a null name throws, and unknown names fall
            // to default and are ignored.
            switch (varName.ToLower())
            {
                case "last":
                    decimal lastPrice = 0M;
                    // Text that fails to parse is dropped, leaving the property unchanged;
                    // decimal.TryParse without a format provider uses the current culture's number
                    // format.
                    if (decimal.TryParse(value, out lastPrice)) {
                        this.Last = lastPrice;
                    }
                    break;

                case "open":
                    decimal openPrice = 0M;
                    if (decimal.TryParse(value, out openPrice)) {
                        this.Open = openPrice;
                    }
                    break;

                case "high":
                    decimal highPrice = 0M;
                    if (decimal.TryParse(value, out highPrice)) {
                        this.High = highPrice;
                    }
                    break;

                case "low":
                    decimal lowPrice = 0M;
                    if (decimal.TryParse(value, out lowPrice)) {
                        this.Low = lowPrice;
                    }
                    break;

                case "sales":
                    decimal v = 0M;
                    if (decimal.TryParse(value, out v))
                    {
                        // Sales stored here feeds VWAP only when a later volume update arrives.
                        this.Sales = v;
                    }
                    break;

                case "buyprice":
                    decimal buyprice = 0M;
                    if (decimal.TryParse(value, out buyprice))
                    {
                        this.BuyPrice = buyprice;
                    }
                    break;

                case "sellprice":
                    decimal sellprice = 0M;
                    if (decimal.TryParse(value, out sellprice))
                    {
                        this.SellPrice = sellprice;
                    }
                    break;

                case "quanbid":
                    long quandbid = 0;
                    // long.TryParse fails on fractional or out-of-range text, so such values are
                    // dropped rather than rounded.
                    if (long.TryParse(value, out quandbid))
                    {
                        this.QuanBid = quandbid;
                    }
                    break;

                case "quanask":
                    long quanask = 0;
                    if (long.TryParse(value, out quanask))
                    {
                        this.QuanAsk = quanask;
                    }
                    break;

                case "trades":
                    Int64 trades = 0;
                    if (Int64.TryParse(value, out trades))
                    {
                        this.Trades = trades;
                    }
                    break;

                case "volume":
                    Int64 vol = 0;
                    if (Int64.TryParse(value, out vol))
                    {
                        // Volume is written before the timestamp, so its listeners still see the
                        // previous trade date and time text.
                        this.Volume = vol;

                        // The trade timestamp comes from the local clock converted to this zone,
                        // not from the update; FindSystemTimeZoneById throws
                        // TimeZoneNotFoundException when the host does not know the zone ID.
                        TimeZoneInfo sd = TimeZoneInfo.FindSystemTimeZoneById("AUS Eastern Standard Time");

                        DateTime sydneyNow = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, sd);

                        // Written in the same yyyyMMdd and HHmmss shapes that TradedDate parses.
                        TradedDateStr = sydneyNow.ToString("yyyyMMdd");
                        TradedTimeStr = sydneyNow.ToString("HHmmss");
                    }

                    break;

                case "status":
                    // Stored as given with no parsing, so empty or null text is accepted.
                    this.Status = value;
                    break;

                case "buyers":
                    Int64 buyers = 0;
                    if (Int64.TryParse(value, out buyers))
                    {
                        this.Buyers = buyers;
                    }
                    break;

                case "sellers":
                    Int64 sellers = 0;
                    if (Int64.TryParse(value, out sellers))
                    {
                        this.Sellers = sellers;
                    }
                    break;

                case "news":
                    Int64 hdid = 0;
                    if (Int64.TryParse(value, out hdid))
                    {
                        // A successful parse always notifies News, even when the ID matches the
                        // current one.
                        this.News = hdid;
                    }

                    break;

                case "indprice":
                decimal inp = 0;
                if (decimal.TryParse(value, out inp))
                {
                        this.IndPrice = inp;
                    }
                    break;

                case "surplusvolume":

                    Int64 surchg = 0;
                    if (Int64.TryParse(value, out surchg))
                    {
                        this.SurplusVolume = surchg;
                    }

                    break;

                default:
                    break;
            }
        }

        private string formatInt(Int64 num)
        {
            // Whole number with group separators in the current culture, e.g. 1234567 gives
            // 1,234,567 under an English culture.
            return num.ToString("N0");
        }

        private string formatDecimal(decimal num)
        {
            string f = "";

            // Values above 999 get one decimal place, and smaller ones, negatives included, get
            // three. Example: 1234.56 gives 1,234.6 and 12.3456 gives 12.346.
            if (num > 999M)
            {
                f = "N1";
            }
            else
            {
                f = "N3";
            }

            return num.ToString(f);
        }
    }
}
