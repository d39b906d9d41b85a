/*
 * Defines the exception for MetaStock failures and an API subtype. The subtype's message is built
 * by Helpers.GetErrorText, and it keeps the raw code as an MSFL.Errors value.
 */
using System;

namespace BelbeNix.MetaStock
{
	public class MetaStockException : System.ApplicationException
	{
		public MetaStockException() : base() {}
		public MetaStockException(string message): base(message) {}
		public MetaStockException(string message, Exception innerException) : 
			base(message, innerException) {}
	
	}

	public class MetaStockApiException : MetaStockException
	{
		public MSFL.Errors ErrorNumber;

		public MetaStockApiException(int errorNumber) : base(Helpers.GetErrorText(errorNumber))
		{
			ErrorNumber = (MSFL.Errors)errorNumber;
		}
	}
}
