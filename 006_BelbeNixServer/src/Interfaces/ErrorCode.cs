/*
 * Serializable error-code set; it declares only NONE, with the value -1.
 */
using System;

namespace BelbeNix.Server.Interfaces
{		
	[Serializable]
	public enum ERRORCODE
	{ 
		NONE = -1
	};
}
