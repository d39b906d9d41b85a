/*
 * Converts between Period values and their unit and count, and does calendar arithmetic with them.
 * Below the Month unit, the code treats a Period's numeric value as its length in seconds.
 * GetPeriod multiplies a unit by a count, GetQuantity divides back, and AddPeriod, TimeSpan and
 * Seconds use the value directly, while months and years go through DateTime.AddMonths and
 * AddYears. GetUnit classifies a Period by comparing it with the one-unit values in ascending
 * order, so ToString, RoundDown and the other helpers depend on that ordering.
 */
using System;
using System.Globalization;

namespace BelbeNix.Data
{
    /// <summary>
    /// Period encapsulates the range of time values.  It can be used to give
    /// the duration of one Interval.
    /// </summary>
    public class PeriodInfo
    {
        /// <summary>
        /// A private constructor leaves only the static members usable.
        /// </summary>
        private PeriodInfo()
        {
        }

        public static bool IsValid(PeriodUnit unit, int quantity)
        {
            if (quantity < 1) return false;
            switch (unit)
            {
                case PeriodUnit.Second:
                    // Every count allowed here divides 60, just as the hour counts divide 24 and
                    // the month counts divide 12. Repeated steps from a whole minute, hour or year
                    // therefore land back on that boundary.
                    return quantity == 1 || quantity == 2 || quantity == 3 || quantity == 4 || quantity == 5 || quantity == 6
                        || quantity == 10 || quantity == 12 || quantity == 15 || quantity == 20 || quantity == 30;
                case PeriodUnit.Minute:
                    return quantity == 1 || quantity == 2 || quantity == 3 || quantity == 4 || quantity == 5 || quantity == 6
                        || quantity == 10 || quantity == 12 || quantity == 15 || quantity == 20 || quantity == 30;
                case PeriodUnit.Hour:
                    return quantity == 1 || quantity == 2;
                case PeriodUnit.Day:
                    return quantity == 1;
                case PeriodUnit.Week:
                    return quantity == 1;
                case PeriodUnit.Month:
                    return quantity == 1 || quantity == 2 || quantity == 3 || quantity == 4 || quantity == 6;
                case PeriodUnit.Year:
                    return quantity == 1;
            }
            return false;
        }

        public static bool IsIntraDay(Period period)
        {
            // Zero is excluded, even though AddPeriod treats it as one second.
            return period > 0 && period < Period.Day1;
        }

        /// <summary>
        /// Gets a Period from a PeriodUnit and a quantity
        /// </summary>
        /// <param name="unit"></param>
        /// <param name="quantity"></param>
        /// <returns></returns>
        public static Period GetPeriod(PeriodUnit unit, int quantity)
        {
            if (!IsValid(unit, quantity))
            {
                throw new ArgumentOutOfRangeException("Unit/quantity combination is not a valid Period.");
            }
            // The unit's value times the count gives the Period. GetQuantity reverses this by
            // integer division.
            return (Period)((int)unit * quantity);
        }

        /// <summary>
        /// Given a period, what's the gcd to all possible periods (a.k.a
        /// "what kind of period is this?"
        /// </summary>
        /// <param name="period"></param>
        /// <returns></returns>
        public static PeriodUnit GetUnit(Period period)
        {
            // Zero is classed as seconds before the Empty check. Everything at or above Year1
            // falls through to Year.
            if (period == 0)
            {
                return PeriodUnit.Second;
            }
            if (period == Period.Empty)
            {
                return PeriodUnit.Empty;
            }
            if (period < Period.Minute1)
            {
                return PeriodUnit.Second;
            }
            if (period < Period.Hour1)
            {
                return PeriodUnit.Minute;
            }
            if (period < Period.Day1)
            {
                return PeriodUnit.Hour;
            }
            if (period < Period.Week1)
            {
                return PeriodUnit.Day;
            }
            if (period < Period.Month1)
            {
                return PeriodUnit.Week;
            }
            if (period < Period.Year1)
            {
                return PeriodUnit.Month;
            }
            return PeriodUnit.Year;
        }

        /// <summary>
        /// Given a period, what's the gcd to all possible periods divided by this 
        /// gcd (a.k.a "how many of this kind of period is this?"
        /// </summary>
        /// <param name="period"></param>
        /// <returns></returns>
        public static int GetQuantity(Period period)
        {
            if (period == 0)
            {
                return 1;
            }
            if (period == Period.Empty)
            {
                return 0;
            }
            Period period1 = period;
            int unit = (int)GetUnit(period);
            // Integer division by the unit's value. For example, a Period equal to three Month
            // units gives 3.
            return (int)period1 / unit;
        }

        /// <summary>
        /// Given a period and it's bigger units, how many bigger units its there
        /// in this period?
        /// </summary>
        /// <param name="period">The smaller period</param>
        /// <param name="units">The bigger units</param>
        /// <returns></returns>
        private static int GetQuantity(Period period, PeriodUnit units)
        {
            if (period == 0)
            {
                return 1;
            }
            if (period == Period.Empty)
            {
                return 0;
            }
            Period period1 = period;
            int unit =  (int) units;
            // Same division as GetQuantity(Period), but the caller supplies the unit instead of
            // having it worked out.
            return (int)period1 / unit;
        }

        public static String ToString(Period period)
        {
            return ToString(period, "l");
        }

        public static String ToString(Period period, string format)
        {
            //short
            if (format == "t")
            {
                PeriodUnit unit = GetUnit(period);
                int quantity = GetQuantity(period, unit);
                if (quantity > 1)
                {
                    return String.Format("{0} {1}", quantity, ToShortString(unit));
                }
                return ToShortString(unit);
            }

            // Named periods are matched before any generic text, so Day1 reads "Daily" in the long
            // and "s" forms.
            switch (period)
            {
                case Period.Empty :
                    return "";
                case Period.Live :
                    return "Live";
                case Period.Hour1:
                    return "Hourly";
                case Period.Day1:
                    return "Daily";
                case Period.Week1:
                    return "Weekly";
                case Period.Month1:
                    return "Monthly";
                case Period.Month3 :
                    return "Quarterly";
                case Period.Year1:
                    return "Yearly";
            }


            PeriodUnit unit2 = GetUnit(period);
            int quantity2 = GetQuantity(period, unit2);
           
            if (format == "s")
            {
                // The "s" form always includes the count, for example "5 Min".
                return string.Format("{0} {1}", quantity2, ToShortString(unit2));
            }

            if (quantity2 == 1)
            {
                // The long form uses the PeriodUnit name, adding an s when the count is above 1,
                // for example "5 Minutes".
                return String.Format("1 {0}", unit2);
            }
            return String.Format("{0} {1}s", quantity2, unit2);
        }

        private static String ToShortString(PeriodUnit unit)
        {
            switch (unit)
            {
                case PeriodUnit.Empty:
                    return "";
                case PeriodUnit.Second:
                    return "Sec";
                case PeriodUnit.Minute:
                    return "Min";
                case PeriodUnit.Hour:
                    return "Hr";
                case PeriodUnit.Day:
                    return "Day";
                case PeriodUnit.Week:
                    return "Wk";
                case PeriodUnit.Month:
                    return "Mth";
                case PeriodUnit.Year:
                    return "Yr";
            }

            return string.Empty;
        }

        public static DateTime AddPeriod(DateTime dateTime, Period period)
        {
            return AddPeriod(dateTime, period, 1);
        }

        public static DateTime AddPeriod(DateTime dateTime, Period period, int multiplier)
        {
            if (period == Period.Empty)
            {
                throw new ArgumentOutOfRangeException("Must pass a physical period in (Empty disallowed).");
            }

            if (period == 0)
            {
                // A zero Period steps by one second per multiplier.
                return dateTime.AddSeconds(multiplier);
            }

            PeriodUnit periodUnit = GetUnit(period);
            if (periodUnit >= PeriodUnit.Second && periodUnit < PeriodUnit.Month)
            {
                // Second through Week units add the Period's value as seconds, so Week1 is added
                // as a fixed number of seconds.
                return dateTime.AddSeconds(multiplier*(int)period);
            }
            switch (periodUnit)
            {
                case PeriodUnit.Month:
                    // AddMonths and AddYears clamp the day to the target month's length, so 31 Jan
                    // plus one month gives the last day of February.
                    return dateTime.AddMonths(multiplier*GetQuantity(period));
                case PeriodUnit.Year:
                    return dateTime.AddYears(multiplier*GetQuantity(period));
            }
            throw new ApplicationException("Internal error. Period not implemented.");
        }

        public static TimeSpan TimeSpan(Period period)
        {
            return TimeSpan(period, 1);
        }

        public static TimeSpan TimeSpan(Period period, int multiplier)
        {
            if (period == Period.Empty || period == 0)
            {
                // Empty and zero both give a zero span instead of throwing, unlike AddPeriod.
                return new TimeSpan(0);
            }

            PeriodUnit periodUnit = GetUnit(period);
            if (periodUnit >= PeriodUnit.Second && periodUnit < PeriodUnit.Month)
            {
                return new TimeSpan(0, 0, multiplier * (int)period);
            }
            switch (periodUnit)
            {
                case PeriodUnit.Month:
                    // Months count as 31 days and years as 365 days, so these spans are fixed
                    // lengths and do not follow the calendar.
                    return new TimeSpan(31 * (multiplier * GetQuantity(period)), 0, 0, 0);
                case PeriodUnit.Year:
                    return new TimeSpan(365 * (multiplier * GetQuantity(period)), 0, 0, 0);
            }
            throw new ApplicationException("Internal error. Period not implemented.");
        }

        public static DateTime RoundDown(DateTime val, Period period)
        {
            if (period == Period.Day1)
            {
                return val.Date;
            }
            // The value is split into fields. Fields below the unit are zeroed, and the field of
            // the unit itself is lowered to a multiple of the count. For example, Minute15 at
            // 10:37:12 gives 10:30:00.
            DateTime date = val;
            int year = date.Year;
            int month = date.Month;
            int day = date.Day;
            int hour = date.Hour;
            int minute = date.Minute;
            int second = date.Second;
            PeriodUnit unit = GetUnit(period);
            int multiplier = GetQuantity(period,unit);
            if (unit > PeriodUnit.Year)
            {
                year -= ((year + multiplier - 1) % year);
            }
            if (unit > PeriodUnit.Month)
            {
                month = 1;
            }
            else if (period > Period.Month1)
            {
                // Lowers the month to the start of its block. With a count of 3, months 4, 5 and 6
                // all become 4, giving quarters that start in January, April, July and October.
                month -= ((month + multiplier - 1) % multiplier);
            }
            if (unit > PeriodUnit.Week)
            {
                day = 1;
            }
            else if (period == Period.Week1)
            {
                // (DayOfWeek + 6) % 7 is the number of days since Monday, and Sunday counts as 6,
                // so the date moves back to Monday.
                date = date.AddDays(-((((int)date.DayOfWeek + 6) % 7)));
                year = date.Year;
                month = date.Month;
                day = date.Day;
            }
            if (unit > PeriodUnit.Hour)
            {
                hour = 0;
            }
            else if (period > Period.Hour1)
            {
                hour -= ((hour) % multiplier);
            }
            if (unit > PeriodUnit.Minute)
            {
                minute = 0;
            }
            else if (period > Period.Minute1)
            {
                minute -= ((minute) % multiplier);
            }
            if (unit > PeriodUnit.Second)
            {
                second = 0;
            }
            else if (period > Period.Second1)
            {
                second -= ((second) % multiplier);
            }
            return new DateTime(year, month, day, hour, minute, second);
        }

        public static int Seconds(Period period)
        {
            // This is a length in seconds only for units below Month.
            return (int)period;
        }

        public static bool SamePeriod(Period period, DateTime date1, DateTime date2)
        {
            // Two times are in the same period when both round down to the same start.
            return RoundDown(date1, period) == RoundDown(date2, period);
        }

        /// <summary>
        /// Parse a string into a Period
        /// </summary>
        /// <param name="value">String representation of a Period</param>
        /// <returns></returns>
        public static Period Parse(string value)
        {
            // A null string gives Empty. Matching ignores case through ToLower, and any unknown
            // text also gives Empty instead of throwing.
            if (value == null) return Period.Empty;
            switch (value.ToLower())
            {
                case "1min":
                    return Period.Minute1;
                case "2mins":
                    return Period.Minute2;
                case "5mins":
                    return Period.Minute5;
                case "10mins":
                    return Period.Minute10;
                case "15mins":
                    return Period.Minute15;
                case "30mins":
                    return Period.Minute30;
                case "hourly":
                    return Period.Hour1;
                case "2hourly":
                    return Period.Hour2;
                case "daily":
                    return Period.Day1;
                case "weekly":
                    return Period.Week1;
                case "monthly":
                    return Period.Month1;
                case "quarterly":
                    return Period.Month3;
                case "yearly":
                    return Period.Year1;
                case "1 minute":
                    return Period.Minute1;
                case "2 minutes":
                    return Period.Minute2;
                case "5 minutes":
                    return Period.Minute5;
                case "10 minutes":
                    return Period.Minute10;
                case "15 minutes":
                    return Period.Minute15;
                case "30 minutes":
                    return Period.Minute30;
                case "2 hours":
                    return Period.Hour2;
                default:
                    return Period.Empty;
            }
        }

        public static string DatePickerFormat(Period period)
        {
            if (period >= Period.Day1)
            {
                // Daily and longer periods get no time pattern at all.
                return "";
            }
            // Minutes show only below an hour, and seconds only below a minute. Hourly periods
            // print a literal 00 for the minutes. For example, Minute5 gives the culture's short
            // date followed by " HH:mm".
            string minuteFormat = (period < Period.Hour1) ? "mm" : "00";
            string secondFormat = (period < Period.Minute1) ? ":ss" : "";
            return CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + " HH:" + minuteFormat + secondFormat;
        }

        public static bool DividesEvenly(Period smaller, Period larger)
        {
            if (smaller == larger)
            {
                return true;
            }
            int first = (int)smaller;
            int second = (int)larger;
            // A smaller Period that is numerically larger than the target can never divide it.
            if (first > second)
            {
                return false;
            }
            // Divisibility is tested on the raw numeric values. For example, 15 minutes is a
            // multiple of 5 minutes.
            return second % first == 0;
        }
    }
}
