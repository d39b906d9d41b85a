/*
 * Keeps price bars sorted by StartTime in an ArrayList and reshapes them. Add places each bar by
 * binary search and replaces a bar with an equal start time, so the order that IndexOf,
 * Remove(DateTime) and the merge of another collection rely on holds as long as bars enter through
 * Add. PadIntervals walks an intraday list against the trading calendar in IntervalPadInfo and
 * fills empty slots with flat bars at the last known close. PadForInsertion builds on it to bridge
 * the gaps to an existing collection. ConvertPeriod folds bars into a longer period by turning
 * each start time into an integer bucket key, and IntervalDateComparer lets a bare DateTime be
 * searched against the stored bars.
 */
using System;
using System.Text;
using System.Collections;
using System.IO;

namespace BelbeNix.Data
{
    /// <summary>
    /// An sorted (by StartTime) collection of Interval Objects plus extra information about them
    /// </summary>
    [Serializable]
    public class IntervalCollection : ICollection
    {
        /// <summary>
        /// Backing store, in ascending StartTime order. Every BinarySearch below depends on that
        /// order, and PadIntervals replaces this list with a new one instead of editing it.
        /// </summary>
        private ArrayList list;
        private string symbol, description;
        private Period period;
        private decimal previousClose;
        /// <summary>
        /// Fields marked NonSerialized come back null after deserialization, and the copy
        /// constructor does not copy _security.
        /// </summary>
        [NonSerialized]
        private IDictionary securityData;
        [NonSerialized]
        private ISecurity _security;
        /// <summary>
        /// These initializers are overwritten by every constructor: the chain from the shorter
        /// constructors passes 0 and true.
        /// </summary>
        private int totalRows = -1;
        private bool noMoreResults = true;

        public IntervalCollection()
            : this("", Period.Empty, "")
        {
        }

        public IntervalCollection(string symbol)
            : this(symbol, Period.Empty, "")
        {
        }

        public IntervalCollection(string symbol, Period period)
            : this(symbol, period, "")
        {
        }

        public IntervalCollection(string symbol, Period period, string description)
            : this(symbol, period, description, 0, true)
        {
        }

        /// <summary>
        /// Every shorter constructor ends here. A previousClose of 0 is what PadIntervals reads as
        /// having no known previous close.
        /// </summary>
        public IntervalCollection(string symbol, Period period, string description, int totalRows, bool noMoreResults)
        {
            this.symbol = symbol;
            this.period = period;
            this.description = description;
            list = new ArrayList();
            previousClose = 0;
            this.totalRows = totalRows;
            this.noMoreResults = noMoreResults;
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="ic">Collection to copy</param>
        public IntervalCollection(IntervalCollection ic)
            : this(ic, false)
        {
        }

        /// <summary>
        /// Copies the details of another collection and, unless copyDetailsOnly is true, its Intervals.
        /// </summary>
        /// <param name="ic">Collection to copy</param>
        /// <param name="copyDetailsOnly">True to leave the new collection empty</param>
        public IntervalCollection(IntervalCollection ic, bool copyDetailsOnly)
        {
            // With copyDetailsOnly the new collection gets the same symbol, period and paging
            // fields but no bars.
            if (copyDetailsOnly)
            {
                list = new ArrayList();
            }
            else
            {
                // ArrayList.Clone is shallow. The copy has its own list but shares the Interval
                // objects, so changing a bar through one collection changes it in the other.
                list = (ArrayList)ic.list.Clone();
            }
            symbol = ic.symbol;
            description = ic.description;
            period = ic.period;
            previousClose = ic.previousClose;
            totalRows = ic.totalRows;
            noMoreResults = ic.noMoreResults;
            // The dictionary reference is shared, not duplicated. Security is left null on the
            // copy because _security is not assigned here.
            securityData = ic.securityData;
        }

        /// <summary>
        /// The Symbol all Intervals in the list represent.
        /// </summary>
        public string Symbol
        {
            get { return symbol; }
            set { symbol = value; }
        }

        /// <summary>
        /// Security for the IntervalCollection
        /// </summary>
        public ISecurity Security
        {
            get
            {
                return this._security;
            }
            set
            {
                this._security = value;
            }
        }

        /// <summary>
        /// A brief description of the symbol.  If not set, defaults to Symbol.
        /// </summary>
        public string Description
        {
            get
            {
                // Falls back to symbol only when description is null. The chained constructors
                // pass an empty string, and that is returned as it is.
                if (description != null)
                {
                    return description;
                }
                return symbol;
            }
            set { description = value; }
        }

        /// <summary>
        /// Optional data relating to the Security this data is derived from.
        /// </summary>
        public IDictionary SecurityData
        {
            get { return securityData; }
            set { securityData = value; }
        }

        /// <summary>
        /// The period all Intervals represent.
        /// </summary>
        public Period Period
        {
            get { return period; }
            set { period = value; }
        }

        /// <summary>
        /// The close of the interval immediately preceeding the intervals in the
        /// collection.
        /// </summary>
        public decimal PreviousClose
        {
            get { return previousClose; }
            set { previousClose = value; }
        }

        /// <summary>
        /// For Internal use
        /// </summary>
        public int TotalRows
        {
            get { return totalRows; }
            set { totalRows = value; }
        }

        /// <summary>
        /// ToString prints the negation of this flag as "More Rows".
        /// </summary>
        public bool IsNoMoreResults
        {
            get { return noMoreResults; }
            set { noMoreResults = value; }
        }

        /// <summary>
        /// Returns the Interval at the given zero-based index.
        /// </summary>
        public Interval this[int index]
        {
            get
            {
                // An index outside 0..Count-1 makes ArrayList throw ArgumentOutOfRangeException.
                return (Interval)list[index];
            }
        }

        /// <summary>
        /// Add an interval to the collection.  Interval is inserted into collection based
        /// on value of StartTime.  If an Interval with the same start time exists, the 
        /// pre-existing interval is discarded and value takes its place.
        /// </summary>
        /// <param name="value">The Interval to be added</param>
        /// <returns>The index of the newly added item</returns>
        public int Add(Interval value)
        {
            // first, check for the most common case, adding to the end of the collection
            if (list.Count == 0 || value.CompareTo(list[Count - 1]) > 0)
            {
                // Only a strictly later StartTime is appended here, and ArrayList.Add returns the
                // new index. A bar equal to the last one falls through to the binary search, so it
                // replaces that bar instead of duplicating it.
                return list.Add(value);
            }

            // now, check for the second most common case, adding to the beginning of the collection
            if (value.CompareTo(this[0]) < 0)
            {
                // Inserting at the front shifts every existing bar up by one index.
                list.Insert(0, value);
                return 0;
            }

            // BinarySearch compares through Interval.CompareTo, which looks only at StartTime. A
            // negative result is the complement of the insertion point. For example, with bars at
            // 10:00, 10:05 and 10:10, a 10:07 bar yields ~2 and is inserted at index 2.
            int index = list.BinarySearch(value);
            if (index < 0)
            {
                index = ~index;
                list.Insert(index, value);
            }
            else
            {
                // Equal StartTime replaces the old interval, so the list holds at most one bar per
                // start time.
                list[index] = value;
            }
            return index;
        }

        /// <summary>
        /// Adds a collection of Intervals.
        /// </summary>
        /// <param name="value"></param>
        public void AddRange(ICollection value)
        {
            // Grows capacity once before the loop, to double the current size or the exact need,
            // whichever is larger. For example, capacity 16 with 10 bars plus 20 incoming gives
            // max(32, 30) = 32. Each item still goes through Add, so order and the
            // one-bar-per-start rule hold, and an element that is not an Interval fails the cast.
            if (list.Capacity < value.Count + list.Count)
            {
                list.Capacity = Math.Max(list.Capacity * 2, value.Count + list.Count);
            }
            foreach (Interval item in value)
            {
                this.Add(item);
            }
        }

        /// <summary>
        /// Add another Interval Collection to this one.
        /// Also accepts an Interval Collection's subclasses.
        /// </summary>
        /// <param name="value">IntervalCollection's contents to be added</param>
        public void Add(IntervalCollection value)
        {
            // An empty symbol on either side acts as a wildcard. Only two different non-empty
            // symbols are rejected.
            if (symbol != "" && value.symbol != "" && symbol != value.symbol)
            {
                throw new ArgumentException("Attempted to join intervals of different symbols.");
            }
            if (value.description != "")
            {
                description = value.description;
            }
            if (symbol == "")
            {
                symbol = value.symbol;
            }
            // Replaces the whole span of this collection covered by value, from value's first
            // start time to its last, with value's bars taken in their own order. Bars already
            // inside that span are dropped even if value has no bar at their time.
            if (value.Count > 0)
            {
                Interval start = value[0];
                Interval end = value[value.Count - 1];
                int from = list.BinarySearch(start);
                // from is the index of the first existing bar at or after value's first start
                // time.
                if (from < 0) from = ~from;

                int to = list.BinarySearch(end);
                // to is one past the last existing bar at or before value's last start time. An
                // exact match is incremented so that the matching bar is removed too.
                if (to < 0) to = ~to;
                else to++;

                // For example, with existing bars at 10:00 through 10:30 every five minutes and
                // incoming bars 10:10 to 10:20, from = 2 and to = 5. Three bars are removed and
                // the three incoming bars are inserted at index 2.
                if (to - from > 0)
                {
                    list.RemoveRange(from, to - from);
                }

                list.InsertRange(from, value);
                to = from + value.Count;
            }
        }

        /// <summary>
        /// The current capacity of the IntervalCollection.
        /// </summary>
        public int Capacity
        {
            get
            {
                return list.Capacity;
            }
            set
            {
                list.Capacity = value;
            }
        }

        /// <summary>
        /// Returns the index of the Interval with a StartTime equal to the given DateTime value, or
        /// -1 if no such interval exists.
        /// </summary>
        /// <param name="startDate">Start Date of the interval to find</param>
        /// <returns></returns>
        public int IndexOf(DateTime startDate)
        {
            // IntervalDateComparer accepts the DateTime on either side of the comparison. Any
            // result that is not an exact StartTime match is reported as -1.
            int index = list.BinarySearch(startDate, IntervalDateComparer.Default);
            if (index >= 0)
            {
                return index;
            }
            return -1;
        }

        public int IndexOf(Interval value)
        {
            // Matches by StartTime only, so it can return the index of a different Interval object
            // that has the same start.
            int index = list.BinarySearch(value);
            if (index >= 0)
            {
                return index;
            }
            return -1;
        }

        /// <summary>
        /// Returns the exact match, or else the index of the first bar that starts later, which is
        /// Count when none does. For example, with bars at 10:00 and 10:10, 10:05 returns 1 and
        /// 10:15 returns 2.
        /// </summary>
        public int IndexOrNextOf(DateTime startDate)
        {
            int index = list.BinarySearch(startDate, IntervalDateComparer.Default);
            if (index >= 0)
            {
                return index;
            }
            return ~index;
        }


        public void Clear()
        {
            list.Clear();
        }

        public void Remove(Interval value)
        {
            // ArrayList.Remove matches with Equals, not by StartTime, so it can disagree with
            // IndexOf(Interval).
            list.Remove(value);
        }

        public void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        public void Remove(DateTime startDate)
        {
            // Does nothing when no bar starts at startDate.
            int index = this.IndexOf(startDate);
            if (index != -1)
            {
                list.RemoveAt(index);
            }
        }

        #region ICollection Members

        public int Count
        {
            get { return list.Count; }
        }

        public bool IsSynchronized
        {
            get { return list.IsSynchronized; }
        }

        public object SyncRoot
        {
            get { return list.SyncRoot; }
        }

        public void CopyTo(Array array, int index)
        {
            list.CopyTo(array, index);
        }

        #endregion

        /// <summary>
        /// Removing by index keeps the remaining bars in order.
        /// </summary>
        public void RemoveRange(int index, int count)
        {
            list.RemoveRange(index, count);
        }

        #region IEnumerable Members

        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Returns a human-readable string representation of the IntervalCollection
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Header line, then one line per bar using Interval.ToString.
            StringBuilder sb =
                new StringBuilder(String.Format("{0}:Total Rows={1}:More Rows={2}\n------\n", symbol, totalRows, !noMoreResults));
            foreach (Interval i in list)
            {
                sb.AppendFormat("{0}\n", i);
            }
            return sb.ToString();
        }

        /// <summary>
        /// DEPRECATED Replaced with PadIntervals(IntervalPadInfo,bool)
        /// Pad unpolluted intervals to be continuous across the trading period.
        /// Intervals that have no trading will have prices set to the close of the
        /// interval immediately before it in the collection.  Polluted (fake)
        /// Intervals cannot be constructed accurately due to uncertainties about
        /// the trading schedule (and the enormous memory implications), but
        /// can be created through IntervalCollection.PadIntervals(,,,) and passing
        /// the appropriate info about market open/close/holidays/etc.
        /// </summary>

        public void PadIntervals()
        {
            // MinValue and MaxValue tell the four-argument overload to derive both ends from the
            // bars themselves.
            PadIntervals(PreviousClose, DateTime.MinValue, DateTime.MaxValue,
                IntervalPadInfo.Default);
        }

        public void PadIntervals(IntervalPadInfo padInfo, bool fromStartOfDay)
        {
            // When fromStartOfDay is set, start time MinValue is passed. The overload then starts
            // at MarketOpen on the first bar's date if PreviousClose is non-zero, or otherwise at
            // the first bar.
            if (Count == 0 && !fromStartOfDay)
            {
                return;
            }
            PadIntervals(PreviousClose, fromStartOfDay ? DateTime.MinValue : this[0].StartTime,
                DateTime.MaxValue, padInfo);
        }

        ///<summary>
        /// DEPRECATED
        ///</summary>
        ///<param name="prevClose"></param>
        ///<param name="startTime"></param>
        ///<param name="endTime"></param>
        ///<param name="padInfo"></param>
        public void PadIntervals(decimal prevClose, DateTime startTime, DateTime endTime, IntervalPadInfo padInfo)
        {
            // Daily and longer periods are rejected because padding steps through trading hours
            // with NextTick.
            if (!PeriodInfo.IsIntraDay(period)) 
                throw new InvalidOperationException("Only valid for intraday collections.");
            if (list.Count == 0)
            {
                // With no bars, padding goes ahead only if a previous close and both ends were
                // supplied. This guarantees that list[0] and list[Count-1] are read below only
                // when the list has bars.
                if (prevClose == 0 || startTime == DateTime.MinValue || endTime == DateTime.MaxValue)
                {
                    // completely undetermined
                    return;
                }
            }
            if (startTime == DateTime.MinValue)
            {
                if (prevClose != 0)
                {
                    startTime = ((Interval)list[0]).StartTime.Date;
                    // Starting at market open lets the slots before the first bar be filled at the
                    // previous close.
                    startTime += padInfo.MarketOpen;
                }
                else
                {
                    startTime = ((Interval)list[0]).StartTime;
                }
            }
            if (endTime == DateTime.MaxValue)
            {
                // Ends one period after the last bar's start, so the loop reaches the last bar
                // itself.
                endTime = PeriodInfo.AddPeriod(((Interval)list[list.Count - 1]).StartTime, period);
            }
            // Example with the default 10:00 to 16:00 hours, a 5-minute period, bars at 10:00 and
            // 10:15, and PreviousClose 0. The range runs 10:00 to 10:20, and the result is the
            // 10:00 bar, flat bars at 10:05 and 10:10 priced at the 10:00 close, then the 10:15
            // bar.
            DateTime t = startTime;
            ArrayList newList = new ArrayList();
            // Moves a start time outside trading hours or days forward to the next valid slot.
            if (!padInfo.IsTradingTime(t, period)) t = padInfo.NextTick(t, period);
            int i = 0;
            // nextTime is the start of the next original bar not yet consumed, with MaxValue as
            // the sentinel once all are used.
            DateTime nextTime = (list.Count > 0) ? ((Interval)list[0]).StartTime : DateTime.MaxValue;
            while (t < endTime)
            {
                // Original bars that start before t, because they were off the slot grid or before
                // startTime, are skipped and not copied. Their close is carried forward into
                // prevClose.
                while (t > nextTime && t < endTime)
                {
                    prevClose = ((Interval)list[i]).Close;
                    i++;
                    if (i >= list.Count)
                    {
                        nextTime = DateTime.MaxValue;
                    }
                    else
                    {
                        nextTime = ((Interval)list[i]).StartTime;
                    }
                }
                if (t == nextTime)
                {
                    // The original Interval object is kept unchanged, and its close prices any gap
                    // that follows.
                    newList.Add(list[i]);
                    prevClose = ((Interval)list[i]).Close;
                    i++;
                    if (i >= list.Count)
                    {
                        nextTime = DateTime.MaxValue;
                    }
                    else
                    {
                        nextTime = ((Interval)list[i]).StartTime;
                    }
                }
                else
                {
                    // Gap filler: open, high, low and close all equal prevClose, with zero volume,
                    // trades and value, spanning exactly one period.
                    Interval interval = new Interval(t,
                        PeriodInfo.AddPeriod(t, period), prevClose);
                    newList.Add(interval);
                }
                // NextTick jumps from market close to the next trading day's open, so nights,
                // weekends and holidays get no filler bars.
                t = padInfo.NextTick(t, period);
            }
            // Original bars at or after endTime are not carried over.
            this.list = newList;
        }


        /// <summary>
        /// Given points and padding information and the existing data in this dataset, produce a padded set
        /// that will fit in with the existing data without overlaps or jumps.  Used for streaming real-time intra-day
        /// data.
        /// </summary>
        /// <param name="padInfo"></param>
        /// <param name="existingData"></param>
        public void PadForInsertion(IntervalPadInfo padInfo, IntervalCollection existingData)
        {
            // Silently does nothing for daily or longer data, or when either collection is empty.
            if (!PeriodInfo.IsIntraDay(period))
            {
                return;
            }
            if (this.Count == 0 || existingData.Count == 0)
            {
                return;
            }
            // Pads this collection's own gaps first, starting from its first bar rather than from
            // market open.
            PadIntervals(padInfo, false);

            // now fix first
            Interval first = this[0];
            int preGapIndex = existingData.list.BinarySearch(first);
            if (preGapIndex < 0) preGapIndex = ~preGapIndex;
            // After the decrement, preGapIndex is the last existing bar that starts strictly
            // before this collection's first bar, or -1 if there is none.
            preGapIndex--;
            if (preGapIndex >= 0)
            {
                Interval preGapInterval = existingData[preGapIndex];
                // Flat bars at that existing bar's close, from the slot after it up to but
                // excluding this collection's first start. The list is empty when the existing bar
                // sits immediately before.
                IList padding = padInfo.GetSimplePadding(preGapInterval.Close, padInfo.NextTick(preGapInterval.StartTime, period), first.StartTime, period);
                list.InsertRange(0, padding);
            }

            // now last
            Interval last = this[Count - 1];
            int postGapIndex = existingData.list.BinarySearch(last);
            if (postGapIndex < 0) postGapIndex = ~postGapIndex;
            else postGapIndex++;
            if (postGapIndex < existingData.Count)
            {
                // skip zero volume intervals
                for (; postGapIndex < existingData.Count && existingData[postGapIndex].Volume == 0; postGapIndex++) ;
                DateTime nextStartTime;
                if (postGapIndex == existingData.Count)
                {
                    // some assumption needs to be made about missing intervals since there are no positive
                    // volume intervals following the "last" element being studied.  
                    nextStartTime = padInfo.NextTick(existingData[existingData.Count - 1].StartTime, period);
                }
                else
                {
                    nextStartTime = existingData[postGapIndex].StartTime;
                }

                // Appended flat bars are priced at this collection's last close and begin one slot
                // after its last bar.
                IList padding = padInfo.GetSimplePadding(last.Close, padInfo.NextTick(last.StartTime, period), nextStartTime, period);
                list.AddRange(padding);
            }
        }

        public static IntervalCollection ConvertPeriod(IntervalCollection ic, Period period, bool rolling, bool useDateOfLastBarOnly)
        {
            // The same instance is returned, not a copy.
            if (ic.Period == period)
            {
                return ic;
            }
            // The target must be a whole multiple of the source in Period's numeric terms. For
            // example, 5-minute bars can become 15-minute bars, but not the other way round.
            if (!PeriodInfo.DividesEvenly(ic.Period, period))
            {
                throw new ArgumentException(String.Format("Aggregation can not convert period from {0} to {1}.",
                    PeriodInfo.ToString(ic.Period),
                    PeriodInfo.ToString(period)));
            }

            if (rolling && ic.Period != Period.Day1)
            {
                throw new ArgumentException(String.Format("Rolling aggregation currently only supported for daily data.", 
                    PeriodInfo.ToString(ic.Period),
                    PeriodInfo.ToString(period)));
            }

            // Only descriptive fields are carried over. PreviousClose, TotalRows and
            // IsNoMoreResults keep the defaults from the parameterless constructor, and
            // Description copies the property, which falls back to the symbol.
            IntervalCollection src = ic;
            IntervalCollection dest = new IntervalCollection();
            dest.Symbol = src.Symbol;
            dest.Description = src.Description;
            dest.SecurityData = src.SecurityData;
            dest.Period = period;
            dest.Security = src.Security;

            if (ic.Count == 0)
            {
                return dest;
            }

            // Both values come from the target period. Each source bar is mapped to a key counted
            // in that unit, and the key is then divided by the count.
            PeriodUnit srcUnit = PeriodInfo.GetUnit(period);
            int unitCount = PeriodInfo.GetQuantity(period);
            // Reference point from which the day, hour, minute, second and week keys are measured.
            DateTime mondayOfFirstInterval = new DateTime(1900, 1, 1);
            long tickCount = mondayOfFirstInterval.Ticks;

            DateTime lastDateInOriginalSet = ic[ic.Count-1].StartTime;
            int rollingOffset = 0;
            
            if (rolling)
            {
                if (period == Period.Week1)
                {
                    // In rolling weekly mode the reference becomes the day after the last bar.
                    // Keys are floor(days/7), so the last bar gets -1 and each 7-day bucket ends
                    // on a weekday matching the last bar's date.
                    mondayOfFirstInterval = lastDateInOriginalSet.AddDays(1);
                }
                switch (srcUnit)
                {
                    case PeriodUnit.Month:                        
                        // Subtracting the last month shifts month boundaries. Combined with the
                        // day test below, bars from 26 Mar to 25 Apr share a key when the last bar
                        // is 25 Apr.
                        rollingOffset = -lastDateInOriginalSet.Month;
                        break;
                    case PeriodUnit.Year:
                        // With a count of 1, the only valid year count, this offset is -1. A bar
                        // from 26 Apr of the previous year gets the same key as 25 Apr of the last
                        // bar's year.
                        rollingOffset = -(lastDateInOriginalSet.Year % unitCount) - 1;
                        break;
                }
            }

            Interval interval = null;
            long minTime = -1;

            // The bar type is decided from the first bar only. Each bucket is created as that
            // type, and its symbol is the latest one seen on a SymbolInterval source bar.
            bool symbolInterval = src.Count > 0 && src[0] is SymbolInterval;
            string currentSymbol = null;

            foreach (Interval i in src)
            {
                DateTime time = i.StartTime;
                long thisTime = 0;
                switch (srcUnit)
                {
                    case PeriodUnit.Year:
                        thisTime = time.Year + rollingOffset;

                        if (rolling)
                        {
                            // ex. last interval is 4/25, should create 4/25 to 3/25, 3/25 to 2/25, ....
                            // so instead of making 4/25 to 4/24, intervals must be based 
                            // on a rolling calendar
                            if (time.Month > lastDateInOriginalSet.Month ||
                                (time.Month == lastDateInOriginalSet.Month && time.Day > lastDateInOriginalSet.Day))
                            {
                                thisTime++;
                            }                            
                        }
                        break;
                    case PeriodUnit.Month:
                        thisTime = time.Year*12 + time.Month - 1 + rollingOffset;
                        if (rolling && time.Day > lastDateInOriginalSet.Day)
                        {
                            thisTime++;
                        }
                        
                        break;
                    case PeriodUnit.Week:
                        // Math.Floor keeps negative day differences in rolling mode in the right
                        // bucket. Integer division would round them toward zero.
                        thisTime = (int)Math.Floor((time - mondayOfFirstInterval).Days / 7.0);
                        break;
                    case PeriodUnit.Day:
                        // A DateTime tick is 100 nanoseconds, so 864000000000 ticks make one day.
                        // The hour, minute and second divisors below follow the same rule, with
                        // 10000000 ticks per second.
                        thisTime = (int)((time.Ticks - tickCount) / 864000000000);
                        break;
                    case PeriodUnit.Hour:
                        thisTime = (int)((time.Ticks - tickCount) / 36000000000);
                        break;
                    case PeriodUnit.Minute:
                        thisTime = (int)((time.Ticks - tickCount) / 600000000);
                        break;
                    case PeriodUnit.Second:
                        thisTime = (int)((time.Ticks - tickCount) / 10000000);
                        break;
                    default:
                        throw new ApplicationException("Unsupported PeriodUnit");
                }
                // Groups consecutive keys. For 15-minute bars built from 5-minute bars, minute
                // keys are divided by 15, so 10:00, 10:05 and 10:10 share a bucket and 10:15
                // starts a new one.
                thisTime /= unitCount;
                // A new bucket starts whenever the key changes. The source must be sorted, or one
                // bucket would be emitted more than once and Add would let the later piece replace
                // the earlier one.
                if (thisTime != minTime)
                {
                    if (interval != null)
                    {
                        dest.Add(interval);
                    }
                    interval = symbolInterval ? new SymbolInterval() : new Interval();
                    interval.StartTime = i.StartTime;
                    // Weekly buckets are dated back to the Monday on or before their first bar, in
                    // rolling mode too.
                    if (srcUnit == PeriodUnit.Week && interval.StartTime.DayOfWeek != DayOfWeek.Monday)
                    {
                        while (interval.StartTime.DayOfWeek != DayOfWeek.Monday)
                        {
                            interval.StartTime = interval.StartTime.AddDays(-1);
                        }
                    }
                    
                    interval.Open = i.Open;
                    interval.High = i.High;
                    interval.Low = i.Low;

                    interval.Volume = 0;
                    interval.Value = 0;
                    interval.Trades = 0;
                    minTime = thisTime;
                }
                if (i.High > interval.High)
                {
                    interval.High = i.High;
                }
                // Zero lows in source bars are ignored, unless the bucket's low is still zero. In
                // that case any later low replaces it. For example, lows of 0, 5 and 4 give 4.
                if (((i.Low < interval.Low && i.Low > 0) || interval.Low == 0))
                {
                    interval.Low = i.Low;
                }

                interval.Volume += i.Volume;
                interval.Value += i.Value;
                interval.Trades += i.Trades;
                // Close, open interest and end time come from the last bar in the bucket. Open
                // comes from the first.
                interval.OpenInterest = i.OpenInterest;
                interval.Close = i.Close;
                interval.EndTime = i.EndTime;
                if (useDateOfLastBarOnly)
                {
                    // With this flag the bucket is dated by its last bar instead of its first.
                    interval.StartTime = i.StartTime;
                }

                if (symbolInterval)
                {
                    SymbolInterval si = i as SymbolInterval;
                    if (si != null)
                    {
                        currentSymbol = si.Symbol;
                    }
                    ((SymbolInterval)interval).Symbol = currentSymbol;
                }
            }
            // Flushes the final bucket, which the loop emits only when a new key appears.
            if (interval != null)
            {
                dest.Add(interval);
            }

            return dest;
        }

        public void RemoveEmptyRows(bool removeZeroVolume)
        {
            // Walks backwards so that RemoveAt shifts only indexes already checked.
            for (int i = this.Count - 1; i >= 0; i--)
            {
                if (this[i].Close == 0 || (removeZeroVolume && this[i].Volume == 0))
                {
                    RemoveAt(i);
                }
            }
        }

        public static TextWriter w = null;

        public void WriteDebug(string label)
        {
        }

        public static void WriteInfo(string debug)
        {
        }
    }

    /// <summary>
    /// Holds information required for padding IntervalCollections.
    /// </summary>
    public class IntervalPadInfo : ICloneable
    {
        /// <summary>
        /// The standard market time, 10:00 to 16:00, as the ASX trades (and StockTradingTimes.Default).
        /// </summary>
        public static readonly IntervalPadInfo Default = new IntervalPadInfo(
           new TimeSpan(10, 00, 00),
            new TimeSpan(16, 00, 00), null, false);

        private string holidaysStr;
        private TimeSpan marketOpen;
        private TimeSpan marketClose;
        /// <summary>
        /// Array.IndexOf compares whole DateTime values against value.Date, so a holiday entry with
        /// a time of day never matches.
        /// </summary>
        private DateTime[] holidays;
        private bool allowWeekends;

        /// <summary>
        /// Initialize the pad info
        /// </summary>
        /// <param name="marketOpen">Time of day the market opens.</param>
        /// <param name="marketClose">Time of day the market closes.</param>
        /// <param name="holidays">Array of dates markets are closed for holidays. May be null.</param>
        /// <param name="allowWeekends">True if weekends are allowed.</param>
        public IntervalPadInfo(TimeSpan marketOpen, TimeSpan marketClose,
            DateTime[] holidays, bool allowWeekends)
        {
            this.marketOpen = marketOpen;
            this.marketClose = marketClose;
            this.holidays = holidays;
            this.allowWeekends = allowWeekends;
            // Only equal times are rejected. The constructor accepts a close earlier than the
            // open.
            if (marketOpen == marketClose)
            {
                throw new ArgumentException("Market open and market close can not"
                    + " be the same");
            }
        }

        public TimeSpan MarketOpen
        {
            get
            {
                return marketOpen;
            }
        }

        public TimeSpan MarketClose
        {
            get
            {
                return marketClose;
            }
        }

        public bool AllowWeekends
        {
            get
            {
                return allowWeekends;
            }
        }

        internal bool IsTradingTime(DateTime value, Period period)
        {
            TimeSpan time = value.TimeOfDay;

            // The session is half-open. With the default hours, a bar at 15:55 is in trading time
            // and one at 16:00 is not. The period argument is not consulted.
            if (time < marketOpen || time >= marketClose)
            {
                return false;
            }
            return IsTradingDay(value);
        }

        private bool IsTradingDay(DateTime value)
        {
            if (!allowWeekends)
            {
                DayOfWeek day = value.DayOfWeek;
                if (day == DayOfWeek.Saturday || day == DayOfWeek.Sunday)
                {
                    return false;
                }
            }
            if ((holidays != null && Array.IndexOf(holidays, value.Date) > -1) ||
                (holidaysStr != null && holidaysStr.IndexOf(value.Date.ToString("yyyyMMdd")) > -1))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Steps one period forward. Reaching the close moves to the open, on the next day when the
        /// close is after the open, and any move onto a later date then skips weekend and holiday
        /// dates. For example, with the defaults and 5 minutes, Friday 15:55 becomes 16:00, then
        /// Saturday 10:00, and finally Monday 10:00.
        /// </summary>
        internal DateTime NextTick(DateTime value, Period period)
        {
            DateTime next = PeriodInfo.AddPeriod(value, period);
            if (next.TimeOfDay >= marketClose)
            {
                next = next.Date + marketOpen;
                if (marketClose > marketOpen)
                {
                    next = next.AddDays(1);
                }
            }
            if (next.Date > value.Date)
            {
                while (!IsTradingDay(next))
                {
                    next = next.AddDays(1);
                }
            }
            return next;
        }

        public object Clone()
        {
            // MemberwiseClone would share the holidays array, so a fresh copy is made and changes
            // to it do not reach the original.
            IntervalPadInfo padInfo = (IntervalPadInfo)this.MemberwiseClone();
            if (this.holidays != null)
            {
                padInfo.holidays = new DateTime[this.holidays.Length];
                this.holidays.CopyTo(padInfo.holidays, 0);
            }
            return padInfo;
        }

        /// <summary>
        /// Produces flat bars at prevClose from startTime, stepping with NextTick while the time is
        /// before endTime. The result is empty when startTime is not before endTime. startTime is
        /// used as given, so callers pass a NextTick result.
        /// </summary>
        internal IList GetSimplePadding(decimal prevClose, DateTime startTime, DateTime endTime, Period period)
        {
            DateTime t = startTime;
            ArrayList newList = new ArrayList();
            while (t < endTime)
            {
                Interval interval = new Interval(t,
                    PeriodInfo.AddPeriod(t, period), prevClose);
                newList.Add(interval);
                t = this.NextTick(t, period);
            }
            return newList;
        }
    }


    /// <summary>
    /// Lets ArrayList.BinarySearch compare stored Interval objects with a bare DateTime, through
    /// Interval.CompareTo, which accepts either type.
    /// </summary>
    class IntervalDateComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            if (x == null && y == null)
            {
                return 0;
            }
            else if (x is Interval)
            {
                return ((Interval)x).CompareTo(y);
            }
            else if (y is Interval)
            {
                // The sign is flipped because the Interval is the second argument here.
                return -((Interval)y).CompareTo(x);
            }
            else if (x is IComparable)
            {
                return ((IComparable)x).CompareTo(y);
            }
            else if (y is IComparable)
            {
                return -((IComparable)y).CompareTo(x);
            }
            throw new ArgumentException("Neither type is comparable");
        }
        /// <summary>
        /// The comparer holds no state, so one shared instance serves every search.
        /// </summary>
        public static readonly IntervalDateComparer Default = new IntervalDateComparer();
    }

    /// <summary>
    /// Minimal ISecurity that carries nothing but a symbol string.
    /// </summary>
    public class SymbolSecurity : ISecurity
    {
        private string _symbol;

        public SymbolSecurity(string symbol)
        {
            this._symbol = symbol;
        }

        public string Symbol
        {
            get
            {
                return this._symbol;
            }
        }
    }
}
