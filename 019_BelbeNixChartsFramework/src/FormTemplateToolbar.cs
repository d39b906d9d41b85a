/*
 * Edits the list of chart template shortcuts that is kept in the registry for the template
 * toolbar. The constructor loads the Templates FavIconCollection into an owner-drawn list box, and
 * selecting a row copies that FavIcon's file, abbreviation and colour into the detail panel
 * through UpdateItemUI. Edits, moves, adds and deletes change the FavIcon objects held in the list
 * box directly, and each one calls PropertyChanged, which enables Apply and repaints the list.
 * Nothing is saved until ApplyChanges rebuilds a collection in list order, writes it to the
 * registry and refreshes the main window's template toolbar.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

using Microsoft.Win32;

using BelbeNix;
using BelbeNix.Charts;
using BelbeNix.Controls;

namespace BelbeNix.ChartsFramework
{
	// Form to manage toolbars from indicator
	public class FormTemplateToolbar : System.Windows.Forms.Form
	{
		#region Private Fields --------------------------------------------------

		/// <summary>
		/// Supplies the selected chart form, used by the save-current button, and the main MDI
		/// form, whose template toolbar is refreshed on apply.
		/// </summary>
		private AppRoot _appRoot;

		private System.Windows.Forms.Panel panelBottom;
		private System.Windows.Forms.Panel panelLeft;
		private System.Windows.Forms.Splitter splitter;
		private System.Windows.Forms.Panel panelRight;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ListBox listTemplates;
		private System.Windows.Forms.Button cmdOK;
		private System.Windows.Forms.Button cmdCancel;
		private System.Windows.Forms.OpenFileDialog openFileDialog;

		private System.Windows.Forms.Panel panelItem;
		private System.Windows.Forms.Button cmdMoveDown;
		private System.Windows.Forms.Button cmdMoveUp;
		private BelbeNix.Controls.ColorBox colorToolbarColor;
		private System.Windows.Forms.Label lblToolbarColor;
		private System.Windows.Forms.TextBox txtToolbarAbbrev;
		private System.Windows.Forms.Label lblToolbarAbbrev;
		private System.Windows.Forms.TextBox txtFile;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button cmdAdd;
		private System.Windows.Forms.Button cmdDelete;
		private System.Windows.Forms.Button cmdSaveCurrent;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.Button cmdApply;
		private System.ComponentModel.IContainer components;

		// Default colour for a template toolbar icon
		private readonly Color DefaultTemplateIconColor = Color.Red;

		#endregion

		#region Constructor -----------------------------------------------------

		public FormTemplateToolbar(AppRoot appRoot)
		{
			_appRoot = appRoot;

			InitializeComponent();

			// Sizes each owner-drawn row from the measured font height plus 5 pixels, replacing
			// the designer's fixed 17, so the text drawn 2 pixels below the row top fits.
			listTemplates.ItemHeight = TextRenderer.MeasureText ("TEST", listTemplates.Font).Height + 5;

			Icon = Preferences.AppIcon;
			Themes.ApplyThemes (this);

			// Load from registry
			FavIconCollection col = FavIconCollection.LoadFromRegistry (FavGroup.Templates);

			// The list holds the FavIcon objects themselves. Selecting index 0 raises
			// SelectedIndexChanged, which fills the detail panel for the first template.
			listTemplates.Items.AddRange (col.ToArray());
			if (listTemplates.Items.Count > 0)
				listTemplates.SelectedIndex = 0;

			// Saving the current chart needs an open chart form, and this is checked only once,
			// when the form is built.
			cmdSaveCurrent.Enabled = _appRoot.SelectedChartForm != null;
		}
		#endregion


		#region Dispose ---------------------------------------------------------
		protected override void Dispose (bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose (disposing);
		}
		#endregion Dispose


		#region Component Designer generated code
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.panelLeft = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.listTemplates = new System.Windows.Forms.ListBox();
			this.splitter = new System.Windows.Forms.Splitter();
			this.panelRight = new System.Windows.Forms.Panel();
			this.panelItem = new System.Windows.Forms.Panel();
			this.cmdMoveDown = new System.Windows.Forms.Button();
			this.cmdMoveUp = new System.Windows.Forms.Button();
			this.colorToolbarColor = new BelbeNix.Controls.ColorBox();
			this.lblToolbarColor = new System.Windows.Forms.Label();
			this.txtToolbarAbbrev = new System.Windows.Forms.TextBox();
			this.lblToolbarAbbrev = new System.Windows.Forms.Label();
			this.txtFile = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.panelBottom = new System.Windows.Forms.Panel();
			this.cmdApply = new System.Windows.Forms.Button();
			this.cmdSaveCurrent = new System.Windows.Forms.Button();
			this.cmdDelete = new System.Windows.Forms.Button();
			this.cmdAdd = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.cmdOK = new System.Windows.Forms.Button();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.panelLeft.SuspendLayout();
			this.panelRight.SuspendLayout();
			this.panelItem.SuspendLayout();
			this.panelBottom.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelLeft
			// 
			this.panelLeft.Controls.Add(this.label1);
			this.panelLeft.Controls.Add(this.listTemplates);
			this.panelLeft.Dock = System.Windows.Forms.DockStyle.Left;
			this.panelLeft.Location = new System.Drawing.Point(0, 0);
			this.panelLeft.Name = "panelLeft";
			this.panelLeft.Size = new System.Drawing.Size(200, 371);
			this.panelLeft.TabIndex = 0;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(5, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(96, 16);
			this.label1.TabIndex = 3;
			this.label1.Text = "Template Toolbar:";
			// 
			// listTemplates
			// 
			this.listTemplates.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.listTemplates.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.listTemplates.ItemHeight = 17;
			this.listTemplates.Location = new System.Drawing.Point(5, 32);
			this.listTemplates.Name = "listTemplates";
			this.listTemplates.Size = new System.Drawing.Size(190, 310);
			this.listTemplates.TabIndex = 2;
			this.listTemplates.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.listTemplates_DrawItem);
			this.listTemplates.SelectedIndexChanged += new System.EventHandler(this.listTemplates_SelectedIndexChanged);
			// 
			// splitter
			// 
			this.splitter.Location = new System.Drawing.Point(200, 0);
			this.splitter.Name = "splitter";
			this.splitter.Size = new System.Drawing.Size(4, 371);
			this.splitter.TabIndex = 1;
			this.splitter.TabStop = false;
			// 
			// panelRight
			// 
			this.panelRight.Controls.Add(this.panelItem);
			this.panelRight.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelRight.Location = new System.Drawing.Point(204, 0);
			this.panelRight.Name = "panelRight";
			this.panelRight.Size = new System.Drawing.Size(548, 371);
			this.panelRight.TabIndex = 2;
			// 
			// panelItem
			// 
			this.panelItem.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.panelItem.Controls.Add(this.cmdMoveDown);
			this.panelItem.Controls.Add(this.cmdMoveUp);
			this.panelItem.Controls.Add(this.colorToolbarColor);
			this.panelItem.Controls.Add(this.lblToolbarColor);
			this.panelItem.Controls.Add(this.txtToolbarAbbrev);
			this.panelItem.Controls.Add(this.lblToolbarAbbrev);
			this.panelItem.Controls.Add(this.txtFile);
			this.panelItem.Controls.Add(this.label2);
			this.panelItem.Location = new System.Drawing.Point(8, 16);
			this.panelItem.Name = "panelItem";
			this.panelItem.Size = new System.Drawing.Size(536, 176);
			this.panelItem.TabIndex = 22;
			// 
			// cmdMoveDown
			// 
			this.cmdMoveDown.Location = new System.Drawing.Point(0, 136);
			this.cmdMoveDown.Name = "cmdMoveDown";
			this.cmdMoveDown.Size = new System.Drawing.Size(72, 24);
			this.cmdMoveDown.TabIndex = 27;
			this.cmdMoveDown.Text = "Move Down";
			this.toolTip.SetToolTip(this.cmdMoveDown, "Move template down list (right on toolbar)");
			this.cmdMoveDown.Click += new System.EventHandler(this.cmdMoveDown_Click);
			// 
			// cmdMoveUp
			// 
			this.cmdMoveUp.Location = new System.Drawing.Point(0, 104);
			this.cmdMoveUp.Name = "cmdMoveUp";
			this.cmdMoveUp.Size = new System.Drawing.Size(72, 24);
			this.cmdMoveUp.TabIndex = 26;
			this.cmdMoveUp.Text = "Move Up";
			this.toolTip.SetToolTip(this.cmdMoveUp, "Move template up list (left on toolbar)");
			this.cmdMoveUp.Click += new System.EventHandler(this.cmdMoveUp_Click);
			// 
			// colorToolbarColor
			// 
			this.colorToolbarColor.Color = System.Drawing.Color.Blue;
			this.colorToolbarColor.Location = new System.Drawing.Point(112, 72);
			this.colorToolbarColor.Name = "colorToolbarColor";
			this.colorToolbarColor.Size = new System.Drawing.Size(56, 24);
			this.colorToolbarColor.TabIndex = 25;
			this.colorToolbarColor.ColorChanged += new System.EventHandler(this.colorToolbarColor_ColorChanged);
			// 
			// lblToolbarColor
			// 
			this.lblToolbarColor.Location = new System.Drawing.Point(0, 72);
			this.lblToolbarColor.Name = "lblToolbarColor";
			this.lblToolbarColor.Size = new System.Drawing.Size(96, 16);
			this.lblToolbarColor.TabIndex = 24;
			this.lblToolbarColor.Text = "Toolbar Colour:";
			// 
			// txtToolbarAbbrev
			// 
			this.txtToolbarAbbrev.Location = new System.Drawing.Point(112, 48);
			this.txtToolbarAbbrev.MaxLength = 5;
			this.txtToolbarAbbrev.Name = "txtToolbarAbbrev";
			this.txtToolbarAbbrev.Size = new System.Drawing.Size(50, 20);
			this.txtToolbarAbbrev.TabIndex = 23;
			this.toolTip.SetToolTip(this.txtToolbarAbbrev, "Text used for toolbar button");
			this.txtToolbarAbbrev.TextChanged += new System.EventHandler(this.txtToolbarAbbrev_TextChanged);
			// 
			// lblToolbarAbbrev
			// 
			this.lblToolbarAbbrev.Location = new System.Drawing.Point(0, 48);
			this.lblToolbarAbbrev.Name = "lblToolbarAbbrev";
			this.lblToolbarAbbrev.Size = new System.Drawing.Size(112, 16);
			this.lblToolbarAbbrev.TabIndex = 22;
			this.lblToolbarAbbrev.Text = "Toolbar Abbreviation:";
			// 
			// txtFile
			// 
			this.txtFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txtFile.Location = new System.Drawing.Point(0, 16);
			this.txtFile.Name = "txtFile";
			this.txtFile.ReadOnly = true;
			this.txtFile.Size = new System.Drawing.Size(536, 20);
			this.txtFile.TabIndex = 20;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(0, 0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(160, 16);
			this.label2.TabIndex = 19;
			this.label2.Text = "Template File:";
			// 
			// openFileDialog
			// 
			this.openFileDialog.Filter = "Template (*.bct)|*.bct";
			// 
			// panelBottom
			// 
			this.panelBottom.Controls.Add(this.cmdApply);
			this.panelBottom.Controls.Add(this.cmdSaveCurrent);
			this.panelBottom.Controls.Add(this.cmdDelete);
			this.panelBottom.Controls.Add(this.cmdAdd);
			this.panelBottom.Controls.Add(this.cmdCancel);
			this.panelBottom.Controls.Add(this.cmdOK);
			this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelBottom.Location = new System.Drawing.Point(0, 371);
			this.panelBottom.Name = "panelBottom";
			this.panelBottom.Size = new System.Drawing.Size(752, 71);
			this.panelBottom.TabIndex = 17;
			// 
			// cmdApply
			// 
			this.cmdApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdApply.Enabled = false;
			this.cmdApply.Location = new System.Drawing.Point(672, 40);
			this.cmdApply.Name = "cmdApply";
			this.cmdApply.Size = new System.Drawing.Size(72, 24);
			this.cmdApply.TabIndex = 6;
			this.cmdApply.Text = "Apply";
			this.cmdApply.Click += new System.EventHandler(this.cmdApply_Click);
			// 
			// cmdSaveCurrent
			// 
			this.cmdSaveCurrent.Location = new System.Drawing.Point(16, 40);
			this.cmdSaveCurrent.Name = "cmdSaveCurrent";
			this.cmdSaveCurrent.Size = new System.Drawing.Size(152, 24);
			this.cmdSaveCurrent.TabIndex = 5;
			this.cmdSaveCurrent.Text = "Save and add current...";
			this.toolTip.SetToolTip(this.cmdSaveCurrent, "Save current chart as a template and add to toolbar");
			this.cmdSaveCurrent.Click += new System.EventHandler(this.cmdSaveCurrent_Click);
			// 
			// cmdDelete
			// 
			this.cmdDelete.Location = new System.Drawing.Point(96, 8);
			this.cmdDelete.Name = "cmdDelete";
			this.cmdDelete.Size = new System.Drawing.Size(72, 24);
			this.cmdDelete.TabIndex = 4;
			this.cmdDelete.Text = "Delete";
			this.toolTip.SetToolTip(this.cmdDelete, "Delete the selected template");
			this.cmdDelete.Click += new System.EventHandler(this.cmdDelete_Click);
			// 
			// cmdAdd
			// 
			this.cmdAdd.Location = new System.Drawing.Point(16, 8);
			this.cmdAdd.Name = "cmdAdd";
			this.cmdAdd.Size = new System.Drawing.Size(72, 24);
			this.cmdAdd.TabIndex = 3;
			this.cmdAdd.Text = "Add...";
			this.toolTip.SetToolTip(this.cmdAdd, "Add an existing template file to the toolbar");
			this.cmdAdd.Click += new System.EventHandler(this.cmdAdd_Click);
			// 
			// cmdCancel
			// 
			this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.Location = new System.Drawing.Point(592, 40);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(72, 24);
			this.cmdCancel.TabIndex = 2;
			this.cmdCancel.Text = "Cancel";
			this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
			// 
			// cmdOK
			// 
			this.cmdOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.cmdOK.Location = new System.Drawing.Point(512, 40);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.Size = new System.Drawing.Size(72, 24);
			this.cmdOK.TabIndex = 0;
			this.cmdOK.Text = "OK";
			this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
			// 
			// FormTemplateToolbar
			// 
			this.AcceptButton = this.cmdOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(752, 442);
			this.Controls.Add(this.panelRight);
			this.Controls.Add(this.splitter);
			this.Controls.Add(this.panelLeft);
			this.Controls.Add(this.panelBottom);
			this.MinimumSize = new System.Drawing.Size(480, 329);
			this.Name = "FormTemplateToolbar";
			this.Text = "Template Toolbar";
			this.panelLeft.ResumeLayout(false);
			this.panelRight.ResumeLayout(false);
			this.panelItem.ResumeLayout(false);
			this.panelItem.PerformLayout();
			this.panelBottom.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion


		#region Button event handlers -------------------------------------------

		// Apply changes
		private void ApplyChanges()
		{
			// Build collection
			FavIconCollection col = new FavIconCollection();
			// The list order becomes the saved order, so moves and deletes are captured by
			// rebuilding the collection from the list.
			foreach (FavIcon fi in listTemplates.Items)
				col.Add (fi);

			// Save to registry
			col.SaveToRegistry (FavGroup.Templates);

			// Update toolbar immediately
			_appRoot.FormMDI.UpdateTemplatesToolbar (false);

			// Disable until state changed
			cmdApply.Enabled = false;
		}


		private void cmdOK_Click(object sender, System.EventArgs e)
		{
			// An enabled Apply button also marks unsaved changes, so OK writes to the registry
			// only when something was changed.
			if (cmdApply.Enabled)
				ApplyChanges();

			Close();
		}


		private void cmdCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void cmdApply_Click(object sender, System.EventArgs e)
		{
			ApplyChanges();
		}


		/// <summary>
		/// Builds a new entry for a template file. For example, a path ending in "Weekly Bars.bct"
		/// gives the name "Weekly Bars", and its label comes from MakeAbbrevLabel. The entry is
		/// appended, selected and marked as a pending change.
		/// </summary>
		private void AddTemplateFile (string path)
		{
			string name = Path.GetFileNameWithoutExtension (path);

			// Add to the favourites list
			FavIcon fi = new FavIcon (FavGroup.Templates, path, name);
			fi.Color = DefaultTemplateIconColor;
			fi.Label = FavIcon.MakeAbbrevLabel (name);

			// Add to options list
			int index = listTemplates.Items.Add (fi);
			// Selecting the new row moves the detail panel to it.
			listTemplates.SelectedIndex = index;

			listTemplates.Invalidate();
			UpdateItemUI();

			// A new item counts as an unsaved change until it is applied.
			PropertyChanged();
		}


		#endregion Button event handlers


		private void listTemplates_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			UpdateItemUI();
		}

		// Listing item
		private void listTemplates_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
		{
			Graphics g = e.Graphics;

			e.DrawBackground();

			// Draw colour and name
			if (e.Index != -1)
			{
				// Each row is a FavIcon, so the name and the coloured label come straight from the
				// stored object.
				FavIcon fi = (FavIcon) listTemplates.Items[e.Index];

				using (StringFormat sf = new StringFormat())
				{
					using (Brush brush = new SolidBrush(fi.Color))
					{
						using (Brush textBrush = new SolidBrush(e.ForeColor))
						{
							// Make way for icon
							int split = 40;

							// But only if there's space
							float w = Math.Min (split, (float) e.Bounds.Width);

							// Clip region has to go right of space as well
							Rectangle clip = new Rectangle (e.Bounds.Left, e.Bounds.Top, (int) w, e.Bounds.Height);

							// Fills the 40-pixel icon strip with the control colour only on
							// unselected rows; selected rows keep the highlight drawn by
							// DrawBackground. On a row narrower than 40 pixels, the strip is cut
							// to the row width.
							if ((e.State & DrawItemState.Selected) != DrawItemState.Selected)
								g.FillRectangle (SystemBrushes.Control, clip);

							// Draw text
							sf.Trimming = StringTrimming.EllipsisCharacter;
							// The name starts 41 pixels from the row's left edge, just past the
							// icon strip.
							g.DrawString (fi.Name, listTemplates.Font, textBrush, e.Bounds.Left + split + 1, 2 + e.Bounds.Top);

							// Draw icon
							sf.Trimming = StringTrimming.None;
							sf.Alignment = StringAlignment.Center;
							// Clipping to the strip keeps a long label from running into the name.
							// The label is centred 20 pixels in from the left edge.
							g.SetClip (clip);
							g.DrawString (fi.Label, listTemplates.Font, brush, e.Bounds.Left + split/2, 2 + e.Bounds.Top, sf);

							// Restores the clip to the whole row so the focus rectangle below is
							// not cut off.
							g.SetClip (e.Bounds);
						}
					}
				}
			}

			e.DrawFocusRectangle();
		}


		#region Toolbars --------------------------------------------------------

		/// <summary>
		/// Pairs a template file with an abbreviation. Name strips the folder and extension, and
		/// returns an empty string when File is null.
		/// </summary>
		private class TemplateInfo
		{
			public string File;
			public string Abbrev;

			public string Name
			{
				get
				{
					return File == null ? "" : Path.GetFileNameWithoutExtension (File);
				}
			}
		}

		#endregion Toolbars


		#region Event handlers --------------------------------------------------
		// Icon changed
		private void colorToolbarColor_ColorChanged(object sender, System.EventArgs e)
		{
			// With no row selected, there is no FavIcon to receive the colour.
			if (listTemplates.SelectedIndex == -1)
				return;
	
			FavIcon fi = (FavIcon) listTemplates.Items[listTemplates.SelectedIndex];
			fi.Color = colorToolbarColor.Color;

			PropertyChanged();
		}


		private void txtToolbarAbbrev_TextChanged(object sender, System.EventArgs e)
		{
			if (listTemplates.SelectedIndex == -1)
				return;
	
			FavIcon fi = (FavIcon) listTemplates.Items[listTemplates.SelectedIndex];
			// Writes straight into the selected FavIcon, so the list shows the change after the
			// repaint; the registry changes only on apply.
			fi.Label = txtToolbarAbbrev.Text;

			PropertyChanged();
		}

		#endregion Event handlers



		private void cmdMoveUp_Click(object sender, System.EventArgs e)
		{
			int n = listTemplates.SelectedIndex;
			// At the top row this asks for index -1, which MoveItem rejects.
			MoveItem (n, n-1);
		}

		private void cmdMoveDown_Click(object sender, System.EventArgs e)
		{
			int n = listTemplates.SelectedIndex;
			MoveItem (n, n+1);
		}


		private void MoveItem (int from, int to)
		{
			// Both ends are range-checked. With 3 items and row 2 selected, moving down asks for
			// index 3 and nothing happens.
			if (from < 0 || from >= listTemplates.Items.Count)
				return;
			if (to < 0 || to >= listTemplates.Items.Count)
				return;

			// Removing and then inserting swaps neighbours correctly. For example, moving from 1
			// to 0 removes row 1 and inserts it at 0.
			object o = listTemplates.Items[from];
			listTemplates.Items.RemoveAt (from);
			listTemplates.Items.Insert (to, o);
			// Keeps the moved item selected so it can be moved again.
			listTemplates.SelectedIndex = to;

			UpdateItemUI();
			PropertyChanged();
		}


		// Handle property update.
		// Mark as changed and allow (require) apply.
		private void PropertyChanged()
		{
			// Apply stays enabled until ApplyChanges clears it.
			cmdApply.Enabled = true;
			listTemplates.Invalidate();
		}


		// Sync up item UI
		private void UpdateItemUI()
		{
			// The detail panel is disabled when no row is selected.
			bool selected = (listTemplates.SelectedIndex != -1);
			panelItem.Enabled = selected;

			cmdMoveUp.Enabled = listTemplates.SelectedIndex > 0;
			// With 3 items and row 2 selected, Move Down is disabled. With no selection (-1), Move
			// Up is disabled.
			cmdMoveDown.Enabled = listTemplates.SelectedIndex < listTemplates.Items.Count-1;

			if (selected)
			{
				FavIcon fi = (FavIcon) listTemplates.Items[listTemplates.SelectedIndex];
				txtToolbarAbbrev.Text = fi.Label;
				colorToolbarColor.Color = fi.Color;
				// Data is the path passed to the FavIcon constructor for items added here.
				txtFile.Text = fi.Data;
			}
		}


		private void cmdAdd_Click(object sender, System.EventArgs e)
		{
			// Restore last-accessed template directory.
			string path = FileHelpers.DefaultPath ("ChartTemplate", "*");
			// Opens the dialog in the folder of the last template path that was remembered.
			openFileDialog.InitialDirectory = Path.GetDirectoryName (path);

			if (openFileDialog.ShowDialog() == DialogResult.Cancel)
				return;

			try
			{
				// Accepts a file only if it deserialises to a Chart. The last-used folder is
				// remembered only when the file is accepted.
				if (Misc.LoadSerialiseObject (openFileDialog.FileName) is BelbeNix.Charts.Chart)
				{
					FileHelpers.RememberPath (openFileDialog, "ChartTemplate");
					AddTemplateFile (openFileDialog.FileName);
				}
				else
				{
					MessageBox.Show ("This is not a valid BullCharts template file.", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
			catch (ApplicationException ex)
			{
				// ApplicationException messages are shown as warnings.
				MessageBox.Show (ex.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			catch {}	// Ignore deserialisation 'expected' exceptions
		}

		private void cmdDelete_Click(object sender, System.EventArgs e)
		{
			int n = listTemplates.SelectedIndex;
			if (n == -1)
				return;
			listTemplates.Items.RemoveAt (n);

			// Limit current item
			if (n >= listTemplates.Items.Count)
				n = listTemplates.Items.Count-1;
			// Keeps the selection in range after a removal. Deleting row 2 of 3 leaves 2 items and
			// selects row 1. Deleting the only item sets -1, which clears the selection.
			listTemplates.SelectedIndex = n;

			PropertyChanged();
		}


		// Save current chart and add to the list
		private void cmdSaveCurrent_Click(object sender, System.EventArgs e)
		{
			if (_appRoot.SelectedChartForm == null)
				return;

			// A null path adds nothing to the list.
			string path = _appRoot.SelectedChartForm.PromptSaveAsTemplate();
			if (path != null)
				AddTemplateFile (path);
		}

	}
}
