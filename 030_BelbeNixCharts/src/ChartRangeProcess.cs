/*
 * Turns a range name such as "X_M6" into a unit letter and a count, then fits the chart to that
 * span of its first data set. processChartTimeRange finds the start date with getStartDate and the
 * allowed period bounds with getMinMaxPeriod. It resets the chart period to the default when the
 * period falls outside those bounds. Finally it sets the time axis start, data end and end time
 * and calls SetPseudoDefault. The Period comparisons assume smaller enum values are finer periods.
 */
using System;
using BelbeNix.Controls;
using BelbeNix.Collections;
using BelbeNix.Common;
using BelbeNix.Data;
using Period = BelbeNix.Data.Period;

namespace BelbeNix.Charts
{
    /// <summary>
    /// An empty unit means no usable range, and processChartTimeRange then does nothing.
    /// </summary>
    public struct ChartTimeRange
    {
        public string unit;
        public int range;
        public ChartTimeRange(string unit, int range)
        {
            this.unit = unit;
            this.range = range;
        }
    }

    public struct MinMaxPeriod
    {
        public Period Min;
        public Period Max;
        public Period Default;

        public MinMaxPeriod(Period min, Period max, Period defaultVal)
        {
            this.Min = min;
            this.Max = max;
            this.Default = defaultVal;
        }
    }

    public static class ChartRangeProcess
    {
        /// <summary>
        /// Only names with exactly one underscore are parsed. For example, "X_M6" splits into "X"
        /// and "M6", giving unit "M" and range 6. A zero count is kept only for Y (year to date)
        /// and A, so "X_D0" yields an empty unit. A negative parsed count keeps only unit A, with
        /// range 0.
        /// </summary>
        public static ChartTimeRange getTimeRangeFromName(string name)
        {
            ChartTimeRange timeRange = new ChartTimeRange("", 0);

            string[] arr = name.Split('_');

            if (arr.Length == 2)
            {
                string str = arr[1];

                string unit = str.Substring(0, 1);
                int range = Common.Utils.getInt(str.Substring(1));

                if(range >= 0)
                {
                    timeRange.unit = unit;
                    timeRange.range = range;

                    if (timeRange.range == 0 && timeRange.unit != "Y" && timeRange.unit != "A") timeRange.unit = "";
                }
                else
                {
                    if (unit == "A")
                    {
                        timeRange.unit = "A";
                    }
                }
            }

            return timeRange;
        }

        /// <summary>
        /// Y0 gives January 1 of the end year, and Yn, Mn and Wn step back from the end time. D1
        /// gives the end day at 10:00, and Dn goes n days back and then snaps to 10:00. For
        /// example, an end on day 15 with D3 gives day 12 at 10:00. A gives the data start, and any
        /// other unit gives DateTime.MinValue.
        /// </summary>
        public static DateTime getStartDate(DateTime startTime, DateTime endTime, ChartTimeRange timeRange)
        {
            DateTime startDate = DateTime.MinValue;

            switch (timeRange.unit)
            {
                case "Y":
                    startDate = endTime.AddYears(-timeRange.range);
                    if (timeRange.range == 0)
                    {
                        startDate = new DateTime(endTime.Year, 1, 1);
                    }
                    break;
                case "M":
                    startDate = endTime.AddMonths(-timeRange.range);
                    break;
                case "W":
                    startDate = endTime.AddDays(-7 * timeRange.range);
                    break;
                case "D":
                    if (timeRange.range == 1)
                    {
                        startDate = new DateTime(endTime.Year, endTime.Month, endTime.Day, 10, 0, 0);
                    }
                    else
                    {
                        startDate = endTime.AddDays(-timeRange.range);
                        startDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, 10, 0, 0);
                    }
                    break;
                case "A":
                    startDate = startTime;
                    break;
            }

            return startDate;
        }

        /// <summary>
        /// Approximates the span in days as 365 per year, 30 per month and 7 per week. Y0 uses the
        /// days elapsed in the end year and A uses the data span. An unknown unit keeps 1 day. For
        /// example, M6 gives 180 days, so the max period is WEEK and the min and default are DAY.
        /// </summary>
        private static MinMaxPeriod getMinMaxPeriod(ChartTimeRange timeRange, DateTime startTime, DateTime endTime)
        {
            MinMaxPeriod period = new MinMaxPeriod();
            int totalDays = 1;

            switch (timeRange.unit)
            {
                case "Y":
                    totalDays = 365 * timeRange.range;
                    if (timeRange.range == 0)
                    {
                        DateTime startDate = new DateTime(endTime.Year, 1, 1);
                        TimeSpan ts = endTime - startDate;
                        totalDays = (int)ts.TotalDays;
                    }
                    break;
                case "M":
                    totalDays = 30 * timeRange.range;
                    break;
                case "W":
                    totalDays = 7 * timeRange.range;
                    break;
                case "D":
                    totalDays = timeRange.range;
                    break;
                case "A":
                    totalDays = (int)(endTime - startTime).TotalDays;
                    break;
            }

            period.Max = getMaxPeriodByDays(totalDays);
            period.Min = getMinPeriodByDays(totalDays);
            period.Default = getDefaultPeriodByDays(totalDays);

            return period;
        }

        /// <summary>
        /// Coarsest period allowed: YEAR from 1825 days, QUARTER from 730, MONTH from 365, WEEK
        /// from 90, DAY above 5, and TWOHOUR for 5 days or fewer. For example, W2 gives 14 days and
        /// therefore DAY.
        /// </summary>
        private static Period getMaxPeriodByDays(int totalDays)
        {
            Period period = Period.DAY;

            if(totalDays >= 365 * 5)
            {
                period = Period.YEAR;
            }
            else if(totalDays >= 365 * 2)
            {
                period = Period.QUARTER;
            }
            else if (totalDays >= 365 * 1)
            {
                period = Period.MONTH;
            }
            else if (totalDays >= 90)
            {
                period = Period.WEEK;
            }
            else if (totalDays > 5)
            {
                period = Period.DAY;
            }
            else if (totalDays <= 5)
            {
                period = Period.TWOHOUR;
            }

            return period;
        }

        /// <summary>
        /// Spans of 5 days or fewer allow periods down to MINUTE; longer spans allow nothing finer
        /// than DAY.
        /// </summary>
        private static Period getMinPeriodByDays(int totalDays)
        {
            Period period = Period.DAY;

            if (totalDays <= 5)
            {
                period = Period.MINUTE;
            }

            return period;
        }

        /// <summary>
        /// Uses the same 5-day threshold as the minimum, so a reset period is MINUTE for short
        /// spans and DAY otherwise.
        /// </summary>
        private static Period getDefaultPeriodByDays(int totalDays)
        {
            Period period = Period.DAY;

            if (totalDays <= 5)
            {
                period = Period.MINUTE;
            }

            return period;
        }

        /// <summary>
        /// Requires chart.DataSets[0]. For example, a chart at WEEK given D3 gets 3 days, a max of
        /// TWOHOUR and WEEK above it, so the period is reset to MINUTE.
        /// </summary>
        public static void processChartTimeRange(Chart chart, ChartTimeRange timeRange)
        {
            if (timeRange.unit.Length > 0 && timeRange.range >= 0)
            {
                DateTime dataEndTime = chart.DataSets[0].EndTime;
                DateTime dataStartTime = chart.DataSets[0].StartTime;

                DateTime dataStartDate = getStartDate(dataStartTime, dataEndTime, timeRange);

                MinMaxPeriod mmPeriod = getMinMaxPeriod(timeRange, dataStartTime, dataEndTime);

                bool hasChanged = false;

                if (chart.Period > mmPeriod.Max)
                {
                    chart.Period = mmPeriod.Default;
                    hasChanged = true;
                }
                else if(chart.Period < mmPeriod.Min)
                {
                    chart.Period = mmPeriod.Default;
                    hasChanged = true;
                }

                if (hasChanged)
                {
                    // After a reset to an intraday period, an end before the start moves to the
                    // start day at 16:00. An end at hour 0 becomes the current time if it is
                    // today, or 16:00 of that day otherwise.
                    chart.TimeAxis.disableShowPseudoDefaultView = true;

                    if (chart.Period < Period.DAY)
                    {
                        if (dataEndTime < dataStartDate)
                        {
                            dataEndTime = new DateTime(dataStartDate.Year, dataStartDate.Month, dataStartDate.Day, 16, 0, 0);
                        }
                        else if (dataEndTime.Hour == 0)
                        {
                            if(dataEndTime.Date == DateTime.Today)
                            {
                                dataEndTime = DateTime.Now;
                            }
                            else
                            {
                                dataEndTime = new DateTime(dataEndTime.Year, dataEndTime.Month, dataEndTime.Day, 16, 0, 0);
                            }
                        }
                    }
                }
                else
                {
                    // With the period unchanged at DAY or coarser, the start boundary is only
                    // moved earlier so the requested start stays reachable.
                    if (chart.Period >= Period.DAY)
                    {
                        if (chart.TimeAxis.StartTimeBoundary > dataStartDate)
                        {
                            chart.TimeAxis.StartTimeBoundary = dataStartDate;
                        }
                    }
                    else // intraday
                    {
                        // With an unchanged intraday period, the start snaps to the first bar of
                        // the matching trading day.
                        SortedArray sarr = chart.DataSets[0].Data;
                        dataStartDate = ChartsUtils.getStartTimeFromData(dataStartDate, sarr, chart.Period);

                        if (dataEndTime < dataStartDate)
                        {
                            dataEndTime = new DateTime(dataStartDate.Year, dataStartDate.Month, dataStartDate.Day, 16, 0, 0);
                        }
                    }
                }

                chart.TimeAxis.StartTime = dataStartDate;
                chart.TimeAxis.EndData = dataEndTime;
                // The end time is taken from the axis's existing end boundary, and
                // SetPseudoDefault is called only after all three values are set.
                chart.TimeAxis.EndTime = chart.TimeAxis.EndTimeBoundary;

                chart.TimeAxis.SetPseudoDefault();
            }
        }
    }
}
