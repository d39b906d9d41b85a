/*
 * Event data carrying the ID of a changed portfolio; the ID is fixed at construction.
 */
namespace PortfolioManager.Core {
	using System;

	public class PortfolioChangedEventArgs : EventArgs {
		private readonly int _portfolioid;

		public PortfolioChangedEventArgs(int id) {
			_portfolioid = id;
		}

		public int PortfolioId {
			get { return _portfolioid; }
		}
	}
}
