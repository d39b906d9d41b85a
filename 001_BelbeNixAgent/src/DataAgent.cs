/*
 * Keeps the agent's login and connection settings in the current user's registry, connects to a
 * data server over a registered remoting TCP channel, logs in, and turns the channel's connection
 * events into server-up and server-down events. The constructor loads the settings. Start or
 * Connect then builds the channel and makes a first call to the server off the caller's thread.
 * Status changes come back through ConnectionEventNtf, the handler given to the channel, and the
 * CONNECTED status drives the login in onServerUp. Each request method checks the shared
 * _isServerDown and _connectCalled flags and sends the login's session id. Responses reach OnData,
 * are queued, and are handed out by one background dispatcher thread, which also keeps the message
 * history file.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Reflection;
using System.Net;
using System.Threading;

using System.Net.NetworkInformation;

using System.Runtime.Remoting.Channels;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using BelbeNix.Connections;
using BelbeNix.Connections.New;
using BelbeNix.Connections.New.Tcp;
using BelbeNix.Connections.New.TcpChannel;
using BelbeNix.Server.Base;
using BelbeNix.Server.Interfaces;
using BelbeNix.Server.Protocol;
using BelbeNix.Server.AgentProtocol;
using BelbeNix.Server.Interval;
using BelbeNix.Server.CydeToTable;
using BelbeNix.Server.SignalE;
using BelbeNix.Common;

using BelbeNix.Agent;

using BelbeNix.Algorithms;
using BelbeNix.Data;

namespace BelbeNix.Agent
{
	public class DataAgent : RemotingAgent
	{
		/// <summary>
		/// Optional tags appended to the user agent string as " key&lt;value&gt;"; null means none.
		/// </summary>
		private StringDictionary _extraLoginTags = null;
		/// <summary>
		/// Sent as UserInfo.Service at login; rebuilt from the template each time ClientAgent is
		/// set.
		/// </summary>
		private string _userAgentStr = null;
		private string _clientAgentStr = null;
		private string _statusText = null;
		/// <summary>
		/// True from Connect until Disconnect; it stops both from repeating their work, and
		/// checkConnection rejects requests while it is false.
		/// </summary>
		private bool _connectCalled = false;

		/// <summary>
		/// Result of the latest Login call; null before login and again after onServerDown, so
		/// LoggedIn and AccessDetails fall back to false and empty.
		/// </summary>
		private AuthInfo _authInfo = null;

		/// <summary>
		/// Remoting proxy made by createChannel and dropped by clearChannel; every request and the
		/// logout go through it.
		/// </summary>
		private IServer2 _server = null;

		private IWin32Window _rootForm = null;

		/// <summary>
		/// The channel registered with ChannelServices; clearChannel disconnects and unregisters it
		/// before clearing the field.
		/// </summary>
		private TcpClientChannel _tcp = null;
		private FormLogin _frmLogin = null;
        private FormSettings _formSetting = null;
        /// <summary>
        /// Owner window for the history dialog, set by MessageHistoryBox just before
        /// AlertMessageHistoryDialog reads it.
        /// </summary>
        private IWin32Window _messageHistoryOwner = null;
        private FormMessageHistory _formMessageHistory = null;

        /// <summary>
        /// Relative name, so the history file is resolved against the process's current directory.
        /// </summary>
        const string MSG_HISTORY_FILE = "Message_History.bin";


		#region -------------------RegistyVariables_BEGIN---------------------
		/// <summary>
		/// These fields are read by LoadSettings and written by SaveSettings; HeartBeat is written
		/// but LoadSettings always sets it to true.
		/// </summary>
		private string _host			= null;
		private int    _port			= 0;
		private string _userID		= null;
		private string _passWD		= null;
		private bool _connectOnStartup			= false;
		private bool _passwdBtwSession			= false;
		private bool _useSocks					= false;
		private string _socksUserID				= null;
        private string _socksPassword           = null;
		private string _socksHost				= null;
		private int _socksPort					= 0;
		private bool _heartBeat					= false;
		#endregion //--------------------RegistyVariables_END-----------------



		/// <summary>
		/// Each shorter constructor passes its missing arguments to the four-argument constructor
		/// as an empty client string and no extra tags.
		/// </summary>
		public DataAgent()
			: this(null, string.Empty, (StringDictionary) null)
		{
		}
	
		public DataAgent(IWin32Window rootForm)
			: this(rootForm, string.Empty, (StringDictionary) null)
		{
		}

		public DataAgent(IWin32Window rootForm, string clientStr)
			: this(rootForm, clientStr, (StringDictionary) null)
		{
		}

		
		/// <summary>
		/// Template whose three placeholders GetUserAgentString fills; as a field initializer it is
		/// set before the constructor body asks for it.
		/// </summary>
		private string USER_AGENTSTRING = "DataAgent.NET %VERSION% Client<%CALLERSTRING%> OS<%OSVERSION%>";


		public DataAgent(IWin32Window rootForm, string clientStr, StringDictionary extraLoginTags) 
		{
            try
            {
                // A failure to start the trace log is swallowed, so construction goes on without
                // it.
                BelbeNix.Connections.New.Utilities.Trace.Log(@"C:\DataAgent.Log");
            }
            catch { }

            // Settings are loaded first, so Host, Port and the credentials are ready before any
            // Start or Connect.
            LoadSettings();
			_rootForm = rootForm;
			_clientAgentStr = clientStr;
			_extraLoginTags = extraLoginTags;
			_userAgentStr = GetUserAgentString(_clientAgentStr, _extraLoginTags);
		}
	
		public override string Name
		{
			get
			{
				return "DataAgent.NET";
			}
		}


		public string UserAgent
		{
			get
			{
				return _userAgentStr;
			}
		}

		public string ClientAgent
		{
			get
			{
				return _clientAgentStr;
			}
			set
			{
				// A null client string is stored as empty, so the Client<> tag in the user agent
				// is empty rather than null.
				if(value == null)
                    _clientAgentStr = string.Empty;
				else
					_clientAgentStr = value;

				_userAgentStr = GetUserAgentString(_clientAgentStr, _extraLoginTags);
			}
		}

		public string StatusText
		{
			get
			{
				return _statusText;
			}
		}

		public IWin32Window RootForm
		{
			get
			{
				return _rootForm;
			}
			set
			{
				_rootForm = value; 
			}
		}

		public bool FormLoginVisible
		{
			get
			{
				// No login form has been made until a login fails in onServerUp.
				if(_frmLogin == null)
					return false;

				return _frmLogin.Visible;
			}
		}

		

		public bool ConnectInvoked
		{
			get
			{
				return _connectCalled;
			}
		}

		public bool LoggedIn
		{
			get
			{
				// False both before the first login and after any server-down event, since
				// onServerDown clears _authInfo.
				if(_authInfo == null)
					return false;

				return _authInfo.ValidSession;
			}
		}

		/// <summary>
		/// Starts true; only a finished onServerUp sets it false, and onServerDown sets it true
		/// again.
		/// </summary>
		private bool _isServerDown = true;
		public bool IsServerDown
		{
			get
			{
				return _isServerDown;
			}
		}

		
		public void Start()
		{
			// With ConnectOnStartup off, nothing connects; the agent reports Offline and raises a
			// server-down event with its automatic flag set.
			if(_connectOnStartup)
			{
				Connect();
			}
			else
			{
				_statusText = "Offline";
				if (_formSetting != null && _formSetting.Visible)
					_formSetting.StatusMessage = _statusText;

                FireServerDown(new ServerDownEventArgs(
                    "DataAgent.NET has not connected to the server.", true));
			}
		}

		/// <summary>
		/// Registers the channel process-wide, then builds a proxy for IServer2 at the DataServer
		/// object on Host and Port; no network traffic is needed to get the proxy back.
		/// </summary>
		private IServer2 createChannel()
		{
			ConnectionEventHandler handler = new ConnectionEventHandler(ConnectionEventNtf);
			_tcp = new TcpClientChannel(handler, _heartBeat);

			ChannelServices.RegisterChannel(_tcp, false);

			_server = (IServer2) Activator.GetObject(typeof(BelbeNix.Server.Interfaces.IServer2),
						string.Format("belbenix_tcp://{0}:{1}/DataServer", Host, Port));

			return _server;
		}

		private void clearChannel()
		{
            try
            {                
                // Logout is tried first while the proxy still exists; any failure, including a
                // null _authInfo when no login happened, is ignored so the teardown still runs.
                _server.Logout(_authInfo.SessionID);
            }

            catch { }            
            
			// Disconnect and unregister happen only when a channel exists, which keeps a second
			// teardown harmless.
			if(_tcp != null)
			{
				_tcp.Disconnect();
				ChannelServices.UnregisterChannel(_tcp);

				_tcp = null;
				_server = null;
			}
		}

        private delegate void AsyncConnectDelegate();

		/// <summary>
		/// Runs on a thread-pool thread through BeginInvoke; Nop is just a first call over the
		/// proxy, and its errors are swallowed because nothing calls EndInvoke.
		/// </summary>
		private void AsyncConnect()
		{
			try
			{
				if(_server != null)
					_server.Nop();
			}
			catch(Exception)
			{
			}
		}


		public void Connect()
		{
			// The SOCKS settings are pushed to TcpHandler on every call, even when already
			// connected, but the channel is only built on the first call after a Disconnect.
			TcpHandler.SetSocksDetails(this.UseSocks, 
						this.SocksHost, this.SocksPort, 
						this.SocksUserID, this.SocksPassword);

			if(!_connectCalled)
			{
				_connectCalled = true;
				createChannel();
				AsyncConnectDelegate connectDlgt = new AsyncConnectDelegate(AsyncConnect);
				// Fire and forget: Connect returns at once, and the outcome arrives later through
				// ConnectionEventNtf.
				connectDlgt.BeginInvoke(null, null);
			}
		}

		public void Disconnect()
		{
			if(_connectCalled)
			{
				_connectCalled = false;
				// The flag is cleared before the teardown, so requests made during it already fail
				// in checkConnection.
				clearChannel();
				// The channel reports nothing for a close asked for here, so the agent goes offline itself.
				ConnectionEventNtf(CONNECTIONSTATUS.DISCONNECTED_AUTOMATIC, DISCONNECT_REASON.FORCE_TO_DISCONNECT, "Offline");
			}			
		}


        /// <summary>
        /// Returns the physical address of the first interface, in enumeration order, whose address
        /// text is not empty, written as hex digits with no separators; for example, an adapter
        /// with an empty address followed by an Ethernet adapter yields the Ethernet address, and
        /// no interfaces yields "".
        /// </summary>
        public string GetMACAddress()
        {    //-- Get MAC address. We only need first MAC address.
            NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();

            string mac = "";

            foreach (NetworkInterface adapter in nics)
            {
                if (mac == "")
                {
                    IPInterfaceProperties properties = adapter.GetIPProperties();
                    mac = adapter.GetPhysicalAddress().ToString();
                }
            }

            return mac;
        }

		/// <summary>
		/// Called on CONNECTED; logs in with "UserID|MAC". If the first Login throws, the method
		/// returns without raising server-up, so IsServerDown stays true.
		/// </summary>
		private void onServerUp(CONNECTIONSTATUS status, string desc)
		{
			UserInfo userInfo = new UserInfo();
			userInfo.UserID = UserID + "|" + GetMACAddress();
			userInfo.PassWD = PassWD;
			userInfo.Service = _userAgentStr;
           
			try
			{				
				_authInfo = _server.Login(userInfo, this);
			}
			catch(Exception x)
			{
                System.Diagnostics.Debug.WriteLine(x.ToString());
				return;
			}

            // Sign on notification of active alerts or warnings
            string strAuthInfo = _authInfo.Description;

            string strAuthDesc;
            try
            {
                // The description has the form "KIND:text"; "WARNING:Feed delayed" gives KIND
                // "WARNING" and text "Feed delayed". With no colon, for example "OK", IndexOf
                // gives -1, the first Substring returns the whole string and the second throws, so
                // the catch sets both parts to "".
                strAuthDesc = strAuthInfo.Substring(strAuthInfo.IndexOf(':') + 1);
                strAuthInfo = strAuthInfo.Substring(0, strAuthInfo.IndexOf(':'));
            }
            catch { strAuthDesc = ""; strAuthInfo = ""; }


            // A warning text is shown only for a valid session with a non-empty text.
            if (_authInfo.ValidSession && strAuthInfo.ToUpper() == "WARNING" && strAuthDesc != "")
            {
                MessageBox.Show(strAuthDesc, Preferences.AppName,
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

			bool userInfoChanged = false;
			// Values typed in the dialog are held in temporaries and only committed to the agent
			// once a login succeeds.
			bool savePassWD_tmp = PasswdBtwSession;
            string userID_tmp = "";

			// Retries until the server accepts a login; each pass shows the server's text unless
			// its kind is INVALID, then asks for new details.
			while(! _authInfo.ValidSession)
			{
              
				string strAuthNew = _authInfo.Description; //use the INVALID flag for failed login events

                string strAuthDescNew = strAuthNew.Substring(strAuthNew.IndexOf(':') + 1);
                strAuthNew = strAuthNew.Substring(0, strAuthNew.IndexOf(':'));

                if (strAuthNew.ToUpper () != "INVALID" && strAuthDescNew != "")
                {
                    MessageBox.Show("Response from server:\r\n" + strAuthDescNew, Preferences.AppName,
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

				userInfoChanged = false;

				_frmLogin = new FormLogin();
				_frmLogin.UserID = UserID;
				_frmLogin.Password = PassWD;
				_frmLogin.RememberPassword = savePassWD_tmp;
				_frmLogin.Text = "BullSignal Login Error";
				_frmLogin.Message = "Could not log into server. Please check your login details and try again.";
				_frmLogin.IsError = true;

				// Cancelling the dialog gives up the connection altogether through Disconnect,
				// which raises an Offline server-down event.
				if(_frmLogin.ShowDialog() == DialogResult.Cancel)
				{
					Disconnect();
					return;
				}
				
				userInfoChanged = true;

                userID_tmp = _frmLogin.UserID;
				userInfo.UserID = _frmLogin.UserID;
                // The MAC suffix is appended to the typed ID, replacing the plain value set on the
                // line above.
                userInfo.UserID = _frmLogin.UserID + "|" + GetMACAddress();
				userInfo.PassWD = _frmLogin.Password;
				savePassWD_tmp = _frmLogin.RememberPassword;
				try
				{
					_authInfo = _server.Login(userInfo, this);
				}
				catch
				{
					// A Login call that throws during a retry ends the attempt without raising any
					// event.
					return;
				}
			}

			// Only a login that succeeded through the dialog saves new credentials: registry, the
			// open settings form, and the root form's downloader notice.
			if(userInfoChanged)
			{
                // userID_tmp is the typed ID without the MAC suffix; the suffixed userInfo.UserID
                // is used only when the typed ID was empty.
                UserID = userID_tmp.Length > 0 ? userID_tmp : userInfo.UserID;
				PassWD = userInfo.PassWD;
				PasswdBtwSession = savePassWD_tmp;

				SaveSettings();
				if(_formSetting != null && _formSetting.Visible)
				{
					_formSetting.UserID = UserID;
					_formSetting.PassWD = PassWD;
					_formSetting.SavePassWD = PasswdBtwSession;
                    _formSetting.UpdateSateByFormLoginErrorWhenLoginOK();
				}

                notifyDataDownloader();
			}

			_statusText = "Connected to server";
			if(_formSetting != null && _formSetting.Visible)
				_formSetting.StatusMessage = _statusText;

			// The flag is cleared before the event fires, so handlers can make requests at once.
			_isServerDown = false;
			FireServerUp(new ServerUpEventArgs(desc));
		}

        /// <summary>
        /// Calls a public parameterless method named notifyBCDownloader on the root form by
        /// reflection when the form has one; otherwise it does nothing.
        /// </summary>
        private void notifyDataDownloader()
        {
            if (RootForm == null)
                return;

            MethodInfo mi = RootForm.GetType().GetMethod("notifyBCDownloader"); 
            object[] p = new object[] {};
            if(mi != null)
               mi.Invoke(RootForm,p);
        }


		private void onServerDown(CONNECTIONSTATUS status, DISCONNECT_REASON reason, string desc)
		{
			// Clearing the login makes LoggedIn false and AccessDetails empty until the next
			// successful login.
			_authInfo = null;

			_statusText = desc;
			if(_formSetting != null && _formSetting.Visible)
				_formSetting.StatusMessage = _statusText;


			_isServerDown = true;
			// The automatic flag is true only for DISCONNECTED_AUTOMATIC, which is the status
			// Disconnect reports.
			FireServerDown(new ServerDownEventArgs(desc,
					(status == CONNECTIONSTATUS.DISCONNECTED_AUTOMATIC),
										 status, reason));
		}

		
		/// <summary>
		/// Resolves Host and returns the first address as text; if resolution fails it shows a
		/// message box and returns null, and an empty address list also gives null.
		/// </summary>
		private string testDNS()
		{
			try
			{
				IPHostEntry IPH = Dns.GetHostByName(this.Host);
				if(IPH.AddressList.Length != 0)
					return IPH.AddressList[0].ToString();
			}
			catch
			{
				MessageBox.Show("Could not connect to the server. Please check that you are connected\r\nto the Internet and that the server name is correct.", 
					Preferences.AppName, 
					MessageBoxButtons.OK, 
					MessageBoxIcon.Exclamation);
			}

			return null;
		}

		private void ConnectionEventNtf(CONNECTIONSTATUS status, DISCONNECT_REASON reason, string desc)
		{
 
			// Maps each channel status to up or down with a fixed status text; any status not
			// listed here is ignored.
			switch(status)
			{
				case CONNECTIONSTATUS.CONNECTED:
					onServerUp(status, "Connected to server");
					break;

				case CONNECTIONSTATUS.DISCONNECTED_FAILURE:
					onServerDown(status, reason, "Connection lost");
					break;

				case CONNECTIONSTATUS.DISCONNECTED_HEARTBEAT:
					onServerDown(status, reason, "Connection lost - Missing heartbeat packet...");
					break;

				case CONNECTIONSTATUS.DISCONNECTED_INVALID:
					onServerDown(status, reason, "Connection lost - Attempting to reconnect...");
					break;

				case CONNECTIONSTATUS.DISCONNECTED_AUTOMATIC:
					onServerDown(status, reason, "Offline");
					break;
			}
		}

		private void checkConnection()
		{
			// Requests need both a Connect call and a finished login; otherwise
			// NotConnectedException is thrown before any request is built.
			if(_isServerDown || !_connectCalled)
				throw new NotConnectedException();
		}

		/// <summary>
		/// Like the request methods below, any failure while building or sending is wrapped in
		/// RequestFailedException, while NotConnectedException from checkConnection passes through
		/// unwrapped.
		/// </summary>
		public void RequestForTable(string tableName, long currentVersion, Guid requestID)
		{
			checkConnection();

			try
			{
				CydeToTableRequest request = new CydeToTableRequest(_authInfo.SessionID, tableName, currentVersion);
				request.RequestID = requestID;
				_server.Request2(request);
			}
			catch(Exception err)
			{
				throw new RequestFailedException(err);
			}
		}

		public void RequestForInterval(string symbol, Period period, DateTime startDate, DateTime endDate, bool subscribe, Guid requestID)
		{
			checkConnection();

			try
			{
				// The request takes the opposite of subscribe as its last argument.
				IntervalRequest request = new IntervalRequest(_authInfo.SessionID, symbol, period, startDate, endDate, !subscribe);
				request.RequestID = requestID;
				_server.Request2(request);
			}
			catch(Exception err)
			{
				throw new RequestFailedException(err);
			}
		}

		public void CancelRequest(Guid requestID)
		{
			checkConnection();

			try
			{
				// The cancel call runs asynchronously, so only a failure to start it is caught
				// here; errors from the server call itself are not seen.
				CancelRequestDelegate cancel = new CancelRequestDelegate(_server.CancelRequest);
				cancel.BeginInvoke(requestID, null, null);
			}
			catch(Exception err)
			{
				throw new RequestFailedException(err);
			}
		}

		public void RequestForIntradaySnapshot(Guid requestID, bool snapshot_delay)
		{
			checkConnection();

			try
			{
				IIntervalRequest request = new IntervalRequest(_authInfo.SessionID, DateTime.Now);
				// The delay flag picks between the delayed and the plain snapshot interval type.
				request.IntervalType = snapshot_delay ? INTERVALTYPE.SNAPSHOT_DELAY : INTERVALTYPE.SNAPSHOT;
				request.RequestID = requestID;
				_server.Request2(request);
			}
			catch(Exception err)
			{
				throw new RequestFailedException(err);
			}
		}

		public void RequestForAllMarketDate(Guid requestID)
		{
			checkConnection();

			try
			{
				IIntervalRequest request = new IntervalRequest(_authInfo.SessionID, DateTime.MinValue);
				request.RequestID = requestID;
				request.IntervalType = INTERVALTYPE.ALLMARKETDATE;
				_server.Request2(request);
			}
			catch(Exception err)
			{
				throw new RequestFailedException(err);
			}
		}

		public void RequestForAllMarketDateList(Guid requestID)
		{
			checkConnection();

			try
			{
				IIntervalRequest request = new IntervalRequest(_authInfo.SessionID, DateTime.MinValue);
				request.RequestID = requestID;
				request.IntervalType = INTERVALTYPE.ALLMARKETDATELIST;
				_server.Request2(request);
			}
			catch(Exception err)
			{
				throw new RequestFailedException(err);
			}
		}



		public void RequestForCompressedAllMarket(DateTime date, Guid requestID)
		{
			checkConnection();

			try
			{
				IIntervalRequest request = new IntervalRequest(_authInfo.SessionID, date);
				request.RequestID = requestID;
				request.IntervalType = INTERVALTYPE.COMPRESSED_ALLMARKET;
                // The Symbol field carries a fixed marker text for this request type.
                request.Symbol = "encryption";
				_server.Request2(request);
			}
			catch(Exception err)
			{
				throw new RequestFailedException(err);
			}
		}

		public void RequestForSnapshotInquiry(Guid requestID, DateTime localSnapshotTime)
		{
			checkConnection();

			try
			{
				IIntervalRequest request = new IntervalRequest(_authInfo.SessionID, DateTime.MinValue);
				request.RequestID = requestID;
				request.IntervalType = INTERVALTYPE.SNAPSHOT_INQUIRY;
				((IntervalRequest) request).LastDate = localSnapshotTime;
				_server.Request2(request);
			}
			catch(Exception err)
			{
				throw new RequestFailedException(err);
			}
		}

        /// <summary>
        /// Exceptions are used as a branch: a null form throws on Visible and lands in the catch
        /// like a hidden form. On the dispatcher thread the modal dialog runs on a new background
        /// thread so responses keep flowing; on other threads it blocks the caller and has no
        /// owner.
        /// </summary>
        public void MessageHistoryBox(IWin32Window owner)
        {
            try
            {
                if (_formMessageHistory.Visible)
                    return;
                else
                    throw new Exception();
            }
            catch
            {
                if (Thread.CurrentThread == _dispatcherThread)
                {
                    _messageHistoryOwner = owner;
                    new Thread(new ThreadStart(AlertMessageHistoryDialog)) { IsBackground = true }.Start();                    
                }
                else
                {
                    _messageHistoryOwner = null;
                    AlertMessageHistoryDialog();                    
                }
            }
        }


        private void AlertMessageHistoryDialog()
        {
            // Checked again because a dialog may have been opened between the test in
            // MessageHistoryBox and this call.
            if (_formMessageHistory == null || !_formMessageHistory.Visible)
            {
                _formMessageHistory = new FormMessageHistory(this);
                _formMessageHistory.TopMost = true;
                _formMessageHistory.ShowDialog(_messageHistoryOwner);                     
            }
        }


        public bool FormMessageHistoryVisible
        {
            get 
            {
                if (_formMessageHistory == null)
                    return false;

                return _formMessageHistory.Visible;
            }
        }

        /// <summary>
        /// Same throw-and-catch test as MessageHistoryBox; a new settings form is made each time
        /// and ShowDialog blocks until it closes.
        /// </summary>
        public void PropertyBox(bool forcetoConnect)
        {
            try
            {
                if (_formSetting.Visible)
                    return;
                else
                    throw new Exception();
            }
            catch
            {
                _formSetting = new FormSettings(this);
                if (forcetoConnect)
                    _formSetting.ForceToConnect();

                _formSetting.ShowDialog();
            }
        }

        public void PropertyBox()
        {
            PropertyBox(false);
        }

        public bool FormSettingsVisible
        {
            get
            {
                if (_formSetting == null)
                    return false;

                return _formSetting.Visible;
            }
        }

        /// <summary>
        /// Overwrites the history file with an empty list.
        /// </summary>
        public void ClearMessageHistory()
        {
            SortedList filteredList = new SortedList();

            HistoricalMessageList = filteredList;
        }



        /// <summary>
        /// Every get reads the whole file again, and every set rewrites it. Entries are keyed by
        /// receipt time, so the list stays in time order.
        /// </summary>
        public SortedList HistoricalMessageList
        {
            get
            {
                FileStream fs = null;
                SortedList messageList;

                try
                {
                    fs = new
                           FileStream(MSG_HISTORY_FILE,
                                      FileMode.Open);

                    IFormatter fmtr = new BinaryFormatter();
                    messageList = (SortedList)fmtr.Deserialize(fs);
                }
                catch 
                {
                    // A missing file, an unreadable file, or contents that are not a SortedList
                    // all give an empty list.
                    messageList = new SortedList();
                }
                finally
                {
                    try
                    {
                        // fs is null when the open failed, so Close is wrapped to ignore that.
                        fs.Close();
                    }
                    catch { }
                }

                return messageList;
            }

            set
            {
                FileStream fs = null;

                try
                {
                    // FileMode.Create makes a new file or truncates the old one; any failure to
                    // write is ignored, and the old history may then be lost.
                    fs = new FileStream(MSG_HISTORY_FILE,
                        FileMode.Create);

                    IFormatter fmtr = new BinaryFormatter();
                    fmtr.Serialize(fs, value);
                }
                catch 
                {
                }
                finally
                {
                    try 
                    {
                        fs.Close();
                    }
                    catch { }
                }
            }
        }




		/// <summary>
		/// Returns the login's own dictionary, not a copy, or a new empty Hashtable when there is
		/// no login or when reading it throws.
		/// </summary>
		public IDictionary AccessDetails
		{
			get
			{
				try
				{
					if(_authInfo == null)
						return new Hashtable();

					int c = 0;


                    // Reading Count makes a null dictionary throw here, which the catch turns into
                    // an empty table.
                    c = _authInfo.AccessDetails.Count;
	 
					return _authInfo.AccessDetails;
				}
				catch
				{
					return new Hashtable();
				}
			}
		}

        internal static Microsoft.Win32.RegistryKey RegRoot
        {
            get
            {
                // CreateSubKey opens the key, or creates it if it is missing, on every access, so
                // each use gets a new key object.
                return Microsoft.Win32.Registry.CurrentUser.CreateSubKey(Preferences.RegistryPath);
            }
		}

		public static string RegistryUserID()
		{
			try
			{
				return (string)RegRoot.GetValue("UserID", string.Empty);
			}
			catch
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// All string settings share one try, so a single failure resets all six to empty. Integer
		/// values are cast directly, and a value stored as another type fails the cast and becomes
		/// 0 or false. ConnectOnStartup and PasswdBtwSession default to on and UseSocks to off.
		/// </summary>
		internal void LoadSettings()
		{
			try
			{
                UserID = RegistryUserID();
                PassWD = (string) RegRoot.GetValue("PassWD", string.Empty);
				Host = GetHostName();
				SocksHost = (string) RegRoot.GetValue("SocksHost", string.Empty);
				SocksUserID = (string) RegRoot.GetValue("SocksUserID", string.Empty);
                SocksPassword = (string)RegRoot.GetValue("SocksPassword", string.Empty);
            }
			catch
			{
                UserID = string.Empty;
				PassWD = string.Empty;
				Host = string.Empty;
				SocksHost = string.Empty;
				SocksUserID = string.Empty;
                SocksPassword = string.Empty;
			}

			try
			{
				Port = (int) RegRoot.GetValue("Port", DefaultPort);
			}
			catch
			{
				Port = 0;
			}

			try
			{
				SocksPort = (int) RegRoot.GetValue("SocksPort", DefaultSocksPort);
			}
			catch
			{
				SocksPort = 0;
			}
			
			try
			{
				ConnectOnStartup = ((int) RegRoot.GetValue("ConnectOnStartup", 1) > 0);
			}
			catch
			{
				ConnectOnStartup = false;
			}
			
			try
			{
				PasswdBtwSession = ((int) RegRoot.GetValue("PasswdBtwSession", 1) > 0);
			}
			catch
			{
				PasswdBtwSession = false;
			}

			try
			{
				UseSocks = ((int) RegRoot.GetValue("UseSocks", 0) > 0);
			}
			catch
			{
				UseSocks = false;
			}

			try
			{
				// HeartBeat is always set true here, whatever the registry holds.
				HeartBeat = true;
			}
			catch
			{
				HeartBeat = false;
			}

			// A password is kept in memory only when it is meant to last between sessions.
			if(!PasswdBtwSession)
				PassWD = string.Empty;
		}

        /// <summary>
        /// On first use the marker value is absent, so Host is overwritten once with DefaultHost
        /// and the marker is set; later calls return the stored Host, or DefaultHost on any
        /// registry failure.
        /// </summary>
        private string GetHostName()
        {
            try
            {
                if ((string)RegRoot.GetValue("FirstSetDotNet2HostName", "") == "")
                {
                    RegRoot.SetValue("Host", DefaultHost);
                    RegRoot.SetValue("FirstSetDotNet2HostName", "Done");
                }

                return (string)RegRoot.GetValue("Host", DefaultHost);
            }
            catch
            {
                return DefaultHost;
            }
        }

        	/// <summary>
        	/// Flags are written as 1 or 0 to match the integer casts in LoadSettings; the password
        	/// is blanked unless it is remembered, and any registry failure is ignored.
        	/// </summary>
        	internal void SaveSettings()
		{
			try
			{
				RegRoot.SetValue("UserID", UserID);
				RegRoot.SetValue("PassWD", PasswdBtwSession ? PassWD : string.Empty);
				RegRoot.SetValue("Host", Host);
				RegRoot.SetValue("Port", Port);

                RegRoot.SetValue("ConnectOnStartup", ConnectOnStartup ? 1 : 0);
                RegRoot.SetValue("PasswdBtwSession", PasswdBtwSession ? 1 : 0);
                RegRoot.SetValue("UseSocks", UseSocks ? 1 : 0);
                RegRoot.SetValue("SocksUserID", SocksUserID);
                RegRoot.SetValue("SocksPassword", SocksPassword);
                RegRoot.SetValue("SocksHost", SocksHost);
                RegRoot.SetValue("SocksPort", SocksPort);
                RegRoot.SetValue("HeartBeat", HeartBeat ? 1 : 0);
			}
			catch
			{
			}
		}


		/// <summary>
		/// Used when the registry has no Host, Port or SocksPort value.
		/// </summary>
		public static string DefaultHost = "data.marketfeed.example";
        public static int DefaultPort = 20000;
		public static int DefaultSocksPort = 1080;

		public string Host
		{
			get
			{
				return _host;
			}
			set
			{
				_host = value;
			}
		}

		public  int  Port
		{
			get
			{
				return _port;
			}
			set
			{
				_port = value;
			}
		}	

		public string UserID
		{
			get
			{
				return _userID;
			}
			set
			{
				_userID = value;
			}
		}

		public string PassWD
		{
			get
			{
				return _passWD;
			}
			set
			{
				_passWD = value;
			}
		}

		public bool ConnectOnStartup
		{
			get
			{
				return _connectOnStartup;
			}
			set
			{
				_connectOnStartup = value;
			}
		}

		public bool PasswdBtwSession
		{
			get
			{
				return _passwdBtwSession;
			}
			set
			{
				_passwdBtwSession = value;
			}
		}

		public bool UseSocks
		{
			get
			{
				return _useSocks;
			}
			set
			{
				_useSocks = value;
			}
		}

		public string SocksHost
		{
			get
			{
				return _socksHost;
			}
			set
			{
				_socksHost = value;
			}
		}

		public int  SocksPort
		{
			get
			{
				return _socksPort;
			}
			set
			{
				_socksPort = value;
			}
		}	

		public string SocksUserID
		{
			get
			{
				return _socksUserID;
			}
			set
			{
				_socksUserID = value;
			}
		}

		public string SocksPassword
		{
			get
			{
				return _socksPassword;
			}
			set
			{
				_socksPassword = value;
			}
		}

		public bool HeartBeat
		{
			get
			{
				return _heartBeat;
			}
			set
			{
				_heartBeat = value;
			}
		}

		public delegate void Request2Delegate(IRequest request);
		public delegate void CancelRequestDelegate(Guid requestID);

		/// <summary>
		/// Synchronized because OnData enqueues on remoting threads while the dispatcher thread
		/// dequeues.
		/// </summary>
		private Queue _responsesQueue = Queue.Synchronized(new Queue());
		/// <summary>
		/// Set by OnData to wake the dispatcher; the dispatcher's 5000 ms timeout also re-checks
		/// the queue without a signal.
		/// </summary>
		private AutoResetEvent _autoEvent = new AutoResetEvent(false);
		private Thread _dispatcherThread = null;

		/// <summary>
		/// Starts the dispatcher thread on the first response, then queues the response and
		/// signals; enqueue failures are logged and rethrown to the caller.
		/// </summary>
		public override void OnData(IResponse response)
		{
			try
			{
				if(_dispatcherThread == null)
				{
					_dispatcherThread = new Thread(new ThreadStart(DispatcherThread));
					_dispatcherThread.IsBackground = true;
					_dispatcherThread.Start();
				}

				_responsesQueue.Enqueue(response);
				_autoEvent.Set();
			}
			catch(Exception e)
			{
				Console.WriteLine("AGENTERROR: {0}{1}", e.StackTrace, e.Message);

				throw;
			}
		}

		/// <summary>
		/// Limits the types a compressed all-market response can deserialize to the three listed,
		/// matched by full type name and simple assembly name. Any other type throws
		/// SerializationException, which the dispatcher logs.
		/// </summary>
		private sealed class MarketResponseBinder : SerializationBinder
		{
			private static readonly Type[] _allowed = new Type[] { typeof(MarketIntervalCollection), typeof(ArrayList), typeof(SymbolInterval) };
			public override Type BindToType(string assemblyName, string typeName)
			{
				string asmName = new AssemblyName(assemblyName).Name;
				foreach (Type t in _allowed)
				{
					if (t.FullName == typeName && t.Assembly.GetName().Name == asmName)
					{
						return t;
					}
				}
				throw new SerializationException("Type not permitted in a market response: " + typeName);
			}
		}

		/// <summary>
		/// Drains the queue, handles each response by its type, then waits for a signal or 5000 ms.
		/// An exception skips the rest of the current pass, and the items still queued are handled
		/// on the next pass.
		/// </summary>
		private void DispatcherThread()
		{
			try
			{
				while(true)
				{
					try
					{
						while(_responsesQueue.Count > 0)
						{
							IResponse response = (IResponse) _responsesQueue.Dequeue();

							if(response is IMessageResponse)
							{
								IMessageResponse mesgResponse = (IMessageResponse) response;
                                
                                // Each message rewrites the whole history file through the
                                // property's get and set.
                                SortedList filteredList = HistoricalMessageList;
                                // SortedList.Add rejects a key already present; a second message
                                // with the same DateTime.Now key throws here and is logged, so it
                                // is neither stored nor raised.
                                filteredList.Add(DateTime.Now, mesgResponse.MessageInfo.Message);

                                HistoricalMessageList = filteredList;

                                try
                                {
                                    if (_formMessageHistory.Visible)
                                        _formMessageHistory.AddMessage(mesgResponse.MessageInfo.Message);
                                }
                                catch { }

                                FireServerMessage(new ServerMessageEventArgs(mesgResponse.MessageInfo.Message,
                                    mesgResponse.MessageInfo.StatusCode));
							}

							else if(response is IErrorResponse)
							{
								IErrorResponse errorResp = (IErrorResponse) response;

								FireError(new BelbeNix.Server.AgentProtocol.ErrorEventArgs(errorResp.ResponseToRequestID, 
                                    errorResp.ErrorInfo.Description,
                                    errorResp.ErrorInfo.ErrorCode));
							}
							else
							{
								// The checks below are separate ifs, so a response type not listed
								// raises no event.
								if(response is IntervalResponse)
								{
                                    IntervalResponse ir = (IntervalResponse) response;
                                    INTERVALTYPE respondintervaltype = ir.ResponseToIntervalType;
                                    if (respondintervaltype == INTERVALTYPE.COMPRESSED_ALLMARKET)
                                    {
                                        // For compressed all-market data, DataObj must be a byte
                                        // array; it is decompressed and then deserialized through
                                        // MarketResponseBinder.
                                        Stream deczStream = CDStream.Decompress(new MemoryStream((byte[])(ir.DataObj)));
                                        MarketIntervalCollection marketIntervalCol = (MarketIntervalCollection)new
                                            BinaryFormatter() { Binder = new MarketResponseBinder() }.Deserialize(deczStream);
                                        deczStream.Close();
                                        FireNewData(new NewDataEventArgs(response.ResponseToRequestID, marketIntervalCol));
                                    }
                                    else
                                    FireNewData(new NewDataEventArgs(response.ResponseToRequestID, response.DataObj));
								}

								if(response is CydeToTableResponse)
								{
									CydeToTableResponse bstResponse = (CydeToTableResponse) response;

									TableInfo table = new TableInfo();
									table.DataVersion = bstResponse.DataVersion;
									// The table is cast straight from DataObj and paired with its
									// data version.
									table.Table = (DataTable)bstResponse.DataObj;

									FireNewData(new NewDataEventArgs(response.ResponseToRequestID, table));
								}

                                if (response is SignalEResponse)
                                {
                                    SignalEResponse sigRes = (SignalEResponse)response;
                                    SIGNALETYPE signalerespondtype = sigRes.ResponseToSignalEType;
                                    if (signalerespondtype == SIGNALETYPE.MYSIGNALE_LIST)
                                    {
                                        // Signal lists come compressed like the all-market data
                                        // and are read back as an IList through ItemBinder; other
                                        // signal types pass DataObj through unchanged.
                                        Stream deczStream = CDStream.Decompress(new MemoryStream((byte[])(sigRes.DataObj)));
                                        IList sInsList = (IList)new
                                            BinaryFormatter() { Binder = new BelbeNix.Collections.ItemBinder() }.Deserialize(deczStream);
                                        
                                        deczStream.Close();
                                        FireNewData(new NewDataEventArgs(response.ResponseToRequestID, sInsList));
                                    }
                                    else
                                        FireNewData(new NewDataEventArgs(response.ResponseToRequestID, response.DataObj));
                                }
                                 

							}
						}
					}
					catch(Exception e)
					{
						Console.WriteLine("DispatcherThread: {0}{1}", e.StackTrace, e.Message);
					}

					// The false argument means no synchronization context is exited during the
					// wait.
					_autoEvent.WaitOne(5000, false);
				}
			}
			catch(Exception e)
			{
				Console.WriteLine("DispatcherThread: {0}{1}", e.StackTrace, e.Message);
			}
		}

		private string GetUserAgentString(string callerString, StringDictionary extraTags)
		{
			
			AssemblyName name = AssemblyName.GetAssemblyName(Assembly.GetExecutingAssembly().Location);
			string retVal = USER_AGENTSTRING;

			retVal = retVal.Replace("%VERSION%", name.Version.ToString());
			retVal = retVal.Replace("%CALLERSTRING%", callerString);
			retVal = retVal.Replace("%OSVERSION%", 
						string.Format("{0} {1}", OS.GetOSVersion(), OS.GetServicePack()));

			if(extraTags != null)
			{
				foreach(string key in extraTags.Keys)
				{
					retVal += " " + key + "<" + extraTags[key] + ">";
				}
			}

			return retVal;
		}
	}
}
