/*
 * Serializable error details with custom serialization. Deserialization goes through the protected
 * constructor and serialization through GetObjectData, and both delegate to Serialization.
 */
using System;
using System.Runtime.Serialization;
using BelbeNix.Server.Bases;
using BelbeNix.Utils;

namespace BelbeNix.Server.Protocol
{
	[Serializable]
	public class ErrorInfo: ErrorInfoBase, ISerializable
	{	
		public ErrorInfo()
			:base()
		{}

		protected ErrorInfo(SerializationInfo info, StreamingContext context)
		{
			Serialization.DeSerialize(this,info, context);
		}

		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			Serialization.Serialize(this,info, context);
		}		
	}
}
