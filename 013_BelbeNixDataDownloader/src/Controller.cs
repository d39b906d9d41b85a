using System;
using System.Net.Sockets;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Windows.Forms;
using RemoteObjectForDownloader;

namespace BelbeNix.Data.Downloader
{
    /// <summary>
    /// The tray program: owns the notify icon and the Downloader window, hosts the IPC object the
    /// charting program talks to, starts the schedulers and, at start, the check of every
    /// database (Downloader.firstLoading).
    /// </summary>
    public class Controller : ApplicationContext
    {
        public enum RunMode { SCHEDULED, SNAPSHOT_SCHEDULED }

        private const string cBcDownloaderUrl = "ipc://localhost:9091/RemoteObjectForDownloader.rem";

        private readonly NotifyIcon notifyIcon;
        private readonly Downloader downloader;
        private IpcClientChannel clientChannel;

        public Controller()
        {
            new IpcInterProcess().createChannel(this);

            downloader = new Downloader(this);

            notifyIcon = new NotifyIcon();
            notifyIcon.Icon = downloader.Icon;
            notifyIcon.Text = "BullCharts Data Downloader";
            notifyIcon.ContextMenu = new ContextMenu(new MenuItem[] {
                new MenuItem("Settings", delegate { ShowSettingsDialog(); }),
                new MenuItem("Exit", delegate { Close(); }) });
            notifyIcon.DoubleClick += delegate { ShowSettingsDialog(); };
            notifyIcon.Visible = true;

            InterDailyRunScheduler.BcController = this;
            InterDailyRunScheduler.ListInstance.ToString();
            DailyRunScheduler.Instance.Schedule(this);
            SnapshotRunScheduler.Instance.Schedule(this);

            // The window works hidden in the tray until it is opened; without a login it opens at
            // once on its Login tab.
            downloader.Handle.ToString();
            // Its Load (Downloader_Load) fills the boxes from the settings only once it is shown;
            // hidden, they are filled here as that Load does, or an Apply would save them empty.
            downloader.LoadSettings();
            if (Settings.Instance.UserID.Length == 0 || Settings.Instance.Password.Length == 0)
            {
                downloader.Show();
            }
            downloader.BeginInvoke(new MethodInvoker(downloader.firstLoading));
        }

        public void Run(RunMode runMode, string db)
        {
            if (runMode == RunMode.SNAPSHOT_SCHEDULED)
            {
                downloader.clickSnapshotDownloadBtn();
            }
            else
            {
                downloader.clickEodDownloadBtn(db);
            }
        }

        public void CountDownSnapshotLabel(double seconds)
        {
            downloader.updateCountdownSnapshotLabel(seconds);
        }

        public bool isDialogVisible()
        {
            return downloader.Visible;
        }

        /// <summary>
        /// True when the download server (Settings Server and Port) takes a connection.
        /// </summary>
        public bool CheckForInternetConnection()
        {
            Settings settings = Settings.Instance;
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    IAsyncResult connecting = client.BeginConnect(settings.Server, Int32.Parse(settings.Port), null, null);
                    bool connected = connecting.AsyncWaitHandle.WaitOne(5000) && client.Connected;
                    if (connected)
                    {
                        client.EndConnect(connecting);
                    }
                    return connected;
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning("No connection to " + settings.Server + ":" + settings.Port, ex);
                return false;
            }
        }

        public void showBalloon(int timeout, string title, string text, ToolTipIcon icon)
        {
            notifyIcon.ShowBalloonTip(timeout, title, text, icon);
        }

        /// <summary>
        /// Hands a message to the charting program's IPC object; nothing happens when it is not running.
        /// </summary>
        public void sendMessageToBC(string msg)
        {
            try
            {
                if (clientChannel == null)
                {
                    System.Collections.IDictionary properties = new System.Collections.Hashtable();
                    properties["name"] = "BcDownloaderClient";
                    clientChannel = new IpcClientChannel(properties, null);
                    ChannelServices.RegisterChannel(clientChannel, false);
                }
                DownloaderRemoteObject bc = (DownloaderRemoteObject)Activator.GetObject(typeof(DownloaderRemoteObject), cBcDownloaderUrl);
                bc.SetMessage(msg);
            }
            catch (Exception ex)
            {
                Logger.LogInfo("BullCharts did not take the message " + msg + ": " + ex.Message);
            }
        }

        public void refreshLoginDetailsFromAnotherThread()
        {
            Settings.refreshLoginDetails();
            downloader.Invoke(new MethodInvoker(downloader.refreshLoginDetails));
        }

        public void ShowSettingsDialogFromAnotherThread()
        {
            downloader.Invoke(new MethodInvoker(ShowSettingsDialog));
        }

        private void ShowSettingsDialog()
        {
            downloader.Show();
            downloader.Activate();
        }

        public void Close()
        {
            notifyIcon.Visible = false;
            notifyIcon.Dispose();
            ExitThread();
        }
    }
}
