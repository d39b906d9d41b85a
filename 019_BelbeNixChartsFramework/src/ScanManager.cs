/*
 * Shows the scans in ScanCollection.Scans as a two-level tree, with folder nodes grouped by
 * category, author or type, or one folder under name grouping, and scan nodes beneath them. A
 * toolbar, a grouping bar and the main form's menus drive it to run, create, edit, copy, delete,
 * rename, email and regroup scans. Every button and menu click goes through ItemClick, which
 * reduces the item name to one action name. LoadScans must be called after construction: it
 * restores the grouping from the registry, subscribes to ScanExecuter.ScanRunningChanged and
 * builds the tree. A scan node holds its Scan in Tag and a folder node has no Tag, which is how
 * the handlers tell them apart. Collapsed folder names are kept per grouping in _collapsedFolders,
 * updated from expand and collapse events and reapplied on rebuild or from SerialiseInfo.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;
using BelbeNix.Collections;
using BelbeNix.Common;
using BelbeNix.BullScan;
using BelbeNix.BullScan.TradeSim;
using BelbeNix.BullCharts.Common;
using DevComponents.DotNetBar;
using BelbeNix.Controls;

namespace BelbeNix.ChartsFramework {
	using Utils = BelbeNix.Common.Utils;
	public class ScanManager : UserControl {
		/// <summary>
		/// Used only by the SerialiseInfo setter, which sends WM_HSCROLL with SB_LEFT so the tree
		/// scrolls fully left after its state is restored.
		/// </summary>
		[DllImport("user32.dll")] 
		private static extern int SendMessage(IntPtr hWnd, int wMsg, int wParam, int lParam);
		private const int WM_HSCROLL = 0x0114;
		private ImageList imageList1;
		private const int SB_LEFT = 6;

		/// <summary>
		/// The member names are saved to the registry with ToString and read back with Enum.Parse,
		/// so renaming a member makes stored settings fail to parse.
		/// </summary>
		public enum ScanGroup { Name, Category, Author, Type }
		
		private bool _showTreeCheckBox = false;
		private ScanGroup _groupBy = ScanGroup.Category;
		private AppRoot _appRoot;
		/// <summary>
		/// Maps a ScanGroup to a Set of folder names that are collapsed under that grouping, so
		/// each grouping keeps its own folder state when the user switches between them.
		/// </summary>
		private Hashtable _collapsedFolders = new Hashtable();
		/// <summary>
		/// A one-shot switch: when false, the next AfterCollapse or AfterExpand skips recording
		/// into _collapsedFolders, and both handlers set it back to true. It is cleared before
		/// collapses the code makes itself.
		/// </summary>
		private bool DoUpdateCollapseTable = true;

        private BelbeNix.Controls.MultiSelectTreeView tree;
        private System.Windows.Forms.ImageList treeImages;
		private Bar barButtons;
		private ButtonItem btnRun;
		private ButtonItem btnNew;
		private ButtonItem btnEdit;
		private ButtonItem btnCopy;
		private ButtonItem btnDelete;
		private TabItem tabCategory;
		private TabItem tabAuthor;
		private TabItem tabName;
		private Bar barGrouping;
		private ButtonItem btnGroupName;
		private ButtonItem btnGroupCategory;
		private ButtonItem btnGroupAuthor;
		private ButtonItem btnNewBasicScan;
		private ButtonItem btnNewBullScriptScan;
		private ButtonItem btnNewTradeSimScan;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// The pixel height of "Q" in 9pt Arial, raised to at least 16, used as the side of the
		/// square tree icons.
		/// </summary>
		protected int fontSize;

		#region Constructor/Dispose/InitializeComponent

		/// <summary>
		/// InitializeComponent must run before the image list is resized, because it creates tree
		/// and treeImages. For example, a measured height of 14 gives 16x16 icons, and a height of
		/// 20 gives 20x20 icons.
		/// </summary>
		public ScanManager(AppRoot appRoot) {
			fontSize = TextRenderer.MeasureText("Q", new Font("Arial", 9)).Height;
			this._appRoot = appRoot;
			if(fontSize < 16) fontSize = 16;
			InitializeComponent();
			ImageList filteredImageList = Utils.resizeImagelist(treeImages, new Size(fontSize, fontSize));
			tree.ImageList = filteredImageList;
			tree.CheckBoxes = _showTreeCheckBox;
		}

		public void LoadScans() {
			// The GroupBy setter returns early when the stored value equals the current Category
			// default, so UpdateGroupStates is called explicitly. A registry value that is not a
			// member name makes Enum.Parse throw here.
			GroupBy = GroupByRegSetting;
			UpdateGroupStates();
			ScanExecuter.ScanRunningChanged += new EventHandler(ScanExecuter_ScanRunningChanged);
			// Called even when the GroupBy setter has already rebuilt the tree, so a non-default
			// stored grouping builds it twice.
			PopulateScanTree();
		}

		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			// The event is static, so the handler is removed here to stop the executer keeping
			// this control alive. Removing a new delegate works because delegates compare equal by
			// target and method.
			ScanExecuter.ScanRunningChanged -= new EventHandler(ScanExecuter_ScanRunningChanged);
			base.Dispose( disposing );
		}

		private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScanManager));
            this.components = new System.ComponentModel.Container();
            this.tree = new BelbeNix.Controls.MultiSelectTreeView(this.components);
            this.treeImages = new System.Windows.Forms.ImageList(this.components);
            this.barButtons = new DevComponents.DotNetBar.Bar();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.btnRun = new DevComponents.DotNetBar.ButtonItem();
            this.btnNew = new DevComponents.DotNetBar.ButtonItem();
            this.btnNewBasicScan = new DevComponents.DotNetBar.ButtonItem();
            this.btnNewBullScriptScan = new DevComponents.DotNetBar.ButtonItem();
            this.btnNewTradeSimScan = new DevComponents.DotNetBar.ButtonItem();
            this.btnEdit = new DevComponents.DotNetBar.ButtonItem();
            this.btnCopy = new DevComponents.DotNetBar.ButtonItem();
            this.btnDelete = new DevComponents.DotNetBar.ButtonItem();
            this.tabName = new DevComponents.DotNetBar.TabItem(this.components);
            this.tabCategory = new DevComponents.DotNetBar.TabItem(this.components);
            this.tabAuthor = new DevComponents.DotNetBar.TabItem(this.components);
            this.barGrouping = new DevComponents.DotNetBar.Bar();
            this.btnGroupName = new DevComponents.DotNetBar.ButtonItem();
            this.btnGroupCategory = new DevComponents.DotNetBar.ButtonItem();
            this.btnGroupAuthor = new DevComponents.DotNetBar.ButtonItem();
            ((System.ComponentModel.ISupportInitialize)(this.barButtons)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barGrouping)).BeginInit();
            this.SuspendLayout();
            // 
            // tree
            // 
            this.tree.CanShowContextMenu = false;
            this.tree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tree.HideSelection = false;
            this.tree.ImageIndex = 0;
            this.tree.ImageList = this.treeImages;
            this.tree.LabelEdit = true;
            this.tree.Location = new System.Drawing.Point(0, 25);
            this.tree.MultiSelect = true;
            this.tree.Name = "tree";
            this.tree.SelectedImageIndex = 0;
            this.tree.Size = new System.Drawing.Size(200, 254);
            this.tree.TabIndex = 0;
            this.tree.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.tree_BeforeLabelEdit);
            this.tree.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.tree_AfterLabelEdit);
            this.tree.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.tree_AfterCollapse);
            this.tree.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.tree_AfterExpand);
            this.tree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tree_AfterSelect);
            this.tree.DoubleClick += new System.EventHandler(this.tree_DoubleClick);
            this.tree.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tree_KeyDown);
            this.tree.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tree_MouseDown);
            this.tree.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tree_MouseUp);
            // 
            // treeImages
            // 
            this.treeImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("treeImages.ImageStream")));
            this.treeImages.TransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(204)))), ((int)(((byte)(204)))));
            this.treeImages.Images.SetKeyName(0, "");
            this.treeImages.Images.SetKeyName(1, "");
            this.treeImages.Images.SetKeyName(2, "");
            this.treeImages.Images.SetKeyName(3, "");
            this.treeImages.Images.SetKeyName(4, "");
            // 
            // barButtons
            // 
            this.barButtons.Dock = System.Windows.Forms.DockStyle.Top;
            this.barButtons.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.barButtons.Images = this.imageList1;
            this.barButtons.IsMaximized = false;
            this.barButtons.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.btnRun,
            this.btnNew,
            this.btnEdit,
            this.btnCopy,
            this.btnDelete});
            this.barButtons.Location = new System.Drawing.Point(0, 0);
            this.barButtons.Name = "barButtons";
            this.barButtons.RoundCorners = false;
            this.barButtons.Size = new System.Drawing.Size(200, 25);
            this.barButtons.Stretch = true;
            this.barButtons.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.barButtons.TabIndex = 1;
            this.barButtons.TabStop = false;
            this.barButtons.Text = "Scan Tools";
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "143.png");
            this.imageList1.Images.SetKeyName(1, "178.png");
            this.imageList1.Images.SetKeyName(2, "68.png");
            this.imageList1.Images.SetKeyName(3, "70.png");
            this.imageList1.Images.SetKeyName(4, "12.png");
            // 
            // btnRun
            // 
            this.btnRun.ImageFixedSize = new System.Drawing.Size(16, 16);
            this.btnRun.ImageIndex = 0;
            this.btnRun.Name = "btnRun";
            this.btnRun.Text = "Run";
            this.btnRun.Click += new System.EventHandler(this.DNB_ItemClick);
            // 
            // btnNew
            // 
            this.btnNew.ImageFixedSize = new System.Drawing.Size(16, 16);
            this.btnNew.ImageIndex = 1;
            this.btnNew.Name = "btnNew";
            this.btnNew.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.btnNewBasicScan,
            this.btnNewBullScriptScan,
            this.btnNewTradeSimScan});
            this.btnNew.Text = "New";
            this.btnNew.Click += new System.EventHandler(this.DNB_ItemClick);
            // 
            // btnNewBasicScan
            // 
            this.btnNewBasicScan.ImageFixedSize = new System.Drawing.Size(16, 16);
            this.btnNewBasicScan.ImageIndex = 1;
            this.btnNewBasicScan.Name = "btnNewBasicScan";
            this.btnNewBasicScan.Text = "New Scan";
            this.btnNewBasicScan.Click += new System.EventHandler(this.DNB_ItemClick);
            // 
            // btnNewBullScriptScan
            // 
            this.btnNewBullScriptScan.ImageFixedSize = new System.Drawing.Size(16, 16);
            this.btnNewBullScriptScan.Name = "btnNewBullScriptScan";
            this.btnNewBullScriptScan.Text = "New BullScript Scan";
            this.btnNewBullScriptScan.Tooltip = "Create a new BullScript scan";
            this.btnNewBullScriptScan.Click += new System.EventHandler(this.DNB_ItemClick);
            // 
            // btnNewTradeSimScan
            // 
            this.btnNewTradeSimScan.ImageFixedSize = new System.Drawing.Size(16, 16);
            this.btnNewTradeSimScan.Name = "btnNewTradeSimScan";
            this.btnNewTradeSimScan.Text = "New TradeSim Scan";
            this.btnNewTradeSimScan.Tooltip = "Create a new TradeSim database-builder scan";
            this.btnNewTradeSimScan.Click += new System.EventHandler(this.DNB_ItemClick);
            // 
            // btnEdit
            // 
            this.btnEdit.ImageFixedSize = new System.Drawing.Size(16, 16);
            this.btnEdit.ImageIndex = 2;
            this.btnEdit.Name = "btnEdit";
            this.btnEdit.Text = "Edit";
            this.btnEdit.Click += new System.EventHandler(this.DNB_ItemClick);
            // 
            // btnCopy
            // 
            this.btnCopy.ImageFixedSize = new System.Drawing.Size(16, 16);
            this.btnCopy.ImageIndex = 3;
            this.btnCopy.Name = "btnCopy";
            this.btnCopy.Text = "Copy";
            this.btnCopy.Click += new System.EventHandler(this.DNB_ItemClick);
            // 
            // btnDelete
            // 
            this.btnDelete.ImageFixedSize = new System.Drawing.Size(16, 16);
            this.btnDelete.ImageIndex = 4;
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Text = "Delete";
            this.btnDelete.Click += new System.EventHandler(this.DNB_ItemClick);
            // 
            // tabName
            // 
            this.tabName.Name = "tabName";
            this.tabName.Text = "Name";
            // 
            // tabCategory
            // 
            this.tabCategory.Name = "tabCategory";
            this.tabCategory.Text = "Category";
            // 
            // tabAuthor
            // 
            this.tabAuthor.Name = "tabAuthor";
            this.tabAuthor.Text = "Author";
            // 
            // barGrouping
            // 
            this.barGrouping.DisplayMoreItemsOnMenu = true;
            this.barGrouping.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barGrouping.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.barGrouping.IsMaximized = false;
            this.barGrouping.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.btnGroupName,
            this.btnGroupCategory,
            this.btnGroupAuthor});
            this.barGrouping.Location = new System.Drawing.Point(0, 279);
            this.barGrouping.Name = "barGrouping";
            this.barGrouping.RoundCorners = false;
            this.barGrouping.Size = new System.Drawing.Size(200, 33);
            this.barGrouping.Stretch = true;
            this.barGrouping.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.barGrouping.TabIndex = 3;
            this.barGrouping.TabStop = false;
            this.barGrouping.Text = "Scan Groupings";
            // 
            // btnGroupName
            // 
            this.btnGroupName.Name = "btnGroupName";
            this.btnGroupName.Text = "Name";
            // 
            // btnGroupCategory
            // 
            this.btnGroupCategory.Name = "btnGroupCategory";
            this.btnGroupCategory.Text = "Category";
            // 
            // btnGroupAuthor
            // 
            this.btnGroupAuthor.Name = "btnGroupAuthor";
            this.btnGroupAuthor.Text = "Author";
            // 
            // ScanManager
            // 
            this.Controls.Add(this.tree);
            this.Controls.Add(this.barGrouping);
            this.Controls.Add(this.barButtons);
            this.Name = "ScanManager";
            this.Size = new System.Drawing.Size(200, 312);
            ((System.ComponentModel.ISupportInitialize)(this.barButtons)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barGrouping)).EndInit();
            this.ResumeLayout(false);

		}

		/// <summary>
		/// Must be called once FormMDI exists, because images and tooltips are looked up there by
		/// item key. The two TradeSim and BullScript images are taken by fixed index from
		/// imageListToolbar.
		/// </summary>
		public void InitButtonImages() {
			btnNew.Image = _appRoot.FormMDI.GetItemImage("MdiScManNew");
			btnRun.Image = _appRoot.FormMDI.GetItemImage("MdiScManRun");
			btnEdit.Image = _appRoot.FormMDI.GetItemImage("MdiScManEdit");
			btnCopy.Image = _appRoot.FormMDI.GetItemImage("GlobalCopy");
			btnDelete.Image = _appRoot.FormMDI.GetItemImage("MdiScManDelete");

			btnGroupName.Image = _appRoot.FormMDI.GetItemImage("MdiScManGroupName");
			btnGroupAuthor.Image = _appRoot.FormMDI.GetItemImage("MdiScManGroupAuthor");
			btnGroupCategory.Image = _appRoot.FormMDI.GetItemImage("MdiScManGroupCategory");

			btnNewBasicScan.Image = _appRoot.FormMDI.GetItemImage("MdiScManNew");
			btnNewBullScriptScan.Image = _appRoot.FormMDI.imageListToolbar.Images[179];
			btnNewTradeSimScan.Image = _appRoot.FormMDI.imageListToolbar.Images[180];
			
			btnRun.Tooltip = _appRoot.FormMDI.GetItemTooltip("MdiScManRun");
			btnNew.Tooltip = _appRoot.FormMDI.GetItemTooltip("MdiScManNew");
			btnEdit.Tooltip = _appRoot.FormMDI.GetItemTooltip("MdiScManEdit");
			btnCopy.Tooltip = "Duplicate this scan"; 
			btnDelete.Tooltip = _appRoot.FormMDI.GetItemTooltip("MdiScManDelete");

			btnGroupName.Tooltip = _appRoot.FormMDI.GetItemTooltip("MdiScManGroupName");
			btnGroupAuthor.Tooltip = _appRoot.FormMDI.GetItemTooltip("MdiScManGroupAuthor");
			btnGroupCategory.Tooltip = _appRoot.FormMDI.GetItemTooltip("MdiScManGroupCategory");

			btnNewBasicScan.Tooltip = _appRoot.FormMDI.GetItemTooltip("MdiScManNew");

			// The grouping buttons get their Click handlers only here, not in InitializeComponent,
			// so they do nothing until this runs. Each further call adds another handler, and a
			// click would then run ItemClick more than once.
			btnGroupName.Click += new EventHandler(DNB_ItemClick);
			btnGroupCategory.Click += new EventHandler(DNB_ItemClick);
			btnGroupAuthor.Click += new EventHandler(DNB_ItemClick);
			btnGroupName.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
			btnGroupCategory.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
			btnGroupAuthor.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
		
		}

		#endregion

		#region Properties

		private FormMDI FormMDI { get {return _appRoot.FormMDI; }}
		/// <summary>
		/// Get returns the focused node's Scan, or null for a folder node or no selection. Set
		/// searches folders and their children by reference; when no match is found it clears the
		/// selection. Either way it refreshes the buttons.
		/// </summary>
		private Scan SelectedScan {
			get {
				TreeNode node = tree.SelectedNode;
				if(node == null) return null;
				return node.Tag as Scan;
			}
			set {
				foreach(TreeNode groupNode in tree.Nodes) {
					foreach(TreeNode scanNode in groupNode.Nodes) {
						if(scanNode.Tag == value) {
							tree.SelectedNode = scanNode;
							UpdateButtonStates();
							return;
						}
					}
				}
				tree.SelectedNode = null;
				UpdateButtonStates();
			}
		}

		/// <summary>
		/// Only nodes that hold a Scan are included, so a selection of folders alone yields an
		/// empty list.
		/// </summary>
		public ScanList SelectedScanList {
			get {
				ScanList list = new ScanList();
				foreach(TreeNode node in tree.SelectedNodes) {
					if(node.Tag is Scan) list.Add((Scan)node.Tag);
				}
				return list;
			}
		}

		/// <summary>
		/// Collapses each top-level node named in the current grouping's set. The flag is cleared
		/// before each Collapse so tree_AfterCollapse does not record a collapse that is already
		/// stored.
		/// </summary>
		private void restorExpandCollapse() {
			Set ss = ((Set)_collapsedFolders[GroupBy]);
			if(ss != null) {
				foreach(TreeNode t in tree.Nodes) {
					if(ss.Contains(t.Text)) {
						DoUpdateCollapseTable = false;
						t.Collapse();
					}
				}
			}
		}

		private ScanGroup GroupBy {
			// The early return also skips persisting and the check-state update, which is why
			// LoadScans calls UpdateGroupStates itself.
			set {
				// If the group hasn't changed then get out early
				if(_groupBy == value) return;

				// Save the collapse folders for the current group name
				if(tree.Nodes.Count > 0 && _groupBy != ScanGroup.Name) {
					// The snapshot is taken before _groupBy changes and before PopulateScanTree
					// replaces the nodes, so it records the old grouping's folders. Name grouping
					// is skipped because it has only one folder.
					Set t = new Set();
					foreach(TreeNode tn in tree.Nodes) {
						if(!tn.IsExpanded) {
							t.Add(tn.Text);
						}
					}
					_collapsedFolders[_groupBy] = t;
				}

				_groupBy = value;
				PopulateScanTree();
				// Errors from saving the setting or updating the checks are swallowed, so the tree
				// already rebuilt for the new grouping stays in place.
				try { GroupByRegSetting = value; } catch{}
				try { UpdateGroupStates(); } catch{}
			}
			get { return _groupBy; }
		}

		/// <summary>
		/// Falls back to "Category" when the setting is absent.
		/// </summary>
		private ScanGroup GroupByRegSetting {
			get {
				return (ScanGroup)
					Enum.Parse(
					typeof(ScanGroup),
					Registry.GetSetting(
					"ScansGroupedBy",
					ScanGroup.Category.ToString()
					)
					);
			}
			set {
				Registry.SaveSetting("ScansGroupedBy", value.ToString());
			}
		}

		/// <summary>
		/// Get returns each selected node's FullPath. Set looks each path up with a backslash
		/// separator, skips paths it cannot find, and makes the first one found the focused node. A
		/// null or empty collection leaves the selection as it is.
		/// </summary>
		public StringCollection SelectedNodePath {
			get {
				StringCollection list = new StringCollection();
				if(tree != null && tree.SelectedNodes != null) {
					foreach(TreeNode itnd in tree.SelectedNodes) {
						list.Add(itnd.FullPath);
					}
				}
				return list;
			}
			set {
				if(value == null || value.Count == 0) {
					return;
				}
				TreeViewNodeCollection t = new TreeViewNodeCollection(tree);
				foreach(string s in value) {
					TreeNode tnd = BelbeNix.Controls.TreeUtils.FindNodeByFullPath(tree, s, @"\");
					if(tnd != null) {
						t.Add(tnd);
					}
				}
				tree.SelectedNodes = t;
				if(t.Count > 0) {
					tree.SelectedNode = t.Node(0);
				}
			}
		}

		public bool ShowTreeCheckBox { 
			get { return _showTreeCheckBox; }
			set { _showTreeCheckBox = value; tree.CheckBoxes = value; }
		}

		#endregion

		#region Scan Tree Callbacks

		/// <summary>
		/// Clears and reloads the shared scan collection, then rebuilds the tree, so every node's
		/// Tag points to a newly loaded Scan.
		/// </summary>
		public void ReloadingScan() {
			ScanCollection.Scans.Clear();
			ScanCollection.Scans.LoadAllScans();
			RefreshTree();

		}

		public void RefreshTree() {
			PopulateScanTree();
		}

		/// <summary>
		/// Searches folders and their children for the node that holds this Scan by reference;
		/// nothing happens if none does. After removal the selection moves to the node that took
		/// its place, else to the previous sibling, else the emptied folder is removed. Example: in
		/// [A,B,C], removing C (index 2) leaves Count 2, which is not greater than 2, so B is
		/// selected. Removing the only child (index 0) removes the folder and clears the selection.
		/// </summary>
		private void RemoveScanFromTree(Scan scan) {
			TreeNode groupNode = null;
			TreeNode scanNode = null;
			foreach(TreeNode parent in tree.Nodes) {
				foreach(TreeNode child in parent.Nodes) {
					if(child.Tag == scan) {
						groupNode = parent;
						scanNode = child;
						break;
					}
				}
				if(scanNode != null) break;
			}

			if(scanNode != null) {
				int index = groupNode.Nodes.IndexOf(scanNode);
				groupNode.Nodes.Remove(scanNode);
				if(groupNode.Nodes.Count > index) {
					tree.SelectedNode = groupNode.Nodes[index];
				} else if(index > 0) {
					tree.SelectedNode = groupNode.Nodes[index - 1];
				} else if(index == 0) {
					tree.Nodes.Remove(groupNode);
					tree.SelectedNode = null;
				}
				UpdateButtonStates();
			}
		}

		/// <summary>
		/// Inserts in place instead of rebuilding. The index counts folders whose text sorts before
		/// the target, and the loop stops on an exact match. Example: with folders [Breakouts,
		/// Other], "Momentum" counts only Breakouts, so it is inserted at 1 and the folders stay in
		/// order.
		/// </summary>
		private void AddScanToTree(Scan scan) {
			IComparer nameSorter = new ScanNameComparer();
			string groupField = GetGroupField(scan);
			TreeNode groupNode = null;
			int index = 0;
			foreach(TreeNode tn in tree.Nodes) {
				int compareResult = nameSorter.Compare(tn.Text, groupField);
				if(compareResult==0) {
					groupNode=tn;
					break;
				} else if(compareResult < 0) {
					index ++;
				}
			}

			if(groupNode == null) {
				groupNode = MakeGroupNode(groupField);
				tree.Nodes.Insert(index,groupNode);
			}
			TreeNode scanNode = MakeScanNode(scan);

			scanNode.Tag = scan;
			index = 0;

			// The same counting places the scan among its siblings. A scan whose name compares
			// equal to an existing one goes before it, because only names that sort strictly lower
			// are counted.
			foreach(TreeNode tn in groupNode.Nodes) {
				int compareResult = nameSorter.Compare(tn.Text, scanNode.Text);
				if(compareResult < 0) {
					index ++;
				}
			}

			groupNode.Nodes.Insert(index, scanNode);
			// The folder is expanded so the new scan is visible.
			groupNode.Expand();
		}

		/// <summary>
		/// Rebuilds the whole tree from ScanCollection.Scans. Folder names are collected and sorted
		/// first so folders are added in order. Then all scans are sorted and appended, so each
		/// folder's children are already in order. Redraw is locked during the rebuild and unlocked
		/// in the finally block even if building throws.
		/// </summary>
		private void PopulateScanTree() {
			TreeNode selectedItem = tree.SelectedNode;
			IComparer nameSorter = new ScanNameComparer();
			// Keys are hashed case-insensitively and compared with nameSorter. The lookup at the
			// later step always succeeds, because it uses the same GetGroupField value that
			// created the key.
			Hashtable groupTable = new Hashtable(CaseInsensitiveHashCodeProvider.Default, nameSorter);

			try {
				try {
					BelbeNix.Controls.User32.LockWindowUpdate(tree.Handle);
				}catch{}

				tree.Nodes.Clear();
				tree.SuspendLayout();

				// Build up the sorted list of group names
				foreach(Scan scan in ScanCollection.Scans) {
					string alias = GetGroupField(scan);
					if(!groupTable.Contains(alias)) {
						groupTable.Add(alias, null);
					}
				}
				ArrayList sortedNames = new ArrayList(groupTable.Keys);
				sortedNames.Sort(nameSorter);

				// Build up the tree
				foreach(string name in sortedNames) {
					TreeNode groupNode = MakeGroupNode(name);
					tree.Nodes.Add(groupNode);
					groupTable[name] = groupNode;
				}

				// Build up the array of scans
				ArrayList san = new ArrayList(ScanCollection.Scans);

				// Sort all the scans
				san.Sort(new ScanComparer(nameSorter));

				// Iterate through all the scans and stick them in the tree
				foreach(Scan scan in san) {
					string alias = GetGroupField(scan);
					TreeNode groupNode = (TreeNode)groupTable[alias];
					TreeNode scanNode = MakeScanNode(scan);
					scanNode.Tag = scan;
					groupNode.Nodes.Add(scanNode);
				}
				// With no saved set for this grouping, every node is expanded and
				// expandAllInTheProcess stops AfterExpand from recording each one. Otherwise only
				// folders not listed as collapsed are expanded.
				Set t = (Set)_collapsedFolders[GroupBy];
				if(t == null) {   
					expandAllInTheProcess = true;
					tree.ExpandAll();
					expandAllInTheProcess = false;
				} else {
					foreach(TreeNode n in tree.Nodes) {
						if(!t.Contains(n.Text)) {
							n.Expand();
						}
					}
				}
				tree.ResumeLayout();

				try {
					// The previous node was detached by Nodes.Clear, so this assignment is wrapped
					// in try.
					tree.SelectedNode = selectedItem;
				}catch{}
			} finally {
				try {
					BelbeNix.Controls.User32.LockWindowUpdate(IntPtr.Zero);
				}catch{}
			}

			UpdateButtonStates();
			// Whenever the tree is non-empty, the selection ends on the first folder, replacing
			// whatever was restored above.
			if(tree.Nodes.Count > 0) tree.SelectedNode = tree.Nodes[0];
		}

		/// <summary>
		/// When a match is found, setting SelectedNode to a different node raises AfterSelect,
		/// whose handler refreshes the buttons. The explicit refresh runs only when no node holds
		/// the scan.
		/// </summary>
		public void SelectScan(Scan scan) {
			foreach(TreeNode gp in tree.Nodes) {
				foreach(TreeNode sc in gp.Nodes) {
					if(sc.Tag == scan) {
						tree.SelectedNode = sc;
						return;
					}
				}
			}
			UpdateButtonStates();
		}

		/// <summary>
		/// Icon indexes refer to the tree image list: 0 for any other scan, 3 for BullScript and 4
		/// for TradeSim. Folder icons use 1 and 2 (see MakeGroupNode). Callers set Tag.
		/// </summary>
		private TreeNode MakeScanNode(Scan scan) {
			int imageIndex = 0;

			if(scan is BullScriptScan) {
				imageIndex = 3;
			} else if(scan is TradeSimScan) {
				imageIndex = 4;
			}
			return new TreeNode(scan.Name, imageIndex, imageIndex);
		}

		private void ToggleGroup(bool reverse) {
			int count = 3;
			int newnum = ((int)GroupBy + (reverse ? (count - 1) : 1)) % count;
			GroupBy = (ScanGroup)newnum;
		}

		/// <summary>
		/// Under Name grouping every scan falls into the single "All Scans" folder. A null or empty
		/// author, type or category falls into "Other"; for example, a scan with Category "" under
		/// Category grouping goes to "Other".
		/// </summary>
		public string GetGroupField(Scan scan) {
			string result = null;
			switch(_groupBy) {
				case ScanGroup.Name: 		result = UnassignedGroupName; break;
				case ScanGroup.Author: 		result = scan.Author; break;
				case ScanGroup.Type:		result = scan.ScanType; break;
				case ScanGroup.Category: 	result = scan.Category; break;
			}
			if(result == null || result.Length == 0) return UnassignedGroupName;
			return result;
		}

		/// <summary>
		/// Writes a renamed folder label into the field that defines the current grouping. Under
		/// Name or Type grouping the scan is left unchanged.
		/// </summary>
		private void SetGroupField(Scan scan, string value) {
			switch(_groupBy) {
				case ScanGroup.Author: 		scan.Author = value; break;
				case ScanGroup.Category: 	scan.Category = value; break;
				// not supported:
				case ScanGroup.Name: 		break;
				case ScanGroup.Type: 		break;
			}
		}

		/// <summary>
		/// Author folders use icon 2, and all other groupings use icon 1. An enum value outside the
		/// four members throws.
		/// </summary>
		private TreeNode MakeGroupNode(string name) {
			switch(_groupBy) {
				case ScanGroup.Author: 		return new TreeNode(name, 2, 2);
                case ScanGroup.Category:    return new TreeNode(name, 1, 1);
                case ScanGroup.Type:		return new TreeNode(name, 1, 1);
                case ScanGroup.Name:        return new TreeNode(name, 1, 1);
                default: throw new ApplicationException("Unknown scan grouping.");
			}
		}

		private string UnassignedGroupName { get { return _groupBy == ScanGroup.Name ? "All Scans": "Other"; } }

		/// <summary>
		/// Keeps the main form's menu checks and the grouping bar in step. No button or menu check
		/// exists for Type, so under Type grouping none is checked.
		/// </summary>
		private void UpdateGroupStates() {
			_appRoot.FormMDI.SetItemChecked("MdiScManGroupAuthor", GroupBy == ScanGroup.Author);
			_appRoot.FormMDI.SetItemChecked("MdiScManGroupCategory", GroupBy == ScanGroup.Category);
			_appRoot.FormMDI.SetItemChecked("MdiScManGroupName", GroupBy == ScanGroup.Name);
			btnGroupName.Checked = GroupBy == ScanGroup.Name;
			btnGroupAuthor.Checked = GroupBy == ScanGroup.Author;
			btnGroupCategory.Checked = GroupBy == ScanGroup.Category;
		}

		#endregion

		#region Control Events

		/// <summary>
		/// The tree's helper is queried at the current mouse screen position. Any node it returns
		/// is toggled between expanded and collapsed; when it returns null, nothing toggles.
		/// </summary>
		private void tree_AfterSelect(object sender, TreeViewEventArgs e) {
			TreeNode node = tree.GetTreeNodeHitAtExpandByScreenPosition(Control.MousePosition.X, Control.MousePosition.Y);
			if(node != null){
				if (node.IsExpanded){
					node.Collapse();
				} else {
					node.Expand();
				}
			}
			
			UpdateButtonStates();
		}

		/// <summary>
		/// The set for the current grouping is created on first use. The recorded state comes from
		/// the tree's selected node, not the node in the event: the name is removed if that node is
		/// expanded, or added if it is collapsed.
		/// </summary>
		private void updateCollapseTable(MultiSelectTreeView treeview) { 		
			Set t = (Set)_collapsedFolders[GroupBy];
			if(t == null) {
				_collapsedFolders.Add(GroupBy,new Set());
				t = (Set)_collapsedFolders[GroupBy];
			}
			if(treeview.SelectedNode != null) {
				if(treeview.SelectedNode.IsExpanded) {
					t.Remove(treeview.SelectedNode.Text);
				} else {
					if(!t.Contains(treeview.SelectedNode)) {
						t.Add(treeview.SelectedNode.Text,treeview.SelectedNode);
					}

				}
			}

		}

		/// <summary>
		/// On a scan node this opens its properties on the Criteria tab; ViewScanProps does nothing
		/// for a folder. For a folder it records the state now and clears the flag, so the next
		/// expand or collapse event is not recorded a second time.
		/// </summary>
		private void tree_DoubleClick(object sender, EventArgs e) {
			ViewScanProps(SelectedScan,FormScanProps.Tab.Criteria);
			MultiSelectTreeView tt = (MultiSelectTreeView)sender;

			if(SelectedScan == null) {
				updateCollapseTable((MultiSelectTreeView) sender);
				DoUpdateCollapseTable = false;
			}
		}

		/// <summary>
		/// Set by a right-button press in the tree, so the menu opens on release only when the
		/// press also began in the tree.
		/// </summary>
		bool rightbuttondown = false;

		private void tree_MouseDown(object sender, MouseEventArgs e) {
			if(e.Button == MouseButtons.Right) {
				rightbuttondown = true;
			}
			if(e.Button == MouseButtons.Right) { 
				// The node under the pointer is selected before the menu opens, so the menu's
				// enabled items match it. On empty space GetNodeAt returns null and the selection
				// is cleared.
				TreeNode rc = tree.GetNodeAt(e.X,e.Y);
				tree.SelectedNode =  rc;
				UpdateButtonStates();
			}
			
		}

		private void tree_MouseUp(object sender, MouseEventArgs e) {
			if(e.Button == MouseButtons.Right && rightbuttondown) {
				rightbuttondown = false;
				ShowTreeContextMenu(System.Windows.Forms.Control.MousePosition);
			}
		}

		private void tree_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e) {
			// Under Name grouping the single folder cannot be renamed; under every other grouping,
			// folders can be.
			if(!(e.Node.Tag is Scan) && GroupBy == ScanGroup.Name) e.CancelEdit = true;
		}

		/// <summary>
		/// Label is null when the user cancels editing. An empty label or unchanged text cancels
		/// too.
		/// </summary>
		private void tree_AfterLabelEdit(object sender, NodeLabelEditEventArgs e) {
			if(e.Label == null || e.Label.Length == 0 || e.Label == e.Node.Text) {
				e.CancelEdit = true;
				return;
			}
			if(e.Node.Tag is Scan) {
				Scan scan = (Scan)e.Node.Tag;
				if(scan.Name == e.Label) return;
				// Scan names must be unique across the whole collection; exact string equality is
				// used here, and the scan being renamed is excluded. A failed Rename reverts the
				// label.
				foreach(Scan s in ScanCollection.Scans) {
					if(s != scan && s.Name == e.Label) {
						MessageBox.Show("You already have a scan called '" + e.Label + "'.\r\nPlease select another name for this scan.", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						e.CancelEdit = true;
						return;
					}
				}
				try {
					ScanCollection.Scans.Rename(scan, e.Label);
				} catch {
					e.CancelEdit = true;
				}
			}

			// A folder rename writes the new label into each child scan's author or category and
			// saves it.
			if(e.Node.Parent == null) {
				bool isMergingFolders = false;
				foreach(TreeNode tn in tree.Nodes) {
					if(tn.Text == e.Label) {
						isMergingFolders = true;
					}
				}
				foreach(TreeNode node in e.Node.Nodes) {
					Scan s = node.Tag as Scan;
					if(s != null) {
						SetGroupField(s, e.Label);
						ScanCollection.Scans.SaveChanges(s);
					}
				}
				// If the folders have been merged, then redraw the tree, and
				// reselect the merging folder
				if(isMergingFolders) {
					RefreshTree();
					foreach(TreeNode node in tree.Nodes) {
						if(node.Text == e.Label) {
							tree.SelectedNode = node;
							node.EnsureVisible();
							return;
						}
					}
				}
			}
		}

		/// <summary>
		/// Delete works plain or with Shift (Shift skips confirmation in PromptDelete). Ctrl+R runs
		/// a single selection. Apps or Shift+F10 opens the menu, and F2 renames a single node.
		/// Enter opens a scan's properties or toggles a folder; Alt+Enter only acts on scans. The
		/// numeric-pad plus and minus keys zoom the selected chart's time axis.
		/// </summary>
		private void tree_KeyDown(object sender, KeyEventArgs e) {
			bool MultipleSelection=tree.SelectedNodes.Count > 1;
			switch(e.KeyCode) {
				case Keys.Delete:
					if((e.Modifiers != Keys.None) && (e.Modifiers != Keys.Shift)){break;}
					PromptDelete();
					e.Handled = true;
					break;
				case Keys.R:
					if(MultipleSelection || !e.Control) {break;}
					RunSelectedScan();
					e.Handled = true;
					break;
				case Keys.Apps:
					if(e.Modifiers != Keys.None) {break;}
					ShowTreeContextMenu();
					e.Handled = true;
					break;
				case Keys.F2:
					if(MultipleSelection || e.Modifiers != Keys.None || tree.SelectedNode == null) {break;}
					tree.SelectedNode.BeginEdit();
					break;
				case Keys.F10:
					if(e.Modifiers != Keys.Shift) {break;}
					ShowTreeContextMenu();
					e.Handled = true;
					break;
				case Keys.Return:
					if(MultipleSelection || (e.Modifiers != Keys.None && e.Modifiers != Keys.Alt)) {break;}
					if(SelectedScan != null) {
						ViewScanProps(SelectedScan, FormScanProps.Tab.Criteria);
						e.Handled = true;
						return;
					}
					if(tree.SelectedNode != null && e.Modifiers == Keys.None && tree.SelectedNode.Nodes.Count > 0) {
						if(tree.SelectedNode.IsExpanded) {
							tree.SelectedNode.Collapse();
						} else {
							tree.SelectedNode.Expand();
						}
						e.Handled = true;
					}
					break;
				case Keys.Add:
					if(_appRoot.SelectedChart == null) {break;}
					_appRoot.SelectedChart.TimeAxis.ZoomIn();
					return;
				case Keys.Subtract:
					if(_appRoot.SelectedChart != null) {
						_appRoot.SelectedChart.TimeAxis.ZoomOut();
					}
					break;
			}
		}
		
		private void tree_AfterCheck(object sender, TreeViewEventArgs e){UpdateRunButtonStates();}

		#endregion

		#region Operations

		/// <summary>
		/// Static so it can be called without a manager instance. It does nothing for a null scan
		/// or when the collection returns no file info.
		/// </summary>
		public static void EmailScan(Scan scan) {
			if(scan == null) {
				return;
			}
			System.IO.FileInfo fi = ScanCollection.Scans.GetFileInfo(scan);
			if(fi != null) {
				string body = 
					"BULLCHARTS TIP" + System.Environment.NewLine +
					"\t\t\t\t\t\t\t" + @"To add this scan to your scan manager, either save it in" + Environment.NewLine +
					"\t\t\t\t\t\t\t" + @"C:\Program Files\CydeTo\BullCharts\CustomScans," + Environment.NewLine +
					"\t\t\t\t\t\t\t" + @"then restart BullCharts, or drag the scan from your" + Environment.NewLine +
					"\t\t\t\t\t\t\t" + @"email program and drop it onto BullCharts.";
				Utils.sendEmail("BullScan", body, fi.FullName);
			}
		}

		/// <summary>
		/// False whenever any scan is running; otherwise true if at least one selected node holds a
		/// Scan.
		/// </summary>
		public bool CanRunScan {
			get {
				if(ScanExecuter.ScanRunning) return false;
				foreach(TreeNode node in tree.SelectedNodes) {
					if(node.Tag is Scan) return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Unlike CanRunScan, this ignores whether a scan is running.
		/// </summary>
		public bool CanDelete {
			get {
				if(tree.SelectedNodes.Count == 0) return false;
				foreach(TreeNode node in tree.SelectedNodes) {
					if(node.Tag is Scan) return true;
				}
				return false;
			}
		}

		/// <summary>
		/// The main form's ScanStart item is enabled when nothing is running and the active results
		/// window has a scan, or when the tree selection can run. With no results window selected,
		/// that item is left as it is.
		/// </summary>
		private void UpdateRunButtonStates() {
			btnRun.Enabled = CanRunScan;
			if(_appRoot.SelectedScanForm != null) {
				bool enableRun = 
					(!ScanExecuter.ScanRunning && _appRoot.SelectedScanForm.Scan != null) ||
					btnRun.Enabled;
				_appRoot.FormMDI.SetItemEnabled("ScanStart", enableRun);
			}
		}

		private void UpdateButtonStates() {
			bool multipleSelect = tree.SelectedNodes.Count > 1;
			UpdateRunButtonStates();
			btnEdit.Enabled = !multipleSelect && SelectedScan != null;
			btnCopy.Enabled = !multipleSelect && SelectedScan != null;
			btnDelete.Enabled = CanDelete;

			_appRoot.FormMDI.SetPopupEnabled("MdiScManRun", CanRunScan);
			_appRoot.FormMDI.SetPopupEnabled("MdiScManEdit", btnEdit.Enabled);
			_appRoot.FormMDI.SetPopupEnabled("GlobalCopy", btnCopy.Enabled);
			_appRoot.FormMDI.SetPopupEnabled("MdiScManDelete", btnDelete.Enabled);
			// Rename is enabled for a single selected scan, or for a single folder when the
			// grouping is not Name, matching what tree_BeforeLabelEdit allows. Because CanRunScan
			// is used, it is disabled while a scan runs.
			_appRoot.FormMDI.SetPopupEnabled("MdiScManRename", tree.SelectedNodes.Count == 1 && 
				(CanRunScan || GroupBy != ScanGroup.Name));
			_appRoot.FormMDI.SetPopupEnabled("MdiScManEmail", !multipleSelect && CanRunScan);
			_appRoot.FormMDI.SetPopupEnabled("MdiScManGroup", !multipleSelect);
		}

		/// <summary>
		/// For keyboard use, the menu is placed at the selected node's left edge at half its
		/// height. With no selection it appears 20 pixels inside the tree's corner.
		/// </summary>
		private void ShowTreeContextMenu() {
			TreeNode node = tree.SelectedNode;

			if(node == null) {
				Point pt = PointToScreen(tree.Location);
				pt.Offset(20, 20);
				ShowTreeContextMenu(pt);
			} else {
				node.EnsureVisible();
				Point pt = node.Bounds.Location;
				pt.Offset(2, node.Bounds.Height / 2);
				pt = tree.PointToScreen(pt);
				ShowTreeContextMenu(pt);
			}
		}

		private void ShowTreeContextMenu(Point location) {
			UpdateButtonStates();
			_appRoot.FormMDI.ShowContextMenu("PopupScanManager", location);
		}

		public void NewScan(Scan scan) {
			NewScan(scan, false);
		}

		/// <summary>
		/// Copies are not flagged as newly created. Every new scan or copy is put in "My Scans"
		/// before the dialog opens. The scan is added to the collection and tree only when the
		/// dialog returns OK. If it is cancelled, the scan is not in the tree and the SelectedScan
		/// setter clears the selection.
		/// </summary>
		private void NewScan(Scan scan, bool isCopy) {
			if(!isCopy) scan.NewlyCreatedScan = true;
			scan.Category = "My Scans";
			if(ViewScanProps(scan, FormScanProps.Tab.General) == DialogResult.OK) {
				ScanCollection.Scans.Add(scan);
				AddScanToTree(scan);
			}
			SelectedScan = scan;
		}

		private void DeleteScan() {
			if(!CanDelete) {
				return;}
			// Targets are gathered before any removal, because RemoveScanFromTree changes the
			// nodes and the selection.
			ArrayList deleteList = new ArrayList();

			foreach(TreeNode node in tree.SelectedNodes) {
				if(node.Tag is Scan) {
					deleteList.Add(node.Tag);
				}
			}
			foreach(Scan scan in deleteList) {
				// Stops at the first scan that is open in a results window. Scans earlier in the
				// list have already been deleted by then.
				if(FormMDI.FindScan(scan) != null) {
					MessageBox.Show("The scan selected is currently open.\r\nPlease close the scan before deleting it.", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
				RemoveScanFromTree(scan);
				try{
					// Errors from the collection are swallowed after the node has already left the
					// tree.
					ScanCollection.Scans.Remove(scan);
				}catch{}
			}
		}

		private void PromptDelete() {
			if(!CanDelete) {
				return;}
			// Holding Shift skips the confirmation. Otherwise the trimmed names are joined with
			// CRLF, and the last CRLF is removed before the prompt.
			if((Control.ModifierKeys & Keys.Shift) != Keys.Shift) {	
				string names = "";
				foreach(TreeNode node in tree.SelectedNodes) {
					if(node.Tag is Scan) {
						names = names + ((Scan)node.Tag).Name.Trim() + "\r\n";
					}
				}
				if(names.EndsWith("\r\n")){
					names=names.Substring(0,names.Length-2);
				}
				if(MessageBox.Show("Are you sure you want to delete the following scans:\r\n"+names, Preferences.AppName, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK) 
					return;
			}
			DeleteScan();
		}

		private void ViewScan(Scan scan, bool run) {
			ViewNormalScan(scan, run);
		}

		private void ViewNormalScan(Scan scan, bool run) {
			if(scan == null) throw new ArgumentNullException("scan");

			string errors = scan.ValidateScan(_appRoot.Parser);
			if(errors != null) {
				MessageBox.Show(errors, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			FormScanResults frm = FormMDI.FindScan(scan);

			if(frm == null) frm = _appRoot.SelectedScanForm;


			if(frm != null) {
				frm.Scan = scan;
				frm.Select();
				if(run) {
					frm.RunScan();
				}
			} else {
				frm = new FormScanResults(_appRoot);
				frm.Scan = scan;
				frm.RunOnOpen = run;
				FormMDI.AddWindow(frm);
			}
		}

		/// <summary>
		/// Removing and re-adding the node moves it to the right folder and sorted position after
		/// its name or group field changes.
		/// </summary>
		public void TreeInfoChanged(Scan scan) {
			RemoveScanFromTree(scan);
			AddScanToTree(scan);
			SelectedScan = scan;
		}

		private DialogResult ViewScanProps(Scan scan, FormScanProps.Tab action) {
			if(scan == null) return DialogResult.Cancel;
			using(FormScanProps f = new FormScanProps(_appRoot)) {
				f.Scan = scan;
				// The General tab is used only for new scans and copies, so it also marks the
				// dialog as a new scan.
				if(action == FormScanProps.Tab.General) f.IsNewScan = true;
				f.OpenTab = action;

				DialogResult result = f.ShowDialog(_appRoot.FormMDI);
				// The run starts after the dialog closes, whatever result the dialog returned.
				if(f.RunAfterClose) {
					RunScan(scan);
				}
				return result;
			}
		}

		#endregion

		#region Shortcuts

		private void DNB_ItemClick(object sender, EventArgs e) {
			ItemClick(sender as BaseItem);
		}

		private void SetItemVisible(string name, TreeNode node, SecurityGroup group) {
			SetItemVisible(name, group.CanDoAction(name, null));
		}

		private void SetItemVisible(string name, bool value) {
			_appRoot.FormMDI.SetItemVisible(name, value);
		}

		private void SetItemChecked(string name, bool value) {
			_appRoot.FormMDI.SetItemChecked(name, value);
		}

		private void SetItemText(string name, string value) {
			_appRoot.FormMDI.SetItemText(name, value);
		}

		private void SetItemToolTip(string name, string value) {
			_appRoot.FormMDI.SetItemToolTip(name, value);
		}

		private void SetItemEnabled(string name, bool value) {
			_appRoot.FormMDI.SetItemEnabled(name, value);
		}

		#endregion

		#region Serialisation

		// Dumps the current state of the Scan Manager
		// Store:
		//	- selected tree nodes - the scan currently selected
		//	- grouping mode
		//	- collapsed folders
		// 
		public SerialiseInfo SerialiseInfo {
			get {
				// Bundles the grouping, the selected node paths and the collapsed-folder table for
				// storage.
				return new ScanManagerSerialiseInfo(GroupBy,SelectedNodePath,_collapsedFolders);
			}
			set {
				if(value is ScanManagerSerialiseInfo) {
					// The collapse table is set before GroupBy so a rebuild reads the restored
					// state. restorExpandCollapse still runs, because GroupBy does nothing when
					// the grouping is unchanged. The top node is then scrolled to the selection
					// and the tree scrolled fully left.
					ScanManagerSerialiseInfo smsi = (ScanManagerSerialiseInfo)value;
					if(smsi.CollapseItems != null) {
						_collapsedFolders = smsi.CollapseItems;
					}
					GroupBy = smsi.GroupBy;
					restorExpandCollapse();
					SelectedNodePath = smsi.SelectedNodePath;	
					tree.TopNode = tree.SelectedNode;
					SendMessage(tree.Handle,WM_HSCROLL,SB_LEFT,0);				
				}
			}
		}
		#endregion


		/// <summary>
		/// Hides watch-list items that do not apply to scans. Copy is enabled only when a scan is
		/// selected and none is running.
		/// </summary>
		public void UpdateEditMenu() {
				SetItemVisible("GlobalCopySymbols", false);
				SetItemVisible("GlobalCreateAsWatchList",false);
				SetItemVisible("GlobalPopupAddToWatchList", false);
				SetItemEnabled("GlobalCopy", CanRunScan);
		}

		/// <summary>
		/// Menu, context-menu and toolbar items share one switch by name. Example:
		/// "MdiScManGroupNameContext" is cut at "Context", then "MdiScMan" is removed, giving
		/// "GroupName"; "btnNewBasicScan" becomes "NewBasicScan". Names that match no case are
		/// ignored.
		/// </summary>
		public void ItemClick(BaseItem item) {
			if(item == null) return;
			string name = item.Name;
			if(name.IndexOf("Context") > -1) {
				name = name.Substring(0, name.IndexOf("Context"));
			}
			if(name.StartsWith("btn")) {
				name = name.Substring("btn".Length);
			}
			if(name.StartsWith("MdiScMan")) {
				name = name.Substring("MdiScMan".Length);
			}
			switch(name) {
				case "NewBasicScan":
				case "New": 
					NewScan(new BasicScan(true));
					break;
				case "NewBullScriptScan":
					NewScan(new BullScriptScan(true));
					break;
				case "NewTradeSimScan":
					// Without the plug-in the user may still create the scan after confirming;
					// Cancel stops it.
					if(!TradeSimScan.TradeSimInstalled) {
						string message = 
							"This feature requires the TradeSim plug-in.\r\n"+
							"Contact " + Preferences.AppName + " to learn more about TradeSim.\r\n\r\n" +
							"If you already have TradeSim installed then please ensure that the\r\n" +
							"that the TradeSim DLL is in the 'External Function DLLs' folder.\r\n\r\n" +
							"Without the plug-in you can create and modify TradeSim scans, but\r\n" +
							"you can not run them. Would you like to create a TradeSim scan anyway?"; 
						if(DialogResult.Cancel == MessageBox.Show(message, Preferences.AppName + " - TradeSim Required", MessageBoxButtons.OKCancel, MessageBoxIcon.Information)) {
							break;
						}
					}
					NewScan(new TradeSimScan(true));
					break;
				case "Run":
					RunSelectedScan();
					break;
				case "Edit":
					ViewScanProps(SelectedScan, FormScanProps.Tab.Criteria);
					break;
				case "GlobalCopy":
				case "Copy":
					if(SelectedScan == null) {
						break;
					}
					// OriginalName is cleared so the copy is treated as a separate scan from its
					// source.
					Scan copy = SelectedScan.Clone();
					copy.OriginalName = null;
					copy.Name = copy.Name + " (copy)";
					NewScan(copy, true);
					break;
				case "Delete":
					PromptDelete();
					break;
				case "Rename":
					if(tree.SelectedNode != null) {
						tree.SelectedNode.BeginEdit();
					}
					break;
				case "Email":
					EmailScan(SelectedScan);
					break;
				case "GroupName":
					GroupBy = ScanGroup.Name;
					break;
				case "GroupType":
					GroupBy = ScanGroup.Type;
					break;
				case "GroupAuthor":
					GroupBy = ScanGroup.Author;
					break;
				case "GroupCategory":
					GroupBy = ScanGroup.Category;
					break;
			}
		}

		#region ScanExecuter Events

		public void Populate(){
		}


		/// <summary>
		/// The event can arrive off the UI thread, so the refresh is queued with BeginInvoke.
		/// Exceptions are swallowed, such as when the control has no window handle yet or has been
		/// disposed.
		/// </summary>
		private void ScanExecuter_ScanRunningChanged(object sender, EventArgs e) {
			try {
				BeginInvoke(new MethodInvoker(UpdateButtonStates));
			} catch {}
		}

		private void Scans_ChangesDetected(object sender, EventArgs e) {
			object []args = {sender, e};
			Invoke(new EventHandler(Safe_Scans_ChangesDetected), args);
		}

		private void Safe_Scans_ChangesDetected(object sender, EventArgs e) {
		}

		public void RunScan(Scan scan) {
			// A single scan runs as BatchScanType.Current. Nothing happens for null or while
			// another scan is running.
			if(scan == null || ScanExecuter.ScanRunning) return;
			ScanRunner runner = new ScanRunner(FormMDI);
			runner.ScanType = BatchScanType.Current;
			runner.List = new ScanList();
			runner.List.Add(scan);
			runner.Run();
		}

		public void RunSelectedScan() {
			if(!CanRunScan) return;
			if(tree.SelectedNodes.Count == 1) {
				if(SelectedScan != null) RunScan(SelectedScan);
			} else {
				// For several selected scans, the option dialog chooses the batch type and run
				// order before the runner starts.
				FormScanOption frm = new FormScanOption(SelectedScanList);
				if(frm.ShowDialog(FormMDI) == DialogResult.OK) {
					ScanRunner runner = new ScanRunner(FormMDI);
					runner.ScanType = frm.ScanType;
					runner.List = frm.OrderedList;
					frm.Dispose();
					runner.Run();
				}
			}
		}
		#endregion

		/// <summary>
		/// True only while PopulateScanTree calls ExpandAll, so that mass expansion is not recorded
		/// as user state.
		/// </summary>
		private bool expandAllInTheProcess = false;

		/// <summary>
		/// The flag is always reset to true here, so a cleared flag suppresses recording for
		/// exactly one event.
		/// </summary>
		private void tree_AfterCollapse(object sender, TreeViewEventArgs e) {
			if(DoUpdateCollapseTable) {
				updateCollapseTable((MultiSelectTreeView) sender);
			}
			DoUpdateCollapseTable = true;
		}

		private void tree_AfterExpand(object sender, TreeViewEventArgs e) {
			// Expansions made by ExpandAll are also skipped here; the flag is still reset
			// afterwards.
			if(DoUpdateCollapseTable && !expandAllInTheProcess) {
				updateCollapseTable((MultiSelectTreeView) sender);
			}
			DoUpdateCollapseTable = true;
		}
	}
}
