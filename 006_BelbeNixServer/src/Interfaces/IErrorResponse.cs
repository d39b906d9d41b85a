/*
 * A response that also carries an ErrorInfo describing an error.
 */
using BelbeNix.Server.Protocol;

namespace BelbeNix.Server.Interfaces
{
	public interface IErrorResponse : IResponse
	{
		ErrorInfo ErrorInfo{get;set;}
	}
}
