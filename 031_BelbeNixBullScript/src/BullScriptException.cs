/*
 * Base type for the script engine's exceptions; derived exceptions are thrown while parsing and
 * evaluating scripts.
 */
using System;

namespace BelbeNix.BullScript
{
	public class BullScriptException : ApplicationException
	{
		public BullScriptException() {}
		public BullScriptException(string message) : base(message) {}
		public BullScriptException(string message, Exception innerException) : base(message, innerException) {}
	}
}
