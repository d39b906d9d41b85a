/*
 * Edits a BullScript formula in a SyntaxTextBox bound to the caller's Parser. Check Syntax hands
 * the text to SyntaxChecker. OK either stores the formula under the typed name through
 * StoreFormula or, with no name shown, parses the prefixed text and, for partial formulas, runs
 * ScriptBuilder.CheckUserScript. Any ApplicationException keeps the dialog open with a message
 * and, for parse errors, moves the caret to the error.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace BelbeNix.BullScript
{
	/// <summary>
	/// The script editor dialog. With ShowName set, OK stores the script in the parser under the
	/// name given (replacing OriginalName when editing); otherwise OK only checks it.
	/// </summary>
	public class ScriptHelper : Form
	{
		private Label lblName;
		private TextBox txtName;
		private SyntaxTextBox txtScript;
		private Button cmdCheck;
		private Button cmdOK;
		private Button cmdCancel;

		private Parser _parser = null;
		private bool _wholeFormula = true;
		private string _originalName = null;
		private string _validationPrefix = "";

		public ScriptHelper()
		{
			InitializeComponent();
			this.Icon = Preferences.AppIcon;
			BelbeNix.Controls.Themes.ApplyThemes(this);
		}

		public Parser Parser
		{
			get { return _parser; }
			set { _parser = value; txtScript.Parser = value; }
		}

		public string Script
		{
			get { return txtScript.Text; }
			set { txtScript.Text = value; }
		}

		public bool ShowName
		{
			get { return txtName.Visible; }
			set { txtName.Visible = value; lblName.Visible = value; }
		}

		public bool WholeFormula
		{
			get { return _wholeFormula; }
			set { _wholeFormula = value; }
		}

		public string ScriptName
		{
			get { return txtName.Text.Trim(); }
			set { txtName.Text = value; }
		}

		public string OriginalName
		{
			get { return _originalName; }
			set { _originalName = value; }
		}

		public string ScriptValidationPrefix
		{
			get { return _validationPrefix; }
			// Null becomes empty, so the prefix can always be concatenated and its length
			// subtracted.
			set { _validationPrefix = value == null ? "" : value; }
		}

		/// <summary>
		/// Null when the name can be used for a formula and its script file, else the reason why not.
		/// </summary>
		public static string IsValidFormulaName(string name)
		{
			if (name == null || name.Trim().Length == 0)
				return "Please enter a name for the formula.";
			// Both the platform's invalid file name characters and the listed ones are refused,
			// since the name also names the script file.
			if (name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || name.IndexOfAny(new char[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }) >= 0)
				return "The name may not contain any of the characters \\ / : * ? \" < > |";
			return null;
		}

		private void InitializeComponent()
		{
			this.lblName = new Label();
			this.txtName = new TextBox();
			this.txtScript = new SyntaxTextBox();
			this.cmdCheck = new Button();
			this.cmdOK = new Button();
			this.cmdCancel = new Button();
			this.SuspendLayout();
			// 
			// lblName
			// 
			this.lblName.Location = new Point(8, 11);
			this.lblName.Size = new Size(48, 16);
			this.lblName.Text = "Name:";
			// 
			// txtName
			// 
			this.txtName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.txtName.Location = new Point(60, 8);
			this.txtName.Size = new Size(452, 20);
			// 
			// txtScript
			// 
			this.txtScript.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.txtScript.DetectUrls = false;
			this.txtScript.Font = Preferences.BullScriptFont;
			this.txtScript.Location = new Point(8, 36);
			this.txtScript.Size = new Size(504, 284);
			// 
			// cmdCheck
			// 
			this.cmdCheck.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.cmdCheck.Location = new Point(8, 328);
			this.cmdCheck.Size = new Size(96, 23);
			this.cmdCheck.Text = "Check Syntax";
			this.cmdCheck.Click += new EventHandler(this.cmdCheck_Click);
			// 
			// cmdOK
			// 
			this.cmdOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.cmdOK.Location = new Point(356, 328);
			this.cmdOK.Size = new Size(75, 23);
			this.cmdOK.Text = "OK";
			this.cmdOK.Click += new EventHandler(this.cmdOK_Click);
			// 
			// cmdCancel
			// 
			this.cmdCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.cmdCancel.DialogResult = DialogResult.Cancel;
			this.cmdCancel.Location = new Point(437, 328);
			this.cmdCancel.Size = new Size(75, 23);
			this.cmdCancel.Text = "Cancel";
			// 
			// ScriptHelper
			// 
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new Size(520, 360);
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.txtName);
			this.Controls.Add(this.txtScript);
			this.Controls.Add(this.cmdCheck);
			this.Controls.Add(this.cmdOK);
			this.Controls.Add(this.cmdCancel);
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "BullScript Editor";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void cmdCheck_Click(object sender, EventArgs e)
		{
			SyntaxChecker.CheckScript(_parser, txtScript, _wholeFormula, _validationPrefix);
		}

		private void cmdOK_Click(object sender, EventArgs e)
		{
			// The prefix goes in front of the editor text, and line breaks become single carriage
			// returns before parsing.
			string script = (_validationPrefix + txtScript.Text).Replace("\r\n", "\r");
			try
			{
				if (ShowName)
					StoreFormula();
				else
				{
					_parser.ParseFormula(script);
					if (!_wholeFormula)
					{
						string errorMessage = ScriptBuilder.CheckUserScript(_parser, script, true, false);
						if (errorMessage != null)
							throw new ApplicationException(errorMessage);
					}
				}
			}
			catch (ApplicationException error)
			{
				MessageBox.Show(this, "The formula could not be saved:\r\n" + error.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				// Error offsets count the prefix, so its length is subtracted; with a 10-character
				// prefix, an error at 25 puts the caret at 15, and an error inside the prefix
				// leaves the caret alone.
				if (error is ParseException && ((ParseException) error).Begin >= _validationPrefix.Length)
				{
					txtScript.Focus();
					txtScript.SelectionStart = ((ParseException) error).Begin - _validationPrefix.Length;
				}
				return;
			}

			this.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Parses the script under the new name. When editing, the old formula is taken out first
		/// and put back if the new script does not parse.
		/// </summary>
		private void StoreFormula()
		{
			string name = ScriptName;
			string errorMessage = IsValidFormulaName(name);
			if (errorMessage != null)
				throw new ApplicationException(errorMessage);

			Formula original = _originalName == null ? null : _parser[_originalName];
			// Keeping the name of the formula being edited passes, since that entry is the
			// original itself.
			if (_parser[name] != null && _parser[name] != original)
				throw new ApplicationException("A formula named '" + name + "' already exists.");

			// The original comes out before parsing and is rebuilt from its saved name,
			// description and script when the new text throws ParseException.
			if (original != null)
				_parser.RemoveFormula(_originalName);

			try
			{
				_parser.ParseFormula(name, name, txtScript.Text);
			}
			catch (ParseException)
			{
				if (original != null)
					_parser.ParseFormula(original.Name, original.Description, original.Script);
				throw;
			}
		}
	}
}
