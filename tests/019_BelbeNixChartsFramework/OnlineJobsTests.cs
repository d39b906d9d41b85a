/*
 * Drives the main window against a test data server and a local HTTP listener, the way a user
 * works the menus. The static Click raises a menu item while a forms timer hands each visible form
 * to an answer callback, which is how the modal dialogs and message boxes that click opens get
 * filled in and closed. ClickForMessage and LogIn are such answers. Both tests share one window
 * fixture and one server fixture, so the agent's login state carries over from one test to the
 * next.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using BelbeNix.BullCharts.Common;
using BelbeNix.ChartsFramework.Data;
using BelbeNix.Common;
using BelbeNix.Stubs.DataServer.Tests;
using Microsoft.Win32;
using Xunit;
using Period = BelbeNix.Data.Period;

namespace BelbeNix.ChartsFramework.Tests
{
    /// <summary>
    /// The main window on a BullStore with BHP in its securities and two daily bars.
    /// </summary>
    public class OnlineWindowFixture : MainWindowFixture
    {
        public OnlineWindowFixture()
        {
            Sql(Store, "INSERT INTO Securities (Symbol, Description, IndustryID) VALUES ('BHP', 'BHP Group', '1510')");
            // Two daily bars give a BHP chart a history to open on before its period is switched
            // to five minutes.
            Sql(Store, "INSERT INTO Hist_Daily (Symbol, Date, Open, High, Low, Close, Volume, Value, Trades, Dilution_Factor) " +
                "VALUES ('BHP', '2024-03-12 00:00:00', 41, 43, 40, 42, 1100, 0, 10, 1), ('BHP', '2024-03-13 00:00:00', 42, 44, 41, 43, 1200, 0, 10, 1)");
            // Start runs only after the rows are in, so the window opens on a filled store.
            Start();
        }
    }

    /// <summary>
    /// The main window with the data server stand-in beside it: logging in from the window, then
    /// what arrives through the server (an intraday chart, the live snapshot, web reports).
    /// </summary>
    [Collection("BelbeNixCore")]
    public class OnlineJobsTests : IClassFixture<ServerFixture>, IClassFixture<OnlineWindowFixture>
    {
        private readonly ServerFixture _server;
        private readonly OnlineWindowFixture _app;

        public OnlineJobsTests(ServerFixture server, OnlineWindowFixture app)
        {
            _server = server;
            _app = app;
        }

        static BelbeNix.Agent.DataAgent Agent
        {
            get { return BelbeNix.BullSignal.RemotingAgent.DataAgent; }
        }

        /// <summary>
        /// Clicks a main window item; while its dialogs are up, answer(form) is given each open form.
        /// </summary>
        static void Click(FormMDI mdi, string item, Func<Form, bool> answer)
        {
            // A forms timer ticks on the UI thread and keeps ticking inside the message loop a
            // modal dialog runs, so it reaches dialogs the click is blocked on.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 200;
            timer.Tick += delegate
            {
                // The forms are copied first because an answer may close one, which changes
                // Application.OpenForms during the loop; the first answer returning true ends that
                // tick.
                foreach (Form form in new System.Collections.ArrayList(Application.OpenForms))
                    if (form.Visible && answer(form))
                        break;
            };
            timer.Start();
            try
            {
                // While a modal dialog is up, RaiseClick does not return; the pump afterwards
                // gives what the click started a second to settle.
                mdi.DotNetBar.GetItem(item).RaiseClick();
                OnlineWindowFixture.Pump(1000);
            }
            finally
            {
                // Disposed in finally, so a failing click leaves no timer handing later tests'
                // forms to this answer.
                timer.Dispose();
            }
        }

        /// <summary>
        /// A click on a button, also one on a tab page not showing.
        /// </summary>
        static void Press(Button button)
        {
            // Invoking the protected OnClick raises Click directly, without PerformClick's check
            // that the button can be selected.
            typeof(Button).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(button, new object[] { EventArgs.Empty });
        }

        /// <summary>
        /// Clicks a main window item and closes the message box it shows; returns the box's text.
        /// </summary>
        string ClickForMessage(string item)
        {
            string said = null;
            Click(_app.Window, item, form =>
            {
                // Matched by type name, since the message box's form type is not public.
                if (form.GetType().Name != "MessageBoxForm")
                    return false;
                // said stays null when no box shows during the click.
                said = (string)OnlineWindowFixture.Field(form, "msgbox_text");
                // Closing the box lets the item's handler, blocked on it, return.
                form.Close();
                return true;
            });
            return said;
        }

        /// <summary>
        /// Logs in from File > Login: the agent's settings box gets the stand-in's address and the
        /// account and Connect; the box is closed once the agent reports the login.
        /// </summary>
        void LogIn()
        {
            // Each tick sees the settings box: the first fills it and presses Connect, later ones
            // wait until the agent reports the login, then Cancel closes the box so RaiseClick
            // returns.
            Click(_app.Window, "MdiLogin", form =>
            {
                if (form.GetType().Name != "FormSettings")
                    return false;
                if (!Agent.ConnectInvoked)
                {
                    ((TextBox)OnlineWindowFixture.Field(form, "txtHost")).Text = "127.0.0.1";
                    ((TextBox)OnlineWindowFixture.Field(form, "txtPort")).Text = _server.Port.ToString();
                    ((TextBox)OnlineWindowFixture.Field(form, "txtUserID")).Text = "ann";
                    ((TextBox)OnlineWindowFixture.Field(form, "txtPassword")).Text = "secret";
                    Press((Button)OnlineWindowFixture.Field(form, "cmdConnect"));
                }
                else if (Agent.LoggedIn)
                    Press((Button)OnlineWindowFixture.Field(form, "cmdCancel"));
                // Returning true while waiting still ends the tick, so no other open form is
                // looked at.
                return true;
            });
            Assert.True(Agent.LoggedIn);
        }

        [Fact]
        public void LogsInFromTheWindowThenAnIntradayChartAndTheLiveSnapshotArrive()
        {
            // The last weekday's five-minute bars on the server (a chart asks for the days up to now).
            DateTime day = DateTime.Today.AddDays(-1);
            // Example: run on a Monday, yesterday is Sunday; stepping back gives Saturday, then
            // Friday, whose date heads both bars.
            while (day.DayOfWeek == DayOfWeek.Saturday || day.DayOfWeek == DayOfWeek.Sunday)
                day = day.AddDays(-1);
            string today = day.ToString("yyyy-MM-dd");
            // Two bars, at 10:00 and 10:05, so a chart that loads them all counts exactly two.
            File.WriteAllText(Path.Combine(_server.Folder, "BHP.5min.csv"),
                today + " 10:00,42,42.5,41.8,42.2,300\n" + today + " 10:05,42.2,42.6,42.1,42.4,200\n");
            LogIn();

            FormChart chart = _app.Window.NewChartWindow(null, new GenericSecurity("BHP"));
            OnlineWindowFixture.Pump(2000);
            // The period changes only after the window has opened on the daily bars, so the
            // five-minute bars come in after login.
            chart.Chart.Period = Period.Minute5;
            OnlineWindowFixture.Pump(3000);
            Assert.Equal(Period.Minute5, chart.Chart.Period);
            Assert.Equal(2, chart.Chart.PrimaryDataSet.Count);

            // The snapshot's close of 43.5 matches neither stored daily close, so the row checked
            // below comes from the snapshot, not the daily bars.
            string said = ClickForMessage("MdiGetLiveSnapshot");
            Assert.StartsWith("Update complete!", said);
            using (SQLiteConnection conn = new SQLiteConnection(DButils.DataSource(false, "BullStore")))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand("SELECT Close FROM Live_Snapshot WHERE Symbol = 'BHP'", conn))
                    Assert.Equal(43.5m, Convert.ToDecimal(cmd.ExecuteScalar()));
            }
        }

        [Fact]
        public void AWebReportOpensInItsBrowserWindowWhichTravelsAndWithNoLoginAsksToLogIn()
        {
            // Logged out: a login of another test ends as the server goes away.
            _server.Stop();
            // At most 100 waits of 100 ms, ten seconds, for the agent to see the server gone;
            // Disconnect then clears what is left before the server comes back.
            for (int i = 0; i < 100 && Agent.LoggedIn; i++)
                OnlineWindowFixture.Pump(100);
            Agent.Disconnect();
            _server.Start();
            // With no login the item answers with a message box and opens no browser.
            string said = ClickForMessage("WebEmailManager");
            Assert.Equal("Please log in to access Manage Data Emails.", said);
            Assert.Empty(Browsers());

            // The service XML and the report pages on 127.0.0.1; each page's title counts the hits.
            string root = "http://127.0.0.1:" + DownloadServer.Server.FreePort() + "/";
            System.Collections.Generic.List<string> asked = new System.Collections.Generic.List<string>();
            using (HttpListener server = Serve(root, request =>
            {
                // The config names this listener as its only server and gives the Email service a
                // URL with placeholders for the user and password.
                if (request.Url.AbsolutePath.EndsWith(".xml"))
                    return "<config><servers><server>" + root + "</server></servers>" +
                        "<services><service id=\"Email\" url=\"email.asp?id=%USERID%&amp;pwx=%PASSWORD%\"/></services></config>";
                // Only report pages are counted, so the config fetch does not shift the titles.
                lock (asked)
                    asked.Add(request.Url.PathAndQuery);
                // The delay keeps each page in flight long enough for BrowserStop, below, to catch
                // one.
                Thread.Sleep(300);
                return "<html><head><title>Report " + asked.Count + "</title></head><body>Emails</body></html>";
            }))
            {
                // The program reads its service config from this address; set under LocalMachine
                // and removed in finally.
                using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Software\CydeTo\BullCharts"))
                    key.SetValue("WebConfigPath", root + "service_info.xml");
                try
                {
                    LogIn();
                    // An answer that never acts: this item opens a browser window, not a dialog.
                    Click(_app.Window, "WebEmailManager", form => false);
                    FormBrowser browser = Assert.Single(Browsers());
                    OnlineWindowFixture.Pump(1500);
                    // The password goes out as the hex MD5 of its upper-cased text, with
                    // BitConverter's dashes removed.
                    string report = root + "email.asp?id=ann&pwx=" + BitConverter.ToString(System.Security.Cryptography.MD5.Create().ComputeHash(Encoding.ASCII.GetBytes("SECRET"))).Replace("-", "");
                    Assert.Equal(report, browser.URL);
                    Assert.Equal("Report 1", browser.Text);

                    // Back leads to about:blank, the page before the report; Forward fetches the
                    // report again, so its title counts a second hit.
                    Browse("BrowserBack");
                    Assert.Equal("about:blank", browser.URL);
                    Browse("BrowserForward");
                    Assert.Equal(report, browser.URL);
                    Assert.Equal("Report 2", browser.Text);
                    Browse("BrowserRefresh");
                    Assert.Equal("Report 3", browser.Text);
                    // Refresh raised with no pump, then Stop at once: the 300 ms delay lets Stop
                    // land before the fourth page arrives, so the title stays Report 3.
                    _app.Window.DotNetBar.GetItem("BrowserRefresh").RaiseClick();
                    Browse("BrowserStop");
                    Assert.Equal("Report 3", browser.Text);
                    browser.Close();
                }
                finally
                {
                    using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Software\CydeTo\BullCharts"))
                        key.DeleteValue("WebConfigPath", false);
                    server.Stop();
                }
            }
        }

        /// <summary>
        /// Serves, on a background thread, the page made for each request (text/html where it
        /// starts with &lt;html, else text/xml) until the listener stops.
        /// </summary>
        static HttpListener Serve(string root, Func<HttpListenerRequest, string> page)
        {
            HttpListener server = new HttpListener();
            server.Prefixes.Add(root);
            server.Start();
            new Thread(() =>
            {
                // The loop ends when Stop makes GetContext throw; as a background thread it never
                // holds the process open.
                while (server.IsListening)
                {
                    HttpListenerContext c;
                    try { c = server.GetContext(); } catch (Exception) { return; }
                    string text = page(c.Request);
                    byte[] bytes = Encoding.UTF8.GetBytes(text);
                    c.Response.ContentType = text.StartsWith("<html") ? "text/html" : "text/xml";
                    // Write errors are ignored, as when the browser drops a page that Stop
                    // cancelled.
                    try { c.Response.OutputStream.Write(bytes, 0, bytes.Length); c.Response.Close(); } catch (Exception) { }
                }
            }) { IsBackground = true }.Start();
            return server;
        }

        void Browse(string item)
        {
            _app.Window.DotNetBar.GetItem(item).RaiseClick();
            // The 1.5 s pump covers the listener's 300 ms delay per page.
            OnlineWindowFixture.Pump(1500);
        }

        static System.Collections.Generic.List<FormBrowser> Browsers()
        {
            System.Collections.Generic.List<FormBrowser> found = new System.Collections.Generic.List<FormBrowser>();
            // Every open FormBrowser counts, hidden ones included.
            foreach (Form form in Application.OpenForms)
                if (form is FormBrowser)
                    found.Add((FormBrowser)form);
            return found;
        }
    }
}
