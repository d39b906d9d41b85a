/*
 * Serializable session data: a session ID, a description and an untyped access dictionary, all
 * exposed through virtual properties.
 */
using System;
using System.Collections;

namespace BelbeNix.Server.Bases
{
	[Serializable]
	public abstract class AuthInfoBase
	{
		private Guid _sessionID;
		private string _description;
		private IDictionary _accessDetails;

		public virtual Guid SessionID
		{
			get{return _sessionID;}
			set{_sessionID = value;}
		}

		public virtual string Description
		{
			get{ return _description; }
			set{ _description = value; }
		}

		public virtual IDictionary AccessDetails
		{
			get{return _accessDetails;}
			set{_accessDetails = value;}
		}

		/// <summary>
		/// True once SessionID differs from Guid.Empty, so a new instance reports false until
		/// SessionID is set.
		/// </summary>
		public virtual bool ValidSession
		{
			get{return !_sessionID.Equals(Guid.Empty);}
		}
	}
}
