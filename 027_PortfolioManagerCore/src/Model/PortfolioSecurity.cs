/*
 * Pairs a security symbol with a delisted flag; the constructor sets both, and the read-write
 * properties let callers change either later.
 */
using System;

namespace PortfolioManager.Core.Model
{
    /// <summary>
    /// Both private fields are included when an instance is serialized.
    /// </summary>
    [Serializable()]
    public class PortfolioSecurity
    {
        private string _symbol;
        private bool _isDelisted;

        public PortfolioSecurity(string symbol, bool isDelisted)
        {
            _symbol = symbol;
            _isDelisted = isDelisted;
        }

		public string Symbol { get => _symbol; set => _symbol = value; }
		public bool IsDelisted { get => _isDelisted; set => _isDelisted = value; }
	}
}
