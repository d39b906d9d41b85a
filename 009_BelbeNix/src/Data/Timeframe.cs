/*
 * Defines bar lengths as whole seconds, so an enum member's integer value is its duration. For
 * example, Minute5 is 60 * 5 = 300 and Hour4 is 14400. PeriodUnit reuses the one-unit Period
 * values so a unit can be compared or multiplied against a Period directly. Empty (-1) and Live
 * (0) are markers, not durations.
 */
namespace BelbeNix.Data
{
    public enum Period
    {
        Empty = -1,
        Live = 0,
        Second1 = 1,
        Second2 = 2,
        Second3 = 3,
        Second4 = 4,
        Second5 = 5,
        Second6 = 6,
        Second10 = 10,
        Second12 = 12,
        Second15 = 15,
        Second20 = 20,
        Second30 = 30,
        Minute1 = 60,
        Minute2 = 60 * 2,
        Minute3 = 60 * 3,
        Minute4 = 60 * 4,
        Minute5 = 60 * 5,
        Minute6 = 60 * 6,
        Minute10 = 60 * 10,
        Minute12 = 60 * 12,
        Minute15 = 60 * 15,
        Minute20 = 60 * 20,
        Minute30 = 60 * 30,
        Hour1 = 60 * 60 * 1,
        Hour2 = 60 * 60 * 2,
        Hour3 = 60 * 60 * 3,
        Hour4 = 60 * 60 * 4,
        Hour6 = 60 * 60 * 6,
        Hour8 = 60 * 60 * 8,
        Hour12 = 60 * 60 * 12,
        Day1 = 60 * 60 * 24 * 1,
        Week1 = 60 * 60 * 24 * 7,
        /// <summary>
        /// A month counts as 31 days here, so Month1 is 2678400 seconds. Multiples are exact
        /// multiples of it, not calendar months.
        /// </summary>
        Month1 = 60 * 60 * 24 * 31,
        Month2 = 60 * 60 * 24 * 31 * 2,
        Month3 = 60 * 60 * 24 * 31 * 3,
        Month4 = 60 * 60 * 24 * 31 * 4,
        Month6 = 60 * 60 * 24 * 31 * 6,
        /// <summary>
        /// A year is 12 of those 31-day months (32140800 seconds). Year10 reaches 321408000, which
        /// still fits in an int.
        /// </summary>
        Year1 = 60 * 60 * 24 * 31 * 12 * 1,
        Year2 = 60 * 60 * 24 * 31 * 12 * 2,
        Year5 = 60 * 60 * 24 * 31 * 12 * 5,
        Year10 = 60 * 60 * 24 * 31 * 12 * 10
    }

    public enum PeriodUnit
    {
        Empty = -1,
        Second = (int)Period.Second1,
        Minute = (int)Period.Minute1,
        Hour = (int)Period.Hour1,
        Day = (int)Period.Day1,
        Week = (int)Period.Week1,
        Month = (int)Period.Month1,
        Year = (int)Period.Year1,
    }
}
