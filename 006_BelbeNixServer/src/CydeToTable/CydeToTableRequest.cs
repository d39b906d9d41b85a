/*
 * Concrete table request and response, both tagged REQUESTTYPE.TABLE. The request carries a table
 * name and a version. The response carries a DataTable in DataObj and an output version.
 */
using System;
using System.Data;

namespace BelbeNix.Server.CydeToTable
{
	[Serializable]
	public class CydeToTableRequest : CydeToTableRequestBase
	{
		public CydeToTableRequest(Guid sessionID, string tableName, long version)
		{
			RequestType = Interfaces.REQUESTTYPE.TABLE;
			SessionID= sessionID;
			TableName = tableName;
			DataVersion = version;
		}
	}	

	[Serializable]
	public class CydeToTableResponse : CydeToTableResponseBase
	{		
		/// <summary>
		/// TableName and ResponseToSessionID are not assigned by this constructor.
		/// </summary>
		public CydeToTableResponse(Guid responseToRequestID, DataTable table,long outVersion)
		{
			ResponseToRequestType = Interfaces.REQUESTTYPE.TABLE;
			ResponseToRequestID = responseToRequestID;
			DataVersion = outVersion;
			DataObj = table;
		}
	}
}
