/*
 * Error raised while a script runs. CauseKnown is true only when the constructor taking a message
 * and a flag is given true; every other constructor leaves it false.
 */
using System;

namespace BelbeNix.BullScript
{
	public class RuntimeException : BullScriptException
	{
		public bool CauseKnown { get { return _causeKnown; } }
		private bool _causeKnown = false;

		public RuntimeException() {}
		public RuntimeException(string message) : base(message) {}
		public RuntimeException(string message, bool causeKnown) : base(message) { _causeKnown = causeKnown; }
		public RuntimeException(string message, Exception innerException) : base(message, innerException) {}
	}
}
