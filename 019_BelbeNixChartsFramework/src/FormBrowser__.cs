/*
 * Hosts a web page inside an MDI child window by creating the WebBrowser ActiveX control at load
 * time and registering this form as its MSHTML UI handler. The page to show comes from one of two
 * places. It can be a named service, whose URL template is read from an XML config and filled in
 * with the user id, password, symbol and colours. Otherwise it is a stored URL. Browser events
 * feed shared form state: the visited-URL list, the CSV export link and the symbols found on the
 * page. That state drives the MDI toolbar through UpdateButtonStates. Keystrokes and right-clicks
 * are routed through the IDocHostUIHandler methods, and PDF links are downloaded and opened
 * outside the browser.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Web;
using System.IO;
using System.Web.Security;
using AxSHDocVw;
using DevComponents.DotNetBar;
using System.Security.Permissions;
using System.Net;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using SHDocVw;
using BelbeNix.Agent;
using MsHtmlCustomization;
using _IDocHostUIHandler = MsHtmlCustomization.IDocHostUIHandler;
using mshtml;
using System.Xml;
using BelbeNix.BullCharts.Common;
using Activation = BelbeNix.ChartsFramework.Activation;
using BelbeNix.Common;
using Image = System.Drawing.Image;
using Microsoft.Web.WebView2.Core;

namespace BelbeNix.ChartsFramework
{
    /// <summary>
    /// Implements IFormChild so the MDI frame can drive it, and IDocHostUIHandler so MSHTML asks
    /// this form before showing context menus and handling accelerator keys.
    /// </summary>
    public class FormBrowser__ : Form, IFormChild, _IDocHostUIHandler
    {
        /// <summary>
        /// Restores a saved page. The chained constructor sets the service name and symbol flag
        /// first, because the Security setter only stores a value when a symbol is required.
        /// </summary>
        public FormBrowser__(AppRoot appRoot, PageInfo pageInfo) : this(appRoot, pageInfo.ServiceName, pageInfo.SymbolRequired)
        {
            if (pageInfo.Symbol != null)
            {
                // The form is not shown yet, so the Security setter stores the symbol without
                // loading a page.
                this.Security = new Data.GenericSecurity(pageInfo.Symbol);
            }
            this._url = pageInfo.Url;
            this.TitleName = pageInfo.Title;
            // An ImageIndex of -1 means no icon. A failed icon lookup is ignored and keeps the
            // resource icon.
            if (pageInfo.ImageIndex != -1)
            {
                try
                {
                    this.ImageIndex = pageInfo.ImageIndex;
                    this.Icon = appRoot.FormMDI.GetIcon(pageInfo.ImageIndex);
                }
                catch { }
            }
        }

        public string URL
        {
            get { return this._url; }
        }

        /// <summary>
        /// Index into the MDI icon list. -1 means none, and it is copied into PageInfo on save.
        /// </summary>
        public int ImageIndex = -1;
        /// <summary>
        /// Comma-separated symbol list appended to service URLs that contain "symbols=". Navigate
        /// trims it to at most 300 entries.
        /// </summary>
        public string Symbols = "";
        public string TitleName = "";
        /// <summary>
        /// Extra text appended as-is to every service URL built by Navigate.
        /// </summary>
        public string param1 = "";

        private bool _symbolRequired = true;
        private string _serviceName = string.Empty;
        /// <summary>
        /// Securities collected from &lt;symbol&gt; tags in the current document. It is cleared on
        /// each navigation and on each DocumentComplete.
        /// </summary>
        private SecurityList _securities; // probably shouldn't be here.
        /// <summary>
        /// href of the page's &lt;exportCsv&gt; element, or null when the page offers no CSV
        /// export. It decides whether the Save As CSV and Export items are visible.
        /// </summary>
        private string _csvHref;
        private string _tabName;

        //we may take or may abandon the resize hack... this was when we tried to bypass the rare document rendering bug
        private bool ResizeHack; // true if anyone spawned us as a new window, using the NewWindow2 event.
        /// <summary>
        /// URLs seen in NavigateComplete2, without duplicates. currentUrlIndex points at the entry
        /// now shown and sets the Back and Forward item states.
        /// </summary>
        private ArrayList urlsVisited = new ArrayList();
        private int currentUrlIndex = -1;
        private AxWebBrowser _axWebBrowser;
        /// <summary>
        /// Identity of this child window, exposed through the Guid property and settable by the MDI
        /// frame.
        /// </summary>
        private Guid _guid = Guid.NewGuid();
        private AppRoot _appRoot;
        private BelbeNix.BullCharts.Common.Security _security;
        
        // request url
        protected string _url;
        private string _statusText;
        private EventHandler _titleBarClicked;
        private WindowStateInfo _oldWindowStateInfo = WindowStateInfo.Empty;

        private const string LOADING_TEXT = "Loading...";
        private const string BELBENIXHOMEPAGE_URL = "http://www.vendor-home.example/";
        private const string WEBSERVICEINFO_URL = "http://www.service-portal.example/remote/service_info_xml.asp?ver=1.0&src=BullCharts";
        private static XmlDocument _serviceInfoXml;

        private bool _allChartSync = true;

        
        /// <summary>
        /// Plain browser window with no service and no symbol, used for pop-up windows and for URLs
        /// opened directly.
        /// </summary>
        public FormBrowser__(AppRoot appRoot)
        {
            this._appRoot = appRoot;
            InitializeComponent();
            this._symbolRequired = false;
            this.Text = LOADING_TEXT;
            this.ServiceName = null;
            this._securities = new SecurityList();
        }

        /// <summary>
        /// Service window. serviceName selects the entry in the web config, and symbolRequired
        /// decides whether Security can be set and whether symbol keystrokes open the symbol
        /// dialog.
        /// </summary>
        public FormBrowser__(AppRoot appRoot, string serviceName, bool symbolRequired)
        {
            this._appRoot = appRoot;
            InitializeComponent();
            this._symbolRequired = symbolRequired;
            this.Text = LOADING_TEXT;
            this.ServiceName = serviceName;
            this._securities = new SecurityList();
        }

        /// <summary>
        /// Opens a fixed URI. The chained constructor already clears the symbol flag, and this sets
        /// it again.
        /// </summary>
        public FormBrowser__(AppRoot appRoot, System.Uri initUri, int imageIndex) : this(appRoot)
        {
            this._url = initUri.AbsoluteUri;
            this._symbolRequired = false;
            if (imageIndex != -1)
            {
                try
                {
                    this.Icon = appRoot.FormMDI.GetIcon(imageIndex);
                }
                catch { }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The browser control is created in OnLoad rather than InitializeComponent, so it
                // is disposed by hand here.
                this._axWebBrowser.Dispose();
                this._axWebBrowser = null;
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Reads the live state of a virtual key. TranslateAccelerator uses it to tell whether Ctrl
        /// is held.
        /// </summary>
        [DllImport("User32.dll", EntryPoint="GetAsyncKeyState")]
        public static extern short GetAsyncKeyState(int vKey);

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormBrowser__));
            this.resizeTimer = new System.Windows.Forms.Timer(this.components);
            this.showLoadTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // resizeTimer
            // 
            this.resizeTimer.Tick += new System.EventHandler(this.resizeTimer_Tick);
            // 
            // showLoadTimer
            // 
            this.showLoadTimer.Interval = 500;
            this.showLoadTimer.Tick += new System.EventHandler(this.showLoadTimer_Tick);
            // 
            // FormBrowser__
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(688, 457);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FormBrowser__";
            this.ResumeLayout(false);

        }

        bool _delayCloseHackArmed;
        bool _suppressFocus;
        
        /// <summary>
        /// Raises TitleBarClicked when the non-client area is clicked on the caption, system menu,
        /// minimize or maximize button. base.WndProc runs first so the normal drag or button
        /// behaviour is not lost.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            const int WM_NCLBUTTONDOWN = 0x000000A1;
            const int HTCAPTION = 2;
            const int HTSYSMENU = 3;
            const int HTMINBUTTON = 8;
            const int HTMAXBUTTON = 9;

            base.WndProc(ref m);

            if (m.Msg == WM_NCLBUTTONDOWN)
            {
                switch (m.WParam.ToInt32())
                {
                    case HTCAPTION:
                    case HTSYSMENU:
                    case HTMINBUTTON:
                    case HTMAXBUTTON:
                        if (_titleBarClicked != null)
                        {
                            _titleBarClicked(this, EventArgs.Empty);
                        }
                        return;
                }
            }
        }

        /// <summary>
        /// For Depth pages, rebuilds _url before closing so the saved page keeps the script's
        /// state. For example, "...?sym=ABC&amp;zoom=2" with symbol ABC becomes "...?sym=ABC",
        /// followed by "&amp;" and the result of generateQueryString.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (TitleName!=null && TitleName.IndexOf("Depth")>-1) {
                if (_url.IndexOf(_security.Symbol) > -1)
                {
                    _url = _url.Substring(0,_url.IndexOf(_security.Symbol) + _security.Symbol.Length);
                }
                _url = _url+"&"+getQueryString();
            }
            // The delay-close step applies when DocumentComplete has armed the flag and the
            // browser control is hidden. This close is cancelled, the flag is cleared and Close is
            // called again, so the second pass finds the flag off and lets the close go ahead.
            if (_axWebBrowser.Document.ToString() != null && !_axWebBrowser.Visible && this._delayCloseHackArmed)
            {
                e.Cancel = true;
                _delayCloseHackArmed = false;
                Close();
            }
        }
        
        /// <summary>
        /// Gets state from page script. It adds an input with id myValue to the body, runs script
        /// that stores generateQueryString() in it (or '' when no such function exists), then reads
        /// the value back. Any failure returns "".
        /// </summary>
        private string getQueryString()
        {
            HTMLDocumentClass htmlDocument = (HTMLDocumentClass) _axWebBrowser.Document;
            string returnValue = "";
            IHTMLWindow2 window = htmlDocument.parentWindow;
            if (window != null)
            {
                try
                {
                    IHTMLElement value = htmlDocument.createElement("input");
                    value.id = "myValue";
                    //add element into body
                    ((IHTMLDOMNode)htmlDocument.body).appendChild((IHTMLDOMNode)value);

                    window.execScript(
                        "document.all['myValue'].value =typeof(generateQueryString)=='function'?generateQueryString():'';",
                        "javascript");

                    returnValue =
                        value.getAttribute("value",0).ToString();
                
                }
                catch { }
            }
            return returnValue;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }

        /// <summary>
        /// Builds the browser control at runtime, anchored on all sides so it follows the client
        /// area, and hooks its events before adding it to Controls.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            this.SuspendLayout();

            this._axWebBrowser = new AxSHDocVw.AxWebBrowser();
            this._axWebBrowser.BeginInit();
            this._axWebBrowser.Location = new System.Drawing.Point(0, 0);
            this._axWebBrowser.Size = this.ClientRectangle.Size;
            this._axWebBrowser.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right;


            this._axWebBrowser.Enabled = true;
            this._axWebBrowser.TabIndex = 0;
            this._axWebBrowser.NavigateError += new AxSHDocVw.DWebBrowserEvents2_NavigateErrorEventHandler(_axWebBrowser_NavigateError);
            this._axWebBrowser.NavigateComplete2 += new AxSHDocVw.DWebBrowserEvents2_NavigateComplete2EventHandler(_axWebBrowser_NavigateComplete2);
            this._axWebBrowser.DocumentComplete += new AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler(_axWebBrowser_DocumentComplete);
            this._axWebBrowser.BeforeNavigate2 += new AxSHDocVw.DWebBrowserEvents2_BeforeNavigate2EventHandler(_axWebBrowser_BeforeNavigate2);
            this._axWebBrowser.NewWindow2 += new AxSHDocVw.DWebBrowserEvents2_NewWindow2EventHandler(_axWebBrowser_NewWindow2);
            this._axWebBrowser.TitleChange += new AxSHDocVw.DWebBrowserEvents2_TitleChangeEventHandler(this._axWebBrowser_TitleChange);
            this._axWebBrowser.ProgressChange += new AxSHDocVw.DWebBrowserEvents2_ProgressChangeEventHandler(this._axWebBrowser_ProgressChange);
            this._axWebBrowser.WindowClosing += new AxSHDocVw.DWebBrowserEvents2_WindowClosingEventHandler(this._axWebBrowser_WindowClosing);
            this._axWebBrowser.GotFocus += new System.EventHandler(_axWebBrowser_GotFocus);
            
            
            this.Controls.Add(_axWebBrowser);
            this._axWebBrowser.EndInit();

            try
            {
                object flags = 0;
                object empty = string.Empty;
                object headers = string.Empty;
                object buffer = string.Empty;
                // Navigating to about:blank first creates a Document. Without it, the ICustomDoc
                // cast fails and no UI handler is set.
                _axWebBrowser.Navigate("about:blank", ref flags, ref empty,
                        ref headers, ref buffer);

                ((MsHtmlCustomization.ICustomDoc)_axWebBrowser.Document).SetUIHandler(this);
            }
            catch
            { }
            SetFocusToDocumentObject();

            this.ResumeLayout();
            UpdateButtonStates();

            // Windows created from NewWindow2 get a single PerformLayout 50 ms later through
            // resizeTimer.
            if (this.ResizeHack)
            {
                resizeTimer.Interval = 50;
                resizeTimer.Enabled = true;
            }
        }
        
        protected override void OnGotFocus(EventArgs e)
        {
            SetFocusToDocumentObject();
        }

        /// <summary>
        /// Ignored unless the form needs a symbol. Setting the same reference again does nothing. A
        /// new value reloads the service page only while the form is visible.
        /// </summary>
        public BelbeNix.BullCharts.Common.Security Security
        {
            get { return _security; }
            set
            {
                if (this._symbolRequired && this._security != value)
                {
                    this._security = value;
                    if (this.Visible)
                    {
                        LoadServicePage();
                    }
                }
            }
        }

        /// <summary>
        /// Every change tells the MDI frame to refresh its status display.
        /// </summary>
        public string StatusText
        {
            get { return _statusText; }
            set
            {
                _statusText = value;
                _appRoot.FormMDI.StatusTextChanged();
            }
        }

        /// <summary>
        /// Tab name template. Without an explicit value it is "$symbol - $report" for symbol pages
        /// and "$report" otherwise, and FormatTabName fills it in.
        /// </summary>
        public string TabName
        {
            get
            {
                if (_tabName != null) return _tabName;
                return HasSymbol ? "$symbol - $report" : "$report";
            }

            set
            {
                _tabName = value;
            }
        }

        /// <summary>
        /// Help text for the placeholders, one per line, with the placeholder and its description
        /// separated by a tab.
        /// </summary>
        public string TabNameFormatters
        {
            get
            {
                return HasSymbol ? "$report\tReport title\r\n$symbol\tCurrent symbol (if any)\r\n$company\tCompany name (if any)" : "$report\tReport title";
            }
        }

        /// <summary>
        /// Splits the title on " - " to find the report and company parts. Example: Text "ABC Price
        /// Chart - Widgets Ltd" with symbol ABC gives report "Price Chart" (the "ABC " prefix
        /// removed) and company "" because there are only two parts. "$symbol - $report" then
        /// becomes "ABC - Price Chart".
        /// </summary>
        public string FormatTabName(string tabName)
        {
            if (this.HasSymbol)
            {
                string[] parts = this.Text.Replace(" - ", "\t").Split('\t');
                string report = parts[0];
                string symbol = this.Security == null ? "" : this.Security.Symbol;
                string company = parts.Length >= 3 ? parts[2] : "";
                // Empty and "Loading..." titles are shown as "Report".
                if (report == null || report == LOADING_TEXT || report.Length == 0)
                    report = "Report";
                return tabName.Replace("$report", report.Replace(symbol + " ", "")).Replace("$company", company).Replace("$symbol", symbol);
            }
            else
            {
                return tabName.Replace("$report", this.Text);
            }
        }

        public void ServerUp() { }
        public void ServerDown() { }
        public bool HasSymbol { get { return _symbolRequired; } }
        public string ServiceName { get { return _serviceName; } set { _serviceName = value; } }
        public System.Drawing.Printing.PrintDocument PrintDocument { get { return null; } }
        public bool IsDirty { get { return false; } }
        /// <summary>
        /// A page can be saved only when it has a service name, since PageInfo copies _serviceName.
        /// </summary>
        public bool CanSave { get { return new PageInfo(this).ServiceName != null; } }
        public DialogResult PromptSaveForClose(bool ask) { return DialogResult.OK; }
        public void SuppressPromptSave() { }
        public Guid Guid { get { return _guid; } set { _guid = value; } }
        public WindowStateInfo OldWindowStateInfo { get { return _oldWindowStateInfo; } set { _oldWindowStateInfo = value; } }
        public bool AllChartSync { get { return _allChartSync; } set { _allChartSync = value; } }
        public bool ShowProgressBar { get { return false; } }
        public EventHandler TitleBarClicked { get { return _titleBarClicked; } set { _titleBarClicked = value; } }

        /// <summary>
        /// Fills in the service URL template from the config. The steps are: optional password
        /// scheme switch, %BGCOL% background colour, %USERID%, %PASSWORD% in its plain (pw=) or
        /// hashed (pwx=) form, %SYMBOL%, then the appended symbol list and param1.
        /// </summary>
        private void Navigate(string serviceName, string uid, string pwd, BelbeNix.BullCharts.Common.Security symbol)
        {
            string url;
            try
            {
                url =  GetServiceUrl(serviceName);
            }
            catch (Exception error)
            {
                // Covers a missing config, missing servers or an unknown service id from
                // GetServiceUrl. The user is warned and no navigation happens.
                Text = "Could not load report";
                MessageBox.Show(
                    "The web report \"" + serviceName + "\" could not be loaded.\r\n"
                    + "Please ensure that you are connected to the Internet, or try\r\n"
                    + "restarting " + Preferences.AppName + ". If problems persist, contact CydeTo.\r\n\r\n"
                    + "Details:\r\n" + error.Message,
                    Preferences.AppName,  MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // With this registry setting, "pwx=" is turned into "pw=" before substitution, so the
            // template gets the plain URL-encoded password instead of the hash.
            if (Registry.GetSetting("DontEncryptPW", false))
            {
                url = url.Replace("pwx=", "pw=");
            }

            if (url.IndexOf("%BGCOL%") >= 0)
            {
                // Uses the system control colour as six hex digits. R=240, G=240, B=240 gives
                // "F0F0F0".
                string bgcolor = string.Format(
                    "{0:X2}{1:X2}{2:X2}",
                    SystemColors.Control.R,
                    SystemColors.Control.G,
                    SystemColors.Control.B);
                url = url.Replace("%BGCOL%", UrlEncode(bgcolor));
            }
            
            // replace userid
            url = url.Replace("%USERID%", UrlEncode(uid));
            // replace password
            url = url.Replace("pw=%PASSWORD%", "pw=" + UrlEncode(pwd));
            if (url.IndexOf("pwx=%PASSWORD%") > 0)
            {
                url = url.Replace("pwx=%PASSWORD%", "pwx=" + PasswordEncode(pwd));
            }
            // replace symbol
            if (symbol != null)
            {
                url = url.Replace("%SYMBOL%", UrlEncode(symbol.Symbol));
                // Replaces the current security with a new GenericSecurity built from the symbol
                // text.
                _security = new Data.GenericSecurity(symbol.Symbol);
            }
            else
                url = url.Replace("%SYMBOL%", "");
            // Append Symbol
            if(url.IndexOf("symbols=")>-1){
                // Keeps at most the first 300 symbols. A 450-entry list is rebuilt as the first
                // 300 joined by commas, and a list of 300 or fewer is appended unchanged.
                string[] symbols = Symbols.Split(',');
                if(symbols.Length>300){
                    Symbols = "";
                    string symbols_Splitter="";
                    for (int i=0; i<300; i++){
                        Symbols = Symbols + symbols_Splitter + symbols[i];
                        if (symbols_Splitter.Length == 0) symbols_Splitter = ",";
                    }
                }
                url = url + Symbols;
            }
                if (param1.Length>0){
                    url = url + param1;
                }
            // If the last URL already contains this symbol and the service is not a Depth service,
            // that URL is reused in place of the freshly built one.
            if (_url != null && symbol != null && _url.IndexOf(symbol.Symbol) > -1 && serviceName.IndexOf("Depth") == -1)
            {
                url = _url;
            }


            if (url.IndexOf ("headlinediary") > -1 )
            {
                url = url.Replace("headlinediary", "newswatch/newswatch");
            }
            NavigateURL(url);
        }

        /// <summary>
        /// Makes sure the data agent is connected, then picks the target. With no service name it
        /// uses the stored _url, and "NewsDiary" also reuses a stored _url. In both cases
        /// credentials are added through NavigateURL. Otherwise the URL is built from the config
        /// through Navigate.
        /// </summary>
        public virtual void LoadServicePage()
        {   
            var agent = BelbeNix.BullSignal.RemotingAgent.DataAgent;
            if (!agent.LoggedIn) agent.Connect();


            if (ServiceName == null)
            {
                if (_url != null)
                {
                    NavigateURL(_url, agent.UserID, agent.PassWD);
                }
                return;
            }
            if (ServiceName.Equals("NewsDiary") && _url!=null ) {
                NavigateURL(_url, agent.UserID, agent.PassWD);
                return; 
            }

            Navigate(ServiceName, agent.UserID, agent.PassWD, Security);
        }

        /// <summary>
        /// Navigate to the URL setting up the url with uid and pwd
        /// </summary>
        /// <param name="url"></param>
        /// <param name="uid"></param>
        /// <param name="pwd"></param>
        public void NavigateURL(string url, string uid, string pwd)
        {
            string lower = url.ToLower();
            string navURL = url;
            // Credentials are added only for the listed hosts, and only when the URL has no id
            // parameter yet. "…/page.asp" gets "?id=…&pwx=…", while "…/page.asp?x=1" gets
            // "&id=…&pwx=…".
            if (lower.IndexOf("service-portal.example") > 0 || lower.IndexOf("product-site.example") > 0 || lower.IndexOf("vendor-home.example") > 0)
            {
                // passwords included
                if (lower.IndexOf("&id=") == -1 && lower.IndexOf("?id=") == -1)
                {
                    if (lower.IndexOf("?") == -1)
                        navURL = url + "?id=" + UrlEncode(uid) + "&pwx=" + PasswordEncode(pwd);
                    else
                        navURL = url + "&id=" + UrlEncode(uid) + "&pwx=" + PasswordEncode(pwd);
                }
            }
            NavigateURL(navURL);
            
        }

        /// <summary>
        /// Starts a navigation after clearing the state tied to the old page: the CSV link, the
        /// collected securities and the Save As CSV item. Errors from the control are swallowed.
        /// </summary>
        public void NavigateURL(string URL)
        {
            try
            {
                _csvHref = null;
                _securities.Clear();
                _appRoot.FormMDI.SetItemVisible("FormSaveAsCSV", false);
            }
            catch { }
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                object oNull = null;
                this._axWebBrowser.Navigate(URL, ref oNull, ref oNull, ref oNull, ref oNull);
                    
            }
            catch(Exception e)
            {
                e.ToString();
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Opens the symbol dialog with the typed character already entered. OK updates both the
        /// MDI symbol bar and this form's Security, which reloads the page when visible.
        /// </summary>
        private void StartedTypingSymbol(char ch)
        {
            using (SymbolDialog dialog = new SymbolDialog())
            {
                dialog.Text = "Change Symbol";
                dialog.StartedTyping = ch.ToString();
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    _appRoot.FormMDI.SymbolBarSecurity = dialog.Security;
                    Security = dialog.Security;
                }
            }
        }

        /// <summary>
        /// Config shared by all browser windows and loaded once per process under a lock, with a
        /// double check so concurrent callers load it once. The field is set only after a full
        /// load, so a failed load is tried again on the next call. The exception reaches Navigate's
        /// message box.
        /// </summary>
        static private XmlDocument ServiceInfoXml
        {
            get
            {
                // XmlDocument holds config details for available web services
                if (_serviceInfoXml == null)
                {
                    lock (typeof(FormBrowser__))
                    {
                        if (_serviceInfoXml == null)
                        {
                            // this webconfigpath can be changed through registry.
                            string configPath = WebConfigPath;

                            XmlDocument newServiceInfoXml = new XmlDocument();
                            // External entities are not resolved and DTDs are ignored while
                            // reading the config.
                            newServiceInfoXml.XmlResolver = null;
                            using (XmlReader reader = XmlReader.Create(configPath, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore }))
                            {
                                newServiceInfoXml.Load(reader);
                            }
                            _serviceInfoXml = newServiceInfoXml;
                        }
                    }
                }
                return _serviceInfoXml;
            }
        }

        // holds path to config file
        static public string WebConfigPath
        {
            // The registry value overrides the built-in config location.
            get { return Registry.GetSetting("WebConfigPath", FormBrowser__.DefaultWebConfigPath, true); }
        }

        static public string DefaultWebConfigPath
        {
            get { return WEBSERVICEINFO_URL; }
        }


        /// <summary>
        /// Builds the service URL as a server base followed by the service's url attribute. Throws
        /// ApplicationException when the config lists no servers or lacks the service id.
        /// </summary>
        private string GetServiceUrl(string serviceID)
        {
            XmlDocument xmlObject = ServiceInfoXml;
            XmlNodeList serverNodes = xmlObject.DocumentElement.SelectNodes("./servers/server");
            if (serverNodes.Count == 0)
            {
                throw new ApplicationException("No servers were found in web component config file.");
            }
            // "DynamicDepth2" falls back to the "DynanicDepth" entry when the OS major version is
            // 5 or an olddepth.txt file exists in the application base directory.
            if (serviceID.Equals("DynamicDepth2")){
                string rootname = AppDomain.CurrentDomain.BaseDirectory;                
                if (Environment.OSVersion.Version.Major == 5 || System.IO.File.Exists(rootname+"olddepth.txt")) serviceID="DynanicDepth";
            }

            // Picks a server from the clock. With 3 servers and Ticks ending in a value whose
            // remainder is 1, the second server is used.
            int chosenServerIndex = (int)(DateTime.Now.Ticks % serverNodes.Count);
            string serverUrl = serverNodes[chosenServerIndex].InnerText;

            if (serviceID.Equals("NewsDiary") || serviceID.Equals("DynamicDepth2")){
                serverUrl = "http://watchlist.product-site.example/";
            }
            
            // The service id is put straight into the XPath predicate, so an id containing a quote
            // makes the query invalid.
            XmlNode url = xmlObject.DocumentElement.SelectSingleNode("./services/service[@id='" + serviceID + "']/@url");
            if (url == null)
            {
                throw new ApplicationException("The service " + serviceID + " could not be found in the config file.");
            }
           
            serverUrl += url.Value;

            return serverUrl;
        }

        private string UrlEncode(string value)
        {
            return HttpUtility.UrlEncode(value);
        }

        private String PasswordEncode(String password)
        {
            // The value sent as pwx: GetMd5Sum of the upper-cased password, upper-cased again,
            // then URL-encoded.
            return this.UrlEncode(Activation.GetMd5Sum(password.ToUpper()).ToUpper());
        }


        //---------------------------------------------
        //---------------------------------------------
        // ICommandHandler implementation
        //---------------------------------------------
        public void ItemClick(string itemName, object item)
        {
            // map context menu source to toolstrip item names
            if (itemName.IndexOf("buttonItem") > -1)
            {
                itemName = ((ButtonItem)item).GlobalName;
            }
            if (itemName.IndexOf("Context") > -1)
            {
                itemName = itemName.Substring(0, itemName.IndexOf("Context"));
            }
            
            object o = null;            
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                switch (itemName)
                {
                    case "FormCut":
                        _axWebBrowser.ExecWB(OLECMDID.OLECMDID_CUT, 0, ref o, ref o);
                        break;
                    case "GlobalCopy":
                    case "FormCopy":
                        _axWebBrowser.ExecWB(OLECMDID.OLECMDID_COPY, 0, ref o, ref o);
                        break;
                    case "FormPaste":
                        _axWebBrowser.ExecWB(OLECMDID.OLECMDID_PASTE, 0, ref o, ref o);
                        break;
                    case "Delete":
                        _axWebBrowser.ExecWB(OLECMDID.OLECMDID_DELETE, 0, ref o, ref o);
                        break;
                    case "FormSelectAll":
                        _axWebBrowser.ExecWB(OLECMDID.OLECMDID_SELECTALL, 0, ref o, ref o);
                        break;
                    case "FormPrint":
                        // Print, preview and page setup do nothing unless the browser reports
                        // printing as enabled.
                        if (!IsPrinterEnabled()) return;
                        _axWebBrowser.ExecWB(OLECMDID.OLECMDID_PRINT, OLECMDEXECOPT.OLECMDEXECOPT_PROMPTUSER, ref o, ref o);
                        break;
                    case "FormPrintPreview":
                        if (!IsPrinterEnabled()) return;
                        _axWebBrowser.ExecWB(OLECMDID.OLECMDID_PRINTPREVIEW, 0, ref o, ref o);
                        break;
                    case "FormPageSetup":
                        if (!IsPrinterEnabled()) return;
                        _axWebBrowser.ExecWB(OLECMDID.OLECMDID_PAGESETUP, 0, ref o, ref o);
                        break;
                    case "FormChangeSymbol":
                        PromptChangeSymbol();
                        break;
                    case "FormSaveAsCSV":
                        // A missing CSV link hides the item. Otherwise the CSV link is opened in
                        // this browser.
                        if (_csvHref == null)
                        {
                            _appRoot.FormMDI.SetItemVisible("FormSaveAsCSV", false);
                        }
                        else
                        {
                            NavigateURL(_csvHref);
                        }
                        break;
                    case "FormCreateAsWatchList":
                        WatchListGroup.CreateAsWatchList(_securities, Text, _appRoot);
                        break;
                    case "FormCopySymbols":
                        Misc.CopySecuritiesToClipboard(_securities);
                        break;
                    case "BrowserBack":
                        _axWebBrowser.GoBack();
                        break;
                    case "BrowserForward":
                        _axWebBrowser.GoForward();
                        break;
                    case "BrowserStop":
                        _axWebBrowser.Stop();
                        break;
                    case "BrowserRefresh":
                        object o2 = 3;
                        _axWebBrowser.Refresh2(ref o2);
                        break;
                }
            }
            catch (COMException)
            {}
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }
            
        /// <summary>
        /// Tells the MDI frame which items belong to this form: every "Browser" item plus the edit,
        /// print, symbol and export items listed. The "Context" suffix is stripped before the
        /// buttonItem mapping.
        /// </summary>
        public bool CanSeeItem(string itemName, object item)
        {
            // map context menu source to toolstrip item names
            if (itemName.IndexOf("Context") > -1)
            {
                itemName = itemName.Substring(0, itemName.IndexOf("Context"));
            }
            if (itemName.IndexOf("buttonItem") > -1 && item is ButtonItem)
            {
                itemName = ((ButtonItem)item).GlobalName;
            }
            if (itemName.StartsWith("Browser"))
            {
                return true;
            }
            switch (itemName)
            {
                case "FormCut":
                case "FormCopy":
                case "FormPaste":
                case "GlobalDelete":
                case "FormSelectAll":
                case "FormPrint":
                case "FormPrintPreview":
                case "FormPageSetup":
                case "FormChangeSymbol":
                case "FormSaveAsCSV":
                case "FormExport":
                case "FormCopySymbols":
                case "FormCreateAsWatchList":
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Syncs the MDI items with the page. Edit, print and refresh follow the browser's command
        /// status. Copy Symbols and Create Watch List appear only with more than one collected
        /// symbol, and Save As CSV and Export appear only when the page gave a CSV link.
        /// </summary>
        public void UpdateButtonStates()
        {
            SetItemEnabled("FormSelectAll", OLECMDID.OLECMDID_SELECTALL);
            SetItemEnabled("GlobalDelete", OLECMDID.OLECMDID_DELETE);
            SetItemEnabled("FormPaste", OLECMDID.OLECMDID_PASTE);
            SetItemEnabled("FormCut", OLECMDID.OLECMDID_CUT);
            SetItemEnabled("FormCopy", OLECMDID.OLECMDID_COPY);
            SetItemEnabled("FormPrintPreview", OLECMDID.OLECMDID_PRINTPREVIEW);
            SetItemEnabled("FormPrint", OLECMDID.OLECMDID_PRINT);
            SetItemEnabled("FormPageSetup", OLECMDID.OLECMDID_PAGESETUP);
            SetItemEnabled("BrowserRefresh", OLECMDID.OLECMDID_REFRESH);
            SetItemEnabled("FormCopySymbols", true);
            SetItemEnabled("FormCreateAsWatchList", true);
            SetItemEnabled("FormSaveAsCSV", true);
            SetItemEnabled("FormExport", true);
            SetItemVisible("FormCopySymbols", _securities.Count > 1);
            SetItemVisible("FormCreateAsWatchList", _securities.Count > 1);
            SetItemVisible("FormSaveAsCSV", _csvHref!=null);
            SetItemVisible("FormExport", _csvHref != null);
            SetItemEnabled("FormDelete", OLECMDID.OLECMDID_DELETE);
        }

        /// <summary>
        /// Enabled when the OLECMDF_ENABLED bit is set in the browser's status for cmdID. Any
        /// failure, such as no document yet, disables the item.
        /// </summary>
        private void SetItemEnabled(string name, OLECMDID cmdID)
        {
            try
            {
                OLECMDF cmdf = _axWebBrowser.QueryStatusWB(cmdID);
                int cmdfe = (int) OLECMDF.OLECMDF_ENABLED;
                bool enabled = ((int) cmdf & cmdfe) == cmdfe;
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

        public void AfterFloatChange() { }

        /// <summary>
        /// Same as StartedTypingSymbol but with an empty dialog, opened from the Change Symbol
        /// command.
        /// </summary>
        public void PromptChangeSymbol()
        {
            using (SymbolDialog dialog = new SymbolDialog())
            {
                dialog.Text = "Change Symbol";
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    _appRoot.FormMDI.SymbolBarSecurity = dialog.Security;
                    Security = dialog.Security;
                }
            }
        }

        // IFormChild

        //---------------------------------------------
        //---------------------------------------------
        // document object focus 
        // thanks to http://www.codeproject.com/cs/miscctrl/QuickConnect.asp?df=100&forumid=9688&exp=0&select=1072046
        // [Apparently they treat the embedded WebBrowser control as a separate application]
        //---------------------------------------------
        private void SetFocusToDocumentObject()
        {
            if (_suppressFocus)
                return;
            try
            {
                _suppressFocus = true;
                if (this.Focused || _axWebBrowser.Focused)
                {
                    HTMLDocumentClass doc = (HTMLDocumentClass)_axWebBrowser.Document;
                    doc.focus();
                }
            }
            catch {}
            finally
            {
                _suppressFocus = false;
            }
        }

        public void DatabaseUpdated()
        {
        }

        /// <summary>
        /// Saves the page as PageInfo. The URL is kept for plain URL windows and NewsDiary, and the
        /// PageInfo constructor also keeps it for Depth titles. Other services are rebuilt from the
        /// service name and symbol.
        /// </summary>
        public object Serialize()
        {
            PageInfo pi = new PageInfo(this);
            if (pi.ServiceName == null)
            {
                pi.Url = this._url;
            }
            else if (pi.ServiceName.Equals("NewsDiary"))
            {
                pi.Url = this._url;
            }
            return pi;
        }

        /// <summary>
        /// Saved form of a browser window, read back by the FormBrowser__(AppRoot, PageInfo)
        /// constructor. Field reading and writing is done by the Serialization helper for the
        /// PageInfo type.
        /// </summary>
        [Serializable]
        public class PageInfo : ISerializable {
            public string ServiceName;
            public bool SymbolRequired;
            public string Symbol;
            public int ImageIndex;
            public string Url;
            public string Title;


            public PageInfo(FormBrowser__ frm)
            {
                this.ServiceName = frm._serviceName;
                this.SymbolRequired = frm._symbolRequired;
                this.Title = frm.TitleName;
                // Depth pages keep their URL, which OnClosing has extended with the page script's
                // query string.
                if (this.Title != null && this.Title.IndexOf("Depth")>-1) {
                    this.Url = frm.URL;
                }
                if (frm._security != null)
                    this.Symbol = frm._security.Symbol;
                this.ImageIndex = frm.ImageIndex;
            }

            protected PageInfo(SerializationInfo info, StreamingContext context)
            {
                BelbeNix.Utils.Serialization.DeSerialize(this, info, context, typeof(PageInfo));
            }

            [SecurityPermissionAttribute(SecurityAction.LinkDemand, SerializationFormatter = true)]
            public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                BelbeNix.Utils.Serialization.Serialize(this, info, context, typeof(PageInfo));
            }
        }

        private bool IsPrinterEnabled()
        {
            // True when the 0x02 bit of the print command's status flags is set.
            return ((int) _axWebBrowser.QueryStatusWB(OLECMDID.OLECMDID_PRINT) & 0x02) == 0x02;
        }

        /// <summary>
        /// Navigates without clearing the CSV link or collected symbols. Errors are not swallowed,
        /// unlike NavigateURL.
        /// </summary>
        public void GotoURL(string theURL)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                Object o_Missing = null;
                _axWebBrowser.Navigate(theURL, ref o_Missing, ref o_Missing, ref o_Missing, ref o_Missing);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

       
        /// <summary>
        /// Opens pop-ups in a new child browser window. Handing its Application object back through
        /// ppDisp makes the control load the pop-up there. This relies on AddWindow having created
        /// that window's control. Any failure is swallowed.
        /// </summary>
        private void _axWebBrowser_NewWindow2(object sender, AxSHDocVw.DWebBrowserEvents2_NewWindow2Event e)
        {
            try
            {
                FormBrowser__ formBrowser = new FormBrowser__(this._appRoot);
                formBrowser.ResizeHack = true; // in case this causes rendering problems
                this._appRoot.FormMDI.AddWindow(formBrowser);
                // Return the origin window's Application object to our child forms's Dispatch interface.
                e.ppDisp = formBrowser._axWebBrowser.Application;
            }
            catch { }
        }

        // supplementary new-window handler; such this is for IE only events.
        private void _axWebBrowser_NewWindow3(ref object pDisp, ref bool cancel, uint flags, string urlContenxt, string url)
        {
            // create new tab 
            FormBrowser__ formBrowser = new FormBrowser__(this._appRoot);
            formBrowser.ResizeHack = true; // in case this causes rendering problems
            _appRoot.FormMDI.AddWindow(formBrowser);
            formBrowser.NavigateURL(url);

        }
        /// <summary>
        /// Titles that are a raw URL or about:blank show "PDF file" or "Loading...". Other titles
        /// get the symbol in front unless they already contain it. Example: symbol ABC and title
        /// "Price Chart" give "ABC Price Chart". NewsDiary and Portfolio then replace the title
        /// with fixed names.
        /// </summary>
        private void _axWebBrowser_TitleChange(object sender, AxSHDocVw.DWebBrowserEvents2_TitleChangeEvent e)
        {
            if (e.text.StartsWith("http://") || e.text == "about:blank")
            {
                if (e.text.IndexOf(".pdf") > -1) this.Text = "PDF file";
                else this.Text = LOADING_TEXT;
            }
            else
            {
                string prefix = "";
                if (Security != null && e.text.IndexOf(Security.Symbol) == -1)
                    prefix = Security.Symbol + " ";
                this.Text = prefix + e.text;
            }
            if (ServiceName == "NewsDiary")
            {
                if (TitleName.Length > 0)
                {
                    this.Text = TitleName;
                }
                else
                {
                    this.Text = "NewsWatch";
                }
            }
            if (ServiceName == "Portfolio")
            {
                this.Text = "Online Portfolio";
            }
        }

        /// <summary>
        /// Makes one request without following redirects and builds an absolute URL from its
        /// Location header. A location starting with "/" is joined to http and the request host.
        /// Otherwise it is joined to the request URL up to its last "/", so "…/a/view.asp?q" with
        /// "next.asp" gives "…/a/next.asp".
        /// </summary>
        private string getRedirect(string _url)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(_url);
            
            req.AllowAutoRedirect = false; // Turn of Auto Redirect
           

            string newUrl = "";
           
            using (HttpWebResponse response = (HttpWebResponse)req.GetResponse())
            {
                newUrl = response.Headers["Location"];
            }
            

            // check for relative urls
            string baseURL = "";
            if (newUrl.Substring(0, 1) == "/")
            {
                baseURL = "http://" + req.Host;
            }
            else
            {
                string[] results = _url.Split('/');
                string divider = "/";
                for (int i = 0; i < results.Length - 1; i++)
                {
                    baseURL = baseURL + results[i] + divider;
                }
            }

            newUrl = baseURL + newUrl;
            return newUrl;
        }

        private static bool IsServiceHost(string url)
        {
            return Misc.IsHostIn(url, "service-portal.example", "product-site.example", "vendor-home.example");
        }
        

        /// <summary>
        /// Catches PDF navigations before the control loads them. Other URLs show the wait cursor
        /// and disarm the delay-close step in OnClosing.
        /// </summary>
        private void _axWebBrowser_BeforeNavigate2(object sender, AxSHDocVw.DWebBrowserEvents2_BeforeNavigate2Event e)
        {
            string url = e.uRL.ToString();

           
            // Viewer links on the service hosts get the id and hashed password appended, then go
            // through two redirect hops to reach the file.
            if (url.ToLower().IndexOf("popup_viewer.asp")>-1 && IsServiceHost(url))
            {
                e.cancel = false;
                // set up the uid and pwx
                DataAgent dataAgent = BelbeNix.BullSignal.RemotingAgent.DataAgent;
                string userdetails = "&id="+dataAgent.UserID+"&pwx="+PasswordEncode(dataAgent.PassWD);
                url += userdetails;

                // have to do some redirecting since the .NET does not handle it including querystring
                url = getRedirect(url);
                url = getRedirect(url);
                
                // load webpage
                loadPdf(url);
            }
            else if (url.ToLower().IndexOf(".pdf")>-1) {
                // load webpage
                loadPdf(url);
            }
        
            else
            {
                Cursor.Current = Cursors.WaitCursor;
                _delayCloseHackArmed = false;
            }
        }
         
        /// <summary>
        /// Downloads the whole file, writes it to the temp folder under a name from GetPdfFileName,
        /// opens it with the program the shell associates with it, then closes this window. Only
        /// the part before "?" is logged, so the id and pwx values stay out of the log.
        /// </summary>
        private void loadPdf(string _url) {
            WebClient webClient = new WebClient();

            string logUrl = _url.Split('?')[0];
            Logger.Log("Downloading PDF From " + logUrl);
            byte[] data = webClient.DownloadData(_url);

            string filename = GetPdfFileName(_url);

            string location = Path.Combine(Path.GetTempPath(), filename);

            Logger.Log("Writing PDF to " + location);
            File.WriteAllBytes(location, data);

            Logger.Log("Opening the pdf file using the default app");
            Process.Start(location);


            Logger.Log("Closing the download window ");
            Close();
        }

        /// <summary>
        /// Takes the last path segment, unescaped, swaps invalid file name characters for "_",
        /// trims spaces and dots, and makes sure the name ends in ".pdf". A last segment of
        /// "Annual%20Report" becomes "Annual Report.pdf", and an empty result becomes "report.pdf".
        /// </summary>
        private static string GetPdfFileName(string url)
        {
            Uri uri;
            string name = Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.Segments.Length > 0
                ? Uri.UnescapeDataString(uri.Segments[uri.Segments.Length - 1])
                : url.Split('?')[0];
            name = name.Substring(name.LastIndexOfAny(new[] { '/', '\\' }) + 1);
            foreach (char c in Path.GetInvalidFileNameChars())
                name = name.Replace(c, '_');
            name = name.Trim(' ', '.');
            if (name.Length == 0)
                name = "report";
            if (!name.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
                name += ".pdf";
            return name;
        }


        private void _axWebBrowser_NavigateComplete2(object sender, AxSHDocVw.DWebBrowserEvents2_NavigateComplete2Event e)
        {
            Cursor.Current = Cursors.Default;
            this._url = e.uRL.ToString();
            // about:blank is the placeholder loaded in OnLoad. The grey background and the 500 ms
            // timer let showLoadTimer_Tick draw a loading banner if nothing arrives.
            if (this._url == "about:blank") // we'll display our own "loading" message
            {
                try
                {
                    ((HTMLDocumentClass)_axWebBrowser.Document).body.style.backgroundColor = (Object)"ButtonFace";
                    showLoadTimer.Enabled = true;
                }
                catch { }
            }
            else
            {
                showLoadTimer.Enabled = false;

                // Records history for Back and Forward. With visited [A, B, C], returning to A
                // sets the index to 0, which disables Back and enables Forward.
                int index = urlsVisited.IndexOf(_url);
                if (index >= 0)
                {
                    currentUrlIndex = index;
                }
                else
                {
                    currentUrlIndex = urlsVisited.Add(_url);
                }

                try
                {
                    // A document whose body has no HTML closes the window.
                    if (((HTMLDocumentClass)((AxWebBrowser)sender).Document).body.innerHTML == null)
                        this.Close();
                }
                catch (Exception ex) { ex.ToString();  }
            }

            SetItemEnabled("BrowserBack", currentUrlIndex > 0);
            SetItemEnabled("BrowserForward", currentUrlIndex < (urlsVisited.Count - 1));

            SetFocusToDocumentObject();
        }

        /// <summary>
        /// Once a page finishes, it arms the delay-close step and rescans the document for the
        /// &lt;exportCsv&gt; link and the &lt;symbol&gt; tags. Each lookup fails on its own without
        /// stopping the other.
        /// </summary>
        private void _axWebBrowser_DocumentComplete(object sender, AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEvent e)
        {
            _delayCloseHackArmed = true;
            _csvHref = null;
            _securities.Clear();
            try {
                HTMLDocumentClass doc = (HTMLDocumentClass)_axWebBrowser.Document;
                try
                {
                    IHTMLElementCollection col = doc.getElementsByTagName("exportCsv");
                    if (col.length > 0)
                    {
                        HTMLGenericElementClass el = (HTMLGenericElementClass)col.item(0, 0);
                        _csvHref = el.getAttribute("href", 0) as string;
                        UpdateButtonStates();
                    }
                }
                catch
                {
                    // swallow: optional anchor csvExport
                }
                try
                {
                    IHTMLElementCollection col = doc.getElementsByTagName("symbol");
                    if (col.length > 0)
                    {
                        // Symbols come from the value attribute, or the element text when there is
                        // none, trimmed and upper-cased. The Hashtable drops repeats, so "abc "
                        // and "ABC" give one entry.
                        Hashtable h = new Hashtable();
                        for (int i = 0; i < col.length; i++)
                        {
                            try
                            {
                                IHTMLElement el = (IHTMLElement)col.item(i, 0);
                                string sym = el.getAttribute("value", 0) as string;
                                if (sym == null)
                                {
                                    sym = el.innerText;
                                }
                                if (sym != null)
                                {
                                    sym = sym.Trim().ToUpper();
                                    if (h.Contains(sym) == false)
                                    {
                                        _securities.Add(new Data.GenericSecurity(sym));
                                        h.Add(sym, null);
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                // some element type does not support 'getAttribute', ignore such exception                      
                            }
                        }
                    }
                }
                catch
                {
                }

            } catch
            {}
            UpdateButtonStates();
        }


        private void _axWebBrowser_NavigateError(object sender, AxSHDocVw.DWebBrowserEvents2_NavigateErrorEvent e)
        {
            Cursor.Current = Cursors.Default;
        }

        private void _axWebBrowser_ProgressChange(object sender, AxSHDocVw.DWebBrowserEvents2_ProgressChangeEvent e)
        {
        }

        private void _axWebBrowser_WindowClosing(object sender, AxSHDocVw.DWebBrowserEvents2_WindowClosingEvent e)
        {
        }


        private void _axWebBrowser_GotFocus(object sender, EventArgs e)
        {
            SetFocusToDocumentObject();
        }


        //---------------------------------------------
        //----- IDocHostUIHandler implementation ------
        //---------------------------------------------

        /// <summary>
        /// Gets host information and returns the information in an out parameter.
        /// </summary>
        /// <param name="theHostUIInfo">_DOCHOSTUIINFO structure which contains UI information</param>
        public void GetHostInfo(ref MsHtmlCustomization._DOCHOSTUIINFO theHostUIInfo)
        {
        }

        /// <summary>
        /// Not used; the host keeps its own menus and toolbars.
        /// </summary>
        public void ShowUI(uint dwID, MsHtmlCustomization.IOleInPlaceActiveObject pActiveObject, MsHtmlCustomization.IOleCommandTarget pCommandTarget, MsHtmlCustomization.IOleInPlaceFrame pFrame, MsHtmlCustomization.IOleInPlaceUIWindow pDoc)
        {
        }

        /// <summary>
        /// Not used.
        /// </summary>
        public void HideUI()
        {
        }

        /// <summary>
        /// Notifies the host that the command state has changed.
        /// </summary>
        public void UpdateUI()
        {
            // MSHTML calls this when command states change, so the toolbar stays in step with
            // selection and clipboard state.
            UpdateButtonStates();
        }

        /// <summary>
        /// This method is not implemented.
        /// </summary>
        /// <param name="fEnable">If this value is TRUE, modeless dialog boxes are being enabled. If FALSE, modeless dialog boxes are being disabled.</param>
        public void EnableModeless(int fEnable)
        {
            return;
        }

        /// <summary>
        /// This method is not implemented.
        /// </summary>
        /// <param name="fActivate">If this value is non-zero, the document object is being activated. If zero, the document object is being deactivated. </param>
        public void OnDocWindowActivate(int fActivate)
        {
            return;
        }

        /// <summary>
        /// This method is not implemented.
        /// </summary>
        /// <param name="fActivate">If this value is non-zero, the document object is being activated. If zero, the document object is being deactivated. </param>
        public void OnFrameWindowActivate(int fActivate)
        {
            return;
        }

        /// <summary>
        /// This method is not implemented.
        /// </summary>
        /// <param name="prcBorder">Pointer to a RECT structure containing the new outer dimensions of the frame window or document window. These dimensions are the size of the outer perimeter of the frame window or document window, and include any space occupied by the client area and the borders.</param>
        /// <param name="pUIWindow">Pointer to the IOleInPlaceUIWindow or IOleInPlaceFrame standard objects.</param>
        /// <param name="fFrameWindow">TRUE if the object's frame window is being resized. FALSE if a document window is being resized.</param>
        public void ResizeBorder(ref MsHtmlCustomization.tagRECT prcBorder, MsHtmlCustomization.IOleInPlaceUIWindow pUIWindow, int fFrameWindow)
        {
            return;
        }

        /// <summary>
        /// This method shows the host's context menu. 
        /// </summary>
        /// <param name="dwContext">A value that identifies the menu to be shown.</param>
        /// <param name="pPoint">The screen coordinates of the upper corner of the menu.</param>
        /// <param name="pCommandTarget">The MSHTML command target.</param>
        /// <param name="HTMLTagElement">The element under the mouse.</param>
        public void ShowContextMenu(uint dwContext, ref MsHtmlCustomization.tagPOINT pPoint, object pCommandTarget, object HTMLTagElement)
        {
            // A right-click in an inactive child first makes it the active window.
            if (_appRoot.FormMDI.ActiveMdiChildEx != this)
            {
                this.Activate();
            }
            // The thrown COMException's error code becomes the HRESULT returned to MSHTML. 1
            // (S_FALSE) makes it show its own menu when Ctrl is held.
            if ((ModifierKeys & Keys.Control) == Keys.Control)
            {
                // CTRL+Right-Click results in default context menu
                throw new COMException("", 1);
            }

            IHTMLDOMNode testNode = HTMLTagElement as IHTMLDOMNode;

            // A symbol found under the cursor is handed to the MDI frame as PendingSecurity, so
            // menu commands can act on it.
            Security sec = GetNodeSecurity(testNode);
            if (sec != null)
            {
                _appRoot.FormMDI.PendingSecurity = sec;
            }
            Point p = new Point(pPoint.x, pPoint.y);
            // Context 2 or 4 gets the edit menu. Every other context gets the main browser menu.
            if (dwContext == 2 /* CONTROL */ || dwContext == 4 /* TEXT SELECTION */)
            {
                _appRoot.FormMDI.ShowContextMenu("PopupBrowserEdit", p); // edit menu SELECT
            } else
            {
                _appRoot.FormMDI.ShowContextMenu("PopupBrowserMain", p); // regular context menu
            }
        }

        /// <summary>
        /// Returns null when no symbol element is found at or around the node. Otherwise the
        /// SecurityFactory result for the text.
        /// </summary>
        private Security GetNodeSecurity(IHTMLDOMNode testNode)
        {
            string nodeVal = GetNodeSymbolRaw(testNode);
                
            if (nodeVal == null) 
                    return null;
            return SecurityFactory.Create(nodeVal);
        }

        /// <summary>
        /// First walks up from the node through element ancestors and returns the value attribute
        /// of the first &lt;symbol&gt; found. An empty value returns null at once.
        /// </summary>
        private string GetNodeSymbolRaw(IHTMLDOMNode testNode) {
            IHTMLDOMNode parentNode = testNode;
            while (parentNode != null)
            {
                if (parentNode.nodeName.ToLower() == "symbol" && parentNode is IHTMLElement)
                {
                    string val = ((IHTMLElement)parentNode).getAttribute("value", 0) as string;
                    if (val == null || val.Length == 0)
                        return null;
                    return val;
                }

                if (!(parentNode.parentNode is IHTMLElement))
                    break;
                parentNode = parentNode.parentNode;
            }

            // Then walks down the first-child chain. A <symbol> without a value falls back to its
            // next sibling's text. The walk stops when the first child has an element as its next
            // sibling.
            IHTMLDOMNode childNode = testNode;
            while (childNode != null)
            {
                if (childNode.nodeName.ToLower() == "symbol" && childNode is IHTMLElement)
                {
                    string val = ((IHTMLElement)childNode).getAttribute("value", 0) as string;
                    if (val == null || val.Length == 0)
                    {
                        IHTMLDOMNode txtNode = childNode.nextSibling;
                        if (txtNode != null && txtNode.nodeValue != null) {
                            val = txtNode.nodeValue.ToString();
                        }
                    }
                    if (val == null || val.Length == 0)
                        return null;
                    return val;
                }

                if (childNode.firstChild != null && childNode.firstChild.nextSibling is IHTMLElement)
                    break;
                childNode = childNode.firstChild;
            }
            return null; 
        }

        /// <summary>
        /// This method allows the host to process key strokes that the document has not used. 
        /// </summary>
        /// <param name="lpMsg">Pointer to an MSG structure that contains a report of the most recent input event. MSHTML calls this method in the TranslateMessage function. </param>
        /// <param name="pguidCmdGroup">Pointer to the GUID of the command group associated with the context-sensitive menu identifier passed in the nCmdID parameter.</param>
        /// <param name="nCmdID">The command identifier of a context menu to be displayed.</param>
        public void TranslateAccelerator(ref MsHtmlCustomization.tagMSG lpMsg, ref Guid pguidCmdGroup, uint nCmdID)
        {
            // Turns the virtual key into a character only for A–Z and 0–9. Other keys become a
            // space so they never count as symbol typing. Example: 0x41 gives 'A', while F1 gives
            // ' '.
            Keys keyCode = (Keys)lpMsg.wParam;
            char ch = (char)lpMsg.wParam;
            if (keyCode < Keys.A || keyCode > Keys.Z)
                if (keyCode < Keys.D0 || keyCode > Keys.D9)
                    ch = ' ';
            // As in ShowContextMenu, the COMException's error code is the HRESULT returned: 1
            // leaves the key to MSHTML. Only WM_KEYDOWN is looked at further.
            if (lpMsg.message != 0x100 /* WM_KEYDOWN */)
            {
                throw new COMException("", 1);
            }
            // A non-negative GetAsyncKeyState result means the key's high bit is clear, so Ctrl is
            // up.
            if (GetAsyncKeyState(17) >= 0) /* Ctrl key not pressed */ 
            {
                // User keystrokes target the browser
                try
                {
                    if (char.IsLetterOrDigit(ch) && HasSymbol)
                    {
                        // User pressed a symbol alphanumeric key
                        HTMLDocumentClass doc = _axWebBrowser.Document as HTMLDocumentClass;
                        if (doc != null)
                        {
                            string tag = doc.activeElement.tagName.ToUpper();
                            // Typing in a form field goes to the field. Elsewhere a letter or
                            // digit on a symbol page opens the symbol dialog, starting with that
                            // character.
                            if (tag != "SELECT" && tag != "INPUT" && tag != "TEXTAREA")
                            {
                                StartedTypingSymbol(ch);
                                // Prevent further processing of Accelerator
                                throw new COMException("", 0);
                            }
                        }
                    }
                }
                catch { }
                // enable other keys to function normally
                throw new COMException("", 1);
            }
            /* Ctrl (+ key) pressed */
            lpMsg.wParam &= 0xFF;
            switch (lpMsg.wParam) {
                case 0x4E /* N */: throw new COMException("", 0); // Prevent N
                case 0x56 /* V */: throw new COMException("", 0); // Prevent V
                default: throw new COMException("", 1); // let all other keystrokes go through
            }
        }

        public void GetOptionKeyPath(out string pchKey, uint dw)
        {
            pchKey = "";
        }

        /// <summary>
        /// The drop target and data object are passed back unchanged, so drag-and-drop and
        /// clipboard data behave as MSHTML provides them.
        /// </summary>
        public void GetDropTarget(MsHtmlCustomization.IDropTarget pDropTarget, out MsHtmlCustomization.IDropTarget res)
        {
            res = pDropTarget;
        }

        public void GetExternal(out object res)
        {
            // No window.external object is given to page script.
            res = null;
        }

        public void TranslateUrl(uint dwTranslate, ref ushort res, IntPtr pchURLIn)
        {
        }

        public void FilterDataObject(MsHtmlCustomization.IDataObject pDO, out MsHtmlCustomization.IDataObject res)
        {
            res = pDO;
        }


        /// <summary>
        /// One-shot: disables itself, then lays the form out again once.
        /// </summary>
        private void resizeTimer_Tick(object sender, EventArgs e)
        {
            resizeTimer.Enabled = false;
            this.PerformLayout();
        }

        /// <summary>
        /// One-shot, 500 ms after about:blank loads. If the body is still empty, a "Loading
        /// report..." banner with a sliding bar is written into it.
        /// </summary>
        private void showLoadTimer_Tick(object sender, EventArgs e)
        {
            showLoadTimer.Enabled = false;
            try
            {

                HTMLDocumentClass doc = (HTMLDocumentClass)_axWebBrowser.Document;
                string innerHTML = doc.body.innerHTML;
                if (innerHTML == null || innerHTML.Length == 0)
                {
                    doc.body.style.backgroundColor = (Object)"ButtonFace";
                    doc.body.innerHTML = "<p>&nbsp;</p><p>&nbsp;</p><center><font face=arial size=2>Loading report...<div style='border:inset 2px; width: 300px'><div style='border:solid 0px white; width: 100%'><marquee bgcolor=white behavior=slide direction=right><div style='width:300px; background-color:highlight'>&nbsp;</div></marquee></div>";
                }
            }
            catch { }
        }


        private System.Windows.Forms.Timer resizeTimer;
        private System.Windows.Forms.Timer showLoadTimer;
        private System.ComponentModel.IContainer components;
    }
}
