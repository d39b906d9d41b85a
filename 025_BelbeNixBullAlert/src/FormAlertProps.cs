/*
 * Shows one Alert in the controls through ShowAlert and reads them back in cmdOK_Click. The
 * constructor fills the field and condition combos in the same order as the Fields and Conditions
 * arrays, so a selected index maps straight to an array element. CreateForm leaves _alert null,
 * and OK then builds a new alert and hands it to AlertCreationEvent. Setting CurrentAlert instead
 * makes OK update that alert in place and call its Serialize.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BelbeNix.BullCharts.Common;
using BelbeNix.Controls;

namespace BelbeNix.BullAlert
{
	public delegate void AlertCreationEventHandler(Alert alert);

	/// <summary>
	/// The alert editor: the price field, the condition and the target of the alert's criteria,
	/// how often and how it notifies, its notes, and the times it has triggered. A new alert (from
	/// CreateForm) is handed on through AlertCreationEvent; an existing one is saved on OK.
	/// </summary>
	public class FormAlertProps : Form
	{
		/// <summary>
		/// Keep this order and the order of Conditions in step with the combo items added in the
		/// constructor; ShowAlert and cmdOK_Click index both arrays with the combos' SelectedIndex.
		/// </summary>
		static readonly PriceField[] Fields = { PriceField.Last, PriceField.Close, PriceField.Open, PriceField.High, PriceField.Low, PriceField.Volume };
		static readonly ConditionType[] Conditions = { ConditionType.GreaterThan, ConditionType.GreaterEqual, ConditionType.LessThan,
			ConditionType.LessEqual, ConditionType.CrossesAbove, ConditionType.CrossesBelow };

		private IDataSource _dataSource;
		private ISecurityInfoProvider _priceInfoProvider;
		private IUniqueIdProvider _idProvider;
		private string _symbol;
		/// <summary>
		/// Null until CurrentAlert is set or OK creates an alert; cmdOK_Click reads null as a new
		/// alert.
		/// </summary>
		private Alert _alert;

		public event AlertCreationEventHandler AlertCreationEvent;

		private Label lblSymbol;
		private ComboBox cmbField;
		private ComboBox cmbCondition;
		private TextBox txtTarget;
		private ComboBox cmbFrequency;
		private CheckBox chkSound;
		private CheckBox chkPopup;
		private CheckBox chkEmail;
		private CheckBox chkToolbar;
		private TextBox txtSoundName;
		private CheckBox chkEnabled;
		private TextBox txtNotes;
		private ListBox lstHistory;
		private Button cmdOK;
		private Button cmdCancel;

		public FormAlertProps(IDataSource dataSource, ISecurityInfoProvider priceInfoProvider, IUniqueIdProvider idProvider)
		{
			_dataSource = dataSource;
			_priceInfoProvider = priceInfoProvider;
			_idProvider = idProvider;
			InitializeComponent();
			foreach (PriceField field in Fields)
				cmbField.Items.Add(PriceFieldUtils.ToString(field));
			foreach (ConditionType condition in Conditions)
				cmbCondition.Items.Add(EnumUtils.GetConditionSymbol(condition));
			// Index 0 stands for Single and index 1 for Each, the mapping ShowAlert and
			// cmdOK_Click both rely on.
			cmbFrequency.Items.Add(EnumUtils.GetAlertSettingString(AlertSetting.Single));
			cmbFrequency.Items.Add(EnumUtils.GetAlertSettingString(AlertSetting.Each));
			Themes.ApplyThemes(this);
		}

		/// <summary>
		/// The editor for a new alert on the symbol, filled with the alert defaults and the
		/// symbol's latest price as the target.
		/// </summary>
		public static FormAlertProps CreateForm(string symbol, IDataSource dataSource, ISecurityInfoProvider priceInfoProvider, IUniqueIdProvider idProvider)
		{
			FormAlertProps form = new FormAlertProps(dataSource, priceInfoProvider, idProvider);
			form._symbol = symbol;
			// The defaults only fill the controls; _alert stays null, so OK builds the alert with
			// BuildDefaultAlert.
			Alert defaults = new Alert(0);
			form.ShowAlert(defaults);
			// Set after ShowAlert, which has just written the defaults' Symbol into the label.
			form.lblSymbol.Text = symbol;
			// If the price lookup or conversion fails, the failure is swallowed and the default
			// target stays in the box.
			try
			{
				object price = priceInfoProvider.GetPriceFieldInfo(dataSource.GetSecurity(symbol), defaults.ConditionField);
				if (price != null)
					form.txtTarget.Text = Convert.ToDouble(price).ToString();
			}
			catch {}
			return form;
		}

		public Alert CurrentAlert
		{
			get { return _alert; }
			set
			{
				_alert = value;
				ShowAlert(value);
			}
		}

		/// <summary>
		/// The times this alert has triggered, newest first as the history keeps them.
		/// </summary>
		public AlertHistory TriggeredHistory
		{
			set
			{
				lstHistory.Items.Clear();
				if (value == null)
					return;
				foreach (AlertHistoryItem item in value)
					lstHistory.Items.Add(item.TriggeredDataTime.ToShortDateString() + "  " + item.TriggeredValue);
			}
		}

		private void ShowAlert(Alert alert)
		{
			lblSymbol.Text = alert.Symbol;
			// IndexOf gives -1 for a field or condition not in the arrays, and Math.Max turns that
			// into the first item; an unlisted field therefore shows as Last.
			cmbField.SelectedIndex = Math.Max(0, Array.IndexOf(Fields, alert.ConditionField));
			cmbCondition.SelectedIndex = Math.Max(0, Array.IndexOf(Conditions, alert.Condition));
			txtTarget.Text = alert.AlertTargetValue.ToString();
			cmbFrequency.SelectedIndex = alert.CurrentAlertSetting == AlertSetting.Each ? 1 : 0;
			// The alert method is a set of flags, and each check box tests one bit, so several
			// methods can be on at once.
			chkSound.Checked = (alert.CurrentAlertMethod & AlertMethod.Sound) != 0;
			chkPopup.Checked = (alert.CurrentAlertMethod & AlertMethod.Popup) != 0;
			chkEmail.Checked = (alert.CurrentAlertMethod & AlertMethod.Email) != 0;
			chkToolbar.Checked = (alert.CurrentAlertMethod & AlertMethod.Toolbar) != 0;
			txtSoundName.Text = alert.SoundName;
			chkEnabled.Checked = alert.Enabled;
			txtNotes.Text = alert.Notes;
		}

		private void cmdOK_Click(object sender, EventArgs e)
		{
			// Nothing is written to the alert unless the target parses; on bad text the message is
			// shown and the form stays open.
			double target;
			if (!double.TryParse(txtTarget.Text, out target))
			{
				MessageBox.Show(this, "Please enter a valid number for the target.", Text);
				return;
			}
			// Decided before _alert is assigned below, so it still reflects whether the form was
			// opened for a new alert.
			bool created = _alert == null;
			Alert alert = created ? Alert.BuildDefaultAlert(_symbol, target) : _alert;
			alert.AttachBasicCriteria(Fields[cmbField.SelectedIndex], Conditions[cmbCondition.SelectedIndex], target);
			alert.CurrentAlertSetting = cmbFrequency.SelectedIndex == 1 ? AlertSetting.Each : AlertSetting.Single;
			// The method is built up from None, so clearing a box removes that method from the
			// alert.
			AlertMethod method = AlertMethod.None;
			if (chkSound.Checked) method |= AlertMethod.Sound;
			if (chkPopup.Checked) method |= AlertMethod.Popup;
			if (chkEmail.Checked) method |= AlertMethod.Email;
			if (chkToolbar.Checked) method |= AlertMethod.Toolbar;
			alert.CurrentAlertMethod = method;
			alert.SoundName = txtSoundName.Text;
			alert.Enabled = chkEnabled.Checked;
			alert.Notes = txtNotes.Text;
			_alert = alert;
			// A new alert is only passed to the event handlers and is not serialized here; an
			// existing alert is saved in place.
			if (created)
			{
				if (AlertCreationEvent != null)
					AlertCreationEvent(alert);
			}
			else
			{
				alert.Serialize();
			}
			// Setting DialogResult closes the modal dialog with OK.
			DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			this.lblSymbol = new Label();
			this.cmbField = new ComboBox();
			this.cmbCondition = new ComboBox();
			this.txtTarget = new TextBox();
			this.cmbFrequency = new ComboBox();
			this.chkSound = new CheckBox();
			this.chkPopup = new CheckBox();
			this.chkEmail = new CheckBox();
			this.chkToolbar = new CheckBox();
			this.txtSoundName = new TextBox();
			this.chkEnabled = new CheckBox();
			this.txtNotes = new TextBox();
			this.lstHistory = new ListBox();
			this.cmdOK = new Button();
			this.cmdCancel = new Button();
			this.SuspendLayout();
			// 
			// lblSymbol
			// 
			this.lblSymbol.Font = new Font(this.Font, FontStyle.Bold);
			this.lblSymbol.Location = new Point(8, 8);
			this.lblSymbol.Size = new Size(80, 20);
			// 
			// cmbField, cmbCondition, txtTarget: "<field> <condition> <target>"
			// 
			this.cmbField.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbField.Location = new Point(92, 6);
			this.cmbField.Size = new Size(90, 21);
			this.cmbCondition.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbCondition.Location = new Point(188, 6);
			this.cmbCondition.Size = new Size(90, 21);
			this.txtTarget.Location = new Point(284, 6);
			this.txtTarget.Size = new Size(80, 20);
			// 
			// cmbFrequency
			// 
			this.cmbFrequency.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbFrequency.Location = new Point(8, 36);
			this.cmbFrequency.Size = new Size(174, 21);
			// 
			// chkEnabled
			// 
			this.chkEnabled.Location = new Point(188, 36);
			this.chkEnabled.Size = new Size(90, 20);
			this.chkEnabled.Text = "Enabled";
			// 
			// notification methods and sound
			// 
			this.chkSound.Location = new Point(8, 64);
			this.chkSound.Size = new Size(70, 20);
			this.chkSound.Text = "Sound";
			this.chkPopup.Location = new Point(80, 64);
			this.chkPopup.Size = new Size(70, 20);
			this.chkPopup.Text = "Popup";
			this.chkEmail.Location = new Point(152, 64);
			this.chkEmail.Size = new Size(70, 20);
			this.chkEmail.Text = "E-mail";
			this.chkToolbar.Location = new Point(224, 64);
			this.chkToolbar.Size = new Size(70, 20);
			this.chkToolbar.Text = "Toolbar";
			this.txtSoundName.Location = new Point(296, 64);
			this.txtSoundName.Size = new Size(68, 20);
			// 
			// txtNotes
			// 
			this.txtNotes.Location = new Point(8, 92);
			this.txtNotes.Multiline = true;
			this.txtNotes.Size = new Size(356, 60);
			// 
			// lstHistory
			// 
			this.lstHistory.Location = new Point(8, 160);
			this.lstHistory.Size = new Size(356, 69);
			// 
			// cmdOK
			// 
			this.cmdOK.Location = new Point(208, 236);
			this.cmdOK.Size = new Size(75, 23);
			this.cmdOK.Text = "OK";
			this.cmdOK.Click += new EventHandler(this.cmdOK_Click);
			// 
			// cmdCancel
			// 
			this.cmdCancel.DialogResult = DialogResult.Cancel;
			this.cmdCancel.Location = new Point(289, 236);
			this.cmdCancel.Size = new Size(75, 23);
			this.cmdCancel.Text = "Cancel";
			// 
			// FormAlertProps
			// 
			this.AcceptButton = this.cmdOK;
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new Size(372, 268);
			this.Controls.AddRange(new Control[] { this.lblSymbol, this.cmbField, this.cmbCondition, this.txtTarget,
				this.cmbFrequency, this.chkEnabled, this.chkSound, this.chkPopup, this.chkEmail, this.chkToolbar,
				this.txtSoundName, this.txtNotes, this.lstHistory, this.cmdOK, this.cmdCancel });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Alert Properties";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
