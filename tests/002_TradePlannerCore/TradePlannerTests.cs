/*
 * Drives the trade planner's forms as a user would, reaching their private controls by reflection.
 * It types into text boxes, picks combo and list items or checks radio buttons, then reads the
 * result boxes or the forms' public results. Plan builds and shows a TradeCalculator on fake data
 * sources and fills the boxes in the order given, so each assertion reads what the form shows
 * after the last input. Num parses a box as a number, while Text is kept for boxes expected to
 * show N/A. Each test disposes the forms it opens.
 */
using System;
using System.Globalization;
using System.Reflection;
using BelbeNix.BullCharts.Common;
using System.Windows.Forms;
using TradePlanner.Core.Model;
using TradePlanner.Core.Model.StopLoss;
using TradePlanner.Core.View;
using Xunit;

namespace TradePlanner.Core.Tests
{
    public class TradePlannerTests
    {
        /// <summary>
        /// Only finds a private instance field declared on the owner's own type. A misspelt name
        /// makes GetField return null and the call throw NullReferenceException, and a field of
        /// another type throws InvalidCastException.
        /// </summary>
        static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        static string Text(Form form, string box)
        {
            return Field<TextBox>(form, box).Text;
        }

        static decimal Num(Form form, string box)
        {
            // The invariant culture means a box must use a dot for decimals. Text such as N/A
            // throws FormatException, so boxes expected to show it are read with Text instead.
            return decimal.Parse(Text(form, box), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Opens the planner on a trade type and types the inputs the way the user does, box by box.
        /// </summary>
        static TradeCalculator Plan(int tradeType, params string[] boxesAndValues)
        {
            TradeCalculator form = new TradeCalculator();
            form.SetDataSourceParameters(Fake<IDataSource>.Create(), Fake<ISecurityInfoProvider>.Create(), null);
            form.Show();
            // The tests pass 0 for a long share trade and 3 for a short CFD, as their names say.
            Field<ComboBox>(form, "tradeTypeDropDownList").SelectedIndex = tradeType;
            // The arguments alternate box name and value, so an odd count throws
            // IndexOutOfRangeException at the last name. The boxes are filled in the order listed.
            for (int i = 0; i < boxesAndValues.Length; i += 2)
            {
                Field<TextBox>(form, boxesAndValues[i]).Text = boxesAndValues[i + 1];
            }
            return form;
        }

        [Fact]
        public void SharesLong_ShowsRiskRewardBreakEven_AndApplySendsTheLines()
        {
            TradeCalculator form = Plan(0, "symbolBox", "BHP", "entryBox", "10", "targetBox", "12", "stopLossPriceBox", "9",
                "quantityBox", "1000", "commissionBox", "10");

            Assert.Equal(2m, Num(form, "riskRewardRatioBox"));      // reward 2 for a risk of 1
            Assert.Equal(1000m, Num(form, "initialDollarRiskBox"));
            Assert.Equal(10.18m, Num(form, "initialPercentRiskBox"));
            Assert.Equal(10.02m, Num(form, "breakEvenBox"));           // (10000 + 2 x 10) / 1000
            // 1980 equals the 2000 gained from 10 to 12 on 1000 shares, less two commissions of
            // 10.
            Assert.Equal(1980m, Num(form, "profitBox"));

            // If Apply raises no event, sent stays null and the assertions below fail with
            // NullReferenceException rather than an assertion message.
            TradeCalculatorEventArgs sent = null;
            form.ApplyEvent += (sender, args) => sent = args;
            Assert.True(Field<Button>(form, "applyBt").Enabled);
            Field<Button>(form, "applyBt").PerformClick();

            Assert.Equal("BHP", sent.Symbol);
            Assert.Equal(10m, sent.Entry);
            Assert.Equal(12m, sent.Target);
            Assert.Equal(9m, sent.StopLoss);
            Assert.Equal(10.02m, sent.BreakEven);
            form.Dispose();
        }

        [Fact]
        public void CfdShort_ShowsRiskMarginAndBreakEven()
        {
            TradeCalculator form = Plan(3, "entryBox", "10", "targetBox", "8", "stopLossPriceBox", "11", "quantityBox", "1000",
                "commissionBox", "10", "marginPercentBox", "10", "interestRateBox", "0", "timeInMarketBox", "30");

            // Risk is 1, from entry 10 up to stop 11, and reward is 2, down to target 8, so the
            // ratio is 2 as for the long trade.
            Assert.Equal(2m, Num(form, "riskRewardRatioBox"));
            Assert.Equal(-1000m, Num(form, "initialDollarRiskBox")); // a short loses when the price rises to the stop
            Assert.Equal(990m, Num(form, "marginRequiredBox"));      // 10% of 10000 less commission
            Assert.Equal(1980m, Num(form, "profitBox"));
            Assert.False(Field<TextBox>(form, "breakEvenBox").Enabled);  // the form leaves a short CFD's break even to the plan
            form.Dispose();

            // The form above runs at 0% interest. The break even with 5% interest is checked on a
            // plan built and calculated directly, without the form.
            CFDShortPlan plan = new CFDShortPlan { Entry = 10m, Target = 8m, StopLossPrice = 11m, Quantity = 1000m, Commission = 10m,
                MarginPercent = 10m, AnnualInterestRate = 5m, TimeInMarket = 30m };
            plan.Calculate();
            // Math.Round to two places rounds a midpoint to even. BreakEven.Value throws
            // InvalidOperationException if Calculate leaves it null.
            Assert.Equal(10.04m, Math.Round(plan.TradePlanOutputs.BreakEven.Value, 2));  // entry plus 30 days' interest a share
        }

        [Fact]
        public void CfdShort_ProfitTargetGivesThePriceThatEarnsIt()
        {
            TradeCalculator form = Plan(3, "entryBox", "10", "targetBox", "1980", "stopLossPriceBox", "11", "quantityBox", "1000",
                "commissionBox", "10", "marginPercentBox", "10", "interestRateBox", "0", "timeInMarketBox", "30");
            // The 1980 is typed while price mode is still on, so the assertion expects checking
            // profit mode alone to turn it into a price. 8 is the target that earns 1980 in the
            // previous test.
            Field<RadioButton>(form, "profitRadioBt").Checked = true;

            Assert.Equal(8m, Num(form, "targetPriceBox"));          // the price mode's 1980 profit comes at 8
            form.Dispose();
        }

        [Fact]
        public void FixedPercentStop_ThenTwoPercentRuleQuantity()
        {
            StopLossCalculator stop = new StopLossCalculator(10m, 1000m, STOP_LOSS_TYPE.LONG);
            stop.Show();
            Field<ListBox>(stop, "methodListBox").SelectedIndex = 0;     // Fixed Percentage
            Field<TextBox>(stop, "param1Box").Text = "5";
            // Here 5% below the entry of 10 gives 9.5. For the short below, 5% above it gives
            // 10.5.
            Assert.Equal(9.5m, Num(stop, "stopLossBox"));
            Assert.Equal(9.5m, stop.StopLossTarget.Value);

            StopLossCalculator shortStop = new StopLossCalculator(10m, 1000m, STOP_LOSS_TYPE.SHORT);
            shortStop.Show();
            Field<ListBox>(shortStop, "methodListBox").SelectedIndex = 0;
            Field<TextBox>(shortStop, "param1Box").Text = "5";
            Assert.Equal(10.5m, shortStop.StopLossTarget.Value);        // a short's stop sits above the entry

            // The long stop of 9.5 feeds the quantity form, so each share risks 0.50 of the 10
            // entry. 2% of 50000 gives the 1000 at risk.
            QuantityCalculator quantity = new QuantityCalculator(10m, stop.StopLossTarget);
            quantity.Show();                                           // opens on the 2% risk rule
            Field<TextBox>(quantity, "param1Box").Text = "50000";
            Field<TextBox>(quantity, "param2Box").Text = "2";
            Assert.Equal(2000m, quantity.QuantityToTrade.Value);      // 1000 at risk / 0.50 a share
            stop.Dispose();
            shortStop.Dispose();
            quantity.Dispose();
        }

        [Fact]
        public void TwoPercentRule_UsesTheEditedStopLoss()
        {
            QuantityCalculator quantity = new QuantityCalculator(10m, 9.5m);
            quantity.Show();                                           // opens on the 2% risk rule
            Field<TextBox>(quantity, "param1Box").Text = "50000";
            Field<TextBox>(quantity, "param2Box").Text = "2";
            // Had the constructor's 9.5 been kept, the quantity would be 2000 as in the previous
            // test, so 1000 shows that param4Box replaced it.
            Field<TextBox>(quantity, "param4Box").Text = "9";          // the user moves the stop loss down
            Assert.Equal(1000m, quantity.QuantityToTrade.Value);      // 1000 at risk / 1.00 a share
            quantity.Dispose();
        }

        [Fact]
        public void EmptyOrZeroEntry_ShowsNotAvailable_AndBlocksApply()
        {
            TradeCalculator form = Plan(0, "entryBox", "", "targetBox", "12", "commissionBox", "10");
            // Read with Text rather than Num, since N/A would not parse.
            Assert.Equal("N/A", Text(form, "breakEvenBox"));
            Assert.False(Field<TextBox>(form, "stopLossPriceBox").Enabled);
            Assert.False(Field<Button>(form, "applyBt").Enabled);

            // Entry 0, with a stop and quantity given, checks the zero case apart from the empty
            // one above.
            Field<TextBox>(form, "entryBox").Text = "0";
            Field<TextBox>(form, "stopLossPriceBox").Text = "9";
            Field<TextBox>(form, "quantityBox").Text = "1000";
            Assert.Equal("N/A", Text(form, "requiredPercentIncreaseOnEntryBox")); // the division by the entry gives no value
            form.Dispose();
        }
    }
}
