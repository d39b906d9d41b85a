/*
 * Carries a changed symbol and a flag saying whether to log a message about it. Two delegates are
 * declared, one for this event and one for key-down events.
 */
using System;
using System.Windows.Forms;

namespace BelbeNix.BullScan
{
	public delegate void SymbolChangedEventHandler(object sender, SymbolChangedEventArgs e);
	public delegate void WCKeyDownEventHandler(object sender, KeyEventArgs e);

	public partial class SymbolChangedEventArgs:EventArgs
	{
		private string _symbol;
		private bool _logMessage;

		// Constructor
		public SymbolChangedEventArgs (string symbol)
		{
			_symbol = symbol;
			// The one-argument form turns logging on by default.
			_logMessage = true;
		}

		// Constructor
		public SymbolChangedEventArgs (string symbol, bool logMessage)
		{
			_symbol		= symbol;
			_logMessage	= logMessage;
		}

		// SymbolChanged with back tick precedent
		public SymbolChangedEventArgs (string symbol, string backTickPrecedent)
		{
			_symbol = symbol;
		}

		// Access
		public string Symbol		{get {return _symbol;}}
		public bool LogMessages		{get {return _logMessage;}}
	}
}
