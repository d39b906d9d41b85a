/*
 * Shows the workspace folder as a tree and runs the user's commands on its nodes. The work is
 * passed to the WorkspaceTag stored in each node's Tag, which decides through CanDoAction and
 * carries out through DoAction. Toolbar buttons, context-menu items and keys all end in ItemClick
 * or tree_KeyDown, which turn an item name into an action name. Drag and drop is tracked in fields
 * set by DragEnter, changed by DragOver and cleared by DragDrop or DragLeave. A right-button drop
 * is held in _treeDragDropInfo until an option in the popup menu replays it. The selection is
 * recorded so it can be restored after a cancelled open, a rename or a rebuild of the tree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using BelbeNix.Controls;
using BelbeNix.Common;

namespace BelbeNix.ChartsFramework
{
	/// <summary>
	/// This class handles Workspace of chart.
	/// </summary>
	public class WorkspaceManager : UserControl, IDockingControl
	{
        /// <summary>
        /// True from DragEnter until the drop or DragLeave; the expand and collapse timers act only
        /// while it is set.
        /// </summary>
        bool _dragDropMode = false;
        /// <summary>
        /// Selection when the drag entered; DragOver moves the selection onto the node under the
        /// cursor, so this is used to put it back.
        /// </summary>
        TreeNode _selectedBeforeDrag = null;      
        /// <summary>
        /// Set in tree_BeforeSelect, so during OpenSelectedWorkspace it holds the node that was
        /// selected before the double-clicked one.
        /// </summary>
        TreeNode _previousSelectedNode = null;
        /// <summary>
        /// Path of the current selection, written in tree_AfterSelect; Populate uses it to select
        /// the same node again, and an empty string means there is no path.
        /// </summary>
        string _previousSelectedNodePath = "";
        /// <summary>
        /// Mouse and modifier state copied from DragEnter; bit 1 is the left mouse button and bit 2
        /// the right one, which choose between dropping at once and showing the options menu.
        /// </summary>
        int _dragDropKeyState = 0;
        DragEventArgs _dragEventArgs = null;
        /// <summary>
        /// Snapshot of a right-button drop, built when the options menu closes and cleared once it
        /// is replayed.
        /// </summary>
        TreeDragDropInfo _treeDragDropInfo;
        AppRoot _appRoot;
        private IContainer components;
        private Bar barButtons;
        private ButtonItem btnOpen;
        private ButtonItem btnNew;
        private ButtonItem btnNewWorkspace;
        private ButtonItem btnNewFolder;
        private ButtonItem btnSave;
        private ButtonItem GlobalCopy;
        private ButtonItem btnDelete;
        private BelbeNixTreeView treeView;	// can drag and drop features.
        private ImageList treeImages;
        private Timer timerExpand;
        private Timer timerCollapse;
        /// <summary>
        /// Static, so every instance shares it; Populate sets it to the last top-level node with a
        /// directory tag.
        /// </summary>
        private static TreeNode _workSpaceNode;
        private ButtonItem btnAdd;
        protected int fontSize;

        public TreeNode WorkspaceNode
        {
            get { return WorkspaceManager._workSpaceNode; }
        }
		public WorkspaceManager(AppRoot appRoot)
		{
            fontSize = BelbeNix.Common.Utils.FontSize();
            _appRoot=appRoot;
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
            // The resized copy is used only by the tree; the toolbar keeps the designer's
            // treeImages at 16x16.
            ImageList imageList = BelbeNix.Common.Utils.resizeImagelist(treeImages, new System.Drawing.Size(fontSize, fontSize));
            treeView.ImageList = imageList;
		}
		public void InitButtonImages()
		{
            return;
		}

		/// <summary>
		/// Rebuilds the tree from one root node made from Preferences.WorkspacePath and marked
		/// IsRoot. Before the root is added and expanded, TreeHelper.AddDummyNode gives it a child,
		/// so it has something to expand; tree_BeforeExpand then passes the expansion to the
		/// directory tag.
		/// </summary>
		public static void PopulateWorkspaceTree(TreeView tree)
		{
			tree.Nodes.Clear();
			TreeNode root = new WorkspaceDirectoryTag(Preferences.WorkspacePath) { IsRoot = true  }.MakeNode();
            
			if (root != null)
			{
                TreeHelper.AddDummyNode(root);
				tree.Nodes.Add(root);
				root.Expand();
			}
		}

		/// <summary>
		/// Only file nodes are opened. If prompting is on, Cancel selects the earlier node again
		/// and stops, Yes runs "Save" on the earlier node's tag before opening, and any other
		/// answer opens without saving.
		/// </summary>
		private void OpenSelectedWorkspace()
		{
            if (treeView.SelectedNode != null && treeView.SelectedNode.Tag is WorkspaceFileTag)
            {
                if (Preferences.PromptSaveWorkspace)
                {
                    DialogResult saveResult = BelbeNix.Utils.MessageHelper.ShowYesNoMessage("Do you want to save current workspace?", "Save workspace");
                    if (saveResult == DialogResult.Cancel)
                    {
                        if (_previousSelectedNode != null)
                        {
                            treeView.SelectedNode = _previousSelectedNode;
                        }
                        return;
                    }else if(saveResult == DialogResult.Yes)
                    {
                        if (_previousSelectedNode != null)
                        {
                            WorkspaceTag previousSelectedNodeTag = TreeHelper.GetTag(_previousSelectedNode);
                            if (previousSelectedNodeTag != null)
                            {
                                previousSelectedNodeTag.DoAction(_previousSelectedNode, "Save", null);
                            }
                        }
                    }
                }
                WorkspaceFileTag tag = (WorkspaceFileTag)(treeView.SelectedNode.Tag);
                // The file is opened by the path stored in its tag, not by the node text.
                _appRoot.FormMDI.OpenFile(tag.Path, true);               
            }
		}

		/// <summary>
		/// Directory tags handle their own expansion, which is where a directory node gets its
		/// children.
		/// </summary>
		private void tree_BeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			if (e.Node != null &&
				e.Node.Tag is WorkspaceDirectoryTag)
				((WorkspaceDirectoryTag)e.Node.Tag).OnExpand(e.Node);
		}

		private void tree_DoubleClick(object sender, System.EventArgs e)
		{
            OpenSelectedWorkspace();
        }

		/// <summary>
		/// Right-clicking a node first selects it, so the menu items and the later ItemClick work
		/// on that node.
		/// </summary>
		private void tree_MouseUp(object sender, MouseEventArgs e)
		{
            if (treeView.CanShowContextMenu)
            {
                TreeNode node = treeView.GetNodeAt(e.X, e.Y);
                if (node != null)
                {
                    treeView.SelectedNode = node;
                    ShowTreeContextMenu(node, Control.MousePosition);
                }
            }
        }

		/// <summary>
		/// Cancels the label editing if the node may not be renamed
		/// </summary>
		private void tree_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
		{
			// A node without a WorkspaceTag can never be renamed; otherwise the tag's "Rename"
			// permission decides.
			WorkspaceTag tag = TreeHelper.GetTag(e.Node);
			if (tag != null)
			{
				bool canRename = tag.CanDoAction("Rename", null);
				e.CancelEdit = !canRename;
			}
			else
				e.CancelEdit = true;
		}

		/// <summary>
		/// Handles the label editing
		/// </summary>
		private void tree_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
		{
			// e.Label is null when the edit ends without a new name, so nothing is renamed.
			if (e.Label != null)
			{
				// Changes name according to the tag properties
				TreeHelper.GetTag(e.Node).DoAction(e.Node, "Rename", e.Label);
                // While this event runs, e.Node.Text still holds the old name. If the stored path
                // points at this node, its last part is replaced: a path ending in "Old" with
                // label "New" ends in "New" afterwards, so Populate can still find the node.
                if (_previousSelectedNodePath != "")
                {
                    TreeNode pNode = TreeUtils.FindNodeByPath(treeView, _previousSelectedNodePath);
                    if (pNode == e.Node)
                    {
                        if(_previousSelectedNodePath.EndsWith(e.Node.Text))
                        {
                            int index = _previousSelectedNodePath.LastIndexOf(e.Node.Text);
                            _previousSelectedNodePath = _previousSelectedNodePath.Remove(index, e.Node.Text.Length).Insert(index, e.Label);
                        }
                    }
                }
			}
            // Runs even for a cancelled edit, so the edited node stays selected.
            treeView.SelectedNode = e.Node;
        }


		/// <summary>
		/// Remembers the selected node before the selection is changed
		/// </summary>
		private void tree_BeforeSelect(object sender, TreeViewCancelEventArgs e)
		{
			_previousSelectedNode = treeView.SelectedNode;
		}


		/// <summary>
		/// Shows a context menu corresponding to the tag of the selected tree node
		/// If the specified node is null the context menu is displayed for the visible area
		/// </summary>
		private void ShowTreeContextMenu(TreeNode node)
		{
			if (node == null)
			{
				Point p = this.PointToScreen(treeView.Location);
				p.Offset(20, 20);
				ShowTreeContextMenu(node, p);
				return;
			}

			node.EnsureVisible();
			Point location = node.Bounds.Location;
			location.Offset(2, node.Bounds.Height / 2);
			location = treeView.PointToScreen(location);
			ShowTreeContextMenu(node, location);
		}


		/// <summary>
		/// Shows a context menu for the specified tree node under the screen point
		/// </summary>
		private void ShowTreeContextMenu(TreeNode node, Point screenPoint)
		{
            // Only nodes with a WorkspaceTag get a menu. Each item is shown only if the tag allows
            // that action, and ExpandCollapse is shown only for nodes with children; its text
            // names the opposite of the current state.
            if (node == null || node.Tag == null || !(node.Tag is WorkspaceTag))
            {
                return;
            }
            WorkspaceTag tag2 = TreeHelper.GetTag(node);
            this.SetItemVisible("Open", tag2);
            this.SetItemVisible("NewFolder", tag2);
            this.SetItemVisible("NewWorkspace", tag2);
            this.SetItemVisible("Copy", tag2);
            this.SetItemVisible("Paste", tag2);
            this.SetItemVisible("Rename", tag2);
            this.SetItemVisible("Save", tag2);
            this.SetItemVisible("Delete", tag2);
            this.SetItemVisible("Refresh", tag2);
            this.SetItemVisible("Email", tag2);
            this.SetItemVisible("Properties", tag2);
            this.SetItemVisible("ExpandCollapse", node.Nodes.Count > 0);
            this.SetItemText("ExpandCollapse", node.IsExpanded ? "Collapse" : "Expand");
            _appRoot.FormMDI.ShowContextMenu("PopupWorkspaceList", screenPoint);
        }

		/// <summary>
		/// "Move here" is enabled only when Move is in both the effect chosen by DragOver and the
		/// effects the source allows.
		/// </summary>
		private void ShowDragDropOptionContextMenu(DragEventArgs e)
		{
            if (e != null)
            {
                SetItemEnabled("MdiPopupMoveHere", ((e.Effect & e.AllowedEffect & DragDropEffects.Move) == DragDropEffects.Move));
            }
            _appRoot.FormMDI.ShowContextMenu("PopupWorkspaceList", Control.MousePosition);
		}

		/// <summary>
		/// The target is read from the current selection, which DragOver set to the node under the
		/// cursor, so the snapshot must be built before the selection is reset to the node selected
		/// before the drag.
		/// </summary>
		public void DragDropOptionContextMenuClosed()
		{
            _treeDragDropInfo = new TreeDragDropInfo(this._selectedBeforeDrag, treeView.SelectedNode, _dragEventArgs);
            _dragDropMode = false;
            treeView.SelectedNode = _selectedBeforeDrag;
            _dragDropKeyState = 0;
            _dragEventArgs = null;
        }

        /// <summary>
        /// Senders that are not ButtonItems, such as the Bar itself, become null and are ignored by
        /// ItemClick.
        /// </summary>
        private void DNB_ItemClick(object sender, EventArgs e)
        {
            this.ItemClick(sender as DevComponents.DotNetBar.ButtonItem);
        }
        /// <summary>
        /// Names beginning with "Global" are passed on unchanged; any other name gets the
        /// "MdiWSMan" prefix, so "Open" becomes "MdiWSManOpen". Visibility comes from the tag's
        /// permission for the name without the prefix.
        /// </summary>
        private void SetItemVisible(string name, WorkspaceTag tag)
        {
            bool visible = tag.CanDoAction(name, null);
            name = name.StartsWith("Global")? name : "MdiWSMan"+name;
            _appRoot.FormMDI.SetItemVisible(name, visible);
        }
        private void SetItemVisible(string name, bool visible)
        {
            name = name.StartsWith("Global") ? name : "MdiWSMan" + name;
            _appRoot.FormMDI.SetItemVisible(name, visible);
        }
        /// <summary>
        /// No prefix is added here, so callers pass the full item name, for example
        /// "MdiPopupMoveHere".
        /// </summary>
        private void SetItemEnabled(string name,bool value)
        {
            _appRoot.FormMDI.SetItemEnabled(name, value);
        }
        private void SetItemText(string name, string text)
        {
            name = "MdiWSMan" + name;
            _appRoot.FormMDI.SetItemText(name, text);
        }

		private void tree_AfterSelect(object sender, TreeViewEventArgs e)
		{
            _previousSelectedNodePath = TreeUtils.GetNodePath(treeView.SelectedNode);
            SetButtonStatus();
		}

		/// <summary>
		/// When the selected node has no WorkspaceTag, every key is ignored, including the zoom
		/// keys.
		/// </summary>
		private void tree_KeyDown(object sender, KeyEventArgs e)
		{
			// The current node should be selected when the user presses a key
			TreeNode currentNode = this.treeView.SelectedNode;
			WorkspaceTag currentTag = TreeHelper.GetTag(currentNode);
			if (currentTag == null)
				return;
			switch (e.KeyCode)
			{
				// pressed SHIFT+DEL/DEL
				case Keys.Delete:
					if (e.Modifiers == Keys.None || e.Modifiers == Keys.Shift)
					{
						// A plain Delete asks for confirmation; Shift+Delete passes prompt =
						// false.
						DeleteNode(currentTag, currentNode, e.Modifiers == Keys.None);
						e.Handled = true;
					}
					break;

				// pressed F2
				case Keys.F2:
					if (e.Modifiers == Keys.None &&
						currentTag.CanDoAction("Rename", null))
					{
						currentNode.BeginEdit();
						e.Handled = true;
					}
					break;

				case Keys.F5:
                    if (e.Modifiers == Keys.None && currentTag.CanDoAction("Refresh", null))
                    {
						Populate();
						e.Handled = true;
					}
					break;

				case Keys.Return:
					if (e.Modifiers == Keys.Alt)
					{
						currentTag.DoAction(currentNode, "Properties", null);
						e.Handled = true;
					}
					break;

				// The Apps key needs no modifier, but F10 opens the menu only together with Shift.
				case Keys.Apps:
                case Keys.F10:
                    if (e.KeyCode == Keys.Apps || e.Modifiers == Keys.Shift)                   
                    {
                        ShowTreeContextMenu(currentNode);
                        e.Handled = true;
                    }
                    break;
				// The plus and minus keys zoom the time axis of the selected chart, not the tree.
				case Keys.Add:
					if( _appRoot.SelectedChart != null )
						_appRoot.SelectedChart.TimeAxis.ZoomIn();
					break;
				case Keys.Subtract:
					if (_appRoot.SelectedChart != null)
						_appRoot.SelectedChart.TimeAxis.ZoomOut();
					break;
			}
		}
		/// <summary>
		/// The workspace root can't be copied or deleted, and directory nodes can't be opened or
		/// saved. A node is the root when it equals the static _workSpaceNode. A selected node is
		/// required.
		/// </summary>
		private void SetButtonStatus()
		{
			bool root = treeView.SelectedNode == _workSpaceNode;
			bool dir = treeView.SelectedNode.Tag is WorkspaceDirectoryTag;
			btnOpen.Enabled = !dir;
			GlobalCopy.Enabled = !root;
			btnSave.Enabled = !dir;
			btnDelete.Enabled = !root;
		}

		/// <summary>
		/// The node to select next is chosen before the deletion, while its links still exist: the
		/// next sibling, else the previous one, else the parent. The selection is set only when the
		/// node has really left the tree (its TreeView is null).
		/// </summary>
		private void DeleteNode(WorkspaceTag tag, TreeNode node, bool prompt)
		{
            if (tag.CanDoAction("Delete", prompt))
            {
                TreeNode nextNode = node.NextNode != null ? node.NextNode : node.PrevNode;
                if (nextNode == null)
                {
                    nextNode = node.Parent;
                }
                tag.DoAction(node, "Delete", prompt);

                // Select the node or a related node if the deletion occurred
                // without user interaction through the context menu
                if (node.TreeView == null && nextNode != null)
                    treeView.SelectedNode = nextNode;
            }
                
            return;
		}
		/// <summary>
		/// Nothing is stored for this panel: the getter returns null and the setter ignores its
		/// value.
		/// </summary>
		public SerialiseInfo SerialiseInfo
		{
			get { return null; }
			set { }
		}

		/// <summary>
		/// The tree is rebuilt, then the stored path selects the same node again; if the path is
		/// empty or no longer found, the first top-level node is selected. Setting the selection
		/// fires tree_AfterSelect, which stores the path again.
		/// </summary>
		public void Populate()
		{
            PopulateWorkspaceTree(this.treeView);
			foreach (TreeNode node in treeView.Nodes)
			{
				if (node.Tag is WorkspaceDirectoryTag)
				{
					_workSpaceNode = node;
				}
			}
            TreeNode selectNode = null;
            if(_previousSelectedNodePath!="")
            {
                selectNode = TreeUtils.FindNodeByPath(treeView, _previousSelectedNodePath);
            }
            if (selectNode != null)
            {
                treeView.SelectedNode = selectNode;
                return;
            }
            treeView.SelectedNode = treeView.Nodes[0];
        }
        public void UpdateEditMenu()
        {
 			// Copy is shown only for a selected node with a WorkspaceTag that is not the root; the
 			// other global edit items are always hidden by this method.
 			SetItemVisible("GlobalCopy", (treeView.SelectedNode != null &&
                treeView.SelectedNode.Tag is WorkspaceTag && !((WorkspaceTag)(treeView.SelectedNode.Tag)).IsRoot));
            SetItemVisible("GlobalCopySymbols", false);
            SetItemVisible("GlobalSelectAll", false);
            SetItemVisible("GlobalCreateAsWatchList", false);
            SetItemVisible("GlobalPopupAddToWatchList", false);
        }
        /// <summary>
        /// Adds a workspace file under the first top-level node through its "AddWithFile" action.
        /// With checkLimitNumber, the children are counted and the method returns without adding
        /// once the count reaches maxCount, so at most four existing children leave room. If
        /// exactly one child is counted, the tree is rebuilt once and counted again;
        /// isFirstChkCount stops a second retry. Example: one child, rebuilt to three, gives a
        /// count of 3, so the file is added.
        /// </summary>
        public void addNewWorkspaceFile(string path, bool checkLimitNumber)
        {
            TreeNode rootNode = treeView.Nodes[0];
            WorkspaceTag _rootTag = rootNode == null ? null : TreeHelper.GetTag(rootNode);
            bool isFirstChkCount = true;
            if (_rootTag != null)
            {
                if (checkLimitNumber)
                {
                    int maxCount = 5;
                    int fileCount = 0;
                    while(true)
                    {
                        foreach (var item in rootNode.Nodes)
                        {
                            TreeNode node = (TreeNode)item;
                            fileCount++;
                            if(fileCount>=maxCount)
                            {
                                return;
                            }
                        }
                        if(fileCount==1)
                        {
                            this.Populate();
                            rootNode = treeView.Nodes[0];
                            _rootTag = TreeHelper.GetTag(rootNode);
                            if(isFirstChkCount)
                            {
                                isFirstChkCount = false;
                                fileCount = 0;
                                continue;
                            }
                        }
                        break;
                    }
                }
                _rootTag.DoAction(rootNode, "AddWithFile", path);
            }
        }
        /// <summary>
        /// Turns an item name into an action name. Clicking "btnNew" itself runs the sub-item whose
        /// image index matches the one shown on btnNew, the choice made last. The prefixes "btn",
        /// "MdiWSMan" and "MdiPopup" are then removed in that order: "btnNewFolder" gives
        /// "NewFolder" and "MdiPopupMoveHere" gives "MoveHere", while "GlobalCopy" stays as it is.
        /// </summary>
        public void ItemClick(ButtonItem item)
        {
            if (item == null){
                return;
            }
            string tag = item.Name;
            if(tag=="btnNew"){
                foreach (ButtonItem subItem in item.SubItems) {
                    if (item.ImageIndex == subItem.ImageIndex) {
                        item = subItem;
                        tag = subItem.Name;
                        break;
                    }
                }
                btnNew.ImageIndex = item.ImageIndex;
                btnNew.Tooltip = item.Tooltip;
            }

            string tag2 = tag;
            if (tag.StartsWith("btn"))
            {
                tag = tag.Substring("btn".Length);
            }
            if (tag.StartsWith("MdiWSMan"))
            {
                tag = tag.Substring("MdiWSMan".Length);
            }
            if (tag.StartsWith("MdiPopup"))
            {
                tag = tag.Substring("MdiPopup".Length);
            }
            TreeNode selectedNode = treeView.SelectedNode;
            WorkspaceTag selectedTag = selectedNode == null ? null : TreeHelper.GetTag(selectedNode);
            // A New item becomes the face of btnNew. If the selected node can't do that action,
            // the workspace root is used as the parent instead.
            if (tag2.StartsWith("btnNew"))
            {
                btnNew.ImageIndex = item.ImageIndex;
                btnNew.Tooltip = item.Tooltip;
                if (selectedTag == null || !selectedTag.CanDoAction(tag, null))
                {
                    selectedNode = _workSpaceNode;
                    selectedTag = TreeHelper.GetTag(selectedNode);

                }
            }


            switch (tag)
            {
                case "Open":
                    OpenSelectedWorkspace();
                    break;
                case "ExpandCollapse":
                    selectedNode.Toggle();
                    break;
                case "Properties":
                    if (selectedTag != null)
                    {
                        selectedTag.DoAction(selectedNode, "Properties", null);
                    }
                    break;
                case "Delete":
                    if (selectedTag != null)
                    {
                        this.DeleteNode(selectedTag, selectedNode, true);
                    }
                    break;
                case "Rename":
                    selectedNode.BeginEdit();
                    break;
                case "Refresh":
                    Populate();
                    break;
                case "GlobalCopy":
                    // A copy made from the toolbar or the menu goes into the source's own parent.
                    selectedTag.DoAction(selectedNode, "Copy", selectedNode.Parent);
                    break;
                // The three drop options change the effect on the stored drag arguments and replay
                // the drop. With None the replay only restores the selection and scrolling;
                // nothing is moved or copied. A null snapshot makes each of them do nothing.
                case "CopyHere":
                    if (_treeDragDropInfo == null) { break; }
                    _treeDragDropInfo.Args.Effect = DragDropEffects.Copy;
                    this.Handle_TreeView_DragDrop(_treeDragDropInfo);
                    break;
                case "MoveHere":
                    if (_treeDragDropInfo == null) { break; }
                    _treeDragDropInfo.Args.Effect = DragDropEffects.Move;
                    this.Handle_TreeView_DragDrop(_treeDragDropInfo);
                    break;
                case "CancelDragDrop":
                    if (_treeDragDropInfo == null) { break; }
                    _treeDragDropInfo.Args.Effect = DragDropEffects.None;
                    this.Handle_TreeView_DragDrop(_treeDragDropInfo);
                    break;

                // Any other name, such as "NewFolder", "Save" or "Add", goes straight to the
                // selected tag as an action name.
                default:
                    if (selectedTag != null)
                    {
                        selectedTag.DoAction(selectedNode, tag, null);
                    }
                    break;
            }
        }
        #region TreeView Drag and drop
        /// <summary>
        /// The root and nodes without a WorkspaceTag can't be dragged. Copy is always offered; Move
        /// is added only when the tag allows it.
        /// </summary>
        private void treeView_ItemDrag(object sender, ItemDragEventArgs e)
        {
            if (e.Item is TreeNode)
            {
                // Do not permit a drag & drop operation if the node tag is no workspace tag
                WorkspaceTag tag = ((TreeNode)e.Item).Tag as WorkspaceTag;
                if (tag == null || tag.IsRoot)
                    return;

                DragDropEffects de = DragDropEffects.Copy;
                if (tag.CanDoAction("Move", null))
                    de |= DragDropEffects.Move;
                this.treeView.DoDragDrop(e.Item, de);
            }
        }

        private void treeView_DragDrop(object sender, DragEventArgs e)
        {
            // A left-button drag drops at once with the effect chosen in DragOver; a right-button
            // drag shows the options menu instead. With no selected node, only the drag state is
            // cleared.
            if (treeView.SelectedNode != null)
            {
                if ((this._dragDropKeyState & 1) == 1)// Self Manipulation
                {
                    Handle_TreeView_DragDrop(e);
                }
                else if ((this._dragDropKeyState & 2) == 2)//D &D Manipulation
                {
                    this.ShowDragDropOptionContextMenu(e);
                }
            }
            else
            {
                _dragDropMode = false;
                treeView.SelectedNode = _selectedBeforeDrag;
                _dragDropKeyState = 0;
                _dragEventArgs = null;
            }
        }

        /// <summary>
        /// The node under the cursor is selected, so the current selection serves as the drop
        /// target throughout the drag.
        /// </summary>
        private void treeView_DragOver(object sender, DragEventArgs e)
        {
            Point clientPoint = treeView.PointToClient(new Point(e.X, e.Y));
            // Select the node at the mouse position
            TreeNode targetNode = treeView.GetNodeAt(clientPoint);
            if (targetNode == null)
                return;
            treeView.SelectedNode = targetNode;

            // The auto scroll is too fast ...
            if (treeView.SelectedNode.PrevVisibleNode != null && !treeView.SelectedNode.PrevVisibleNode.IsVisible)
            {
                treeView.SelectedNode.PrevVisibleNode.EnsureVisible();
            }
            else if (treeView.SelectedNode != null)
            {
                if (!treeView.SelectedNode.IsExpanded)
                {
                    this.timerExpand.Enabled = true;
                }
                else
                {
                    this.timerCollapse.Enabled = true;
                }
            }

            if (e.Data.GetDataPresent(typeof(TreeNode)))
            {
                TreeNode sourceNode = (TreeNode)e.Data.GetData(typeof(TreeNode));

                if (sourceNode == targetNode)
                    e.Effect = DragDropEffects.None;
                else
                {
                    // When both move and copy are possible, holding Ctrl chooses Copy and Move is
                    // the default. Dropping a node on itself, or dropping data that is not a
                    // TreeNode, gives None.
                    bool canMove = ((e.AllowedEffect & DragDropEffects.Move) == DragDropEffects.Move) && CanMoveHere(sourceNode, targetNode);
                    bool canCopy = ((e.AllowedEffect & DragDropEffects.Copy) == DragDropEffects.Copy) && CanCopyHere(sourceNode, targetNode);
                    if (canMove)
                    {
                        if (canCopy)
                        {
                            bool ctrl = (ModifierKeys & Keys.Control) == Keys.Control;
                            e.Effect = ctrl ? DragDropEffects.Copy : DragDropEffects.Move;
                        }
                        else
                            e.Effect = DragDropEffects.Move;
                    }
                    else if (canCopy)
                        e.Effect = DragDropEffects.Copy;
                    else
                        e.Effect = DragDropEffects.None;
                }
            }
            else
                e.Effect = DragDropEffects.None;

        }

        private void treeView_DragEnter(object sender, DragEventArgs e)
        {
            this._selectedBeforeDrag = treeView.SelectedNode;
            this._dragDropMode = true;
            this._dragDropKeyState = e.KeyState;
            this._dragEventArgs = e;
        }

        /// <summary>
        /// The selection goes back to the node selected before the drag. Ensuring the last visible
        /// node and then the top node keeps the scroll position the user saw, with the top node
        /// shown last so it stays at the top.
        /// </summary>
        private void treeView_DragLeave(object sender, EventArgs e)
        {
            _dragDropMode = false;
            TreeNode topNode = treeView.TopNode;
            TreeNode lastNode = TreeUtils.FindLastVisibleNode(treeView);
            treeView.SelectedNode = _selectedBeforeDrag;
            lastNode.EnsureVisible();
            topNode.EnsureVisible();

            TreeUtils.HorizontalScroll(treeView);

            _selectedBeforeDrag = null;
            _dragDropKeyState = 0;
            _dragEventArgs = null;
        }
        /// <summary>
        /// Runs for a direct drop and for a replayed menu choice. A move is done by the source's
        /// tag, a copy by the new parent's tag, and None changes nothing. The selection is restored
        /// before the action and the scroll position afterwards.
        /// </summary>
        private void Handle_TreeView_DragDrop(DragEventArgs e, TreeNode newParent)
        {
            Point clientPoint = treeView.PointToClient(new Point(e.X, e.Y));

            TreeNode topNode = treeView.TopNode;
            TreeNode lastNode = TreeUtils.FindLastVisibleNode(treeView);

            _dragDropMode = false;
            treeView.SelectedNode = _selectedBeforeDrag;

            if (e.Data.GetDataPresent(typeof(TreeNode)))
            {
                TreeNode sourceNode = (TreeNode)e.Data.GetData(typeof(TreeNode));
                WorkspaceTag sourceTag = TreeHelper.GetTag(sourceNode);
                WorkspaceTag newParentTag = TreeHelper.GetTag(newParent);
                if ((e.Effect == DragDropEffects.Move) && sourceTag != null)
                {
                    sourceTag.DoAction(sourceNode, "Move", newParent);
                }
                if ((e.Effect == DragDropEffects.Copy) && newParentTag != null)
                {
                    newParentTag.DoAction(sourceNode, "Copy", newParent);
                }
            }


            _selectedBeforeDrag = null;
            lastNode.EnsureVisible();
            topNode.EnsureVisible();
            TreeUtils.HorizontalScroll(treeView);
            _dragDropKeyState = 0;
            _dragEventArgs = null;

        }
        /// <summary>
        /// The target is the current selection, which DragOver set to the node under the cursor.
        /// </summary>
        private void Handle_TreeView_DragDrop(DragEventArgs e)
        {
            Handle_TreeView_DragDrop(e, treeView.SelectedNode);
        }
        /// <summary>
        /// Clears the snapshot after the replay, so a second menu click finds no pending drop.
        /// </summary>
        private void Handle_TreeView_DragDrop(TreeDragDropInfo info)
        {
            if (info == null)
            {
                return;
            }
            TreeNode target = info.TargetNode;
            TreeNode source = info.SourceNode;
            DragEventArgs e = info.Args;
            Handle_TreeView_DragDrop(e, target);
            _treeDragDropInfo = null;

        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each timer fires once and turns itself off; it changes the node only during a drag.
        /// </summary>
        private void timerExpand_Tick(object sender, System.EventArgs e)
        {
            timerExpand.Enabled = false;
            if (this._dragDropMode && treeView.SelectedNode != null)
                treeView.SelectedNode.Expand();
        }

        private void timerCollapse_Tick(object sender, System.EventArgs e)
        {
            timerCollapse.Enabled = false;
            if (this._dragDropMode && treeView.SelectedNode != null)
                treeView.SelectedNode.Collapse();
        }

        #region Drag&Drop
        /// <summary>
        /// Designer layout: a toolbar above a tree that fills the rest of the panel. Every toolbar
        /// item is wired to DNB_ItemClick, all tree events to the handlers above, and both drag
        /// timers use a 1600 ms interval.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WorkspaceManager));
            this.barButtons = new DevComponents.DotNetBar.Bar();
            this.treeImages = new System.Windows.Forms.ImageList(this.components);
            this.btnOpen = new DevComponents.DotNetBar.ButtonItem();
            this.btnNew = new DevComponents.DotNetBar.ButtonItem();
            this.btnNewWorkspace = new DevComponents.DotNetBar.ButtonItem();
            this.btnNewFolder = new DevComponents.DotNetBar.ButtonItem();
            this.btnSave = new DevComponents.DotNetBar.ButtonItem();
            this.GlobalCopy = new DevComponents.DotNetBar.ButtonItem();
            this.btnDelete = new DevComponents.DotNetBar.ButtonItem();
            this.btnAdd = new DevComponents.DotNetBar.ButtonItem();
            this.treeView = new BelbeNix.Controls.BelbeNixTreeView();
            this.timerExpand = new System.Windows.Forms.Timer(this.components);
            this.timerCollapse = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.barButtons)).BeginInit();
            this.SuspendLayout();
            // 
            // barButtons
            // 
            this.barButtons.Dock = System.Windows.Forms.DockStyle.Top;
            this.barButtons.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.barButtons.Images = this.treeImages;
            this.barButtons.IsMaximized = false;
            this.barButtons.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.btnOpen,
            this.btnNew,
            this.btnSave,
            this.GlobalCopy,
            this.btnDelete,
            this.btnAdd});
            this.barButtons.Location = new System.Drawing.Point(0, 0);
            this.barButtons.Name = "barButtons";
            this.barButtons.Size = new System.Drawing.Size(200, 25);
            this.barButtons.Stretch = true;
            this.barButtons.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.barButtons.TabIndex = 2;
            this.barButtons.TabStop = false;
            this.barButtons.Text = "Workspace Tools";
            this.barButtons.Click += new System.EventHandler(this.DNB_ItemClick);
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
            this.treeImages.Images.SetKeyName(5, "");
            this.treeImages.Images.SetKeyName(6, "");
            this.treeImages.Images.SetKeyName(7, "");
            this.treeImages.Images.SetKeyName(8, "Add.ico");
            // 
            // btnOpen
            // 
            this.btnOpen.ImageFixedSize = new System.Drawing.Size(16, 16);
            this.btnOpen.ImageIndex = 2;
            this.btnOpen.Name = "btnOpen";
            this.btnOpen.Text = "Open";
            this.btnOpen.Tooltip = "Open Workspace";
            this.btnOpen.Click += new System.EventHandler(this.DNB_ItemClick);
            // 
            // btnNew
            // 
            this.btnNew.ImageFixedSize = new System.Drawing.Size(16, 16);
            this.btnNew.ImageIndex = 1;
            this.btnNew.Name = "btnNew";
            this.btnNew.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.btnNewWorkspace,
            this.btnNewFolder});
            this.btnNew.Text = "New";
            this.btnNew.Click += new System.EventHandler(this.DNB_ItemClick);
            // 
            // btnNewWorkspace
            // 
            this.btnNewWorkspace.ImageFixedSize = new System.Drawing.Size(16, 16);
            this.btnNewWorkspace.ImageIndex = 1;
            this.btnNewWorkspace.Name = "btnNewWorkspace";
            this.btnNewWorkspace.Text = "New Workspace";
            this.btnNewWorkspace.Tooltip = "Create a new Workspace";
            this.btnNewWorkspace.Click += new System.EventHandler(this.DNB_ItemClick);
            // 
            // btnNewFolder
            // 
            this.btnNewFolder.ImageFixedSize = new System.Drawing.Size(16, 16);
            this.btnNewFolder.ImageIndex = 0;
            this.btnNewFolder.Name = "btnNewFolder";
            this.btnNewFolder.Text = "New Folder";
            this.btnNewFolder.Tooltip = "Create a new folder";
            this.btnNewFolder.Click += new System.EventHandler(this.DNB_ItemClick);
            // 
            // btnSave
            // 
            this.btnSave.ImageFixedSize = new System.Drawing.Size(16, 16);
            this.btnSave.ImageIndex = 4;
            this.btnSave.Name = "btnSave";
            this.btnSave.Text = "Save";
            this.btnSave.Tooltip = "Save Workspace";
            this.btnSave.Click += new System.EventHandler(this.DNB_ItemClick);
            // 
            // GlobalCopy
            // 
            this.GlobalCopy.ImageFixedSize = new System.Drawing.Size(16, 16);
            this.GlobalCopy.ImageIndex = 5;
            this.GlobalCopy.Name = "GlobalCopy";
            this.GlobalCopy.Text = "Copy";
            this.GlobalCopy.Tooltip = "Copy";
            this.GlobalCopy.Click += new System.EventHandler(this.DNB_ItemClick);
            // 
            // btnDelete
            // 
            this.btnDelete.ImageFixedSize = new System.Drawing.Size(16, 16);
            this.btnDelete.ImageIndex = 6;
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Text = "Delete";
            this.btnDelete.Tooltip = "Delete Workspace";
            this.btnDelete.Click += new System.EventHandler(this.DNB_ItemClick);
            // 
            // btnAdd
            // 
            this.btnAdd.ImageFixedSize = new System.Drawing.Size(16, 16);
            this.btnAdd.ImageIndex = 8;
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Text = "Add";
            this.btnAdd.Tooltip = "Add Workspace";
            this.btnAdd.Click += new System.EventHandler(this.DNB_ItemClick);
            // 
            // treeView
            // 
            this.treeView.AllowDrop = true;
            this.treeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView.HideSelection = false;
            this.treeView.ImageIndex = 1;
            this.treeView.ImageList = this.treeImages;
            this.treeView.LabelEdit = true;
            this.treeView.Location = new System.Drawing.Point(0, 25);
            this.treeView.Name = "treeView";
            this.treeView.SelectedImageIndex = 0;
            this.treeView.ShowRootLines = false;
            this.treeView.Size = new System.Drawing.Size(200, 287);
            this.treeView.TabIndex = 3;
            this.treeView.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.tree_BeforeLabelEdit);
            this.treeView.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.tree_AfterLabelEdit);
            this.treeView.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.tree_BeforeExpand);
            this.treeView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.treeView_ItemDrag);
            this.treeView.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.tree_BeforeSelect);
            this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tree_AfterSelect);
            this.treeView.DragDrop += new System.Windows.Forms.DragEventHandler(this.treeView_DragDrop);
            this.treeView.DragEnter += new System.Windows.Forms.DragEventHandler(this.treeView_DragEnter);
            this.treeView.DragOver += new System.Windows.Forms.DragEventHandler(this.treeView_DragOver);
            this.treeView.DragLeave += new System.EventHandler(this.treeView_DragLeave);
            this.treeView.DoubleClick += new System.EventHandler(this.tree_DoubleClick);
            this.treeView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tree_KeyDown);
            this.treeView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tree_MouseUp);
            // 
            // timerExpand
            // 
            this.timerExpand.Interval = 1600;
            this.timerExpand.Tick += new System.EventHandler(this.timerExpand_Tick);
            // 
            // timerCollapse
            // 
            this.timerCollapse.Interval = 1600;
            this.timerCollapse.Tick += new System.EventHandler(this.timerCollapse_Tick);
            // 
            // WorkspaceManager
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.treeView);
            this.Controls.Add(this.barButtons);
            this.Name = "WorkspaceManager";
            this.Size = new System.Drawing.Size(200, 312);
            ((System.ComponentModel.ISupportInitialize)(this.barButtons)).EndInit();
            this.ResumeLayout(false);

		}

		/// <summary>
		/// Checks whether the source can be moved to the target
		/// </summary>
		private bool CanMoveHere(TreeNode node, TreeNode newParent)
		{
			// Checks whether a file or a directory is moved into it's own sub directory
			for (TreeNode parent = newParent; parent != null; parent = parent.Parent)
				if (parent == node) return false;

			// The item is already in the target directory
			if (newParent == node.Parent)
				return false;

			// No permission to copy or move files or directories into a file
			if (TreeHelper.GetTag(newParent) is WorkspaceFileTag)
				return false;

			// Call the workspace tag if moving is allowed
			return TreeHelper.GetTag(node).CanDoAction("Move", newParent);
		}
		/// <summary>
		/// Checks whether the source can be copied to the target
		/// </summary>
		private bool CanCopyHere(TreeNode node, TreeNode newParent)
		{
            // Copying is allowed wherever moving is. Otherwise a copy into the same parent or into
            // a file is refused, and the target's tag decides through "DropSymbols", which is
            // given the source node's tag.
            if (this.CanMoveHere(node, newParent))
                return true;

            if (newParent == node.Parent)
                return false;

			if (TreeHelper.GetTag(newParent) is WorkspaceFileTag)
				return false;
            WorkspaceTag newParentTag = TreeHelper.GetTag(newParent);
            if (newParentTag == null)
            {
                return false;
            }
            return newParentTag.CanDoAction("DropSymbols", node.Tag);
        }
		#endregion
	}
}
