using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Permissions;
using BelbeNix.Data;
using Period = BelbeNix.Data.Period;
using BelbeNix.Charts.Widgets;
using BelbeNix.Utils;
using BelbeNix.Common;
using BelbeNix.Charts.Data;

namespace BelbeNix.Charts
{
	/// <summary>
	/// An adjuster that uses a Bull Script formula for its data.
	/// </summary>
	[Serializable]
    public class ScriptAdjuster : ICloneable, ISerializable
	{
        private int _horzShift;    // How many bars the data is shifted horizontally (can be negative)
        private int _spaceToRight; // Space to the right
        private decimal _vertShift = 0; // The value the data is shifted vertically
        private bool _vertShiftPercent = true; // If true then the vSift amount is a percentage of the original else it is a fixed amount
        private Period _period = Period.Unspecified; // The period of time each 'bar' is to represent.  For a bar chart this would be one day.  10-min would be ten minutes
        private bool _showResultOnNextBar = true; // If true the results are shown on the next interval after the formula is applied.
        [NonSerialized] private FormulaDataSet _parent;                  // The parent to this one.
        [NonSerialized] private double _calcCache = 1; // The internal cache variable to do acutal calculations.
        [NonSerialized] List<hozShiftByOutput> hozShifts = new List<hozShiftByOutput>();
        [NonSerialized] List<hozShiftByOutput> spaceToRights = new List<hozShiftByOutput>();

        /// <summary>
        /// Constructs a new script adjuster.
        /// </summary>
        public ScriptAdjuster()
        {
        }

        /// <summary>
        /// Deserialization constructor.
        /// </summary>
        protected ScriptAdjuster(SerializationInfo info, StreamingContext context)
		{
			// The cached multiplier or offset is not serialized, so it must be rebuilt from the
			// restored shift settings before ApplyVertShift is used.
			Serialization.DeSerialize(this, info, context, typeof(ScriptAdjuster));
            UpdateVertShiftCalc();
        }

        /// <summary>
        /// Serialization function.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]		
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			Serialization.Serialize(this, info, context, typeof(ScriptAdjuster));
		}

		/// <summary>
		/// This allows public access to the LinkedScriptFormula.  It allows the FormulaDataSet
		/// object which we are in to be accessed.
		/// </summary>
        public FormulaDataSet Parent
		{
			get { return _parent; }
			set { _parent = value; }
		}

        /// <summary>
        /// The amount of bars this data will be offset from the original.
        /// </summary>
        /// 
        public int HorizontalShift
        {
            get { return _horzShift; }
            set { _horzShift = value; }
        }
        public int SpaceToRight
        {
            get { return _spaceToRight; }
            set { _spaceToRight = value; }
        }

        public List<hozShiftByOutput> HorizontalShifts
        {
            get { return hozShifts; }
            set { hozShifts = value; }
        }

        public List<hozShiftByOutput> SpaceToRights
        {
            get { return spaceToRights; }
            set { spaceToRights = value; }
        }
        

        /// <summary>
        /// The amount that the data will be shifted vertically.
        /// </summary>
        public decimal VerticalShift
        {
            get { return _vertShift; }
            set
            {
                _vertShift = value;
                UpdateVertShiftCalc();
            }
        }

        /// <summary>
        /// This is true if the vSift amount is a percentage of the original else it is a fixed amount
        /// </summary>
        public bool VerticalShiftPercent
        {
            get { return _vertShiftPercent; }
            set
            {
                _vertShiftPercent = value;
                UpdateVertShiftCalc();
            }
        }

        /// <summary>
        /// If true then the result from the formula will be shown on the next interval after the formula is applied.
        /// </summary>
        public bool ShowResultOnNextBar
        {
            get { return _showResultOnNextBar; }
            set { _showResultOnNextBar = value; }
        }
        

        /// <summary>
        /// The period of time the each bar is to represent,  For Apple on a bar chart one bar is one day.
        /// 10-min is 10 minutes.  Formulas can provide data on a different interval then the chart bars are
        /// showing.  For example they could be providing data for 15 minute bars where the chart is providing
        /// 10 minutes bars.  The period is used to convert the data into the correct interval
        /// </summary>
        public Period Period
        {
            get { return _period; }
            set { _period = value; }
        }

        

        /// <summary>
        /// Builds the bar that follows curInterval for an intraday period of the given minutes. A
        /// bar that would start at 4pm rolls to 10:00 on the next weekday instead, e.g. a Friday
        /// 15:50 bar with 10 minutes becomes Monday 10:00 to 10:10.
        /// </summary>
        public Interval createIntraddayInterval(int minute,Interval curInterval) {
            Interval interval = new Interval();
            DateTime date = curInterval.StartTime.AddMinutes(minute);
            // Only the hour is checked, so any start from 16:00 to 16:59 rolls over to the next
            // morning.
            if (date.Hour == 16)
            {
                DateTime nextMorning = new DateTime(date.Year, date.Month, date.Day, 10, 0, 0);
                nextMorning = nextMorning.AddDays(1);
                while (nextMorning.DayOfWeek == DayOfWeek.Saturday || nextMorning.DayOfWeek == DayOfWeek.Sunday)
                {
                    nextMorning = nextMorning.AddDays(1);
                }
                interval.StartTime = nextMorning;
                interval.EndTime = nextMorning.AddMinutes(minute);
                return interval;
            }
            interval.StartTime = date;
            interval.EndTime = interval.StartTime.AddMinutes(minute);
            return interval;
        }

        /// <summary>
        /// Returns the interval after curInterval for the given period. Periods not listed in the
        /// switch return an interval with default times.
        /// </summary>
        public Interval createInterval(Interval curInterval,Period _period) {
            Interval interval = new Interval();
            DateTime date = curInterval.StartTime;
            switch (_period) {
                case Period.Minute:
                    return createIntraddayInterval(1, curInterval);
                   
                case Period.MinuteOver2:
                    return createIntraddayInterval(2, curInterval);
                    
                case Period.MinuteOver5:
                    return createIntraddayInterval(5, curInterval);
                    
                
                case Period.MinuteOver10:
                    return createIntraddayInterval(10, curInterval);
                    
                
                case Period.MinuteOver15:
                    return createIntraddayInterval(15, curInterval);
                    
                
                case Period.MinuteOver30:
                    return createIntraddayInterval(30, curInterval);
                    
                
                case Period.MinuteOver60:
                    return createIntraddayInterval(60, curInterval);
                case Period.MinuteOver120:
                    return createIntraddayInterval(120, curInterval);
                // Daily bars step one day and then past Saturday and Sunday, so a Friday bar is
                // followed by Monday.
                case Period.Day:
                    date =  date.AddDays(1);
                    while (date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday)
                    {
                        date = date.AddDays(1);
                    }
                    interval.StartTime = date;
                    interval.EndTime = date;
                    break;
                case Period.Week:
                    date = date.AddDays(7);
                    interval.StartTime = date;
                    interval.EndTime = date;
                    break;
                // Monthly bars span the first to the last weekday of the following month, e.g. a
                // bar in January 2021 gives Monday 1 February to Friday 26 February.
                case Period.Month:
                    date = date.AddMonths(1);

                    interval.StartTime = new DateTime(date.Year, date.Month, 1);
                    while(interval.StartTime.DayOfWeek == DayOfWeek.Saturday || interval.StartTime.DayOfWeek == DayOfWeek.Sunday)
                    {
                        interval.StartTime = interval.StartTime.AddDays(1);
                    }

                    DateTime temp = new DateTime(date.Year,date.Month,1).AddMonths(1);
                    DateTime lastDayOfMonth = temp.AddDays(-1);
                    
                    interval.EndTime = lastDayOfMonth;
                    while (interval.EndTime.DayOfWeek == DayOfWeek.Saturday || interval.EndTime.DayOfWeek == DayOfWeek.Sunday)
                    {
                        interval.EndTime = interval.EndTime.AddDays(-1);
                    }
                   
                    break;
                // Quarterly bars start three months on from the current start time and end on the
                // last calendar day of the third month, with no weekend adjustment.
                case Period.Quarter:
                    date = date.AddMonths(3);
                    interval.StartTime = date;
                    
                    DateTime temp1 = new DateTime(date.Year, date.Month,1).AddMonths(3);
                    DateTime lastDayOfMonth1 = temp1.AddDays(-1);
                    
                    interval.EndTime = lastDayOfMonth1;
                    break;
                // Yearly bars set only the start time, so the end time keeps its default value.
                case Period.Year:
                    date = date.AddYears(1);
                    interval.StartTime = date;
                    break;
            }
            return interval;
        }

        /// <summary>
        /// Prepares the interval data for the formula: trailing bars with no close are dropped,
        /// SpaceToRight empty bars are appended, and then the data is converted to Period when that
        /// period divides evenly into the data period.
        /// </summary>
        public IntervalCollection AdjustIntervalData(IntervalCollection intervals)
        {
            // Trailing bars with a zero or negative close are removed until a bar with a positive
            // close is found. If no bar has a positive close, the list ends up empty.
            bool found = true;
            while(found && intervals.Count > 0) 
            {
                Interval lastInterval = intervals[intervals.Count - 1];
                if (lastInterval.Close > 0) {
                    found = false;
                }
                else
                {
                    intervals.RemoveAt(intervals.Count - 1);
                }
            }

            // Each added bar is built from the one before it, so five bars to the right step five
            // periods past the last real bar.
            if (_spaceToRight > 0 && intervals.Count>0)
            {
                int i = 0;
                Interval currInterval = intervals[intervals.Count - 1];
                while (i < _spaceToRight)
                {
                    currInterval = createInterval(currInterval, intervals.Period);
                    intervals.Add(currInterval);
                    i++;
                }
            }
            if (Period == Period.Unspecified)
                return intervals;
            // A conversion that does not divide evenly, or one that throws, leaves the data at its
            // own period instead of failing.
            if (!PeriodInfo.DividesEvenly(intervals.Period, Period))
                return intervals;
            try
            {
                return IntervalCollection.ConvertPeriod(intervals, Period, false, false);
            }
            catch
            {
                return intervals;
            }
        }

        /// <summary>
        /// Shifts the results up or down depending on the set amount.  (can be negetive or positive)
        /// </summary>
        /// <param name="results">The sorted array of results to be shifted by the set amount.</param>
        /// <param name="adjustedData">For a 10 min chart we might be converting to a daily formula data set.
        /// The adjustedData is the daily data that the formula is calculated.  We need this to correctly
        /// convert a bar to the next one.  (it can't just be bar++ since we need to check to make sure the 
        /// next bar doesn't cross to the next day and it is a day chart ect )</param>
        /// <returns></returns>
        public SortedArray AdjustResultsData(SortedArray results, IntervalCollection rawData, IntervalCollection adjustedData)
        {
            Period adjustPeriod = adjustedData.Period; // This is the period that the data is being adjusted for.
            Period rawPeriod = rawData.Period;
            int hozShiftValue = _horzShift;

            // When the formula runs on a different period from the raw data, the result is placed
            // one bar later so that a bar's value appears only after that bar is complete.
            if (ShowResultOnNextBar && adjustPeriod != rawPeriod)
            {
                hozShiftValue++;
            }

            if (hozShiftValue != 0)
            {
                // A shift as large as the result count would leave no row with a valid time, so
                // all results are dropped.
                if (Math.Abs(hozShiftValue) >= results.Count) // Data has been shifted so much that the output array doesn't span.  Return empty results.
                {
                    results.Clear();
                    return results;
                }
           
                // A forward shift walks upward and a backward shift walks downward, so each source
                // row is read before it is overwritten.
                int start = hozShiftValue > 0 ? 0 : results.Count - 1;
                int end = hozShiftValue > 0 ? results.Count - 1 : 0;
                int inc = hozShiftValue > 0 ? 1 : -1;
                // Shift the bars up or down.
                for (int i = start; i != end; i = i + inc)
                {
                    int shifted = i + hozShiftValue;
                    if (shifted >= 0 && shifted < results.Count)
                    {
                        DataRow sr = (DataRow)results[shifted];
                        ((DataRow)results[i]).Time = sr.Time;
                    }
                }

                // Rows at the end have no row hozShiftValue ahead of them to copy from. Their
                // times are rebuilt one period at a time from the last row that kept a real time.
                if (hozShiftValue > 0)
                {
                    int resultsI = results.Count - hozShiftValue - 1;
                    DateTime t = ((DataRow)results[resultsI++]).Time;                    
                    t = PeriodInfo.RoundDown(t, adjustPeriod);

                    for (; resultsI < results.Count; resultsI++)
                    {
                        t = PeriodInfo.AddPeriod(t, adjustPeriod);
                        t = SkipGapsForward(t,adjustPeriod);
                        ((DataRow)results[resultsI]).Time = t;
                    }
                }
                else
                {
                    // For a negative shift the first -hozShiftValue rows are rebuilt by stepping
                    // back from row -hozShiftValue.
                    int resultsI = -hozShiftValue;
                    DateTime t = ((DataRow)results[resultsI--]).Time;
                    t = PeriodInfo.RoundDown(t, adjustPeriod);
                    for (; resultsI >= 0; resultsI--)
                    {
                        t = PeriodInfo.AddPeriod(t, adjustPeriod, -1);
                        t = SkipGapsBackward(t, adjustPeriod);
                        ((DataRow)results[resultsI]).Time = t;
                    }
                }                
            }           
            if (hozShifts.Count>0)
            {
                results = processHozShifts(results, rawData, adjustedData);
            }
            // For each output, values in the last SpaceToRight minus that output's shift rows are
            // cleared. This stops the output from being drawn into the empty bars added to the
            // right. The loop stops at the first row.
            if (spaceToRights.Count > 0 )
            {
                for (int i = 0; i < spaceToRights.Count; i++)
                {
                    hozShiftByOutput item = spaceToRights[i];
                    int j = (SpaceToRight) - item.hozShiftValue;
                    int k = results.Count - 1;
                    while (j > 0)
                    {
                        ((DataRow)results[k])[item.outputIndex] = null;
                        j--;
                        k--;
                        if (k < 0)
                            break;
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Applies per-output horizontal shifts. A positive shift appends empty bars so that
        /// shifted values have a row to land on. Later outputs append only the extra bars beyond
        /// those already added.
        /// </summary>
        private SortedArray processHozShifts(SortedArray results, IntervalCollection rawData, IntervalCollection adjustedData)
        {
            Period adjustPeriod = adjustedData.Period; // This is the period that the data is being adjusted for.
            Period rawPeriod = rawData.Period;
            if (results.Count == 0)
            {
                return results;
            }
            // The column count of the first row sets the size of each appended row.
            int colcount =((DataRow)results[0]).data.Length;
            int hozShiftValue = _horzShift;
            if (hozShiftValue > 0)
            {
                int resultsI = results.Count - hozShiftValue - 1;
                DateTime t = ((DataRow)results[resultsI++]).Time;
                t = PeriodInfo.RoundDown(t, adjustPeriod);

                for (; resultsI < results.Count; resultsI++)
                {
                    t = PeriodInfo.AddPeriod(t, adjustPeriod);
                    t = SkipGapsForward(t, adjustPeriod);
                    ((DataRow)results[resultsI]).Time = t;
                }
            }
            else
            {
                int resultsI = -hozShiftValue;
                DateTime t = ((DataRow)results[resultsI--]).Time;
                t = PeriodInfo.RoundDown(t, adjustPeriod);
                for (; resultsI >= 0; resultsI--)
                {
                    t = PeriodInfo.AddPeriod(t, adjustPeriod, -1);
                    t = SkipGapsBackward(t, adjustPeriod);
                    ((DataRow)results[resultsI]).Time = t;
                }
            }
            int filled = 0;
            // A copy of the rows is needed because appending extra bars must not grow the caller's
            // results array.
            SortedArray resultsf = new SortedArray();
            foreach (DataRow tempdr in results)
            {
                resultsf.Add(tempdr);
            }
            for(int outIdx=0;outIdx<hozShifts.Count;outIdx++)
            {
                
                hozShiftByOutput item = hozShifts[outIdx];
                if (item.hozShiftValue == 0)
                    continue;
                
                //create more bars
                if (item.hozShiftValue > 0)
                {
                    // Bars are appended only up to the largest positive shift seen so far. For
                    // example, shifts of 2 and then 3 append 2 bars and then 1 more.
                    if (filled < item.hozShiftValue )
                    {
                        int sr1I1 = resultsf.Count - 1;
                        // The time of the last row, original or appended earlier, is the starting
                        // point for the new bars.
                        DateTime tr1 = ((DataRow)resultsf[sr1I1++]).Time;                    
                        tr1 = PeriodInfo.RoundDown(tr1, adjustPeriod);
                        int times = item.hozShiftValue - filled;
                        for (int j = 0; j < times; j++)
                        {
                            DataRow i = new DataRow();
                            i.data = new object[colcount];
                            resultsf.Add(i);
                        }
                        for (; sr1I1 < resultsf.Count; sr1I1++)
                        {
                            tr1 = PeriodInfo.AddPeriod(tr1, adjustPeriod);
                            tr1 = SkipGapsForward(tr1, adjustPeriod);
                            ((DataRow)resultsf[sr1I1]).Time = tr1;                            
                            ((DataRow)resultsf[sr1I1]).data[0] = tr1;                            
                        }
                        filled = item.hozShiftValue;
                    }
                    // Walking from the end copies each value from hozShiftValue rows earlier
                    // before that source row is overwritten. The first hozShiftValue rows are
                    // cleared.
                    for (int i = resultsf.Count - 1; i >= 0; i--)
                    {
                        DataRow currentbar = (DataRow)resultsf[i];
                        if (i - item.hozShiftValue >= 0)
                        {
                            DataRow prevbar = (DataRow)resultsf[i - item.hozShiftValue];
                            currentbar[item.outputIndex] = prevbar[item.outputIndex];
                        }
                        else
                        {
                            currentbar[item.outputIndex] = null;
                        }
                    }
                }
                else
                {
                    // For a negative shift each row takes the value from -hozShiftValue rows
                    // later. Walking upward reads each source before it is overwritten.
                    for (int i = 0; i < resultsf.Count; i++)
                    {
                        DataRow currentbar = (DataRow)resultsf[i];
                        if (i - item.hozShiftValue < resultsf.Count)
                        {
                            DataRow prevbar = (DataRow)resultsf[i - item.hozShiftValue];
                            currentbar[item.outputIndex] = prevbar[item.outputIndex];
                        }
                        else
                        {
                            currentbar[item.outputIndex] = null;
                        }
                    }
                   
                }
                
            }
            return resultsf;
        }

        /// <summary>
        /// For daily or shorter periods, a date that falls on a weekend moves forward to Monday.
        /// Longer periods are left unchanged. This relies on the Period enum being ordered from
        /// short to long.
        /// </summary>
        private DateTime SkipGapsForward(DateTime date, Period period)
        {
            if ((int)period <= (int)Period.Day)
            {
                if (date.DayOfWeek == DayOfWeek.Saturday)
                {
                    date = date.AddDays(2);
                }
                else if (date.DayOfWeek == DayOfWeek.Sunday)
                {
                    date = date.AddDays(1);
                }
            }
            return date;
        }

        /// <summary>
        /// For daily or shorter periods, a date that falls on a weekend moves back to Friday.
        /// </summary>
        private DateTime SkipGapsBackward(DateTime date, Period period)
        {
            if ((int)period <= (int)Period.Day)
            {
                if (date.DayOfWeek == DayOfWeek.Saturday)
                {
                    date = date.AddDays(-1);
                }
                else if (date.DayOfWeek == DayOfWeek.Sunday)
                {
                    date = date.AddDays(-2);
                }
            }
            return date;
        }

        #region ICloneable Members

        /// <summary>
        /// Creates a new object that is a shallow copy of this instance.
        /// </summary>
        public ScriptAdjuster Clone()
        {
            // The shift lists and the parent are shared with the clone rather than copied.
            return (ScriptAdjuster)this.MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion

        /// <summary>
        /// Applies the vertical shift amount.  It either percentages or a fixed amount.
        /// </summary>
        /// <param name="value">The value to be shifted.</param>
        /// <returns>The shifted amount.</returns>
        public double ApplyVertShift(double value)
        {
            if (VerticalShiftPercent)
                 return value * _calcCache;
            return value + _calcCache;
        }

        /// <summary>
        /// Converts a percentage into a multiplier, e.g. 5 becomes 1.05 and -10 becomes 0.9. A
        /// fixed shift is added to the value as it is.
        /// </summary>
        private void UpdateVertShiftCalc()
        {
            if (VerticalShiftPercent)
                _calcCache = 1 + ((double)VerticalShift / 100);
            else
                _calcCache = (double)VerticalShift;
        }
    }
}
