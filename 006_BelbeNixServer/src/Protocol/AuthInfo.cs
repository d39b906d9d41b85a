/*
 * Serializable session data with custom serialization. The protected constructor runs during
 * deserialization and GetObjectData during serialization, and both pass the work to Serialization.
 */
using System;
using System.Runtime.Serialization;
using BelbeNix.Server.Bases;
using BelbeNix.Utils;

namespace BelbeNix.Server.Protocol
{
	[Serializable]
	public class AuthInfo : AuthInfoBase, ISerializable
	{
		public AuthInfo():
			base()
		{}
		
		protected AuthInfo(SerializationInfo info, StreamingContext context)
		{
			Serialization.DeSerialize(this,info, context);
		}

		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			Serialization.Serialize(this,info, context);
		}
	}
}
