/*
 * Serializable message details with custom serialization. The protected constructor handles
 * deserialization and GetObjectData handles serialization, and both call into Serialization.
 */
using System;
using System.Runtime.Serialization;
using BelbeNix.Server.Bases;
using BelbeNix.Utils;

namespace BelbeNix.Server.Protocol
{
	[Serializable]
	public class MessageInfo : MessageInfoBase, ISerializable
	{	
		public MessageInfo()
			: base()
		{}

		protected MessageInfo(SerializationInfo info, StreamingContext context)
		{
			Serialization.DeSerialize(this,info, context);
		}

		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			Serialization.Serialize(this,info, context);
		}		
	}
}
