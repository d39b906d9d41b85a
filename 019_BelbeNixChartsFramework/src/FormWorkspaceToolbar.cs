/*
 * Dialog for editing the ordered list of workspace toolbar icons. The constructor loads the saved
 * icons from the registry into an owner-drawn list box. The add, delete and move buttons and the
 * abbreviation and colour editors change the FavIcon objects held in that list directly, then call
 * PropertyChanged, which enables Apply as an unsaved-changes flag. ApplyChanges writes the list
 * back to the registry in display order, asks the main window to rebuild its workspace toolbar,
 * and clears the flag. OK applies only when the flag is set; Cancel closes without writing.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using BelbeNix.Utils;
using BelbeNix.Controls;
using DevComponents.DotNetBar;
using Path = System.IO.Path;

namespace BelbeNix.ChartsFramework
{
	public class FormWorkspaceToolbar : System.Windows.Forms.Form
	{
		#region Private fields
		private AppRoot _appRoot;
		private System.Windows.Forms.Panel panelBottom;
		private System.Windows.Forms.Panel panelLeft;
		private System.Windows.Forms.Splitter splitter;
		private System.Windows.Forms.Panel panelRight;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ListBox listWorkspaces;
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

		#endregion

		/// <summary>
		/// Colour given to icons added by AddWorkspaceFile, replacing the blue that the FavIcon
		/// constructor sets.
		/// </summary>
		private readonly Color DefaultWorkspaceIconColor = Color.Red;

		public FormWorkspaceToolbar(AppRoot appRoot)
		{

			_appRoot = appRoot;

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//hack to fix a weird problem when it comes to measuring text the first time
			this.listWorkspaces.ItemHeight = TextRenderer.MeasureText("TEST", this.listWorkspaces.Font).Height + 5;

			Icon = Preferences.AppIcon;
			BelbeNix.Controls.Themes.ApplyThemes(this);

			// Show all icons
			FavIconCollection src = FavIconCollection.LoadFromRegistry(FavGroup.Workspaces);
			// LoadFromRegistry wraps any read failure in an ApplicationException, which is not
			// caught here and so propagates out of the constructor.
			listWorkspaces.Items.AddRange(src.ToArray());

			// Selecting the first item raises SelectedIndexChanged, so UpdateItemUI fills the
			// editor panel from that item.
			if (listWorkspaces.Items.Count != 0)
				listWorkspaces.SelectedIndex = 0;

			// Save and add current needs an open chart; cmdSaveCurrent_Click repeats this check at
			// click time.
			cmdSaveCurrent.Enabled = _appRoot.SelectedChartForm != null;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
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
			this.components = new System.ComponentModel.Container();
			this.panelLeft = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.listWorkspaces = new System.Windows.Forms.ListBox();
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
			this.panelLeft.Controls.Add(this.listWorkspaces);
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
			this.label1.Size = new System.Drawing.Size(110, 16);
			this.label1.TabIndex = 3;
			this.label1.Text = "Workspace Toolbar:";
			// 
			// listWorkspaces
			// 
			this.listWorkspaces.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
			this.listWorkspaces.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.listWorkspaces.ItemHeight = 17;
			this.listWorkspaces.Location = new System.Drawing.Point(5, 32);
			this.listWorkspaces.Name = "listWorkspaces";
			this.listWorkspaces.Size = new System.Drawing.Size(190, 310);
			this.listWorkspaces.TabIndex = 2;
			this.listWorkspaces.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.listWorkspaces_DrawItem);
			this.listWorkspaces.SelectedIndexChanged += new System.EventHandler(this.listWorkspaces_SelectedIndexChanged);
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
			this.panelItem.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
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
			this.txtFile.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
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
			this.label2.Text = "Workspace File:";
			// 
			// openFileDialog
			// 
			this.openFileDialog.Filter = "Workspace (*.bw)|*.bw";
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
			this.cmdApply.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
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
			this.cmdCancel.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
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
			this.cmdOK.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.cmdOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.cmdOK.Location = new System.Drawing.Point(512, 40);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.Size = new System.Drawing.Size(72, 24);
			this.cmdOK.TabIndex = 0;
			this.cmdOK.Text = "OK";
			this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
			// 
			// FormWorkspaceToolbar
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
			this.Name = "FormWorkspaceToolbar";
			this.Text = "Workspace Toolbar";
			this.panelLeft.ResumeLayout(false);
			this.panelRight.ResumeLayout(false);
			this.panelItem.ResumeLayout(false);
			this.panelItem.PerformLayout();
			this.panelBottom.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Rebuilds a FavIconCollection from the list box items in display order, so list position
		/// becomes toolbar position. It stores the collection under the workspace prefix and
		/// refreshes the main window's toolbar. Disabling Apply afterwards resets the
		/// unsaved-changes flag that cmdOK_Click checks.
		/// </summary>
		private void ApplyChanges()
		{
			FavIconCollection list = new FavIconCollection();

			foreach (FavIcon item in listWorkspaces.Items)
				list.Add(item);

			list.SaveToRegistry(FavGroup.Workspaces);

			_appRoot.FormMDI.UpdateWorkspacesToolbar(false);

			cmdApply.Enabled = false;
		}

		private void cmdOK_Click(object sender, System.EventArgs e)
		{
			// Apply being enabled means some changes are not yet saved; OK saves them before
			// closing, while Cancel closes without saving.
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

		#region List Manipulation

		/// <summary>
		/// Builds an icon whose data is the full path and whose name is the file name without
		/// extension. For example, "C:\Work\daily.bw" gives the name "daily" and, since it has no
		/// space, the label "DAI". The new item is appended, selected and shown in the editor, and
		/// Apply is enabled.
		/// </summary>
		private void AddWorkspaceFile(string path)
		{
			string name = Path.GetFileNameWithoutExtension(path);
			FavIcon item = new FavIcon(FavGroup.Workspaces, path, name);

			item.Color = DefaultWorkspaceIconColor;
			item.Label = FavIcon.MakeAbbrevLabel(name);

			int i = listWorkspaces.Items.Add(item);
			listWorkspaces.SelectedIndex = i;
			listWorkspaces.Invalidate();

			UpdateItemUI();

			PropertyChanged();
		}

		private void listWorkspaces_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			UpdateItemUI();
		}


		/// <summary>
		/// Each row has a fixed 40 pixel icon column on the left, filled with the control colour
		/// unless the row is selected. The label is centred at 20 pixels in the icon's colour and
		/// clipped to that column; the name is drawn in the row's text colour from pixel 41. Index
		/// -1 occurs for an empty list, and then only the background and focus rectangle are drawn.
		/// </summary>
		private void listWorkspaces_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
		{
			Graphics g = e.Graphics;

			e.DrawBackground();

			if (e.Index != -1)
			{
				FavIcon icon = (FavIcon)listWorkspaces.Items[e.Index];

				using (StringFormat fmt = new StringFormat())
				using (Brush iconBrush = new SolidBrush(icon.Color))
				using (Brush textBrush = new SolidBrush(e.ForeColor))
				{
					int midpoint = 40;

					// Narrow rows shrink the icon column: a 30 pixel row gives a 30 pixel column,
					// while a 190 pixel row keeps 40.
					float w = Math.Min(midpoint, e.Bounds.Width);
					Rectangle iconBgRect = new Rectangle(e.Bounds.Left, e.Bounds.Top, (int)w, e.Bounds.Height);

					if ((e.State & DrawItemState.Selected) != DrawItemState.Selected)
						g.FillRectangle(SystemBrushes.Control, iconBgRect);

					fmt.Trimming = StringTrimming.EllipsisCharacter;
					g.DrawString(icon.Name, listWorkspaces.Font,
						textBrush, e.Bounds.Left + midpoint + 1, 2 + e.Bounds.Top);

					fmt.Trimming = StringTrimming.None;
					fmt.Alignment = StringAlignment.Center;
					g.SetClip(iconBgRect);
					g.DrawString(icon.Label, listWorkspaces.Font,
						iconBrush, e.Bounds.Left + midpoint/2, 2 + e.Bounds.Top, fmt);

					// Restores the clip to the whole row so the focus rectangle drawn next is not
					// limited to the icon column.
					g.SetClip(e.Bounds);
				}
			}

			e.DrawFocusRectangle();
		}

		/// <summary>
		/// Writes the picked colour straight into the selected FavIcon object, so the list shows it
		/// at once while the registry copy changes only on Apply.
		/// </summary>
		private void colorToolbarColor_ColorChanged(object sender, System.EventArgs e)
		{
			if (listWorkspaces.SelectedIndex == -1)
				return;

			FavIcon icon = (FavIcon)listWorkspaces.Items[listWorkspaces.SelectedIndex];
			icon.Color = colorToolbarColor.Color;
			PropertyChanged();
		}

		/// <summary>
		/// Same pattern as the colour handler; MaxLength 5 on the text box caps the label length
		/// typed here.
		/// </summary>
		private void txtToolbarAbbrev_TextChanged(object sender, System.EventArgs e)
		{
			if (listWorkspaces.SelectedIndex == -1)
				return;

			FavIcon icon = (FavIcon)listWorkspaces.Items[listWorkspaces.SelectedIndex];
			icon.Label = txtToolbarAbbrev.Text;
			PropertyChanged();
		}

		private void cmdMoveUp_Click(object sender, System.EventArgs e)
		{
			int i = listWorkspaces.SelectedIndex;
			MoveItem(i, i - 1);
		}

		private void cmdMoveDown_Click(object sender, System.EventArgs e)
		{
			int i = listWorkspaces.SelectedIndex;
			MoveItem(i, i + 1);
		}

		/// <summary>
		/// Moves one item and keeps it selected. Either index outside 0..Count-1 makes this a
		/// no-op, which covers no selection (-1), moving the first item up and moving the last item
		/// down. For example, with three items, moving index 2 to 3 returns without change.
		/// </summary>
		private void MoveItem(int from, int to)
		{
			if (from < 0 || from >= listWorkspaces.Items.Count)
				return;

			if (to < 0 || to >= listWorkspaces.Items.Count)
				return;

			object selItem = listWorkspaces.Items[from];
			listWorkspaces.Items.RemoveAt(from);
			listWorkspaces.Items.Insert(to, selItem);
			listWorkspaces.SelectedIndex = to;

			UpdateItemUI();

			PropertyChanged();
		}

		private void PropertyChanged()
		{
			cmdApply.Enabled = true;
			listWorkspaces.Invalidate();
		}

		/// <summary>
		/// Syncs the editor panel and move buttons with the selection. Move Up is enabled only
		/// above index 0; MoveItem still checks both bounds itself. With no selection the panel is
		/// disabled and its fields keep the previous item's values.
		/// </summary>
		private void UpdateItemUI()
		{
			bool selected = listWorkspaces.SelectedIndex != -1;
			panelItem.Enabled = selected;
			cmdMoveUp.Enabled = listWorkspaces.SelectedIndex > 0;
			cmdMoveDown.Enabled = listWorkspaces.SelectedIndex < listWorkspaces.Items.Count - 1;

			if (selected)
			{
				FavIcon icon = (FavIcon)listWorkspaces.Items[listWorkspaces.SelectedIndex];
				txtToolbarAbbrev.Text = icon.Label;
				colorToolbarColor.Color = icon.Color;
				txtFile.Text = icon.Data;
			}
		}
		#endregion

		private void cmdAdd_Click(object sender, System.EventArgs e)
		{
			// Starts the file dialog in the workspaces folder by taking the default chart template
			// path and swapping "Templates" for "Workspaces" in it; Path.GetDirectoryName then
			// drops the "*" file part.
			string s = FileHelpers.DefaultPath("ChartTemplate", "*");
			s = s.Replace("Templates", "Workspaces");
			openFileDialog.InitialDirectory = Path.GetDirectoryName(s);
			if (openFileDialog.ShowDialog() == DialogResult.Cancel) return;

			// An ApplicationException is shown as a warning; any other exception is ignored.
			try
			{				
				FileHelpers.RememberPath(openFileDialog, "ChartWorkspace");	
				AddWorkspaceFile(openFileDialog.FileName);

			}
			catch (ApplicationException ee)
			{
				MessageBox.Show(ee.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			catch
			{
			}
		}

		/// <summary>
		/// After the selected item is removed, the selection stays at the same index, which now
		/// holds the next item, or moves to the new last item. Deleting the only item leaves index
		/// -1 and no selection.
		/// </summary>
		private void cmdDelete_Click(object sender, System.EventArgs e)
		{
			int i = listWorkspaces.SelectedIndex;
			if (i >= 0)
			{
				listWorkspaces.Items.RemoveAt(i);
				if (i >= listWorkspaces.Items.Count)
					i = listWorkspaces.Items.Count - 1;
				listWorkspaces.SelectedIndex = i;
				PropertyChanged();
			}
		}

		/// <summary>
		/// Saves the current workspace through the main window's save prompt and adds the saved
		/// file both to this list and to the workspace manager.
		/// </summary>
		private void cmdSaveCurrent_Click(object sender, System.EventArgs e)
		{
			if (_appRoot.SelectedChartForm == null)
				return;

            // Save the current file
            string path = _appRoot.FormMDI.PromptSaveWorkspaceAs();

            // A null or nonexistent path, as when the prompt is cancelled, ends the handler;
            // File.Exists returns false for null.
            if (!File.Exists(path))
                return;   // user aborted          

            AddWorkspaceFile(path);
            _appRoot.FormMDI.AddWorkspaceToManager(path, true);
        }

		/// <summary>
		/// Pairs a workspace file path with an abbreviation; Name is the file name without
		/// extension, or an empty string when File is null.
		/// </summary>
		private class WorkspaceInfo
		{
			public string File;
			public string Abbrev;
			public string Name
			{
				get
				{
					if (File != null)
						return System.IO.Path.GetFileNameWithoutExtension(File);
					else
						return "";
				}
			}
		}
	}
}
