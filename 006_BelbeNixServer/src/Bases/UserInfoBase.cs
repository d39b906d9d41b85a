/*
 * Serializable login credentials: UserID, PassWD and Service strings, each a virtual plain
 * property with no validation.
 */
using System;

namespace BelbeNix.Server.Bases
{
	[Serializable]
	public abstract class UserInfoBase
	{		
		private string _userID;
		private string _passwd;
		private string _service;
		public virtual string UserID
		{
			get{return _userID;}
			set{_userID= value;}
		}

		public virtual string PassWD
		{
			get{return _passwd;}
			set{_passwd= value;}
		}


		public virtual string Service
		{
			get{return _service;}
			set{_service=value;}
		}
	}
}
