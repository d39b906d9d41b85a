/*
 * Hosts a web report inside the charting application's MDI frame, as a form with an embedded
 * WebView2 control and code for an older ActiveX browser control. A report is picked by service
 * name or URL: LoadServicePage connects the data agent and either navigates a stored URL or calls
 * Navigate. Navigate looks up the service's address in a shared XML file, fills in the user,
 * password, symbol and colour placeholders, and then calls NavigateURL, or opens a PDF. Navigation
 * events update the window title, history, collected symbols and CSV link. Menu commands arrive
 * through ItemClick and CanSeeItem, and the MDI frame's button states are pushed through
 * SetItemEnabled and SetItemVisible. The browser zoom factor is stored in the shared configuration
 * and applied to every window.
 */
using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Web;
using System.Net;
using System.Diagnostics;
using BelbeNix.BullCharts.Common;
using System.Xml;
using System.Resources;
using System.IO;
using System.Runtime.InteropServices;
using mshtml;
using BelbeNix.Agent;
using BelbeNix.BullSignal;
using DevComponents.DotNetBar;
using Microsoft.Web.WebView2.Core;
using RemotingAgent = BelbeNix.BullSignal.RemotingAgent;

namespace BelbeNix.ChartsFramework
{
    /// <summary>
    /// Summary description for FormBrowser.
    /// </summary>
    
    public class FormBrowserWebView2 : System.Windows.Forms.Form, IFormBrowser, IFormChild, MsHtmlCustomization.IDocHostUIHandler
    {
        /// <summary>
        /// TranslateAccelerator calls this to read the Ctrl key's state as the message is
        /// processed; a negative result (high bit set) means the key is down.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "GetAsyncKeyState")]
        public static extern short GetAsyncKeyState(int vKey);
        /// <summary>
        /// Created in initWebView from OnLoad, so it is null until the form first loads; methods
        /// that run before then must not use it.
        /// </summary>
        protected Microsoft.Web.WebView2.WinForms.WebView2 WebView;

        /// <summary>
        /// Runs as async void, so initWebView continues before the awaits finish. The user data
        /// folder sits under the temp directory, so every window of the application shares one
        /// browser profile. The new-window handler can only be attached once
        /// EnsureCoreWebView2Async has made CoreWebView2 available.
        /// </summary>
        private async void InitializeAsync()
        {
            string userDataFolder = Path.Combine(Path.GetTempPath(), "BullChartsWebView2");
            CoreWebView2Environment env = await CoreWebView2Environment.CreateAsync(null, userDataFolder, null);
            await WebView.EnsureCoreWebView2Async(env);
            WebView.CoreWebView2.NewWindowRequested += CoreWebView2_NewWindowRequested;

        }
        /// <summary>
        /// Intercepts pop-up requests from the page. Only URLs that contain "media=pdf" are taken
        /// over and sent to loadPdf; any other request is left unhandled, so WebView2 applies its
        /// default new-window behaviour.
        /// </summary>
        private void CoreWebView2_NewWindowRequested(object sender, Microsoft.Web.WebView2.Core.CoreWebView2NewWindowRequestedEventArgs e)
        {
            string _url = e.Uri.ToString();
            if (_url.IndexOf("media=pdf") > -1)
            {
                // Setting Handled stops WebView2 from opening its own window for the PDF.
                e.Handled = true;
                loadPdf(_url);
            }
            
        }

        /// <summary>
        /// Builds the WebView2 control in code rather than in the designer, docked to fill the
        /// form, and starts its asynchronous initialisation.
        /// </summary>
        private void initWebView()
        {
            WebView = new Microsoft.Web.WebView2.WinForms.WebView2();
            ((System.ComponentModel.ISupportInitialize)(this.WebView)).BeginInit();
            this.WebView.CreationProperties = null;
            this.WebView.DefaultBackgroundColor = System.Drawing.Color.White;
            this.WebView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.WebView.Location = new System.Drawing.Point(0, 0);
            this.WebView.Name = "webView21";
            this.WebView.Size = new System.Drawing.Size(800, 450);
            this.WebView.TabIndex = 0;
            // The stored zoom is applied before ZoomFactorChanged is subscribed, so setting the
            // initial value does not write straight back to the configuration.
            getZoomFactorFromConfig();
            this.WebView.ZoomFactorChanged += new EventHandler<EventArgs>(WebView_ZoomFactorChanged);
            this.Controls.Add(this.WebView);
            this.WebView.NavigationCompleted += WebView_NavigationCompleted;
            this.WebView.NavigationStarting += new EventHandler<CoreWebView2NavigationStartingEventArgs>(WebView_NavigationStarting);
            // The call is not awaited. EndInit runs while the core environment is still being
            // created, and the NewWindowRequested hook is attached later, once initialisation
            // finishes.
            InitializeAsync();
            ((System.ComponentModel.ISupportInitialize)(this.WebView)).EndInit();
        }
        /// <summary>
        /// True from the start of a navigation until it completes. While it is set, zoom changes
        /// are treated as resets made by the browser rather than by the user.
        /// </summary>
        bool donotChangeZoomFactor = false;
        private void WebView_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            this.donotChangeZoomFactor = true;
        }
        /// <summary>
        /// Reads the shared "webviewZoomFactor" setting and applies it; 1 (100%) is used when the
        /// key is missing or cannot be parsed.
        /// </summary>
        private void getZoomFactorFromConfig() {
            double zoomFactor = 1;
            String key = "webviewZoomFactor";
            if (BelbeNix.Common.BCConfig.ContainsKey(key)) {
                try {
                    zoomFactor = Convert.ToDouble(BelbeNix.Common.BCConfig.getValue(key));
                }
                catch(Exception ex) { }
            }
            WebView.ZoomFactor = zoomFactor;
        }
        /// <summary>
        /// Outside navigation, a zoom change made by the user is saved so that other and later
        /// browser windows open at the same zoom. During navigation, the saved value is put back
        /// instead.
        /// </summary>
        private void WebView_ZoomFactorChanged(object sender, EventArgs e)
        {
            if (!this.donotChangeZoomFactor)
            {
                BelbeNix.Common.BCConfig.updateSettings("webviewZoomFactor", WebView.ZoomFactor.ToString());
            }
            else
            {
                getZoomFactorFromConfig();
            }
        }
        /// <summary>
        /// Clears the zoom guard, builds the window title from the symbol and service name, and
        /// refreshes the Back/Forward and edit button states.
        /// </summary>
        private void WebView_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            donotChangeZoomFactor=false;
            if (Security != null)
            {
                BelbeNix.Common.Utils.debug(Security.Symbol + " Loading Completed");
            }
            // Example: with Security "BHP" and ServiceName "DynamicDepth2", sn is "BHP - Market
            // Depth". With no security, sn is just the service name.
            string prefix = "";
            if (Security != null) prefix = Security.Symbol + " - ";
            string sn = "";
            if (prefix.Length > 0)
            {
                if (ServiceName.IndexOf("Depth") > -1)
                {
                    sn = prefix + "Market Depth";
                }
                else
                {
                    sn=prefix+ServiceName;
                }
            }
            else
            {
                sn = ServiceName;
            }
            // A title supplied through PageInfo or the extra constructor argument always wins over
            // the generated one.
            if (this.TitleName.Length > 0)
            {
                this.Text = this.TitleName;
            }
            else
            {
                this.Text = sn;
            }
            // These use the history kept by _axWebBrowser_NavigateComplete2. WebView's own
            // navigations do not add to that history.
            SetItemEnabled("BrowserBack", currentUrlIndex > 0);
            SetItemEnabled("BrowserForward", currentUrlIndex < (urlsVisited.Count - 1));
            SetFocusToDocumentObject();
            UpdateButtonStates();
        }
        /// <summary>
        /// Identity of this child window, exposed through Guid; the setter lets a restored layout
        /// give back an earlier id.
        /// </summary>
        private System.Guid _guid = System.Guid.NewGuid();
        private BullCharts.Common.WindowStateInfo _oldWindowStateInfo = BullCharts.Common.WindowStateInfo.Empty;
        /// <summary>
        /// Securities collected from &lt;symbol&gt; tags in the loaded page; they feed the Copy
        /// Symbols and Create Watch List commands.
        /// </summary>
        BullCharts.Common.SecurityList _securities;
        /// <summary>
        /// Link taken from an &lt;exportCsv&gt; tag in the page; when set, the Save As CSV and
        /// Export items are shown.
        /// </summary>
        string _csvHref;
        string _tabName;
        public BullCharts.Common.Security _security { get; set; }

        public int ImageIndex { get; set; } = -1;

        public string Symbols { get; set; } = "";
        public string TitleName { get; set; } = "";
        public string param1 { get; set; } = "";
        /// <summary>
        /// Also drives HasSymbol. When false, the Security setter ignores new values and tab names
        /// have no symbol part.
        /// </summary>
        public bool _symbolRequired { get; set; } = true;
        public string _serviceName { get; set; } = String.Empty;

        /// <summary>
        /// Set on windows made for pop-ups, so that OnLoad arms resizeTimer and forces one extra
        /// layout pass after loading.
        /// </summary>
        bool ResizeHack;

        AxSHDocVw.AxWebBrowser _axWebBrowser;
        AppRoot _appRoot;
        string _url;

        /// <summary>
        /// Distinct URLs in the order they were first seen. Revisiting a URL moves currentUrlIndex
        /// back to its first slot rather than adding a new entry.
        /// </summary>
        ArrayList urlsVisited = new ArrayList();
        int currentUrlIndex = -1;
        /// <summary>
        /// Headline id used by the "NewsPDF" service; Navigate appends it to the service URL before
        /// opening the PDF.
        /// </summary>
        string headlineId = string.Empty;

        string _statusText;

        /// <summary>
        /// Raised from WndProc when the user presses the mouse on the caption bar or its buttons.
        /// </summary>
        System.EventHandler _titleBarClicked;

        const string LOADING_TEXT = "Loading...";

        /// <summary>
        /// Restores a window from saved PageInfo. The chained constructor sets _symbolRequired
        /// first, so the Security assignment below is ignored unless the page needs a symbol.
        /// </summary>
        public FormBrowserWebView2(AppRoot appRoot, PageInfo pageInfo)
            : this(appRoot, pageInfo.ServiceName, pageInfo.SymbolRequired)
        {
            // The form is not visible yet, so the Security setter only stores the value and does
            // not load the page.
            if (pageInfo.Symbol != null)
                Security = new BelbeNix.ChartsFramework.Data.GenericSecurity(pageInfo.Symbol);
            _url = pageInfo.Url;
            this.TitleName = pageInfo.Title;
            // Any failure while fetching the icon from the MDI frame is swallowed, and the form
            // keeps its default icon.
            if (pageInfo.ImageIndex != -1)
            {
                try
                {
                    ImageIndex = pageInfo.ImageIndex;
                    this.Icon = appRoot.FormMDI.GetIcon(pageInfo.ImageIndex);
                }
                catch
                {
                }
            }
        }
        public string URL
        {
            get
            {
                return _url;
            }
        }
        /// <summary>
        /// Window with no service; with ServiceName null, LoadServicePage navigates only to a
        /// stored _url.
        /// </summary>
        public FormBrowserWebView2(AppRoot appRoot)
        {
            _appRoot = appRoot;

            InitializeComponent();
            _symbolRequired = false;
            Text = LOADING_TEXT;
            ServiceName = null;
            _securities = new BullCharts.Common.SecurityList();
        }

        /// <summary>
        /// Window for a named service. Nothing is loaded here; a later Security assignment or a
        /// LoadServicePage call starts navigation.
        /// </summary>
        public FormBrowserWebView2(AppRoot appRoot, string serviceName, bool symbolRequired)
        {
            _appRoot = appRoot;
            
            InitializeComponent();
            _symbolRequired = symbolRequired;
            Text = LOADING_TEXT;
            this.ServiceName = serviceName;

            _securities = new BullCharts.Common.SecurityList();


        }
        /// <summary>
        /// The extra argument is a headline id for "NewsPDF" and a fixed window title for every
        /// other service.
        /// </summary>
        public FormBrowserWebView2(AppRoot appRoot, string serviceName, bool symbolRequired,string extra)
        {
            _appRoot = appRoot;

            InitializeComponent();
            _symbolRequired = symbolRequired;
            Text = LOADING_TEXT;
            this.ServiceName = serviceName;

            _securities = new BullCharts.Common.SecurityList();

            if (serviceName == "NewsPDF")
            {
                headlineId = extra;
                // Loads at once, before the form is shown. The NewsPDF path goes through loadPdf,
                // which does not need WebView.
                LoadServicePage();
            }
            else
            {
                this.TitleName = extra;
            }
        }

        /// <summary>
        /// Window opened on a given address, for example one reached from another page. The URL is
        /// stored for LoadServicePage, and the icon index is resolved through the MDI frame.
        /// </summary>
        public FormBrowserWebView2(AppRoot appRoot, Uri initUri, int imageIndex)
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
                catch
                {
                }
            }
        }
        protected override void Dispose(bool disposing)
        {
            // Both the ActiveX browser and the components container are released only when
            // disposing and the browser field is set.
            if (disposing && _axWebBrowser != null)
            {
                _axWebBrowser.Dispose();
                _axWebBrowser = null;
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private System.Windows.Forms.Timer resizeTimer;
        private System.Windows.Forms.Timer showLoadTimer;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Builds the two timers. resizeTimer gets its interval in OnLoad; showLoadTimer waits 500
        /// ms after a blank page before drawing a loading placeholder.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormBrowser__));
            this.resizeTimer = new System.Windows.Forms.Timer(this.components);
            this.showLoadTimer = new System.Windows.Forms.Timer(this.components);
            this.resizeTimer.Tick += new System.EventHandler(this.resizeTimer_Tick);
            this.showLoadTimer.Interval = 500;
            this.showLoadTimer.Tick += new System.EventHandler(this.showLoadTimer_Tick);
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(688, 457);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FormBrowser__";
        }
        #endregion

        /// <summary>
        /// Lets the normal handling run first, then reports clicks on the non-client title area to
        /// whoever set TitleBarClicked.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            base.WndProc (ref m);

            const int WM_NCLBUTTONDOWN = 0xA1;
            if (m.Msg == WM_NCLBUTTONDOWN)
            {
                int part = (int)m.WParam;
                const int HTCAPTION = 2;
                const int HTSYSMENU = 3;
                const int HTMAXBUTTON = 9;
                const int HTMINBUTTON = 8;

                // Hit-test codes for the caption, system menu, maximise and minimise buttons;
                // clicks on other frame parts such as borders are not reported.
                if (part == HTCAPTION || part == HTSYSMENU || part == HTMAXBUTTON || part == HTMINBUTTON)
                {
                    if (_titleBarClicked != null)
                        _titleBarClicked(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Set by DocumentComplete and cleared by BeforeNavigate2; while set, OnClosing turns a
        /// close of a hidden browser into a repeated Close call.
        /// </summary>
        bool _delayCloseHackArmed;

        /// <summary>
        /// Runs before the window closes. Market depth windows rewrite _url so that the saved
        /// address keeps the page's current query state.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            //HACK: To get around wierd problem where the app would crash if you closed a window
            //      after viewing a pdf, we just hide the window and actually close it the next
            //      time Close() is called.
            
            if (TitleName != null && TitleName.IndexOf("Depth") > -1 && _url != null)
            {
                // Cuts the URL just after the symbol. For example, "...?sym=BHP&x=1" with symbol
                // BHP becomes "...?sym=BHP".
                if (_url.IndexOf(_security.Symbol) > -1)
                {
                    _url = _url.Substring(0, _url.IndexOf(_security.Symbol) + _security.Symbol.Length);
                }
                // Appends whatever the page's generateQueryString script returns. When no ActiveX
                // document exists, getQueryString returns "", so the URL simply ends with "&".
                _url = _url + "&" + getQueryString();
            }
            if (_axWebBrowser != null)
            {
              
                string ds = _axWebBrowser.Document.ToString();

                // The current close is cancelled and a nested Close runs with the flag already
                // cleared, so that inner close is not cancelled and the window does close.
                if (_axWebBrowser.Visible == false && _delayCloseHackArmed)
                {
                    e.Cancel = true;
                    _delayCloseHackArmed = false;
                    this.Close();
                }
            }

        }

        /// <summary>
        /// Gets a value from page script: it injects a hidden input "myValue", lets the page's
        /// generateQueryString fill it, and reads it back. A missing function gives "", and any COM
        /// or script error also gives "".
        /// </summary>
        private string getQueryString() {
            if (_axWebBrowser == null) return "";
            HTMLDocumentClass doc = (HTMLDocumentClass) _axWebBrowser.Document;
            String value = "";
            IHTMLWindow2 win = doc.parentWindow;

            if (win != null)
            {
                try
                {
                    //Create a new element
                    IHTMLElement el = doc.createElement("input");

                    // The script below finds the element by this id, so the id and the script text
                    // must stay in step.
                    el.id = "myValue";

                    //Add the element to the document
                    ((IHTMLDOMNode)doc.body).appendChild((IHTMLDOMNode)el);

                    //Now it's safe to manipulate with the element
                    win.execScript("document.all['myValue'].value =typeof(generateQueryString)=='function'?generateQueryString():'';", "javascript");
                    // The injected input stays in the document after the value is read.
                    value = el.getAttribute("value", 0).ToString();
                }
                catch
                {
                }
            }
            return value;
        }
        protected override void OnClosed(System.EventArgs e)
        {
            
            base.OnClosed(e);

        }

        /// <summary>
        /// Creates the ActiveX browser anchored on all four sides at the current client size, and
        /// wires the navigation, window and focus events handled further down.
        /// </summary>
        void init_axWebBrowser ()
		{
            _axWebBrowser = new AxSHDocVw.AxWebBrowser();

            ((System.ComponentModel.ISupportInitialize)(this._axWebBrowser)).BeginInit();
            this._axWebBrowser.Location = new System.Drawing.Point(0, 0);
            this._axWebBrowser.Size = this.ClientRectangle.Size;
            this._axWebBrowser.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._axWebBrowser.Enabled = true;
            this._axWebBrowser.TabIndex = 0;

            this._axWebBrowser.NavigateError += new AxSHDocVw.DWebBrowserEvents2_NavigateErrorEventHandler(this._axWebBrowser_NavigateError);
            this._axWebBrowser.NavigateComplete2 += new AxSHDocVw.DWebBrowserEvents2_NavigateComplete2EventHandler(this._axWebBrowser_NavigateComplete2);
            this._axWebBrowser.DocumentComplete += new AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler(this._axWebBrowser_DocumentComplete);
            this._axWebBrowser.BeforeNavigate2 += new AxSHDocVw.DWebBrowserEvents2_BeforeNavigate2EventHandler(this._axWebBrowser_BeforeNavigate2);
            this._axWebBrowser.NewWindow2 += new AxSHDocVw.DWebBrowserEvents2_NewWindow2EventHandler(this._axWebBrowser_NewWindow2);
            this._axWebBrowser.TitleChange += new AxSHDocVw.DWebBrowserEvents2_TitleChangeEventHandler(this._axWebBrowser_TitleChange);
            this._axWebBrowser.ProgressChange += new AxSHDocVw.DWebBrowserEvents2_ProgressChangeEventHandler(this._axWebBrowser_ProgressChange);
            this._axWebBrowser.WindowClosing += new AxSHDocVw.DWebBrowserEvents2_WindowClosingEventHandler(this._axWebBrowser_WindowClosing);
            this._axWebBrowser.GotFocus += new System.EventHandler(this._axWebBrowser_GotFocus);

            this.Controls.Add(_axWebBrowser);
            
            ((System.ComponentModel.ISupportInitialize)(this._axWebBrowser)).EndInit();
            
		}

        /// <summary>
        /// Builds the WebView only when the form first loads, inside a suspended layout, and then
        /// pushes the initial button states to the MDI frame.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {


            this.SuspendLayout();
            initWebView();
            SetFocusToDocumentObject();
            this.ResumeLayout();
            UpdateButtonStates();

			// Pop-up windows need one delayed layout pass; the timer disables itself after its
			// first tick.
			if (ResizeHack)
			{
				resizeTimer.Interval = 50;
				resizeTimer.Enabled = true;
			}
			
		}

		protected override void OnGotFocus (EventArgs e)
		{
			SetFocusToDocumentObject ();
		}
        /// <summary>
        /// Changing the symbol reloads the report, but only for windows that need a symbol and only
        /// when the new value differs by !=.
        /// </summary>
        public BullCharts.Common.Security Security
        {
            get { return _security; }
            set 
            {
                if (_symbolRequired && _security != value)
                {
                    _security = value;
                    // A hidden window keeps the new symbol without loading; the constructors
                    // depend on this when they set Security early.
                    if (!this.Visible) return;

                    Text = LOADING_TEXT;
                    LoadServicePage();
                }
            }
        }
        public string StatusText {
            get {
                return _statusText;
            }
            set {
                _statusText = value;
                // Notifies the MDI frame at once, so StatusText must not be set before _appRoot is
                // assigned.
                _appRoot.FormMDI.StatusTextChanged();
            }
        }

        /// <summary>
        /// Default tab name templates used until one is set: "$report" for windows without a
        /// symbol, "$symbol - $report" otherwise.
        /// </summary>
        public string TabName {
            get {
                if (_tabName != null)
                        return _tabName;
                if (!HasSymbol)
                        return "$report";
                return "$symbol - $report";
            }
            set {
                _tabName = value;
            }
        }

        /// <summary>
        /// Help text for the placeholders FormatTabName understands, one per line, with a tab
        /// between the placeholder and its description.
        /// </summary>
        public string TabNameFormatters {
            get {
                if (HasSymbol)
                    return "$report\tReport title\r\n$symbol\tCurrent symbol (if any)\r\n$company\tCompany name (if any)";
                return "$report\tReport title";
            }
        }

        /// <summary>
        /// Expands a tab name template from the window title. The parts of the title separated by "
        /// - " are taken as report, then symbol, then company.
        /// </summary>
        public string FormatTabName(string tabName) {
            if (HasSymbol)
            {
                // Example: Text "Announcements - BHP - BHP Group" gives the parts Announcements,
                // BHP and BHP Group, so "$symbol - $report" becomes "BHP - Announcements".
                string[] parts = this.Text.Replace(" - ", "\t").Split(new char[] { '\t' });
                string report = parts[0];
                string symbol = Security == null ? "" : Security.Symbol;
                string company = parts.Length >= 3 ? parts[2] : "";
                // A title still showing the loading text, or an empty one, is shown as "Report".
                if (report == null || report == LOADING_TEXT || report.Length == 0)
                    report = "Report";

                // Removes a leading "SYMBOL " that TitleChange may have put in front of the page
                // title. For example, "BHP Announcements" becomes "Announcements".
                return tabName.Replace("$report", report.Replace(symbol + " ", "")).Replace("$company", company).Replace("$symbol", symbol);
            }
            return tabName.Replace("$report", this.Text);
        }
       
        
        public void ServerUp()
        {
        }
        public void ServerDown()
        {
        }
        /// <summary>
        /// Reports whether the window is tied to a symbol, which is the same thing as
        /// _symbolRequired.
        /// </summary>
        public bool HasSymbol {
            get { return _symbolRequired; }
        }
        public string ServiceName {
            get { return _serviceName; }
            set { _serviceName = value; }
        }
        public System.Drawing.Printing.PrintDocument PrintDocument {
            get { return null; }
        }
        public bool IsDirty {
            get { return false; }
        }
        /// <summary>
        /// A window can be saved only when the PageInfo built from it has a service name.
        /// </summary>
        public bool CanSave { 
            get {
                PageInfo pageInfo = new PageInfo(this);
                if (pageInfo.ServiceName == null) return false;
                return true;
            }
        }
        public DialogResult PromptSaveForClose(bool ask)
        {
            return DialogResult.OK;
        }
        public void SuppressPromptSave() {}
        public Guid Guid 
        {
            get { return _guid; }
            set { _guid = value; }
        }
        public WindowStateInfo OldWindowStateInfo
        {
            get { return _oldWindowStateInfo; }
            set { _oldWindowStateInfo = value; }
        }
        /// <summary>
        /// Backing value for AllChartSync, which starts true. This class only stores it; it does
        /// not read it.
        /// </summary>
        bool _allChartSync = true;
        public bool AllChartSync {
            get {
                return _allChartSync;
            }
            set {
                _allChartSync = value;
            }
        }
        public bool ShowProgressBar {
            get {
                return false;
            }
        }
        /// <summary>
        /// The MDI frame assigns this handler; WndProc calls it on caption clicks.
        /// </summary>
        public System.EventHandler TitleBarClicked {
            get {
                return _titleBarClicked;
            }
            set {
                _titleBarClicked = value;
            }
        }

        /// <summary>
        /// WEBSERVICEINFO_URL is the default address of the service information XML; the
        /// WebConfigPath registry setting can replace it.
        /// </summary>
        const string BELBENIXHOMEPAGE_URL = @"https://www.vendor.example/";
        const string WEBSERVICEINFO_URL = @"https://www.vendor.example/remote/service_info_xml.asp?ver=1.0&src=BullCharts";
        
        /// <summary>
        /// Service information loaded once and shared by every browser window through
        /// ServiceInfoXml.
        /// </summary>
        static XmlDocument _serviceInfoXml;
        /// <summary>
        /// Builds the final report URL for a service. It looks up the address, swaps the
        /// placeholders for credentials, colour and symbol, appends the symbol list and extra
        /// parameters, applies host rewrites, and then navigates or opens a PDF.
        /// </summary>
        void Navigate (string serviceName, string uid, string pwd, BullCharts.Common.Security symbol)
		{
            string serviceUrl;
            try
            {
                // Fails when the config cannot be loaded, has no servers, or does not list the
                // service; the user is warned and the title shows the failure.
                serviceUrl = GetServiceUrl(serviceName);
            }
            catch (System.Exception ex)
            {
                Text = "Could not load report";
                MessageBox.Show("The web report \"" + serviceName + "\" could not be loaded.\r\nPlease ensure that you are connected to the Internet, or try\r\nrestarting " + Preferences.AppName + ". If problems persist, contact CydeTo.\r\n\r\nDetails:\r\n" + ex.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // This registry switch makes the service receive the plain password parameter instead
            // of the encoded one.
            if ( Registry.GetSetting("DontEncryptPW", false) )
                serviceUrl = serviceUrl.Replace("pwx=", "pw=");

				// Example: a control colour of R=240, G=240, B=240 gives "F0F0F0", which replaces
				// %BGCOL% so the page can match the window background.
				if ( serviceUrl.IndexOf("%BGCOL%") >= 0 )
				{
					String color = String.Format("{0:X2}{1:X2}{2:X2}",
							System.Drawing.SystemColors.Control.R,
							System.Drawing.SystemColors.Control.G,
							System.Drawing.SystemColors.Control.B
						);
				serviceUrl = serviceUrl.Replace("%BGCOL%", UrlEncode(color));
			}
			
			serviceUrl = serviceUrl.Replace("%USERID%", UrlEncode(uid));
            // The plain password is only filled in where the URL has "pw=%PASSWORD%"; the encoded
            // "pwx=" form is handled next.
            serviceUrl = serviceUrl.Replace("pw=%PASSWORD%", "pw=" + UrlEncode(pwd));

            // The test is > 0, so a URL that starts with this text is not filled in.
            if (serviceUrl.IndexOf("pwx=%PASSWORD%") > 0)
            {
                serviceUrl = serviceUrl.Replace("pwx=%PASSWORD%", "pwx=" + PasswordEncode(pwd));
            }
            if (symbol != null)
			{
                serviceUrl = serviceUrl.Replace("%SYMBOL%", UrlEncode(symbol.Symbol));
                // Replaces the stored security with a plain GenericSecurity that holds the same
                // symbol code.
                _security = new BelbeNix.ChartsFramework.Data.GenericSecurity(symbol.Symbol);
			}
			else
                serviceUrl = serviceUrl.Replace("%SYMBOL%", "");

            // Services whose URL contains "symbols=" get the window's comma-separated Symbols
            // appended. Lists longer than 300 entries are cut to the first 300; for example, 450
            // symbols send 300.
            if (serviceUrl.IndexOf("symbols=")>-1)
            {
                String[] as02 = Symbols.Split(new char[] { ',' });
                if (as02.Length > 300)
                {
                    Symbols = "";
                    string add = "";
                    for (int j = 0; j < 300; j++)
                    {
                        Symbols = Symbols + add + as02[j];
                        if (add.Length == 0)
                        {
                            add = ",";
                        }
                    }
                }
                serviceUrl = serviceUrl + Symbols;
            }
            // param1 is added as it stands, so callers must supply their own separator, such as a
            // leading "&".
            if (param1.Length > 0)
            {
                serviceUrl = serviceUrl + param1;
            }
            // When the stored URL already names this symbol, it is reused in full so that saved
            // page state survives; depth services always rebuild their URL.
            if (_url != null && symbol != null && _url.IndexOf(symbol.Symbol) > -1 && serviceName.IndexOf("Depth") == -1)
            {
                serviceUrl = _url;
            }
            // The listed path and host replacements rewrite older service addresses; the two host
            // rewrites also switch those addresses from http to https.
            if (serviceUrl.IndexOf("headlinediary") > -1)
            {
                serviceUrl=serviceUrl.Replace("headlinediary", "newswatch/newswatch");
            }
            if (serviceUrl.IndexOf("http://marketinfo.legacyquotes") > -1)
            {
                serviceUrl=serviceUrl.Replace("http://marketinfo.legacyquotes","https://bc.vendor");
            }else
            if (serviceUrl.IndexOf("http://watchlist.chartsite") > -1)
            {
                serviceUrl=serviceUrl.Replace("http://watchlist.chartsite", "https://features.vendor");
            }
            // NewsPDF opens the document outside the browser, with the headline id appended; every
            // other service is loaded in the WebView.
            if (serviceName == "NewsPDF")
            {
                serviceUrl = serviceUrl + headlineId;
                loadPdf(serviceUrl);
            }
            else
            {
                NavigateURL (serviceUrl);
            }
        }
        /// <summary>
        /// Entry point for showing or refreshing the report. It makes sure the data agent is
        /// connected, then uses the stored URL for address-only and NewsDiary windows, and Navigate
        /// for named services.
        /// </summary>
        public virtual void LoadServicePage()
		{
            DataAgent dataAgent = BullSignal.RemotingAgent.DataAgent;
		    // Connect is called only when the agent is not logged in; the credentials are read
		    // afterwards and passed on for URL building.
		    if ( !dataAgent.LoggedIn )
                dataAgent.Connect();

			if ( ServiceName == null )
            {
                if (_url != null)
                    NavigateURL(_url, dataAgent.UserID, dataAgent.PassWD);
            }
			else 
            if (ServiceName.Equals("NewsDiary") && _url != null)
            {
                NavigateURL(_url, dataAgent.UserID, dataAgent.PassWD);
			}
            else
                Navigate(this.ServiceName, dataAgent.UserID, dataAgent.PassWD, Security);
		}
        
        /// <summary>
        /// Adds credentials to addresses on the product's own hosts that do not already have an id
        /// parameter, using "?" or "&amp;" depending on whether a query string exists, and then
        /// navigates.
        /// </summary>
        public void NavigateURL (string url, string uid, string pwd)
		{
            string urllc = url.ToLower();
            //HACK: Modify the URL of any of our own pages, to add the extra parameters
            //The remote login page would do this by default, but this problem arises when the 
            //user changes windows
            string modifiedUrl=url;
            // The > 0 test means a URL that begins with one of these host names is not matched. In
            // practice, a URL starts with its scheme, so the check still matches.
            if (urllc.IndexOf("legacyquotes.example") > 0 || urllc.IndexOf("chartsite.example") > 0 || urllc.IndexOf("vendor.example") > 0)
            {
                if (urllc.IndexOf("&id=") == -1 && urllc.IndexOf("?id=") == -1)
                {

                    if (urllc.IndexOf("?") == -1)
                    {
                        modifiedUrl = url + "?id=" + UrlEncode(uid) + "&pwx=" + PasswordEncode(pwd);
                    }
                    else
                    {
                        modifiedUrl = url + "&id=" + UrlEncode(uid) + "&pwx=" + PasswordEncode(pwd);
                    }
                }
            }
            NavigateURL(modifiedUrl);
        }
        /// <summary>
        /// Loads an address in the WebView. First it clears the CSV link and the collected symbols
        /// left by the previous page, and hides Save As CSV until the new page provides one.
        /// </summary>
        public void NavigateURL (string URL)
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
                // An invalid address makes new Uri throw; the catch swallows it, so the page
                // simply stays where it was.
                WebView.Source = new System.Uri(URL);
			}
			catch (System.Exception ex)
			{
                ex.ToString();
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		/// <summary>
		/// Opens the symbol dialog with the typed character already entered. Accepting it updates
		/// both the frame's symbol bar and this window, which reloads the report.
		/// </summary>
		void StartedTypingSymbol(char ch)
		{
			using (SymbolDialog dlg = new SymbolDialog())
			{
				dlg.Text = "Change Symbol";
				dlg.StartedTyping = ch.ToString();
				if (dlg.ShowDialog(this) == DialogResult.OK)
				{
					_appRoot.FormMDI.SymbolBarSecurity = dlg.Security;
					Security = dlg.Security;
				}
			}
		}

        /// <summary>
        /// Loads the XML once for all windows, using double-checked locking. If loading throws, the
        /// field stays null and the next call tries again.
        /// </summary>
        private static XmlDocument ServiceInfoXml
        {
            get
            {
                // Prepare service info xml file
                if (_serviceInfoXml == null)
                {
                    lock(typeof(FormBrowser__))
                    {
                        if (_serviceInfoXml == null)
                        {
                            string path = WebConfigPath;
                            XmlDocument doc = new System.Xml.XmlDocument();
                            doc.Load(path);
                            _serviceInfoXml = doc;
                        }
                    }
				}
                return _serviceInfoXml;
            }
        }

        public static string WebConfigPath
        {
            get
            {
                // A registry value, when present, takes priority over the built-in default
                // address.
                return Registry.GetSetting("WebConfigPath", DefaultWebConfigPath, true);
            }
        }


        public static string DefaultWebConfigPath
        {
            get
            {
                return WEBSERVICEINFO_URL;
            }
        }


		/// <summary>
		/// Gets the service's URL from the service information xml file specified
		/// in the windows registry.
		/// </summary>
		/// <param name="serviceID"></param>
		/// <returns></returns>
		private string GetServiceUrl (string serviceID)
		{
            XmlDocument doc = ServiceInfoXml;

			// Get the urls
			XmlNodeList urls = doc.DocumentElement.SelectNodes("./servers/server");
			if ( urls.Count == 0 )
				throw new ApplicationException("No servers were found in web component config file.");

			// Spreads requests across the listed servers by the clock. For example, with 3 servers
			// and a tick count of 10, index 10 % 3 = 1 picks the second server.
			int serverNum = (int) (DateTime.Now.Ticks % urls.Count);
			string serverUrl = urls[serverNum].InnerText;

            // Falls back to the id "DynanicDepth" on operating systems with major version 5, or
            // when an olddepth.txt file sits next to the executable.
            if (serviceID.Equals("DynamicDepth2"))
            {
                String oldDepthFile = System.AppDomain.CurrentDomain.BaseDirectory + @"olddepth.txt";
                if (System.Environment.OSVersion.Version.Major == 5 || System.IO.File.Exists(oldDepthFile))
                {
                    serviceID = "DynanicDepth";
                }
            }
            // These services use a fixed server instead of the rotating one. Because the rename
            // above runs first, a depth request that was switched keeps the rotating server.
            if (serviceID.Equals("NewsDiary") || serviceID.Equals("DynamicDepth2"))
            {
                serverUrl = "http://watchlist.chartsite.example/";
            }

			// The service element's url attribute is a path that is appended to the chosen server
			// address.
			XmlNode url = doc.DocumentElement.SelectSingleNode("./services/service[@id='" + serviceID + "']/@url");
			
			if ( url == null )
				throw new ApplicationException("The service " + serviceID + " could not be found in the config file.");
			
			serverUrl += url.Value;

            return serverUrl;
        }

		/// <summary>
		/// Encode data for inclusion in the request querystring.
		/// </summary>
		private string UrlEncode (string value)
		{
			return HttpUtility.UrlEncode(value);
		}

        /// <summary>
        /// Produces the encoded password value: the password is upper-cased, passed through
        /// Activation.GetMd5Sum, upper-cased again and URL-encoded.
        /// </summary>
        private string PasswordEncode(string password)
        {
            return UrlEncode (Activation.GetMd5Sum(password.ToUpper()).ToUpper());
        }

        /// <summary>
        /// Runs a menu or toolbar command on the page. Toolbar names are mapped to their global
        /// names and context-menu names lose their "Context" suffix before the command is matched.
        /// </summary>
        public void ItemClick(string itemName, Object item)
        {
            if (itemName.IndexOf("buttonItem") > -1)
            {
                itemName = ((DevComponents.DotNetBar.ButtonItem)item).GlobalName;
                
            }
            // Example: "FormCopyContext" becomes "FormCopy".
            if (itemName.IndexOf("Context") > -1)
            {
                itemName = itemName.Substring(0, itemName.IndexOf("Context"));
            }
            object unused = null;

            Cursor.Current = Cursors.WaitCursor;

            try
            {
                // Every command in the switch that uses _axWebBrowser is also handled by
                // ExecOnWebView. So when only the WebView exists, the switch is reached just for
                // the symbol, CSV and watch-list commands.
                if (_axWebBrowser == null && WebView != null && ExecOnWebView(itemName))
                    return;
                switch (itemName)
                {
                    case "FormCut":
                        _axWebBrowser.ExecWB(SHDocVw.OLECMDID.OLECMDID_CUT, SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT, ref unused, ref unused);
                        break;

                    case "FormCopy":
                    case "GlobalCopy":
                        _axWebBrowser.ExecWB(SHDocVw.OLECMDID.OLECMDID_COPY, SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT, ref unused, ref unused);
                        break;

                    case "FormPaste":
                        _axWebBrowser.ExecWB(SHDocVw.OLECMDID.OLECMDID_PASTE, SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT, ref unused, ref unused);
                        break;

                    case "Delete":
                        _axWebBrowser.ExecWB(SHDocVw.OLECMDID.OLECMDID_DELETE, SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT, ref unused, ref unused);
                        break;

                    case "FormSelectAll":
                        _axWebBrowser.ExecWB(SHDocVw.OLECMDID.OLECMDID_SELECTALL, SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT, ref unused, ref unused);
                        break;

                    case "FormPrint":
                        if (!IsPrinterEnabled()) break;
                        _axWebBrowser.ExecWB(SHDocVw.OLECMDID.OLECMDID_PRINT, SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_PROMPTUSER, ref unused, ref unused);
                        break;

                    case "FormPrintPreview":
                        if (!IsPrinterEnabled()) break;
                        _axWebBrowser.ExecWB(SHDocVw.OLECMDID.OLECMDID_PRINTPREVIEW, SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT, ref unused, ref unused);
                        break;


                    case "FormPageSetup":
                        if (!IsPrinterEnabled()) break;
                        _axWebBrowser.ExecWB(SHDocVw.OLECMDID.OLECMDID_PAGESETUP, SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT, ref unused, ref unused);
                        break;

                    case "FormChangeSymbol":

                        this.PromptChangeSymbol();
                        break;

                    // Navigating to the CSV link lets the browser download the export; without a
                    // link the item is hidden again.
                    case "FormSaveAsCSV":
                        if (_csvHref == null)
                        {
                            _appRoot.FormMDI.SetItemVisible("FormSaveAsCSV", false);
                            break;
                        }
                        NavigateURL(_csvHref);
                        break;

                    // Both commands work on the symbols collected by DocumentComplete.
                    case "FormCreateAsWatchList":
                        WatchListGroup.CreateAsWatchList(_securities, this.Text, _appRoot);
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
                        object refreshLevel = 3; // refresh completely

                        _axWebBrowser.Refresh2(ref refreshLevel);
                        break;
                }
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // No idea what causes this but it was really irritating
                // so we ignore it
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Maps the commands to page script or WebView calls. Scripts run without being awaited and
        /// their results are ignored. Print and print preview both open the page's print dialog,
        /// and page setup is accepted without doing anything.
        /// </summary>
        private bool ExecOnWebView(string itemName)
        {
            switch (itemName)
            {
                case "FormCut": WebView.ExecuteScriptAsync("document.execCommand('cut')"); return true;
                case "FormCopy":
                case "GlobalCopy": WebView.ExecuteScriptAsync("document.execCommand('copy')"); return true;
                case "FormPaste": WebView.ExecuteScriptAsync("document.execCommand('paste')"); return true;
                case "Delete": WebView.ExecuteScriptAsync("document.execCommand('delete')"); return true;
                case "FormSelectAll": WebView.ExecuteScriptAsync("document.execCommand('selectAll')"); return true;
                case "FormPrint":
                case "FormPrintPreview": WebView.ExecuteScriptAsync("window.print()"); return true;
                case "FormPageSetup": return true;
                case "BrowserBack": WebView.GoBack(); return true;
                case "BrowserForward": WebView.GoForward(); return true;
                case "BrowserStop": WebView.Stop(); return true;
                case "BrowserRefresh": WebView.CoreWebView2?.Reload(); return true;
            }
            return false;
        }

		/// <summary>
		/// Decides which frame items appear for this window: a fixed list of edit, print, symbol
		/// and export commands, plus every item whose name starts with "Browser".
		/// </summary>
		public bool CanSeeItem(string itemName, Object item)
		{
                if (itemName.IndexOf("Context") > -1)
                {
                    itemName = itemName.Substring(0, itemName.IndexOf("Context"));
                }

                // Unlike ItemClick, this strips "Context" first and maps toolbar names only when
                // the item really is a ButtonItem.
                if (itemName.IndexOf("buttonItem") > -1 && item is ButtonItem)
                {
                    itemName = ((ButtonItem)item).GlobalName;
                }

            {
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
                    default:
                        if (itemName.StartsWith("Browser"))
                            return true;

                        return false;
                }
            }
		}

		/// <summary>
		/// Pushes this window's command states to the MDI frame. Browser commands are enabled from
		/// the ActiveX browser's command status, and the symbol and CSV items are shown only when
		/// the page supplied them.
		/// </summary>
		public void UpdateButtonStates ()
		{
            SetItemEnabled("FormSelectAll", SHDocVw.OLECMDID.OLECMDID_SELECTALL);
            SetItemEnabled("GlobalDelete", SHDocVw.OLECMDID.OLECMDID_DELETE);
			SetItemEnabled ("FormPaste", SHDocVw.OLECMDID.OLECMDID_PASTE);
			SetItemEnabled ("FormCut", SHDocVw.OLECMDID.OLECMDID_CUT);
			SetItemEnabled ("FormCopy", SHDocVw.OLECMDID.OLECMDID_COPY);
			SetItemEnabled ("FormPrintPreview", SHDocVw.OLECMDID.OLECMDID_PRINTPREVIEW);
			SetItemEnabled ("FormPrint", SHDocVw.OLECMDID.OLECMDID_PRINT);
			SetItemEnabled ("FormPageSetup", SHDocVw.OLECMDID.OLECMDID_PAGESETUP);
			SetItemEnabled ("BrowserRefresh", SHDocVw.OLECMDID.OLECMDID_REFRESH);
			SetItemEnabled ("FormCopySymbols", true);
			SetItemEnabled ("FormCreateAsWatchList", true);
			SetItemEnabled ("FormSaveAsCSV", true);
			SetItemEnabled ("FormExport", true);

            // The symbol commands appear only when the page listed more than one distinct symbol.
            SetItemVisible("FormCopySymbols", _securities.Count > 1);
			SetItemVisible("FormCreateAsWatchList", _securities.Count > 1);
			SetItemVisible("FormSaveAsCSV", _csvHref != null);
			SetItemVisible("FormExport", _csvHref != null);

            SetItemEnabled ("FormDelete", SHDocVw.OLECMDID.OLECMDID_DELETE);

		}

		/// <summary>
		/// Asks the ActiveX browser whether a command is available. Any failure, including when no
		/// ActiveX browser exists, disables the item.
		/// </summary>
		void SetItemEnabled (string name, SHDocVw.OLECMDID cmdID)
		{
			try
			{
				SHDocVw.OLECMDF flags = _axWebBrowser.QueryStatusWB(cmdID);
				// The item is enabled when bit 2 of the status is set, the same bit that
				// IsPrinterEnabled tests as OLECMDF_ENABLED.
				int SUPPORTED_FLAG = 2;
				bool enabled = ((int)flags & SUPPORTED_FLAG) == SUPPORTED_FLAG;
				SetItemEnabled (name, enabled);
			}
			catch
			{
				SetItemEnabled (name, false);
			}
		}

		void SetItemEnabled (string name, bool enabled)
		{
			_appRoot.FormMDI.SetItemEnabled (name, enabled);
		}
    
		void SetItemVisible (string name, bool visible)
		{
			_appRoot.FormMDI.SetItemVisible(name, visible);
		}

		#region IFormBrowser Members

        public void AfterFloatChange()
        {
        }

        #endregion
        #region IFormBrowser Members

		public void PromptChangeSymbol()
		{
			using (SymbolDialog dlg = new SymbolDialog())
			{
				dlg.Text = "Change Symbol";
				if (dlg.ShowDialog(this) == DialogResult.OK)
				{
					_appRoot.FormMDI.SymbolBarSecurity = dlg.Security;
					Security = dlg.Security;
				}
			}
		}
        #endregion

		bool _suppressFocus;

		/// <summary>
		/// Moves keyboard focus into the ActiveX document when the form or browser already has
		/// focus. The guard flag stops re-entry when focusing the document raises focus events that
		/// call back here.
		/// </summary>
		void SetFocusToDocumentObject ()
		{
			if (_suppressFocus) return;
			try
			{
				_suppressFocus = true;

				if (Focused || _axWebBrowser.Focused)
				{
					HTMLDocumentClass doc = (HTMLDocumentClass) _axWebBrowser.Document;
					doc.focus();
				}
			}
			catch
			{
			}
			finally
			{
				_suppressFocus = false;
			}
		}

		#region IFormBrowser Members

        public void DatabaseUpdated()
        {
        }

        #endregion

        #region IFormBrowser Members

        System.Drawing.Icon IFormBrowser.Icon
        {
            get
            {
                return base.Icon;
            }
            set
            {
                base.Icon = value;
            }
        }

        #endregion

        #region IFormBrowser Members

        /// <summary>
        /// Saves the window as PageInfo. Address-only windows store _url; NewsDiary windows store
        /// _url or, if that is null, the WebView's current address.
        /// </summary>
        public object Serialize()
        {
            PageInfo pageInfo = new PageInfo(this);
            if (pageInfo.ServiceName == null)
            {
                pageInfo.Url = _url;
            }
            else if (pageInfo.ServiceName.Equals("NewsDiary"))
            {
                pageInfo.Url = _url;
                if (_url == null)
                {
                    pageInfo.Url = WebView.Source.AbsoluteUri;
                }
            }

            return pageInfo;
        }

        #endregion

		/// <summary>
		/// Workaround for printing in-process COM object.
		/// </summary>
		/// <returns></returns>
		private bool IsPrinterEnabled ()
		{
			// Printing and its related commands are ignored unless the ActiveX browser reports the
			// print command as enabled.
			if ((((int)_axWebBrowser.QueryStatusWB (SHDocVw.OLECMDID.OLECMDID_PRINT)) & (int)SHDocVw.OLECMDF.OLECMDF_ENABLED) == 0)
				return false;
			return true;
		}

		/// <summary>
		/// Sends the ActiveX browser to an address, passing null for the optional navigation
		/// arguments.
		/// </summary>
		public void GotoURL(string theURL)
		{
			// Goto the webpage.
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				object flags = null;
				_axWebBrowser.Navigate(theURL, ref flags, ref flags, ref flags, ref flags);
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		/// <summary>
		/// Opens pop-ups from the ActiveX browser in a new MDI child. Passing that child's browser
		/// object back through ppDisp makes the pop-up load there; on failure the pop-up is left to
		/// its default handling.
		/// </summary>
		private void _axWebBrowser_NewWindow2(object sender, AxSHDocVw.DWebBrowserEvents2_NewWindow2Event e)
		{
            try
            {
                FormBrowserWebView2 window = new FormBrowserWebView2(_appRoot);
			
                window.ResizeHack = true;
                _appRoot.FormMDI.AddWindow(window);
                e.ppDisp = window._axWebBrowser.Application;
            }
            catch { }

        }

		/// <summary>
		/// Same as NewWindow2, but for the event that supplies the target URL, which the new window
		/// loads itself.
		/// </summary>
		private void _axWebBrowser_NewWindow3(ref object pDisp, ref bool cancel, uint flags, string urlContenxt, string url)
		{
			FormBrowserWebView2 window = new FormBrowserWebView2(_appRoot);
			
			window.ResizeHack = true;
			_appRoot.FormMDI.AddWindow(window);
			window.NavigateURL(url);
		}

        /// <summary>
        /// Picks the window title from the page title. Titles that are still an http URL or
        /// about:blank show a loading or PDF text; other titles get the symbol in front unless they
        /// already contain it.
        /// </summary>
        private void _axWebBrowser_TitleChange(object sender, AxSHDocVw.DWebBrowserEvents2_TitleChangeEvent e)
        {
            if (e.text.StartsWith("http://") || e.text == "about:blank")
            {
                if (e.text.IndexOf(".pdf") > -1)
                {
                    Text = "PDF file";
                }
                else
                    Text = LOADING_TEXT;
            }
            else
            {
                string prefix = "";
                if (Security != null && e.text.IndexOf(Security.Symbol)==-1) prefix = Security.Symbol + " ";
                Text = prefix + e.text;

            }
            // These services always use fixed titles, whatever the page title says.
            if (ServiceName == "NewsDiary")
            {
                if (TitleName.Length > 0)
                {
                    Text = TitleName;
                }
                else
                {
                    Text = "NewsWatch";
                }
            }
            if (ServiceName == "Portfolio")
            {
                Text = "Online Portfolio";
            }
        }
        /// <summary>
        /// Follows one redirect by hand. It reads the Location header without following it and
        /// makes a relative target absolute against the request.
        /// </summary>
        private string getRedirect(String _url)
        {
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(_url);
            request.AllowAutoRedirect = false;

            string u = "";
            using (var response = (HttpWebResponse)request.GetResponse())
            {
                u = response.Headers["Location"];
            }
            string y = "";
            if (u.Substring(0, 1) == "/")
            {
                y = "http://" + request.Host;
            }
            else
            {
                String[] ar22 = _url.Split(new char[] { '/' });
                String o22 = "/";
                for (int i = 0; i < ar22.Length - 1; i++)
                {
                    y = y + ar22[i] + o22;
                }
            }
            u = y + u;
            return u;
        }


		/// <summary>
		/// Before the ActiveX browser navigates, it catches links to PDFs and the popup viewer on
		/// its own hosts, and opens them through loadPdf.
		/// </summary>
		private void _axWebBrowser_BeforeNavigate2(object sender, AxSHDocVw.DWebBrowserEvents2_BeforeNavigate2Event e)
        {
            
            String _url = e.uRL.ToString();
			if ( _url.ToLower().IndexOf("popup_viewer.asp")>-1 && IsOwnHost(_url))
			{
                // Navigation is not cancelled, so the browser still goes on to the viewer address
                // after the PDF is opened.
                e.cancel = false;
			    DataAgent dataAgent = BullSignal.RemotingAgent.DataAgent;
                // The viewer needs the user's credentials; the URL then goes through two manual
                // redirects to reach the document address.
                string eu = "&id=" + dataAgent.UserID + "&pwx=" + PasswordEncode(dataAgent.PassWD);
                _url = _url + eu;
                _url = getRedirect(_url);
                _url = getRedirect(_url);
                loadPdf(_url);
                return;
            }
            if (_url.ToLower().IndexOf(".pdf") > -1)
            {
                loadPdf(_url);
                return;
            }
            Cursor.Current = Cursors.WaitCursor;
			// A new normal navigation disarms the delayed close until DocumentComplete arms it
			// again.
			_delayCloseHackArmed = false;
		}
        /// <summary>
        /// Requests a URL with redirects followed automatically, at most two of them, adding
        /// credentials when the address is on an own host and has none. The caller must close the
        /// returned response.
        /// </summary>
        private System.Net.HttpWebResponse getRedirectUrl(String _url)
        {
            DataAgent dataAgent = BullSignal.RemotingAgent.DataAgent;
            if (_url.IndexOf("pwx=") == -1 && IsOwnHost(_url))
            {
                _url = _url + "&id=" + UrlEncode(dataAgent.UserID) + "&pwx=" + PasswordEncode(dataAgent.PassWD);
            }
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(_url);
            request.MaximumAutomaticRedirections = 2;
            request.AllowAutoRedirect = true;
            return (HttpWebResponse)request.GetResponse();
        }
        /// <summary>
        /// Opens a PDF outside the browser. Only absolute http and https addresses are accepted;
        /// anything else is ignored.
        /// </summary>
        private void loadPdf(String _url)
        {
                Uri pdfUri;
                if (!Uri.TryCreate(_url, UriKind.Absolute, out pdfUri)
                    || (pdfUri.Scheme != Uri.UriSchemeHttp && pdfUri.Scheme != Uri.UriSchemeHttps))
                {
                    return;
                }
                // With the PdfReader setting off, the address is handed to the shell with
                // credentials added, so the system's default handler opens it.
                if (!Registry.GetSetting("PdfReader", false))
                {
                    DataAgent dataAgent = RemotingAgent.DataAgent;
                    if (_url.IndexOf("pwx=") == -1 && IsOwnHost(_url))
                    {
                        _url = _url + "&id=" + dataAgent.UserID;
                        _url = _url + "&pwx=" + PasswordEncode(dataAgent.PassWD);
                    }
                    System.Diagnostics.Process.Start(_url);
                    return;
                }
                // The first request settles the redirected address and its response is closed; a
                // second request from that address fetches the document itself.
                var response = getRedirectUrl(_url);
                _url = response.ResponseUri.ToString();
                response.Close();

                response = getRedirectUrl(response.ResponseUri.ToString());
                var _url2 = response.ResponseUri.ToString();

                if (_url2.IndexOf(".pdf") > -1)
                {
                    // Encoded backslashes become slashes so that GetFileName takes only the last
                    // segment. For example, ".../docs%5Cabc.pdf" gives "abc.pdf".
                    if (_url2.IndexOf("%5C") > -1)
                    {
                        _url2 = _url2.Replace("%5C", "/");
                    }
                    // The file is written to the temp folder under that name and opened with the
                    // default PDF application; a file with the same name is overwritten.
                    var fileToDownload = Path.ChangeExtension(Path.GetFileName(_url2), ".pdf");
                    var finalPath = Path.Combine(Path.GetTempPath(), fileToDownload);
                    using (var fileStream = File.Create(finalPath))
                    {
                        response.GetResponseStream().CopyTo(fileStream);
                    }
                    response.Close();
                    BelbeNix.Common.Logger.Log("Opening the pdf file using the default app");
                    System.Diagnostics.Process.Start(finalPath);
                    return;
                }
        }

        /// <summary>
        /// True when the URL's host is one of the product's own three hosts, as decided by
        /// Misc.IsHostIn.
        /// </summary>
        private static bool IsOwnHost(string url)
        {
            return Misc.IsHostIn(url, "legacyquotes.example", "chartsite.example", "vendor.example");
        }

        /// <summary>
        /// Records each finished ActiveX navigation. A blank page starts the loading placeholder
        /// timer; a real page is added to the history and sets the current position.
        /// </summary>
        private void _axWebBrowser_NavigateComplete2(object sender, AxSHDocVw.DWebBrowserEvents2_NavigateComplete2Event e)
        {
            Cursor.Current = Cursors.Default;

            String u = e.uRL.ToString();
            // Keeps the latest address, which URL, Serialize and OnClosing read.
            _url = u;
            if (u == "about:blank")
            {
                try
                {
                    ((HTMLDocumentClass)_axWebBrowser.Document).body.style.backgroundColor = "ButtonFace";
                    this.showLoadTimer.Enabled = true;
                }
                catch
                {
                }
            }
            else
            {
                this.showLoadTimer.Enabled = false;
                // Example: visiting A, B and then A again leaves the list [A, B] with index 0, so
                // Back is disabled and Forward is enabled.
                int pos = urlsVisited.IndexOf(u);
                if (pos < 0)
                {
                    currentUrlIndex = urlsVisited.Add(u);
                }
                else
                {
                    currentUrlIndex = pos;
                }
                try
                {
                    // A page whose body has no HTML closes the window.
                    if (((HTMLDocumentClass)((AxSHDocVw.AxWebBrowser)sender).Document).body.innerHTML == null)
                    {
                        this.Close();
                    }
                }
                catch (Exception ex)
                {
                    ex.ToString();
                }
            }

            // Update button states
            SetItemEnabled("BrowserBack", currentUrlIndex > 0);
            SetItemEnabled("BrowserForward", currentUrlIndex < urlsVisited.Count - 1);
            SetFocusToDocumentObject();
        }

        /// <summary>
        /// When a page finishes loading, it arms the delayed close and rebuilds the page-supplied
        /// extras: the CSV export link and the list of distinct symbols.
        /// </summary>
        private void _axWebBrowser_DocumentComplete(object sender, AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEvent e)
        {
            
            _delayCloseHackArmed = true;

            _csvHref = null;
            _securities.Clear();

            try
            {
                HTMLDocumentClass doc = (HTMLDocumentClass)_axWebBrowser.Document;
                try
                {
                    // Pages declare their CSV export with a custom <exportCsv> tag; only the first
                    // tag's href is used.
                    IHTMLElementCollection exportLinks = doc.getElementsByTagName("exportCsv");
                    if (exportLinks.length > 0)
                    {
                        HTMLGenericElementClass exportCsv = (HTMLGenericElementClass)exportLinks.item(0, 0);
                        _csvHref = exportCsv.getAttribute("href", 0) as string;
                        UpdateButtonStates();
                    }
                }
                catch { }

                try
                {
                    IHTMLElementCollection symbols = doc.getElementsByTagName("symbol");
                    if (symbols.length > 0)
                    {
                        Hashtable table = new Hashtable();
                        for (int i = 0; i < symbols.length; i++)
                        {
                            try
                            {
                                IHTMLElement symbol = (IHTMLElement)symbols.item(i, 0);
                                string symbolVal = symbol.getAttribute("value", 0) as string;
                                // The symbol comes from the value attribute when present, and from
                                // the element's text otherwise.
                                if (symbolVal == null) symbolVal = symbol.innerText;
                                if (symbolVal != null)
                                {
                                    // Symbols are trimmed and upper-cased before duplicates are
                                    // removed, so " bhp " and "BHP" give one entry.
                                    symbolVal = symbolVal.Trim().ToUpper();
                                    if (!table.Contains(symbolVal))
                                    {
                                        _securities.Add(new BelbeNix.ChartsFramework.Data.GenericSecurity(symbolVal));
                                        table.Add(symbolVal, null);
                                    }
                                }
                            }
                            catch (System.Exception ex)
                            {
                                System.Diagnostics.Debug.WriteLine(ex.ToString());
                            }
                        }
                    }
                }
                catch { }
            }
            catch { }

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

		private void _axWebBrowser_GotFocus (object sender, System.EventArgs e)
		{
			SetFocusToDocumentObject ();
		}

		#region IDocHostUIHandler Members

		public void GetHostInfo(ref MsHtmlCustomization._DOCHOSTUIINFO theHostUIInfo)
		{
		}

		public void ShowUI(uint dwID, MsHtmlCustomization.IOleInPlaceActiveObject pActiveObject, MsHtmlCustomization.IOleCommandTarget pCommandTarget, MsHtmlCustomization.IOleInPlaceFrame pFrame, MsHtmlCustomization.IOleInPlaceUIWindow pDoc)
		{
		}

		public void HideUI()
		{
		}

		/// <summary>
		/// MSHTML calls this when its UI state changes, which keeps the frame's buttons in step
		/// with the selection.
		/// </summary>
		public void UpdateUI()
		{
			UpdateButtonStates ();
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

		public void ResizeBorder(ref MsHtmlCustomization.tagRECT prcBorder, MsHtmlCustomization.IOleInPlaceUIWindow pUIWindow, int fFrameWindow)
		{
		}

		/// <summary>
		/// Replaces the browser's context menu with the frame's own popups and remembers the symbol
		/// under the mouse so that the menu can act on it.
		/// </summary>
		public void ShowContextMenu(uint dwContext, ref MsHtmlCustomization.tagPOINT pPoint, object pCommandTarget, object HTMLTagElement)
		{
			if (_appRoot.FormMDI.ActiveMdiChildEx != this)
				Activate ();
			// Holding Ctrl throws with S_FALSE (1), so the browser shows its default menu instead.
			if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
			{
				throw new COMException ("", 1);
			}
			mshtml.IHTMLDOMNode testNode = HTMLTagElement as mshtml.IHTMLDOMNode;
			BullCharts.Common.Security security = GetNodeSecurity (testNode);
			if (security != null)
				_appRoot.FormMDI.PendingSecurity = security;
			System.Drawing.Point pt = new System.Drawing.Point (pPoint.x, pPoint.y);

            // Contexts 2 and 4 get the edit popup; every other context gets the main popup.
            if (dwContext == 2 || dwContext == 4)
            {
                 _appRoot.FormMDI.ShowContextMenu("PopupBrowserEdit", pt);

            }
			else
				_appRoot.FormMDI.ShowContextMenu("PopupBrowserMain", pt);
		}

		private BullCharts.Common.Security GetNodeSecurity (mshtml.IHTMLDOMNode testNode)
		{
			string symbol = GetNodeSymbolRaw (testNode);

			if (symbol == null)
				return null;

			return BullCharts.Common.SecurityFactory.Create (symbol);
		}

		/// <summary>
		/// Finds the symbol for a clicked node: first it climbs through the ancestor elements
		/// looking for a &lt;symbol&gt; tag, then it descends through first children.
		/// </summary>
		private string GetNodeSymbolRaw (mshtml.IHTMLDOMNode testNode)
		{
			// Go up
			mshtml.IHTMLDOMNode current = testNode;
			while (current != null)
			{
				if (current.nodeName.ToLower() == "symbol" && (current is mshtml.IHTMLElement))
				{
					string val = (current as mshtml.IHTMLElement).getAttribute("value", 0) as string;
					if (val == null || val.Length == 0)
						return null;
					return val;
				}
				// Stops climbing once the parent is no longer an element, for example at the
				// document node.
				if (!(current.parentNode is mshtml.IHTMLElement))
					break;
				current = current.parentNode;
			}

			// Go down
			current = testNode;
			while (current != null)
			{
				if (current.nodeName.ToLower() == "symbol" && (current is mshtml.IHTMLElement))
				{
					string val = (current as mshtml.IHTMLElement).getAttribute("value", 0) as string;
                    // Going down, an empty value attribute falls back to the text of the node
                    // right after the tag.
                    if (val == null || val.Length == 0)
                    {
                        mshtml.IHTMLDOMNode sibling = current.nextSibling;
                        if (sibling != null && sibling.nodeValue != null)
                        {
                            val = sibling.nodeValue.ToString();
                        }
                    }
					if (val == null || val.Length == 0)
						return null;
					return val;
				}
				// The descent stops where the tree branches, that is, when the first child has an
				// element as its next sibling.
				if (current.firstChild != null && current.firstChild.nextSibling is mshtml.IHTMLElement)
					break;
				current = current.firstChild;
			}

			return null;
		}

		/// <summary>
		/// Filters keys before MSHTML handles them. Typing a letter or digit outside form fields
		/// opens the change-symbol dialog, and Ctrl+N and Ctrl+V are swallowed. The result is
		/// reported by throwing a COMException carrying S_OK or S_FALSE.
		/// </summary>
		public void TranslateAccelerator(ref MsHtmlCustomization.tagMSG lpMsg, ref System.Guid pguidCmdGroup, uint nCmdID)
		{
			Keys keyCode = (Keys)lpMsg.wParam;
            char ch = (char)lpMsg.wParam;
            // Only key codes for A–Z (65–90) and 0–9 (48–57) keep their character; any other key,
            // such as F1 (0x70), becomes a space, so it cannot start symbol typing.
            if((int)keyCode < 65 || (int)keyCode > 90)
            {
                if ((int)keyCode < 48 || (int)keyCode > 57)
                {
                    ch = ' ';
                }
            }

			// Only handle key down messages
			if ( lpMsg.message != WM_KEYDOWN )
			{
				// Messages other than key-down are always left to default handling.
				throw new COMException ("", S_FALSE);
			}

			// The path without Ctrl: any exception inside, including the one thrown after the
			// dialog, is swallowed by the catch, and the method then ends with S_FALSE.
			if ( GetAsyncKeyState(VK_CONTROL) >= 0 ) // Is control up?
			{
				try
				{
                    if ( Char.IsLetterOrDigit(ch) && HasSymbol )
					{
						
						mshtml.HTMLDocumentClass document = _axWebBrowser.Document as mshtml.HTMLDocumentClass;
						if ( document != null )
						{
							// Don't break things in text boxes or select boxes
							string tagName = document.activeElement.tagName.ToUpper();
							// Typing in form fields on the page must still reach them, so those
							// elements are skipped.
							if ( tagName != "SELECT" && tagName != "INPUT" && tagName != "TEXTAREA" )
							{
								StartedTypingSymbol(ch);

								throw new COMException ("", S_OK);
							}
						}
					}
				}
				catch
				{
				}

				// Default handling of the key
				throw new COMException ("", S_FALSE);
			}

			// Keeps only the low byte of wParam, where the virtual key code is.
			lpMsg.wParam = lpMsg.wParam & 0xff; // VK_KEYDOWN Virtual Key stored in wParam

			if (lpMsg.wParam == (int) 'N') // ctrl + N is bound so cannot process it next as we want
			{
				throw new COMException ("", S_OK);
			}

			if (lpMsg.wParam == (int) 'V') // ctrl + v is bound so cannot process it next as we want
			{
				throw new COMException ("", S_OK);
			}

			//no more control options for browser so do default action
			throw new COMException ("", S_FALSE);
		}

		public void GetOptionKeyPath(out string pchKey, uint dw)
		{
			pchKey = string.Empty;
		}

		/// <summary>
		/// Returning the given object keeps MSHTML's own drop target; the same pass-through is used
		/// for data objects in FilterDataObject.
		/// </summary>
		public void GetDropTarget(MsHtmlCustomization.IDropTarget pDropTarget, out MsHtmlCustomization.IDropTarget res)
		{
			res = pDropTarget;
		}

		public void GetExternal(out object res)
		{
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
		/// Message and HRESULT values used by TranslateAccelerator and ShowContextMenu.
		/// </summary>
		const int WM_KEYDOWN = 0x100;

		const int S_FALSE = 1;
		const int S_OK = 0;
		const int VK_CONTROL = 0x11;

		#endregion

		/// <summary>
		/// One-shot timer for pop-up windows: it turns itself off and forces a single layout pass.
		/// </summary>
		private void resizeTimer_Tick(object sender, System.EventArgs e)
		{

			resizeTimer.Enabled = false;
            this.PerformLayout();
		}

		/// <summary>
		/// One-shot timer started on about:blank. If the body is still empty after 500 ms, it draws
		/// a "Loading report..." placeholder with a sliding bar.
		/// </summary>
		private void showLoadTimer_Tick(object sender, System.EventArgs e)
		{
			this.showLoadTimer.Enabled = false;
			try
			{
				HTMLDocumentClass doc = (HTMLDocumentClass)_axWebBrowser.Document;
				string test = doc.body.innerHTML;
				if (test == null || test.Length == 0)
				{
					doc.body.style.backgroundColor = "ButtonFace";
					doc.body.innerHTML = "<p>&nbsp;</p><p>&nbsp;</p><center><font face=arial size=2>Loading report...<div style='border:inset 2px; width: 300px'><div style='border:solid 0px white; width: 100%'><marquee bgcolor=white behavior=slide direction=right><div style='width:300px; background-color:highlight'>&nbsp;</div></marquee></div>";

				}
			}
			catch
			{
			}
		}

    }

}
