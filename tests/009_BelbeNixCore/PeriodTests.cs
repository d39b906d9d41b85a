/*
 * Checks PeriodInfo's conversions between Period values, units, quantities and text forms. It also
 * checks its parsing and its bar-start date arithmetic on one fixed timestamp.
 */
using System;
using BelbeNix.Data;
using Xunit;

namespace BelbeNix.Core.Tests
{
    [Collection("BelbeNixCore")]
    public class PeriodTests
    {
        [Fact]
        public void PeriodsConvertBetweenUnitsTextAndDates()
        {
            Assert.Equal(Period.Minute15, PeriodInfo.GetPeriod(PeriodUnit.Minute, 15));
            Assert.Equal(PeriodUnit.Hour, PeriodInfo.GetUnit(Period.Hour2));
            Assert.Equal(2, PeriodInfo.GetQuantity(Period.Hour2));
            Assert.Equal("5min", PeriodInfo.ToString(Period.Minute5, "U"));
            Assert.Equal("w", PeriodInfo.ToString(Period.Week1, "U"));
            Assert.Equal("15 Min", PeriodInfo.ToString(Period.Minute15, "t"));
            Assert.Equal(Period.Week1, PeriodInfo.Parse("Weekly"));
            // Text that matches no period parses to Period.Empty rather than throwing.
            Assert.Equal(Period.Empty, PeriodInfo.Parse("fortnightly"));
            Assert.True(PeriodInfo.IsIntraDay(Period.Hour1));
            Assert.False(PeriodInfo.IsIntraDay(PeriodInfo.IntDaily));
            Assert.True(PeriodInfo.DividesEvenly(Period.Minute5, Period.Hour1));
            // 30 is not a multiple of 20, so Minute20 does not divide Minute30; 60 / 5 = 12 does
            // divide.
            Assert.False(PeriodInfo.DividesEvenly(Period.Minute20, Period.Minute30));
        }

        [Fact]
        public void RoundDownGivesTheStartOfTheBar()
        {
            // Thursday 16 May 2024, 15:04:49.
            DateTime t = new DateTime(2024, 5, 16, 15, 4, 49);
            // Weekly bars start on Monday, so Thursday the 16th rounds down to Monday the 13th.
            Assert.Equal(new DateTime(2024, 5, 13), PeriodInfo.RoundDown(t, Period.Week1));
            // May falls in the April–June quarter, so the three-month bar starts on 1 April.
            Assert.Equal(new DateTime(2024, 4, 1), PeriodInfo.RoundDown(t, Period.Month3));
            Assert.Equal(new DateTime(2024, 5, 16, 15, 0, 0), PeriodInfo.RoundDown(t, Period.Minute10));
            // Two-hour bars start on even hours, so 15:04 rounds down to 14:00.
            Assert.Equal(new DateTime(2024, 5, 16, 14, 0, 0), PeriodInfo.RoundDown(t, Period.Hour2));
            // Monday the 13th and Sunday the 19th fall in the same weekly bar.
            Assert.True(PeriodInfo.SamePeriod(Period.Week1, new DateTime(2024, 5, 13), new DateTime(2024, 5, 19)));
        }
    }
}
