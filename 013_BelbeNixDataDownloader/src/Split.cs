/*
 * One split or adjustment row for the Data_Chains table. Its Sql property renders the row as a
 * SQLite upsert keyed on Symbol and Change_Date, so writing the same split again overwrites it
 * instead of failing.
 */
using System;

namespace BelbeNix.Data.Downloader
{
    public class Split
    {
        const string InserStmt = @"
INSERT INTO Data_Chains(Symbol,Change_Date,Data_Symbol,Dilution_Factor,Ratio,TimeStamp,Description)
VALUES('{0}','{1}','{0}',{2},'{3}',{4},'{5}')
ON CONFLICT(Symbol,Change_Date) DO UPDATE SET 
Dilution_Factor = {2},
Ratio = '{3}',
TimeStamp = {4},
Description = '{5}'
;
";
        public string Symbol = "";
        public DateTime ChangeDate = DateTime.MinValue;
        public decimal Dilution;
        public string Ratio = "";
        public long Timestamp;

        public string Sql
        {
            get
            {
                // Both text fields have single quotes doubled, so O'Neil becomes O''Neil. The
                // symbol also fills Data_Symbol, the date and decimal use the invariant culture,
                // and Description is always "Adjustment".
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, InserStmt, (Symbol ?? "").Replace("'", "''"), ChangeDate.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture), Dilution, (Ratio ?? "").Replace("'", "''"), Timestamp, "Adjustment");
            }
        }

    }
}
