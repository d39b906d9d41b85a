// Stand-in for the data server (IServer2) the data agent logs in to and asks for prices.
// Users and prices come from files the run gives it:
//   users file:    one "user,password[,Key=Y;Key=N...]" a line, the keys being the access
//                  details the user gets (e.g. Data.Live.MarketSnapshot=Y)
//   prices folder: <SYMBOL>.<period>.csv, period as PeriodInfo.ToString(period, "U") ("d", "5min"):
//                  one bar a line, "yyyy-MM-dd[ HH:mm],open,high,low,close,volume"
//                  market.csv: all-market days, "SYMBOL,yyyy-MM-dd,open,high,low,close,volume"
//                  snapshot.csv: the live snapshot, "SYMBOL,yyyy-MM-dd HH:mm,open,high,low,close,volume"
//                  <TABLE>.xml: a table the agent keeps in step (DataTable.WriteXml with schema);
//                  its data version is the file's last write time as yyyyMMddHHmmss
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using BelbeNix.Algorithms;
using BelbeNix.Data;
using BelbeNix.Server.CydeToTable;
using BelbeNix.Server.Interfaces;
using BelbeNix.Server.Interval;
using BelbeNix.Server.Protocol;

namespace BelbeNix.Stubs.DataServer
{
    public class DataServer : MarshalByRefObject, IServer2
    {
        private readonly string _usersFile;
        private readonly string _prices;
        private readonly Hashtable _sessions = Hashtable.Synchronized(new Hashtable());

        public DataServer(string usersFile, string pricesFolder)
        {
            _usersFile = usersFile;
            _prices = pricesFolder;
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        /// The user ID comes as "user|MAC"; a known user with the right password gets a session,
        /// anyone else the refusal "INVALID:...".
        /// </summary>
        public AuthInfo Login(UserInfo uinfo, IAgent agent)
        {
            string user = (uinfo.UserID ?? "").Split('|')[0];
            AuthInfo auth = new AuthInfo();
            foreach (string line in File.ReadAllLines(_usersFile))
            {
                string[] f = line.Split(',');
                if (f.Length >= 2 && f[0].Trim() == user && f[1].Trim() == uinfo.PassWD)
                {
                    auth.SessionID = Guid.NewGuid();
                    auth.Description = "OK:";
                    Hashtable access = new Hashtable();
                    if (f.Length > 2)
                        foreach (string pair in f[2].Split(';'))
                            if (pair.Contains("="))
                                access[pair.Split('=')[0].Trim()] = pair.Split('=')[1].Trim();
                    auth.AccessDetails = access;
                    _sessions[auth.SessionID] = agent;
                    return auth;
                }
            }
            auth.Description = "INVALID:The user ID or password is not correct.";
            return auth;
        }

        public void Logout(Guid sessionID)
        {
            _sessions.Remove(sessionID);
        }

        public void SendMessage(MessageInfo msgInfo, UserInfo adminInfo)
        {
            foreach (IAgent agent in new ArrayList(_sessions.Values))
                agent.OnData(new MessageResponse(msgInfo));
        }

        public void Nop()
        {
        }

        public Guid Request(IRequest request)
        {
            if (request.RequestID == Guid.Empty)
                request.RequestID = Guid.NewGuid();
            Request2(request);
            return request.RequestID;
        }

        public void CancelRequest(Guid RID)
        {
        }

        /// <summary>
        /// Answers on another thread through the session's agent, as the reply comes later.
        /// </summary>
        public void Request2(IRequest request)
        {
            IAgent agent = (IAgent)_sessions[request.SessionID];
            if (agent == null)
                return;
            ThreadPool.QueueUserWorkItem(delegate
            {
                IResponse response;
                try
                {
                    response = Answer(request);
                }
                catch (Exception e)
                {
                    ErrorInfo info = new ErrorInfo();
                    info.Description = e.Message;
                    info.ErrorCode = ERRORCODE.NONE;
                    response = new ErrorResponse(info);
                    ((ErrorResponse)response).ResponseToRequestID = request.RequestID;
                }
                try
                {
                    agent.OnData(response);
                }
                catch
                {
                }
            });
        }

        private IResponse Answer(IRequest request)
        {
            if (request is CydeToTableRequest)
                return TableDelta((CydeToTableRequest)request);
            IntervalRequest rq = (IntervalRequest)request;
            object data;
            switch (rq.IntervalType)
            {
                case INTERVALTYPE.PERSYMBOL:
                    data = SymbolBars(rq);
                    break;
                case INTERVALTYPE.SNAPSHOT:
                case INTERVALTYPE.SNAPSHOT_DELAY:
                    data = MarketDay(Path.Combine(_prices, "snapshot.csv"), DateTime.MinValue);
                    break;
                case INTERVALTYPE.ALLMARKETDATE:
                    data = MarketDates()[MarketDates().Count - 1];
                    break;
                case INTERVALTYPE.ALLMARKETDATELIST:
                    data = MarketDates();
                    break;
                case INTERVALTYPE.COMPRESSED_ALLMARKET:
                    MemoryStream plain = new MemoryStream();
                    new BinaryFormatter().Serialize(plain, MarketDay(Path.Combine(_prices, "market.csv"), rq.FromDate.Date));
                    plain.Position = 0;
                    MemoryStream packed = new MemoryStream();
                    CDStream.Compress(plain).CopyTo(packed);
                    data = packed.ToArray();
                    break;
                case INTERVALTYPE.SNAPSHOT_INQUIRY:
                    data = SnapshotInquiry(rq.LastDate);
                    break;
                default:
                    throw new NotSupportedException("Request type " + rq.IntervalType + " is not served.");
            }
            return new IntervalResponse(rq.RequestID, data, rq.IntervalType);
        }

        private static Interval ReadBar(string[] f, int at)
        {
            DateTime time = DateTime.ParseExact(f[at], new[] { "yyyy-MM-dd", "yyyy-MM-dd HH:mm" }, CultureInfo.InvariantCulture, DateTimeStyles.None);
            return new Interval(time, time, Dec(f[at + 1]), Dec(f[at + 2]), Dec(f[at + 3]), Dec(f[at + 4]),
                ulong.Parse(f[at + 5], CultureInfo.InvariantCulture), 0m, 0, 0);
        }

        private static decimal Dec(string s)
        {
            return decimal.Parse(s, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The symbol's bars of the asked period between the dates, all in one block.
        /// </summary>
        private IntervalCollection SymbolBars(IntervalRequest rq)
        {
            string file = Path.Combine(_prices, rq.Symbol + "." + PeriodInfo.ToString(rq.Period, "U") + ".csv");
            IntervalCollection ic = new IntervalCollection(rq.Symbol, rq.Period, rq.Symbol, 0, true);
            if (!File.Exists(file))
                return ic;
            foreach (string line in File.ReadAllLines(file))
            {
                if (line.Trim().Length == 0)
                    continue;
                Interval bar = ReadBar(line.Split(','), 0);
                if (bar.StartTime >= rq.FromDate && bar.StartTime <= rq.ToDate)
                    ic.Add(bar);
            }
            return ic;
        }

        /// <summary>
        /// The bars of one day of a market file; MinValue takes the file's last day.
        /// </summary>
        private MarketIntervalCollection MarketDay(string file, DateTime day)
        {
            ArrayList rows = new ArrayList();
            DateTime last = DateTime.MinValue;
            foreach (string line in File.ReadAllLines(file))
            {
                if (line.Trim().Length == 0)
                    continue;
                string[] f = line.Split(',');
                SymbolInterval bar = new SymbolInterval(f[0], ReadBar(f, 1));
                rows.Add(bar);
                if (bar.StartTime.Date > last)
                    last = bar.StartTime.Date;
            }
            if (day == DateTime.MinValue)
                day = last;
            MarketIntervalCollection day_ = new MarketIntervalCollection(day);
            foreach (SymbolInterval bar in rows)
                if (bar.StartTime.Date == day)
                    day_.Add(bar);
            return day_;
        }

        private ArrayList MarketDates()
        {
            ArrayList dates = new ArrayList();
            foreach (string line in File.ReadAllLines(Path.Combine(_prices, "market.csv")))
            {
                if (line.Trim().Length == 0)
                    continue;
                DateTime d = ReadBar(line.Split(','), 1).StartTime.Date;
                if (!dates.Contains(d))
                    dates.Add(d);
            }
            dates.Sort();
            return dates;
        }

        /// <summary>
        /// "OK" when the server's snapshot is newer than the agent's, else why there is none to get.
        /// </summary>
        private string SnapshotInquiry(DateTime localSnapshotTime)
        {
            DateTime latest = DateTime.MinValue;
            foreach (SymbolInterval bar in MarketDay(Path.Combine(_prices, "snapshot.csv"), DateTime.MinValue))
                if (bar.StartTime > latest)
                    latest = bar.StartTime;
            return latest > localSnapshotTime ? "OK" : "There is no snapshot newer than " + localSnapshotTime.ToString("g", CultureInfo.InvariantCulture) + ".";
        }

        /// <summary>
        /// The table when the agent's version is older than the file, else an empty table with
        /// the same version.
        /// </summary>
        private IResponse TableDelta(CydeToTableRequest rq)
        {
            string file = Path.Combine(_prices, rq.TableName + ".xml");
            long version = long.Parse(File.GetLastWriteTime(file).ToString("yyyyMMddHHmmss"));
            DataSet ds = new DataSet();
            ds.ReadXml(file, XmlReadMode.ReadSchema);
            DataTable table = ds.Tables[0];
            if (rq.DataVersion >= version)
                table = table.Clone();
            CydeToTableResponse response = new CydeToTableResponse(rq.RequestID, table, version);
            response.TableName = rq.TableName;
            return response;
        }
    }
}
