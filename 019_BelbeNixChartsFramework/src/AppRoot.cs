/*
 * Holds application-wide state for the charting program: the MDI main form, the formula parser,
 * the alert controller, the default chart colour list and the child form the user has selected.
 * The static Root property gives other code one shared instance, but it is set from outside, not
 * by the constructor. The Selected* properties all start from the selected form and walk down from
 * form to chart control, chart, pane, widget and plot, returning null wherever a link is missing
 * or of another type. Access details are fetched from the remoting data agent, cached, and read
 * through typed AccessDetail overloads. CheckConnection prompts the user to log in and waits,
 * pumping window messages, until the agent reports a login or the user gives up.
 */
namespace BelbeNix.ChartsFramework
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Collections;
	using System.Runtime.Serialization.Formatters.Binary;
	using System.Web;
	using System.Threading;
	using DevComponents.DotNetBar;

	using BelbeNix.BullScan;
	using BelbeNix.BullCharts.Common;
	using BelbeNix.BullScript;
	using BelbeNix.Common;
	using BelbeNix.Charts;
	using BelbeNix.Charts.Widgets;
	using BelbeNix.Connections;
	using BelbeNix.MetaStock;
	using RemoteObjects;
	using BelbeNix.BullAlert;
	using RemoteObjectForDownloader;
	using PortfolioManager.Core;
	using BelbeNix.Collections;

    /// <summary>
    /// Application root object.
    /// </summary>
    public class AppRoot: IDisposable
    {
        public static string LSRString = "Last Scan Results";
        private FormMDI _formMDI;						// mdi root
        private Parser _parser;							// formula parser
        private IFormChild _selectedForm;
        /// <summary>
        /// Cached copy of the agent's access details; null or empty means it must be fetched again.
        /// </summary>
        private IDictionary _accessDetails;
        /// <summary>
        /// Colours are stored as ARGB integers, which GetColor converts back into Color values.
        /// </summary>
        private System.Collections.IList _colorList;	// list of default chart colours
        private AlertController _alController;			// alert controller
        private static AppRoot _appRoot;

        /// <summary>
        /// The constructor does not assign this, so Root stays null until some caller sets it.
        /// </summary>
        public static AppRoot Root
        {
            get
            {
                return _appRoot;
            }
            set
            {
                _appRoot = value;
            }
        }

        /// <summary>
        /// Order matters: the parser singleton is fetched first, then the colour list is loaded
        /// from the registry and padded, and only then is a new alert controller created.
        /// </summary>
        public AppRoot(FormMDI formMDI)
        {
            _formMDI = formMDI;
            
            _parser = Parser.Instance;
            GetColorList();
            _alController = new AlertController();
        }

        public void Dispose()
        {
            
        }

        public FormMDI FormMDI
        {
            get
            {
                return _formMDI;
            }
        }

        public Parser Parser
        {
            get
            {
                return _parser;
            }
        }

        /// <summary>
        /// Unlike SelectedScanList, this does not check _formMDI for null before reading it.
        /// </summary>
        public ScanManager ScanManager
        {
            get
            {
                return _formMDI.ScanManager;
            }
        }

        private DotNetBarManager _dnbManager;

        public DotNetBarManager DnbManager
        {
            get
            {
                return _dnbManager;
            }
            set
            {
                _dnbManager = value;
            }
        }

        public System.Collections.IList ColorList
        {
            get
            {
                return _colorList;
            }
            set
            {
                _colorList = value;
            }
        }

        public AlertController AlController
        {
            get
            {
                return _alController;
            }
        }
        /// <summary>
        /// Clearing the cache makes the next AccessDetails read fetch a fresh dictionary from the
        /// data agent.
        /// </summary>
        public void InvalidateCachedAccessDetails()
        {
            _accessDetails = null;
        }
        public IDictionary AccessDetails
        {
            get
            {
                // An empty dictionary counts as missing, so reads keep going back to the agent
                // until it returns at least one entry.
                if (_accessDetails == null || _accessDetails.Count == 0)
                {
                    BelbeNix.Agent.DataAgent agent = BelbeNix.BullSignal.RemotingAgent.DataAgent;
                    _accessDetails = agent.AccessDetails;
                }
                return _accessDetails;
            }
        }

        /// <summary>
        /// Only the exact string "Y" gives true. For example "y" or "Yes" gives false, and a
        /// missing key gives defValue.
        /// </summary>
        public bool AccessDetail(string key, bool defValue)
        {
            if (AccessDetails.Contains(key))
            {
                return ((string)AccessDetails[key]) == "Y";
            }
            else
            {
                return defValue;
            }
        }

        /// <summary>
        /// Int32.Parse throws FormatException if the stored value is not numeric, so a present but
        /// malformed entry does not fall back to defValue.
        /// </summary>
        public int AccessDetail(string key, int defValue)
        {
            if (AccessDetails.Contains(key))
            {
                return Int32.Parse((string)AccessDetails[key]);
            }
            else
            {
                return defValue;
            }
        }

        /// <summary>
        /// A present key returns its stored value as it is, even when that value is null.
        /// </summary>
        public string AccessDetail(string key, string defValue)
        {
            if (AccessDetails.Contains(key))
            {
                return (string)AccessDetails[key];
            }
            else
            {
                return defValue;
            }
        }

        public bool CheckConnection()
        {
            return CheckConnection(null, true);
        }

        public bool CheckConnection(string featureName)
        {
            return CheckConnection(featureName, true);
        }

        /// <summary>
        /// There are three outcomes. When not logged in and no connect has started, it prompts and
        /// loops until logged in or cancelled. When a connect is already under way, this call
        /// returns false. When already logged in, it returns true. Any exception is shown in an
        /// error box, even when showDialog is false, and the call returns false.
        /// </summary>
        public bool CheckConnection(string featureName, bool showDialog)
        {
            try
            {
                BelbeNix.Agent.DataAgent agent = BelbeNix.BullSignal.RemotingAgent.DataAgent;
                if (!agent.LoggedIn && !agent.ConnectInvoked)
                {
                    if (featureName == null)
                    {
                        featureName = "access this feature";
                    }
                    // Cancel at this first prompt returns false before any login attempt. With
                    // showDialog false the prompt is skipped and the login box opens at once.
                    if (showDialog && DialogResult.OK != MessageBox.Show("Please log in to " + featureName + ".",
                                                                            Preferences.AppName,
                                                                            MessageBoxButtons.OKCancel,
                                                                            MessageBoxIcon.Asterisk))
                    {
                        return false;
                    }
                    // first makes the opening pass go straight to the login box, so the retry
                    // question only appears after an attempt has ended without a login.
                    bool again = true, first = true;
                    int count = 0;
                    while (again && !agent.LoggedIn)
                    {
                        // No connect is running: either the user never started one or the last one
                        // ended, so the user is asked whether to retry and the login property box
                        // is reopened.
                        if (!agent.ConnectInvoked)
                        {
                            if (!first && !agent.ConnectInvoked)
                            {
                                again = MessageBox.Show("You were not connected to the server." +
                                         "\r\nYou must be online and logged in to " + featureName + ".\r\n"
                                         + "\r\nWould you like to try to connect again?",
                                         Preferences.AppName,
                                         MessageBoxButtons.RetryCancel,
                                         MessageBoxIcon.Warning) == DialogResult.Retry;
                            }
                            if (again)
                            {
                                BelbeNix.BullSignal.RemotingAgent.DataAgent.PropertyBox(true);
                            }
                            count = 0;
                        }
                        else
                        {
                            // A connect is running, so the loop polls every 10 ms and calls
                            // DoEvents so the UI and the login form keep handling input. Around
                            // 500 polls, at least about 5 seconds, pass before the timeout
                            // question.
                            Thread.Sleep(10);
                            Application.DoEvents();
                            count++;
                            if (count > 500)
                            {
                                // The timeout question is held back while the login form is
                                // visible, so it does not interrupt the user. The count is reset
                                // either way, so the next check comes after another 500 polls.
                                if (!BelbeNix.BullSignal.RemotingAgent.DataAgent.FormLoginVisible)
                                {
                                    if (!agent.LoggedIn)
                                    {
                                        again = MessageBox.Show("Authentication timed out. You may not be connected to the internet or the server is down." +
                                                              "\r\n\r\n" + "Would you like to try to connect again?",
                                                              Preferences.AppName,
                                                              MessageBoxButtons.RetryCancel,
                                                              MessageBoxIcon.Warning) == DialogResult.Retry;
                                    }
                                }
                                count = 0;
                            }
                        }
                        first = false;
                    }
                    // A cancelled retry leaves LoggedIn false, so this returns false in that case.
                    return agent.LoggedIn;
                }
                else if (!agent.LoggedIn && agent.ConnectInvoked)
                {
                    int count = 0;
                    while (!agent.LoggedIn && count > 10)
                    {
                        Thread.Sleep(500);
                    }
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message, Preferences.AppName + " - Connection Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        public IFormChild SelectedForm
        {
            get
            {
                return _selectedForm;
            }
            set
            {
                _selectedForm = value;
            }
        }

        /// <summary>
        /// The "as" cast yields null when the selected form is of another type or nothing is
        /// selected.
        /// </summary>
        public FormChart SelectedChartForm
        {
            get
            {
                return _selectedForm as FormChart;
            }
        }

        public FormBrowser SelectedBrowserForm
        {
            get
            {
                return _selectedForm as FormBrowser;
            }
        }

        public FormScanResults SelectedScanForm
        {
            get
            {
                return _selectedForm as FormScanResults;
            }
        }

        public ChartControl SelectedChartControl
        {
            get
            {
                if (SelectedChartForm != null)
                {
                    return SelectedChartForm.ChartControl;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// This assumes a selected chart form always has a ChartControl; it dereferences it without
        /// a check.
        /// </summary>
        public Chart SelectedChart
        {
            get
            {
                if (SelectedChartForm != null)
                {
                    return SelectedChartForm.ChartControl.Chart;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// SelectedChart and SelectedChartControl both come from the same selected chart form, so a
        /// non-null chart implies a non-null control.
        /// </summary>
        public Pane SelectedPane
        {
            get
            {
                if (SelectedChart != null)
                {
                    return SelectedChartControl.SelectedPane;
                }
                else
                {
                    return null;
                }
            }
        }

        public ChartPane SelectedChartPane
        {
            get
            {
                return SelectedPane as ChartPane;
            }
        }

        /// <summary>
        /// A widget is returned only when exactly one is selected; zero or several selected widgets
        /// give null.
        /// </summary>
        public Widget SelectedWidget
        {
            get
            {
                ChartControl chartControl = SelectedChartControl;
                if (chartControl != null && chartControl.SelectedWidgets.Count == 1)
                {
                    return chartControl.SelectedWidgets.GetAny() as Widget;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// This is null when there is no single selected widget or when that widget is not a Plot.
        /// </summary>
        public Plot SelectedPlot
        {
            get
            {
                return SelectedWidget as Plot;
            }
        }

        public ScanList SelectedScanList
        {
            get
            {
               if (_formMDI != null && _formMDI.ScanManager != null)
               {
                   return _formMDI.ScanManager.SelectedScanList;
               }
               else
               {
                    return null;
               }
            }
        }

        public FormAlertManager SelectedFormAlertManager
        {
            get
            {
                return _selectedForm as FormAlertManager;
            }
        }

        /// <summary>
        /// If already activated, this returns true with no prompt. Otherwise Yes runs the
        /// activation check and returns its result, and No returns false.
        /// </summary>
        public bool DemandMetaStock()
        {
            bool result = HasMetaStock;
            if (!result)
            {
                if (MessageBox.Show("You need to activate BullCharts data services to access this feature."
                                    + "\r\nIf you have purchased BullCharts, contact BullCharts support for an activation key."
                                    + "\r\n\r\nWould you like to activate now?", Preferences.AppName,
                                    MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes)
                {
                    result = Activation.CheckActivation();
                }
            }
            return result;
        }

        public bool HasMetaStock
        {
            get
            {
                return Activation.Activated();
            }
        }

        /// <summary>
        /// Loads the "Color" list of ints from the registry, starts an empty list when none is
        /// stored, then pads it to six entries. Each pass adds the first default colour not yet in
        /// the list. For example, stored [d0, x, d2, y] with defaults [d0, d1, d2, d3] gains d1 and
        /// then d3. The defaults must therefore hold enough colours not already in the list to
        /// reach six.
        /// </summary>
        public void GetColorList()
        {
            _colorList = Registry.GetList("Color", typeof(int));
            if (_colorList == null)
            {
                _colorList = new ArrayList();
            }
            if (_colorList.Count < 6)
            {
                IList defaultColorList = Preferences.DefaultColorList;
                while (_colorList.Count < 6)
                {
                    for (int j = 0; j < defaultColorList.Count; j++)
                    {
                        if (!_colorList.Contains(defaultColorList[j]))
                        {
                            _colorList.Add(defaultColorList[j]);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes under the same "Color" key that GetColorList reads, so edits to ColorList persist
        /// only after this call.
        /// </summary>
        public void SaveColorList()
        {
            Registry.SaveList("Color", _colorList);
        }

        /// <summary>
        /// An index outside the list gives Color.Empty. For example, with six colours, sequence 6
        /// or -1 returns Empty, and sequence 0 returns the first stored ARGB value.
        /// </summary>
        public Color GetColor(int sequence)
        {
            if (sequence < 0 || sequence >= _colorList.Count)
            {
                return Color.Empty;
            }
            else
            {
                return System.Drawing.Color.FromArgb((int)_colorList[sequence]);
            }
        }

        // user pointer movements and application sync
        public DateTime pointerDate = DateTime.MinValue;
    }
}
