namespace BelbeNix.Data.ASX
{
	using System;

	/// <summary>
	/// Represents a sub-set of the complete security details that is used frequently in selector controls.
	/// </summary>
	[Serializable]
	public class MiniSecurityDetails
	{
		/// <summary>
		/// Symbol for security.
		/// </summary>
		public string Symbol;

		/// <summary>
		/// Type of security.
		/// </summary>
		public int Type;

		/// <summary>
		/// Industry identifier.
		/// </summary>
		public string IndustryID;

		/// <summary>
		/// Description of industry.
		/// </summary>
		public string IndustryDescription;

		/// <summary>
		/// Group of industry.
		/// </summary>
		public string IndustrySubGroupDescription;

		/// <summary>
		/// Name of issuer.
		/// </summary>
		public string IssuerName;

		/// <summary>
		/// Initializes a new instance of MiniSecurityDetails.
		/// </summary>
		public MiniSecurityDetails()
		{
		}
	}
}
