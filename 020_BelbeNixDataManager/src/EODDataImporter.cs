/*
 * A three-step wizard form that imports delimited end-of-day price lines into the Hist_Daily
 * table. In step 1 the user picks a file and may skip its first line, and the first data line is
 * kept in _selectedLine. Step 2 guesses a separator from that line and lets the user order the
 * field list until the split column count matches. Step 3 shows the lines in a grid and checks a
 * date format against the sample date. Start Import copies these choices into the _import fields
 * and runs a background thread that writes all lines in one transaction and reports progress
 * through Invoke.
 */
using System;
using System.IO;
using System.Data;
using System.Data.SQLite;
using System.Windows.Forms;
using System.Collections;
using System.Threading;

namespace BelbeNix.DataManager
{
	/// <summary>
	/// Wizard form that imports end-of-day price data from a delimited text file.
	/// </summary>
	public class EODDataImporter : System.Windows.Forms.Form
	{
		/// <summary>
		/// Connection shared by import runs; each run opens it before the transaction and closes it
		/// in a finally block, so it is open only while the worker thread writes.
		/// </summary>
		private IDbConnection conn = BullSignal.BullStore.CreateConnection("");

		#region Constants

		/// <summary>
		/// Step shown first; it is also the lowest index Back will move to and the step on which
		/// Back is disabled.
		/// </summary>
		private const int STARTUP_PANEL_INDEX = 1;
		/// <summary>
		/// Placeholder field that fills a column position that is not imported; it stays in the
		/// available list when picked, so several can be inserted.
		/// </summary>
		private const string SKIPDATAFIELD_STRING = "<Skip>";
		#region Separator Definitions

		private const string COMMA_SEPARATOR = ",";
		private const string TAB_SEPARATOR = "\t";
		private const string SEMICOLON_SEPARATOR = ";";
		private const string SPACE_SEPARATOR = " ";
		#endregion
		//Error Messages
		private const string FILEISEMPTY_ERROR = "!!!--File is empty.--!!!";
		/// <summary>
		/// Raised when the header is to be skipped but the file has only one line.
		/// </summary>
		private const string CANNOTSKIPHEADER_ERROR = "!!!--Cannot skip the header of this file--!!!";
		#endregion

		#region User Interface Elements Declarations
		private System.Windows.Forms.Panel _dataImporterStep1;
		private System.Windows.Forms.Panel _dataImporterStep2;
		private System.Windows.Forms.Button _dataImporterCancelButton;
		private System.Windows.Forms.Button _dataImporterBackButton;
		private System.Windows.Forms.Button _dataImporterNextButton;
		private System.Windows.Forms.TextBox _dataImporterFilePathTextBox;
		private System.Windows.Forms.Label _dataImporterFilePathLabel;
		private System.Windows.Forms.Button _dataImporterFilePathBrowseButton;
		private System.Windows.Forms.Label _dateImporterDataLineDisplayLebel;
		private System.Windows.Forms.TextBox _dataImporterDataLineDisplayTextBox;
		private System.Windows.Forms.CheckBox _dataImporterSkip1stLineSelect;
		private System.Windows.Forms.Label _dataImporterStep1Description;
		private System.Windows.Forms.GroupBox _hzLine1;
		private System.Windows.Forms.ListBox _dataImporterAvailableList;
		private System.Windows.Forms.ListBox _dataImporterSelectedList;
		private System.Windows.Forms.Button _dataImporterSelectButton;
		private System.Windows.Forms.Button _dataImporterRemoveButton;
		private System.Windows.Forms.Label _dataImporterStep2Description;
		private System.Windows.Forms.Panel _dataImporterStep3;
		private System.Windows.Forms.GroupBox _groupBox;
		private System.Windows.Forms.Label _dataImporterStep3Description;
		private System.Windows.Forms.TextBox _dataImporterDateTextBox;
		private System.Windows.Forms.Button _dataImporterMoveDownButton;
		private System.Windows.Forms.Button _dataImporterMoveUpButton;
		private System.Windows.Forms.GroupBox _dataImporterStep2groupBox;
		private System.Windows.Forms.RadioButton _tabButton;
		private System.Windows.Forms.RadioButton _semiColonButton;
		private System.Windows.Forms.RadioButton _commaButton;
		private System.Windows.Forms.RadioButton _spaceButton;
		private System.Windows.Forms.RadioButton _otherButton;
		private System.Windows.Forms.TextBox _otherSeparatorTextBox;
		private System.Windows.Forms.ProgressBar _dataImporterProgressBar;
		private System.Windows.Forms.Button _startImportButton;
		private System.Windows.Forms.ComboBox _dataImporterDateFormatComboBox;
		private System.Windows.Forms.TextBox _splitedSelecedLineTextBox;
		private System.Windows.Forms.DataGrid _sampleDataGrid;
		private System.Windows.Forms.Label _dataImporterStep3Description2;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		#endregion

		#region Variables
		/// <summary>
		/// 1-based key into _indexToPanel for the visible step; Next and Back only store values
		/// from 1 to the panel count.
		/// </summary>
		private int _selectedPanel = STARTUP_PANEL_INDEX;
		/// <summary>
		/// First data line of the file, or its second line when the header is skipped; used for
		/// separator detection, the split preview and the sample date.
		/// </summary>
		private string _selectedLine = string.Empty;
		/// <summary>
		/// Field separator; it is split with ToCharArray, so each of its characters acts as a
		/// delimiter.
		/// </summary>
		private string _separator = COMMA_SEPARATOR;
		private IList _standardDateFormats = new ArrayList();
		/// <summary>
		/// Fields the user may remove from the selected list.
		/// </summary>
		private IList _optionalDataFields = new ArrayList();
		/// <summary>
		/// Required fields; Remove stays disabled for them, so they remain in the selected list.
		/// </summary>
		private IList _nonoptionalDataFields = new ArrayList();
		/// <summary>
		/// Order matters: separator detection takes the first of these found in the line.
		/// </summary>
		private IList _detectableSeparators = new ArrayList();
		private IDictionary _indexToPanel = new Hashtable();
		/// <summary>
		/// Snapshot of the wizard choices, taken on the UI thread in the Start Import handler so
		/// the worker thread does not read controls.
		/// </summary>
		private string _importFilePath = string.Empty;
		private bool _importSkipHeader = false;
		private string _importSeparator = string.Empty;
		private string _importDateFormat = string.Empty;
		private IList _importFields = new ArrayList();
		/// <summary>
		/// Set by the worker thread before it asks the UI thread to size the progress bar.
		/// </summary>
		private int _importLineCount = 0;
		#endregion

		#region Initializations
		public EODDataImporter()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// InitializeComponent must run before these calls because they fill controls it
			// creates.
			this.Icon = Preferences.AppIcon;
			InitializePanelIndex();
			InitializeDataFields();
			InitializeDateFormat();
			InitializeDetectableSeparator();
			BelbeNix.Controls.Themes.ApplyThemes(this);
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

		/// <summary>
		/// Maps step numbers 1 to 3 to their panels; the count of entries is the last step number.
		/// </summary>
		private void InitializePanelIndex()
		{
			_indexToPanel[1] = _dataImporterStep1;
			_indexToPanel[2] = _dataImporterStep2;
			_indexToPanel[3] = _dataImporterStep3;
		}

		/// <summary>
		/// Afterwards the selected list holds Symbol, Date, Open, High, Low, Close, Volume (seven
		/// columns) and the sorted available list holds Open Interest and &lt;Skip&gt;.
		/// </summary>
		private void InitializeDataFields()
		{
			_optionalDataFields.Add("Volume");
			_optionalDataFields.Add("Open Interest");
			_nonoptionalDataFields.Add("Symbol");
			_nonoptionalDataFields.Add("Date");
			_nonoptionalDataFields.Add("Open");
			_nonoptionalDataFields.Add("High");
			_nonoptionalDataFields.Add("Low");
			_nonoptionalDataFields.Add("Close");
			//populate data fields to the list boxes
			foreach (string field in _optionalDataFields)
			{
				// Volume is optional but starts preselected, so it is kept out of the available
				// list.
				if (!field.Equals("Volume"))
					_dataImporterAvailableList.Items.Add(field);
			}
			_dataImporterAvailableList.Items.Add(SKIPDATAFIELD_STRING);
			foreach (string field in _nonoptionalDataFields)
				_dataImporterSelectedList.Items.Add(field);
			// Volume goes last, so the default column order ends with it.
			_dataImporterSelectedList.Items.Add("Volume");
			_dataImporterAvailableList.SelectedIndex = 0;
			_dataImporterSelectedList.SelectedIndex = 0;
		}

		/// <summary>
		/// The combo box is also editable, so a typed format is validated the same way as a listed
		/// one.
		/// </summary>
		private void InitializeDateFormat()
		{
			_standardDateFormats.Add("yyyyMMdd");
			_standardDateFormats.Add("yyMMdd");
			_standardDateFormats.Add("yyyy/MM/dd");
			_standardDateFormats.Add("yy/MM/dd");
			foreach (string format in _standardDateFormats)
				_dataImporterDateFormatComboBox.Items.Add(format);
			_dataImporterDateFormatComboBox.SelectedIndex = 0;
		}

		private void InitializeDetectableSeparator()
		{
			_detectableSeparators.Add(COMMA_SEPARATOR);
			_detectableSeparators.Add(SPACE_SEPARATOR);
			_detectableSeparators.Add(TAB_SEPARATOR);
			_detectableSeparators.Add(SEMICOLON_SEPARATOR);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this._dataImporterStep1 = new System.Windows.Forms.Panel();
			this._dataImporterStep1Description = new System.Windows.Forms.Label();
			this._dataImporterSkip1stLineSelect = new System.Windows.Forms.CheckBox();
			this._dataImporterDataLineDisplayTextBox = new System.Windows.Forms.TextBox();
			this._dateImporterDataLineDisplayLebel = new System.Windows.Forms.Label();
			this._dataImporterFilePathBrowseButton = new System.Windows.Forms.Button();
			this._dataImporterFilePathLabel = new System.Windows.Forms.Label();
			this._dataImporterFilePathTextBox = new System.Windows.Forms.TextBox();
			this._dataImporterStep2 = new System.Windows.Forms.Panel();
			this._splitedSelecedLineTextBox = new System.Windows.Forms.TextBox();
			this._dataImporterStep2groupBox = new System.Windows.Forms.GroupBox();
			this._otherSeparatorTextBox = new System.Windows.Forms.TextBox();
			this._otherButton = new System.Windows.Forms.RadioButton();
			this._spaceButton = new System.Windows.Forms.RadioButton();
			this._commaButton = new System.Windows.Forms.RadioButton();
			this._semiColonButton = new System.Windows.Forms.RadioButton();
			this._tabButton = new System.Windows.Forms.RadioButton();
			this._dataImporterMoveDownButton = new System.Windows.Forms.Button();
			this._dataImporterMoveUpButton = new System.Windows.Forms.Button();
			this._dataImporterStep2Description = new System.Windows.Forms.Label();
			this._dataImporterRemoveButton = new System.Windows.Forms.Button();
			this._dataImporterSelectButton = new System.Windows.Forms.Button();
			this._dataImporterSelectedList = new System.Windows.Forms.ListBox();
			this._dataImporterAvailableList = new System.Windows.Forms.ListBox();
			this._dataImporterCancelButton = new System.Windows.Forms.Button();
			this._dataImporterBackButton = new System.Windows.Forms.Button();
			this._dataImporterNextButton = new System.Windows.Forms.Button();
			this._hzLine1 = new System.Windows.Forms.GroupBox();
			this._dataImporterStep3 = new System.Windows.Forms.Panel();
			this._dataImporterStep3Description2 = new System.Windows.Forms.Label();
			this._sampleDataGrid = new System.Windows.Forms.DataGrid();
			this._dataImporterProgressBar = new System.Windows.Forms.ProgressBar();
			this._startImportButton = new System.Windows.Forms.Button();
			this._groupBox = new System.Windows.Forms.GroupBox();
			this._dataImporterDateFormatComboBox = new System.Windows.Forms.ComboBox();
			this._dataImporterDateTextBox = new System.Windows.Forms.TextBox();
			this._dataImporterStep3Description = new System.Windows.Forms.Label();
			this._dataImporterStep1.SuspendLayout();
			this._dataImporterStep2.SuspendLayout();
			this._dataImporterStep2groupBox.SuspendLayout();
			this._dataImporterStep3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._sampleDataGrid)).BeginInit();
			this._groupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// _dataImporterStep1
			// 
			this._dataImporterStep1.Controls.Add(this._dataImporterStep1Description);
			this._dataImporterStep1.Controls.Add(this._dataImporterSkip1stLineSelect);
			this._dataImporterStep1.Controls.Add(this._dataImporterDataLineDisplayTextBox);
			this._dataImporterStep1.Controls.Add(this._dateImporterDataLineDisplayLebel);
			this._dataImporterStep1.Controls.Add(this._dataImporterFilePathBrowseButton);
			this._dataImporterStep1.Controls.Add(this._dataImporterFilePathLabel);
			this._dataImporterStep1.Controls.Add(this._dataImporterFilePathTextBox);
			this._dataImporterStep1.Location = new System.Drawing.Point(8, 8);
			this._dataImporterStep1.Name = "_dataImporterStep1";
			this._dataImporterStep1.Size = new System.Drawing.Size(528, 304);
			this._dataImporterStep1.TabIndex = 0;
			this._dataImporterStep1.Visible = false;
			// 
			// _dataImporterStep1Description
			// 
			this._dataImporterStep1Description.Location = new System.Drawing.Point(16, 128);
			this._dataImporterStep1Description.Name = "_dataImporterStep1Description";
			this._dataImporterStep1Description.Size = new System.Drawing.Size(504, 80);
			this._dataImporterStep1Description.TabIndex = 6;
			this._dataImporterStep1Description.Text = "The Data Line display should show the first line of the data to be imported. So" +
    "me Data Providers place File Headers on the first line in the Data File. This \'" +
    "Header\' line of data MUST be removed for the Data Importation to be successful. " +
    "Select the \'Skip 1st Line\' box to remove this \'Header\' line.";
			// 
			// _dataImporterSkip1stLineSelect
			// 
			this._dataImporterSkip1stLineSelect.Enabled = false;
			this._dataImporterSkip1stLineSelect.Location = new System.Drawing.Point(424, 80);
			this._dataImporterSkip1stLineSelect.Name = "_dataImporterSkip1stLineSelect";
			this._dataImporterSkip1stLineSelect.Size = new System.Drawing.Size(88, 24);
			this._dataImporterSkip1stLineSelect.TabIndex = 5;
			this._dataImporterSkip1stLineSelect.Text = "Skip 1st Line";
			this._dataImporterSkip1stLineSelect.CheckedChanged += new System.EventHandler(this._dataImporterSkip1stLineSelect_CheckedChanged);
			// 
			// _dataImporterDataLineDisplayTextBox
			// 
			this._dataImporterDataLineDisplayTextBox.Enabled = false;
			this._dataImporterDataLineDisplayTextBox.Location = new System.Drawing.Point(16, 80);
			this._dataImporterDataLineDisplayTextBox.Name = "_dataImporterDataLineDisplayTextBox";
			this._dataImporterDataLineDisplayTextBox.ReadOnly = true;
			this._dataImporterDataLineDisplayTextBox.Size = new System.Drawing.Size(400, 20);
			this._dataImporterDataLineDisplayTextBox.TabIndex = 4;
			this._dataImporterDataLineDisplayTextBox.Text = "";
			// 
			// _dateImporterDataLineDisplayLebel
			// 
			this._dateImporterDataLineDisplayLebel.Location = new System.Drawing.Point(16, 64);
			this._dateImporterDataLineDisplayLebel.Name = "_dateImporterDataLineDisplayLebel";
			this._dateImporterDataLineDisplayLebel.Size = new System.Drawing.Size(240, 16);
			this._dateImporterDataLineDisplayLebel.TabIndex = 3;
			this._dateImporterDataLineDisplayLebel.Text = "Data Line Display";
			// 
			// _dataImporterFilePathBrowseButton
			// 
			this._dataImporterFilePathBrowseButton.Location = new System.Drawing.Point(488, 32);
			this._dataImporterFilePathBrowseButton.Name = "_dataImporterFilePathBrowseButton";
			this._dataImporterFilePathBrowseButton.Size = new System.Drawing.Size(24, 24);
			this._dataImporterFilePathBrowseButton.TabIndex = 2;
			this._dataImporterFilePathBrowseButton.Text = "...";
			this._dataImporterFilePathBrowseButton.Click += new System.EventHandler(this._dataImporterFilePathBrowseButton_Click);
			// 
			// _dataImporterFilePathLabel
			// 
			this._dataImporterFilePathLabel.Location = new System.Drawing.Point(16, 16);
			this._dataImporterFilePathLabel.Name = "_dataImporterFilePathLabel";
			this._dataImporterFilePathLabel.Size = new System.Drawing.Size(240, 16);
			this._dataImporterFilePathLabel.TabIndex = 1;
			this._dataImporterFilePathLabel.Text = "Select the file that you wish to import...";
			// 
			// _dataImporterFilePathTextBox
			// 
			this._dataImporterFilePathTextBox.Enabled = false;
			this._dataImporterFilePathTextBox.Location = new System.Drawing.Point(16, 32);
			this._dataImporterFilePathTextBox.Name = "_dataImporterFilePathTextBox";
			this._dataImporterFilePathTextBox.ReadOnly = true;
			this._dataImporterFilePathTextBox.Size = new System.Drawing.Size(464, 20);
			this._dataImporterFilePathTextBox.TabIndex = 0;
			this._dataImporterFilePathTextBox.Text = "";
			this._dataImporterFilePathTextBox.TextChanged += new System.EventHandler(this._dataImporterFilePathTextBox_TextChanged);
			// 
			// _dataImporterStep2
			// 
			this._dataImporterStep2.Controls.Add(this._splitedSelecedLineTextBox);
			this._dataImporterStep2.Controls.Add(this._dataImporterStep2groupBox);
			this._dataImporterStep2.Controls.Add(this._dataImporterMoveDownButton);
			this._dataImporterStep2.Controls.Add(this._dataImporterMoveUpButton);
			this._dataImporterStep2.Controls.Add(this._dataImporterStep2Description);
			this._dataImporterStep2.Controls.Add(this._dataImporterRemoveButton);
			this._dataImporterStep2.Controls.Add(this._dataImporterSelectButton);
			this._dataImporterStep2.Controls.Add(this._dataImporterSelectedList);
			this._dataImporterStep2.Controls.Add(this._dataImporterAvailableList);
			this._dataImporterStep2.Location = new System.Drawing.Point(8, 8);
			this._dataImporterStep2.Name = "_dataImporterStep2";
			this._dataImporterStep2.Size = new System.Drawing.Size(528, 304);
			this._dataImporterStep2.TabIndex = 1;
			this._dataImporterStep2.Visible = false;
			// 
			// _splitedSelecedLineTextBox
			// 
			this._splitedSelecedLineTextBox.Location = new System.Drawing.Point(16, 72);
			this._splitedSelecedLineTextBox.Name = "_splitedSelecedLineTextBox";
			this._splitedSelecedLineTextBox.ReadOnly = true;
			this._splitedSelecedLineTextBox.Size = new System.Drawing.Size(496, 20);
			this._splitedSelecedLineTextBox.TabIndex = 8;
			this._splitedSelecedLineTextBox.Text = "";
			this._splitedSelecedLineTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// _dataImporterStep2groupBox
			// 
			this._dataImporterStep2groupBox.Controls.Add(this._otherSeparatorTextBox);
			this._dataImporterStep2groupBox.Controls.Add(this._otherButton);
			this._dataImporterStep2groupBox.Controls.Add(this._spaceButton);
			this._dataImporterStep2groupBox.Controls.Add(this._commaButton);
			this._dataImporterStep2groupBox.Controls.Add(this._semiColonButton);
			this._dataImporterStep2groupBox.Controls.Add(this._tabButton);
			this._dataImporterStep2groupBox.Location = new System.Drawing.Point(16, 8);
			this._dataImporterStep2groupBox.Name = "_dataImporterStep2groupBox";
			this._dataImporterStep2groupBox.Size = new System.Drawing.Size(496, 56);
			this._dataImporterStep2groupBox.TabIndex = 7;
			this._dataImporterStep2groupBox.TabStop = false;
			this._dataImporterStep2groupBox.Text = "Choose the delimiter that separates your fields :";
			// 
			// _otherSeparatorTextBox
			// 
			this._otherSeparatorTextBox.Enabled = false;
			this._otherSeparatorTextBox.Location = new System.Drawing.Point(416, 24);
			this._otherSeparatorTextBox.MaxLength = 1;
			this._otherSeparatorTextBox.Name = "_otherSeparatorTextBox";
			this._otherSeparatorTextBox.Size = new System.Drawing.Size(24, 20);
			this._otherSeparatorTextBox.TabIndex = 5;
			this._otherSeparatorTextBox.Text = "";
			this._otherSeparatorTextBox.TextChanged += new System.EventHandler(this._otherSeparatorTextBox_TextChanged);
			// 
			// _otherButton
			// 
			this._otherButton.Location = new System.Drawing.Point(360, 24);
			this._otherButton.Name = "_otherButton";
			this._otherButton.Size = new System.Drawing.Size(64, 24);
			this._otherButton.TabIndex = 4;
			this._otherButton.Text = "Other :";
			this._otherButton.CheckedChanged += new System.EventHandler(this._otherButton_CheckedChanged);
			// 
			// _spaceButton
			// 
			this._spaceButton.Location = new System.Drawing.Point(280, 24);
			this._spaceButton.Name = "_spaceButton";
			this._spaceButton.Size = new System.Drawing.Size(56, 24);
			this._spaceButton.TabIndex = 3;
			this._spaceButton.Text = "Space";
			this._spaceButton.CheckedChanged += new System.EventHandler(this._spaceButton_CheckedChanged);
			// 
			// _commaButton
			// 
			this._commaButton.Location = new System.Drawing.Point(200, 24);
			this._commaButton.Name = "_commaButton";
			this._commaButton.Size = new System.Drawing.Size(64, 24);
			this._commaButton.TabIndex = 1;
			this._commaButton.Text = "Comma";
			this._commaButton.CheckedChanged += new System.EventHandler(this._commaButton_CheckedChanged);
			// 
			// _semiColonButton
			// 
			this._semiColonButton.Location = new System.Drawing.Point(104, 24);
			this._semiColonButton.Name = "_semiColonButton";
			this._semiColonButton.Size = new System.Drawing.Size(80, 24);
			this._semiColonButton.TabIndex = 1;
			this._semiColonButton.Text = "Semicolon";
			this._semiColonButton.CheckedChanged += new System.EventHandler(this._semiColonButton_CheckedChanged);
			// 
			// _tabButton
			// 
			this._tabButton.Location = new System.Drawing.Point(32, 24);
			this._tabButton.Name = "_tabButton";
			this._tabButton.Size = new System.Drawing.Size(48, 24);
			this._tabButton.TabIndex = 0;
			this._tabButton.Text = "Tab";
			this._tabButton.CheckedChanged += new System.EventHandler(this._tabButton_CheckedChanged);
			// 
			// _dataImporterMoveDownButton
			// 
			this._dataImporterMoveDownButton.Location = new System.Drawing.Point(392, 232);
			this._dataImporterMoveDownButton.Name = "_dataImporterMoveDownButton";
			this._dataImporterMoveDownButton.Size = new System.Drawing.Size(96, 24);
			this._dataImporterMoveDownButton.TabIndex = 6;
			this._dataImporterMoveDownButton.Text = "Move Down";
			this._dataImporterMoveDownButton.Click += new System.EventHandler(this._dataImporterMoveDownButton_Click);
			// 
			// _dataImporterMoveUpButton
			// 
			this._dataImporterMoveUpButton.Location = new System.Drawing.Point(392, 200);
			this._dataImporterMoveUpButton.Name = "_dataImporterMoveUpButton";
			this._dataImporterMoveUpButton.Size = new System.Drawing.Size(96, 24);
			this._dataImporterMoveUpButton.TabIndex = 5;
			this._dataImporterMoveUpButton.Text = "Move Up";
			this._dataImporterMoveUpButton.Click += new System.EventHandler(this._dataImporterMoveUpButton_Click);
			// 
			// _dataImporterStep2Description
			// 
			this._dataImporterStep2Description.Location = new System.Drawing.Point(16, 128);
			this._dataImporterStep2Description.Name = "_dataImporterStep2Description";
			this._dataImporterStep2Description.Size = new System.Drawing.Size(520, 40);
			this._dataImporterStep2Description.TabIndex = 4;
			this._dataImporterStep2Description.Text = "Use the Following Data Picker to outline the Line of Data to import. Minimum Dat" +
    "a Requirements are :  Date, Open, High, Low and Close. Optional Data Fields are" +
    " Volume and Open interest.";
			// 
			// _dataImporterRemoveButton
			// 
			this._dataImporterRemoveButton.Location = new System.Drawing.Point(152, 232);
			this._dataImporterRemoveButton.Name = "_dataImporterRemoveButton";
			this._dataImporterRemoveButton.Size = new System.Drawing.Size(96, 24);
			this._dataImporterRemoveButton.TabIndex = 3;
			this._dataImporterRemoveButton.Text = "<< Remove";
			this._dataImporterRemoveButton.Click += new System.EventHandler(this._dataImporterRemoveButton_Click);
			// 
			// _dataImporterSelectButton
			// 
			this._dataImporterSelectButton.Location = new System.Drawing.Point(152, 200);
			this._dataImporterSelectButton.Name = "_dataImporterSelectButton";
			this._dataImporterSelectButton.Size = new System.Drawing.Size(96, 24);
			this._dataImporterSelectButton.TabIndex = 2;
			this._dataImporterSelectButton.Text = "Select >>";
			this._dataImporterSelectButton.Click += new System.EventHandler(this._dataImporterSelectButton_Click);
			// 
			// _dataImporterSelectedList
			// 
			this._dataImporterSelectedList.Location = new System.Drawing.Point(256, 168);
			this._dataImporterSelectedList.Name = "_dataImporterSelectedList";
			this._dataImporterSelectedList.Size = new System.Drawing.Size(128, 121);
			this._dataImporterSelectedList.TabIndex = 1;
			this._dataImporterSelectedList.SelectedIndexChanged += new System.EventHandler(this._dataImporterSelectedList_SelectedIndexChanged);
			// 
			// _dataImporterAvailableList
			// 
			this._dataImporterAvailableList.Location = new System.Drawing.Point(24, 168);
			this._dataImporterAvailableList.MultiColumn = true;
			this._dataImporterAvailableList.Name = "_dataImporterAvailableList";
			this._dataImporterAvailableList.Size = new System.Drawing.Size(120, 121);
			this._dataImporterAvailableList.Sorted = true;
			this._dataImporterAvailableList.TabIndex = 0;
			this._dataImporterAvailableList.SelectedIndexChanged += new System.EventHandler(this._dataImporterAvailableList_SelectedIndexChanged);
			// 
			// _dataImporterCancelButton
			// 
			this._dataImporterCancelButton.Location = new System.Drawing.Point(232, 336);
			this._dataImporterCancelButton.Name = "_dataImporterCancelButton";
			this._dataImporterCancelButton.Size = new System.Drawing.Size(96, 24);
			this._dataImporterCancelButton.TabIndex = 3;
			this._dataImporterCancelButton.Text = "Cancel";
			this._dataImporterCancelButton.Click += new System.EventHandler(this._dataImporterCancelButton_Click);
			// 
			// _dataImporterBackButton
			// 
			this._dataImporterBackButton.Location = new System.Drawing.Point(336, 336);
			this._dataImporterBackButton.Name = "_dataImporterBackButton";
			this._dataImporterBackButton.Size = new System.Drawing.Size(96, 24);
			this._dataImporterBackButton.TabIndex = 4;
			this._dataImporterBackButton.Text = "<< Back";
			this._dataImporterBackButton.Click += new System.EventHandler(this._dataImporterBackButton_Click);
			// 
			// _dataImporterNextButton
			// 
			this._dataImporterNextButton.Location = new System.Drawing.Point(440, 336);
			this._dataImporterNextButton.Name = "_dataImporterNextButton";
			this._dataImporterNextButton.Size = new System.Drawing.Size(96, 24);
			this._dataImporterNextButton.TabIndex = 5;
			this._dataImporterNextButton.Text = "Next >>";
			this._dataImporterNextButton.Click += new System.EventHandler(this._dataImporterNextButton_Click);
			// 
			// _hzLine1
			// 
			this._hzLine1.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this._hzLine1.Location = new System.Drawing.Point(-8, 320);
			this._hzLine1.Name = "_hzLine1";
			this._hzLine1.Size = new System.Drawing.Size(552, 2);
			this._hzLine1.TabIndex = 6;
			this._hzLine1.TabStop = false;
			// 
			// _dataImporterStep3
			// 
			this._dataImporterStep3.Controls.Add(this._dataImporterStep3Description2);
			this._dataImporterStep3.Controls.Add(this._sampleDataGrid);
			this._dataImporterStep3.Controls.Add(this._dataImporterProgressBar);
			this._dataImporterStep3.Controls.Add(this._startImportButton);
			this._dataImporterStep3.Controls.Add(this._groupBox);
			this._dataImporterStep3.Location = new System.Drawing.Point(8, 8);
			this._dataImporterStep3.Name = "_dataImporterStep3";
			this._dataImporterStep3.Size = new System.Drawing.Size(528, 304);
			this._dataImporterStep3.TabIndex = 7;
			this._dataImporterStep3.Visible = false;
			// 
			// _dataImporterStep3Description2
			// 
			this._dataImporterStep3Description2.Location = new System.Drawing.Point(8, 232);
			this._dataImporterStep3Description2.Name = "_dataImporterStep3Description2";
			this._dataImporterStep3Description2.Size = new System.Drawing.Size(512, 32);
			this._dataImporterStep3Description2.TabIndex = 5;
			this._dataImporterStep3Description2.Text = "If the Data appearing in the above grid appears to be correct then start import t" +
    "he data. \"Start Import\" button will not be enabled if the date format that you " +
    " have selected is incorrect.";
			// 
			// _sampleDataGrid
			// 
			this._sampleDataGrid.DataMember = "";
			this._sampleDataGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this._sampleDataGrid.Location = new System.Drawing.Point(8, 88);
			this._sampleDataGrid.Name = "_sampleDataGrid";
			this._sampleDataGrid.Size = new System.Drawing.Size(512, 136);
			this._sampleDataGrid.TabIndex = 4;
			// 
			// _dataImporterProgressBar
			// 
			this._dataImporterProgressBar.Location = new System.Drawing.Point(112, 272);
			this._dataImporterProgressBar.Name = "_dataImporterProgressBar";
			this._dataImporterProgressBar.Size = new System.Drawing.Size(400, 24);
			this._dataImporterProgressBar.TabIndex = 3;
			// 
			// _startImportButton
			// 
			this._startImportButton.Location = new System.Drawing.Point(8, 272);
			this._startImportButton.Name = "_startImportButton";
			this._startImportButton.Size = new System.Drawing.Size(96, 24);
			this._startImportButton.TabIndex = 2;
			this._startImportButton.Text = "Start Import";
			this._startImportButton.Click += new System.EventHandler(this._startImportButton_Click);
			// 
			// _groupBox
			// 
			this._groupBox.Controls.Add(this._dataImporterDateFormatComboBox);
			this._groupBox.Controls.Add(this._dataImporterDateTextBox);
			this._groupBox.Controls.Add(this._dataImporterStep3Description);
			this._groupBox.Location = new System.Drawing.Point(8, 8);
			this._groupBox.Name = "_groupBox";
			this._groupBox.Size = new System.Drawing.Size(512, 72);
			this._groupBox.TabIndex = 0;
			this._groupBox.TabStop = false;
			// 
			// _dataImporterDateFormatComboBox
			// 
			this._dataImporterDateFormatComboBox.Location = new System.Drawing.Point(392, 40);
			this._dataImporterDateFormatComboBox.Name = "_dataImporterDateFormatComboBox";
			this._dataImporterDateFormatComboBox.Size = new System.Drawing.Size(112, 21);
			this._dataImporterDateFormatComboBox.TabIndex = 2;
			this._dataImporterDateFormatComboBox.TextChanged += new System.EventHandler(this._dataImporterDateFormatComboBox_TextChanged);
			// 
			// _dataImporterDateTextBox
			// 
			this._dataImporterDateTextBox.Location = new System.Drawing.Point(392, 16);
			this._dataImporterDateTextBox.Name = "_dataImporterDateTextBox";
			this._dataImporterDateTextBox.ReadOnly = true;
			this._dataImporterDateTextBox.Size = new System.Drawing.Size(112, 20);
			this._dataImporterDateTextBox.TabIndex = 1;
			this._dataImporterDateTextBox.Text = "";
			// 
			// _dataImporterStep3Description
			// 
			this._dataImporterStep3Description.Location = new System.Drawing.Point(8, 16);
			this._dataImporterStep3Description.Name = "_dataImporterStep3Description";
			this._dataImporterStep3Description.Size = new System.Drawing.Size(376, 40);
			this._dataImporterStep3Description.TabIndex = 0;
			this._dataImporterStep3Description.Text = "Please select the Date format that corresponds to the Data which you are importin" +
    "g. The application will convert this Date Format to match the default format f" +
    "or your system.";
			// 
			// EODDataImporter
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(546, 367);
			this.Controls.Add(this._hzLine1);
			this.Controls.Add(this._dataImporterNextButton);
			this.Controls.Add(this._dataImporterBackButton);
			this.Controls.Add(this._dataImporterCancelButton);
			this.Controls.Add(this._dataImporterStep3);
			this.Controls.Add(this._dataImporterStep2);
			this.Controls.Add(this._dataImporterStep1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "EODDataImporter";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "BelbeNix EOD Importer";
			this.Load += new System.EventHandler(this.EODDataImporter_Load);
			this._dataImporterStep1.ResumeLayout(false);
			this._dataImporterStep2.ResumeLayout(false);
			this._dataImporterStep2groupBox.ResumeLayout(false);
			this._dataImporterStep3.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this._sampleDataGrid)).EndInit();
			this._groupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		#endregion

		#region Event Handlers
		/// <summary>
		/// All panels start hidden, so only the startup panel is shown here.
		/// </summary>
		private void EODDataImporter_Load(object sender, System.EventArgs e)
		{
			Panel displayingPanel = (Panel)_indexToPanel[_selectedPanel];
			if (displayingPanel != null)
				displayingPanel.Visible = true;
			_DisplayButtonState();
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Next needs a chosen file and is off on the last step. On step 3, _selectedPanel equals
		/// the panel count 3, so Next is disabled; on step 1 Back is disabled.
		/// </summary>
		private void _DisplayButtonState()
		{
			_dataImporterNextButton.Enabled = !_dataImporterFilePathTextBox.Text.Trim().Equals(string.Empty);
			_dataImporterBackButton.Enabled = true;
			if (_selectedPanel.Equals(_indexToPanel.Count))
				_dataImporterNextButton.Enabled = false;
			if (_selectedPanel.Equals(STARTUP_PANEL_INDEX))
				_dataImporterBackButton.Enabled = false;
		}

		/// <summary>
		/// For "ABC,1,2 3" comma wins over space because it is checked first. With no known
		/// separator found, _separator stays empty and Other is checked. Setting Checked raises the
		/// radio handlers, which set _separator again and refresh the preview.
		/// </summary>
		private void _UpdateSeparatorSelect()
		{
			_separator = string.Empty;
			string retrivedFirstDataLine = _selectedLine.Trim();
			foreach (string detectableSeparator in _detectableSeparators)
			{
				if (retrivedFirstDataLine.IndexOf(detectableSeparator) >= 0)
				{
					_separator = detectableSeparator;
					break;
				}
			}
			switch (_separator)
			{
				case (SEMICOLON_SEPARATOR):
					_semiColonButton.Checked = true;
					break;
				case (COMMA_SEPARATOR):
					_commaButton.Checked = true;
					break;
				case (TAB_SEPARATOR):
					_tabButton.Checked = true;
					break;
				case (SPACE_SEPARATOR):
					_spaceButton.Checked = true;
					break;
				default:
					_otherButton.Checked = true;
					break;
			}
		}
		
		/// <summary>
		/// The Date column is found by its position in the selected list and taken from the split
		/// sample line; an exception such as too few columns is caught and the box keeps its
		/// previous text.
		/// </summary>
		private void _UpdateDateTextBox()
		{
			int dateIndex = _dataImporterSelectedList.Items.IndexOf("Date");
			try
			{
				string[] splitedSelectLine = _selectedLine.Trim().Split(_separator.ToCharArray());
				_dataImporterDateTextBox.Text = splitedSelectLine[dateIndex];
			}
			catch {}
		}

		/// <summary>
		/// Remove is allowed only for optional fields and &lt;Skip&gt;, Move Up for any item but
		/// the first, and Move Down for any item but the last.
		/// </summary>
		private void _UpdateStep2ButtonState()
		{
			try
			{
				_dataImporterSelectButton.Enabled = (_dataImporterAvailableList.SelectedIndex >= 0) ? true : false;
				string field = (string)_dataImporterSelectedList.Items[_dataImporterSelectedList.SelectedIndex];
				_dataImporterRemoveButton.Enabled = (_dataImporterSelectedList.SelectedIndex >= 0) &&
					((_optionalDataFields.IndexOf(field) >= 0) || field.Equals(SKIPDATAFIELD_STRING)) ? true : false;
				_dataImporterMoveUpButton.Enabled = (_dataImporterSelectedList.SelectedIndex > 0) ? true : false;
				_dataImporterMoveDownButton.Enabled = (_dataImporterSelectedList.SelectedIndex >= 0) &&
					((_dataImporterSelectedList.SelectedIndex != _dataImporterSelectedList.Items.Count - 1)) ? true : false;
			}
			catch
			{}
		}

		/// <summary>
		/// For example, "ABC,1,2,3,4,5,6" split on comma gives 7 values, matching the 7 default
		/// fields, so the preview is shown and Next is enabled; any other count shows the warning
		/// and disables Next.
		/// </summary>
		private void _UpdateSelectedDataLineTextBox()
		{
			string[] splited = _selectedLine.Trim().Split(_separator.ToCharArray());
			if (splited.Length != _dataImporterSelectedList.Items.Count)
			{
				_splitedSelecedLineTextBox.Text = "Please check separator or selected data fields whether it is correct.";
				_dataImporterNextButton.Enabled = false;
			}
			else
			{
				// Join needs a string array, so the split result is used directly.
				_splitedSelecedLineTextBox.Text = string.Join("        ", (string[])splited);
				_dataImporterNextButton.Enabled = true;
			}
		}

		/// <summary>
		/// ParseExact with a null provider uses the current culture; any parse failure disables
		/// Start Import. forcePrompt is true only when the user arrives at step 3.
		/// </summary>
		private void _ValidateDateFormat(bool forcePrompt)
		{
			try 
			{
				string dateText = _dataImporterDateTextBox.Text.Trim();
				string formatText = _dataImporterDateFormatComboBox.Text.Trim();
				DateTime.ParseExact(dateText, formatText, null);
				_startImportButton.Enabled = true;
			}
			catch
			{
				_startImportButton.Enabled = false;
				if (forcePrompt)
				{
					MessageBox.Show("Date format is invalid. Please select a correct format.", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					_dataImporterDateFormatComboBox.DroppedDown = true;
				}
			}

		}

		/// <summary>
		/// Builds a text column for each selected field, named after the field, and a row for each
		/// line after the optional header. Exceptions are caught, so the grid shows the rows added
		/// before any failure. For example, a line with more values than columns makes Rows.Add
		/// throw.
		/// </summary>
		private void _PopulateSampleData()
		{
			_sampleDataGrid.BeginInit();

			DataSet ds = new DataSet();
			ds.Tables.Add("Sample");
			foreach (string column in _dataImporterSelectedList.Items)
				ds.Tables["Sample"].Columns.Add(column);

			string importDataFilePath = _dataImporterFilePathTextBox.Text.Trim();
			bool skipfirstHeader = _dataImporterSkip1stLineSelect.Checked;
			string separator = _separator;
			string dateFormatString = _dataImporterDateFormatComboBox.Text.Trim();
			StreamReader sr = null;
			try
			{
				ArrayList sampleDataSet = new ArrayList();
				FileInfo fileInfo = new FileInfo(importDataFilePath);
				sr = fileInfo.OpenText();
				string retrivedLine = sr.ReadLine();
//				Read first line
				if (retrivedLine == null)
					throw new Exception(FILEISEMPTY_ERROR);
				if (skipfirstHeader)
				{
					retrivedLine = sr.ReadLine();
					if (retrivedLine == null)
						throw new Exception(CANNOTSKIPHEADER_ERROR);
				}

				while (retrivedLine != null)
				{
					string[] splited = retrivedLine.Trim().Split(separator.ToCharArray());
					ds.Tables["Sample"].Rows.Add(splited);
					retrivedLine = sr.ReadLine();
				}
			}
			catch
			{
			}
			finally
			{
				if (sr != null) sr.Close();
			}

			// Bound after filling so the grid shows the finished table.
			_sampleDataGrid.DataSource = ds;
			_sampleDataGrid.DataMember = "Sample";
			_sampleDataGrid.CaptionVisible = false;
			_sampleDataGrid.RowHeadersVisible = false;

			_sampleDataGrid.ReadOnly = true;
			_sampleDataGrid.AllowSorting = false;

			_sampleDataGrid.EndInit();
		}

		/// <summary>
		/// The choices are copied before the thread starts, and Start Import and the format box
		/// stay disabled until _EnableImportControls runs. IsBackground keeps the thread from
		/// holding the process open.
		/// </summary>
		private void _startImportButton_Click(object sender, System.EventArgs e)
		{
			Thread importerThread = new Thread(new ThreadStart(_ImporterThread));
			importerThread.IsBackground = true;
			_startImportButton.Enabled = false;
			_dataImporterDateFormatComboBox.Enabled = false;
			_importFilePath = _dataImporterFilePathTextBox.Text.Trim();
			_importSkipHeader = _dataImporterSkip1stLineSelect.Checked;
			_importSeparator = _separator;
			_importDateFormat = _dataImporterDateFormatComboBox.Text.Trim();
			_importFields = new ArrayList(_dataImporterSelectedList.Items);
			importerThread.Start();
		}

		/// <summary>
		/// Runs on a worker thread using the file path, checkbox, date format and selected-field
		/// list captured on Start Import, and updates progress bar and buttons on the UI thread. Each line is
		/// split with the separator, and fields are looked up by their position in the selected
		/// list. A line that fails to parse rolls back the whole transaction, so either every line
		/// is imported or none is.
		/// </summary>
		private void _ImporterThread()
		{
			// Set only after commit; it decides both the success message and closing the form.
			bool completed = false;
			
			string importDataFilePath = _importFilePath;
			bool skipfirstHeader = _importSkipHeader;
			string separator = _importSeparator;
			string dateFormatString = _importDateFormat;
			StreamReader sr = null;
			try
			{
				// The whole file is read first so the line count is known before any row is
				// written.
				IList preparedImportDataLines = new ArrayList();
				FileInfo fileInfo = new FileInfo(importDataFilePath);
				sr = fileInfo.OpenText();
				string retrivedLine = sr.ReadLine();
				//				Read first line
				if (retrivedLine == null)
					throw new Exception(FILEISEMPTY_ERROR);
				if (skipfirstHeader)
				{
					retrivedLine = sr.ReadLine();
					if (retrivedLine == null)
						throw new Exception(CANNOTSKIPHEADER_ERROR);
				}
				
				while (retrivedLine != null)
				{
					preparedImportDataLines.Add(retrivedLine);
					retrivedLine = sr.ReadLine();
				}
				// Invoke waits for the delegate to finish, so the bar is sized before the first
				// PerformStep.
				_importLineCount = preparedImportDataLines.Count;
				_RunOnUiThread(new MethodInvoker(_PrepareProgressBar));

				IDbTransaction transaction = null;
				// Statements pass through this buffer: Execute for each line, Flush before commit,
				// Clear on failure.
				Data.SqlCommandBuffer cmds = null;
				try
				{
					conn.Open();
					transaction = conn.BeginTransaction();
					cmds = new Data.SqlCommandBuffer(conn);
					
					IDbCommand cmd;
					cmd = conn.CreateCommand();
					// One command is reused for every line with new parameter values. Deleting
					// before the insert replaces any row with the same Symbol and Date, so
					// importing a line twice leaves one row.
					cmd.CommandText = "DELETE FROM Hist_Daily WHERE [Date]=@date AND [Symbol]=@symbol; INSERT INTO Hist_Daily ([Symbol],[Date],[Open],[High],[Low],[Close],[Volume],[Value],[Trades]) VALUES (@symbol,@date,@open,@high,@low,@close,@volume,@value,@trades); ";
					cmd.Transaction = transaction;
					AddParam(cmd, "@symbol", DbType.String);
					AddParam(cmd, "@date", DbType.DateTime);
					AddParam(cmd, "@open", DbType.Decimal);
					AddParam(cmd, "@high", DbType.Decimal);
					AddParam(cmd, "@low", DbType.Decimal);
					AddParam(cmd, "@close", DbType.Decimal);
					AddParam(cmd, "@volume", DbType.Decimal);
					AddParam(cmd, "@value", DbType.Decimal);
					AddParam(cmd, "@trades", DbType.Decimal);

					IDictionary exists = new Hashtable();

					foreach (string importDataLine in preparedImportDataLines)
					{
						// Split the same way as the preview, so column positions match the order
						// in the selected-field snapshot.
						string[] splitedDataLine = importDataLine.Trim().Split(separator.ToCharArray());
						// Each field's column comes from its position in _importFields. A missing
						// column or a failed parse is rethrown with a message naming the field,
						// which reaches the rollback handler. decimal.Parse uses the current
						// culture.
						try
						{
							((IDataParameter)cmd.Parameters["@symbol"]).Value = splitedDataLine[_importFields.IndexOf("Symbol")];
						}
						catch {throw new Exception("Invalid Symbol!");}
						try
						{
							((IDataParameter)cmd.Parameters["@date"]).Value = DateTime.ParseExact(splitedDataLine[_importFields.IndexOf("Date")],
								dateFormatString, null);
						}
						catch {throw new Exception("Invalid Date!");}
						try
						{
							((IDataParameter)cmd.Parameters["@open"]).Value = decimal.Parse(splitedDataLine[_importFields.IndexOf("Open")]);
						}
						catch {throw new Exception("Invalid Open Price!");}
						try
						{
							((IDataParameter)cmd.Parameters["@high"]).Value = decimal.Parse(splitedDataLine[_importFields.IndexOf("High")]);
						}
						catch {throw new Exception("Invalid High Price!");}
						try
						{
							((IDataParameter)cmd.Parameters["@low"]).Value = decimal.Parse(splitedDataLine[_importFields.IndexOf("Low")]);
						}
						catch {throw new Exception("Invalid Low Price!");}
						try
						{
							((IDataParameter)cmd.Parameters["@close"]).Value = decimal.Parse(splitedDataLine[_importFields.IndexOf("Close")]);
						}
						catch {throw new Exception("Invalid Close Price!");}
						try
						{
							// Volume may be removed from the field list; then 0 is written.
							int volumeIndex = _importFields.IndexOf("Volume");
							((IDataParameter)cmd.Parameters["@volume"]).Value = (volumeIndex < 0) ? 0m : decimal.Parse(splitedDataLine[volumeIndex]);
						}
						catch {throw new Exception("Invalid Volume!");}
						((IDataParameter)cmd.Parameters["@value"]).Value = 0;
						((IDataParameter)cmd.Parameters["@trades"]).Value = 0;
						// Value and Trades are written as 0 for every line. The progress bar moves
						// one step per line.
						cmds.Execute(cmd);
						_RunOnUiThread(new MethodInvoker(_dataImporterProgressBar.PerformStep));
					}
					// Flushed before Commit so all buffered statements run inside the transaction.
					cmds.Flush();
					transaction.Commit();
					completed = true;
				}
				catch (Exception exc)
				{
					// Any failure clears pending statements and rolls back, so no line from this
					// run is kept.
					if (cmds != null) cmds.Clear();
					if (transaction != null) transaction.Rollback();
					MessageBox.Show("A problem occured while importing data:\r\n" + exc.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
				finally
				{
					// Closed after both commit and rollback.
					conn.Close();
				}
				if (completed) 
					MessageBox.Show("Import completed.", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			catch {}
			finally
			{
				// Errors from reading the file, such as an empty file, end the run before the
				// database step; this finally block still closes the reader and re-enables the
				// controls.
				if (sr != null) sr.Close();
				_RunOnUiThread(new MethodInvoker(_EnableImportControls));
			}
			// The form closes only after a committed import.
			if (completed)
				_RunOnUiThread(new MethodInvoker(this.Close));
		}

		/// <summary>
		/// Invoke blocks the worker until the delegate has run on the UI thread; it is skipped once
		/// the form is disposed.
		/// </summary>
		private void _RunOnUiThread(MethodInvoker method)
		{
			if (!this.IsDisposed)
				this.Invoke(method);
		}

		/// <summary>
		/// Maximum equals the line count and Step is 1, so the bar is full when every line has run.
		/// </summary>
		private void _PrepareProgressBar()
		{
			_dataImporterProgressBar.Maximum = _importLineCount;
			_dataImporterProgressBar.Minimum = 0;
			_dataImporterProgressBar.Step = 1;
		}

		private void _EnableImportControls()
		{
			_startImportButton.Enabled = true;
			_dataImporterDateFormatComboBox.Enabled = true;
		}

		/// <summary>
		/// Only name and type are set here; values are assigned for each line.
		/// </summary>
		private void AddParam(IDbCommand cmd, string paramName, DbType type)
		{
			IDataParameter param = cmd.CreateParameter();
			param.DbType = type;
			param.ParameterName = paramName;
			cmd.Parameters.Add(param);
		}

		/// <summary>
		/// Preparation for leaving the current step runs before the switch. Leaving step 1 detects
		/// the separator. Leaving step 2 fills the date box and the grid, which must happen before
		/// step 3 validates that date. From step 2, selectedPanelIndex 3 is not above the count 3,
		/// so _selectedPanel becomes 3.
		/// </summary>
		private void _dataImporterNextButton_Click(object sender, System.EventArgs e)
		{
			int selectedPanelIndex = _selectedPanel + 1;
			if (_selectedPanel.Equals(1))
			{
				_UpdateSeparatorSelect();
				_UpdateStep2ButtonState();
			}
			if (_selectedPanel.Equals(2))
			{
				_UpdateDateTextBox();
				_PopulateSampleData();
			}
			Panel displayingPanel = (Panel)_indexToPanel[_selectedPanel];
			if (displayingPanel != null)
				displayingPanel.Visible = false;
			Panel nextPanel = (Panel)_indexToPanel[selectedPanelIndex];
			if (nextPanel != null)
				nextPanel.Visible = true;
			if(selectedPanelIndex <= _indexToPanel.Count)
				_selectedPanel = selectedPanelIndex;
			if (_selectedPanel.Equals(3))
				_ValidateDateFormat(true);
			_DisplayButtonState();
		}

		/// <summary>
		/// Index 0 has no panel, so the lookup returns null; _selectedPanel is only lowered while
		/// it stays at or above 1.
		/// </summary>
		private void _dataImporterBackButton_Click(object sender, System.EventArgs e)
		{
			int selectedPanelIndex = _selectedPanel - 1;
			Panel displayingPanel = (Panel)_indexToPanel[_selectedPanel];
			if (displayingPanel != null)
				displayingPanel.Visible = false;
			Panel nextPanel = (Panel)_indexToPanel[selectedPanelIndex];
			if (nextPanel != null)
				nextPanel.Visible = true;
			if(selectedPanelIndex >= STARTUP_PANEL_INDEX)
				_selectedPanel = selectedPanelIndex;
			_DisplayButtonState();
		}

		private void _dataImporterCancelButton_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Shows the chosen path and the file's first line and enables the skip checkbox. An empty
		/// file or read error clears the path, which disables Next through the path box's
		/// TextChanged handler.
		/// </summary>
		private void _dataImporterFilePathBrowseButton_Click(object sender, System.EventArgs e)
		{
			FileStream fs = null;
			StreamReader sr = null;
			try
			{
				OpenFileDialog dialog = new OpenFileDialog();
				dialog.ShowReadOnly = true;
				dialog.Filter = "All files(*.*)|*.*";
				dialog.RestoreDirectory = true;
				if (dialog.ShowDialog() == DialogResult.OK)
				{
					_dataImporterFilePathTextBox.Text = dialog.FileName;
					fs = (FileStream)dialog.OpenFile();
					sr = new StreamReader(fs);
					_selectedLine = sr.ReadLine();
					if (_selectedLine == null)
						throw new Exception(FILEISEMPTY_ERROR);
					_dataImporterDataLineDisplayTextBox.Text = _selectedLine;
					_dataImporterFilePathTextBox.Enabled = true;
					_dataImporterDataLineDisplayTextBox.Enabled = true;
					_dataImporterSkip1stLineSelect.Enabled = true;
				}

			}
			catch (Exception exc)
			{
				// Reset configuration to unverified
				_dataImporterFilePathTextBox.Text = string.Empty;					
				_dataImporterDataLineDisplayTextBox.Text = string.Empty;					
				_dataImporterFilePathTextBox.Enabled = false;					
				_dataImporterDataLineDisplayTextBox.Enabled = false;					
				_dataImporterSkip1stLineSelect.Enabled = false;

				MessageBox.Show("Error:\r\n" + exc.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
			finally
			{
				if (sr != null) sr.Close();
				if (fs != null) fs.Close();
			}
		}

		/// <summary>
		/// Rereads the file from the start on each toggle, so _selectedLine becomes the first or
		/// second line as the checkbox says. Any failure resets step 1 as in the browse handler.
		/// </summary>
		private void _dataImporterSkip1stLineSelect_CheckedChanged(object sender, System.EventArgs e)
		{
			FileStream fs = null;
			StreamReader sr = null;
			try
			{
				FileInfo fi = new FileInfo(_dataImporterFilePathTextBox.Text.Trim());
				sr = fi.OpenText();
				string line = sr.ReadLine();
				if (line == null)
					throw new Exception(FILEISEMPTY_ERROR);
				if (_dataImporterSkip1stLineSelect.Checked)
				{
					line = sr.ReadLine();
					if (line == null)
						throw new Exception(CANNOTSKIPHEADER_ERROR);
				}
				_selectedLine = line;
				_dataImporterDataLineDisplayTextBox.Text = _selectedLine;
				_dataImporterFilePathTextBox.Enabled = true;
				_dataImporterDataLineDisplayTextBox.Enabled = true;
				_dataImporterSkip1stLineSelect.Enabled = true;
			}
			catch (Exception exc)
			{
				// Reset configuration to unverified
				_dataImporterFilePathTextBox.Text = string.Empty;
				_dataImporterDataLineDisplayTextBox.Text = string.Empty;
				_dataImporterFilePathTextBox.Enabled = false;
				_dataImporterDataLineDisplayTextBox.Enabled = false;
				_dataImporterSkip1stLineSelect.Enabled = false;

				MessageBox.Show("Error:\r\n" + exc.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
			finally
			{
				if (sr != null) sr.Close();
				if (fs != null) fs.Close();
			}
		}

		/// <summary>
		/// Keeps Next tied to a non-empty path.
		/// </summary>
		private void _dataImporterFilePathTextBox_TextChanged(object sender, System.EventArgs e)
		{
			_dataImporterNextButton.Enabled = !_dataImporterFilePathTextBox.Text.Trim().Equals(string.Empty);
		}
		#endregion

		/// <summary>
		/// The item is inserted at the selected list's current index. With Open selected at index
		/// 2, the new item takes index 2 and Open moves to 3. The available selection moves back
		/// one item, or to 0. The preview then checks the column count again.
		/// </summary>
		private void _dataImporterSelectButton_Click(object sender, System.EventArgs e)
		{
			int selectedIndex = _dataImporterAvailableList.SelectedIndex;
			string stringToBeInsert = (string)_dataImporterAvailableList.Items[selectedIndex--];
			_dataImporterSelectedList.Items.Insert(_dataImporterSelectedList.SelectedIndex, stringToBeInsert);
			if (!stringToBeInsert.Equals(SKIPDATAFIELD_STRING)) _dataImporterAvailableList.Items.Remove(stringToBeInsert);
			_dataImporterAvailableList.SelectedIndex = (selectedIndex < 0) ? 0 : selectedIndex;
			_UpdateStep2ButtonState();
			_UpdateSelectedDataLineTextBox();
		}

		/// <summary>
		/// An optional field goes back to the sorted available list; &lt;Skip&gt; is dropped.
		/// Selection moves to the previous item, or 0.
		/// </summary>
		private void _dataImporterRemoveButton_Click(object sender, System.EventArgs e)
		{
			int selectedIndex = _dataImporterSelectedList.SelectedIndex;
			string stringToBeRemove = (string)_dataImporterSelectedList.Items[selectedIndex--];
			if (!stringToBeRemove.Equals(SKIPDATAFIELD_STRING)) _dataImporterAvailableList.Items.Add(stringToBeRemove);
			_dataImporterSelectedList.Items.Remove(stringToBeRemove);
			_dataImporterSelectedList.SelectedIndex = (selectedIndex < 0) ? 0 : selectedIndex;
			_UpdateStep2ButtonState();
			_UpdateSelectedDataLineTextBox();
		}

		/// <summary>
		/// Item at index i is removed and inserted at i-1. For example, index 3 moves to 2 and
		/// stays selected.
		/// </summary>
		private void _dataImporterMoveUpButton_Click(object sender, System.EventArgs e)
		{
			int selectedIndex = _dataImporterSelectedList.SelectedIndex;
			string stringToBeMove = (string)_dataImporterSelectedList.Items[selectedIndex];
			_dataImporterSelectedList.Items.RemoveAt(selectedIndex--);
			_dataImporterSelectedList.Items.Insert(selectedIndex, stringToBeMove);
			_dataImporterSelectedList.SelectedIndex = (selectedIndex < 0) ? 0 : selectedIndex;
			_UpdateStep2ButtonState();
		}

		/// <summary>
		/// Item at index i is removed and inserted at i+1. For example, index 2 moves to 3.
		/// </summary>
		private void _dataImporterMoveDownButton_Click(object sender, System.EventArgs e)
		{
			int selectedIndex = _dataImporterSelectedList.SelectedIndex;
			string stringToBeMove = (string)_dataImporterSelectedList.Items[selectedIndex];
			_dataImporterSelectedList.Items.RemoveAt(selectedIndex++);
			_dataImporterSelectedList.Items.Insert(selectedIndex, stringToBeMove);
			int itemCount = _dataImporterSelectedList.Items.Count;
			_dataImporterSelectedList.SelectedIndex = (selectedIndex >= itemCount) ? itemCount : selectedIndex;
			_UpdateStep2ButtonState();
		}

		/// <summary>
		/// The text box is enabled only while Other is checked. Its text, at most one character,
		/// becomes the separator, and Next needs it to be non-empty.
		/// </summary>
		private void _otherButton_CheckedChanged(object sender, System.EventArgs e)
		{
			_otherSeparatorTextBox.Enabled = _otherButton.Checked;
			if (_otherButton.Checked)
			{
				_separator = _otherSeparatorTextBox.Text.Trim();
				_dataImporterNextButton.Enabled = !_otherSeparatorTextBox.Text.Trim().Equals(string.Empty);
				_UpdateSelectedDataLineTextBox();
			}
		}

		/// <summary>
		/// Also raised while another radio button is checked, so Next requires Other to be selected
		/// as well.
		/// </summary>
		private void _otherSeparatorTextBox_TextChanged(object sender, System.EventArgs e)
		{
			_separator = _otherSeparatorTextBox.Text.Trim();
			_dataImporterNextButton.Enabled = _otherButton.Checked && !_otherSeparatorTextBox.Text.Trim().Equals(string.Empty);
			_UpdateSelectedDataLineTextBox();
		}

		/// <summary>
		/// The button losing its check also raises CheckedChanged, so each radio handler acts only
		/// when its button becomes checked.
		/// </summary>
		private void _tabButton_CheckedChanged(object sender, System.EventArgs e)
		{
			if (_tabButton.Checked)
			{
				_separator = TAB_SEPARATOR;
				_dataImporterNextButton.Enabled = true;
				_UpdateSelectedDataLineTextBox();
			}
		}

		private void _semiColonButton_CheckedChanged(object sender, System.EventArgs e)
		{
			if (_semiColonButton.Checked)
			{
				_separator = SEMICOLON_SEPARATOR;
				_dataImporterNextButton.Enabled = true;
				_UpdateSelectedDataLineTextBox();
			}
		}

		private void _commaButton_CheckedChanged(object sender, System.EventArgs e)
		{
			if (_commaButton.Checked)
			{
				_separator = COMMA_SEPARATOR;
				_dataImporterNextButton.Enabled = true;
				_UpdateSelectedDataLineTextBox();
			}
		}

		private void _spaceButton_CheckedChanged(object sender, System.EventArgs e)
		{
			if (_spaceButton.Checked)
			{
				_separator = SPACE_SEPARATOR;
				_dataImporterNextButton.Enabled = true;
				_UpdateSelectedDataLineTextBox();
			}
		}

		/// <summary>
		/// Selection changes in either list re-evaluate which step 2 buttons are enabled.
		/// </summary>
		private void _dataImporterAvailableList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			_UpdateStep2ButtonState();
		}

		private void _dataImporterSelectedList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			_UpdateStep2ButtonState();
		}

		/// <summary>
		/// Typing or picking a format revalidates it against the sample date without prompting.
		/// </summary>
		private void _dataImporterDateFormatComboBox_TextChanged(object sender, System.EventArgs e)
		{
			_ValidateDateFormat(false);
		}
	}
}
