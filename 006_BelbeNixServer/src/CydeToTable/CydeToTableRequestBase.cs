/*
 * Adds a table name and a long data version to the common request. DataVersion starts at 0 and
 * TableName at null until they are set.
 */
using System;
using BelbeNix.Server.Bases;
using BelbeNix.Server.Interfaces;

namespace BelbeNix.Server.CydeToTable
{
	public interface ICydeToTableRequest : IRequest
	{
		string TableName{get;set;}
		long DataVersion{get;set;}
	}

	[Serializable]
	public abstract class CydeToTableRequestBase : RequestBase ,ICydeToTableRequest
	{
		protected string _tableName;
		protected long _dataVersion = 0;

		public string TableName{ get{ return _tableName;}	set{_tableName = value;}}
		public long DataVersion { get {return _dataVersion; }  set { _dataVersion = value;} }
	}
}
