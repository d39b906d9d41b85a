/*
 * A response that carries a MessageInfo holding text and a status code.
 */
using BelbeNix.Server.Protocol;

namespace BelbeNix.Server.Interfaces
{
	public interface IMessageResponse : IResponse
	{
		MessageInfo MessageInfo{get;set;}
	}
}
