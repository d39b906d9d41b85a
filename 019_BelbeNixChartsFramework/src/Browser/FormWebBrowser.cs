/*
 * Hosts a WinForms WebBrowser inside the MDI frame to show either a configured web report or a
 * given address. LoadServicePage connects the data agent if needed. For a named service, Navigate
 * looks up its address in a statically cached config XML and fills in placeholders for user id,
 * password, background colour and symbol. Otherwise NavigateURL adds login parameters for a few
 * known hosts. Setting Symbols or Security reloads the page, and ItemClick and CanSeeItem answer
 * the frame's menu commands. The window title follows the loaded page's title, and FormatTabName
 * reads it back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Collections;

using DevComponents.DotNetBar;
using BelbeNix.BullCharts.Common;
using BelbeNix.Agent;
using BelbeNix.BullSignal;
using RemotingAgent = BelbeNix.BullSignal.RemotingAgent;
using BelbeNix.ChartsFramework.Data;
using AxSHDocVw;
using SHDocVw;
using System.Runtime.InteropServices;

namespace BelbeNix.ChartsFramework.Browser
{
	public partial class FormWebBrowser :  Form, IFormChild
	{
		private System.Windows.Forms.WebBrowser webBrowser;
		private SecurityList _securities;
		private string _csvHref;
		private string _tabName;
		private bool ResizeHack=false;
		/// <summary>
		/// Only read by SetItemEnabled to query command status; any failure there is treated as
		/// disabled.
		/// </summary>
		private AxSHDocVw.AxWebBrowser _axWebBrowser;
		public int ImageIndex = -1;
		/// <summary>
		/// Appended to service addresses that contain "symbols=", so the setter's value goes
		/// straight into the query string.
		/// </summary>
		public string _symbols = "";
		private AppRoot _appRoot;
		private Security _security;
		/// <summary>
		/// Set only by the three-argument constructor, false otherwise; it gates the Security
		/// setter and is what HasSymbol reports.
		/// </summary>
		private readonly bool _symbolRequired;
		private string _serviceName = string.Empty;
		private string _url;
		private string _statusText;
	    private EventHandler _titleBarClicked;
		private const string LOADING_TEXT = "Loading...";
		private const string BELBENIXHOMEPAGE_URL = "http://www.vendorhome.example/";
		/// <summary>
		/// Default location of the service config XML, used when no WebConfigPath setting exists.
		/// </summary>
		private const string WEBSERVICEINFO_URL = "http://www.quoteportal.example/remote/service_info_xml.asp?ver=1.0&src=BullCharts";
		/// <summary>
		/// Shared by every instance and loaded once, on first use, by ServiceInfoXml.
		/// </summary>
		private static XmlDocument _serviceInfoXml = null;
		System.Collections.ArrayList urlsVisited = new System.Collections.ArrayList();
		int currentUrlIndex = -1; 

		/// <summary>
		/// Per-window identity, new on each construction, replaceable through the Guid property.
		/// </summary>
		Guid _guid = Guid.NewGuid();
		bool _allChartSync = true;
		WindowStateInfo _oldWindowStateInfo = WindowStateInfo.Empty;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;


		public FormWebBrowser()
		{
			InitializeComponent();		
		}

		/// <summary>
		/// Does not navigate; the page loads only when LoadServicePage runs, for example through
		/// the Symbols setter.
		/// </summary>
		public FormWebBrowser(AppRoot appRoot, string serviceName, bool symbolRequired)
		{
			this._appRoot = appRoot; 
			InitializeComponent();
			// Handlers are attached after InitializeComponent because that is where webBrowser is
			// created.
			this.webBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(webBrowser_DocumentCompleted);
			this.webBrowser.NewWindow += new System.ComponentModel.CancelEventHandler(webBrowser_NewWindow);
			this._symbolRequired = symbolRequired;
			this.Text = LOADING_TEXT;
			ServiceName=serviceName;
		}
		/// <summary>
		/// Opens a fresh, empty FormWebBrowser in the MDI frame with ResizeHack set; the requested
		/// address is not loaded into it here.
		/// </summary>
		private void axBrowser_NewWindow3(ref object ppDisp, ref bool Cancel, uint dwFlags, string bstrUrlContext, string bstrUrl) {
			
			FormWebBrowser form = new FormWebBrowser(this._appRoot);
			form.ResizeHack=true;
			this._appRoot.FormMDI.AddWindow(form);
		
		}

		
		/// <summary>
		/// Leaves ServiceName at its empty-string default and _symbolRequired false, so HasSymbol
		/// is false for this window.
		/// </summary>
		public FormWebBrowser(AppRoot appRoot)
		{
			this._appRoot = appRoot; 
			InitializeComponent();
			this.webBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(webBrowser_DocumentCompleted);
			this.webBrowser.NewWindow += new System.ComponentModel.CancelEventHandler(webBrowser_NewWindow);
			this.Text = LOADING_TEXT;
		}

		// Once the page has loaded, the window takes the page's title in place of the loading text.
		private void webBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
		{
			// An empty title leaves the current text, such as the loading text, in place.
			if (webBrowser.DocumentTitle.Length > 0)
				this.Text = webBrowser.DocumentTitle;
		}

		private void webBrowser_NewWindow(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Cancelling means pages cannot open separate browser windows; such requests simply do
			// nothing.
			e.Cancel = true;
		}

		/// <summary>
		/// Loads a specific page into the webbrowser
		/// </summary>
		/// <param name="url"></param>
		public FormWebBrowser(string url)
		{
			InitializeComponent();
			try
			{
				// Any exception from Navigate is caught and discarded, so the form still opens;
				// this constructor sets no app root and attaches no handlers.
				webBrowser.Navigate(url);	
			}
			catch(Exception ex)
			{
				ex.ToString();
			}
		}	

		public string Symbols
		{
			get
			{
				return _symbols;
			}
			set
			{
				_symbols =value;
				// Reloads at once whether or not the window is visible, unlike the Security
				// setter.
				LoadServicePage();				
			}
		}
		private static XmlDocument ServiceInfoXml
		{
			get
			{
				// Double-checked: the null test is repeated inside the lock, so only one thread
				// loads the file, and later calls skip the lock entirely.
				if (_serviceInfoXml == null)
				{
					lock (typeof(FormBrowser))
					{
						if (_serviceInfoXml == null)
						{
							string path = WebConfigPath;
							XmlDocument temp = new XmlDocument();
							// With no resolver and DTDs ignored, external references in the config
							// file are neither fetched nor processed.
							temp.XmlResolver = null;
							XmlReaderSettings settings = new XmlReaderSettings();
							settings.DtdProcessing = DtdProcessing.Ignore;
							using (XmlReader reader = XmlReader.Create(path, settings))
							{
								temp.Load(reader);
							}
							// Published only after Load succeeds, so a failed load throws, leaves
							// the cache null and is retried on the next call.
							_serviceInfoXml = temp;
						}
					}
				}
				return _serviceInfoXml;
			}
		}
		/// <summary>
		/// Gets the path to the service_info.xml file
		/// </summary>
		public static string WebConfigPath
		{
			get
			{
				// Reads the "WebConfigPath" setting and falls back to the default URL, so the path
				// may be a web address or a file.
				return Registry.GetSetting("WebConfigPath", DefaultWebConfigPath, true);
			}
		}

		/// <summary>
		/// Gets the default path to the service_info.xml file
		/// </summary>
		public static string DefaultWebConfigPath
		{
			get
			{
				return WEBSERVICEINFO_URL;
			}
		}
		
		public void LoadServicePage()
		{
			// Connects first when not logged in, because both branches below need the agent's
			// UserID and PassWD.
			DataAgent dataAgent = RemotingAgent.DataAgent;			
			if (!dataAgent.LoggedIn)
			{
				dataAgent.Connect();
			}
			if (ServiceName ==null)
			{
				if(_url!=null)
					NavigateURL(_url, dataAgent.UserID, dataAgent.PassWD); //as Url was passed to this window
			}
			else
			{
				Navigate(ServiceName, dataAgent.UserID, dataAgent.PassWD, Security);
				return;
			}	
		}
		
		
		/// <summary>
		/// Returns the URL of the service with the specified service id.
		/// </summary>
		/// <param name="serviceID"></param>
		/// <returns></returns>
		private string GetServiceUrl(string serviceID)
		{
			XmlDocument doc = ServiceInfoXml;
			// select one of the servers to use
			string serverUrl; 
			XmlNodeList serversElementNodes = doc.DocumentElement.SelectNodes("./servers/server");
			if (serversElementNodes.Count == 0)
				throw new ApplicationException("No servers were found in web component config file.");
			// Picks a server pseudo-randomly from the current tick count; with 3 servers and Ticks
			// = 1000, 1000 % 3 = 1 selects the second server. Ticks are non-negative, so the index
			// stays in range.
			int serverIndex = (int) (DateTime.Now.Ticks % serversElementNodes.Count);
			serverUrl = serversElementNodes[serverIndex].InnerText;
			
			//first handle specials for BullCharts 
			//RULE: BullCharts website services are on watchlist server
			if (serviceID.Equals("NewsDiary"))
				serverUrl = "http://watchlist.tradeview.example/";

			// get the service element
			XmlNode url = 
				doc.DocumentElement.SelectSingleNode("./services/service[@id='"+serviceID+"']/@url");
			if (url == null)
				throw new ApplicationException("The service " + serviceID + " could not be found in the config file.");
			// The url attribute is joined to the server text with no separator; for example, a
			// server ending in "/" plus "report.asp?id=%USERID%" gives the full address.
			serverUrl += url.Value;
            return serverUrl;
        }
		
		private void Navigate(string serviceName, string uid, string pwd, Security symbol)
		{
			//make valid url, or fail
			string url; 
			try 
			{ 
				url = GetServiceUrl(serviceName); 
			} 
			catch (Exception ex) 
			{ 
				// On any lookup failure the title shows the error and no navigation happens.
				Text = "Could not load report";
				MessageBox.Show("The web report \"" + serviceName + "\" could not be loaded.\r\nPlease ensure that you are connected to the Internet, or try\r\nrestarting " + Preferences.AppName + ". If problems persist, contact CydeTo.\r\n\r\nDetails:\r\n" + ex.Message,
					Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return; 
			}
			/*For the case where the service is on a server that does not support the locally encrypted (md5) password, send the plain password instead*/
			if (Registry.GetSetting("DontEncryptPW", false)) {
				// Must run before the password substitutions below, so that the rewritten
				// "pw=%PASSWORD%" then receives the plain URL-encoded password.
				url = url.Replace("pwx=", "pw=");
			}

			//body elements
			if (url.IndexOf("%BGCOL%")>=0) {		
				// Hex of the system control colour; R=G=B=240 gives "F0F0F0".
				string bgcol = System.String.Format("{0:X2}{1:X2}{2:X2}", SystemColors.Control.R,SystemColors.Control.G, SystemColors.Control.B);
				url = url.Replace("%BGCOL%", UrlEncode(bgcol));
			}
			url = url.Replace("%USERID%", UrlEncode(uid));
			url = url.Replace("pw=%PASSWORD%", "pw=" + UrlEncode(pwd));
			if (url.IndexOf("pwx=%PASSWORD%")>0) {		
				url = url.Replace("pwx=%PASSWORD%", "pwx="+PasswordEncode(pwd));
			}

			if(symbol != null)
			{
				url = url.Replace("%SYMBOL%", UrlEncode(symbol.Symbol));
				// Writes the field directly rather than through the Security setter, so no second
				// reload is triggered.
				_security = new GenericSecurity(symbol.Symbol);
			}
			else	//no symbol, but we need to take the symbol out
				url = url.Replace("%SYMBOL%", "");
			// The Symbols text is appended to the very end, so a config address must place its
			// "symbols=" parameter last.
			if(url.IndexOf("symbols=") > -1)
				url += Symbols; 
			NavigateURL(url);
		}

		private string UrlEncode(string value){
			return System.Web.HttpUtility.UrlEncode(value);

		}
		private string PasswordEncode(string password){
			// Upper-cases the password, takes the sum from Activation.GetMd5Sum, upper-cases that
			// and URL-encodes it.
			return UrlEncode(Activation.GetMd5Sum(password.ToUpper()).ToUpper());
		}


		public void NavigateURL(string url, string uid, string pwd)
		{	
			// Matching uses a lower-cased copy, so the host check is case-insensitive while the
			// original casing is kept in the result.
			string tmp = url.ToLower();
			string newUrl = url;
			if ( tmp.IndexOf("quoteportal.example") > 0 ||  tmp.IndexOf("tradeview.example") > 0 || tmp.IndexOf("vendorhome.example") > 0 ){
				//MasterDone V2 uses "id" to authenticate
				if (tmp.IndexOf("&id=") == -1 && tmp.IndexOf("?id=") == -1) {
					//First parameter. 
					if (tmp.IndexOf("?") == -1) {
						// With no query yet, "…/page" becomes "…/page?id=USER&pwx=HASH"; addresses
						// that already carry an id parameter are left unchanged.
						newUrl = url + "?id=" + UrlEncode(uid) + "&pwx=" + PasswordEncode(pwd);
					//subsequent parameter
					}else{
						newUrl = url + "&id=" + UrlEncode(uid) + "&pwx=" + PasswordEncode(pwd);
					}
				}				
			}			
			NavigateURL(newUrl);
		}
		public bool IsPrinterEnabled()
		{
			// Always false, so the print, preview and page-setup cases in ItemClick do nothing.
			return false;
		}
		
		public void NavigateURL(string url)
		{
			this.webBrowser.Navigate(url);
		}

		public void PromptChangeSymbol()
		{
			using (SymbolDialog frm = new SymbolDialog())
			{
				frm.Text = "Change Symbol";
				if (frm.ShowDialog(this) == DialogResult.OK)
				{
					_appRoot.FormMDI.SymbolBarSecurity = frm.Security;
					// Goes through the Security setter, which reloads only for symbol-bound,
					// visible windows.
					this.Security = frm.Security;				
				}
			}
		}

	

		public void DatabaseUpdated()
		{
			//no need
		}

		public object Serialize()
		{
			// Nothing is saved for this window.
			return null;
		}

		public Security Security
		{
			get
			{
				return _security;
			}
			set
			{
				// Windows that do not need a symbol ignore the value entirely; hidden ones store
				// it but defer the reload.
				if(_symbolRequired && (_security != value))
				{
					_security = value;
					//update only if visible
					if(this.Visible)
					{
						LoadServicePage();
					}
				}
			}
		}

		public string StatusText
		{
			get
			{
				return _statusText;
			}
			set
			{
				_statusText = value;
				// The field is stored first so the frame reads the new text when notified.
				_appRoot.FormMDI.StatusTextChanged();
			}
		}
		
	
		public string TabName
		{
			get
			{
				// Default templates use $report and $symbol, which FormatTabName expands.
				if (_tabName!=null)return _tabName;
				if (!this.HasSymbol)
					return "$report";
				else
					return "$symbol - $report";
			}
			set
			{
				this._tabName=value;
			}
		}

		public string TabNameFormatters
		{
			get
			{
				if (HasSymbol)
					return "$report\tReport title\r\n$symbol\tCurrent symbol (if any)\r\n$company\tCompany name (if any)";
				else
					return "$report\tReport title";
			}
		}

		public string FormatTabName(string tabName)
		{
			if (HasSymbol)
			{
				// The title is split on " - "; "Profile - ABC - ABC Ltd" gives report "Profile"
				// and company "ABC Ltd". The symbol itself comes from Security, not the title.
				string[] name = this.Text.Replace(" - ", "\t").Split('\t');
				string reportName = name[0];
				string symbol = Security == null ? "" : Security.Symbol;
				string company = name.Length >= 3 ? name[2] : "";
				// A title that is still loading or empty is shown as "Report".
				if (((reportName == null) || (reportName == LOADING_TEXT)) || (reportName.Length == 0))
				{
					reportName = "Report";
				}
				return tabName.Replace("$report", reportName).Replace("$company", company).Replace("$symbol", symbol);
			}
			else
				return tabName.Replace("$report", this.Text);
		}

		public void ServerUp() 
		{
		}

		public void ServerDown() {}
		public bool HasSymbol
		{
			get
			{
				return _symbolRequired;
			}
		}
		public string ServiceName
		{
			get
			{
				return _serviceName;
			}
			set
			{
				_serviceName = value;
			}
		}

		public System.Drawing.Printing.PrintDocument PrintDocument
		{
			get
			{
				return null;
			}
		}
		public bool IsDirty { get { return false; } }

		public bool CanSave { get { return true; } }

		public DialogResult PromptSaveForClose(bool ask)
		{
			return DialogResult.OK;
		}

		public void SuppressPromptSave()
		{
			
		}

		public Guid Guid
		{
			get
			{
				return this._guid;
			}
			set
			{
				this._guid = value;
			}
		}

		public WindowStateInfo OldWindowStateInfo
		{
			get
			{
				return this._oldWindowStateInfo;
			}
			set
			{
				this._oldWindowStateInfo = value;
			}
		}

		public bool AllChartSync
		{
			get
			{
				return this._allChartSync;
			}
			set
			{
				this._allChartSync = value;
			}
		}
		public bool ShowProgressBar
		{
			get
			{
				return false;
			}
		}
		public EventHandler TitleBarClicked
		{
			get
			{
				return this._titleBarClicked;
			}
			set
			{
				this._titleBarClicked = value;
			}
		}

		public void ItemClick(string itemName, object item)
		{
			// The wait cursor is restored in finally, even on the early return.
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				switch (itemName)
				{
					case "FormCut":
						webBrowser.Document.ExecCommand("Cut", false, null);
						break;
					case "GlobalCopy":
					case "FormCopy":
						webBrowser.Document.ExecCommand("Copy", false, null);
						break;
					case "FormPaste":
						webBrowser.Document.ExecCommand("Paste", false, null);
						break;
					case "Delete":
						webBrowser.Document.ExecCommand("Delete", false, null);
						break;
					case "FormSelectAll":
						webBrowser.Document.ExecCommand("SelectAll", false, null);
						break;
					case "FormPrint":
						if(!IsPrinterEnabled())
							break;
						webBrowser.ShowPrintDialog();
						break;
					case "FormPrintPreview":
						if(!IsPrinterEnabled())
							break;
						webBrowser.ShowPrintPreviewDialog();
						break;
					case "FormPageSetup":
						if(!IsPrinterEnabled())
							break;
						webBrowser.ShowPageSetupDialog();
						break;
					case "FormChangeSymbol":
						this.PromptChangeSymbol();
						break;
					case "FormSaveAsCSV":
						// With no CSV link, the menu item is hidden instead of navigating.
						if (_csvHref == null) _appRoot.FormMDI.SetItemVisible("FormSaveAsCSV", false);
						else NavigateURL(_csvHref);
						break;
					case "FormCreateAsWatchList":
						WatchListGroup.CreateAsWatchList(_securities, this.Text, this._appRoot);
						break;
					case "FormCopySymbols":
						Misc.CopySecuritiesToClipboard(_securities);
						break;
					case "BrowserBack":
						webBrowser.GoBack();
						break;
					case "BrowserForward":
						webBrowser.GoForward();
						break;
					case "BrowserStop":
						webBrowser.Stop();
						break;
					case "BrowserRefresh":
						webBrowser.Refresh(WebBrowserRefreshOption.Completely);
						break;	
				}
			}
			catch (COMException)
			{ 
				// A COM failure from the document ends the command silently.
				return;
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		public bool CanSeeItem(string itemName, object item)
		{
			// Drops "Context" and anything after it; "FormCopyContext" becomes "FormCopy".
			if (itemName.IndexOf("Context") > -1) itemName = itemName.Substring(0, itemName.IndexOf("Context"));
			if ( (itemName.IndexOf("buttonItem") > -1) && (item is ButtonItem) )
				itemName = ((ButtonItem)item).GlobalName;
			// Every Browser* command, such as back, forward, stop and refresh, is visible.
			if (itemName.StartsWith("Browser")) return true;
			switch (itemName)
			{
				case "FormPrint":
				case "FormPrintPreview":
				case "FormPageSetup":
				case "FormChangeSymbol":
				case "FormCut":
				case "FormCopy":
				case "FormPaste":
				case "GlobalDelete":
				case "FormSelectAll":
				case "FormSaveAsCSV":
				case "FormExport":
				case "FormCreateAsWatchList":
				case "FormCopySymbols":
					return true;
			}
			return false;
		}

		public void UpdateButtonStates()
		{
		}

		private void SetItemEnabled(string name, SHDocVw.OLECMDID cmdID)
		{
			try 
			{
				// Queries the command's status flags and checks the OLECMDF_ENABLED bit; any
				// exception, including a null control, disables the item.
				SHDocVw.OLECMDF flags = _axWebBrowser.QueryStatusWB(cmdID);
				int flag = (int) (SHDocVw.OLECMDF.OLECMDF_ENABLED);
				bool enabled = ((int)flags & flag) == flag;
				SetItemEnabled(name, enabled);
			} 
			catch 
			{
				SetItemEnabled(name, false); 
			}
		}

		private void SetItemEnabled(string name, bool enabled)
		{
			_appRoot.FormMDI.SetItemEnabled(name, enabled);
		}

		private void SetItemVisible(string name, bool visible)
		{
			_appRoot.FormMDI.SetItemVisible(name, visible);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.webBrowser = new System.Windows.Forms.WebBrowser();
			this.SuspendLayout();
			// 
			// webBrowser
			// 
			this.webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
			this.webBrowser.Location = new System.Drawing.Point(0, 0);
			this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
			this.webBrowser.Name = "webBrowser";
			this.webBrowser.Size = new System.Drawing.Size(284, 261);
			this.webBrowser.TabIndex = 0;
			// 
			// FormWebBrowser
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(284, 261);
			this.Controls.Add(this.webBrowser);
			this.Name = "FormBrowser2";
			this.Text = "FormBrowser2";
			this.ResumeLayout(false);

		}

		#endregion

	}
}
