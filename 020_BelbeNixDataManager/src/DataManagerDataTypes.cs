namespace BelbeNix.DataManager
{
	/// <summary>
	/// The Backup/Restore interface(two options available)
	/// </summary>
	public enum BackupRestore
	{
		Backup,
		Restore
	}

	/// <summary>
	/// The Backup/Restore complete event handler.
	/// </summary>
	public delegate void BackupRestoreCompleteHandler(string message);
	
	/// <summary>
	/// The Backup/Restore dialog percentage event handler.
	/// </summary>
	public delegate void BackupRestorePercentHandler(string message, int percent);

    /// <summary>
    /// Describes one database object: its name, schema version, create and drop SQL, primary key,
    /// and whether its data is synchronised with the server.
    /// </summary>
    public interface ITable
    {
		string SqlTableName { get; }
		string ServerTableName { get; }
		int SchemaVersion { get; }
		string NiceTableName { get; }
		string CreateTableSQL { get; }
		string DropTableSQL { get; } 
		string[] PrimaryKey { get; }

		bool SyncDataWithServer { get; }
    }
}
