using BelbeNix.Collections;

namespace BelbeNix.Data
{
	/// <summary>
	/// A security identified only by its symbol.
	/// </summary>
	public class SymbolSecurity : ISecurity
	{
		private string _symbol;

		/// <summary>
		/// Initializes a new SymbolSecurity with the specified symbol.
		/// </summary>
		/// <param name="symbol">The symbol of the security.</param>
		public SymbolSecurity(string symbol)
		{
			// The symbol is stored as given; null is not rejected.
			_symbol = symbol;
		}

		/// <summary>
		/// The symbol of the security.
		/// </summary>
		public string Symbol
		{
			get { return _symbol; }
		}
	}
}
