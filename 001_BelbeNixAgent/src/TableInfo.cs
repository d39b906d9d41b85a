/*
 * Pairs a DataTable with a version number, starting empty at version 0.
 */
using System.Data;

namespace BelbeNix.Agent
{
	public class TableInfo
	{
		public long DataVersion;
		public DataTable Table;

		public TableInfo()
		{
			Table = null;
			DataVersion = 0;
		}
    }
}
