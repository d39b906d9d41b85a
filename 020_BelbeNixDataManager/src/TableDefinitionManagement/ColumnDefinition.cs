/*
 * Holds one column's expected definition in public fields named like the rows
 * TableDefinitionUpdater reads; PRECISION is the varchar length or decimal precision, and SCALE
 * matters only for decimal.
 */
using System;

namespace BelbeNix.DataManager.TableDefinitionManagement
{
    public class ColumnDefinition
    {
        public string COLUMN_NAME;
        public string TYPE_NAME;
        public Int32 PRECISION;
        public Int32 SCALE;
        public bool IS_NULLABLE;

        public ColumnDefinition(string name, string type_name, Int32 precision, Int32 scale, bool is_nullable)
        {
            this.COLUMN_NAME = name;
            this.TYPE_NAME = type_name;
            this.PRECISION = precision;
            this.SCALE = scale;
            this.IS_NULLABLE = is_nullable;
        }
    }
}
