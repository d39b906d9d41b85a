/*
 * Turns a set of trade inputs into derived figures such as entry cost, break-even, profit, return
 * and risk, for five plan kinds. The kinds differ in how commission, margin, daily interest and a
 * per-contract multiplier enter the sums. A caller fills the input properties of a BaseTradePlan
 * subclass, picks CalculationOption, then calls Calculate, which replaces the shared result with a
 * new TradePlanOutputs read back through the TradePlanOutputs property. Target is read as a price,
 * a profit amount or a percent return depending on that option, and the other two are derived from
 * it. All arithmetic goes through DecimalObj operators, so a zero divisor yields null instead of
 * throwing, and that null carries through every later step that uses it.
 */
namespace TradePlanner.Core.Model
{
    using TradePlanner.Core.Type;

    /// <summary>
    /// Holds the inputs shared by every plan kind plus the last computed result. Inputs are held by
    /// reference, so a DecimalObj passed to a setter is the same object that Clear later zeroes.
    /// The base Calculate and CheckConstraints do nothing; a subclass that overrides Calculate must
    /// build result itself.
    /// </summary>
    public abstract class BaseTradePlan
    {
        protected string symbol;
        protected DecimalObj lastPrice = new DecimalObj();
        protected DecimalObj entry = new DecimalObj();
        /// <summary>
        /// Read by Calculate as the target price, the target profit or the target percent return,
        /// depending on calculationOption.
        /// </summary>
        protected DecimalObj target = new DecimalObj();
        /// <summary>
        /// Chooses the switch branch in each Calculate; a value a plan has no case for leaves
        /// result as a new TradePlanOutputs whose every figure is zero.
        /// </summary>
        protected CAL_TYPE calculationOption;
        protected DecimalObj quantity = new DecimalObj();
        /// <summary>
        /// Units per contract; only OptionsPlan multiplies by it, so for the other plans its value
        /// has no effect.
        /// </summary>
        protected DecimalObj sharePerContract = new DecimalObj();
        protected DecimalObj stopLossPrice = new DecimalObj();
        protected DecimalObj commission = new DecimalObj();
        /// <summary>
        /// Days held: daily interest is multiplied by it, and Return is annualised as Return /
        /// timeInMarket × 365, so zero makes those results null.
        /// </summary>
        protected DecimalObj timeInMarket = new DecimalObj();
        /// <summary>
        /// marginPercent and annualInterestRate are whole percents (20 means 20%); the CFD plans
        /// divide them by 100 before applying them to the position value.
        /// </summary>
        protected DecimalObj marginPercent = new DecimalObj();
        protected DecimalObj annualInterestRate = new DecimalObj();
        /// <summary>
        /// Null until a subclass's Calculate runs, and again after Clear; each Calculate replaces
        /// it, so a caller still holding the old object keeps the previous figures.
        /// </summary>
        protected TradePlanOutputs result;

        public string Symbol
        {
            get => symbol;
            set => symbol = value;
        }

        public DecimalObj LastPrice
        {
            get => lastPrice;
            set => lastPrice = value;
        }

        public DecimalObj Entry
        {
            get => entry;
            set => entry = value;
        }

        public DecimalObj Target
        {
            get => target;
            set => target = value;
        }

        public CAL_TYPE CalculationOption
        {
            get => calculationOption;
            set => calculationOption = value;
        }

        public DecimalObj Quantity
        {
            get => quantity;
            set => quantity = value;
        }

        public DecimalObj SharePerContract
        {
            get => sharePerContract;
            set => sharePerContract = value;
        }

        public DecimalObj StopLossPrice
        {
            get => stopLossPrice;
            set => stopLossPrice = value;
        }

        public DecimalObj Commission
        {
            get => commission;
            set => commission = value;
        }

        public DecimalObj MarginPercent
        {
            get => marginPercent;
            set => marginPercent = value;
        }

        public DecimalObj TimeInMarket
        {
            get => timeInMarket;
            set => timeInMarket = value;
        }

        public DecimalObj AnnualInterestRate
        {
            get => annualInterestRate;
            set => annualInterestRate = value;
        }

        public TradePlanOutputs TradePlanOutputs => result;

        /// <summary>
        /// Empty hook that none of the plans here override.
        /// </summary>
        public virtual void CheckConstraints()
        {
        }

        public virtual void Calculate()
        {
        }

        /// <summary>
        /// Resets inputs in place by writing Value on the existing DecimalObj instances rather than
        /// replacing them, so it requires every input property to hold a non-null object; a null
        /// assigned through a setter would make this throw NullReferenceException.
        /// </summary>
        public void Clear()
        {
            symbol = string.Empty;
            lastPrice.Value = decimal.Zero;
            entry.Value = decimal.Zero;
            target.Value = decimal.Zero;
            calculationOption = CAL_TYPE.PRICE;
            quantity.Value = decimal.Zero;
            sharePerContract.Value = decimal.Zero;
            stopLossPrice.Value = decimal.Zero;
            commission.Value = decimal.Zero;
            marginPercent.Value = decimal.Zero;
            timeInMarket.Value = decimal.Zero;
            annualInterestRate.Value = decimal.Zero;
            // Dropping result makes TradePlanOutputs null until Calculate runs again.
            result = null;
        }
    }

    /// <summary>
    /// Margin-based long plan: besides commission, it charges interest on the full position value
    /// for each day held, and measures Return against the margin required rather than the full
    /// cost.
    /// </summary>
    public sealed class CFDLongPlan : BaseTradePlan
    {
        public override void Calculate()
        {
            // Every branch writes into this new object; figures a branch does not assign keep
            // their initial zero.
            result = new TradePlanOutputs();
            switch (CalculationOption)
            {
                // Example with Entry 10, Quantity 100, MarginPercent 20, Commission 5,
                // AnnualInterestRate 7.3, TimeInMarket 10, Target 12, StopLossPrice 9:
                // MarginRequired 205, TotalInterest 2, BreakEven 10.12, Profit 188, Return about
                // 91.7.
                case CAL_TYPE.PRICE:
                    result.TargetPrice = Target;
                    // Distance to the stop over distance to the target: (10 - 9) / (12 - 10) =
                    // 0.5; a Target equal to Entry divides by zero and stores null.
                    result.RiskRewardRatio = (Entry - StopLossPrice) / (result.TargetPrice - Entry);
                    // Margin is the margin percentage of the position value plus one commission:
                    // 10 × 100 × 0.20 + 5 = 205.
                    result.MarginRequired = Entry * Quantity * (MarginPercent / 100) + Commission;
                    result.TotalOutLay = Entry * Quantity;
                    result.TotalTargetReturn = result.TargetPrice * Quantity;
                    result.TotalEntryCost = Entry * Quantity + Commission;
                    result.AnnualInterest = (AnnualInterestRate / 100) * result.TotalOutLay;
                    // Yearly interest on the full outlay, spread per unit per day: 7.3% of 1000 is
                    // 73, then 73 / 365 / 100 = 0.002. A Quantity of zero makes this, and every
                    // result that depends on it, null.
                    result.DailyInterestPerShare = result.AnnualInterest / 365 / Quantity;
                    result.TotalInterest = result.DailyInterestPerShare * Quantity * TimeInMarket;
                    // Commission is added a second time on top of TotalEntryCost, plus the
                    // per-unit interest for the holding period: (1005 + 5) / 100 + 0.002 × 10 =
                    // 10.12.
                    result.BreakEven =
                        (result.TotalEntryCost + Commission) / Quantity
                        + (result.DailyInterestPerShare * TimeInMarket);
                    result.BreakEvenEntryCost = result.TotalEntryCost + Commission;
                    // Profit subtracts the cost with both commissions and the interest: 1200 -
                    // 1010 - 2 = 188.
                    result.Profit = result.TotalTargetReturn - result.BreakEvenEntryCost - result.TotalInterest;
                    result.RequiredIncreaseOnEntryDollar = result.BreakEven - Entry;
                    result.RequiredIncreaseOnEntryPercent = (result.RequiredIncreaseOnEntryDollar / Entry) * 100;
                    // Return is a percent of the margin, not of the outlay: 188 × 100 / 205 ≈
                    // 91.7; annualising over TimeInMarket 10 gives about 3347.
                    result.Return = result.Profit * 100 / result.MarginRequired;
                    result.AnnualisedReturn = result.Return / TimeInMarket * 365;
                    result.InitialPercentRisk = ((result.BreakEven - StopLossPrice) * 100) / result.BreakEven;
                    result.InitialDollarRisk = (Entry - StopLossPrice) * Quantity;
                    break;
                // Runs the PRICE steps in reverse: Target is the wanted profit, and
                // TotalTargetReturn and TargetPrice are solved only after the costs are known;
                // RiskRewardRatio has to wait until TargetPrice exists.
                case CAL_TYPE.PROFIT:
                    result.Profit = Target;
                    result.MarginRequired = Entry * Quantity * (MarginPercent / 100) + Commission;
                    result.TotalOutLay = Entry * Quantity;
                    result.TotalEntryCost = Entry * Quantity + Commission;
                    result.AnnualInterest = (AnnualInterestRate / 100) * result.TotalOutLay;
                    result.DailyInterestPerShare = result.AnnualInterest / 365 / Quantity;
                    result.TotalInterest = result.DailyInterestPerShare * Quantity * TimeInMarket;
                    result.BreakEven =
                        (result.TotalEntryCost + Commission) / Quantity
                        + (result.DailyInterestPerShare * TimeInMarket);
                    result.BreakEvenEntryCost = result.TotalEntryCost + Commission;
                    result.RequiredIncreaseOnEntryDollar = result.BreakEven - Entry;
                    result.RequiredIncreaseOnEntryPercent = (result.RequiredIncreaseOnEntryDollar / Entry) * 100;
                    // With the example costs, a Profit of 188 gives 188 + 1010 + 2 = 1200, so
                    // TargetPrice is 12, matching the PRICE branch.
                    result.TotalTargetReturn = result.Profit + result.BreakEvenEntryCost + result.TotalInterest;
                    result.TargetPrice = result.TotalTargetReturn / Quantity;
                    result.Return = result.Profit * 100 / result.MarginRequired;
                    result.AnnualisedReturn = result.Return / TimeInMarket * 365;
                    result.RiskRewardRatio = (Entry - StopLossPrice) / (result.TargetPrice - Entry);
                    result.InitialPercentRisk = ((result.BreakEven - StopLossPrice) * 100) / result.BreakEven;
                    result.InitialDollarRisk = (Entry - StopLossPrice) * Quantity;
                    break;
                // Target is a percent of the margin. Profit is taken from it first, then the
                // target price is solved as in PROFIT: with Return 100 and the example inputs,
                // Profit 205, TotalTargetReturn 1217, TargetPrice 12.17.
                case CAL_TYPE.PERCENT_RETURN:
                    result.Return = Target;
                    result.MarginRequired = Entry * Quantity * (MarginPercent / 100) + Commission;
                    result.Profit = result.Return / 100 * result.MarginRequired;
                    result.TotalOutLay = Entry * Quantity;
                    result.TotalEntryCost = Entry * Quantity + Commission;
                    result.AnnualInterest = (AnnualInterestRate / 100) * result.TotalOutLay;
                    result.DailyInterestPerShare = result.AnnualInterest / 365 / Quantity;
                    result.TotalInterest = result.DailyInterestPerShare * Quantity * TimeInMarket;
                    result.BreakEven =
                        (result.TotalEntryCost + Commission) / Quantity
                        + (result.DailyInterestPerShare * TimeInMarket);
                    result.BreakEvenEntryCost = result.TotalEntryCost + Commission;
                    result.RequiredIncreaseOnEntryDollar = result.BreakEven - Entry;
                    result.RequiredIncreaseOnEntryPercent = (result.RequiredIncreaseOnEntryDollar / Entry) * 100;
                    result.TotalTargetReturn = result.Profit + result.BreakEvenEntryCost + result.TotalInterest;
                    result.TargetPrice = result.TotalTargetReturn / Quantity;
                    result.RiskRewardRatio = (Entry - StopLossPrice) / (result.TargetPrice - Entry);
                    result.AnnualisedReturn = result.Return / TimeInMarket * 365;
                    result.InitialPercentRisk = ((result.BreakEven - StopLossPrice) * 100) / result.BreakEven;
                    result.InitialDollarRisk = (Entry - StopLossPrice) * Quantity;
                    break;
            }
        }
    }

    /// <summary>
    /// Margin-based short plan: commission is subtracted from margin, entry cost and target value
    /// instead of added. Only PRICE and PROFIT have branches, so PERCENT_RETURN yields an all-zero
    /// result, and neither branch sets Return or AnnualisedReturn, which stay zero.
    /// </summary>
    public class CFDShortPlan : BaseTradePlan
    {
        public override void Calculate()
        {
            result = new TradePlanOutputs();
            switch (CalculationOption)
            {
                // Example with Entry 10, Quantity 100, MarginPercent 20, Commission 5,
                // AnnualInterestRate 0, Target 8, StopLossPrice 11: MarginRequired 195,
                // TotalTargetReturn 795, TotalEntryCost 995, BreakEven 10, BreakEvenEntryCost 990,
                // Profit 190.
                case CAL_TYPE.PRICE:
                    result.TargetPrice = Target;
                    // For a short, the stop and the target sit on opposite sides of Entry from the
                    // long case, so both differences are negative: (10 - 11) / (8 - 10) = 0.5.
                    result.RiskRewardRatio = (Entry - StopLossPrice) / (result.TargetPrice - Entry);
                    result.MarginRequired = Entry * Quantity * (MarginPercent / 100) - Commission;
                    result.TotalOutLay = Entry * Quantity;
                    result.TotalTargetReturn = result.TargetPrice * Quantity - Commission;
                    result.TotalEntryCost = Entry * Quantity - Commission;
                    result.AnnualInterest = (AnnualInterestRate / 100) * result.TotalOutLay;
                    result.DailyInterestPerShare = result.AnnualInterest / 365 / Quantity;
                    result.TotalInterest = result.DailyInterestPerShare * Quantity * TimeInMarket;
                    // Adding Commission back undoes its subtraction in TotalEntryCost, so with no
                    // interest BreakEven equals Entry: (995 + 5) / 100 = 10.
                    result.BreakEven =
                        (result.TotalEntryCost + Commission) / Quantity
                        + (result.DailyInterestPerShare * TimeInMarket);
                    result.BreakEvenEntryCost = result.TotalEntryCost - Commission;
                    // Profit is 990 - 795 - 5 + 0 = 190; here TotalInterest is added, whereas
                    // CFDLongPlan subtracts it.
                    result.Profit = result.BreakEvenEntryCost
                                   - result.TotalTargetReturn - Commission + result.TotalInterest;
                    result.RequiredIncreaseOnEntryDollar = result.BreakEven - Entry;
                    result.RequiredIncreaseOnEntryPercent = (result.RequiredIncreaseOnEntryDollar / Entry) * 100;
                    result.InitialPercentRisk = ((result.BreakEven - StopLossPrice) * 100) / result.BreakEven;
                    result.InitialDollarRisk = (Entry - StopLossPrice) * Quantity;
                    break;
                case CAL_TYPE.PROFIT:
                    result.Profit = Target;
                    result.MarginRequired = Entry * Quantity * (MarginPercent / 100) - Commission;
                    result.TotalOutLay = Entry * Quantity;
                    result.TotalEntryCost = Entry * Quantity - Commission;
                    result.AnnualInterest = (AnnualInterestRate / 100) * result.TotalOutLay;
                    result.DailyInterestPerShare = result.AnnualInterest / 365 / Quantity;
                    result.TotalInterest = result.DailyInterestPerShare * Quantity * TimeInMarket;
                    result.BreakEven =
                        (result.TotalEntryCost + Commission) / Quantity
                        + (result.DailyInterestPerShare * TimeInMarket);
                    result.BreakEvenEntryCost = result.TotalEntryCost - Commission;
                    result.RequiredIncreaseOnEntryDollar = result.BreakEven - Entry;
                    result.RequiredIncreaseOnEntryPercent = (result.RequiredIncreaseOnEntryDollar / Entry) * 100;
                    result.InitialPercentRisk = ((result.BreakEven - StopLossPrice) * 100) / result.BreakEven;
                    result.InitialDollarRisk = (Entry - StopLossPrice) * Quantity;
                    // Inverts the PRICE profit formula: with Profit 190 and no interest, 990 - 190
                    // - 5 = 795, and TargetPrice then becomes (795 + 5) / 100 = 8, the PRICE
                    // example's target.
                    result.TotalTargetReturn = result.BreakEvenEntryCost
                                              - result.Profit - Commission + result.TotalInterest;
                    result.TargetPrice = (result.TotalTargetReturn + Commission) / Quantity;
                    result.RiskRewardRatio = (Entry - StopLossPrice) / (result.TargetPrice - Entry);
                    break;
            }
        }
    }

    /// <summary>
    /// Contract-based plan: every per-unit amount is scaled by Quantity × SharePerContract, no
    /// margin or interest is computed, and Return is measured against TotalEntryCost. TotalInterest
    /// is never assigned here, so it stays zero wherever it is added or subtracted.
    /// </summary>
    public class OptionsPlan : BaseTradePlan
    {
        public override void Calculate()
        {
            result = new TradePlanOutputs();
            switch (CalculationOption)
            {
                // Example with Entry 2, Quantity 3, SharePerContract 100, Commission 10, Target 3:
                // TotalEntryCost 610, BreakEven about 2.0667, BreakEvenEntryCost about 620,
                // TotalTargetReturn 900, Profit about 280, Return about 45.9.
                case CAL_TYPE.PRICE:
                    result.TargetPrice = Target;
                    result.RiskRewardRatio = (Entry - StopLossPrice) / (result.TargetPrice - Entry);
                    result.TotalEntryCost = Entry * Quantity * SharePerContract + Commission;
                    // Commission is counted once more on top of TotalEntryCost: (610 + 10) / 300 ≈
                    // 2.0667. A zero Quantity or SharePerContract makes the divisor zero and this
                    // result null.
                    result.BreakEven = (result.TotalEntryCost + Commission) / (Quantity * SharePerContract);
                    // Multiplying the rounded BreakEven back out can differ from 620 in the last
                    // decimal places.
                    result.BreakEvenEntryCost = result.BreakEven * Quantity * SharePerContract;
                    result.RequiredIncreaseOnEntryDollar = result.BreakEven - Entry;
                    result.RequiredIncreaseOnEntryPercent = result.RequiredIncreaseOnEntryDollar * 100 / Entry;
                    result.InitialPercentRisk = ((result.BreakEven - StopLossPrice) * 100) / result.BreakEven;
                    result.InitialDollarRisk = (Entry - StopLossPrice) * Quantity * SharePerContract;
                    result.TotalTargetReturn = result.TargetPrice * Quantity * SharePerContract;
                    result.Profit = result.TotalTargetReturn - result.BreakEvenEntryCost - result.TotalInterest;
                    result.Return = result.Profit * 100 / result.TotalEntryCost;
                    result.AnnualisedReturn = result.Return / TimeInMarket * 365;
                    break;
                case CAL_TYPE.PROFIT:
                    result.Profit = Target;
                    result.TotalEntryCost = Entry * Quantity * SharePerContract + Commission;
                    result.BreakEven = (result.TotalEntryCost + Commission) / (Quantity * SharePerContract);
                    result.BreakEvenEntryCost = result.BreakEven * Quantity * SharePerContract;
                    result.RequiredIncreaseOnEntryDollar = result.BreakEven - Entry;
                    result.RequiredIncreaseOnEntryPercent = result.RequiredIncreaseOnEntryDollar * 100 / Entry;
                    result.InitialPercentRisk = ((result.BreakEven - StopLossPrice) * 100) / result.BreakEven;
                    result.InitialDollarRisk = (Entry - StopLossPrice) * Quantity * SharePerContract;
                    result.TotalTargetReturn = result.Profit + result.BreakEvenEntryCost + result.TotalInterest;
                    result.TargetPrice = result.TotalTargetReturn / (Quantity * SharePerContract);
                    result.RiskRewardRatio = (Entry - StopLossPrice) / (result.TargetPrice - Entry);
                    result.Return = result.Profit * 100 / result.TotalEntryCost;
                    result.AnnualisedReturn = result.Return / TimeInMarket * 365;
                    break;
                case CAL_TYPE.PERCENT_RETURN:
                    result.Return = Target;
                    result.TotalEntryCost = Entry * Quantity * SharePerContract + Commission;
                    // Profit is the given percent of TotalEntryCost; for example, Return 50 on 610
                    // gives 305.
                    result.Profit = result.Return * result.TotalEntryCost / 100;
                    result.BreakEven = (result.TotalEntryCost + Commission) / (Quantity * SharePerContract);
                    result.BreakEvenEntryCost = result.BreakEven * Quantity * SharePerContract;
                    result.RequiredIncreaseOnEntryDollar = result.BreakEven - Entry;
                    result.RequiredIncreaseOnEntryPercent = result.RequiredIncreaseOnEntryDollar * 100 / Entry;
                    result.InitialPercentRisk = ((result.BreakEven - StopLossPrice) * 100) / result.BreakEven;
                    result.InitialDollarRisk = (Entry - StopLossPrice) * Quantity * SharePerContract;
                    result.TotalTargetReturn = result.Profit + result.BreakEvenEntryCost + result.TotalInterest;
                    result.TargetPrice = result.TotalTargetReturn / (Quantity * SharePerContract);
                    result.RiskRewardRatio = (Entry - StopLossPrice) / (result.TargetPrice - Entry);
                    result.AnnualisedReturn = result.Return / TimeInMarket * 365;
                    break;
            }
        }
    }

    /// <summary>
    /// Adds nothing to the base, so Calculate and CheckConstraints are the empty base versions, and
    /// calling Calculate leaves TradePlanOutputs unchanged.
    /// </summary>
    public class SavedTradePlan : BaseTradePlan
    {
    }

    /// <summary>
    /// Cash long plan with commission only: no margin or interest, and Return is measured against
    /// BreakEvenEntryCost.
    /// </summary>
    public class SharesLongPlan : BaseTradePlan
    {
        public override void Calculate()
        {
            result = new TradePlanOutputs();
            switch (CalculationOption)
            {
                // Example with Entry 10, Quantity 100, Commission 5, Target 12, StopLossPrice 9,
                // TimeInMarket 30: TotalEntryCost 1005, BreakEven 10.10, BreakEvenEntryCost 1010,
                // Profit 190, Return about 18.81, AnnualisedReturn about 228.9, InitialPercentRisk
                // about 10.89, InitialDollarRisk 100.
                case CAL_TYPE.PRICE:
                    result.TargetPrice = Target;
                    result.RiskRewardRatio = (Entry - StopLossPrice) / (result.TargetPrice - Entry);
                    result.TotalTargetReturn = result.TargetPrice * Quantity;
                    result.TotalEntryCost = Entry * Quantity + Commission;
                    // Commission is counted twice, once inside TotalEntryCost and once more here:
                    // (1005 + 5) / 100 = 10.10.
                    result.BreakEven = (result.TotalEntryCost + Commission) / Quantity;
                    result.BreakEvenEntryCost = Quantity * result.BreakEven;
                    result.Profit = result.TotalTargetReturn - result.BreakEvenEntryCost;
                    result.RequiredIncreaseOnEntryDollar = result.BreakEven - Entry;
                    result.RequiredIncreaseOnEntryPercent = result.RequiredIncreaseOnEntryDollar / Entry * 100;
                    // The divisor includes both commissions: 190 × 100 / 1010 ≈ 18.81; a zero
                    // BreakEvenEntryCost gives null.
                    result.Return = result.Profit * 100 / result.BreakEvenEntryCost;
                    result.InitialPercentRisk = ((result.BreakEven - StopLossPrice) * 100) / result.BreakEven;
                    result.InitialDollarRisk = (Entry - StopLossPrice) * Quantity;
                    result.AnnualisedReturn = result.Return / TimeInMarket * 365;
                    break;
                case CAL_TYPE.PROFIT:
                    result.Profit = Target;
                    result.TotalEntryCost = Entry * Quantity + Commission;
                    result.BreakEven = (result.TotalEntryCost + Commission) / Quantity;
                    result.BreakEvenEntryCost = Quantity * result.BreakEven;
                    result.TotalTargetReturn = result.Profit + result.BreakEvenEntryCost;
                    result.TargetPrice = result.TotalTargetReturn / Quantity;
                    result.RiskRewardRatio = (Entry - StopLossPrice) / (result.TargetPrice - Entry);
                    result.RequiredIncreaseOnEntryDollar = result.BreakEven - Entry;
                    result.RequiredIncreaseOnEntryPercent = result.RequiredIncreaseOnEntryDollar / Entry * 100;
                    result.Return = result.Profit * 100 / result.BreakEvenEntryCost;
                    result.InitialPercentRisk = ((result.BreakEven - StopLossPrice) * 100) / result.BreakEven;
                    result.InitialDollarRisk = (Entry - StopLossPrice) * Quantity;
                    result.AnnualisedReturn = result.Return / TimeInMarket * 365;
                    break;
                case CAL_TYPE.PERCENT_RETURN:
                    result.Return = Target;
                    result.TotalEntryCost = Entry * Quantity + Commission;
                    result.BreakEven = (result.TotalEntryCost + Commission) / Quantity;
                    result.BreakEvenEntryCost = Quantity * result.BreakEven;
                    // The target percent applies to BreakEvenEntryCost: Return 10 on 1010 gives
                    // Profit 101, TotalTargetReturn 1111, TargetPrice 11.11.
                    result.Profit = result.Return * result.BreakEvenEntryCost / 100;
                    result.TotalTargetReturn = result.Profit + result.BreakEvenEntryCost;
                    result.TargetPrice = result.TotalTargetReturn / Quantity;
                    result.RiskRewardRatio = (Entry - StopLossPrice) / (result.TargetPrice - Entry);
                    result.RequiredIncreaseOnEntryDollar = result.BreakEven - Entry;
                    result.RequiredIncreaseOnEntryPercent = result.RequiredIncreaseOnEntryDollar / Entry * 100;
                    result.InitialPercentRisk = ((result.BreakEven - StopLossPrice) * 100) / result.BreakEven;
                    result.InitialDollarRisk = (Entry - StopLossPrice) * Quantity;
                    result.AnnualisedReturn = result.Return / TimeInMarket * 365;
                    break;
            }
        }
    }

    /// <summary>
    /// Cash short plan: commission lowers the entry proceeds twice, there is no margin or interest,
    /// and no Return or AnnualisedReturn is computed. PERCENT_RETURN has no branch, so it yields an
    /// all-zero result.
    /// </summary>
    public class SharesShortPlan : BaseTradePlan
    {
        public override void Calculate()
        {
            result = new TradePlanOutputs();
            switch (CalculationOption)
            {
                // Example with Entry 10, Quantity 100, Commission 5, Target 8, StopLossPrice 11:
                // TotalEntryCost 995, BreakEven 9.90, BreakEvenEntryCost 990, TotalTargetReturn
                // 800, Profit 190, InitialDollarRisk -110.
                case CAL_TYPE.PRICE:
                    result.TargetPrice = Target;
                    result.RiskRewardRatio = (Entry - StopLossPrice) / (result.TargetPrice - Entry);
                    result.TotalTargetReturn = result.TargetPrice * Quantity;
                    result.TotalEntryCost = Entry * Quantity - Commission;
                    result.BreakEven = (result.TotalEntryCost - Commission) / Quantity;
                    result.BreakEvenEntryCost = Quantity * result.BreakEven;
                    result.Profit = result.BreakEvenEntryCost - result.TotalTargetReturn;
                    result.RequiredIncreaseOnEntryDollar = result.BreakEven - Entry;
                    result.RequiredIncreaseOnEntryPercent = result.RequiredIncreaseOnEntryDollar / Entry * 100;
                    result.InitialPercentRisk = ((result.BreakEven - StopLossPrice) * 100) / result.BreakEven;
                    // Unlike the other plans, dollar risk is measured from BreakEven rather than
                    // Entry: (9.90 - 11) × 100 = -110, negative because the stop sits above the
                    // entry.
                    result.InitialDollarRisk = (result.BreakEven - StopLossPrice) * Quantity;
                    break;
                case CAL_TYPE.PROFIT:
                    result.Profit = Target;
                    result.TotalEntryCost = Entry * Quantity - Commission;
                    result.BreakEven = (result.TotalEntryCost - Commission) / Quantity;
                    result.BreakEvenEntryCost = Quantity * result.BreakEven;
                    // Solves the target value from the wanted profit: 990 - 190 = 800, so
                    // TargetPrice is 8.
                    result.TotalTargetReturn = result.BreakEvenEntryCost - result.Profit;
                    result.TargetPrice = result.TotalTargetReturn / Quantity;
                    result.RiskRewardRatio = (Entry - StopLossPrice) / (result.TargetPrice - Entry);
                    result.RequiredIncreaseOnEntryDollar = result.BreakEven - Entry;
                    result.RequiredIncreaseOnEntryPercent = result.RequiredIncreaseOnEntryDollar / Entry * 100;
                    result.InitialPercentRisk = ((result.BreakEven - StopLossPrice) * 100) / result.BreakEven;
                    result.InitialDollarRisk = (result.BreakEven - StopLossPrice) * Quantity;
                    break;
            }
        }
    }

    /// <summary>
    /// Carrier for the derived figures. Each starts as its own zero-valued DecimalObj, so a figure
    /// that a plan or mode never assigns reads as zero; assigned figures are replaced by new
    /// objects, or by null where a division had a zero divisor.
    /// </summary>
    public class TradePlanOutputs
    {
        private DecimalObj targetPrice = new DecimalObj();
        private DecimalObj riskRewardRatio = new DecimalObj();
        private DecimalObj initialPercentRisk = new DecimalObj();
        private DecimalObj initialDollarRisk = new DecimalObj();
        private DecimalObj totalEntryCost = new DecimalObj();
        private DecimalObj breakEven = new DecimalObj();
        private DecimalObj requiredPercentIncreaseOnEntry = new DecimalObj();
        private DecimalObj requiredDollarIncreaseOnEntry = new DecimalObj();
        private DecimalObj totalTargetReturn = new DecimalObj();
        private DecimalObj breakEvenEntryCost = new DecimalObj();
        private DecimalObj profit = new DecimalObj();
        private DecimalObj returnVal = new DecimalObj();
        private DecimalObj annualisedReturn = new DecimalObj();
        protected DecimalObj marginRequired = new DecimalObj();
        protected DecimalObj dailyInterestPerShare = new DecimalObj();
        protected DecimalObj totalInterest = new DecimalObj();
        protected DecimalObj totalOutLay = new DecimalObj();
        protected DecimalObj annualInterest = new DecimalObj();

        public DecimalObj TargetPrice
        {
            get => targetPrice;
            set => targetPrice = value;
        }

        public DecimalObj InitialPercentRisk
        {
            get => initialPercentRisk;
            set => initialPercentRisk = value;
        }

        public DecimalObj InitialDollarRisk
        {
            get => initialDollarRisk;
            set => initialDollarRisk = value;
        }

        public DecimalObj RiskRewardRatio
        {
            get => riskRewardRatio;
            set => riskRewardRatio = value;
        }

        public DecimalObj TotalEntryCost
        {
            get => totalEntryCost;
            set => totalEntryCost = value;
        }

        public DecimalObj BreakEven
        {
            get => breakEven;
            set => breakEven = value;
        }

        public DecimalObj RequiredIncreaseOnEntryPercent
        {
            get => requiredPercentIncreaseOnEntry;
            set => requiredPercentIncreaseOnEntry = value;
        }

        public DecimalObj RequiredIncreaseOnEntryDollar
        {
            get => requiredDollarIncreaseOnEntry;
            set => requiredDollarIncreaseOnEntry = value;
        }

        public DecimalObj TotalTargetReturn
        {
            get => totalTargetReturn;
            set => totalTargetReturn = value;
        }

        public DecimalObj BreakEvenEntryCost
        {
            get => breakEvenEntryCost;
            set => breakEvenEntryCost = value;
        }

        public DecimalObj Profit
        {
            get => profit;
            set => profit = value;
        }

        public DecimalObj Return
        {
            get => returnVal;
            set => returnVal = value;
        }

        public DecimalObj AnnualisedReturn
        {
            get => annualisedReturn;
            set => annualisedReturn = value;
        }

        public DecimalObj MarginRequired
        {
            get => marginRequired;
            set => marginRequired = value;
        }

        public DecimalObj DailyInterestPerShare
        {
            get => dailyInterestPerShare;
            set => dailyInterestPerShare = value;
        }

        public DecimalObj TotalInterest
        {
            get => totalInterest;
            set => totalInterest = value;
        }

        public DecimalObj TotalOutLay
        {
            get => totalOutLay;
            set => totalOutLay = value;
        }

        public DecimalObj AnnualInterest
        {
            get => annualInterest;
            set => annualInterest = value;
        }
    }
}
