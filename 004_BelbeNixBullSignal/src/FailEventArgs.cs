using System;

namespace BelbeNix.BullSignal
{
	/// <summary>
	/// Event representing a failed request.
	/// </summary>
	public class FailEventArgs : EventArgs
	{
		/// <summary>
		/// Fixed at construction.
		/// </summary>
		private readonly string _reason;

		/// <summary>
		/// Gets the reason for the failed request.
		/// </summary>
		public string Reason
		{
			get
			{
				return _reason;
			}
		}

		/// <summary>
		/// Empty instance of FailEventArgs.
		/// </summary>
		public static readonly FailEventArgs Empty = new FailEventArgs();

		/// <summary>
		/// Initializes a new instance of FailEventArgs.
		/// </summary>
		public FailEventArgs()
		:this("Query failed for unknown reason.")
		{
		}

		/// <summary>
		/// Initializes a new instance of FailEventArgs using the specified reason.
		/// </summary>
		/// <param name="reason"></param>
		public FailEventArgs(string reason)
		{
			_reason = reason;
		}
	}

	/// <summary>
	/// Event triggered in response to an exception.
	/// </summary>
	public class ExceptionFailEventArgs : FailEventArgs
	{
		private Exception _exception;
		/// <summary>
		/// Gets the exception.
		/// </summary>
		public Exception Exception
		{
			get
			{
				return _exception;
			}
		}
		
		/// <summary>
		/// Initializes a new instance of ExceptionFailEventArgs for the specified exception.
		/// </summary>
		/// <param name="exception"></param>
		public ExceptionFailEventArgs(Exception exception)
			:base(exception.Message)
		{
			_exception = exception;
		}
	}

	/// <summary>
	/// FailEvent thrown when no data could be found for a particular symbol.
	/// </summary>
	public class SymbolFailEventArgs : FailEventArgs
	{
		private string _symbol;

		/// <summary>
		/// Gets the reason symbol for which the query failed.
		/// </summary>
		public string Symbol
		{
			get
			{
				return _symbol;
			}
		}

		/// <summary>
		/// Initializes a new instance of SymbolFailEventArgs for the specified symbol.
		/// </summary>
		/// <param name="symbol"></param>
		public SymbolFailEventArgs(string symbol)
			:base("No data could be found for the symbol '" + symbol + "'.")
		{
			_symbol = symbol;
		}
	}
}
