/*
 * A response carrying a MessageInfo. Its constructor sets nothing else, so the ResponseBase fields
 * keep their defaults until assigned.
 */
using System;
using BelbeNix.Server.Bases;
using BelbeNix.Server.Interfaces;

namespace BelbeNix.Server.Protocol
{
	[Serializable]
	public class MessageResponse : ResponseBase, IMessageResponse
	{
		public MessageResponse(MessageInfo messageInfo)
		{
			_messageInfo = messageInfo;
		}

		private MessageInfo _messageInfo;
		public MessageInfo MessageInfo
		{
			get
			{ 
				return _messageInfo; 
			}
			set
			{ 
				_messageInfo = value;
			}
		}
	}
}
