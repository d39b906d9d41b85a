/*
 * Groups a table name, a numeric data version and a DataTable as three freely settable properties;
 * the private constructor leaves creating instances to code inside the class itself.
 */
using System.Data;

namespace BelbeNix.Data.Downloader
{
    public class CydeToTable
    {
        private string _tableName;
        private long _dataVersion;
        private DataTable _table;

        private CydeToTable()
        {
        }

        public string TableName
        {
            get { return _tableName; }
            set { _tableName = value; }
        }

        public long DataVersion
        {
            get { return _dataVersion; }
            set { _dataVersion = value; }
        }

        public DataTable Table
        {
            get { return _table; }
            set { _table = value; }
        }
    }
}
