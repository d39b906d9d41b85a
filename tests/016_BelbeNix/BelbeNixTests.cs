using System;
using System.Drawing;
using BelbeNix.Common.Controls;
using Xunit;

namespace Tests.BelbeNixUtils
{
    public class BelbeNixTests
    {
        // The transaction dialogs' number boxes: text that is no number leaves the box not ready
        // and shows the invalid colour; a number makes it ready with its value.
        [Fact]
        public void DecimalBoxIsReadyOnlyForANumber()
        {
            DecimalTextBox box = new DecimalTextBox();
            box.DefaultInvalidInputBankColor = Color.PowderBlue;
            box.Text = "1.2x";
            Assert.False(box.Ready);
            Assert.Null(box.Value);
            Assert.Equal(Color.PowderBlue, box.BackColor);
            box.Text = "12.50";
            Assert.True(box.Ready);
            Assert.Equal(12.50m, box.Value);
            Assert.Equal(SystemColors.Window, box.BackColor);
        }

        [Fact]
        public void NextWeekDaySkipsTheWeekend()
        {
            Assert.Equal(new DateTime(2024, 3, 11), BelbeNix.Common.Utils.getNextWeekDay(new DateTime(2024, 3, 8)));
            Assert.Equal(new DateTime(2024, 3, 12), BelbeNix.Common.Utils.getNextWeekDay(new DateTime(2024, 3, 11)));
        }
    }
}
