/*
 * Loads, saves or clears a formula's saved argument defaults in the current user's registry, and
 * shows a dialog to choose among those actions. Values are read from and written to the key at
 * Formula.RegPath, one string value per argument, named from the argument's description. They are
 * written with the invariant culture so that ParseArgument can read them back on any locale. The
 * dialog lists each argument's current value beside its effective default, and on OK runs the one
 * action whose radio button is checked.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

using BelbeNix.BullScript;
using Microsoft.Win32;

namespace BelbeNix.Charts.Widgets
{
	/// <summary>
	/// Defaults dialog of an indicator: its arguments can be loaded from the user's saved defaults,
	/// saved as the user's defaults, or restored to the formula's own defaults. The saved values
	/// live under the formula's registry path (Formula.RegPath), one value per argument.
	/// </summary>
	public class IndicatorDefaults : Form
	{
		private ArgumentEditor _argumentEditor;
		private bool _settingsChanged;
		private ListView listView;
		private RadioButton radioLoadCustomDefault;
		private RadioButton radioSaveAsDefault;
		private RadioButton radioRestoreFactory;
		private Button cmdOk;
		private Button cmdCancel;

		public IndicatorDefaults()
		{
			InitializeComponent();
			Icon = BelbeNix.Controls.Preferences.AppIcon;
		}

		#region Public members

		public ArgumentEditor ArgumentEditor
		{
			get { return _argumentEditor; }
			set
			{
				_argumentEditor = value;
				SetText();
				PopulateDefaultList();
			}
		}

		/// <summary>True once the arguments were replaced by loaded or restored values.</summary>
		public bool SettingsChanged
		{
			get { return _settingsChanged; }
		}

		protected ListView ListView
		{
			get { return listView; }
		}

		/// <summary>Removes the saved defaults of the named formula.</summary>
		public static void DeleteCustomDefaults(string formulaName)
		{
			if (formulaName == null)
				return;
			string path = BelbeNix.BullScript.Preferences.RegistryPath + "\\IndDefaults\\" + BelbeNix.Utils.Path.TextToFileName(formulaName);
			// Passing false means a formula with no saved defaults is skipped quietly instead of
			// throwing.
			Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(path, false);
		}

		/// <summary>Replaces each argument that has a saved default with that value.</summary>
		public static void LoadCustomDefaults(Formula formula, object[] args)
		{
			UserArgument[] userArgs = formula.GetArguments();
			// The key is opened read-only; when it is absent, args is left exactly as passed in.
			using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(formula.RegPath))
			{
				if (key == null)
					return;
				// Both lengths bound the loop, so extra arguments on either side are left
				// untouched.
				for (int i = 0; i < userArgs.Length && i < args.Length; i++)
				{
					// Only string values are used; a missing value or one of another registry type
					// leaves that argument as it was.
					string value = key.GetValue(ValueName(userArgs[i])) as string;
					if (value != null)
						args[i] = ParseArgument(userArgs[i], value, args[i]);
				}
			}
		}

		public virtual void LoadCustomDefaults()
		{
			object[] args = _argumentEditor.Arguments;
			LoadCustomDefaults(_argumentEditor.Formula, args);
			// The array is assigned back so the editor receives the loaded values.
			_argumentEditor.Arguments = args;
			_settingsChanged = true;
		}

		public virtual void RestoreDefaultSettings()
		{
			Formula formula = _argumentEditor.Formula;
			using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(formula.RegPath, true))
			{
				if (key != null)
					foreach (UserArgument arg in formula.GetArguments())
						key.DeleteValue(ValueName(arg), false);
			}
			_argumentEditor.Arguments = formula.GetDefaultArguments();
			_settingsChanged = true;
		}

		public virtual void SaveAsDefaultSettings()
		{
			Formula formula = _argumentEditor.Formula;
			UserArgument[] userArgs = formula.GetArguments();
			object[] args = _argumentEditor.Arguments;
			using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(formula.RegPath))
			{
				for (int i = 0; i < userArgs.Length && i < args.Length; i++)
				{
					// A skipped argument keeps whatever value was saved for it before.
					if (args[i] is ArgumentEditor.ArgumentError || args[i] == null)
						continue;
					key.SetValue(ValueName(userArgs[i]), FormatArgument(args[i]));
				}
			}
		}

		#endregion

		#region Overridables

		/// <summary>Lists the formula's arguments with their current and saved default values.</summary>
		protected virtual void PopulateDefaultList()
		{
			listView.Items.Clear();
			if (_argumentEditor == null || _argumentEditor.Formula == null)
				return;
			UserArgument[] userArgs = _argumentEditor.Formula.GetArguments();
			object[] current = _argumentEditor.Arguments;
			// This starts from the formula's own defaults and overlays the saved ones, so the
			// Default column shows the effective default for each argument.
			object[] saved = _argumentEditor.Formula.GetDefaultArguments();
			LoadCustomDefaults(_argumentEditor.Formula, saved);
			for (int i = 0; i < userArgs.Length; i++)
			{
				ListViewItem lvi = new ListViewItem(userArgs[i].Description);
				lvi.Checked = true;
				// Current arguments may be missing or shorter than the formula's list, which
				// leaves that cell blank.
				lvi.SubItems.Add(current != null && i < current.Length ? Convert.ToString(current[i]) : "");
				lvi.SubItems.Add(Convert.ToString(saved[i]));
				listView.Items.Add(lvi);
			}
		}

		protected virtual void SetText()
		{
			if (_argumentEditor != null && _argumentEditor.Formula != null)
				Text = _argumentEditor.Formula.Name + " Defaults";
		}

		#endregion

		#region Helpers

		private static string ValueName(UserArgument arg)
		{
			// Two arguments with the same description map to the same registry value.
			return "Arg " + arg.Description;
		}

		private static string FormatArgument(object value)
		{
			if (value is DateTime)
				return ((DateTime)value).ToString("s", CultureInfo.InvariantCulture);
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		private static object ParseArgument(UserArgument arg, string value, object current)
		{
			try
			{
				if (arg.Type == ArgumentType.Date)
					return DateTime.Parse(value, CultureInfo.InvariantCulture);
				if (arg.Type == ArgumentType.String || arg.IsEnum)
					return value;
				// Every other type is parsed as a double, so an integer argument comes back as a
				// double.
				return Double.Parse(value, CultureInfo.InvariantCulture);
			}
			catch (FormatException)
			{
				// Only a format error falls back to the current value; other parse exceptions
				// still propagate.
				return current;
			}
		}

		private void cmdOk_Click(object sender, EventArgs e)
		{
			// Saving does not set SettingsChanged, because the editor's arguments stay the same.
			if (radioSaveAsDefault.Checked)
				SaveAsDefaultSettings();
			else if (radioLoadCustomDefault.Checked)
				LoadCustomDefaults();
			else if (radioRestoreFactory.Checked)
				RestoreDefaultSettings();
			DialogResult = DialogResult.OK;
			Close();
		}

		#endregion

		#region Designer generated code

		private void InitializeComponent()
		{
			this.radioLoadCustomDefault = new RadioButton();
			this.radioSaveAsDefault = new RadioButton();
			this.radioRestoreFactory = new RadioButton();
			this.listView = new ListView();
			this.cmdOk = new Button();
			this.cmdCancel = new Button();
			this.SuspendLayout();
			this.radioLoadCustomDefault.Location = new System.Drawing.Point(12, 8);
			this.radioLoadCustomDefault.Size = new System.Drawing.Size(360, 20);
			this.radioLoadCustomDefault.Text = "Load my default settings";
			this.radioLoadCustomDefault.Checked = true;
			this.radioSaveAsDefault.Location = new System.Drawing.Point(12, 30);
			this.radioSaveAsDefault.Size = new System.Drawing.Size(360, 20);
			this.radioSaveAsDefault.Text = "Save current settings as my default settings";
			this.radioRestoreFactory.Location = new System.Drawing.Point(12, 52);
			this.radioRestoreFactory.Size = new System.Drawing.Size(360, 20);
			this.radioRestoreFactory.Text = "Restore factory default settings";
			this.listView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.listView.CheckBoxes = true;
			this.listView.Columns.Add("Setting", 150);
			this.listView.Columns.Add("Current", 100);
			this.listView.Columns.Add("Default", 100);
			this.listView.FullRowSelect = true;
			this.listView.Location = new System.Drawing.Point(12, 80);
			this.listView.Size = new System.Drawing.Size(360, 196);
			this.listView.View = View.Details;
			this.cmdOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.cmdOk.Location = new System.Drawing.Point(216, 284);
			this.cmdOk.Text = "OK";
			this.cmdOk.Click += new EventHandler(this.cmdOk_Click);
			this.cmdCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.cmdCancel.DialogResult = DialogResult.Cancel;
			this.cmdCancel.Location = new System.Drawing.Point(297, 284);
			this.cmdCancel.Text = "Cancel";
			this.AcceptButton = this.cmdOk;
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(384, 319);
			this.Controls.AddRange(new Control[] { this.radioLoadCustomDefault, this.radioSaveAsDefault, this.radioRestoreFactory, this.listView, this.cmdOk, this.cmdCancel });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Defaults";
			this.ResumeLayout(false);
		}

		#endregion
	}
}
