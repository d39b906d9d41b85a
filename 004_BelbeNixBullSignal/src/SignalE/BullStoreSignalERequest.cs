/*
 * Reads every row of either the issuer table or the security table, chosen by IssuerMode, over a
 * connection created in the constructor. It then publishes the rows as one collection through the
 * NewSignalEData event. Each row is copied into a new object by reflection. Every public field
 * whose name starts with XX_ is filled from the column named by the rest of that name. The
 * connection is opened at the start of each run and closed in the finally block.
 */
using System;
using BelbeNix.Data.ASX;
using BelbeNix.Data;
using System.Data;

namespace BelbeNix.BullSignal.SignalE {
    public class BullStoreSignalERequest : SignalERequest {
        IDbConnection conn;

        public BullStoreSignalERequest() {

            conn = BullStore.CreateConnection(String.Empty);

        }
        
        public IDbConnection Connection {
            get {
                return conn;
            }
            set {
                conn = value;
            }
        }

        protected override void RunRequest() {

            // This is reached when Connection was set to null. Like any exception here, Start
            // turns it into a Fail event.
            if (conn == null)
                throw new InvalidOperationException("Connection is not open");
            
            IDataReader idr = null;
            IDbCommand cmd = null;

            try {
                conn.Open();

                if(this.IssuerMode) {
                    cmd = conn.CreateCommand();
                    cmd.CommandText = String.Format("SELECT * FROM {0}", IssuerDetails.GetTableName());
                    idr = cmd.ExecuteReader();

                    IssuerDetailsCollection values = new IssuerDetailsCollection();

                    while (idr.Read()) {

                        IssuerDetails data = new IssuerDetails();

                        // For example, a public field XX_Name is filled from column Name. Fields
                        // without the prefix keep their defaults.
                        foreach(var fi in typeof(IssuerDetails).GetFields()) {
                            string dbcol = fi.Name;
                            if (fi.IsPublic && dbcol.StartsWith("XX_")) {
                                dbcol = dbcol.Substring(3);
                                // GetOrdinal throws if the column is missing; the error leaves
                                // this method, so it arrives as a Fail event.
                                int o = idr.GetOrdinal(dbcol);
                                // A NULL column leaves the field at its default. If the value's
                                // type does not fit the field, SetValue throws and the error is
                                // swallowed, so that field also stays at its default.
                                if(!idr.IsDBNull(o)) {
                                    try {
                                        fi.SetValue(data, idr.GetValue(o));
                                    } catch {
                                    }
                                }
                            }
                        }
                        
                       

                        values.Add(data);
                    }

                    
                    // Raised once after all rows are read, while the reader and connection are
                    // still open. With no rows the collection is empty but still sent.
                    this.OnNewSignalEData(new NewSignalEDataEventArgs(values));

                } else {
                    cmd = conn.CreateCommand();
                    cmd.CommandText = String.Format("SELECT * FROM {0}", SecurityDetails.GetTableName());
                    idr = cmd.ExecuteReader();

                    SecurityDetailsCollection values = new SecurityDetailsCollection();

                    while (idr.Read()) {

                        SecurityDetails data = new SecurityDetails();

                        foreach (var fi in typeof(SecurityDetails).GetFields()) {
                            string dbcol = fi.Name;
                            if (fi.IsPublic && dbcol.StartsWith("XX_")) {
                                dbcol = dbcol.Substring(3);
                                int o = idr.GetOrdinal(dbcol);
                                if (!idr.IsDBNull(o)) {
                                    try {
                                        fi.SetValue(data, idr.GetValue(o));
                                    } catch {
                                    }
                                }
                            }
                        }

                        values.Add(data);
                    }
                    // Same steps as issuer mode, but it builds SecurityDetails objects.
                    this.OnNewSignalEData(new NewSignalEDataEventArgs(values));
                }
            } finally {
                // Runs after success and after failure, including a failed Open, so the connection
                // is always closed at the end of a run.
                if (cmd != null)
                    cmd.Dispose();

                if (idr != null)
                    idr.Close();

                conn.Close();
            }
        }

        /// <summary>
        /// Only sets the base flag. A query that is already running goes on, and its event is still
        /// raised.
        /// </summary>
        public override void Cancel() {
            base.Cancel();
        }
    }
}
