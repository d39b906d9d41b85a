/*
 * Edits the DataAgent's account, server, startup and SOCKS settings in a tabbed dialog, and drives
 * its connection. The constructor copies the agent's values into the controls through the public
 * properties, then PopulateValue clears Apply and the reconnect flag, because filling those
 * controls fires the change handlers. Any edit enables Apply, and edits to user ID, password, host
 * or port also mark that a reconnect is needed. Apply, or OK while Apply is enabled, writes every
 * value back, saves, and reconnects when that flag or ForceToConnect's flag is set. The Connect
 * button toggles the connection directly.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using BelbeNix.Controls;

namespace BelbeNix.Agent
{
	public class FormSettings : System.Windows.Forms.Form
	{
		private DataAgent _agent;
		private static string ConnectedText = "Press Disconnect to log off, or cancel connecting.";
		private static string DisconnectedText = "Press Connect to log on and access online services.";
		private System.Windows.Forms.TabControl tabConttrol;
		private System.Windows.Forms.TabPage loginPage;
		private System.Windows.Forms.TabPage connectionPage;
		private System.Windows.Forms.Label passwordLB;
		private System.Windows.Forms.Label userIDLB;
		private System.Windows.Forms.Label portLB;
		private System.Windows.Forms.Label hostLB;
		private System.Windows.Forms.TabPage statisticsPage;
		private System.Windows.Forms.CheckBox chkSavePassword;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.TextBox txtUserID;
		private System.Windows.Forms.TextBox txtPort;
		private System.Windows.Forms.TextBox txtHost;
		private System.Windows.Forms.Label lblStatusText;
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.Button cmdApply;
		private System.Windows.Forms.Button cmdCancel;
		private System.Windows.Forms.Button cmdOk;
		private System.Windows.Forms.TabPage advPage;
		private System.Windows.Forms.CheckBox chkConnectOnStartup;
		private System.Windows.Forms.Button cmdConnect;
		private System.Windows.Forms.Label lblConnect;
		private System.Windows.Forms.TextBox txtSocksPassword;
		private System.Windows.Forms.TextBox txtSocksUserID;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox txtSocksPort;
		private System.Windows.Forms.TextBox txtSocksHost;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.CheckBox chkUseSocks;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Set by ForceToConnect and not cleared anywhere in this class, so every later Apply
		/// reconnects.
		/// </summary>
		private bool _forceToConnect;
		/// <summary>
		/// Set when a field of the primary connection changes; cleared by PopulateValue, by
		/// connecting, by Apply and by the login-result methods.
		/// </summary>
		private bool _requireToReconnect;

		public FormSettings(DataAgent agent)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			_agent = agent;
			// Each assignment below fires a TextChanged or CheckedChanged handler that enables
			// Apply; PopulateValue afterwards turns Apply off again.
			UserID = _agent.UserID;
			PassWD = _agent.PassWD;
			SavePassWD = _agent.PasswdBtwSession;
			Host = _agent.Host;
			Port = _agent.Port;
			ConnectOnStartup = _agent.ConnectOnStartup;
            UseSocks = _agent.UseSocks;
            SocksHost = _agent.SocksHost;
            SocksPort = _agent.SocksPort;
            SocksUserID = _agent.SocksUserID;
            SocksPassword = _agent.SocksPassword;
            Icon = Preferences.AppIcon;

            txtPassword.PasswordChar = BelbeNix.Controls.Preferences.PasswordChar;
            txtSocksPassword.PasswordChar = BelbeNix.Controls.Preferences.PasswordChar;

            Themes.ApplyThemes(this);
			PopulateValue();
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
            this.tabConttrol = new System.Windows.Forms.TabControl();
            this.loginPage = new System.Windows.Forms.TabPage();
            this.chkSavePassword = new System.Windows.Forms.CheckBox();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.txtUserID = new System.Windows.Forms.TextBox();
            this.passwordLB = new System.Windows.Forms.Label();
            this.userIDLB = new System.Windows.Forms.Label();
            this.connectionPage = new System.Windows.Forms.TabPage();
            this.lblConnect = new System.Windows.Forms.Label();
            this.cmdConnect = new System.Windows.Forms.Button();
            this.chkConnectOnStartup = new System.Windows.Forms.CheckBox();
            this.txtPort = new System.Windows.Forms.TextBox();
            this.txtHost = new System.Windows.Forms.TextBox();
            this.portLB = new System.Windows.Forms.Label();
            this.hostLB = new System.Windows.Forms.Label();
            this.statisticsPage = new System.Windows.Forms.TabPage();
            this.lblStatusText = new System.Windows.Forms.Label();
            this.lblStatus = new System.Windows.Forms.Label();
            this.advPage = new System.Windows.Forms.TabPage();
            this.txtSocksPassword = new System.Windows.Forms.TextBox();
            this.txtSocksUserID = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.chkUseSocks = new System.Windows.Forms.CheckBox();
            this.txtSocksPort = new System.Windows.Forms.TextBox();
            this.txtSocksHost = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.cmdApply = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.cmdOk = new System.Windows.Forms.Button();
            this.tabConttrol.SuspendLayout();
            this.loginPage.SuspendLayout();
            this.connectionPage.SuspendLayout();
            this.statisticsPage.SuspendLayout();
            this.advPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabConttrol
            // 
            this.tabConttrol.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.loginPage,
            this.connectionPage,
            this.statisticsPage,
            this.advPage});
            this.tabConttrol.Location = new System.Drawing.Point(8, 8);
            this.tabConttrol.Name = "tabConttrol";
            this.tabConttrol.SelectedIndex = 0;
            this.tabConttrol.Size = new System.Drawing.Size(352, 192);
            this.tabConttrol.TabIndex = 0;
            this.tabConttrol.SelectedIndexChanged += new System.EventHandler(this.tabConttrol_SelectedIndexChanged);
            // 
            // loginPage
            // 
            this.loginPage.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.chkSavePassword,
            this.txtPassword,
            this.txtUserID,
            this.passwordLB,
            this.userIDLB});
            this.loginPage.Location = new System.Drawing.Point(4, 22);
            this.loginPage.Name = "loginPage";
            this.loginPage.Size = new System.Drawing.Size(344, 166);
            this.loginPage.TabIndex = 0;
            this.loginPage.Text = "Account Details";
            // 
            // chkSavePassword
            // 
            this.chkSavePassword.Checked = true;
            this.chkSavePassword.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkSavePassword.Location = new System.Drawing.Point(80, 72);
            this.chkSavePassword.Name = "chkSavePassword";
            this.chkSavePassword.Size = new System.Drawing.Size(216, 16);
            this.chkSavePassword.TabIndex = 5;
            this.chkSavePassword.Text = "Save password between sessions";
            this.chkSavePassword.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(80, 40);
            this.txtPassword.MaxLength = 16;
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(136, 20);
            this.txtPassword.TabIndex = 4;
            this.txtPassword.Text = "";
            this.txtPassword.TextChanged += new System.EventHandler(this.PropertyChangedRequiringReconnect);
            // 
            // txtUserID
            // 
            this.txtUserID.Location = new System.Drawing.Point(80, 16);
            this.txtUserID.Name = "txtUserID";
            this.txtUserID.Size = new System.Drawing.Size(136, 20);
            this.txtUserID.TabIndex = 2;
            this.txtUserID.Text = "";
            this.txtUserID.TextChanged += new System.EventHandler(this.PropertyChangedRequiringReconnect);
            // 
            // passwordLB
            // 
            this.passwordLB.Location = new System.Drawing.Point(16, 40);
            this.passwordLB.Name = "passwordLB";
            this.passwordLB.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.passwordLB.Size = new System.Drawing.Size(64, 16);
            this.passwordLB.TabIndex = 3;
            this.passwordLB.Text = "Password:";
            // 
            // userIDLB
            // 
            this.userIDLB.Location = new System.Drawing.Point(16, 16);
            this.userIDLB.Name = "userIDLB";
            this.userIDLB.Size = new System.Drawing.Size(56, 16);
            this.userIDLB.TabIndex = 1;
            this.userIDLB.Text = "User ID:";
            // 
            // connectionPage
            // 
            this.connectionPage.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.lblConnect,
            this.cmdConnect,
            this.chkConnectOnStartup,
            this.txtPort,
            this.txtHost,
            this.portLB,
            this.hostLB});
            this.connectionPage.Location = new System.Drawing.Point(4, 22);
            this.connectionPage.Name = "connectionPage";
            this.connectionPage.Size = new System.Drawing.Size(344, 166);
            this.connectionPage.TabIndex = 1;
            this.connectionPage.Text = "Connection";
            // 
            // lblConnect
            // 
            this.lblConnect.Location = new System.Drawing.Point(80, 128);
            this.lblConnect.Name = "lblConnect";
            this.lblConnect.Size = new System.Drawing.Size(248, 32);
            this.lblConnect.TabIndex = 17;
            // 
            // cmdConnect
            // 
            this.cmdConnect.Location = new System.Drawing.Point(80, 96);
            this.cmdConnect.Name = "cmdConnect";
            this.cmdConnect.Size = new System.Drawing.Size(72, 24);
            this.cmdConnect.TabIndex = 16;
            this.cmdConnect.Click += new System.EventHandler(this.cmdConnect_Click);
            // 
            // chkConnectOnStartup
            // 
            this.chkConnectOnStartup.Location = new System.Drawing.Point(80, 72);
            this.chkConnectOnStartup.Name = "chkConnectOnStartup";
            this.chkConnectOnStartup.Size = new System.Drawing.Size(144, 16);
            this.chkConnectOnStartup.TabIndex = 0;
            this.chkConnectOnStartup.Text = "Connect on startup";
            this.chkConnectOnStartup.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // txtPort
            // 
            this.txtPort.Location = new System.Drawing.Point(80, 40);
            this.txtPort.Name = "txtPort";
            this.txtPort.Size = new System.Drawing.Size(64, 20);
            this.txtPort.TabIndex = 14;
            this.txtPort.Text = "";
            this.txtPort.TextChanged += new System.EventHandler(this.PropertyChangedRequiringReconnect);
            // 
            // txtHost
            // 
            this.txtHost.Location = new System.Drawing.Point(80, 16);
            this.txtHost.Name = "txtHost";
            this.txtHost.Size = new System.Drawing.Size(136, 20);
            this.txtHost.TabIndex = 12;
            this.txtHost.Text = "";
            this.txtHost.TextChanged += new System.EventHandler(this.PropertyChangedRequiringReconnect);
            // 
            // portLB
            // 
            this.portLB.Location = new System.Drawing.Point(16, 40);
            this.portLB.Name = "portLB";
            this.portLB.Size = new System.Drawing.Size(48, 16);
            this.portLB.TabIndex = 13;
            this.portLB.Text = "Port:";
            // 
            // hostLB
            // 
            this.hostLB.Location = new System.Drawing.Point(16, 16);
            this.hostLB.Name = "hostLB";
            this.hostLB.Size = new System.Drawing.Size(48, 16);
            this.hostLB.TabIndex = 11;
            this.hostLB.Text = "Server:";
            // 
            // statisticsPage
            // 
            this.statisticsPage.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.lblStatusText,
            this.lblStatus});
            this.statisticsPage.Location = new System.Drawing.Point(4, 22);
            this.statisticsPage.Name = "statisticsPage";
            this.statisticsPage.Size = new System.Drawing.Size(344, 166);
            this.statisticsPage.TabIndex = 2;
            this.statisticsPage.Text = "Statistics";
            // 
            // lblStatusText
            // 
            this.lblStatusText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
            this.lblStatusText.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblStatusText.Location = new System.Drawing.Point(80, 16);
            this.lblStatusText.Name = "lblStatusText";
            this.lblStatusText.Size = new System.Drawing.Size(248, 136);
            this.lblStatusText.TabIndex = 22;
            this.lblStatusText.Text = "(None)";
            // 
            // lblStatus
            // 
            this.lblStatus.Location = new System.Drawing.Point(16, 16);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(48, 16);
            this.lblStatus.TabIndex = 21;
            this.lblStatus.Text = "Status:";
            // 
            // advPage
            // 
            this.advPage.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.txtSocksPassword,
            this.txtSocksUserID,
            this.label3,
            this.label4,
            this.chkUseSocks,
            this.txtSocksPort,
            this.txtSocksHost,
            this.label1,
            this.label2});
            this.advPage.Location = new System.Drawing.Point(4, 22);
            this.advPage.Name = "advPage";
            this.advPage.Size = new System.Drawing.Size(344, 166);
            this.advPage.TabIndex = 3;
            this.advPage.Text = "Advanced";
            // 
            // txtSocksPassword
            // 
            this.txtSocksPassword.Location = new System.Drawing.Point(112, 120);
            this.txtSocksPassword.MaxLength = 16;
            this.txtSocksPassword.Name = "txtSocksPassword";
            this.txtSocksPassword.PasswordChar = '*';
            this.txtSocksPassword.Size = new System.Drawing.Size(136, 20);
            this.txtSocksPassword.TabIndex = 28;
            this.txtSocksPassword.Text = "";
            this.txtSocksPassword.TextChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // txtSocksUserID
            // 
            this.txtSocksUserID.Location = new System.Drawing.Point(112, 96);
            this.txtSocksUserID.Name = "txtSocksUserID";
            this.txtSocksUserID.Size = new System.Drawing.Size(136, 20);
            this.txtSocksUserID.TabIndex = 26;
            this.txtSocksUserID.Text = "";
            this.txtSocksUserID.TextChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(16, 120);
            this.label3.Name = "label3";
            this.label3.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.label3.Size = new System.Drawing.Size(104, 16);
            this.label3.TabIndex = 27;
            this.label3.Text = "SOCKS Password:";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(16, 96);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(96, 16);
            this.label4.TabIndex = 25;
            this.label4.Text = "SOCKS User ID:";
            // 
            // chkUseSocks
            // 
            this.chkUseSocks.Location = new System.Drawing.Point(16, 16);
            this.chkUseSocks.Name = "chkUseSocks";
            this.chkUseSocks.Size = new System.Drawing.Size(144, 16);
            this.chkUseSocks.TabIndex = 24;
            this.chkUseSocks.Text = "Use SOCKS v5";
            this.chkUseSocks.CheckedChanged += new System.EventHandler(this.chkUseSocks_CheckedChanged);
            // 
            // txtSocksPort
            // 
            this.txtSocksPort.Location = new System.Drawing.Point(112, 72);
            this.txtSocksPort.Name = "txtSocksPort";
            this.txtSocksPort.Size = new System.Drawing.Size(64, 20);
            this.txtSocksPort.TabIndex = 23;
            this.txtSocksPort.Text = "";
            this.txtSocksPort.TextChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // txtSocksHost
            // 
            this.txtSocksHost.Location = new System.Drawing.Point(112, 48);
            this.txtSocksHost.Name = "txtSocksHost";
            this.txtSocksHost.Size = new System.Drawing.Size(136, 20);
            this.txtSocksHost.TabIndex = 21;
            this.txtSocksHost.Text = "";
            this.txtSocksHost.TextChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(16, 72);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(72, 16);
            this.label1.TabIndex = 22;
            this.label1.Text = "SOCKS Port:";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(16, 48);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(88, 16);
            this.label2.TabIndex = 20;
            this.label2.Text = "SOCKS Server:";
            // 
            // cmdApply
            // 
            this.cmdApply.Enabled = false;
            this.cmdApply.Location = new System.Drawing.Point(288, 208);
            this.cmdApply.Name = "cmdApply";
            this.cmdApply.TabIndex = 92;
            this.cmdApply.Text = "Apply";
            this.cmdApply.Click += new System.EventHandler(this.cmdApply_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(208, 208);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.TabIndex = 91;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // cmdOk
            // 
            this.cmdOk.Location = new System.Drawing.Point(128, 208);
            this.cmdOk.Name = "cmdOk";
            this.cmdOk.TabIndex = 90;
            this.cmdOk.Text = "OK";
            this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
            // 
            // FormSettings
            // 
            this.AcceptButton = this.cmdOk;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(368, 237);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.cmdApply,
            this.cmdCancel,
            this.cmdOk,
            this.tabConttrol});
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormSettings";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "DataAgent.NET";
            this.tabConttrol.ResumeLayout(false);
            this.loginPage.ResumeLayout(false);
            this.connectionPage.ResumeLayout(false);
            this.statisticsPage.ResumeLayout(false);
            this.advPage.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

		public string UserID
		{
			get
			{
				// Trimmed, unlike the password and host, which are returned exactly as typed.
				return txtUserID.Text.Trim();
			}
			set
			{
				txtUserID.Text = value;
			}
		}

		public string PassWD
		{
			get 
			{
				return txtPassword.Text;
			}
			set 
			{
				txtPassword.Text = value;
			}
		}

		public bool SavePassWD
		{
			get 
			{
				return chkSavePassword.Checked;
			}
			set 
			{
				chkSavePassword.Checked = value;
			}
		}

		public string Host
		{
			get
			{
				return txtHost.Text;
			}
			set
			{
				txtHost.Text = value;
			}
		}

		public int Port
		{
			get
			{
				try
				{
					// Text that is not a whole number, such as "80a", an empty box or a value too
					// large for int, yields 0 instead of throwing.
					return int.Parse(txtPort.Text.Trim());
				}
				catch
				{
					return 0;
				}
			}
			set
			{
				txtPort.Text = value.ToString();
			}
		}

		public bool ConnectOnStartup
		{
			get
			{
				return chkConnectOnStartup.Checked;
			}
			set
			{
				chkConnectOnStartup.Checked = value;				
			}
		}

		public string StatusMessage
		{
			get
			{
				return lblStatusText.Text;
			}
			set
			{
				lblStatusText.Text = value;
				// Refresh repaints the label immediately rather than waiting for the message loop.
				lblStatusText.Refresh();
			}
		}

		public bool UseSocks
		{
			get
			{
				return chkUseSocks.Checked;
			}
			set
			{
				chkUseSocks.Checked = value;
				// Keeps the four SOCKS boxes enabled only while SOCKS is on, also when the value
				// is set from code.
				UpdateSocksEnabled();
			}
		}

		public string SocksHost
		{
			get 
			{ 
				// With SOCKS off, the SOCKS getters report empty strings, so Apply stores blanks
				// rather than the text still left in the boxes.
				if (!UseSocks)
					return "";
				return txtSocksHost.Text;
			}
			set 
			{
				txtSocksHost.Text = value;
			}
		}

		public int SocksPort
		{
			get 
			{ 
				try 
				{
					// With SOCKS off, the agent's default port is returned; with it on, text that
					// cannot be parsed gives 0.
					return (UseSocks ? int.Parse(txtSocksPort.Text.Trim()) : DataAgent.DefaultSocksPort);
				}
				catch 
				{
					return 0;
				}
			}
			set 
			{
				txtSocksPort.Text = value.ToString();
			}
		}

		public string SocksUserID
		{
			get 
			{
				if (!UseSocks)
					return "";
				return txtSocksUserID.Text;
			}
			set 
			{
				txtSocksUserID.Text = value;
			}
		}
			
		public string SocksPassword
		{
			get 
			{
				if (!UseSocks)
					return "";
				return txtSocksPassword.Text;
			}
			set 
			{
				txtSocksPassword.Text = value;
			}
		}

		/// <summary>
		/// Wired to user ID, password, host and port: these enable Apply and also mark that the
		/// connection must be re-established.
		/// </summary>
		private void PropertyChangedRequiringReconnect(object sender, System.EventArgs e)
		{
			EnvironmentChanged();
			RequireToReconnect();
		}

		/// <summary>
		/// Wired to the remaining fields, SOCKS ones included: a change enables Apply but does not
		/// by itself cause a reconnect.
		/// </summary>
		private void PropertyChanged(object sender, System.EventArgs e)
		{
			EnvironmentChanged();
		}
		
		private void cmdConnect_Click(object sender, System.EventArgs e)
		{
			// ConnectInvoked decides the direction of the toggle: true means the button
			// disconnects.
			if (_agent.ConnectInvoked)
			{
				//user invokes disconnecting
				_agent.Disconnect();
				cmdConnect.Text = "Connect";
				lblConnect.Text = DisconnectedText;
			}
			else
			{
				//user invokes connecting
				_agent.UserID = UserID;
				_agent.PassWD = PassWD;
				_agent.Host = Host;
				_agent.Port = Port;
				_agent.ConnectOnStartup = ConnectOnStartup;
				_agent.PasswdBtwSession = SavePassWD;

				_agent.Connect();
				// The button switches to Disconnect only if Connect left ConnectInvoked set;
				// otherwise it keeps its Connect text.
				if (_agent.ConnectInvoked)
				{
					cmdConnect.Text = "Disconnect";
					lblConnect.Text = ConnectedText;
				}
				// The edited connection values are now in use, so a later Apply need not reconnect
				// for them.
				_requireToReconnect = false;
			}
		}

		private void cmdOk_Click(object sender, System.EventArgs e)
		{
			// Apply runs only when there are pending edits or a forced connect, so OK with nothing
			// changed leaves the agent untouched.
			if (cmdApply.Enabled)
				cmdApply_Click(sender, e);
			DialogResult = DialogResult.OK;
		}

		private void cmdCancel_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		private void cmdApply_Click(object sender, System.EventArgs e)
		{
			_agent.UserID = UserID;
			_agent.PassWD = PassWD;
			_agent.Host = Host;
			_agent.Port = Port;
			_agent.ConnectOnStartup = ConnectOnStartup;
			_agent.PasswdBtwSession = SavePassWD;
		    _agent.UseSocks = UseSocks;
		    _agent.SocksUserID = SocksUserID;
		    _agent.SocksPassword = SocksPassword;
		    _agent.SocksHost = SocksHost;
		    _agent.SocksPort = SocksPort;

		    _agent.SaveSettings();
			cmdApply.Enabled = false;
			// Example: editing only the SOCKS host enables Apply without setting the flag, so the
			// values are saved with no reconnect unless ForceToConnect was called.
			if (_requireToReconnect || _forceToConnect)
			{
				_requireToReconnect = false;
				// Disconnect comes before Connect so the new settings are used on a fresh
				// connection; the button shows Disconnect whether or not Connect succeeded.
				_agent.Disconnect();
				_agent.Connect();
				cmdConnect.Text = "Disconnect";
				lblConnect.Text = ConnectedText;
			}
		}

		private void PopulateValue()
		{
			//connection
			bool valConnectInvoked = _agent.ConnectInvoked;
			cmdConnect.Text = valConnectInvoked ? "Disconnect" : "Connect";
			lblConnect.Text = valConnectInvoked ? ConnectedText : DisconnectedText;

			// Cleared here because filling the controls in the constructor fired the change
			// handlers.
			cmdApply.Enabled = false;
			_requireToReconnect = false;

			StatusMessage = _agent.StatusText;
		}

		private void EnvironmentChanged()
		{
			cmdApply.Enabled = true;
		}

		private void RequireToReconnect()
		{
			_requireToReconnect = true;
		}

		#region Document Controller
		/// <summary>
		/// Enables Apply so that the next Apply or OK reconnects even when nothing was edited.
		/// </summary>
		public void ForceToConnect()
		{
			_forceToConnect = true;
			cmdApply.Enabled = true;
		}

		/// <summary>
		/// Drops a pending reconnect only while edits are still unapplied, so the next Apply saves
		/// without reconnecting again.
		/// </summary>
		public void UpdateSateByFormLoginErrorWhenLoginOK()
		{
			if (cmdApply.Enabled && _requireToReconnect)
				_requireToReconnect = false;
		}

		/// <summary>
		/// Also returns the Connect button and its label to the disconnected state.
		/// </summary>
		public void UpdateSateByFormLoginErrorWhenLoginCancel()
		{
			cmdConnect.Text = "Connect";
			lblConnect.Text = DisconnectedText;
			if (cmdApply.Enabled && _requireToReconnect)
				_requireToReconnect = false;
		}
		#endregion

        private void tabConttrol_SelectedIndexChanged(object sender, System.EventArgs e)
        {
        
        }

        private void chkUseSocks_CheckedChanged(object sender, System.EventArgs e)
        {
	        EnvironmentChanged();
	        UpdateSocksEnabled();
        }

        private void UpdateSocksEnabled()
        {
            // UseSocks reads the checkbox, so these follow its current state.
            txtSocksHost.Enabled = UseSocks;
            txtSocksPort.Enabled = UseSocks;
            txtSocksUserID.Enabled = UseSocks;
            txtSocksPassword.Enabled = UseSocks;
        }
    }
}
