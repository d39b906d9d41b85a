using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.Remoting.Channels;
using System.Net.Sockets;
using System.Threading;
using BelbeNix.Agent;
using BelbeNix.BullSignal;
using BelbeNix.BullSignal.Interval;
using BelbeNix.BullSignal.MarketInterval;
using System.Windows.Forms;
using BelbeNix.Data;
using BelbeNix.Server.AgentProtocol;
using Xunit;

namespace BelbeNix.Stubs.DataServer.Tests
{
    /// <summary>
    /// The data server stand-in on a free port of 127.0.0.1 with a users file and price files.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        /// <summary>
        /// Guid format "N" gives 32 hex digits with no hyphens, so each fixture gets its own
        /// folder, which Dispose deletes.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "dataserver-" + Guid.NewGuid().ToString("N"));
        public readonly int Port;
        private Process _server;

        public ServerFixture()
        {
            Directory.CreateDirectory(Folder);
            // LoggedIn signs in as ann/secret, and the first test expects AccessDetails to hold
            // "Y" under the key given here.
            File.WriteAllText(Path.Combine(Folder, "users.txt"), "ann,secret,Data.Live.MarketSnapshot=Y\n");
            // Columns are date, open, high, low, close, volume: the first test expects three daily
            // bars, the last starting 2024-03-13 and closing 43.
            File.WriteAllText(Path.Combine(Folder, "BHP.d.csv"),
                "2024-03-11,40,42,39,41,1000\n2024-03-12,41,43,40,42,1100\n2024-03-13,42,44,41,43,1200\n");
            File.WriteAllText(Path.Combine(Folder, "BHP.5min.csv"),
                "2024-03-13 10:00,42,42.5,41.8,42.2,300\n2024-03-13 10:05,42.2,42.6,42.1,42.4,200\n");
            // Rows are per symbol per day; 2024-03-13 is the latest day the market-date request
            // must return, and 2024-03-12 must give closes 42 (BHP) and 102 (CBA) in file order.
            File.WriteAllText(Path.Combine(Folder, "market.csv"),
                "BHP,2024-03-12,41,43,40,42,1100\nCBA,2024-03-12,101,103,100,102,500\nBHP,2024-03-13,42,44,41,43,1200\nCBA,2024-03-13,102,104,101,103,600\n");
            // The market test expects these rows as the live snapshot day 2024-03-14, with closes
            // 43.5 and 103.5.
            File.WriteAllText(Path.Combine(Folder, "snapshot.csv"),
                "BHP,2024-03-14 11:30,43,44,42.5,43.5,700\nCBA,2024-03-14 11:30,103,104,102,103.5,300\n");
            // Binding to port 0 makes the OS choose a free port; the listener is stopped again so
            // the server process can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Start();
        }

        /// <summary>
        /// The agent the main window uses, pointed at the stand-in with the given login.
        /// </summary>
        public DataAgent Agent(string user, string password)
        {
            // The agent is configured here, but the tests call Disconnect and then Start so that
            // it connects with these values.
            DataAgent agent = BelbeNix.BullSignal.RemotingAgent.DataAgent;
            agent.Host = "127.0.0.1";
            agent.Port = Port;
            agent.UserID = user;
            agent.PassWD = password;
            agent.ConnectOnStartup = true;
            return agent;
        }

        public void Start()
        {
            // CodeBase is a URI, so LocalPath turns it into the file path of the assembly that
            // holds DataServer.
            string exe = new Uri(typeof(DataServer).Assembly.CodeBase).LocalPath;
            // Arguments are the port, the users file and the data folder, each path quoted in case
            // it contains spaces.
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + exe + "\" " + Port + " \"" + Path.Combine(Folder, "users.txt") + "\" \"" + Folder + "\"");
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            _server = Process.Start(psi);
            // ReadLine blocks until the server prints its first line, so the fixture does not
            // return before the server is ready; any other first line fails the assertion.
            Assert.StartsWith("listening", _server.StandardOutput.ReadLine());
        }

        public void Stop()
        {
            // Kill ends the process without a shutdown exchange, so the agent sees the connection
            // drop.
            _server.Kill();
            _server.WaitForExit();
        }

        public void Dispose()
        {
            // Each cleanup step swallows its own errors, so the folder is still deleted even if
            // the process has already exited.
            try { Stop(); } catch { }
            try { Directory.Delete(Folder, true); } catch { }
        }
    }

    [Collection("BelbeNixCore")]
    public class DataAgentTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture _server;

        public DataAgentTests(ServerFixture server)
        {
            _server = server;
        }

        /// <summary>
        /// Polls every 50 ms up to the given number of tries, then checks the condition once more:
        /// the default of 200 allows about 10 s, 300 about 15 s and 600 about 30 s.
        /// </summary>
        static bool WaitFor(Func<bool> condition, int tries = 200)
        {
            for (int i = 0; i < tries && !condition(); i++)
                Thread.Sleep(50);
            return condition();
        }

        DataAgent LoggedIn()
        {
            DataAgent agent = _server.Agent("ann", "secret");
            // An agent that is still logged in from an earlier test is reused; otherwise
            // Disconnect comes before Start so that the new connection uses the credentials just
            // set.
            if (!agent.LoggedIn)
            {
                agent.Disconnect();
                agent.Start();
            }
            Assert.True(WaitFor(() => agent.LoggedIn));
            return agent;
        }

        [Fact]
        public void TheAgentLogsInAndGetsASecuritysDailyAndFiveMinuteBars()
        {
            DataAgent agent = LoggedIn();
            Assert.False(agent.IsServerDown);
            Assert.Equal("Y", agent.AccessDetails["Data.Live.MarketSnapshot"]);

            IntervalCollection daily = Bars(Period.Day1);
            Assert.Equal(3, daily.Count);
            Assert.Equal(new DateTime(2024, 3, 13), daily[2].StartTime);
            Assert.Equal(43m, daily[2].Close);

            IntervalCollection fiveMin = Bars(Period.Minute5);
            Assert.Equal(new DateTime(2024, 3, 13, 10, 5, 0), fiveMin[1].StartTime);
            Assert.Equal(42.4m, fiveMin[1].Close);
        }

        static IntervalCollection Bars(Period period)
        {
            RemotingIntervalRequest rq = new RemotingIntervalRequest();
            rq.Symbol = "BHP";
            rq.Period = period;
            rq.PadIntraday = false;
            IntervalCollection got = null;
            ManualResetEvent done = new ManualResetEvent(false);
            // Handlers are attached before Start so that no event is missed; if several
            // collections arrive, got keeps the last one.
            rq.NewIntervalData += (s, e) => got = e.IntervalCollection;
            rq.SnapshotComplete += (s, e) => done.Set();
            // Fail also releases the wait, so a failed request shows up at Assert.NotNull instead
            // of as a 10 s timeout.
            rq.Fail += (s, e) => done.Set();
            rq.Start();
            Assert.True(done.WaitOne(10000));
            Assert.NotNull(got);
            return got;
        }

        [Fact]
        public void TheLatestMarketDayACompressedDayAndTheLiveSnapshotArrive()
        {
            LoggedIn();
            RemotingMarketRequestDate latest = new RemotingMarketRequestDate();
            // With RunAsync false, Start returns after the request has finished, so IsOK and Date
            // can be read directly.
            latest.RunAsync = false;
            latest.Start();
            Assert.True(latest.IsOK);
            Assert.Equal(new DateTime(2024, 3, 13), latest.Date);

            RemotingMarketIntervalRequest market = new RemotingMarketIntervalRequest();
            market.RunAsync = false;
            market.MinDate = market.MaxDate = new DateTime(2024, 3, 12);
            // LiveSnapshot makes the test expect a second event, after the requested day, that
            // carries the snapshot.
            market.LiveSnapshot = true;
            ArrayList days = new ArrayList();
            market.NewMarketIntervalData += (s, e) => days.Add(e);
            market.Start();

            Assert.Equal(2, days.Count);
            NewMarketIntervalDataEventArgs day = (NewMarketIntervalDataEventArgs)days[0], live = (NewMarketIntervalDataEventArgs)days[1];
            Assert.False(day.Error);
            Assert.Equal(new DateTime(2024, 3, 12), day.Date);
            Assert.Equal(new[] { 42m, 102m }, Closes(day.Intervals));
            Assert.Equal(new DateTime(2024, 3, 14), live.Date);
            Assert.Equal(new[] { 43.5m, 103.5m }, Closes(live.Intervals));
        }

        /// <summary>
        /// Collects each bar's Close into a decimal array, so that Assert.Equal compares the values
        /// element by element.
        /// </summary>
        static decimal[] Closes(ICollection bars)
        {
            ArrayList closes = new ArrayList();
            foreach (SymbolInterval bar in bars)
                closes.Add(bar.Close);
            return (decimal[])closes.ToArray(typeof(decimal));
        }

        [Fact]
        public void AWrongPasswordBringsTheLoginFormBack()
        {
            DataAgent agent = _server.Agent("ann", "wrong");
            agent.Disconnect();
            agent.Start();
            // _frmLogin is private, so reflection is used to reach the form and read its message.
            FieldInfo form = typeof(DataAgent).GetField("_frmLogin", BindingFlags.NonPublic | BindingFlags.Instance);
            try
            {
                Assert.True(WaitFor(() => agent.FormLoginVisible, 600));
                Assert.False(agent.LoggedIn);
                Assert.Equal("Could not log into server. Please check your login details and try again.", ((FormLogin)form.GetValue(agent)).Message);
            }
            finally
            {
                // The form is cancelled on its own UI thread through Invoke, which needs a window
                // handle; the test therefore waits for that handle before calling Invoke.
                FormLogin login = (FormLogin)form.GetValue(agent);
                if (login != null && WaitFor(() => login.IsHandleCreated, 600))
                    login.Invoke(new MethodInvoker(() => login.DialogResult = DialogResult.Cancel));
            }
            // Disconnect clears ConnectInvoked before it unregisters the channel, which the next Start registers again.
            Assert.True(WaitFor(() => !agent.ConnectInvoked && ChannelServices.GetChannel("belbenix_tcp") == null));
        }

        [Fact]
        public void ADroppedServerIsReportedAsAConnectionLost()
        {
            DataAgent agent = LoggedIn();
            ServerDownEventArgs down = null;
            // The handler is kept in a variable so that the finally block can remove it before
            // later tests run.
            ServerDownEventHandler handler = (s, e) => down = e;
            agent.ServerDown += handler;
            try
            {
                _server.Stop();
                Assert.True(WaitFor(() => down != null));
                // The test expects a killed process to be reported as an ordinary lost connection,
                // not as a forced disconnect.
                Assert.False(down.ForcedDisconnect);
                Assert.Equal("Connection lost", down.Message);
                Assert.True(agent.IsServerDown);
            }
            finally
            {
                agent.ServerDown -= handler;
                _server.Start();
            }
            // After the restart, the agent must log back in without help, within WaitFor's default
            // of about 10 s.
            Assert.True(WaitFor(() => agent.LoggedIn));
        }

        [Fact]
        public void TheServersHeartbeatKeepsAnIdleAgentsConnectionUp()
        {
            DataAgent agent = LoggedIn();
            Thread.Sleep(1000);
            // the time the client's monitor drops the connection from (120 s after it), reset by what the client hears
            object client = typeof(BelbeNix.Connections.New.TcpChannel.ConnectionManager)
                .GetField("_s_tcpClient", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            FieldInfo lastHeard = client.GetType().GetField("_lastHeartbeatDT", BindingFlags.NonPublic | BindingFlags.Instance);
            DateTime idleSince = (DateTime)lastHeard.GetValue(client);

            // Passes only if the client's last-heard time moves past the value read while the
            // agent was idle, meaning traffic arrived from the server within about 15 s.
            Assert.True(WaitFor(() => (DateTime)lastHeard.GetValue(client) > idleSince, 300));
            Assert.True(agent.LoggedIn);
            Assert.False(agent.IsServerDown);
        }
    }
}
