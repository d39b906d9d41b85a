/*
 * Hosts the WebBrowser ActiveX control in an MDI child form that shows web reports. A report comes
 * either from a raw URL or from a service id, which is resolved through a remotely loaded XML
 * service list. LoadServicePage chooses the path: Navigate fills the service URL template with
 * login, symbol and colour values, then hands PDF links to processPdfUrl and loadPdf, or calls
 * NavigateURL, which drives the control. Browser events feed back into the form: NavigateComplete2
 * keeps the back/forward history, DocumentComplete collects CSV-export links and symbol tags into
 * _securities, and TitleChange sets the caption. After loading about:blank the form registers
 * itself as MSHTML's IDocHostUIHandler, so context menus and keystrokes pass through
 * ShowContextMenu and TranslateAccelerator, while menu commands arrive through ItemClick.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Management;
using System.Net;
using System.Runtime.Remoting;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using System.Xml;
using BelbeNix.BullCharts.Common;
using BelbeNix.BullSignal;
using BelbeNix.ChartsFramework.Data;

using DevComponents.DotNetBar;
using MsHtmlCustomization;
using mshtml;
using System.Security.AccessControl;
using System.Diagnostics;
using BelbeNix.Common;


namespace BelbeNix.ChartsFramework
{
    /// <summary>
    /// Each instance is one browser window in the MDI frame; the menu-state, save and tab-name
    /// members answer the frame through IFormBrowser and IFormChild.
    /// </summary>
    public class FormBrowser : Form, IFormBrowser, BelbeNix.BullCharts.Common.IFormChild, MsHtmlCustomization.IDocHostUIHandler
    {
        /// <summary>
        /// Set on DocumentComplete and cleared on BeforeNavigate2; OnClosing uses it to cancel one
        /// close of a hidden browser and then call Close again.
        /// </summary>
        private bool _delayCloseHackArmed = false;
        private int webBrowserNavigateCount;
        /// <summary>
        /// Re-entry guard for SetFocusToDocumentObject; focusing the document can raise the
        /// GotFocus handlers that call that method again.
        /// </summary>
        private bool _suppressFocus;

        private const string LOADING_TEXT = "Loading...";
        private const string BELBENIXHOMEPAGE_URL = "https://www.vendor.example/";
        /// <summary>
        /// Default location of the service list XML; WebConfigPath lets a registry setting replace
        /// it.
        /// </summary>
        private const string WEBSERVICEINFO_URL = "https://www.vendor.example/remote/service_info_xml.asp?ver=1.0&src=BullCharts";
        /// <summary>
        /// Service list shared by all browser forms; ServiceInfoXml loads it once and keeps it for
        /// the life of the process.
        /// </summary>
        private static XmlDocument _serviceInfoXml;

        /// <summary>
        /// Delegate used to marshal the worker callback onto the UI thread through Invoke.
        /// </summary>
        private delegate void checkHtmlValue();

        #region ProcessWorkingSet
        [System.Runtime.InteropServices.DllImport("KERNEL32.DLL", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        internal static extern bool SetProcessWorkingSetSize(IntPtr pProcess, int dwMinimumWorkingSetSize, int dwMaximumWorkingSetSize);
        [System.Runtime.InteropServices.DllImport("KERNEL32.DLL", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        internal static extern IntPtr GetCurrentProcess();
        /// <summary>
        /// returns true if the specified key is Pressed
        /// </summary>
        /// <param name="vKey">The integer value of a valid virtual key.</param>
        /// <returns></returns>
        [System.Runtime.InteropServices.DllImport("User32.dll")]
        public static extern short GetAsyncKeyState(int vKey);
        #endregion //ProcessWorkingSet

        #region ProtectedMembers
        protected System.ComponentModel.BackgroundWorker bgWorker;

        /// <summary>
        /// Backing store for the Security property; Navigate also assigns it directly, which skips
        /// the setter's reload.
        /// </summary>
        public BelbeNix.BullCharts.Common.Security _security
        {
            get;
            set;
        }
        /// <summary>
        /// Symbols found in symbol tags of the current page; the Copy Symbols and Create Watchlist
        /// commands use this list.
        /// </summary>
        protected SecurityList _securities = new SecurityList();
        /// <summary>
        /// href of the page's first exportCsv tag, or null when the page offers no CSV; Save As CSV
        /// navigates to it.
        /// </summary>
        protected string _csvHref = null;
        /// <summary>
        /// -1 means no icon; any other value is an index into the frame's icon list.
        /// </summary>
        protected int _imageIndex = -1;
        protected string _symbols = "";
        protected string _tabName;
        protected string _param1 = "";
        protected string _titleName = "";
        /// <summary>
        /// Identity of this window for the frame; a new one per instance unless the frame assigns
        /// one through Guid.
        /// </summary>
        protected Guid _guid = Guid.NewGuid();
        protected BelbeNix.BullCharts.Common.WindowStateInfo _oldWindowStateInfo = BelbeNix.BullCharts.Common.WindowStateInfo.Empty;

        /// <summary>
        /// When set before OnLoad, a 50 ms one-shot timer forces a layout pass after loading; popup
        /// windows set it.
        /// </summary>
        protected bool ResizeHack;
        protected AxSHDocVw.AxWebBrowser _axWebBrowser;
        protected AppRoot _appRoot;
        /// <summary>
        /// Page address to load or save; NavigateComplete2 overwrites it with each completed
        /// navigation, and Serialize saves it for service-less and NewsDiary pages.
        /// </summary>
        protected string _url;
        protected System.Windows.Forms.Timer resizeTimer;
        /// <summary>
        /// 500 ms one-shot timer started on about:blank; if the body is still empty when it fires,
        /// it paints a loading bar.
        /// </summary>
        protected System.Windows.Forms.Timer showLoadTimer;
        protected System.ComponentModel.IContainer components;

        /// <summary>
        /// Caption used for PDF pages, and the text appended to the launched address when a NewsPDF
        /// is opened outside the application.
        /// </summary>
        protected string setTitleToThis = "";
        #endregion //ProtectedMembers

        /// <summary>
        /// Restores a window from saved PageInfo. The symbol goes through the Security setter,
        /// which only stores it when the service requires a symbol. Failures while looking up the
        /// icon are ignored.
        /// </summary>
        public FormBrowser(AppRoot appRoot, PageInfo pageInfo)
            : this(appRoot, pageInfo.ServiceName, pageInfo.SymbolRequired)
        {
            if (pageInfo.Symbol != null)
                this.Security = new GenericSecurity(pageInfo.Symbol);
            this._url = pageInfo.Url;
            this.TitleName = pageInfo.Title;
            this._imageIndex = pageInfo.ImageIndex; try { if (_imageIndex != -1) { Icon = appRoot.FormMDI.GetIcon(pageInfo.ImageIndex); } } catch {; }
        }



        public string URL
        {
            get
            {
                return _url;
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
                _symbols = value;
            }
        }

        public string TitleName
        {
            get
            {
                return _titleName;
            }
            set
            {
                _titleName = value;
            }

        }

        public string param1
        {
            get
            {
                return _param1;
            }
            set
            {
                _param1 = value;
            }

        }


        /// <summary>
        /// When true, a change of Security reloads the page, and HasSymbol reports the form as
        /// symbol-based.
        /// </summary>
        public bool _symbolRequired
        {
            get;
            set;
        } = true;

        public string _serviceName
        {
            get;
            set;
        } = String.Empty;

        /// <summary>
        /// Distinct URLs completed in this window, in first-visit order; currentUrlIndex points at
        /// the current one for the back and forward buttons.
        /// </summary>
        private ArrayList urlsVisited = new ArrayList();
        protected int currentUrlIndex = -1;
        private bool _allChartSync = true;
        private string currentURL = "";
        /// <summary>
        /// Base constructor for pages without a service; ServiceName stays null, so LoadServicePage
        /// navigates straight to _url.
        /// </summary>
        public FormBrowser(AppRoot appRoot)
        {
            Logger.Log("init FormBrowser");
            this._appRoot = appRoot;
            InitializeComponent();
            _symbolRequired = false;
            Text = "Loading...";
            ServiceName = null;
            _securities = new SecurityList();
     
        }
        /// <summary>		
        /// Initializes a new instance of the FormBrowser class with the specified web service
        /// </summary>
        /// <param name="serviceName"></param>
        public FormBrowser(AppRoot appRoot, string serviceName, bool symbolRequired)
        {
            // Nothing is loaded here; LoadServicePage is called later, or by the Security setter
            // once the form is visible.
            this._appRoot = appRoot;
            InitializeComponent();
            _symbolRequired = symbolRequired;
            Text = "Loading...";
            ServiceName = serviceName;
            _securities = new SecurityList();
        }

        public FormBrowser(AppRoot appRoot, string serviceName, bool symbolRequired, string setTitleTo)
        {
            this._appRoot = appRoot;
            InitializeComponent();
            _symbolRequired = symbolRequired;
            Text = "Loading...";
            ServiceName = serviceName;
            _securities = new SecurityList();
            setTitleToThis = setTitleTo;

            // For NewsPDF with external PDF opening, the page is opened at once: Navigate launches
            // it in an outside process and closes this form.
            if (BelbeNix.Common.Utils.openPdfOutside && serviceName == "NewsPDF")
            {
                LoadServicePage();
            }
        }

        /// <summary>
        /// Opens an absolute URI with no symbol; chaining to the appRoot constructor leaves
        /// ServiceName null.
        /// </summary>
        public FormBrowser(AppRoot appRoot, Uri initUri, int imageIndex)
            : this(appRoot)
        {
            _url = initUri.AbsoluteUri;
            _symbolRequired = false;
            if (imageIndex != -1)
            {
                try
                {
                    this.Icon = appRoot.FormMDI.GetIcon(imageIndex);
                }
                catch { ;  }
            }
        }

        /// <summary>
        /// When disposing and the browser exists, disposes the control, clears the field so later
        /// handlers see null, and disposes the timer container.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && _axWebBrowser != null)
            {
                _axWebBrowser.Dispose();
                _axWebBrowser = null;
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates only the two timers in the component container; the browser control itself is
        /// built later, in OnLoad.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormBrowser));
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
            // FormBrowser
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(688, 457);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FormBrowser";
            this.ResumeLayout(false);

        }

        /// <summary>
        /// After default handling, a WM_NCLBUTTONDOWN (0xA1) whose WParam hit-test is the caption
        /// (2), system menu (3), minimize (8) or maximize (9) button raises TitleBarClicked, so the
        /// frame hears of clicks on this window's non-client area.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);

            if (m.Msg == 0xA1)
            {
                int test = m.WParam.ToInt32();
                if (test == 2 || test == 8
                    || test == 3 || test == 9)
                {
                    if (_titleBarClicked != null)
                        _titleBarClicked(this, EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// For Market Depth pages whose URL contains the symbol, the URL is cut just after the
        /// symbol and the page's own query string is appended, so the saved window reopens with the
        /// same view. Example: "...?code=ABC&amp;x=1" with symbol ABC becomes "...?code=ABC&amp;"
        /// plus the result of getQueryString.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {

            if (this.TitleName != null && this.TitleName.IndexOf("Depth") > -1
                && this._security != null && this._security.Symbol != null
                && this._url != null && this._url.IndexOf(this._security.Symbol) > -1)
            {
                this._url = this._url.Substring(0, this._url.IndexOf(this._security.Symbol) + this._security.Symbol.Length);
                this._url = this._url + "&" + getQueryString();
            }


            // Runs when the browser is hidden and a document has completed since the last
            // navigation began. This close is cancelled, the flag is cleared, and Close is called
            // again; the second pass runs with the flag off.
            if (_axWebBrowser != null
                && !_axWebBrowser.Visible && _delayCloseHackArmed)
            {
                e.Cancel = true;
                _delayCloseHackArmed = false;
                Close();
            }

        }

        /// <summary>
        /// Asks the page for its state. It injects an input element with id myValue, runs script
        /// that stores generateQueryString() there (or '' when the page has no such function), and
        /// reads the value back. Any failure, including a missing control or document, gives an
        /// empty string.
        /// </summary>
        private string getQueryString()
        {
            if (_axWebBrowser == null)
            {
               return "";
            }

            try
            {
                HTMLDocumentClass aHtmlDocument = (HTMLDocumentClass)_axWebBrowser.Document;

                String retVal = "";

                IHTMLWindow2 myDocParent = aHtmlDocument.parentWindow;
                if (myDocParent != null)
                {
                    
                    try
                    {
                        IHTMLElement inputHolder = aHtmlDocument.createElement("input");
                        inputHolder.id = "myValue";
                        ((IHTMLDOMNode)aHtmlDocument.body).appendChild((IHTMLDOMNode)inputHolder);
                        myDocParent.execScript("document.all['myValue'].value =" +
                            "typeof(generateQueryString)=='function'?generateQueryString():'';", "javascript");

                        retVal = inputHolder.getAttribute("value", 0).ToString();
                    }
                    catch { }
                }

                return retVal;
            }
            catch (Exception)
            {
                return "";
            }

        }
        protected override void OnClosed(System.EventArgs e)
        {
            base.OnClosed(e);
        }

        /// <summary>
        /// Builds the browser control at load time and not in InitializeComponent. It anchors the
        /// control to fill the client area and wires its events before adding it.
        /// </summary>
        protected override void OnLoad(System.EventArgs e)
        {
           
            this.SuspendLayout();

            this.BackColor = Color.White;
            Logger.Log("OnLoad");

            Logger.Log("OnLoad IE"); _axWebBrowser = new AxSHDocVw.AxWebBrowser();
            ((System.ComponentModel.ISupportInitialize)this._axWebBrowser).BeginInit();
            this._axWebBrowser.Location = new System.Drawing.Point(0, 0);
            this._axWebBrowser.Size = this.ClientRectangle.Size;
            this._axWebBrowser.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            this._axWebBrowser.Enabled = true;
            this._axWebBrowser.TabIndex = 0;
            this._axWebBrowser.NavigateError += new AxSHDocVw.DWebBrowserEvents2_NavigateErrorEventHandler(_axWebBrowser_NavigateError);
            this._axWebBrowser.NavigateComplete2 += new AxSHDocVw.DWebBrowserEvents2_NavigateComplete2EventHandler(_axWebBrowser_NavigateComplete2);
            this._axWebBrowser.DocumentComplete += new AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler(_axWebBrowser_DocumentComplete);
            this._axWebBrowser.BeforeNavigate2 += _axWebBrowser_BeforeNavigate2;
            this._axWebBrowser.NewWindow2 += _axWebBrowser_NewWindow2;
            this._axWebBrowser.TitleChange += _axWebBrowser_TitleChange;
            this._axWebBrowser.ProgressChange += new AxSHDocVw.DWebBrowserEvents2_ProgressChangeEventHandler(_axWebBrowser_ProgressChange);
            this._axWebBrowser.WindowClosing += new AxSHDocVw.DWebBrowserEvents2_WindowClosingEventHandler(_axWebBrowser_WindowClosing);
            this._axWebBrowser.GotFocus += new EventHandler(_axWebBrowser_GotFocus);
            this.Controls.Add(this._axWebBrowser);
            ((System.ComponentModel.ISupportInitialize)(this._axWebBrowser)).EndInit();
            // Loading about:blank first creates a document, so SetUIHandler can attach this form
            // as the IDocHostUIHandler. Failures are ignored, which leaves MSHTML's default UI in
            // place.
            try
            {
                object o1 = 0;
                object o2 = String.Empty;
                object o3 = String.Empty;
                object o4 = String.Empty;
                _axWebBrowser.Navigate("about:blank", ref o1, ref o2, ref o3, ref o4);
                ((MsHtmlCustomization.ICustomDoc)_axWebBrowser.Document).SetUIHandler(this);
            }
            catch { }

            SetFocusToDocumentObject();
            this.ResumeLayout();
            UpdateButtonStates();

            // Popup windows set ResizeHack; a single 50 ms tick calls PerformLayout once the form
            // has settled.
            if (ResizeHack)
            {
                resizeTimer.Interval = 50;
                resizeTimer.Enabled = true;
            }
        }


        /// <summary>
        /// Waits 10 seconds on the worker thread, then marshals checkIfDepthPageDisplayValue onto
        /// the UI thread with Invoke.
        /// </summary>
        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            System.Threading.Thread.Sleep(10000);

            this.Invoke(new checkHtmlValue(checkIfDepthPageDisplayValue));
        }


        private void checkIfDepthPageDisplayValue()
        {
        }

        /// <summary>
        /// Form focus is passed on to the HTML document so keyboard input reaches the page.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            SetFocusToDocumentObject();
        }
		#region IFormBrowser Members
      
        /// <summary>
        /// Security 
        /// </summary>
        public BelbeNix.BullCharts.Common.Security Security
        {
            get { return _security; }
            // Only forms that require a symbol accept a new Security, and an equal value is
            // ignored; the page reloads only when the form is visible.
            set
            {
                if (_symbolRequired == true && _security != value)
                {
                    _security = value;
                    if (this.Visible)
                        LoadServicePage();
                }
            }
        }


        System.Drawing.Icon IFormBrowser.Icon
        {
            get { return Icon; }
            set { Icon = value; }
        }

        private string _statusText;
        public string StatusText
        {
            get { return _statusText; }
            // Each change notifies the frame so it can refresh its status display.
            set { _statusText = value; _appRoot.FormMDI.StatusTextChanged(); }
        }

        public string TabName
        {
            // Without an explicit name the template is "$report" for symbol-less pages and
            // "$symbol - $report" otherwise; FormatTabName expands it.
            get
            {
                if (_tabName != null)
                    return _tabName;
                else if (HasSymbol == false)
                    return "$report";
                else
                    return "$symbol - $report";
            }
            set
            {
                _tabName = value;
            }
        }

        public string TabNameFormatters
        {
            // Tab-separated help lines that describe the placeholders FormatTabName supports for
            // this form.
            get
            {
                if (HasSymbol)
                    return "$report\tReport title\r\n$symbol\tCurrent symbol (if any)\r\n$company\tCompany name (if any)";
                else
                    return "$report\tReport title";
            }
        }

        /// <summary>
        /// Expands tab-name placeholders from the caption, split on " - ". Example: caption "ABC -
        /// Company Report - ABC Ltd" with symbol ABC gives report "ABC"; that equals the symbol, so
        /// report becomes "Company Report" and company "ABC Ltd".
        /// </summary>
        public string FormatTabName(string tabName)
        {
            if (HasSymbol)
            {
                string[] split = this.Text.Replace(" - ", "\t").Split('\t');
                string report = split[0];
                string symbol = (Security == null) ? "" : Security.Symbol;
                if (report == symbol)
                    report = split[1];
                string company = (split.Length >= 3) ? split[2] : "";

                // Make sure the name makes sense.
                if (report == null || report == "Loading..." || report.Length == 0)
                    report = "Report";
                // The service name and a following space are removed from the report text before
                // it is substituted.
                return tabName
                    .Replace("$report", report.Replace(ServiceName + " ", ""))
                    .Replace("$company", company)
                    .Replace("$symbol", symbol);
            }
            else
            {
                // Symbol-less pages may also rewrite the caption: an empty caption on the
                // Portfolio service becomes "Online Portfolio", and NewsDiary pages use TitleName
                // or "NewsWatch".
                if (this.Text.Length == 0)
                {
                    if (this.ServiceName == "Portfolio")
                        this.Text = "Online Portfolio";
                }
                else if (ServiceName == "NewsDiary")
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


                return tabName.Replace("$report", this.Text);
            }
        }

        public void ServerUp()
        {
        }

        public void ServerDown()
        {
        }

        public bool HasSymbol
        {
            get { return _symbolRequired; }
        }

        public string ServiceName
        {
            get { return _serviceName; }

            set { _serviceName = value; }
        }

        public int ImageIndex
        {
           
            get { return _imageIndex; }
            set{_imageIndex = value;}
           
        }


        public System.Drawing.Printing.PrintDocument PrintDocument
        {
            get { return null; }
        }

        public bool IsDirty
        {

            get
            {
                return false;
            }
        }

        public bool CanSave
        {
            // Saving is offered only when a PageInfo built from this form carries a service name.
            get
            {
                PageInfo pi = new PageInfo(this);
                return pi.ServiceName != null;
            }
        }

        public DialogResult PromptSaveForClose(bool ask)
        {
            return DialogResult.OK;
        }

        public void SuppressPromptSave()
        {
        }

        public Guid Guid
        {
            get { return _guid; }
            set { _guid = value; }
        }

        public BelbeNix.BullCharts.Common.WindowStateInfo OldWindowStateInfo
        {
            get { return _oldWindowStateInfo; }
            set { _oldWindowStateInfo = value; }
        }

        public bool AllChartSync
        {
            get { return _allChartSync; }
            set { _allChartSync = value; }
        }

        public bool ShowProgressBar
        {
            get { return false; }
        }

        /// <summary>
        /// Raised from WndProc for clicks on the title bar and caption buttons.
        /// </summary>
        protected EventHandler _titleBarClicked = null;
        public EventHandler TitleBarClicked
        {
            get { return _titleBarClicked; }
            set { _titleBarClicked = value; }
        }

#endregion

		#region Private Methods
		/// <summary>
		/// Builds the report URL from the service template and opens it. Placeholders are filled in
		/// order: background colour, user id, plain then encoded password, symbol; the symbol list
		/// and param1 are then appended. For non-Depth services, a stored _url that already holds
		/// the symbol wins, so a saved page reopens where it was.
		/// </summary>
		private void Navigate( string serviceName, string uid, string pwd, BelbeNix.BullCharts.Common.Security symbol)
		{
			string url;
			try
			{
				url = GetServiceUrl(serviceName);
			}
			catch( Exception e )
			{
               
                // Any failure to read the service list or to find the service ends here, with a
                // warning and no navigation.
                Text = "Could not load report";

                MessageBox.Show("The web report \"" + serviceName + "\" could not be loaded." +
					"\r\nPlease ensure that you are connected to the Internet, or try" +
					"\r\nrestarting " + Preferences.AppName + ". If problems persist, contact CydeTo." +
					"\r\n\r\nDetails:\r\n" + e.Message,
					Preferences.AppName,
					MessageBoxButtons.OK,
					MessageBoxIcon.Warning);
				return;
			}

			// A registry setting switches the template from the encoded pwx parameter to the plain
			// pw parameter; the replacements below then fill it with the URL-encoded password.
			if ( Registry.GetSetting("DontEncryptPW", false) == true )
				url = url.Replace( "pwx=", "pw=" );

			// %BGCOL% becomes the system control colour as six hex digits; for example R=240,
			// G=240, B=240 gives "F0F0F0".
			if ( url.IndexOf( "%BGCOL%" ) >= 0 )
			{
				string col = string.Format( "{0:X2}{1:X2}{2:X2}",
					SystemColors.Control.R,
					SystemColors.Control.G,
					SystemColors.Control.B );
				url = url.Replace( "%BGCOL%", UrlEncode(col) );
			}
			url = url.Replace( "%USERID%", UrlEncode(uid) );
			url = url.Replace( "pw=%PASSWORD%", "pw="+ UrlEncode(pwd) );
			// Only the pwx form receives the PasswordEncode value.
			if ( url.IndexOf( "pwx=%PASSWORD%" ) > 0 )
         {
				url = url.Replace( "pwx=%PASSWORD%", "pwx=" + PasswordEncode(pwd) );
         }
         // With a symbol, it is encoded into the URL and also stored as this form's security;
         // without one, the placeholder is removed.
         if ( symbol != null )
			{
				url = url.Replace( "%SYMBOL%", UrlEncode(symbol.Symbol) );
				this._security = new BelbeNix.ChartsFramework.Data.GenericSecurity(symbol.Symbol);
			}
			else
				url = url.Replace( "%SYMBOL%", "" );
			// Templates with a symbols= parameter receive the Symbols list. Lists of more than 300
			// entries are cut to the first 300: the loop puts a comma before every entry after the
			// first, so 301 entries become 300 comma-separated ones, and Symbols keeps the
			// shortened list.
			if ( url.IndexOf( "symbols=" ) > -1 )
			{
				String[] symbols = Symbols.Split(',');

				if (symbols.Length > 300)
				{
					this.Symbols = "";
					string s = "";
					for (int i = 0; i < 300; i++)
					{
						Symbols += s + symbols[i];
						if (s.Length == 0)
							s = ",";
					}
				}

				url += Symbols;
			}
			if (param1.Length > 0)
			{
				url += param1;
			}

			// Reuse the stored URL when it already names this symbol, except for Depth services,
			// which are rebuilt from the template.
			if (_url != null && symbol != null && _url.IndexOf(symbol.Symbol) > -1 && serviceName.IndexOf("Depth") == -1)
			{
				url = _url;
			}
			// Addresses containing headlinediary are rewritten to the newswatch/newswatch path.
			if (url.IndexOf("headlinediary") > -1)
			{
				url = url.Replace("headlinediary", "newswatch/newswatch");
			}
			// With external PDF opening for NewsPDF, the URL plus setTitleToThis goes to the
			// shell, and this window closes without navigating.
			if (BelbeNix.Common.Utils.openPdfOutside && serviceName == "NewsPDF")
			{

				System.Diagnostics.Process.Start(url + setTitleToThis);
				Close();
				return;
			}



			// Only the part before '?' is logged, so the query holding the login values is not
			// written to the log.
			Logger.Log("Ready to Navigate to " + url.Split('?')[0]);
			// processPdfUrl handles PDF links and vendor PDF-viewer links itself; everything else
			// loads in the control.
			if (!processPdfUrl(url))
				NavigateURL(url);
		}
        /// <summary>
        /// Connects the data agent first when it is not logged in, since the login values go into
        /// the URL. With no service, or NewsDiary with a stored URL, it navigates to _url with the
        /// login added; any other service is built by Navigate with the current Security.
        /// </summary>
        public virtual void LoadServicePage()
        {

            Agent.DataAgent _connection = BelbeNix.BullSignal.RemotingAgent.DataAgent;
            if (_connection.LoggedIn == false)
            {
                _connection.Connect();
            }
            if (ServiceName == null)
            {
                if (_url != null)
                {
                    NavigateURL(_url, _connection.UserID, _connection.PassWD);
                }
            }
            else if(ServiceName.Equals("NewsDiary") && _url != null)
            {
                NavigateURL(_url, _connection.UserID, _connection.PassWD);
            }
            else
            {
                Navigate(ServiceName, _connection.UserID, _connection.PassWD, Security);
            }
        }
        public virtual void NavigateURL(string url, string uid, string pwd)
        {       
                string lowerUrl = url.ToLower();
                string nUrl = url;
                if (lowerUrl.IndexOf("station-vendor.example") > 0 ||
                    lowerUrl.IndexOf("charts-vendor.example") > 0 ||
                    lowerUrl.IndexOf("vendor.example") > 0)
                {
                    if (lowerUrl.IndexOf("&id=") == -1 && lowerUrl.IndexOf("?id=") == -1)
                    {
                        if (lowerUrl.IndexOf("?") == -1)
                            nUrl = url + "?id=" + UrlEncode(uid) + "&pwx=" + PasswordEncode(pwd);
                        else
                            nUrl = url + "&id=" + UrlEncode(uid) + "&pwx=" + PasswordEncode(pwd);
                    }
                }
                NavigateURL(nUrl);
           
        }

        /// <summary>
        /// Resets per-page state before loading, since DocumentComplete refills it for the new
        /// page: the CSV link, the collected symbols, and the Save As CSV menu item.
        /// </summary>
        public virtual void NavigateURL(string URL)
		{
            currentURL = URL;
            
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
				// Until OnLoad has created the control, this only records the URL.
				if (_axWebBrowser != null)
				{
					object missing = null;
					this._axWebBrowser.Navigate( URL, ref missing, ref missing, ref missing, ref missing);
				}
				// _url is set only when it is empty, so the first requested address is kept until
				// NavigateComplete2 replaces it.
				if (_url == null)
					this._url = URL;
			}
			catch( Exception ex )
			{
				ex.ToString();
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}
         
     
		private void ReNewBrowser(string urlStr)
		{           
        }

		private void RenewBrowser2(string urlStr)
		{          
         }

		/// <summary>
		/// Opens the symbol picker already holding the typed character. On OK the new security goes
		/// to both the frame's symbol bar and this form, whose Security setter reloads the page.
		/// </summary>
		private void StartedTypingSymbol(char ch)
		{
			using ( SymbolDialog sd = new SymbolDialog() )
			{
				sd.Text = "Change Symbol";
				sd.StartedTyping = ch.ToString();
				if ( sd.ShowDialog(this) == DialogResult.OK )
				{
					_appRoot.FormMDI.SymbolBarSecurity = sd.Security;
					this.Security = sd.Security;
				}
			}
		}

		/// <summary>
		/// Returns the WebServiceInfo.xml that is on the webserver.
		/// </summary>
		private static XmlDocument ServiceInfoXml
		{
			get
			{
				// Double-checked lock: the outer null test skips locking once loaded, and the
				// inner test stops two threads from loading the document twice. DTDs are ignored
				// while reading. A load failure throws to the caller and leaves the cache empty,
				// so the next call tries again.
				if ( _serviceInfoXml == null )
				{
					lock ( typeof(FormBrowser) )
					{
						if ( _serviceInfoXml == null )
						{
							string path = WebConfigPath;
							XmlDocument doc = new XmlDocument();
							XmlReaderSettings settings = new XmlReaderSettings();
							settings.DtdProcessing = DtdProcessing.Ignore;
							using ( XmlReader reader = XmlReader.Create( path, settings ) )
								doc.Load( reader );
							_serviceInfoXml = doc;
						}
					}
				}
				return _serviceInfoXml;
			}
		}
		public static string WebConfigPath
		{
			// Registry setting WebConfigPath, falling back to the built-in service list URL.
			get { return Registry.GetSetting(
						"WebConfigPath", DefaultWebConfigPath, true); }
		}
		public static string DefaultWebConfigPath
		{
			get { return WEBSERVICEINFO_URL; }
		}

		/// <summary>
		/// Resolves a service id to a full URL: a server base chosen from the servers/server
		/// entries plus the url attribute of the matching services/service entry. Throws
		/// ApplicationException when there are no servers or no such service.
		/// </summary>
		private string GetServiceUrl( string serviceID )
		{
			XmlDocument doc = ServiceInfoXml;

			// Get the list of servers.
			XmlNodeList servers = doc.DocumentElement.SelectNodes( "./servers/server" );
			if ( servers.Count == 0 )
				throw new ApplicationException( "No servers were found in web component config file." );

			// Select a server for use for this session.
			int chosenServer = (int)(DateTime.Now.Ticks % servers.Count);
			// The server index is the current tick count modulo the server count, spreading
			// sessions across servers; for example, tick count 10 with 3 servers gives index 1,
			// the second server.
			string serverUrl = servers[chosenServer].InnerText;

			// Get the service relative URL.
            if (serviceID.Equals("DynamicDepth2"))
            {
                // DynamicDepth2 falls back to DynamicDepth on OS major version 5, or when an
                // olddepth.txt file sits in the application folder.
                string xPath = System.AppDomain.CurrentDomain.BaseDirectory + "olddepth.txt";
                if(Environment.OSVersion.Version.Major == 5 || System.IO.File.Exists(xPath)){
                    serviceID = "DynamicDepth";}
            }
         
            // NewsDiary and DynamicDepth2 ignore the chosen server and use a fixed host.
            if (serviceID.Equals("NewsDiary") || serviceID.Equals("DynamicDepth2"))
            {
                serverUrl = "http://watchlist.charts-vendor.example/";
            }
			XmlNode url = doc.DocumentElement.SelectSingleNode(
				"./services/service[@id='"+serviceID+"']/@url" );
			if ( url == null )
				throw new ApplicationException(
					"The service "+serviceID+" could not be found in the config file." );

			return serverUrl + url.Value;
		}

		private string UrlEncode(string value)
		{
			return System.Web.HttpUtility.UrlEncode(value);
		}

		/// <summary>
		/// Uppercases the password, passes it to Activation.GetMd5Sum, uppercases that result and
		/// URL-encodes it; this is the value sent as pwx.
		/// </summary>
		private string PasswordEncode(string password)
		{
			return UrlEncode(Activation.GetMd5Sum(password.ToUpper()).ToUpper());
		}

		// The hosts NavigateURL adds the login to; a PDF viewer link elsewhere gets no login.
		private static bool IsVendorHost(string url)
		{
			return Misc.IsHostIn(url, "station-vendor.example", "charts-vendor.example", "vendor.example");
		}

		#endregion

		#region Commands
		/// <summary>
		/// Runs a menu or toolbar command. Toolbar button names are mapped to their GlobalName, and
		/// a "Context" suffix is cut so context-menu items run the same case as the main menu.
		/// Clipboard, print and selection commands go to the control through ExecWB, and COM errors
		/// from the control are ignored.
		/// </summary>
		public void ItemClick( string itemName, object item )
		{
			if (itemName.IndexOf("buttonItem") > -1)
            { itemName = ((DevComponents.DotNetBar.ButtonItem)item).GlobalName; }
			if (itemName.IndexOf("Context") > -1)
				itemName = itemName.Substring(0,itemName.IndexOf("Context"));
			object missing = null;
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				switch( itemName )
				{
					case "FormCut":
						if ( _axWebBrowser != null )
							_axWebBrowser.ExecWB( SHDocVw.OLECMDID.OLECMDID_CUT, SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT, ref missing, ref missing );
						break;

					case "FormCopy":
					case "GlobalCopy":
						if ( _axWebBrowser != null )
							_axWebBrowser.ExecWB( SHDocVw.OLECMDID.OLECMDID_COPY, SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT, ref missing, ref missing );
						break;

					case "FormPaste":
						if ( _axWebBrowser != null )
							_axWebBrowser.ExecWB( SHDocVw.OLECMDID.OLECMDID_PASTE, SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT, ref missing, ref missing );
						break;
					case "Delete":
						if ( _axWebBrowser != null )
							_axWebBrowser.ExecWB( SHDocVw.OLECMDID.OLECMDID_DELETE, SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT, ref missing, ref missing );
						break;

					case "FormSelectAll":
						if ( _axWebBrowser != null )
							_axWebBrowser.ExecWB( SHDocVw.OLECMDID.OLECMDID_SELECTALL, SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT, ref missing, ref missing );
						break;

					case "FormPrint":
						// Printing and page setup run only when the control reports the print
						// command as enabled.
						if ( IsPrinterEnabled() && _axWebBrowser != null)
							_axWebBrowser.ExecWB( SHDocVw.OLECMDID.OLECMDID_PRINT , SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_PROMPTUSER, ref missing, ref missing);
						break;

					case "FormPrintPreview":
						if ( this.IsPrinterEnabled() == true )
							this._axWebBrowser.ExecWB( SHDocVw.OLECMDID.OLECMDID_PRINTPREVIEW , SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT, ref missing, ref missing);
						break;

					case "FormPageSetup":
						if ( IsPrinterEnabled() && _axWebBrowser != null )
							_axWebBrowser.ExecWB( SHDocVw.OLECMDID.OLECMDID_PAGESETUP, SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT, ref missing, ref missing);
						break;

					case "FormChangeSymbol":
						PromptChangeSymbol();
						break;
					case "FormSaveAsCSV":
						// With no CSV link the menu item is hidden again; otherwise the browser
						// navigates to the CSV address.
						if ( _csvHref == null )
							_appRoot.FormMDI.SetItemVisible("FormSaveAsCSV", false);
						else
							NavigateURL( _csvHref );
						break;
					case "FormCreateAsWatchList":
						WatchListGroup.CreateAsWatchList( _securities, this.Text, _appRoot );
						break;
					case "FormCopySymbols":
						Misc.CopySecuritiesToClipboard( _securities );
						break;
					case "BrowserBack":
						if ( _axWebBrowser != null )
							_axWebBrowser.GoBack();
						break;
					case "BrowserForward":
						if ( _axWebBrowser != null )
							_axWebBrowser.GoForward();
						break;
					case "BrowserStop":
						if ( _axWebBrowser != null )
							_axWebBrowser.Stop();
						break;
					case "BrowserRefresh":
						if ( _axWebBrowser != null )
						{
							// REFRESH_COMPLETELY asks the control to reload the page without using
							// cached copies.
							object level = (int)SHDocVw.RefreshConstants.REFRESH_COMPLETELY;
							_axWebBrowser.Refresh2( ref level );
						}
						break;
				}
			}
			catch( System.Runtime.InteropServices.COMException ) {}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		/// <summary>
		/// Tells the frame which commands this window supports. Names are normalised as in
		/// ItemClick, and every command starting with Browser is shown.
		/// </summary>
		public bool CanSeeItem( string itemName, object item )
		{
			if (itemName.IndexOf("Context")>-1)
				itemName = itemName.Substring(0, itemName.IndexOf("Context"));

            if (itemName.IndexOf("buttonItem") > -1 && item is DevComponents.DotNetBar.ButtonItem)
            { itemName = ((DevComponents.DotNetBar.ButtonItem)item).GlobalName; }

            if (itemName.StartsWith("Browser"))
            {
                return true;
            }
			switch( itemName )
			{
				case "FormCut":
				case "FormCopy":
				case "FormPaste":
				case "GlobalDelete":
				case "FormSelectAll":
				case "FormPrint":
				case "FormPrintPreview":
				case "FormPageSetup":
				case "FormSaveAsCSV":
                case "FormExport":
                case "FormChangeSymbol":
				case "FormCopySymbols":
				case "FormCreateAsWatchList":
					return true;
			}
			return false;
		}

		/// <summary>
		/// Mirrors the control's command status into the frame's menu, with one OLECMDID query per
		/// item. Copy Symbols and Create Watchlist appear only when more than one symbol was found;
		/// Save As CSV and Export appear only when the page offered a CSV link.
		/// </summary>
		public void UpdateButtonStates()
		{
			if ( _axWebBrowser != null )
			{
				// The menu state is set to match the underlying web browser.
				SetItemEnabled("FormSelectAll", SHDocVw.OLECMDID.OLECMDID_SELECTALL);
				SetItemEnabled("GlobalDelete", SHDocVw.OLECMDID.OLECMDID_DELETE);
				SetItemEnabled("FormPaste", SHDocVw.OLECMDID.OLECMDID_PASTE);
				SetItemEnabled("FormCut", SHDocVw.OLECMDID.OLECMDID_CUT);
				SetItemEnabled("FormCopy", SHDocVw.OLECMDID.OLECMDID_COPY);
				SetItemEnabled("FormPrintPreview", SHDocVw.OLECMDID.OLECMDID_PRINTPREVIEW);
				SetItemEnabled("FormPrint", SHDocVw.OLECMDID.OLECMDID_PRINT);
				SetItemEnabled("FormPageSetup", SHDocVw.OLECMDID.OLECMDID_PAGESETUP);
				SetItemEnabled("BrowserRefresh", SHDocVw.OLECMDID.OLECMDID_REFRESH);
			}
			else
			{
				// Without a control, Refresh stays enabled.
				SetItemEnabled("BrowserRefresh", true);
			}

			// Our own menu items.
			SetItemEnabled("FormCopySymbols", true);
			SetItemEnabled("FormCreateAsWatchList", true);
			SetItemEnabled("FormSaveAsCSV", true);
            SetItemEnabled("FormExport", true);
            SetItemVisible("FormCopySymbols", _securities.Count > 1 );
			SetItemVisible("FormCreateAsWatchList", _securities.Count > 1 );
			SetItemVisible("FormSaveAsCSV", _csvHref != null );
            SetItemVisible("FormExport", _csvHref != null);
            // Our top level delete link
            SetItemEnabled("FormDelete", SHDocVw.OLECMDID.OLECMDID_DELETE);

		}

		/// <summary>
		/// QueryStatusWB returns OLECMDF flags, and bit 0x2 means enabled. Example: status 3
		/// (supported and enabled) enables the item, while status 1 (supported only) disables it.
		/// Any COM error disables the item.
		/// </summary>
		private void SetItemEnabled( string name, SHDocVw.OLECMDID cmdID )
		{
			try
			{
				SHDocVw.OLECMDF state = _axWebBrowser.QueryStatusWB( cmdID );
				int OLECMDF_ENABLED = 0x2;
				bool enabled = (((int)state) & OLECMDF_ENABLED) == OLECMDF_ENABLED;
				SetItemEnabled( name, enabled );
			}
			catch
			{
				SetItemEnabled( name, false );
			}
		}

		private void SetItemEnabled( string name, bool enabled )
		{
			_appRoot.FormMDI.SetItemEnabled( name, enabled );
		}

		private void SetItemVisible( string name, bool visible )
		{
			_appRoot.FormMDI.SetItemVisible( name, visible );
		}

		#endregion

		#region Hacks for layout
		public void AfterFloatChange()
		{
		}
		#endregion
        public void PromptChangeSymbol()
        {
            using (SymbolDialog sd = new SymbolDialog())
            {
                sd.Text = "Change Symbol";
                if (sd.ShowDialog(this) == DialogResult.OK)
                {

                    _appRoot.FormMDI.SymbolBarSecurity = sd.Security;
                    this.Security = sd.Security;
                }
            }
        }
		/// <summary>
		/// Moves focus into the HTML document only when the form or the control already holds it.
		/// _suppressFocus blocks re-entry while the call runs and is reset in finally, even when
		/// the document cast or the focus call throws.
		/// </summary>
		private void SetFocusToDocumentObject()
		{
			if ( _suppressFocus )
				return;
			try
			{
				_suppressFocus = true;
				if (Focused || _axWebBrowser.Focused )
					((HTMLDocumentClass)_axWebBrowser.Document).focus();
			}
			catch
			{}
			finally
			{
				_suppressFocus = false;
			} 
		}
        public void DatabaseUpdated()
		{
		}

		/// <summary>
		/// PageInfo captures the service and window state. The raw URL is saved only for
		/// service-less and NewsDiary pages, whose address is not rebuilt from a service template.
		/// </summary>
		public object Serialize()
		{
			PageInfo info = new PageInfo(this);
			if (info.ServiceName == null)
				info.Url = this._url;
			else if (info.ServiceName.Equals("NewsDiary"))
				info.Url = this._url;
			return info;
		}
		#region Helper Methods

		private bool IsPrinterEnabled()
		{
            // True when the control reports the print command as enabled; it needs the control to
            // exist.
            return ((int)this._axWebBrowser.QueryStatusWB(SHDocVw.OLECMDID.OLECMDID_PRINT) & (int)SHDocVw.OLECMDF.OLECMDF_ENABLED) != 0;
		}
        /// <summary>
        /// Writes a DWORD named after the executable under the current user's browser
        /// FeatureControl key for the given feature, creating the key when it is missing.
        /// </summary>
        private void SetBrowserFeatureControlKey(string feature, string appName, uint value ) {
      
        using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(
        String.Concat( @"Software\Microsoft\Internet Explorer\Main\FeatureControl\", feature ),
        Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree))
        {
            key.SetValue(appName, value, Microsoft.Win32.RegistryValueKind.DWord);
        }
    }
        /// <summary>
        /// Sets per-process browser feature flags for this executable, starting with the document
        /// emulation mode. It returns early when running inside devenv.exe or XDesProc.exe, so
        /// those host executables get no entries.
        /// </summary>
        private void SetBrowserFeatureControl()
        {
            // http://msdn.microsoft.com/en-us/library/ee330730.aspx#browser_emulation
            string appName = System.IO.Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);
          
            if (string.Compare(appName, "devenv.exe", true) == 0 || string.Compare(appName, "XDesProc.exe", true) == 0)
            {
                return;
            }
            SetBrowserFeatureControlKey("FEATURE_BROWSER_EMULATION", appName, GetBrowserEmulationMode());


            SetBrowserFeatureControlKey("FEATURE_AJAX_CONNECTIONEVENTS", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_ENABLE_CLIPCHILDREN_OPTIMIZATION", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_MANAGE_SCRIPT_CIRCULAR_REFS", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_DOMSTORAGE ", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_GPU_RENDERING ", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_IVIEWOBJECTDRAW_DMLT9_WITH_GDI  ", appName, 0);
            SetBrowserFeatureControlKey("FEATURE_DISABLE_LEGACY_COMPRESSION", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_LOCALMACHINE_LOCKDOWN", appName, 0);
            SetBrowserFeatureControlKey("FEATURE_BLOCK_LMZ_OBJECT", appName, 0);
            SetBrowserFeatureControlKey("FEATURE_BLOCK_LMZ_SCRIPT", appName, 0);
            SetBrowserFeatureControlKey("FEATURE_DISABLE_NAVIGATION_SOUNDS", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_SCRIPTURL_MITIGATION", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_SPELLCHECKING", appName, 0);
            SetBrowserFeatureControlKey("FEATURE_STATUS_BAR_THROTTLING", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_TABBED_BROWSING", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_VALIDATE_NAVIGATE_URL", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_WEBOC_DOCUMENT_ZOOM", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_WEBOC_POPUPMANAGEMENT", appName,0);
            SetBrowserFeatureControlKey("FEATURE_WEBOC_MOVESIZECHILD", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_ADDON_MANAGEMENT", appName, 0);
            SetBrowserFeatureControlKey("FEATURE_WEBSOCKET", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_WINDOW_RESTRICTIONS ", appName, 0);
            SetBrowserFeatureControlKey("FEATURE_XMLHTTP", appName, 1);
    }
/// <summary>
/// Reads the installed browser version from svcVersion, else Version, and maps its major number to
/// an emulation value: 7 to 7000, 8 to 8000, 9 to 9000, 10 to 10000, anything else to 11000.
/// Example: "11.0.9600" gives 11 and so 11000. A major part that does not parse leaves 0, which
/// also gives 11000; a missing value throws.
/// </summary>
private uint GetBrowserEmulationMode()
    {
        int ieVersion = 7;
        using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Internet Explorer",
            Microsoft.Win32.RegistryKeyPermissionCheck.ReadSubTree,
            System.Security.AccessControl.RegistryRights.QueryValues))
        {
            object versionObj = (key.GetValue("svcVersion") ?? key.GetValue("Version"));
            if (versionObj == null)
                throw new ApplicationException("Microsoft Internet Explorer is required!");
            int.TryParse(versionObj.ToString().Split('.')[0], out ieVersion);
        }
        uint mode = 11000; // Internet Explorer 11.
        switch (ieVersion)
        {
            case 7:
               
                mode = 7000; // Internet Explorer 7. Webpages containing standards-based !DOCTYPE directives are displayed in IE7 Standards mode.
                break;
            case 8:
               
                mode = 8000; // Internet Explorer 8. Webpages containing standards-based !DOCTYPE directives are displayed in IE8 mode.
                break;
            case 9:
               
               mode = 9000; // Internet Explorer 9. Webpages containing standards-based !DOCTYPE directives are displayed in IE9 mode.
                break;
            case 10:

                mode = 10000; // Internet Explorer 10. Webpages containing standards-based !DOCTYPE directives are displayed in IE10 mode.
                break;

        }
      
        return mode;
    }
        /// <summary>
        /// Navigates to a URL.
        /// </summary>
        /// <param name="theURL"></param>
        public void GotoURL(String theURL)
        {                    
            // Navigates directly: unlike NavigateURL, it needs the control to exist and skips the
            // state reset and login handling.
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                object nul = null;
                _axWebBrowser.Navigate(theURL, ref nul, ref nul, ref nul, ref nul);

            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }


        /// <summary>
        /// Sets the caption to the symbol plus "Market Depth" for Depth services (for example "ABC
        /// - Market Depth") and to empty otherwise, then syncs the back/forward items and focus.
        /// </summary>
        private void LoadingComplete()
        {
            String symbol = "";
            if (Security != null)
            { symbol = Security.Symbol + " - "; }
            String title = "";
            if (ServiceName.IndexOf("Depth") > -1){
            
            title =  (symbol +"Market Depth");
            }
    
            this.Text =  title;

            SetItemEnabled("BrowserBack", (currentUrlIndex > 0));
            SetItemEnabled("BrowserForward", (currentUrlIndex < urlsVisited.Count - 1));          
            SetFocusToDocumentObject();
        }

        private void onLoadingSetup()
        {
            this.Text = "Loading";      
        }
        #endregion

        #region ImplementIDocHostUIHandler

        /// <summary>
        /// Opens a popup as a new browser window in the frame and returns that window's control
        /// through ppDisp, so the page's new window loads there. The child's control is created in
        /// its OnLoad, so this relies on AddWindow having loaded it; errors are shown in a message
        /// box.
        /// </summary>
        private void _axWebBrowser_NewWindow2(object sender, AxSHDocVw.DWebBrowserEvents2_NewWindow2Event e)
        {
            try
            {
                Logger.Log("Opening a new Window");
                FormBrowser fb = new FormBrowser(_appRoot);
                    fb.ResizeHack = true;
                    _appRoot.FormMDI.AddWindow(fb);
                    e.ppDisp = fb._axWebBrowser.Application;
            }
            catch (Exception aException)
            {
                System.Windows.Forms.MessageBox.Show("Error on opening a new Window: " + aException.ToString());
            }
        }


        /// <summary>
        /// Opens the popup URL in a new framed window by navigating it, without handing over the
        /// control.
        /// </summary>
        private void _axWebBrowser_NewWindow3(ref object pDisp, ref bool cancel, uint flags, string urlContenxt, String url)
        {
            FormBrowser fb = new BelbeNix.ChartsFramework.FormBrowser(_appRoot);
            fb.ResizeHack = true;
            _appRoot.FormMDI.AddWindow(fb);
            fb.NavigateURL(url);
        }

        /// <summary>
        /// A title that is a URL or about:blank means no real title yet: PDF addresses show
        /// setTitleToThis or "PDF file", others "Loading...". Real titles get the symbol in front
        /// unless they already contain it; symbol ABC and title "Announcements" give "ABC
        /// Announcements". NewsDiary and Portfolio always override the caption.
        /// </summary>
        private void _axWebBrowser_TitleChange(object sender, AxSHDocVw.DWebBrowserEvents2_TitleChangeEvent e)
        {
            
            if (e.text.StartsWith("http://") || e.text == "about:blank")
            {
                if (e.text.IndexOf(".pdf") > -1)
                {
                    if (setTitleToThis != null && setTitleToThis.Length > 0) {
                        this.Text = setTitleToThis;
                    } else {
                        this.Text = "PDF file";
                    }
                }
                else
                    this.Text = "Loading...";
            }
            else
            {
                string s2 = "";
                if (Security != null && e.text.IndexOf(Security.Symbol) == -1)
                    s2 = Security.Symbol + " ";
                Text = s2 + e.text;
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
                this.Text = "Online Portfolio";
        }

        private String getRedirect(string _url){
           
            HttpWebRequest wr = (HttpWebRequest)WebRequest.Create(_url);
            wr.AllowAutoRedirect = false;
            // We don't actually need a response.  The redirect URL is in the headers.
            string s = "";
            using (HttpWebResponse response = (HttpWebResponse)wr.GetResponse())
            {
                s = response.Headers["Location"];
            }

            if (s == null)
            {
                return _url;
            }


            string redirectURL = "";
            if (s.Substring(0, 1) == "/")
            {
                redirectURL = "http://" + wr.Host;
            }
            else
            {
                String[] splitup = _url.Split('/');
                String sl = "/";

                for (int i = 0; i < splitup.Length - 1; i++)
                {
                    redirectURL += splitup[i] + sl;
                }
            }
            s = (redirectURL + s);
            return s;
        }



        /// <summary>
        /// Returns true when the URL was handled as a PDF. Vendor-hosted popup_viewer.asp links get
        /// the login appended and two redirects resolved to reach the file; any other address
        /// containing .pdf goes to loadPdf unchanged.
        /// </summary>
        private Boolean processPdfUrl(String _url)
        {
            Boolean retVal = false;
            Logger.Log("Processing PdfUrl: " + _url.Split('?')[0]);
            if (_url.ToLower().IndexOf("popup_viewer.asp") > -1 && IsVendorHost(_url))
            {               
                 Agent.DataAgent _connection = BelbeNix.BullSignal.RemotingAgent.DataAgent;
                String s = "&id=" + _connection.UserID + "&pwx=" + PasswordEncode(_connection.PassWD);
                _url = _url + s;
                _url = getRedirect(_url);
                _url = getRedirect(_url);
                
                loadPdf(_url);
                retVal = true;
            }
            else if (_url.ToLower().IndexOf(".pdf") > -1)
            {
                loadPdf(_url);
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// Catches PDF links before the control loads them and handles them as processPdfUrl does,
        /// leaving the navigation itself uncancelled. For other pages it shows the wait cursor and
        /// disarms the close hack until the document completes.
        /// </summary>
        private void _axWebBrowser_BeforeNavigate2(object sender, AxSHDocVw.DWebBrowserEvents2_BeforeNavigate2Event e)
        {
         
            string _url = e.uRL.ToString();
            BelbeNix.Common.Logger.Log("_axWebBrowser_BeforeNavigate2 Navigating to " + _url.Split('?')[0]);            
       


            if (_url.ToLower().IndexOf("popup_viewer.asp") > -1 && IsVendorHost(_url))
            {
                e.cancel = false;
                  Agent.DataAgent _connection = BelbeNix.BullSignal.RemotingAgent.DataAgent;
                String s = "&id=" + _connection.UserID + "&pwx=" + PasswordEncode(_connection.PassWD);
                _url = _url + s;
                _url = getRedirect(_url);
                _url = getRedirect(_url);
                loadPdf(_url);
                return;
            }
            else if (_url.ToLower().IndexOf(".pdf") > -1)
            {
                loadPdf(_url);
                return;
            }
            Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            _delayCloseHackArmed = false;
            
        }

        /// <summary>
        /// Opens a PDF outside this window, for absolute http or https addresses only. Without the
        /// PdfReader setting the address goes to the shell; with it, the file is downloaded to the
        /// temp folder and the saved file is opened. This form closes in both cases, and download
        /// errors are shown in a message box.
        /// </summary>
        private void loadPdf(String _url){
            Uri pdfUri;
            if (!Uri.TryCreate(_url, UriKind.Absolute, out pdfUri)
                || (pdfUri.Scheme != Uri.UriSchemeHttp && pdfUri.Scheme != Uri.UriSchemeHttps))
            {
                Logger.Log("Not opening PDF from unsupported address " + _url.Split('?')[0]);
                return;
            }

            if (!Registry.GetSetting("PdfReader", false))
            {
                System.Diagnostics.Process.Start(_url);
                Close();
                return;
            }

            // Download the file.
            string path = "";
            try
            {
                Logger.Log("Downloading PDF From " + _url.Split('?')[0]);
                WebClient wc = new WebClient();
                byte[] data = wc.DownloadData(_url);
                // The file name is the last URL segment with '%' removed and the extension forced
                // to .pdf; "report%20q1.pdf" becomes "report20q1.pdf", and "notice.htm" becomes
                // "notice.pdf".
                string temppath = System.IO.Path.GetFileName(_url).Replace("%", "");
                if (!string.Equals(System.IO.Path.GetExtension(temppath), ".pdf", StringComparison.OrdinalIgnoreCase))
                    temppath = System.IO.Path.ChangeExtension(temppath, ".pdf");
                   path = System.IO.Path.GetTempPath() + temppath;
                Logger.Log("Writing PDF to " + path);
                System.IO.File.WriteAllBytes(path, data);
                Logger.Log("Closing the download window ");
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show("Error: " + e.ToString());
            }
            Close();
            if (path.Length > 0)
                System.Diagnostics.Process.Start(path);

        }

        /// <summary>
        /// On about:blank, the page is tinted and the loading timer started. For real pages the
        /// timer stops, and the URL joins the history or, if seen before, becomes current again.
        /// With history [A, B], a return to A sets index 0, which disables Back and enables
        /// Forward. A page whose body HTML is null closes the window.
        /// </summary>
        private void _axWebBrowser_NavigateComplete2(object sender, AxSHDocVw.DWebBrowserEvents2_NavigateComplete2Event e)
        {
            Cursor.Current = System.Windows.Forms.Cursors.Default;
            _url = e.uRL.ToString();
            if (_url == "about:blank")
            {
                try
                {
                    ((HTMLDocumentClass)_axWebBrowser.Document).body.style.backgroundColor = "ButtonFace";
                    showLoadTimer.Enabled = true;
                }
                catch { }
                
            }else{
                showLoadTimer.Enabled = false;
               
                int index = urlsVisited.IndexOf(_url);
                if (index >= 0)
                    currentUrlIndex = index;
                else
                    currentUrlIndex = urlsVisited.Add(_url);
                try
                {
                    if (((HTMLDocumentClass)((AxSHDocVw.AxWebBrowser)sender).Document).body.innerHTML == null)
                    {
                        this.Close();
                    }
                }
                catch (Exception exception)
                {
                    exception.ToString();
                }
            }
          
            SetItemEnabled("BrowserBack", (currentUrlIndex > 0));
            SetItemEnabled("BrowserForward", (currentUrlIndex < urlsVisited.Count - 1));
            SetFocusToDocumentObject();
        }

        /// <summary>
        /// Rescans each completed document. The first exportCsv tag supplies the CSV link, and each
        /// symbol tag adds its value attribute, or its inner text when that is absent, trimmed and
        /// uppercased. A hashtable drops repeats, so "abc" and " ABC " give one ABC. Each tag is
        /// read in its own try, so one bad tag does not stop the scan.
        /// </summary>
        private void _axWebBrowser_DocumentComplete(object sender,AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEvent e)
		{
            // Armed here and disarmed in BeforeNavigate2, so OnClosing retries a close only after
            // a page has completed.
            _delayCloseHackArmed = true;
            _csvHref = null;
			_securities.Clear();
			try
			{
				HTMLDocumentClass doc = (HTMLDocumentClass)_axWebBrowser.Document;
				
				// Export CSV.
				try
				{
					IHTMLElementCollection exportCsv = doc.getElementsByTagName("exportCsv");
					if ( exportCsv.length > 0 )
					{
						HTMLGenericElementClass gen = (HTMLGenericElementClass)exportCsv.item(0,0);
						_csvHref = gen.getAttribute("href",0) as string;
						UpdateButtonStates();
					}
				}
				catch {}

				// Symbols.
				try
				{
					IHTMLElementCollection symbols = doc.getElementsByTagName("symbol");
					if ( symbols.length > 0 )
					{
						Hashtable ht = new Hashtable();
						for ( int i = 0; i < symbols.length; i++ )
						{
							try
							{
								IHTMLElement elem = (IHTMLElement)symbols.item(i,0);
								string sec = elem.getAttribute("value",0) as string;
								if ( sec == null )
									sec = elem.innerText;
								if ( sec != null )
								{
									sec = sec.Trim().ToUpper();
									if ( ht.Contains( sec ) == false )
									{
										_securities.Add( new BelbeNix.ChartsFramework.Data.GenericSecurity( sec ) );
										ht.Add( sec, null );
									}
								}
							}
							catch ( Exception ) {}
						}
					}
				}
				catch {  }
			}
			catch( Exception ex )
			{
				ex.ToString();
			}
			UpdateButtonStates();

		}

        private void _axWebBrowser_NavigateError(object sender, AxSHDocVw.DWebBrowserEvents2_NavigateErrorEvent e)
        {
            Cursor.Current = System.Windows.Forms.Cursors.Default;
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
#region Interface IDocHostUIHandler

public void GetHostInfo(ref MsHtmlCustomization._DOCHOSTUIINFO theHostUIInfo)
{

}

public void ShowUI(uint dwID, MsHtmlCustomization.IOleInPlaceActiveObject pActiveObject,
 MsHtmlCustomization.IOleCommandTarget pCommandTarget, MsHtmlCustomization.IOleInPlaceFrame pFrame,
 MsHtmlCustomization.IOleInPlaceUIWindow pDoc)
{

}

public void HideUI()
{

}

public void UpdateUI()
{
    // MSHTML calls this when its UI state may change; the frame's menu is resynced from the
    // control.
    this.UpdateButtonStates();
}

public void EnableModeless(int fEnable)
{

}
public void OnDocWindowActivate(int fActivate)
{

}

public void OnFrameWindowActivate(int fActivate)
{

}

public void ResizeBorder(ref MsHtmlCustomization.tagRECT prcBorder, MsHtmlCustomization.IOleInPlaceUIWindow pUIWindow,
    int fFrameWindow)
{

}

/// <summary>
/// Shows the frame's own popup menus instead of MSHTML's. The window is activated first so the
/// frame's commands target it, and holding Ctrl throws S_FALSE so MSHTML shows its default menu. A
/// symbol under the click becomes the frame's PendingSecurity; text selection or edit contexts get
/// the edit popup, and others get the main popup.
/// </summary>
public void ShowContextMenu(uint dwContext, ref MsHtmlCustomization.tagPOINT pPoint,
    Object pCommandTarget, Object HTMLTagElement)
{
 

    if (_appRoot.FormMDI.ActiveMdiChildEx != this)
    {
        this.Activate();
    }



    if ((ModifierKeys & Keys.Control) == Keys.Control)
        throw new System.Runtime.InteropServices.COMException("", 1);



    IHTMLDOMNode testNode = HTMLTagElement as IHTMLDOMNode;
    Security security = GetNodeSecurity(testNode);
    if ( security != null )
		_appRoot.FormMDI.PendingSecurity = security;

	      Point pt = new Point( pPoint.x, pPoint.y );

		  if ( dwContext == (uint)BorderControl.MenuItems.CONTEXT_MENU_TEXTSELECT
              || dwContext == (uint)BorderControl.MenuItems.CONTEXT_MENU_TEXTEDIT)
			  _appRoot.FormMDI.ShowContextMenu("PopupBrowserEdit",pt);
		  else
			  _appRoot.FormMDI.ShowContextMenu("PopupBrowserMain",pt);
}

	 /// <summary>
	 /// Null when no symbol tag is found near the node; otherwise the raw text goes to
	 /// SecurityFactory.Create.
	 /// </summary>
	 private Security GetNodeSecurity(IHTMLDOMNode testNode)
	  {
			  string symbol = GetNodeSymbolRaw(testNode);
			  if ( symbol == null )
				  return null;
			  return BelbeNix.BullCharts.Common.SecurityFactory.Create( symbol );
	  }

	 /// <summary>
	 /// Finds the symbol tag for a clicked node in two passes. The first starts at the node's first
	 /// child (or the node itself) and climbs parents while they are elements. The second walks
	 /// down first children from the node and stops where a first child has an element as its next
	 /// sibling; there an empty value falls back to the next sibling's text. Empty symbols give
	 /// null.
	 /// </summary>
	 private string GetNodeSymbolRaw(IHTMLDOMNode testNode)
	 {
		 IHTMLDOMNode currNode = testNode;

		 // If the node clicked on is a symbol, use that first,
		 // continue upwards until a symbol tag is found.
		 if ( testNode.firstChild != null )
			 currNode = testNode.firstChild;
		 while ( currNode != null )
		 {
			 if ( currNode.nodeName.ToLower() == "symbol" && currNode is IHTMLElement )
			 {
				 IHTMLElement elem = (IHTMLElement)currNode;
				 string symbol = elem.getAttribute("value",0) as string;
				 if ( symbol == null )
					 symbol = elem.innerText;
				 if ( symbol == null || symbol.Length == 0 )
					 return null;
				 return symbol;
			 }
			 if ( currNode.parentNode is IHTMLElement == false )
				 break;
			 currNode = currNode.parentNode;
		 }

		 // Otherwise, search downwards on the first child at each level.
		 currNode = testNode;
		 while ( currNode != null )
		 {
			 if ( currNode.nodeName.ToLower() == "symbol" && currNode is IHTMLElement )
			 {
				 string symbol = ((IHTMLElement)currNode).getAttribute("value",0) as string;
				 if ( symbol == null || symbol.Length == 0 )
				 {
					 IHTMLDOMNode next = currNode.nextSibling;
					 if ( next != null && next.nodeValue != null )
						 symbol = next.nodeValue.ToString();
				 }
				 if ( symbol == null || symbol.Length == 0 )
					 return null;
				 return symbol;
			 }
			 if ( currNode.firstChild != null && (currNode.firstChild.nextSibling is IHTMLElement) )
				 break;
			 currNode = currNode.firstChild;
		 }
		 return null;
	 }



/// <summary>
/// Keys reach the host here before MSHTML acts on them. A COMException with HRESULT 0 (S_OK) marks
/// a key as handled, and one with 1 (S_FALSE) lets MSHTML process it.
/// </summary>
public void TranslateAccelerator(
    ref MsHtmlCustomization.tagMSG lpMsg, ref System.Guid pguidCmdGroup,
    uint nCmdID)
{  
		// wParam becomes a character. Letters and top-row digits keep their code; numpad keys map
		// through KeysConverter (NumPad7 gives "NumPad7", then "7"); everything else becomes a
		// space, which the letter-or-digit test rejects.
		Keys kvalue = (Keys)lpMsg.wParam;

		char cvalue= (char)lpMsg.wParam;

		if(kvalue<Keys.A ||kvalue>Keys.Z)
			if(kvalue<Keys.D0 || kvalue>Keys.D9)
				if(kvalue <Keys.NumPad0 || kvalue>Keys.NumPad9) cvalue=' ';

		if(kvalue>=Keys.NumPad0 &&kvalue<=Keys.NumPad9)
		{
			KeysConverter kconvert = new KeysConverter();
			string s2=kconvert.ConvertToString(kvalue);
			s2=s2.Replace("NumPad","");
			cvalue = s2[0];
		}

		if ( lpMsg.message != 0x100 )
			// Case on handling only WM_KEYDOWN events
			throw new System.Runtime.InteropServices.COMException("", 1);

		// A non-negative GetAsyncKeyState means the high bit is clear, so Ctrl is up. A letter or
		// digit typed on a symbol page outside a form field then opens the symbol picker. The S_OK
		// thrown there is caught by the empty catch, so this branch ends with the S_FALSE below.
		if (GetAsyncKeyState((int)Keys.ControlKey) >=  0)
		{

			try
			{
				if(char.IsLetterOrDigit(cvalue) & HasSymbol==true)
				{
					HTMLDocumentClass _Document = this._axWebBrowser.Document
						as HTMLDocumentClass;
					if (_Document != null)
					{
						string activetypeabe = _Document.activeElement.tagName.ToUpper();
						if(activetypeabe !="SELECT" && activetypeabe !="INPUT" && activetypeabe !="TEXTAREA")
						{
							StartedTypingSymbol(cvalue);
							throw new System.Runtime.InteropServices.COMException("", 0);
						}

					}
				}
			}
			catch { }

			throw new System.Runtime.InteropServices.COMException("", 1);
		}

		// Ctrl+N and Ctrl+V are blocked.
		lpMsg.wParam &= 0xff;
		// Only the low byte is compared; with Ctrl held, N and V are swallowed and every other key
		// goes on to MSHTML.
		if ( lpMsg.wParam == 'N' )
			throw new System.Runtime.InteropServices.COMException("", 0);
		if ( lpMsg.wParam == 'V' )
			throw new System.Runtime.InteropServices.COMException("", 0);

		throw new System.Runtime.InteropServices.COMException("", 1);


}

public void GetOptionKeyPath(out string pchKey, uint dw)
{
    // An empty key path leaves MSHTML with its default registry settings.
    pchKey = ""; 

}
//THis Method is used to allow you to change the object's default drag-and-drop behavior.
public void GetDropTarget(MsHtmlCustomization.IDropTarget pDropTarget,
    out MsHtmlCustomization.IDropTarget ret)
{
    // Returning the supplied target keeps MSHTML's own drag-and-drop handling.
    ret = pDropTarget;
}

//Allows the host to give the Web Control's objects and scripts access to the extended host environment properties
public void GetExternal(out object ret)
{
    // No external object is offered, so page script sees null for window.external.
    ret = null;
}


public void TranslateUrl(uint dwTranslate, ref ushort ret, IntPtr pchURLIn)
{
}
public void FilterDataObject(MsHtmlCustomization.IDataObject pDO, out MsHtmlCustomization.IDataObject ret)
{
    // The data object passes through unchanged.
    ret = pDO;
}
#endregion

#endregion

        private void resizeTimer_Tick(object sender, System.EventArgs e)
		{
			// One-shot: the timer disables itself before laying out, so the layout runs once.
			resizeTimer.Enabled = false;
			this.PerformLayout();
		}

        private void showLoadTimer_Tick(object sender, System.EventArgs e)
        {
            // One-shot check after about:blank: if nothing has loaded into the body yet, it writes
            // a static "Loading report" banner with an animated bar; errors are ignored.
            showLoadTimer.Enabled = false;
            try
            {
                HTMLDocumentClass doc = (HTMLDocumentClass)_axWebBrowser.Document;
                string body = doc.body.innerHTML;
                if (body == null || body.Length == 0)
                {
                    doc.body.style.backgroundColor = "ButtonFace";
                    doc.body.innerHTML =
                        "<p>&nbsp;</p><p>&nbsp;</p><center><font face=arial size=2>" +
                        "Loading report...<div style='border:inset 2px; width: 300px'>" +
                        "<div style='border:solid 0px white; width: 100%'>" +
                        "<marquee bgcolor=white behavior=slide direction=right>" +
                        "<div style='width:300px; background-color:highlight'>&nbsp;</div></marquee></div>";
                }
            }
            catch { }
        }
	}
}
