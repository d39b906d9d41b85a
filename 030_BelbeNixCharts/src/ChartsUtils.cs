/*
 * Static helpers that read and write the period of interval, formula and spread data sets, where
 * (Period)(-1) stands for no period, and that find the first bar of a day in interval data. The
 * private constructor prevents instances.
 */
using System;
using System.Windows.Forms;

using BelbeNix.Common;
using BelbeNix.Data;
using Period = BelbeNix.Data.Period;
using BelbeNix.Controls;
using BelbeNix.Collections;
using BelbeNix.Charts.Data;

namespace BelbeNix.Charts
{
    public class ChartsUtils
    {
        private ChartsUtils() { }

        /// <summary>
        /// A formula data set reports the period of its underlying interval data set. Null and
        /// other types give -1.
        /// </summary>
        public static Period GetPeriod(DataSet ds)
        {
            if (ds == null)
                return (Period)(-1);

            if (ds is IntervalDataSet)
                return ((IntervalDataSet)ds).Period;
            else if (ds is FormulaDataSet)
                return ((FormulaDataSet)ds).IntervalDataSet.Period;
            else if (ds is SpreadDataSet)
                return ((SpreadDataSet)ds).Period;

            return (Period)(-1);
        }

        /// <summary>
        /// Walks rows from newest to oldest. Rows later on curStartTime's own day are taken as they
        /// pass. Among rows at or before curStartTime, rows are taken while they stay on the same
        /// day as the current pick, and the walk stops at the first day change. For example, with a
        /// start at day D 10:00 and bars at D 10:05, D 09:40, D 09:35 and D-1 15:55, the result is
        /// D 09:35. Periods above DAY, or no match, return curStartTime unchanged.
        /// </summary>
        public static DateTime getStartTimeFromData(DateTime curStartTime, SortedArray dataArr, Period period)
        {
            if (period <= Period.DAY)
            {
                IntervalDataRow idr;
                IntervalDataRow firstIdr = null;
                for (int i = dataArr.Count - 1; i >= 0; i--)
                {
                    idr = (IntervalDataRow)dataArr[i];
                    
                    if (idr.EndTime <= curStartTime)
                    {
                        if (firstIdr == null)
                        {
                            firstIdr = idr;
                        }
                        else
                        {
                            if (idr.EndTime.ToString("yyyyMMdd") != firstIdr.EndTime.ToString("yyyyMMdd"))
                            {
                                break;
                            }
                            else
                            {
                                firstIdr = idr;
                            }
                        }
                    }
                    else if (idr.EndTime.ToString("yyyyMMdd") == curStartTime.ToString("yyyyMMdd"))
                    {
                        firstIdr = idr;
                    }
                }

                if (firstIdr != null)
                {
                    return firstIdr.EndTime;
                }
            }

            return curStartTime;
        }

        /// <summary>
        /// Like GetPeriod, except a formula data set prefers its ScriptAdjuster's period when one
        /// is set and not -1.
        /// </summary>
        public static Period GetAdjustedPeriod(DataSet ds)
        {
            if (ds == null)
                return (Period)(-1);

            if (ds is IntervalDataSet)
                return ((IntervalDataSet)ds).Period;
            else if (ds is FormulaDataSet)
            {
                ScriptAdjuster sa = ((FormulaDataSet)ds).ScriptAdjuster;
                if (sa != null && sa.Period != (Period)(-1))
                    return sa.Period;
                return ((FormulaDataSet)ds).IntervalDataSet.Period;
            }
            else if (ds is SpreadDataSet)
                return ((SpreadDataSet)ds).Period;

            return (Period)(-1);
        }
      
        /// <summary>
        /// Null data sets and a -1 period are ignored. Refresh runs after the period is set, and
        /// also runs for any other data set type, where no period is changed.
        /// </summary>
        public static void SetPeriod(DataSet ds, Period period)
        {
            if (ds != null && period != (Period)(-1))
            {
                if (ds is IntervalDataSet)
                    ((IntervalDataSet)ds).Period = period;
                else if (ds is FormulaDataSet)
                    ((FormulaDataSet)ds).IntervalDataSet.Period = period;
                else if (ds is SpreadDataSet)
                    ((SpreadDataSet)ds).Period = period;

                ds.Refresh();
            }
        }
    }
}
