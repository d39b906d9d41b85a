using System;

namespace BelbeNix.Data
{
    /// <summary>
    /// A Time-Value Data object. Represents a single item of data, at a single point in time.
    /// </summary>
    [Serializable]
    public class Interval : ICloneable, IComparable
    {
        #region Data Member Variables

        /// <summary> Beginning of interval </summary>
        public DateTime StartTime;
        /// <summary> End of interval </summary>
        public DateTime EndTime;
        /// <summary> Opening price </summary>
        public decimal Open;
        /// <summary> Highest price </summary>
        public decimal High;
        /// <summary> Lowest price </summary>
        public decimal Low;
        /// <summary> Closing price </summary>
        public decimal Close;
        /// <summary> Amount of shares traded </summary>
        public ulong Volume;
        public decimal Value;
        /// <summary> Number of trades </summary>
        public uint Trades;
        /// <summary> Open Interest (usually only found in futures data)</summary>
        public uint OpenInterest;
        /// <summary> Dilution factor (used for indexes)</summary>
        public double Dilution = 1.0;
        /// <summary> True of the interval is completed.</summary>
        public bool Finalized = true;

        #endregion

        #region Constructors

        /// <summary>
        /// Parameterless interval constructor.  Required for serialisation
        /// </summary>
        public Interval()
        {
        }

        /// <summary>
        /// Copy Constructor.
        /// </summary>
        /// <param name="interval"></param>
        public Interval(Interval interval)
        {
            // Field-by-field copy; a subclass must add its own fields here and in Clone or they
            // are lost.
            StartTime = interval.StartTime;
            EndTime = interval.EndTime;
            Open = interval.Open;
            High = interval.High;
            Low = interval.Low;
            Close = interval.Close;
            Volume = interval.Volume;
            Value = interval.Value;
            Trades = interval.Trades;
            OpenInterest = interval.OpenInterest;
            Dilution = interval.Dilution;
            Finalized = interval.Finalized;
        }

        /// <summary>
        /// Unabbreviated Constructor.  Sets all possible variables.
        /// </summary>
        /// <param name="startTime">Given to StartTime</param>
        /// <param name="endTime">Given to EndTime</param>
        /// <param name="open">Given to Open</param>
        /// <param name="high">Given to High</param>
        /// <param name="low">Given to Low</param>
        /// <param name="close">Given to Close</param>
        /// <param name="volume">Given to Volume</param>
        /// <param name="value">Given to Value</param>
        /// <param name="trades">Given to Trades</param>
        /// <param name="openInterest">Given to OpenInterest</param> 
        /// <param name="dilution">Given to Dilution</param> 
        /// <param name="finalized">Given to Finalized</param> 

        public Interval(DateTime startTime, DateTime endTime, decimal open,
            decimal high, decimal low, decimal close, ulong volume,
            decimal value, uint trades, uint openInterest, double dilution,
            bool finalized)
        {
            StartTime = startTime;
            EndTime = endTime;
            Open = open;
            High = high;
            Low = low;
            Close = close;
            Volume = volume;
            Value = value;
            Trades = trades;
            OpenInterest = openInterest;
            Dilution = dilution;
            Finalized = finalized;
        }

        /// <summary>
        /// Unabbreviated Constructor.  Sets all possible variables and
        /// sets Finalized to true and Dilution to 1.0
        /// </summary>
        /// <param name="startTime">Given to StartTime</param>
        /// <param name="endTime">Given to EndTime</param>
        /// <param name="open">Given to Open</param>
        /// <param name="high">Given to High</param>
        /// <param name="low">Given to Low</param>
        /// <param name="close">Given to Close</param>
        /// <param name="volume">Given to Volume</param>
        /// <param name="value">Given to Value</param>
        /// <param name="trades">Given to Trades</param>
        /// <param name="openInterest">Given to OpenInterest</param> 

        public Interval(DateTime startTime, DateTime endTime, decimal open,
            decimal high, decimal low, decimal close, ulong volume,
            decimal value, uint trades, uint openInterest)
            : this(startTime, endTime, open, high, low, close, volume, value,
            trades, openInterest, 1.0, true)
        {
        }

        /// <summary>
        /// "Empty" constructor.  All members have minimum values, except
        /// the Open/High/Low/Close prices, which are set to the 
        /// prevClose parameter.
        /// </summary>
        /// <param name="startTime">Beginning of Interval</param>
        /// <param name="endTime">End of Interval</param>
        /// <param name="prevClose">Interval prices will be set to this value.</param>

        public Interval(DateTime startTime, DateTime endTime, decimal prevClose)
            : this(startTime, endTime, prevClose, prevClose, prevClose, prevClose,
            0, 0, 0, 0, 1.0, true)
        {
        }

        #endregion

        #region Overridden Members and Methods

        public override string ToString()
        {
            // Short form used in debug listings: start time, close to three decimals, volume,
            // finalized flag.
            return string.Format("{0:g},{1:N3},{2:N0},{3}", StartTime, Close, Volume, Finalized);
        }

        #endregion

        #region Interface Implementations

        /// <summary>
        /// Returns a plain Interval even for a subclass unless the subclass overrides this.
        /// </summary>
        public virtual object Clone()
        {
            return new Interval(this);
        }

        /// <summary>
        /// Orders by StartTime only, so two intervals with the same start compare equal whatever
        /// their prices. A DateTime is also accepted so sorted lists can be searched by date
        /// directly; null sorts first.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }
            // Any type other than Interval or DateTime is rejected rather than compared.
            if (!(obj is Interval) && !(obj is DateTime))
            {
                throw new ArgumentException();
            }
            if (obj is DateTime)
            {
                return StartTime.CompareTo((DateTime)obj);
            }
            return StartTime.CompareTo(((Interval)obj).StartTime);
        }

        #endregion

        /// <summary>
        /// Widens this interval to cover the other: Open follows the earlier start, Close and
        /// OpenInterest the later end, High/Low take the extremes, and counts are summed. Order of
        /// combining does not matter for prices as long as the times differ.
        /// </summary>
        public void Combine(Interval interval)
        {
            if (interval.StartTime <= this.StartTime)
            {
                // On equal start times the argument wins, so combining a bar with itself
                // overwrites Open with the same value.
                this.Open = interval.Open;
                this.StartTime = interval.StartTime;
            }
            if (interval.EndTime >= this.EndTime)
            {
                this.Close = interval.Close;
                // OpenInterest is a snapshot, not a sum, so it is taken from whichever interval
                // ends last.
                this.OpenInterest = interval.OpenInterest;
                this.EndTime = interval.EndTime;
            }
            if (interval.High > this.High)
            {
                this.High = interval.High;
            }
            if (interval.Low < this.Low)
            {
                this.Low = interval.Low;
            }
            // Volume and Trades are unsigned and unchecked; a sum past their maximum wraps around
            // silently.
            this.Volume += interval.Volume;
            this.Value += interval.Value;
            this.Trades += interval.Trades;
            // One unfinished part makes the whole combined interval unfinished; a finalized
            // argument never clears the flag.
            if (!interval.Finalized)
            {
                this.Finalized = false;
            }
        }
    }
}
