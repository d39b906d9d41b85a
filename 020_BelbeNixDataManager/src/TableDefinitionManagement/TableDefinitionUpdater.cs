/*
 * Brings the declared columns of one existing table in line with a supplied list of expected
 * definitions, as an update task. StartUpdate calls ChangeDefinition, which runs CheckDiff to read
 * the table's current columns and gather each listed column whose type, size or nullability
 * differs into _diff. It then builds one ALTER COLUMN statement per entry and runs them all in one
 * command. Table columns missing from the list, and listed columns missing from the table, are
 * left alone; _diff keeps its entries between calls, and each CheckDiff appends to it.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Text;
using BelbeNix.BullSignal;
using BelbeNix.Data;
using BelbeNix.Controls;
using BelbeNix.Utils;

namespace BelbeNix.DataManager.TableDefinitionManagement

{
    public class TableDefinitionUpdater : IUpdateTask
    {

        #region Declarations

        /// <summary>
        /// Expected definitions; a table column is matched to one by name without regard to case.
        /// </summary>
        private List<ColumnDefinition> _columnList = null;
        /// <summary>
        /// Entries of _columnList whose stored definition differs; the ALTER text is built from
        /// these expected values, not from what the database reports.
        /// </summary>
        private List<ColumnDefinition> _diff = null;
        private int _percentComplete = 0;
        private string _tableName = string.Empty;
        public event EventHandler StatusChanged;
        public event EventHandler UpdateComplete;
        public event BelbeNix.Utils.ExceptionEventHandler ExceptionThrown;
        #endregion //Declarations

        /// <summary>
        /// The list is stored as given, so a null columnList makes Find throw as soon as CheckDiff
        /// reads a row.
        /// </summary>
        public TableDefinitionUpdater(string tableName, List<ColumnDefinition> columnList)
        {
            _tableName = tableName;
            _columnList = columnList;
            _diff = new List<ColumnDefinition>();
        }

        /// <summary>
        /// Compare columns in Column list to its definition in database. Store different one in _diff
        /// </summary>
        public void CheckDiff()
        {
            IDbConnection conn = CreateConnection();

            IDbCommand cmd = conn.CreateCommand();
            // One row per column of the table, with COLUMN_NAME, TYPE_NAME, PRECISION, SCALE and
            // IS_NULLABLE as sp_columns names them: a declared type "decimal(9,3)" gives the type
            // name "decimal", precision 9 and scale 3.
            cmd.CommandText = "SELECT name AS COLUMN_NAME, " +
                "lower(trim(substr(type, 1, CASE WHEN instr(type, '(') > 0 THEN instr(type, '(') - 1 ELSE length(type) END))) AS TYPE_NAME, " +
                "CAST(substr(type, instr(type, '(') + 1) AS INTEGER) * (instr(type, '(') > 0) AS PRECISION, " +
                "CAST(substr(type, instr(type, ',') + 1) AS INTEGER) * (instr(type, ',') > 0) AS SCALE, " +
                "CASE WHEN \"notnull\" = 1 THEN 'NO' ELSE 'YES' END AS IS_NULLABLE FROM pragma_table_info(@table_name)";

            IDbDataParameter ptable = cmd.CreateParameter();

            ptable.ParameterName = "@table_name";
            ptable.DbType = DbType.String;
            ptable.Value = _tableName;
            cmd.Parameters.Add(ptable);

            conn.Open();
            IDataReader reader = cmd.ExecuteReader();

            // For "varchar(50)" PRECISION is CAST of "50)" times 1, giving 50, and SCALE is
            // multiplied by 0 since there is no comma; a bare "integer" yields 0 for both.
            while (reader.Read())
            {
                // Names are trimmed and looked up in the expected list; rows for columns not in
                // that list are skipped.
                ColumnDefinition cd = Find(reader["COLUMN_NAME"].ToString().Trim());
                if (cd != null)
                    if (!CompareDefinition(cd, reader))
                        _diff.Add(cd);
            }
            conn.Close();
        }

        /// <summary>
        /// Change column definition based on _diff list
        /// </summary>
        public void ChangeDefinition()
        {
            // Both times start at now; StartTime is reset just before the ALTER runs, so the time
            // shown on failure covers only that command, or the time since the method began when
            // the failure comes earlier.
            System.DateTime StartTime = System.DateTime.Now;
            System.DateTime EndTime = System.DateTime.Now;

            // CheckDiff runs outside the try, so an exception there reaches the caller directly
            // instead of going through ExceptionThrown.
            CheckDiff();
            try
            {
                // With no differences nothing is executed, yet the task still reports 100 percent
                // and completion.
                if (_diff.Count > 0)
                {
                    IDbConnection conn = CreateConnection();
                    IDbCommand cmd = conn.CreateCommand();
                    cmd.CommandText = GenerateSqlText();
                    // CommandTimeout is in seconds: 1800 allows the statements up to thirty
                    // minutes.
                    cmd.CommandTimeout = 1800;
                    conn.Open();
                    StartTime = System.DateTime.Now;
                    cmd.ExecuteNonQuery();
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                // A failed alter shows the elapsed time in a message box and raises the error
                // instead of reporting completion.
                EndTime = System.DateTime.Now;
                MessageBox.Show(EndTime.Subtract(StartTime).ToString());
                OnExceptionThrown(ex);
                return;
            }
            _percentComplete = 100;
            OnStatusChanged();
            OnUpdateComplete();
        }

        /// <summary>
        /// Generate ALTER TABLE columns sql text
        /// </summary>
        /// <returns>sql text</returns>
        private string GenerateSqlText()
        {
            if (_diff.Count == 0)
                return string.Empty;

            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            foreach (ColumnDefinition cd in _diff)
            {
                string columnSql = string.Empty;
                // varchar and decimal get a sized type clause; any other type uses its type name
                // alone.
                switch (cd.TYPE_NAME)
                {
                    case "varchar":
                        // For PRECISION 50 and IS_NULLABLE false this gives "varchar(50) NOT
                        // NULL"; when nullable the NOT is left empty, giving "varchar(50)  NULL".
                        columnSql = string.Format("varchar({0}) {1} NULL", cd.PRECISION, (cd.IS_NULLABLE == false) ? "NOT" : string.Empty);
                        break;

                    case "decimal":
                        columnSql = string.Format("decimal({0},{1}) {2} NULL", cd.PRECISION, cd.SCALE, (cd.IS_NULLABLE == false) ? "NOT" : string.Empty);
                        break;

                    default:
                        columnSql = string.Format("{0} {1} NULL", cd.TYPE_NAME, (cd.IS_NULLABLE == false) ? "NOT" : string.Empty);
                        break;
                }

                if (sb.Length > 0)
                    sb.Append("; "); // For multiple column alter, we split each entry under a different alter table
                // Example: table Orders with a decimal Price of precision 9, scale 3, not nullable
                // gives "ALTER TABLE Orders ALTER COLUMN [Price] decimal(9,3) NOT NULL"; a ']' in
                // the column name is doubled so it stays inside the brackets.
                sb.Append(string.Format("ALTER TABLE {0} ALTER COLUMN [{1}] {2}", _tableName, cd.COLUMN_NAME == null ? null : cd.COLUMN_NAME.Replace("]", "]]"), columnSql));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Cache_Intervals is kept in the cache store, every other table in BullStore.
        /// </summary>
        private IDbConnection CreateConnection()
        {
            return BullStore.CreateConnection(_tableName == "Cache_Intervals" ? "BullCache" : "");
        }

        /// <summary>
        /// Case-insensitive linear search; with duplicate names the first entry in the list wins.
        /// </summary>
        private ColumnDefinition Find(string columnName)
        {
            foreach (ColumnDefinition cd in _columnList)
            {
                if (cd.COLUMN_NAME.ToLower() == columnName.ToLower())
                    return cd;
            }
            return null;
        }

        /// <summary>
        /// Returns true when the stored column matches. Types other than varchar and decimal are
        /// compared by name only, so a nullability change on, say, an int column never produces an
        /// ALTER; a varchar or decimal with a differing size falls through to false.
        /// </summary>
        private bool CompareDefinition(ColumnDefinition columnDefinition, IDataReader reader)
        {
            string currDefinition = columnDefinition.TYPE_NAME.ToLower();
            if (currDefinition != reader["TYPE_NAME"].ToString().ToLower())
                return false;
            // Only the text "no" counts as NOT NULL; any other value is taken as nullable.
            bool isNullable = (reader["IS_NULLABLE"].ToString().ToLower().Trim() != "no");
            switch (currDefinition)
            {
                case "varchar":
                    if (columnDefinition.PRECISION == Convert.ToInt32(reader["PRECISION"]))
                        return columnDefinition.IS_NULLABLE == isNullable;
                    break;

                case "decimal":
                    if (columnDefinition.PRECISION == Convert.ToInt32(reader["PRECISION"]) &&
                        columnDefinition.SCALE == Convert.ToInt32(reader["SCALE"]))
                        return columnDefinition.IS_NULLABLE == isNullable;
                    break;

                default:
                    return true;
            }
            return false;
        }

        #region IUpdateTask Members

        public bool PerformStartupChecks()
        {
            return true;
        }

        /// <summary>
        /// The task cannot be cancelled, and CancelUpdate does nothing.
        /// </summary>
        public bool CanBeCancelled
        {
            get { return false; }
        }

        public bool CancelButWaitTilFinish
        {
            get { return false; }
        }

        public void StartUpdate()
        {
            ChangeDefinition();
        }

        public void CancelUpdate()
        {
            return;
        }

        /// <summary>
        /// Stays 0 until the update succeeds, then jumps to 100; there are no intermediate values.
        /// </summary>
        public int PercentComplete
        {
            get { return _percentComplete; }
        }

        public string StatusText
        {
            get { return "Updating table " + _tableName; }
        }

        public string Report
        {
            get { return ""; }
        }

        #endregion

        /// <summary>
        /// With no subscriber the error is rethrown wrapped in ApplicationException, so it reaches
        /// whoever called StartUpdate.
        /// </summary>
        private void OnExceptionThrown(Exception e)
        {
            if (ExceptionThrown != null)
                ExceptionThrown(this, new ExceptionEventArgs(e));
            else
                throw new ApplicationException("Error updating table", e);
        }

        private void OnStatusChanged()
        {
            if (StatusChanged != null)
                StatusChanged(this, EventArgs.Empty);
        }


        private void OnUpdateComplete()
        {
            if (UpdateComplete != null)
                UpdateComplete(this, EventArgs.Empty);
        }
    }
}
