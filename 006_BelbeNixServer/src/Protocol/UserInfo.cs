/*
 * Serializable credentials with custom serialization. The protected constructor serves
 * deserialization and GetObjectData serves serialization, and both defer to Serialization.
 */
using System;
using System.Runtime.Serialization;
using BelbeNix.Utils;
using BelbeNix.Server.Bases;

namespace BelbeNix.Server.Protocol
{
	[Serializable]
	public class UserInfo : UserInfoBase, ISerializable
	{	
		public UserInfo()
			:base()
		{
		}

		protected UserInfo(SerializationInfo info, StreamingContext context)
		{
			Serialization.DeSerialize(this,info,context);
		}

		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			Serialization.Serialize(this,info,context);
		}		
	}
}
