/*
 * Holds a native MSFL date and time as two packed decimal ints. Date is year*10000 + month*100 +
 * day, and Time is hour*10000 + minute*100 + second. For example, 14:07:09 becomes 140709.
 * GetDateTime unpacks the values with division and modulo. Converting drops milliseconds.
 */
using System;

namespace BelbeNix.MetaStock.MSFL
{
    public struct MSFLDateTime
    {
        public int Date;
        public int Time;

        public MSFLDateTime(int date, int time)
        {
            Date = date;
            Time = time;
        }

        public MSFLDateTime(DateTime value)
        {
            Date = value.Year * 10000 + value.Month * 100 + value.Day;
            Time = value.Hour * 10000 + value.Minute * 100 + value.Second;
        }

        public DateTime DateTime
        {
            get
            {
                return GetDateTime(Date, Time);
            }
            set
            {
                Date = value.Year * 10000 + value.Month * 100 + value.Day;
                Time = value.Hour * 10000 + value.Minute * 100 + value.Second;
            }
        }

        public static DateTime GetDateTime(int date, int time)
        {
            // The DateTime constructor throws ArgumentOutOfRangeException for impossible parts,
            // such as a Date of 0 giving year 0.
            return new DateTime(date / 10000, (date / 100) % 100, date % 100, time / 10000, (time / 100) % 100, time % 100);
        }

    };//MSFLDateTime
}
