namespace PortfolioManager.Core.Model
{
	/// <summary>
	/// This class helps convert Transaction Activity to a readable string.
	/// </summary>
	public static class Helper
	{
		#region Public Static Methods
		/// <summary>
		/// Returns a readable activity from input.
		/// </summary>
		/// <param name="activity"></param>
		/// <returns>
		/// A readable activity (string) such as Enter, Dividend Reinvestment, Bonus Issue, Rights Issue and Exit - depedning on the input.
		/// </returns>
		public static string TransactionActivity(TRANSACTION_ACTIVITY activity)
		{
			// Values without a named case fall back to the enum member name, so new members still
			// produce text, though not in the readable form.
			switch (activity)
			{
				case TRANSACTION_ACTIVITY.ENTER:
					return "Enter";
				case TRANSACTION_ACTIVITY.DIVIDEND_REINVESTMENT:
					return "Dividend Reinvestment";
				case TRANSACTION_ACTIVITY.BONUS_ISSUE:
					return "Bonus Issue";
				case TRANSACTION_ACTIVITY.RIGHTS_ISSUE:
					return "Rights Issue";
				case TRANSACTION_ACTIVITY.EXIT:
					return "Exit";
				default:
					// Casting an undefined number into the enum yields its numeric text here.
					return activity.ToString();
			}
		}

		/// <summary>
		/// Returns a transaction activity of enum type TRANSACTION_ACTIVITY baed on input.
		/// </summary>
		/// <param name="s"></param>
		/// <returns>
		/// Enums of type TRANSACTION_ACTIVITY depending on the input.
		/// </returns>
		public static TRANSACTION_ACTIVITY TransactionActivity(string s)
		{
			// Matching is exact and case-sensitive; this must stay the inverse of the
			// enum-to-string overload above.
			switch (s)
			{
				case "Enter":
					return TRANSACTION_ACTIVITY.ENTER;
				case "Dividend Reinvestment":
					return TRANSACTION_ACTIVITY.DIVIDEND_REINVESTMENT;
				case "Bonus Issue":
					return TRANSACTION_ACTIVITY.BONUS_ISSUE;
				case "Rights Issue":
					return TRANSACTION_ACTIVITY.RIGHTS_ISSUE;
				case "Exit":
					return TRANSACTION_ACTIVITY.EXIT;
				default:
					// Other text is upper-cased and parsed as a member name, so "enter" or "ENTER"
					// work, while text naming no member makes Enum.Parse throw, as does null.
					return (TRANSACTION_ACTIVITY)System.Enum.Parse(typeof(TRANSACTION_ACTIVITY), s.ToUpper());
			}
		}
		#endregion
	}
}
