/*
 * A Windows Forms user control for editing an ordered list of criteria. It keeps a private
 * CriteriaCollection in step with a list view: the item at each index carries the criterion at the
 * same index in its Tag. Buttons, the context menu, keyboard shortcuts and clicks in the icon
 * strip all edit through that pairing, then refresh the button and menu states and raise
 * CriteriaChanged. The Criteria property hands out clones and stores clones of whatever it is
 * given. Copy and paste use the clipboard under the CLIPBOARD_CRITERIA format name, and turning
 * Match All off adds the Importance and Required columns.
 */
using System;
using System.Data;
using System.Drawing;
using System.Resources;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using BelbeNix.Controls;
using BelbeNix.Common;
using BelbeNix.BullScript;

namespace BelbeNix.BullScan
{
	using Utils = BelbeNix.Common.Utils;
	// ====================================
	// CriteriaListEditor Class Declaration
	// ====================================
	[DefaultEvent("CriteriaChanged")]
	public class CriteriaListEditor : UserControl
	{
		/// <summary>
		/// InitializeComponent must run first, because every later line uses the controls it
		/// creates.
		/// </summary>
		public CriteriaListEditor()
		{
			InitializeComponent();

			// initialize data
			_criteria = new CriteriaCollection();

			// The field and the checkbox start out agreeing with the single Criteria column. The
			// MatchAll setter relies on this, since it returns early when the value is unchanged
			// and decides on columns by counting them.
			_matchAll = true;
			chkMatchAll.Checked = _matchAll;

			// check clipboard
			CheckClipboard();
			
			CheckEmptyLabel();

			// create columns
			colImportance = new ColumnHeader();
			// The two extra columns are created here but not added to the list view. The MatchAll
			// setter adds them when match-all is turned off and removes them when it is turned
			// back on.
			colImportance.Text = "Importance";
			colImportance.Width = 80;

			colRequired = new ColumnHeader();
			colRequired.Text = "Required";
			colRequired.Width = 60;


			// This runs after the extra columns exist, because it sets their widths as well.
			settingDynamicDpi();

			//apply themes
			BelbeNix.Controls.Themes.ApplyThemes(this);
		}
		/// <summary>
		/// Scales only when dpiScale is above 1, basing each width on the list view's current
		/// width. For example, a width of 610 at scale 1.5 gives the Criteria column
		/// (int)(610*0.7*1.5) = 640, and each extra column (int)(610*0.18*1.5) = 164. Icons are
		/// rebuilt at 16*1.5 = 24 pixels.
		/// </summary>
		private void settingDynamicDpi()
		{
			if (Utils.dpiScale > 1)
			{
				float width = 0.7f;
				colCriteria.Width = (int)(((listView.Width)* (width)) * Utils.dpiScale);

				float width2 = 0.18f;
				int w2 = (int)(((listView.Width) * (width2)) * Utils.dpiScale);
				colImportance.Width = w2;
				colRequired.Width = w2;
				int iconSize = (int)(16 * Utils.dpiScale);//onSizeChanged get new size
				listView.SmallImageList = Utils.resizeImagelist(imageList, new Size(iconSize, iconSize));
			}
			
		}
		
		// ========================
		// Public Member Properties
		// ========================
		public bool _showEmptyLabel;

		/// <summary>
		/// Handed to each editor dialog and used on paste to re-parse BullScript. It is hidden from
		/// the designer, so it must be set in code.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Parser Parser
		{
			get { return _parser; }
			set { _parser = value; }
		}

		/// <summary>
		/// The setter keeps the column count matched to the mode: one column while matching all,
		/// three otherwise. Assigning chkMatchAll.Checked fires CheckedChanged, which calls this
		/// setter again with the same value. The early return stops that recursion, but the handler
		/// still raises CriteriaChanged.
		/// </summary>
		private bool MatchAll
		{
			get { return _matchAll; }
			set
			{
				if (value == _matchAll) return;

				_matchAll = value;
				chkMatchAll.Checked = value;

				// check if we should show extra columns
				if (!_matchAll && listView.Columns.Count == 1)
				{
					// add extra columns
					listView.Columns.Add(colImportance);
					// Importance must land at column index 1 and Required at index 2, matching the
					// sub-item order in MakeListViewItem.
					listView.Columns.Add(colRequired);
				}
				else if (_matchAll && listView.Columns.Count == 3)
				{
					// remove extra columns
					listView.Columns.RemoveAt(2);
					// Index 2 is removed before index 1, so the second removal still points at the
					// right column.
					listView.Columns.RemoveAt(1);
				}
			}
		}

		/// <summary>
		/// The setter re-evaluates the help label at once, so changing it after construction takes
		/// effect immediately.
		/// </summary>
		public bool ShowEmptyLabel
		{
			get { return _showEmptyLabel; }
			set
			{ 
				// save reference
				_showEmptyLabel = value;

				// check the label
				CheckEmptyLabel();
			}
		}

		/// <summary>
		/// Hidden from the designer, so it is only set at run time.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CriteriaCollection Criteria
		{
			// Builds a new collection of clones on each call, so a caller who changes the result
			// does not touch the editor's stored criteria. MatchAll is copied across as well.
			get
			{
				// create return collection
				CriteriaCollection criteria = new CriteriaCollection();

				foreach (ICriteria criteriaItem in _criteria)
					criteria.Add(criteriaItem.Clone());

				// copy critieria collection properties
				criteria.MatchAll = MatchAll;

				// return result
				return criteria;
			}
			// Clears the stored list, copies MatchAll, then stores a clone of each incoming item
			// and rebuilds the list view. Copying MatchAll can add or remove columns and, through
			// the checkbox, raise CriteriaChanged.
			set
			{
				// check for null
				if (value == null && !this.DesignMode)
					throw new ArgumentNullException("Criteria");

				// clear criteria list
				_criteria.Clear();
				
				// copy flags
				MatchAll = value.MatchAll;

				// copy criteria
				foreach (ICriteria item in value)
					_criteria.Add(item.Clone());

				// update list view
				UpdateCriteriaList();
			}
		}

		/// <summary>
		/// The control's Text is the title label's text, not base UserControl text.
		/// </summary>
		public override string Text
		{
			get { return lblTitle.Text; }
			set { lblTitle.Text = value; }
		}

		/// <summary>
		/// Passed unchanged to the BasicCriteriaEditor dialogs opened by New and Edit.
		/// </summary>
		public string ScriptValidationPrefix
		{
			get { return _scriptValidationPrefix; }
			set { _scriptValidationPrefix = value; }
		}

		// ========================
		// Public Event Declaration
		// ========================
		public event EventHandler CriteriaChanged;

		// ============================
		// Public Static Field Decalredaitons
		// ============================
		public static string CLIPBOARD_CRITERIA = "BullScan Criteria";

		// ====================
		// Private Data Members
		// ====================
		private BelbeNix.BullScript.Parser _parser;
		/// <summary>
		/// Parallel to listView.Items: index i here matches item i there, whose Tag is this same
		/// object. Add, edit, delete, paste and MoveItem all update both sides at the same index.
		/// </summary>
		private CriteriaCollection _criteria;
		private bool _matchAll = true;
		private string _scriptValidationPrefix = "";
		/// <summary>
		/// Set when a mouse press falls in the icon strip, so that a double-click there toggles
		/// Enabled instead of opening the editor. It is cleared on every mouse-up.
		/// </summary>
		private bool _suppressDoubleClick;

		// =====================
		// Windows Form Diaglogs
		// =====================
		private System.Windows.Forms.ColumnHeader colRequired;
		private System.Windows.Forms.ColumnHeader colImportance;
		private System.Windows.Forms.Button cmdNew;
		private System.Windows.Forms.Button cmdEdit;
		private System.Windows.Forms.Button cmdCopy;
		private System.Windows.Forms.Button cmdDelete;
		private MoveableListView listView;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.ContextMenu mnuCriteria;
		private System.Windows.Forms.MenuItem mnuEdit;
		private System.Windows.Forms.MenuItem mnuCopy;
		private System.Windows.Forms.MenuItem mnuDelete;
		private System.Windows.Forms.MenuItem menuItem1;
		/// <summary>
		/// The digit in each importance item's name is the level ChangeImportance_Click assigns to
		/// it, from 9 (Highest) down to 1 (Lowest).
		/// </summary>
		private System.Windows.Forms.MenuItem mnuImportance9;
		private System.Windows.Forms.MenuItem mnuImportance8;
		private System.Windows.Forms.MenuItem mnuImportance7;
		private System.Windows.Forms.MenuItem mnuImportance6;
		private System.Windows.Forms.MenuItem mnuImportance5;
		private System.Windows.Forms.MenuItem mnuImportance4;
		private System.Windows.Forms.MenuItem mnuImportance3;
		private System.Windows.Forms.MenuItem mnuImportance2;
		private System.Windows.Forms.MenuItem mnuImportance1;
		private System.Windows.Forms.MenuItem mnuSep1;
		private System.Windows.Forms.MenuItem mnuRequired;
		private System.Windows.Forms.ColumnHeader colCriteria;
		private System.Windows.Forms.Button cmdPaste;
		private System.Windows.Forms.MenuItem mnuPaste;
		private System.Windows.Forms.MenuItem mnuEnabled;
		private System.Windows.Forms.CheckBox chkMatchAll;
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.Label lblHelp;
		private System.Windows.Forms.MenuItem mnuSep2;
		private System.Windows.Forms.MenuItem mnuMoveUp;
		private System.Windows.Forms.MenuItem mnuMoveDown;
		private System.Windows.Forms.Button cmdMoveUp;
		private System.Windows.Forms.Button cmdMoveDown;
		private System.ComponentModel.IContainer components;

		// ========================
		// Windows Form Designer
		// ========================
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CriteriaListEditor));
			this.listView = new BelbeNix.Controls.MoveableListView();
			this.colCriteria = new System.Windows.Forms.ColumnHeader();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.cmdNew = new System.Windows.Forms.Button();
			this.cmdEdit = new System.Windows.Forms.Button();
			this.cmdCopy = new System.Windows.Forms.Button();
			this.cmdDelete = new System.Windows.Forms.Button();
			this.mnuCriteria = new System.Windows.Forms.ContextMenu();
			this.mnuEdit = new System.Windows.Forms.MenuItem();
			this.mnuCopy = new System.Windows.Forms.MenuItem();
			this.mnuPaste = new System.Windows.Forms.MenuItem();
			this.mnuDelete = new System.Windows.Forms.MenuItem();
			this.mnuSep1 = new System.Windows.Forms.MenuItem();
			this.mnuEnabled = new System.Windows.Forms.MenuItem();
			this.mnuRequired = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.mnuImportance9 = new System.Windows.Forms.MenuItem();
			this.mnuImportance8 = new System.Windows.Forms.MenuItem();
			this.mnuImportance7 = new System.Windows.Forms.MenuItem();
			this.mnuImportance6 = new System.Windows.Forms.MenuItem();
			this.mnuImportance5 = new System.Windows.Forms.MenuItem();
			this.mnuImportance4 = new System.Windows.Forms.MenuItem();
			this.mnuImportance3 = new System.Windows.Forms.MenuItem();
			this.mnuImportance2 = new System.Windows.Forms.MenuItem();
			this.mnuImportance1 = new System.Windows.Forms.MenuItem();
			this.mnuSep2 = new System.Windows.Forms.MenuItem();
			this.mnuMoveUp = new System.Windows.Forms.MenuItem();
			this.mnuMoveDown = new System.Windows.Forms.MenuItem();
			this.cmdPaste = new System.Windows.Forms.Button();
			this.chkMatchAll = new System.Windows.Forms.CheckBox();
			this.lblTitle = new System.Windows.Forms.Label();
			this.lblHelp = new System.Windows.Forms.Label();
			this.cmdMoveUp = new System.Windows.Forms.Button();
			this.cmdMoveDown = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// listView
			// 
			this.listView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colCriteria});
			this.listView.FullRowSelect = true;
			this.listView.HideSelection = false;
			this.listView.Location = new System.Drawing.Point(0, 16);
			this.listView.Name = "listView";
			this.listView.Size = new System.Drawing.Size(610, 328);
			this.listView.SmallImageList = this.imageList;
			this.listView.TabIndex = 0;
			this.listView.UseCompatibleStateImageBehavior = false;
			this.listView.View = System.Windows.Forms.View.Details;
			this.listView.SelectedIndexChanged += new System.EventHandler(this.listView_SelectedIndexChanged);
			this.listView.DoubleClick += new System.EventHandler(this.listView_DoubleClick);
			this.listView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listView_KeyDown);
			this.listView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listView_MouseDown);
			this.listView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listView_MouseUp);
			// 
			// colCriteria
			// 
			this.colCriteria.Text = "Criteria";
			this.colCriteria.Width = 350;
			// 
			// imageList
			// 
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(204)))), ((int)(((byte)(204)))));
			this.imageList.Images.SetKeyName(0, "");
			this.imageList.Images.SetKeyName(1, "");
			this.imageList.Images.SetKeyName(2, "");
			// 
			// cmdNew
			// 
			this.cmdNew.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.cmdNew.Location = new System.Drawing.Point(0, 352);
			this.cmdNew.Name = "cmdNew";
			this.cmdNew.Size = new System.Drawing.Size(80, 24);
			this.cmdNew.TabIndex = 1;
			this.cmdNew.Text = "&New...";
			this.cmdNew.Click += new System.EventHandler(this.cmdNew_Click);
			// 
			// cmdEdit
			// 
			this.cmdEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.cmdEdit.Location = new System.Drawing.Point(88, 352);
			this.cmdEdit.Name = "cmdEdit";
			this.cmdEdit.Size = new System.Drawing.Size(80, 24);
			this.cmdEdit.TabIndex = 2;
			this.cmdEdit.Text = "&Edit...";
			this.cmdEdit.Click += new System.EventHandler(this.cmdEdit_Click);
			// 
			// cmdCopy
			// 
			this.cmdCopy.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.cmdCopy.Location = new System.Drawing.Point(176, 352);
			this.cmdCopy.Name = "cmdCopy";
			this.cmdCopy.Size = new System.Drawing.Size(80, 24);
			this.cmdCopy.TabIndex = 3;
			this.cmdCopy.Text = "&Copy";
			this.cmdCopy.Click += new System.EventHandler(this.cmdCopy_Click);
			// 
			// cmdDelete
			// 
			this.cmdDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.cmdDelete.Location = new System.Drawing.Point(352, 352);
			this.cmdDelete.Name = "cmdDelete";
			this.cmdDelete.Size = new System.Drawing.Size(80, 24);
			this.cmdDelete.TabIndex = 4;
			this.cmdDelete.Text = "&Delete";
			this.cmdDelete.Click += new System.EventHandler(this.cmdDelete_Click);
			// 
			// mnuCriteria
			// 
			this.mnuCriteria.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuEdit,
            this.mnuCopy,
            this.mnuPaste,
            this.mnuDelete,
            this.mnuSep1,
            this.mnuEnabled,
            this.mnuRequired,
            this.menuItem1,
            this.mnuSep2,
            this.mnuMoveUp,
            this.mnuMoveDown});
			// 
			// mnuEdit
			// 
			this.mnuEdit.Index = 0;
			this.mnuEdit.Text = "&Edit Criteria";
			this.mnuEdit.Click += new System.EventHandler(this.cmdEdit_Click);
			// 
			// mnuCopy
			// 
			this.mnuCopy.Index = 1;
			this.mnuCopy.Text = "&Copy Criteria";
			this.mnuCopy.Click += new System.EventHandler(this.cmdCopy_Click);
			// 
			// mnuPaste
			// 
			this.mnuPaste.Index = 2;
			this.mnuPaste.Text = "&Paste Criteria";
			this.mnuPaste.Click += new System.EventHandler(this.cmdPaste_Click);
			// 
			// mnuDelete
			// 
			this.mnuDelete.Index = 3;
			this.mnuDelete.Text = "&Delete Criteria";
			this.mnuDelete.Click += new System.EventHandler(this.cmdDelete_Click);
			// 
			// mnuSep1
			// 
			this.mnuSep1.Index = 4;
			this.mnuSep1.Text = "-";
			// 
			// mnuEnabled
			// 
			this.mnuEnabled.Index = 5;
			this.mnuEnabled.Text = "E&nabled";
			this.mnuEnabled.Click += new System.EventHandler(this.mnuEnabled_Click);
			// 
			// mnuRequired
			// 
			this.mnuRequired.Index = 6;
			this.mnuRequired.Text = "&Required";
			this.mnuRequired.Click += new System.EventHandler(this.mnuRequired_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 7;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuImportance9,
            this.mnuImportance8,
            this.mnuImportance7,
            this.mnuImportance6,
            this.mnuImportance5,
            this.mnuImportance4,
            this.mnuImportance3,
            this.mnuImportance2,
            this.mnuImportance1});
			this.menuItem1.Text = "&Importance";
			// 
			// mnuImportance9
			// 
			this.mnuImportance9.Index = 0;
			this.mnuImportance9.Text = "Highest";
			this.mnuImportance9.Click += new System.EventHandler(this.ChangeImportance_Click);
			// 
			// mnuImportance8
			// 
			this.mnuImportance8.Index = 1;
			this.mnuImportance8.Text = "Higher";
			this.mnuImportance8.Click += new System.EventHandler(this.ChangeImportance_Click);
			// 
			// mnuImportance7
			// 
			this.mnuImportance7.Index = 2;
			this.mnuImportance7.Text = "&High";
			this.mnuImportance7.Click += new System.EventHandler(this.ChangeImportance_Click);
			// 
			// mnuImportance6
			// 
			this.mnuImportance6.Index = 3;
			this.mnuImportance6.Text = "Medium-High";
			this.mnuImportance6.Click += new System.EventHandler(this.ChangeImportance_Click);
			// 
			// mnuImportance5
			// 
			this.mnuImportance5.Index = 4;
			this.mnuImportance5.Text = "&Medium";
			this.mnuImportance5.Click += new System.EventHandler(this.ChangeImportance_Click);
			// 
			// mnuImportance4
			// 
			this.mnuImportance4.Index = 5;
			this.mnuImportance4.Text = "Medium-Low";
			this.mnuImportance4.Click += new System.EventHandler(this.ChangeImportance_Click);
			// 
			// mnuImportance3
			// 
			this.mnuImportance3.Index = 6;
			this.mnuImportance3.Text = "&Low";
			this.mnuImportance3.Click += new System.EventHandler(this.ChangeImportance_Click);
			// 
			// mnuImportance2
			// 
			this.mnuImportance2.Index = 7;
			this.mnuImportance2.Text = "Lower";
			this.mnuImportance2.Click += new System.EventHandler(this.ChangeImportance_Click);
			// 
			// mnuImportance1
			// 
			this.mnuImportance1.Index = 8;
			this.mnuImportance1.Text = "Lowest";
			this.mnuImportance1.Click += new System.EventHandler(this.ChangeImportance_Click);
			// 
			// mnuSep2
			// 
			this.mnuSep2.Index = 8;
			this.mnuSep2.Text = "-";
			// 
			// mnuMoveUp
			// 
			this.mnuMoveUp.Index = 9;
			this.mnuMoveUp.Text = "Move &Up";
			this.mnuMoveUp.Click += new System.EventHandler(this.mnuMoveUp_Click);
			// 
			// mnuMoveDown
			// 
			this.mnuMoveDown.Index = 10;
			this.mnuMoveDown.Text = "Move Do&wn";
			this.mnuMoveDown.Click += new System.EventHandler(this.mnuMoveDown_Click);
			// 
			// cmdPaste
			// 
			this.cmdPaste.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.cmdPaste.Enabled = false;
			this.cmdPaste.Location = new System.Drawing.Point(264, 352);
			this.cmdPaste.Name = "cmdPaste";
			this.cmdPaste.Size = new System.Drawing.Size(80, 24);
			this.cmdPaste.TabIndex = 11;
			this.cmdPaste.Text = "&Paste";
			this.cmdPaste.Click += new System.EventHandler(this.cmdPaste_Click);
			// 
			// chkMatchAll
			// 
			this.chkMatchAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.chkMatchAll.Checked = true;
			this.chkMatchAll.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkMatchAll.Location = new System.Drawing.Point(506, 0);
			this.chkMatchAll.Name = "chkMatchAll";
			this.chkMatchAll.Size = new System.Drawing.Size(112, 16);
			this.chkMatchAll.TabIndex = 20;
			this.chkMatchAll.Text = "Match All Criteria";
			this.chkMatchAll.CheckedChanged += new System.EventHandler(this.chkMatchAll_CheckedChanged);
			// 
			// lblTitle
			// 
			this.lblTitle.Location = new System.Drawing.Point(0, 0);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(112, 16);
			this.lblTitle.TabIndex = 19;
			this.lblTitle.Text = "Scan Criteria:";
			// 
			// lblHelp
			// 
			this.lblHelp.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.lblHelp.BackColor = System.Drawing.SystemColors.Window;
			this.lblHelp.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.lblHelp.Location = new System.Drawing.Point(193, 172);
			this.lblHelp.Name = "lblHelp";
			this.lblHelp.Size = new System.Drawing.Size(224, 32);
			this.lblHelp.TabIndex = 29;
			this.lblHelp.Text = "Click New to add Criteria";
			this.lblHelp.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lblHelp.Visible = false;
			// 
			// cmdMoveUp
			// 
			this.cmdMoveUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.cmdMoveUp.Location = new System.Drawing.Point(440, 352);
			this.cmdMoveUp.Name = "cmdMoveUp";
			this.cmdMoveUp.Size = new System.Drawing.Size(80, 24);
			this.cmdMoveUp.TabIndex = 30;
			this.cmdMoveUp.Text = "Move &Up";
			this.cmdMoveUp.Click += new System.EventHandler(this.cmdMoveUp_Click);
			// 
			// cmdMoveDown
			// 
			this.cmdMoveDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.cmdMoveDown.Location = new System.Drawing.Point(528, 352);
			this.cmdMoveDown.Name = "cmdMoveDown";
			this.cmdMoveDown.Size = new System.Drawing.Size(80, 24);
			this.cmdMoveDown.TabIndex = 31;
			this.cmdMoveDown.Text = "Move &Down";
			this.cmdMoveDown.Click += new System.EventHandler(this.cmdMoveDown_Click);
			// 
			// CriteriaListEditor
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Controls.Add(this.cmdMoveDown);
			this.Controls.Add(this.cmdMoveUp);
			this.Controls.Add(this.lblHelp);
			this.Controls.Add(this.chkMatchAll);
			this.Controls.Add(this.lblTitle);
			this.Controls.Add(this.cmdNew);
			this.Controls.Add(this.cmdPaste);
			this.Controls.Add(this.cmdDelete);
			this.Controls.Add(this.cmdCopy);
			this.Controls.Add(this.cmdEdit);
			this.Controls.Add(this.listView);
			this.Name = "CriteriaListEditor";
			this.Size = new System.Drawing.Size(610, 376);
			this.ResumeLayout(false);

		}

		// ========================
		// Public Member Functions
		// ========================
		protected override void Dispose(bool disposing)
		{
			// check for designer
			if (disposing && components != null) 
			{
				components.Dispose();
			}

			// dispose of base components
			base.Dispose(disposing);
		}

		/// <summary>
		/// Only in design mode, draws a red outline. The -1 keeps the right and bottom edges inside
		/// the client area.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			if (this.DesignMode)
			{
				e.Graphics.DrawRectangle(Pens.Red, 0, 0, this.Width - 1, this.Height - 1);
			}

			base.OnPaint (e);
		}

		/// <summary>
		/// The help label is hidden while the dialog is open. CheckEmptyLabel at the end shows it
		/// again if the list is still empty, for example after Cancel.
		/// </summary>
		private void cmdNew_Click(object sender, System.EventArgs e)
		{
			// hide the help label
			lblHelp.Visible = false;

			// use basic editor
			using (BasicCriteriaEditor editor = new BasicCriteriaEditor())
			{
				// init form
				editor.MatchAll = MatchAll;
				editor.Parser = Parser;
				editor.ScriptValidationPrefix = ScriptValidationPrefix;

				// show the form
				if (editor.ShowDialog(this.ParentForm) == DialogResult.OK)
				{
					// clear selection
					ClearSelection();

					// save critieria
					ICriteria criteria = editor.BasicCriteria;
					// The new criterion is appended to both lists at the same index. Other
					// selections are cleared first, so only the new item is selected.
					_criteria.Add(criteria);

					// update list-view
					listView.Items.Add(MakeListViewItem(criteria, true));
					OnCriteriaChanged(EventArgs.Empty);
				}
			}

			// update help label
			CheckEmptyLabel();
		}

		/// <summary>
		/// Edits only the first selected index, using it for both _criteria and the list view. Only
		/// BasicCriteria can be edited; any other type throws.
		/// </summary>
		private void cmdEdit_Click(object sender, System.EventArgs e)
		{
			// check for selected item
			if (listView.SelectedIndices.Count == 0) return;

			// get selected critera
			int index = listView.SelectedIndices[0];
			ICriteria criteria = _criteria[index];

			// check for basic
			if (criteria is BasicCriteria)
			{
				// create new form
				using (BasicCriteriaEditor editor = new BasicCriteriaEditor())
				{
					// init form
					editor.MatchAll = MatchAll;
					editor.Parser = Parser;
					editor.ScriptValidationPrefix = ScriptValidationPrefix;
					editor.BasicCriteria = (BasicCriteria)criteria;

					// show the form
					if (editor.ShowDialog(this.ParentForm) == DialogResult.OK)
					{
						// save critieria
						ICriteria editCriteria = editor.BasicCriteria;
						// The stored criterion is replaced by the object the dialog returns, and a
						// new selected list item is built for that same index.
						_criteria[index] = editCriteria;

						// update list-view
						listView.Items[index] = MakeListViewItem(editCriteria, true);
						OnCriteriaChanged(EventArgs.Empty);
					}
				}
			}
			else
			{
				// unknown critertia type
				throw new ApplicationException("Unknown criteria");
			}
		}

		/// <summary>
		/// Deletes every selected criterion, then selects the item that now sits at the first
		/// deleted position, or the last item if that position is past the end.
		/// </summary>
		private void cmdDelete_Click(object sender, System.EventArgs e)
		{
			// check for selected items
			if (listView.SelectedIndices.Count == 0) return;

			// save first selection
			int first = listView.SelectedIndices[0];

			// copy indexing array
			ArrayList indices = new ArrayList(listView.SelectedIndices);

			// sort it in reverse
			indices.Sort();
			// Removal goes from the highest index down, so earlier removals do not shift later
			// ones. With indices 1 and 3 selected, 3 goes first and 1 is still valid. In ascending
			// order, removing 1 would leave the old 3 at index 2.
			indices.Reverse();

			// remove all items
			foreach (int index in indices)
			{
				_criteria.RemoveAt(index);
				listView.Items.RemoveAt(index);
			}

			// notify of changes
			OnCriteriaChanged(EventArgs.Empty);

			// check first selection
			if (first >= listView.Items.Count)
				first = listView.Items.Count - 1;

			// select whichever item is not out of range
			if (first > -1) listView.Items[first].Selected = true;

			// set focus
			this.listView.Focus();
			// Example for the selection after deletion: with five items and 3 and 4 selected,
			// first is 3. After removal three items remain, so first is clamped to 2. An emptied
			// list gives -1 and nothing is selected.
			this.listView.Select();

			// update help label
			CheckEmptyLabel();
		}

		/// <summary>
		/// Copies the selected items in SelectedItems order: clones go into a CriteriaCollection,
		/// and their descriptions are joined with CRLF as plain text.
		/// </summary>
		private void cmdCopy_Click(object sender, System.EventArgs e)
		{
			// check for selected items
			if (listView.SelectedIndices.Count == 0) return;

			// create collection and strings
			CriteriaCollection criteria = new CriteriaCollection();
			string plainText = "";
			string script = "";

			// add copies of criteria
			foreach (ListViewItem item in listView.SelectedItems)
			{
				// copy criteria
				ICriteria itemCriteria = (ICriteria)item.Tag;
				// The clipboard gets a clone, so later edits to the original do not change what
				// was copied.
				criteria.Add(itemCriteria.Clone());

				// add text and script
				if (plainText.Length > 0) plainText += "\r\n";
				plainText += itemCriteria.Description;
				if (script.Length > 0) script += "\r\n";
				script += itemCriteria.MakeBoolBullScript();
			}

			// put on clipboard
			try
			{
				// create a new data-object
				DataObject cloneClipObject = new DataObject();

				// add persisted data
				cloneClipObject.SetData(CLIPBOARD_CRITERIA, criteria);

				// add plain-text
				cloneClipObject.SetData(DataFormats.Text, plainText);

				// save data to the clipboard
				System.Windows.Forms.Clipboard.SetDataObject(cloneClipObject, true);

				// update paste button
				cmdPaste.Enabled = true;
				// The context-menu Paste item follows the Paste button.
				mnuPaste.Enabled = cmdPaste.Enabled;
			}
			catch (Exception ex)
			{
				// display error
				MessageBox.Show("There was a problem copying data to the clipboard.\r\nPlease try again.\r\n\r\nError:\r\n" + ex.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Paste is disabled whenever the custom format is missing or its data is not a
		/// CriteriaCollection.
		/// </summary>
		private void cmdPaste_Click(object sender, System.EventArgs e)
		{
			// Each pasted criterion is cloned, re-parsed with this editor's Parser, and appended
			// at the end of both lists as a selected item. The earlier selection is cleared first.
			try
			{
				// read clone clip
				IDataObject dataObject = System.Windows.Forms.Clipboard.GetDataObject();

				// check for criteria
				if (!dataObject.GetDataPresent(CLIPBOARD_CRITERIA))
				{
					// unavailable
					cmdPaste.Enabled = false;
					mnuPaste.Enabled = false;
					return;
				}

				// get data
				CriteriaCollection criteria = dataObject.GetData(CLIPBOARD_CRITERIA) as CriteriaCollection;

				// check for null
				if (criteria == null)
				{
					// unavailable
					cmdPaste.Enabled = false;
					mnuPaste.Enabled = false;
				}
				else
				{
					// clear selection
					ClearSelection();

					// copy
					foreach (ICriteria itemCriteria in criteria)
					{
						// add to main list
						ICriteria newItem = itemCriteria.Clone();

						// re-parse bullscript syntax
						newItem.PopulateBullScriptInfo(this.Parser);

						// add new item
						this._criteria.Add(newItem);

						// update list-view
						listView.Items.Add(MakeListViewItem(newItem, true));
					}

					// update button states
					UpdateButtonStates();

					// notify of criteria changes
					OnCriteriaChanged(EventArgs.Empty);
				}

			}
			catch (Exception ex)
			{
				// display error
				MessageBox.Show("There was a problem reading data from the clipboard.\r\nPlease try again.\r\n\r\nError:\r\n" + ex.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);

				// unavailable
				cmdPaste.Enabled = false;
			}

			// update help label
			CheckEmptyLabel();
		}

		/// <summary>
		/// Delegates to the menu handler, which allows a move only when exactly one item is
		/// selected.
		/// </summary>
		private void cmdMoveUp_Click(object sender, EventArgs e)
		{
			// use menu function
			this.mnuMoveUp_Click(sender, e);
		}

		private void cmdMoveDown_Click(object sender, EventArgs e)
		{
			// use menu function
			this.mnuMoveDown_Click(sender, e);
		}

		private void listView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// update button states
			UpdateButtonStates();
		}

		/// <summary>
		/// Delete works without Ctrl or Alt. Ctrl+C, Ctrl+V and Ctrl+A work only without Alt and
		/// Shift. Copy and paste are called with a null sender, which their handlers never read.
		/// </summary>
		private void listView_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// check for delete
			if (e.KeyCode == Keys.Delete && !e.Control && !e.Alt)
				cmdDelete_Click(cmdDelete, EventArgs.Empty);

			// check for Ctrl keys
			if (e.Control && !e.Alt && !e.Shift)
			{
				// switch on key code
				switch (e.KeyCode)
				{
					case Keys.C:
						cmdCopy_Click(null, EventArgs.Empty);
						break;

					case Keys.V:
						cmdPaste_Click(null, EventArgs.Empty);
						break;

					case Keys.A:
						this.SelectAll();
						break;
				}
			}
		}

		/// <summary>
		/// A release at an x position from 4 to 14 inclusive counts as a click on the enabled icon.
		/// It toggles Enabled on the Tag object, which is the same instance stored in _criteria,
		/// and switches between image 0 (enabled) and image 1 (disabled).
		/// </summary>
		private void listView_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// reset suppresion
			_suppressDoubleClick = false;

			// check for check-box area
			if (e.X < 4 || e.X > 14) return;

			// get item at mouse position
			ListViewItem item = listView.GetItemAt(e.X, e.Y);
			// A release in the icon strip below the last row hits no item and changes nothing.
			if (item == null) return;

			// toggle check state
			ICriteria criteria = (ICriteria)item.Tag;
			criteria.Enabled = !criteria.Enabled;
			item.ImageIndex = criteria.Enabled ? 0 : 1;
			OnCriteriaChanged(EventArgs.Empty);

			// update button states
			UpdateButtonStates();
		}

		/// <summary>
		/// Uses the same 4 to 14 strip as listView_MouseUp. A press outside it leaves the flag as
		/// mouse-up last cleared it.
		/// </summary>
		private void listView_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// suppress double-click if in checkbox area
			if (e.X < 4 || e.X > 14) return;
			_suppressDoubleClick = true;
		}

		/// <summary>
		/// Opens the editor on a double-click unless the press was in the icon strip.
		/// </summary>
		private void listView_DoubleClick(object sender, System.EventArgs e)
		{
			if (!_suppressDoubleClick) cmdEdit_Click(sender, e);
		}

		/// <summary>
		/// Maps the clicked menu item to a level from 1 to 9. Any other sender leaves importance at
		/// 0, and the handler returns. Only items whose level actually changes are rebuilt, and
		/// CriteriaChanged is raised at most once however many change.
		/// </summary>
		private void ChangeImportance_Click(object sender, System.EventArgs e)
		{
			// get new importance
			int importance = 0;
			if (sender == this.mnuRequired)	importance = -1;
			if (sender == this.mnuImportance9) importance = 9;
			if (sender == this.mnuImportance8) importance = 8;
			if (sender == this.mnuImportance7) importance = 7;
			if (sender == this.mnuImportance6) importance = 6;
			if (sender == this.mnuImportance5) importance = 5;
			if (sender == this.mnuImportance4) importance = 4;
			if (sender == this.mnuImportance3) importance = 3;
			if (sender == this.mnuImportance2) importance = 2;
			if (sender == this.mnuImportance1) importance = 1;

			// make sure an option was selected
			if (importance == 0) return;

			// process selected items
			bool someChanged = false;
			foreach (int index in this.listView.SelectedIndices)
			{
				// get critieria
				ICriteria criteria = (ICriteria)listView.Items[index].Tag;

				// check for change
				if (criteria.Importance != importance)
				{
					// save new importance
					criteria.Importance = importance;

					// do we need to select
					bool select = this.listView.SelectedIndices.Contains(index);

					// update list-view
					listView.Items[index] = MakeListViewItem(criteria, select);

					// at least one changed
					someChanged = true;
				}
			}

			// check for changes
			if (someChanged) this.OnCriteriaChanged(EventArgs.Empty);
		}

		/// <summary>
		/// The new value is the opposite of the menu check. UpdateButtonStates checks Required only
		/// when every selected item is required. So with a mixed selection, for example one
		/// required and one not, the menu is unchecked and a click makes both required.
		/// </summary>
		private void mnuRequired_Click(object sender, EventArgs e)
		{
			// get new setting
			bool newRequired = !this.mnuRequired.Checked;

			// process selected items
			bool someChanged = false;
			foreach (int index in this.listView.SelectedIndices)
			{
				// get criteria
				ICriteria criteria = (ICriteria)listView.Items[index].Tag;

				// check for change
				if (criteria.Required != newRequired)
				{
					// save new setting
					criteria.Required = newRequired;

					// do we need to select
					bool select = this.listView.SelectedIndices.Contains(index);

					// update list-view
					listView.Items[index] = MakeListViewItem(criteria, select);

					// at least one changed
					someChanged = true;
				}
			}

			// check for changes
			if (someChanged) this.OnCriteriaChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Works like mnuRequired_Click for Enabled. A mixed selection leaves the menu unchecked,
		/// so a click enables all selected items.
		/// </summary>
		private void mnuEnabled_Click(object sender, EventArgs e)
		{
			// get new setting
			bool enabled = !this.mnuEnabled.Checked;

			// process selected items
			bool someChanged = false;
			foreach (int index in this.listView.SelectedIndices)
			{
				// get criteria
				ICriteria criteria = (ICriteria)listView.Items[index].Tag;

				// check for change
				if (criteria.Enabled != enabled)
				{
					// save new setting
					criteria.Enabled = enabled ;

					// do we need to select
					bool select = this.listView.SelectedIndices.Contains(index);

					// update list-view
					listView.Items[index] = MakeListViewItem(criteria, select);

					// at least one changed
					someChanged = true;
				}
			}

			// check for changes
			if (someChanged) this.OnCriteriaChanged(EventArgs.Empty);		
		}

		/// <summary>
		/// Only a single selection can move. MoveItem ignores a move above the first row.
		/// </summary>
		private void mnuMoveUp_Click(object sender, EventArgs e)
		{
			// get selected item
			if (this.listView.SelectedIndices.Count != 1) return;
			int index = this.listView.SelectedIndices[0];

			// move it up one
			this.MoveItem(index, index - 1);
		}

		/// <summary>
		/// MoveItem ignores a move past the last row.
		/// </summary>
		private void mnuMoveDown_Click(object sender, EventArgs e)
		{
			// get selected item
			if (this.listView.SelectedIndices.Count != 1) return;
			int index = this.listView.SelectedIndices[0];

			// move it down one
			this.MoveItem(index, index + 1);		
		}

		// ==========================
		// Private Functions
		// ==========================
		private void SelectAll()
		{
			// Setting Selected on each item fires SelectedIndexChanged. The explicit
			// UpdateButtonStates call makes sure the final state is applied.
			foreach (ListViewItem item in this.listView.Items)
				item.Selected = true;

			UpdateButtonStates();
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged (e);
			// Clipboard contents may have changed while the control was hidden, so Paste
			// availability is checked again.
			CheckClipboard();
		}

		private void CheckEmptyLabel()
		{
			// The hint shows only when enabled and the list is empty.
			this.lblHelp.Visible = this.ShowEmptyLabel && this.listView.Items.Count == 0;
		}

		private void CheckClipboard()
		{
			// read clone clip
			try
			{
				// If clipboard access throws, the exception is swallowed and the Paste button and
				// menu keep their previous state.
				IDataObject dataObject = System.Windows.Forms.Clipboard.GetDataObject();
				cmdPaste.Enabled = dataObject.GetDataPresent(CLIPBOARD_CRITERIA);
				mnuPaste.Enabled = cmdPaste.Enabled;
			}
			catch { /* no need to log this error */ }
		}

		private void ClearSelection()
		{
			// deselect selected items
			foreach (ListViewItem item in this.listView.SelectedItems)
				item.Selected = false;
		}

		/// <summary>
		/// Recomputes the buttons and context menu from the current selection. The context menu is
		/// attached only when something is selected.
		/// </summary>
		private void UpdateButtonStates()
		{
			// update states
			cmdEdit.Enabled	= listView.SelectedIndices.Count == 1;
			// Copy and Delete accept any number of selected items; Edit needs exactly one.
			cmdCopy.Enabled	= listView.SelectedIndices.Count > 0;
			cmdDelete.Enabled = listView.SelectedIndices.Count > 0;

			// check for context menu
			if (listView.SelectedIndices.Count == 0)
				listView.ContextMenu = null;
			else
				listView.ContextMenu = this.mnuCriteria;

			// update menu items
			mnuCopy.Visible	= cmdCopy.Enabled;
			mnuEdit.Visible	= cmdEdit.Enabled;
			// Up needs a single selection that is not the first row; Down needs one that is not
			// the last. The buttons mirror the menu items.
			mnuMoveUp.Enabled = listView.SelectedIndices.Count == 1 && listView.SelectedIndices[0] > 0;
			mnuMoveDown.Enabled = listView.SelectedIndices.Count == 1 && listView.SelectedIndices[0] < listView.Items.Count - 1;
			cmdMoveUp.Enabled = mnuMoveUp.Enabled;
			cmdMoveDown.Enabled = mnuMoveDown.Enabled;

			// importance and enabled status
			int importance = 0;
			// The Enabled and Required checks are an AND across the selection: they are checked
			// only if every selected item has the flag.
			bool enabled = true;
			bool required = true;
			// An importance level is shown only for a single selection. Otherwise it stays 0 and
			// no level is checked.
			if (listView.SelectedItems.Count == 1)
				importance = ((ICriteria)listView.SelectedItems[0].Tag).Importance;
			foreach (ListViewItem item in listView.SelectedItems)
			{
				enabled &= ((ICriteria)item.Tag).Enabled;
				required &= ((ICriteria)item.Tag).Required;
			}

			// update menu checks
			this.mnuImportance9.Checked = importance == 9;
			this.mnuImportance8.Checked = importance == 8;
			this.mnuImportance7.Checked = importance == 7;
			this.mnuImportance6.Checked = importance == 6;
			this.mnuImportance5.Checked = importance == 5;
			this.mnuImportance4.Checked = importance == 4;
			this.mnuImportance3.Checked = importance == 3;
			this.mnuImportance2.Checked = importance == 2;
			this.mnuImportance1.Checked = importance == 1;
			this.mnuEnabled.Checked = enabled;
			this.mnuRequired.Checked = required;
		}

		/// <summary>
		/// Rebuilds every row from _criteria in order, with nothing selected, which restores the
		/// index pairing with listView.Items.
		/// </summary>
		private void UpdateCriteriaList()
		{
			// clear list-view
			listView.Items.Clear();

			// add items
			foreach (ICriteria criteria in _criteria)
				listView.Items.Add(MakeListViewItem(criteria, false));

			// enable/disable buttons
			UpdateButtonStates();

			// check help label
			CheckEmptyLabel();
		}

		/// <summary>
		/// Builds the row for one criterion and stores the criterion itself in Tag. CRLF in the
		/// description becomes a space so it fits on one line.
		/// </summary>
		private ListViewItem MakeListViewItem(ICriteria criteria, bool selected)
		{
			// create list-view item
			ListViewItem item = new ListViewItem();
			item.Tag = criteria;
			item.Text = criteria.Description.Replace("\r\n", " ");
			item.ImageIndex = (criteria.Enabled) ? 0 : 1;
			// Turned off so the importance sub-item can carry its own color.
			item.UseItemStyleForSubItems = false;
			item.Selected = selected;

			// check importance
			Color importanceColor = Color.Blue;
			// Levels up to 3 are gray, 7 and above are red, and 4 to 6 stay blue.
			if (criteria.Importance <= 3) importanceColor = Color.Gray;
			if (criteria.Importance >= 7) importanceColor = Color.Red;

			// add sub-items
			item.SubItems.Add(criteria.Importance.ToString() + " " + new string('|', criteria.Importance * 3),
				importanceColor, listView.BackColor, listView.Font);
			// Both sub-items are always added, even in match-all mode, so existing rows fill the
			// extra columns when they are added. The importance text is the level followed by
			// three bars per level, so 5 gives "5 " and 15 bars.
			item.SubItems.Add((criteria.Required ? "Yes" : "No"));

			// return result
			return item;
		}

		/// <summary>
		/// MatchAll is a no-op when the value is unchanged, but CriteriaChanged is raised on every
		/// checkbox change.
		/// </summary>
		private void chkMatchAll_CheckedChanged(object sender, System.EventArgs e)
		{
			// notify of change
			MatchAll = this.chkMatchAll.Checked;
			OnCriteriaChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Raises the event only when at least one handler is attached.
		/// </summary>
		protected void OnCriteriaChanged(EventArgs e)
		{
			if (CriteriaChanged != null)
				CriteriaChanged(this, e);
		}

		/// <summary>
		/// Moves one entry in both lists so their indices stay paired. Equal or out-of-range
		/// indices are ignored. The same ListViewItem object is reinserted, not a rebuilt one. For
		/// example, moving from 2 to 1 removes item 2 and inserts it before the old item 1, which
		/// shifts down to 2.
		/// </summary>
		private void MoveItem(int from, int to)
		{
			// check for changes
			if (from == to) return;

			// check indices
			if (from < 0 || to < 0) return;
			if (from >= this.listView.Items.Count || to >= this.listView.Items.Count) return;

			// remove and re-insert list-view item
			ListViewItem item = this.listView.Items[from];
			this.listView.Items.RemoveAt(from);
			this.listView.Items.Insert(to, item);

			// remove and re-insert critieria
			ICriteria criteria = this._criteria[from];
			this._criteria.RemoveAt(from);
			this._criteria.Insert(to, criteria);

			// update buttons
			UpdateButtonStates();

			// changes
			OnCriteriaChanged(EventArgs.Empty);		
		}
	}
}
