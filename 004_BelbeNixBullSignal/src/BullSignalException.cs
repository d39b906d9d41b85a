/*
 * Defines the exception hierarchy for this namespace. BullSignalException derives from
 * ApplicationException, and UnsupportedServiceException and PeriodUnsupportedException derive from
 * it. The parameterless constructor of each subclass supplies a fixed default message.
 */
using System;


namespace BelbeNix.BullSignal
{
	/// <summary>
	/// Summary description for BullException.
	/// </summary>
	public class BullSignalException : ApplicationException
	{
		public BullSignalException() {}
        
		public BullSignalException(string message) : base(message) {}

		public BullSignalException(string message, Exception innerException) : base(message, innerException) {}
	}

	public class UnsupportedServiceException : BullSignalException
    {
		public UnsupportedServiceException() : base ("Unsupported data service") {}
		
		public UnsupportedServiceException(string message) : base(message) {}
	}

	public class PeriodUnsupportedException : BullSignalException
    {
		public PeriodUnsupportedException() : base ("This period is unsupported by this data source") {}
		
		public PeriodUnsupportedException(string message) : base(message) {}

	}
}
