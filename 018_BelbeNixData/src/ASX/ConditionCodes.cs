using System;
using System.Data.SqlClient;
using BelbeNix.Common;

namespace BelbeNix.Data.ASX
{
    /// <summary>
    ///     ASX specific codes.
    /// </summary>
    public class ConditionCodes
    {
        /// <summary>
        ///     ASX Match facility trade.
        /// </summary>
        public const string AsxMatchFacilityTrade = "AM";

        /// <summary>
        ///     Buy back.
        /// </summary>
        public const string BuyBack = "BK";

        /// <summary>
        ///     Blocked from transaction netting.
        /// </summary>
        public const string BlockedFromTransactionNetting = "BL";

        /// <summary>
        ///     Booking purposes only.
        /// </summary>
        public const string BookingPurposesOnly = "BP";

        /// <summary>
        ///     Book value switch.
        /// </summary>
        public const string BookValueSwitch = "BV";

        /// <summary>
        ///     Buy write.
        /// </summary>
        public const string BuyWrite = "BW";

        /// <summary>
        ///     Standard combination trade.
        /// </summary>
        public const string StandardCombinationTrade = "CO";

        /// <summary>
        ///     Combination trade.
        /// </summary>
        public const string CombinationTrade = "CT";

        /// <summary>
        ///     Directed reporting.
        /// </summary>
        public const string DirectedReporting = "DR";

        /// <summary>
        ///     Exercise of call.
        /// </summary>
        public const string ExerciseOfCall = "EC";

        /// <summary>
        ///     Exercise of put.
        /// </summary>
        public const string ExerciseOfPut = "EP";

        /// <summary>
        ///     Loan.
        /// </summary>
        public const string Loan = "LN";

        /// <summary>
        ///     Loan return.
        /// </summary>
        public const string LoanReturn = "LR";

        /// <summary>
        ///     Prompt re-booking.
        /// </summary>
        public const string PromptRebooking = "PR";

        /// <summary>
        ///     Prompt re-sale.
        /// </summary>
        public const string PromptResale = "PS";

        /// <summary>
        ///     Put through.
        /// </summary>
        public const string PutThrough = "PT";

        /// <summary>
        ///     Extended hours ASX "next day orders" A.K.A Overnight.
        /// </summary>
        public const string Overnight = "ON";

        /// <summary>
        ///     Overseas.
        /// </summary>
        public const string Overseas = "OS";

        /// <summary>
        ///     Delivery of future.
        /// </summary>
        public const string DeliveryOfFuture = "FD";

        /// <summary>
        ///     Overseas delivery.
        /// </summary>
        public const string OverseasDelivery = "OD";

        /// <summary>
        ///     Overseas resident.
        /// </summary>
        public const string OverseasResident = "OR";

        /// <summary>
        ///     Market information.
        /// </summary>
        public const string MarketInformation = "MI";

        /// <summary>
        ///     Short trade.
        /// </summary>
        public const string ShortTrade = "SP";

        /// <summary>
        ///     Stabilisation trade.
        /// </summary>
        public const string StabilisationTrade = "ST";

        /// <summary>
        ///     Special sale portfolio.
        /// </summary>
        public const string SpecialSalePortfolio = "SX";

        /// <summary>
        ///     Other special sale.
        /// </summary>
        public const string OtherSpecialSale = "SO";

        /// <summary>
        ///     Special crossing.
        /// </summary>
        public const string SpecialCrossing = "SA";

        /// <summary>
        ///     Index replicating special crossing.
        /// </summary>
        public const string IndexReplicatingSpecialCrossing = "IB";

        /// <summary>
        ///     VWAP executed trade.
        /// </summary>
        public const string VwapExecutedTrade = "VW";

        /// <summary>
        ///     Crossed trade.
        /// </summary>
        public const string CrossedTrade = "XT";

        /// <summary>
        ///     Returns true if the specified code is On Market, false otherwise.
        /// </summary>
        /// <param name="conditionCodes">The condition codes.</param>
        /// <remarks>
        ///     ASX Info required due to licensing restrictions.
        /// </remarks>
        public static bool OnMarket(string conditionCodes) {
            // Null means no codes, so the trade counts as on market.
            if (conditionCodes == null)
                return true; // no codes, so on market

            // Codes are two characters each, so an odd length cannot be split.
            if ((conditionCodes.Length % 2) != 0) 
                throw new ArgumentException("Condition code string length must be a multiple of two.");

            // A trade with several codes is on market only when every code is on market.
            if (conditionCodes.Length > 2) {
                foreach (string conditionCode in SplitConditionCodes(conditionCodes)) 
                    if (!OnMarket(conditionCode))
                        return false;
                return true;
            }

            switch (conditionCodes) {
                // Only an empty string and these few codes count as on market; any other code,
                // known or unknown, counts as off market.
                case "":
                case AsxMatchFacilityTrade:
                case BlockedFromTransactionNetting:
                case ShortTrade:
                case StabilisationTrade:
                case CrossedTrade:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        ///     Splits the specified condition codes string to a string array.
        /// </summary>
        /// <param name="conditionCodes">The condition codes.</param>
        public static string[] SplitConditionCodes(string conditionCodes) {
            // Trailing spaces are trimmed first, e.g. "AMST  " splits into "AM" and "ST".
            string temp = conditionCodes.TrimEnd();
            if ((temp.Length % 2) != 0) 
                throw new ArgumentException("Condition code string length must be a multiple of two.");

            var codes = new string[temp.Length / 2];
            for (int i = 0; i < codes.Length; i++) 
                codes[i] = temp.Substring(i * 2, 2);
            return codes;
        }

        /// <summary>
        ///     Returns a string representation of the specified condition code.
        /// </summary>
        /// <param name="conditionCode">The condition codes.</param>
        public string ToString(string conditionCode) {
            // An instance method, unlike the other members; unknown codes return null.
            switch (conditionCode) {
                case AsxMatchFacilityTrade:
                    return "ASX Match Facility Trade";
                case BuyBack:
                    return "Buy Back";
                case BlockedFromTransactionNetting:
                    return "Blocked From Transaction Netting";
                case BookingPurposesOnly:
                    return "Booking Purposes Only";
                case BookValueSwitch:
                    return "Book Value Switch";
                case BuyWrite:
                    return "Buy Write";
                case StandardCombinationTrade:
                    return "Standard Combination Trade";
                case CombinationTrade:
                    return "Combination Trade";
                case DirectedReporting:
                    return "Directed Reporting";
                case ExerciseOfCall:
                    return "Exercise Of Call";
                case ExerciseOfPut:
                    return "Exercise Of Pit";
                case Loan:
                    return "Loan";
                case LoanReturn:
                    return "Loan Return";
                case PromptRebooking:
                    return "Prompt Re-booking";
                case PromptResale:
                    return "Prompt Re-sale";
                case PutThrough:
                    return "Put Through";
                case Overnight:
                    return "Overnight";
                case Overseas:
                    return "Overseas";
                case DeliveryOfFuture:
                    return "Delivery Of Future";
                case OverseasDelivery:
                    return "Overseas Delivery";
                case OverseasResident:
                    return "Overseas Resident";
                case MarketInformation:
                    return "Market Information";
                case ShortTrade:
                    return "Short Trade";
                case StabilisationTrade:
                    return "Stabilisation Trade";
                case SpecialSalePortfolio:
                    return "Special Sale Portfolio";
                case OtherSpecialSale:
                    return "Other Special Sale";
                case SpecialCrossing:
                    return "Special Crossing";
                case IndexReplicatingSpecialCrossing:
                    return "Index Replicating Special Crossing";
                case VwapExecutedTrade:
                    return "Vwap Executed Trade";
                case CrossedTrade:
                    return "Crossed Trade";
                default:
                    return null;
            }
        }
    }
}
