/*
 * Holds fixed user-facing text: validation messages, the placeholder shown for unavailable values,
 * and labels for margin cost and total interest. The private constructor keeps the class from
 * being instantiated.
 */
namespace TradePlanner.Core
{
    public sealed class Messages     
    {       
        public const string ALL_INPUTS_REQUIRED = "All required inputs must be entered.";
        public const string INVALID_INPUT = "An invalid input detected.";
        public const string NOT_APPLICABLE = "N/A"; 
        public const string MARGIN_COST_N_DAYS = "Margin Cost n days:";
        public const string MARGIN_COST_NO_N_DAYS = "Margin Cost:";
        public const string TOTAL_INTEREST_N_DAYS = "Total Interest n days:";

        /// <summary>
        /// Prevent the object from sub-classing, instantiating
        /// and all new default constructor.
        /// </summary>
        private Messages()
        { 
        }
    }
}
