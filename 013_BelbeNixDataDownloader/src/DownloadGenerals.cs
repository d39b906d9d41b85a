/*
 * Declares the download progress callback signature, plus enums for its status and for snapshot
 * scheduling.
 */
using System.Windows.Forms;

namespace BelbeNix.Data.Downloader
{
	public delegate void DownloadNotificationEventHandler(string runningInformation, int percentCompleted, bool bLastEvent, DownloadNotificationEventStatus status, string desciption);
	public enum DownloadNotificationEventStatus { SUCCESS, ERROR, WARNING, INFO}

	/// <summary>
	/// The SNAPSHOT_ names are aliases that share the values of HOURLY, LIVE and FivePM.
	/// </summary>
	public enum SnapshotMode { NONE, HOURLY, LIVE, FivePM, SNAPSHOT_INTERVAL = HOURLY, SNAPSHOT_DEFAULT = LIVE, SNAPSHOT_CLOCKTIMER = FivePM }

}
