using System;
using System.Windows.Forms;
using BelbeNix.Charts;
using Xunit;

namespace Tests.BelbeNixCharts
{
    public class TimeAxisTests
    {
        private static readonly DateTime Friday = new DateTime(2024, 1, 5), Monday = new DateTime(2024, 1, 8);

        // Hidden weekends take no room: Friday's next bar is Monday, one bar and one bar width
        // apart; shown, they count as days. Positions map back to the bar's date.
        [Fact]
        public void HiddenWeekendsTakeNoRoom()
        {
            using (Form form = new Form())
            {
                TimeAxis axis = ChartTests.NewChart(form).Chart.TimeAxis;
                Assert.False(axis.ShowWeekends);
                Assert.Equal(Monday, axis.AddTicks(Friday, 1, TimeDelta.Bars));
                Assert.Equal(1, axis.TicksBetween(Friday, Monday, TimeDelta.Bars));
                Assert.Equal(3, axis.TicksBetween(Friday, Monday, TimeDelta.Calendar));
                int width = axis.TransformTime(Monday) - axis.TransformTime(Friday);
                Assert.InRange(width - (int)Math.Round(axis.GetMinIntervalWidth()), -1, 1);
                Assert.Equal(Monday, axis.TransformPosition(axis.TransformTime(Monday) + 2, axis.Period));

                axis.ShowWeekends = true;
                Assert.Equal(3, axis.TicksBetween(Friday, Monday, TimeDelta.Bars));
                Assert.Equal(Friday.AddDays(1), axis.AddTicks(Friday, 1, TimeDelta.Bars));
            }
        }

        // The end boundary lies RightPadding bars past the data; scrolling stops at the
        // boundaries, zooming in stops at MinSpan bars, and the remembered default view comes back.
        [Fact]
        public void ScrollAndZoomKeepToBoundaries()
        {
            using (Form form = new Form())
            {
                Chart chart = ChartTests.NewChart(form).Chart;
                TimeAxis axis = chart.TimeAxis;
                Assert.Equal(chart.PrimaryDataSet.EndTime, axis.EndData);
                Assert.Equal(axis.RightPadding, axis.TicksBetween(axis.EndData, axis.EndTimeBoundary, TimeDelta.Bars));

                axis.SetRange(ChartTests.First.AddDays(14), ChartTests.First.AddDays(42));
                axis.SetPseudoDefault();
                axis.PageRight();
                axis.PageRight();
                Assert.Equal(axis.EndTimeBoundary, axis.EndTime);
                axis.MoveStart();
                axis.MoveLeft();
                Assert.Equal(axis.StartTimeBoundary, axis.StartTime);

                for (int i = 0; i < 20; i++)
                    axis.ZoomIn();
                Assert.Equal(axis.MinSpan, axis.TicksBetween(axis.StartTime, axis.EndTime, TimeDelta.Bars));

                axis.ShowPseudoDefaultView();
                Assert.Equal(ChartTests.First.AddDays(14), axis.StartTime);
                Assert.Equal(ChartTests.First.AddDays(42), axis.EndTime);
            }
        }
    }
}
