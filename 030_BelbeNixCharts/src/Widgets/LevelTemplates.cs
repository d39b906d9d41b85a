/*
 * Lists the named level templates of one category, lets the user rename, copy, delete or restore
 * them, and can mark one as a widget's default. LevelTemplates is a name-keyed dictionary of
 * LevelCollection. Its static helpers binary-serialize each collection to a file in
 * Preferences.LevelPath, named after the template, with an extension chosen by category. The
 * dialog keeps its own LevelTemplates, the list box and the files in step: each edit changes the
 * dictionary, the list item and the file. LevelWidget must be set before Set As Default is
 * clicked, because SetDefaultTemplateName reads that widget's registry path and key.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using BelbeNix.Controls;
using BelbeNix.BullCharts.Common;

namespace BelbeNix.Charts.Widgets {

	#region LevelTemplateManager

	/// <summary>
	/// Dialog to manage level templates.
	/// </summary>
	public class LevelTemplateManager : System.Windows.Forms.Form {

		/// <summary>
		/// In-memory templates for _category, replaced wholesale by UpdateUI; its keys are the
		/// names shown in lstTemplates.
		/// </summary>
		private LevelTemplates _templates;
		/// <summary>
		/// Read only by the Set As Default handler, which stores the chosen name against this
		/// widget.
		/// </summary>
		private Widget _levelWidget;
		private LevelCategory _category;
		private System.Windows.Forms.Button cmdOk;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button cmdCopy;
		private System.Windows.Forms.Button cmdDelete;
		private System.Windows.Forms.ListBox lstTemplates;
		private System.Windows.Forms.Button cmdRename;
		private System.Windows.Forms.Button cmdSetAsDefault;
		private System.Windows.Forms.Button cmdRestoreDefaults;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Creates a new, empty dialog.
		/// </summary>
		public LevelTemplateManager(LevelCategory category) {
			// Set before UpdateUI runs, because the category picks which file extension
			// LoadTemplates reads.
			_category = category;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			Icon = BelbeNix.Charts.Preferences.AppIcon;
			// Must follow InitializeComponent, since UpdateUI fills lstTemplates, which is created
			// there.
			UpdateUI();
			Themes.ApplyThemes(this);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.cmdOk = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.lstTemplates = new System.Windows.Forms.ListBox();
			this.cmdCopy = new System.Windows.Forms.Button();
			this.cmdDelete = new System.Windows.Forms.Button();
			this.cmdSetAsDefault = new System.Windows.Forms.Button();
			this.cmdRename = new System.Windows.Forms.Button();
			this.cmdRestoreDefaults = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// cmdOk
			// 
			this.cmdOk.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.cmdOk.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdOk.Location = new System.Drawing.Point(168, 180);
			this.cmdOk.Name = "cmdOk";
			this.cmdOk.Size = new System.Drawing.Size(88, 24);
			this.cmdOk.TabIndex = 7;
			this.cmdOk.Text = "Close";
			this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(104, 16);
			this.label1.TabIndex = 1;
			this.label1.Text = "Templates:";
			// 
			// lstTemplates
			// 
			this.lstTemplates.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				 | System.Windows.Forms.AnchorStyles.Left)
				 | System.Windows.Forms.AnchorStyles.Right);
			this.lstTemplates.Location = new System.Drawing.Point(8, 32);
			this.lstTemplates.Name = "lstTemplates";
			this.lstTemplates.Size = new System.Drawing.Size(144, 121);
			this.lstTemplates.TabIndex = 2;
			this.lstTemplates.SelectedIndexChanged += new System.EventHandler(this.lstTemplates_SelectedIndexChanged);
			// 
			// cmdCopy
			// 
			this.cmdCopy.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.cmdCopy.Location = new System.Drawing.Point(168, 64);
			this.cmdCopy.Name = "cmdCopy";
			this.cmdCopy.Size = new System.Drawing.Size(88, 24);
			this.cmdCopy.TabIndex = 4;
			this.cmdCopy.Text = "Copy";
			this.cmdCopy.Click += new System.EventHandler(this.cmdCopy_Click);
			// 
			// cmdDelete
			// 
			this.cmdDelete.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.cmdDelete.Location = new System.Drawing.Point(168, 96);
			this.cmdDelete.Name = "cmdDelete";
			this.cmdDelete.Size = new System.Drawing.Size(88, 24);
			this.cmdDelete.TabIndex = 5;
			this.cmdDelete.Text = "Delete";
			this.cmdDelete.Click += new System.EventHandler(this.cmdDelete_Click);
			// 
			// cmdSetAsDefault
			// 
			this.cmdSetAsDefault.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.cmdSetAsDefault.Location = new System.Drawing.Point(168, 128);
			this.cmdSetAsDefault.Name = "cmdSetAsDefault";
			this.cmdSetAsDefault.Size = new System.Drawing.Size(88, 24);
			this.cmdSetAsDefault.TabIndex = 6;
			this.cmdSetAsDefault.Text = "Set As Default";
			this.cmdSetAsDefault.Click += new System.EventHandler(this.cmdSetAsDefault_Click);
			// 
			// cmdRename
			// 
			this.cmdRename.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.cmdRename.Location = new System.Drawing.Point(168, 32);
			this.cmdRename.Name = "cmdRename";
			this.cmdRename.Size = new System.Drawing.Size(88, 24);
			this.cmdRename.TabIndex = 3;
			this.cmdRename.Text = "Rename";
			this.cmdRename.Click += new System.EventHandler(this.cmdRename_Click);
			// 
			// cmdRestoreDefaults
			// 
			this.cmdRestoreDefaults.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.cmdRestoreDefaults.Location = new System.Drawing.Point(8, 180);
			this.cmdRestoreDefaults.Name = "cmdRestoreDefaults";
			this.cmdRestoreDefaults.Size = new System.Drawing.Size(104, 24);
			this.cmdRestoreDefaults.TabIndex = 8;
			this.cmdRestoreDefaults.Text = "Restore Defaults";
			this.cmdRestoreDefaults.Click += new System.EventHandler(this.cmdRestoreDefaults_Click);
			// 
			// LevelTemplateManager
			// 
			this.AcceptButton = this.cmdOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cmdOk;
			this.ClientSize = new System.Drawing.Size(264, 213);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																																	this.cmdRestoreDefaults,
																																	this.cmdRename,
																																	this.cmdSetAsDefault,
																																	this.cmdDelete,
																																	this.cmdCopy,
																																	this.lstTemplates,
																																	this.label1,
																																	this.cmdOk});
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(248, 232);
			this.Name = "LevelTemplateManager";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Level Template Manager";
			this.ResumeLayout(false);
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the widget.
		/// </summary>
		public Widget LevelWidget {
			get {
				return _levelWidget;
			}
			set {
				_levelWidget = value;
			}
		}
		#endregion

		#region Code

		/// <summary>
		/// Reloads everything from disk, so in-memory edits not yet saved are lost. Selecting index
		/// 0 raises SelectedIndexChanged, which updates the buttons. With an empty list nothing is
		/// selected and UpdateButtonState is not called from here.
		/// </summary>
		private void UpdateUI() {
			_templates = LevelTemplates.LoadTemplates(_category);
			lstTemplates.Items.Clear();
			lstTemplates.Sorted = true;
			foreach (string key in _templates.Keys) {
				lstTemplates.Items.Add(key);
			}
			if (lstTemplates.Items.Count > 0) {
				lstTemplates.SelectedIndex = 0;
			}
		}

		private void cmdOk_Click(object sender, System.EventArgs e) {
			Close();
		}

		private void cmdDelete_Click(object sender, System.EventArgs e) {
			if (lstTemplates.SelectedIndex == -1) {
				return;
			}
			int index = lstTemplates.SelectedIndex;
			string name = (string)lstTemplates.Items[index];
			if (MessageBox.Show("Are you sure you want to delete the\r\n\"" + name
					+ "\" level template?", Preferences.AppName, MessageBoxButtons.YesNo,
					MessageBoxIcon.Question) == DialogResult.Yes) {
				// Dictionary, list and file are all updated. DeleteTemplate swallows errors, so a
				// file that cannot be deleted reappears on the next reload.
				_templates.Remove(name);
				lstTemplates.Items.RemoveAt(index);
				LevelTemplates.DeleteTemplate(name, _category);
				// If this was the last item on the list, the selection will now be gone,
				// so select the last index
				if (index >= lstTemplates.Items.Count) {
					// Example: deleting index 2 of three items leaves two, so the selection moves
					// to 1. Deleting the only item gives -1, which clears the selection.
					index--;
				}
				lstTemplates.SelectedIndex = index;
			}
		}

		private void cmdRename_Click(object sender, System.EventArgs e) {
			if (lstTemplates.SelectedIndex == -1) {
				return;
			}
			int index = lstTemplates.SelectedIndex;
			string oldName = (string)lstTemplates.Items[index];
			using (FormLevelTemplateName dlg = new FormLevelTemplateName()) {
				dlg.Text = "Rename Template";
				dlg.LabelName = "New Name:";
				dlg.TemplateName = oldName;
				// The comparison is case-sensitive, so a change of case alone, such as "gann" to
				// "Gann", still counts as a rename.
				if (dlg.ShowDialog(this) == DialogResult.OK && oldName != dlg.TemplateName) {
					LevelCollection template = SelectedTemplate();
					string newName = dlg.TemplateName;
					foreach (string key in _templates.Keys) {
						// Ignores case and skips the template being renamed, so changing only its
						// case is allowed but clashing with another name is refused.
						if (key != oldName && string.Compare(key, newName, true) == 0) {
							MessageBox.Show("A template named \"" + key + "\" already exists.",
								Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
							return;
						}
					}
					// When the names differ only by case, both map to the same file name. The old
					// file is deleted first and the template is then written under the new name.
					// Otherwise the new file is written first and the folder is reloaded to
					// confirm it exists. SaveTemplate reports its own errors and returns normally,
					// so this reload is what stops a failed rename before the old file is deleted.
					bool sameFile = string.Compare(oldName, newName, true) == 0;
					if (!sameFile) {
						LevelTemplates.SaveTemplate(newName, _category, template);
						if (!LevelTemplates.LoadTemplates(_category).Contains(newName)) {
							return;
						}
					}
					_templates.Remove(oldName);
					LevelTemplates.DeleteTemplate(oldName, _category);
					if (sameFile) {
						LevelTemplates.SaveTemplate(newName, _category, template);
					}
					// The list item is replaced in place at the same index.
					_templates[newName] = template;
					lstTemplates.Items[index] = newName;
				}
			}
		}

		private void cmdCopy_Click(object sender, System.EventArgs e) {
			if (lstTemplates.SelectedIndex == -1) {
				return;
			}
			using (FormLevelTemplateName dlg = new FormLevelTemplateName()) {
				dlg.Text = "Copy Template";
				dlg.LabelName = "New Name:";
				dlg.TemplateName = lstTemplates.Items[lstTemplates.SelectedIndex].ToString()
					+ " Copy";
				if (dlg.ShowDialog(this) == DialogResult.OK) {
					string newName = dlg.TemplateName;
					LevelCollection template = SelectedTemplate();
					// An existing template with the same name is overwritten on disk and in the
					// dictionary, and the list keeps a single entry for it. The dictionary now
					// holds the same LevelCollection instance under both names.
					LevelTemplates.SaveTemplate(newName, _category, template);
					_templates[newName] = template;
					if (!lstTemplates.Items.Contains(newName)) {
						lstTemplates.Items.Add(newName);
					}
					lstTemplates.SelectedIndex = lstTemplates.Items.IndexOf(newName);
					// Called directly because setting SelectedIndex to its current value does not
					// raise SelectedIndexChanged.
					UpdateButtonState();
				}
			}
		}

		private void cmdSetAsDefault_Click(object sender, System.EventArgs e) {
			if (lstTemplates.SelectedIndex == -1) {
				return;
			}
			LevelTemplates.SetDefaultTemplateName(_levelWidget, 
				(string)lstTemplates.Items[lstTemplates.SelectedIndex]);
		}

		/// <summary>
		/// Returns null when nothing is selected or the selected name is missing from _templates.
		/// </summary>
		private LevelCollection SelectedTemplate() {
			int index = lstTemplates.SelectedIndex;
			if (lstTemplates.SelectedIndex == -1) {
				return null;
			}
			string name = (string)lstTemplates.Items[index];
			return _templates.Contains(name) ? _templates[name] : null;
		}

		private void cmdRestoreDefaults_Click(object sender, System.EventArgs e) {
			if (MessageBox.Show("This will restore the original templates that came with "
					+ Preferences.AppName + ".\r\nAny changes you have made to these"
					+ " original templates will be lost.\r\nThe default template"
					+ " associated with each line study will also be reset.\r\n\r\nAre you"
					+ " sure you want to do this?", Preferences.AppName,
					MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
				// Only the built-in names for this category are rewritten; other user templates
				// are left alone. Passing true dashes every level except 0 and 100.
				switch (_category) {
					case LevelCategory.Percent:
						LevelTemplates.SaveTemplate("Quadrants", _category,
							new LevelCollection(LevelCollection.QuadLevels, true));
						LevelTemplates.SaveTemplate("Eighths", _category,
							new LevelCollection(LevelCollection.OctLevels, true));
						LevelTemplates.SaveTemplate("Thirds", _category,
							new LevelCollection(LevelCollection.SRLevels, false));
						LevelTemplates.SaveTemplate("Fibonacci", _category,
							new LevelCollection(LevelCollection.FibLevels, true));
						LevelTemplates.SaveTemplate("Mini Fibonacci", _category,
							new LevelCollection(LevelCollection.MiniFibLevels, false));
						LevelTemplates.SaveTemplate("Gann", _category,
							new LevelCollection(LevelCollection.GannLevels, false));
						break;
					case LevelCategory.Fixed:
						LevelTemplates.SaveTemplate("Fibonacci", _category,
							new LevelCollection(LevelCollection.AbsFibLevels, false));
						LevelTemplates.SaveTemplate("Doubles", _category,
							new LevelCollection(LevelCollection.AbsDoublesLevels, false));
						LevelTemplates.SaveTemplate("Squares", _category,
							new LevelCollection(LevelCollection.AbsSquaresLevels, false));
						break;
					case LevelCategory.Ratio:
						LevelTemplates.SaveTemplate("Gann", _category,
							new LevelCollection(LevelCollection.RatioGannLevels, false));
						break;
					default:
						break;
				}
				// Clears registry settings whose keys start with "LT ", the same prefix
				// GetDefaultTemplateName reads and copies into the Defaults store.
				BelbeNix.Charts.Registry.DeleteWithPrefix("LT ");
				UpdateUI();
			}
		}

		private void lstTemplates_SelectedIndexChanged(object sender, System.EventArgs e) {
			UpdateButtonState();
		}

		private void UpdateButtonState() {
			// Copy, Rename, Delete and Set As Default all need a selection; Close and Restore
			// Defaults do not.
			bool itemSelected = lstTemplates.SelectedIndex != -1;
			cmdCopy.Enabled = itemSelected;
			cmdRename.Enabled = itemSelected;
			cmdDelete.Enabled = itemSelected;
			cmdSetAsDefault.Enabled = itemSelected;
		}
		#endregion
	}
	#endregion

	#region LevelTemplates

	/// <summary>
	/// Dictionary of level templates.
	/// Keys are string name, values are LevelCollection.
	/// </summary>
	public class LevelTemplates : DictionaryBase {

		/// <summary>
		/// Gets the collection of key values as an <see cref="ICollection"/>.
		/// </summary>
		public ICollection Keys {
			get {
				return InnerHashtable.Keys;
			}
		}

		/// <summary>
		/// Adds an element with the specified key and value into the collection.
		/// </summary>
		/// <param name="key">The <c>key</c> of the element to add.</param>
		/// <param name="value">The <c>value</c> of the element to add.</param>
		public void Add(string key, LevelCollection value) {
			// Hashtable.Add throws on a duplicate key; the indexer setter replaces the value
			// instead.
			InnerHashtable.Add(key, value);
		}

		/// <summary>
		/// Indicates whether the collection contains an element with the specified key.
		/// </summary>
		/// <param name="key">The key to locate in the collection.</param>
		/// <returns>true if the collection contains an element with the specified key;
		/// otherwise, false.</returns>
		public bool Contains(string key) {
			return InnerHashtable.Contains(key);
		}

		/// <summary>
		/// Removes the element with the specified key from the collection.
		/// </summary>
		/// <param name="key">The key of the element to remove.</param>
		public void Remove(string key) {
			InnerHashtable.Remove(key);
		}

		/// <summary>
		/// Copies the collection elements to a one-dimensional <see cref="Array"/>, starting at
		/// the specified index.
		/// </summary>
		/// <param name="array">The one-dimensional <b>Array</b> that is the destination of the
		/// elements copied from collection. [The indexes of the <b>Array</b> must
		/// be zero-based.]</param>
		/// <param name="index">The zero-based index in <b>array</b> at which
		/// copying starts.</param>
		public void CopyTo(LevelCollection[] array, int index) {
			InnerHashtable.CopyTo(array, index);
		}

		/// <summary>
		/// Indexer.
		/// </summary>
		public LevelCollection this[string index] {
			get {
				// Returns null for a name that is not present, because a Hashtable lookup of a
				// missing key yields null.
				return (LevelCollection)InnerHashtable[index];
			}
			set {
				InnerHashtable[index] = value;
			}
		}

		/// <summary>
		/// Loads the templates for the given category from disk.
		/// </summary>
		/// <param name="cat">Type of the template to load.</param>
		/// <returns>Templates that were loaded.</returns>
		public static LevelTemplates LoadTemplates(LevelCategory cat) {
			LevelTemplates templates = new LevelTemplates();
			try {
				// The file name without its extension becomes the key. A missing folder makes
				// GetFiles throw, and the outer catch then returns an empty set. Any file that
				// cannot be opened, deserialized or cast is skipped.
				string[] files = Directory.GetFiles(Preferences.LevelPath, "*." + GetExt(cat));
				IFormatter formatter = new BinaryFormatter();
				foreach (string file in files) {
					try {
						string name = Path.GetFileNameWithoutExtension(file);
						Stream s = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read);
						LevelCollection template = (LevelCollection)formatter.Deserialize(s);
						s.Close();
						templates.Add(name, template);
					} catch {}
				}
			} catch {}
			return templates;
		}

		/// <summary>
		/// Saves the given levels template to disk.
		/// </summary>
		public static void SaveTemplate(string name, LevelCategory cat, LevelCollection template) {
			try {
				string dir = Preferences.LevelPath;
				if (!Directory.Exists(dir)) {
					Directory.CreateDirectory(dir);
				}
				string filename = Path.Combine(dir, name + "." + GetExt(cat));
				IFormatter formatter = new BinaryFormatter();
				// Errors here are shown in a message box rather than thrown, so callers can only
				// learn of a failure by checking the disk.
				Stream s = new FileStream(filename, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None);
				formatter.Serialize(s, template);
				s.Close();
			} catch (Exception ex) {
				MessageBox.Show("There was a problem saving this template:\r\n" + ex.Message,
					Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Deletes a template with the specified name and category.
		/// </summary>
		public static void DeleteTemplate(string name, LevelCategory cat) {
			try {
				// File.Delete does not throw for a file that is absent; any other error is
				// ignored.
				File.Delete(Path.Combine(Preferences.LevelPath, name + "." + GetExt(cat)));
			} catch {}
		}

		private static string GetExt(LevelCategory cat) {
			// All categories share one folder and are told apart only by these extensions. An
			// unknown category throws, which LoadTemplates turns into an empty set and
			// SaveTemplate turns into an error message.
			switch (cat) {
				case LevelCategory.Fixed:
					return "fixed";
				case LevelCategory.Percent:
					return "levels";
				case LevelCategory.Ratio:
					return "ratio";
				default:
					throw new ApplicationException("Unknown level type.");
			}
		}

		/// <summary>
		/// Gets the name of the default template.
		/// </summary>
		public static string GetDefaultTemplateName(Widget widget, string defTemplate) {
			string oldkey = "LT " + widget.Name;
			// A non-empty value stored under "LT " plus the widget name is copied into the
			// Defaults store and those registry entries are then removed, so later calls read the
			// Defaults store, with defTemplate as its fallback.
			string diskVal = BelbeNix.Charts.Registry.GetSetting(oldkey, "");
			if (diskVal != "") {
				SetDefaultTemplateName(widget, diskVal);
				BelbeNix.Charts.Registry.DeleteWithPrefix(oldkey);
				return diskVal;
			} else {
				return Defaults.GetDefault(widget.WidgetRegistryPath, widget.DefaultsRegKey,
					Setting.LevelTemplateName, typeof(string), defTemplate) as string;
			}
		}
		public static void SetDefaultTemplateName(Widget widget, string templateName) {
			// Persists the name through DefaultItem under the widget's registry path and defaults
			// key; no check is made that a template of that name exists.
			DefaultItem item = new DefaultItem(Setting.LevelTemplateName, typeof(string),
				templateName, "", "", widget.WidgetRegistryPath, widget.DefaultsRegKey);
			item.SaveAsDefaultSettings();
		}

		/// <summary>
		/// Returns the default template based upon the given category.
		/// </summary>
		/// <param name="cat">Category of the template to be loaded.</param>
		/// <param name="def">Default values if the specified template cannot be found.</param>
		/// <returns></returns>
		public static LevelCollection GetDefaultTemplate(Widget widget, LevelCategory cat,
			string defTempName, LevelCollection def) {
			// Reads every template file of the category on each call. If the default name is not
			// found, def is returned, or when def is null a two-level 0 and 100 collection with
			// blue pens.
			LevelTemplates templates = LoadTemplates(cat);
			string name = GetDefaultTemplateName(widget, defTempName);
			if (templates.Contains(name)) {
				return templates[name];
			} else {
				return (def == null) ? new LevelCollection(new double[] {0, 100}) : def;
			}
		}
	}
	#endregion
}
