/*
 * Extends the WinForms TreeView with multi-node selection and four-state checkbox images.
 * MultiSelectTreeView intercepts key and left-click messages in WndProc and passes them to
 * ProcessSelection. ProcessSelection uses Ctrl and Shift to decide whether to replace, toggle or
 * extend the selection, and whether the native control still gets the message. The chosen nodes
 * live in a TreeViewNodeCollection, which paints each node's colors as it is added, removed or
 * cleared, so the set and the on-screen highlight stay in step. Checkbox state lives in each
 * native item's state-image bits, read and written with tree-view messages, and parent states are
 * recomputed from their children.
 */
namespace BelbeNix.Controls
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Drawing;
    using System.Windows.Forms;

    public class MultiSelectTreeView : TreeView
    {
        private const int TVSIL_STATE = 2;
        private const int TVIF_STATE = 8;
        private const int TVIF_HANDLE = 0x10;
        public const int TVIS_STATEIMAGEMASK = 0xf000;
        public const int TVHT_ONITEMSTATEICON = 0x40;
        /// <summary>
        /// State-image indices 0 to 3 are stored in bits 12 to 15 of the item state, the bits
        /// covered by TVIS_STATEIMAGEMASK; index 0 shows no image.
        /// </summary>
        private const int m_IMG_CHECKBOX_NONE = 0;
        private const int m_IMG_CHECKBOX_UNCHECKED = 1;
        private const int m_IMG_CHECKBOX_CHECKED = 2;
        private const int m_IMG_CHECKBOX_INDETERMINATE = 3;

        public EventHandler CheckStateChanged;
        /// <summary>
        /// Anchor for Shift range selection; ProcessSelection selects every visible node between
        /// this node and the clicked one.
        /// </summary>
        private TreeNode cStartNode;
        private bool cMultiSelect;
        /// <summary>
        /// Holds the current selection; it is replaced wholesale by the SelectedNodes setter and by
        /// Shift range selection.
        /// </summary>
        private TreeViewNodeCollection cSelectedNodes;
        private bool _canShowContextMenu;

        /// <summary>
        /// Updated in WndProc on each left or right button-down, so it holds the last mouse button
        /// pressed over the control.
        /// </summary>
        public MouseButtons mouseBtnClicked = MouseButtons.Left;

        /// <summary>
        /// Starts true and is set false at the end of every call to the public SetTreeNodeState
        /// overload.
        /// </summary>
        private bool _supressStatesChangeEvent = true;

        /// <summary>
        /// Gets or sets if Context Menu should show after mouse right click.
        /// Default value is false.
        /// </summary>
        public bool CanShowContextMenu
        {
            get { return _canShowContextMenu; }
            set { _canShowContextMenu = value; }
        }

        public bool ControlActive
        {
            // True only when this tree is the active control of its container, which decides
            // whether selected nodes use focused or unfocused colors.
            get { return GetContainerControl().ActiveControl == this; }
        }

        public TreeViewNodeCollection SelectedNodes
        {
            get
            {
                return cSelectedNodes;
            }
            set
            {
                // Clearing first restores the tree's normal colors on the old nodes before the new
                // collection is painted.
                cSelectedNodes.Clear();
                cSelectedNodes = value;
                cSelectedNodes.SetSelectedNodeColors(ControlActive);
            }
        }

        public bool MultiSelect
        {
            get
            {
                return cMultiSelect;
            }
            set
            {
                // Acts only on a real change, so setting the same value keeps the current
                // selection.
                if (cMultiSelect != value)
                {
                    cMultiSelect = value;

                    if (cMultiSelect)
                    {
                        // Turning multi-select on makes the current native selection the Shift
                        // anchor.
                        if (SelectedNode != null)
                            cStartNode = SelectedNode;
                    }
                    else
                    {
                        // Turning it off collapses the set to the native SelectedNode; Add ignores
                        // null, so with no selection the set ends empty.
                        cSelectedNodes.Clear();
                        if (SelectedNode != null)
                            cSelectedNodes.Add(SelectedNode);
                    }
                }
            }
        }

        public MultiSelectTreeView(System.ComponentModel.IContainer Container) : this()
        {
            // Registering with the container lets the container dispose this control along with
            // its other components.
            Container.Add(this);
        }

        public MultiSelectTreeView()
        {
            InitializeComponent();

            cSelectedNodes = new TreeViewNodeCollection(this);
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;

        #region Component Designer generated code
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion

        #region Select Methods

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            // A selection made outside ProcessSelection, such as by code or by keys the base
            // handles, lands on a node outside the set, so the set collapses to that node. Nodes
            // that ProcessSelection adds before it assigns SelectedNode are already in the set and
            // are kept.
            if (SelectedNode != null && !cSelectedNodes.Contains(SelectedNode))
            {
                SetStartNode(SelectedNode);
            }
            base.OnAfterSelect(e);
        }

        /// <summary>
        /// On losing focus in single-select mode the selection collapses to the native SelectedNode.
        /// Add ignores a null node, so with no selection the set ends up empty.
        /// </summary>
        protected override void OnLostFocus(System.EventArgs e)
        {
            base.OnLostFocus(e);
            if (!cMultiSelect)
            {
                cSelectedNodes.Clear();
                cSelectedNodes.Add(SelectedNode);
            }

            //Changes to another window so change colors back to normal
            //but only if not in single select mode
            if (cMultiSelect)
            {
                // In multi-select the nodes stay selected but switch to the unfocused Control
                // colors.
                cSelectedNodes.SetSelectedNodeColors(false);
            }
        }

        protected override void OnGotFocus(System.EventArgs e)
        {
            base.OnGotFocus(e);

            if (!cMultiSelect)
                return;

            //Back from being on another window so restore selection
            //but only if not in single select mode
            if (cStartNode == null && SelectedNode != null && !cSelectedNodes.Contains(SelectedNode))
            {
                cStartNode = SelectedNode;
                cSelectedNodes.Add(SelectedNode);
            }

            // Repaints every selected node with the focused highlight colors.
            cSelectedNodes.SetSelectedNodeColors(true);
        }

        #endregion

        #region Window callback

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {

            const int WM_KEYDOWN = 0x100;
            const int WM_LBUTTONDOWN = 0x201;
            const int WM_RBUTTONDOWN = 0x204;
            const int TVM_GETITEMW = 0x113E;

            // Inverted sense: when this ends true the base WndProc is skipped and the native
            // control never sees the message; ProcessSelection can turn it back to false.
            bool bCallBase = false;

            TreeNode oNextNode =null;
            TreeNodeCollection oParentNodes;
            TreeNode oNode = null;
            switch (m.Msg)
            {
                case WM_KEYDOWN:
                    // The low 16 bits of wParam hold the virtual-key code.
                    int nKeyCode = m.WParam.ToInt32() & 0xffff;
                    switch ((Keys)nKeyCode)
                    {
                        case Keys.Down:
                            bCallBase = true;
                            // Ctrl alone with Down clears the set before moving; Ctrl combined
                            // with another modifier does not match.
                            if (Control.ModifierKeys == Keys.Control) //control key
                                cSelectedNodes.Clear();

                            if (SelectedNode != null && (SelectedNode.NextVisibleNode != null))
                            {
                                //This actual handles the Down arrow movement
                                oNextNode = SelectedNode.NextVisibleNode;

                                //Process The Movement 
                                ProcessSelection(oNextNode, ref bCallBase);
                            }
                            break;


                        case Keys.Up:
                            bCallBase = true;
                            if (Control.ModifierKeys == Keys.Control) //control key
                                cSelectedNodes.Clear();

                            if (SelectedNode != null && (SelectedNode.PrevVisibleNode != null))
                            {
                                //This actual handles the UP arrow movement
                                oNextNode = SelectedNode.PrevVisibleNode;

                                ProcessSelection(oNextNode, ref bCallBase);
                            }
                            break;

                        case Keys.A:
                            // Ctrl+A in multi-select adds every node collected by
                            // TreeUtils.GetAllNodes; Add skips duplicates.
                            if (cMultiSelect && Control.ModifierKeys == Keys.Control) //control key
                            {
                                SelectedNodes.Clear();
                                var oAllNodes = new System.Collections.ArrayList();

                                TreeUtils.GetAllNodes(this, oAllNodes);

                                foreach (TreeNode treeNode in oAllNodes)
                                {
                                    SelectedNodes.Add(treeNode);
                                }

                                if (cSelectedNodes.Count > 0)
                                {
                                    // Nodes are added before SelectedNode changes, so
                                    // OnAfterSelect finds the new node in the set and keeps the
                                    // full selection. If the first node is already selected,
                                    // OnAfterSelect is raised directly because assigning the same
                                    // node would not raise it.
                                    if (SelectedNode == cSelectedNodes.Node(0))
                                    {
                                        OnAfterSelect(new TreeViewEventArgs(SelectedNode));
                                    }
                                    else
                                    {
                                        SelectedNode = cSelectedNodes.Node(0);
                                        SelectedNode.EnsureVisible();
                                    }
                                }

                                bCallBase = true;
                            }
                            break;

                        // Other keys go to the base control unchanged.
                        default:
                            bCallBase = false;
                            break;
                    }
                    break;

                case WM_LBUTTONDOWN:
                    this.Focus();
                    bCallBase = true;
                    // lParam packs client x in the low word and y in the high word; GetNodeAt
                    // returns null when the click hits empty space.
                    oNode = GetNodeAt(new Point(LoWord(m.LParam.ToInt32()), HiWord(m.LParam.ToInt32())));

                    ProcessSelection(oNode, ref bCallBase);
                    mouseBtnClicked = MouseButtons.Left;
                    break;

                case WM_RBUTTONDOWN:
                    // Right clicks only record the button; bCallBase stays false, so the base
                    // handles the click.
                    mouseBtnClicked = MouseButtons.Right;
                    break;
                default:
                    bCallBase = false;
                    break;
            }

            if (!bCallBase)
                base.WndProc(ref m);

            // Runs after the base has handled the message. It finds the first selected node that
            // is not a sibling of the anchor and removes it, so at most one node leaves per
            // message. An emptied set also clears the anchor.
            if (m.Msg == TVM_GETITEMW && cStartNode != null)
            {
                if (cStartNode.Parent != null)
                    oParentNodes = cStartNode.Parent.Nodes;
                else
                    oParentNodes = Nodes;

                if ((oParentNodes != null))
                {
                    //Check if we are on the same branch of the tree when we scroll
                    oNode = null;
                    foreach (TreeNode oSelectedNode in cSelectedNodes)
                    {
                        if (!oParentNodes.Contains(oSelectedNode))
                        {
                            oNode = oSelectedNode;
                            break;
                        }
                    }
                }
                if (oNode != null)
                {
                    cSelectedNodes.Remove(oNode);
                    if (cSelectedNodes.Count == 0)
                    {
                        cStartNode = null;
                    }
                }
            }

        }

        #endregion

        #region Node Status

        public TreeNode GetTreeNodeHitAtExpandByScreenPosition(int iXScreenPos, int iYScreenPos)
        {
            // Converts screen coordinates to client coordinates because the hit test works in
            // client space.
            Point clientPoint = this.PointToClient(new Point(iXScreenPos, iYScreenPos)); // screen -> client coordinates
            return GetTreeNodeHitAtExpandByClientPosition(clientPoint.X, clientPoint.Y);
        }

        public TreeNode GetTreeNodeHitAtExpandByClientPosition(int iXClientPos, int iYClientPos)
        {
            const uint TVM_HITTEST = 0x1111;
            const uint TVHT_ONITEMBUTTON = 0x10;

            IntPtr hwnd = this.Handle;

            TreeNode oHitTreeNode = null;

            //now send message to treeview to get treenode at specific position
            int hitTreeNodeHandle;
            TVHITTESTINFO hittestinfo;
            hittestinfo = new TVHITTESTINFO();
            hittestinfo.pt.X = iXClientPos;
            hittestinfo.pt.Y = iYClientPos;

            // TVM_HITTEST fills hittestinfo.flags with the part of the item under the point and
            // returns the item handle, or 0 when no item is there.
            hitTreeNodeHandle = User32.SendMessage(hwnd, TVM_HITTEST, 0, ref hittestinfo);

            //if not 0 then we got a hit
            if (hitTreeNodeHandle != 0 && ((hittestinfo.flags & TVHT_ONITEMBUTTON) > 0))
            {
                oHitTreeNode = TreeNode.FromHandle(this, new IntPtr(hitTreeNodeHandle));
            }

            return oHitTreeNode;
        }

        public TreeNode GetTreeNodeHitAtCheckBoxByScreenPosition(int iXScreenPos, int iYScreenPos)
        {
            Point clientPoint = this.PointToClient(new Point(iXScreenPos, iYScreenPos));// screen -> client coordinates
            return GetTreeNodeHitAtCheckBoxByClientPosition(clientPoint.X, clientPoint.Y);
        }

        public TreeNode GetTreeNodeHitAtCheckBoxByClientPosition(int iXClientPos, int iYClientPos)
        {
            const uint TVM_HITTEST = 0x1111;

            IntPtr hwnd = this.Handle;

            TreeNode oHitTreeNode = null;

            //now send message to treeview to get treenode at specific position
            int hitTreeNodeHandle;
            TVHITTESTINFO hittestinfo;
            hittestinfo = new TVHITTESTINFO();
            hittestinfo.pt.X = iXClientPos;
            hittestinfo.pt.Y = iYClientPos;

            hitTreeNodeHandle = User32.SendMessage(hwnd, TVM_HITTEST, 0, ref hittestinfo);

            //if not 0 then we got a hit
            if (hitTreeNodeHandle != 0 && ((hittestinfo.flags & TVHT_ONITEMSTATEICON) > 0))
            {
                oHitTreeNode = TreeNode.FromHandle(this, new IntPtr(hitTreeNodeHandle));
            }

            return oHitTreeNode;
        }

        /// <summary>
        /// Collects the distinct parents of all leaf nodes and recomputes each parent's checkbox
        /// state upward from its children. Ancestors shared by several such parents are recomputed
        /// once per path, and the last pass sees the final child states.
        /// </summary>
        public void RefreshTreeNodeStatus()
        {
            Collection<TreeNode> objTreeNodes = new Collection<TreeNode>();
            var objParentTreeNodes = new Collection<TreeNode>();
            TreeUtils.GetAllNodes(this, objTreeNodes);

            foreach (TreeNode objTreeNode in objTreeNodes)
            {
                if (objTreeNode.Nodes.Count == 0)
                {
                    if ((objTreeNode.Parent != null) && !objParentTreeNodes.Contains(objTreeNode.Parent))
                    {
                        objParentTreeNodes.Add(objTreeNode.Parent);
                        SetParentTreeNodeStateRecursively(objTreeNode.Parent);
                    }
                }
            }
        }

        /// <summary>
        /// Pre-order walk: sets the node first, then every descendant, to the same state; a null
        /// node does nothing.
        /// </summary>
        private void SetTreeNodeAndChildrenStateRecursively(TreeNode objTreeNode, TreeNodeCheckBoxState eCheckBoxState)
        {
            if (objTreeNode != null)
            {
                SetTreeNodeState(objTreeNode, eCheckBoxState);
                foreach (TreeNode objChildTreeNode in objTreeNode.Nodes)
                {
                    SetTreeNodeAndChildrenStateRecursively(objChildTreeNode, eCheckBoxState);
                }
            }
        }

        private void SetParentTreeNodeStateRecursively(TreeNode objParentTreeNode)
        {
            if (objParentTreeNode == null)
                return;

            bool blnCheckedSet = true;
            bool blnUncheckedSet = true;

            // Only nodes with children and a visible checkbox are recomputed; a node in state None
            // keeps None, though the walk still continues to its parent.
            if (objParentTreeNode.Nodes.Count > 0 && GetTreeNodeState(objParentTreeNode) != TreeNodeCheckBoxState.None)
            {
                foreach (TreeNode objTreeNode in objParentTreeNode.Nodes)
                {
                    // Children in state None clear neither flag. For example, children {Checked,
                    // None} give Checked, {Checked, Unchecked} give Indeterminate, and children
                    // that are all None leave both flags set, which gives Checked.
                    TreeNodeCheckBoxState state = GetTreeNodeState(objTreeNode);
                    switch (state)
                    {
                        case TreeNodeCheckBoxState.Checked:
                            blnUncheckedSet = false;
                            break;
                        case TreeNodeCheckBoxState.Indeterminate:
                            blnUncheckedSet = false;
                            blnCheckedSet = false;
                            break;
                        case TreeNodeCheckBoxState.Unchecked:
                            blnCheckedSet = false;
                            break;
                    }
                    // Once both flags are false the result must be Indeterminate, so the remaining
                    // children need not be read.
                    if (!blnCheckedSet && !blnUncheckedSet)
                        break;
                }

                if (blnCheckedSet)
                    SetTreeNodeState(objParentTreeNode, TreeNodeCheckBoxState.Checked);
                else if (blnUncheckedSet)
                    SetTreeNodeState(objParentTreeNode, TreeNodeCheckBoxState.Unchecked);
                else
                    SetTreeNodeState(objParentTreeNode, TreeNodeCheckBoxState.Indeterminate);
            }

            // Recurses toward the root so that each ancestor reflects the state just written below
            // it.
            if (objParentTreeNode.Parent != null)
                SetParentTreeNodeStateRecursively(objParentTreeNode.Parent);
        }

        /// <summary>
        /// Builds the ancestor texts from the root down, each followed by a backslash, without the
        /// node's own text. For example, a node under Root &gt; A gives "Root\A\", and a root node
        /// gives an empty string.
        /// </summary>
        private string GetParentPath(TreeNode oNode)
        {
            string sResult = "";

            if (oNode == null) return "";

            var parent = oNode;

            while (parent.Parent != null)
            {
                parent = parent.Parent;
                sResult = parent.Text + "\\" + sResult;
            }

            return sResult;
        }

        #endregion

        #region Utility Methods

        /// <summary>
        /// Returns the unsigned high 16 bits. For example, 0x0032FFF6 gives 0x32, which is 50.
        /// </summary>
        private int HiWord(long DWord)
        {
            return (int)(((DWord & 0xFFFF0000) / 0x10000) & 0xFFFF);
        }

        /// <summary>
        /// Sign-extends the low word so that points left of the client area come out negative. For
        /// example, 0x0032FFF6 has bit 15 set, so OR with 0xFFFF0000 gives 0xFFFFFFF6, which is -10
        /// as an int; 0x00320014 gives 20.
        /// </summary>
        private int LoWord(long DWord)
        {
            //Handle sign of the high bit ourselves
            if ((DWord & 0x8000) != 0) //Is it Negative
                return ((int)(DWord | 0xFFFF0000));
            return ((int)(DWord & 0xFFFF));
        }
        #endregion

        /// <summary>
        /// Applies a click or arrow move to oNextNode and decides through bKillEvent whether
        /// WndProc skips the base handler: true skips it and false lets the native control select.
        /// oNode collects the node that becomes the highlighted SelectedNode at the end.
        /// </summary>
        private void ProcessSelection(TreeNode oNextNode, ref bool bKillEvent)
        {
            TreeViewNodeCollection cNodes;
            bool bCtrlKey;
            bool bShiftKey;
            TreeNode oNode = null;

            //If we are not a multiselect tree then clear all the nodes
            //and just let the system do the select
            if (!cMultiSelect)
            {
                // In single-select mode the set just mirrors the target node, and the native
                // control performs the selection.
                cSelectedNodes.Clear();
                cSelectedNodes.Add(oNextNode);
                bKillEvent = false;
                return;
            }

            //Multiselect is true so do our node selection
            if ((oNextNode == SelectedNode && (cSelectedNodes.Count == 1)) || cSelectedNodes.Count == 0)
            {
                SetStartNode(oNextNode);
                oNode = oNextNode;
                bKillEvent = false;
            }
            else
            {
                //We have a different node
                bCtrlKey = Control.ModifierKeys == Keys.Control;
                bShiftKey = Control.ModifierKeys == Keys.Shift;

                if (bCtrlKey & bShiftKey)
                {
                    //We don't allow both
                    bKillEvent = false;
                    return;
                }

                TreeNode oLoopNode;
                if (bShiftKey)
                {
                    if (oNextNode == cStartNode)
                    {
                        SetStartNode(oNextNode);
                        oNode = oNextNode;
                    }
                    else
                    {
                        //The shift key means that we need to select all the nodes between this and the start node
                        cNodes = new TreeViewNodeCollection(this); // holds nodes that will replace the SelectedNodes Colllection
                        // With no anchor, the first selected node becomes the anchor; with nothing
                        // selected, the base handles the click instead.
                        if (cStartNode == null)
                        {
                            if (cSelectedNodes.Count > 0)
                                cStartNode = cSelectedNodes.Node(0);
                            else
                            {
                                bKillEvent = false;
                                return;
                            }
                        }

                        // TreeUtils.IsUpperNode picks the direction so the walk always goes
                        // downward through NextVisibleNode from the upper node to the lower one.
                        bool bSearchDown = TreeUtils.IsUpperNode(cStartNode, oNextNode);

                        TreeNode oFromNode;
                        TreeNode oToNode;
                        if (bSearchDown)
                        {
                            oFromNode = cStartNode;
                            oToNode = oNextNode;
                        }
                        else
                        {
                            oFromNode = oNextNode;
                            oToNode = cStartNode;
                        }

                        oLoopNode = oFromNode;

                        // Walks visible order from the upper node to the lower one. For example,
                        // with anchor B and a Shift-click on E over visible order B, C, D, E, the
                        // loop adds B, C and D, and E is added after it. Reaching null without
                        // meeting the end node stops the walk.
                        while (oLoopNode != oToNode && oLoopNode != null)
                        {
                            cNodes.Add(oLoopNode);
                            oLoopNode = oLoopNode.NextVisibleNode;

                        }
                        cNodes.Add(oToNode);

                        // Nodes leaving the range get their colors reset here because the field is
                        // replaced directly below, and Clear is not called on the old collection.
                        foreach (TreeNode treeNode in cSelectedNodes)
                        {
                            if (!cNodes.Contains(treeNode))
                            {
                                //Clear nodes that are no longer selected
                                treeNode.BackColor = this.BackColor;
                                treeNode.ForeColor = this.ForeColor;
                            }
                        }

                        cSelectedNodes = cNodes; //Update the selectednodes collection

                        oNode = oNextNode;
                        bKillEvent = true; //Don't let the system handle the select
                    }
                }
                else if (bCtrlKey)
                {
                    // Ctrl toggles membership: a node outside the set is added wherever it lies in
                    // the tree.
                    if (!cSelectedNodes.Contains(oNextNode))
                    {
                        //This allows us to select a new node
                        //irrespective of where in the tree it is
                        cSelectedNodes.Add(oNextNode);
                        oNode = oNextNode;
                    }
                    else
                    {
                        //This will remove the selection when the node is clicked
                        //more than one times in a row
                        cSelectedNodes.Remove(oNextNode);
                        // The native selection is cleared before the nearest still-selected node
                        // is looked for.
                        SelectedNode = null;


                        //Now this will set the focus back to the last node, if one is found.
                        oLoopNode = oNextNode;
                        // Searches upward through visible nodes for the nearest node still in the
                        // set; if none is found, the next block searches downward. If neither
                        // finds one, SelectedNode stays null.
                        if ((oLoopNode.PrevVisibleNode != null))
                        {
                            do
                            {
                                oLoopNode = oLoopNode.PrevVisibleNode;
                                if (cSelectedNodes.Contains(oLoopNode))
                                {
                                    oNode = oLoopNode;
                                    break;
                                }
                            }
                            while (oLoopNode.PrevVisibleNode != null);
                        }

                        if (oNode == null)
                        {
                            //Oops, we didn't find one, so look the otherway
                            oLoopNode = oNextNode;
                            if ((oLoopNode.NextVisibleNode != null))
                            {
                                do
                                {
                                    oLoopNode = oLoopNode.NextVisibleNode;
                                    if (cSelectedNodes.Contains(oLoopNode))
                                    {
                                        oNode = oLoopNode;
                                        break;
                                    }
                                }
                                while (oLoopNode.NextVisibleNode != null);
                            }
                        }
                    }

                    // Reads SelectedNode as it stands here, before the assignment at the end of
                    // the method. With one node left selected, the anchor moves to the current
                    // native selection.
                    if (SelectedNodes.Count == 1)
                    {
                        //Reset the start node
                        cStartNode = SelectedNode;
                    }

                    bKillEvent = true;
                }
                else
                {
                    // No modifier: the selection restarts at the target node; bKillEvent keeps its
                    // value from the caller, which is true for clicks and arrow keys, so the
                    // native control is bypassed.
                    SetStartNode(oNextNode);

                    if (SelectedNode != oNextNode)
                        oNode = oNextNode;
                }
            }

            //Force paint on deselected nodes
            Application.DoEvents();

            if (oNode != null)
            {
                // The new current node always gets the focused highlight colors, whether or not
                // the control is active.
                oNode.BackColor = SystemColors.Highlight;
                oNode.ForeColor = SystemColors.HighlightText;
                Application.DoEvents();
            }

            if (oNode != null)
                SelectedNode = oNode;

        }

        /// <summary>
        /// Clearing first resets the colors of the old nodes; a null node leaves the set empty and
        /// the anchor null.
        /// </summary>
        private void SetStartNode(TreeNode oNode)
        {
            cSelectedNodes.Clear();
            cStartNode = oNode;
            cSelectedNodes.Add(oNode);
        }

        #region Custom Treeview CheckBox

        public TreeNode AddTreeNode(TreeNodeCollection colNodes, string sNodeText, int iImageIndex, TreeNodeCheckBoxState eCheckBoxState, object tag)
        {
            //create the node and add it to the collection of nodes
            TreeNode objTreeNode = new TreeNode(sNodeText);
            objTreeNode.ImageIndex = iImageIndex;
            objTreeNode.SelectedImageIndex = iImageIndex;
            objTreeNode.Tag = tag;

            // The node is added to the collection before its state is set, so its handle names an
            // item in this control when the state message is sent.
            colNodes.Add(objTreeNode);

            //set state of checkbox for the node
            SetTreeNodeState(objTreeNode, eCheckBoxState);

            return objTreeNode;
        }

        public void HideCheckBox(TreeNode node)
        {
            const uint TVM_SETITEMA = 0x110D;

            TVITEM TVI;
            TVI = new TVITEM();
            // Writing state 0 under TVIS_STATEIMAGEMASK sets the state-image index to 0, which
            // removes the checkbox image from the item.
            TVI.hItem = node.Handle;
            TVI.mask = TVIF_STATE;
            TVI.stateMask = TVIS_STATEIMAGEMASK;
            TVI.state = 0;
            User32.SendMessage(this.Handle, TVM_SETITEMA, 0, ref TVI);
        }

        /// <summary>
        /// Maps the enum to state-image index 0 to 3 and writes it into the item's state bits; a
        /// null node does nothing.
        /// </summary>
        private void SetTreeNodeState(TreeNode objTreeNode, TreeNodeCheckBoxState eCheckBoxState)
        {
            const uint TVM_SETITEMA = 0x110D;

            int State = m_IMG_CHECKBOX_NONE;
            TVITEM TVI;
            TVI = new TVITEM();

            if (objTreeNode != null)
            {
                switch (eCheckBoxState)
                {
                    case TreeNodeCheckBoxState.None:
                        State = m_IMG_CHECKBOX_NONE;
                        break;
                    case TreeNodeCheckBoxState.Unchecked:
                        State = m_IMG_CHECKBOX_UNCHECKED;
                        break;
                    case TreeNodeCheckBoxState.Checked:
                        State = m_IMG_CHECKBOX_CHECKED;
                        break;
                    case TreeNodeCheckBoxState.Indeterminate:
                        State = m_IMG_CHECKBOX_INDETERMINATE;
                        break;
                }

                TVI.mask = TVIF_HANDLE + TVIF_STATE;
                TVI.hItem = objTreeNode.Handle;
                TVI.stateMask = TVIS_STATEIMAGEMASK;
                // The index moves into bits 12 to 15. For example, Checked is 2 << 12 = 0x2000,
                // and Indeterminate is 3 << 12 = 0x3000.
                TVI.state = (uint)(State << 12);
                TVI.pszText = new IntPtr(0); //null pointer
                TVI.cchTextMax = 0;
                TVI.iImage = 0;
                TVI.iSelectedImage = 0;
                TVI.cChildren = 0;
                TVI.lParam = new IntPtr(0);
                User32.SendMessage(this.Handle, TVM_SETITEMA, 0, ref TVI);

            }
        }

        /// <summary>
        /// Reads the item's state-image bits back into the enum; a failed TVM_GETITEMA (result 0)
        /// yields None.
        /// </summary>
        public TreeNodeCheckBoxState GetTreeNodeState(TreeNode objTreeNode)
        {
            const uint TVM_GETITEMA = 0x110C;

            TreeNodeCheckBoxState eCheckBoxState = TreeNodeCheckBoxState.None;

            TVITEM TVI;
            TVI = new TVITEM();
            TVI.mask = TVIF_HANDLE + TVIF_STATE;
            TVI.hItem = objTreeNode.Handle;
            TVI.stateMask = TVIS_STATEIMAGEMASK;
            TVI.state = 0;

            int i;
            i = User32.SendMessage(this.Handle, TVM_GETITEMA, 0, ref TVI);

            if (i != 0)
            {
                // Shifting right by 12 recovers the index. For example, state 0x3000 gives 3,
                // which is Indeterminate; any value outside 0 to 3 hits default and stays None.
                switch ((int)TVI.state >> 12)
                {
                    case m_IMG_CHECKBOX_NONE:
                        eCheckBoxState = TreeNodeCheckBoxState.None;
                        break;
                    case m_IMG_CHECKBOX_UNCHECKED:
                        eCheckBoxState = TreeNodeCheckBoxState.Unchecked;
                        break;
                    case m_IMG_CHECKBOX_CHECKED:
                        eCheckBoxState = TreeNodeCheckBoxState.Checked;
                        break;
                    case m_IMG_CHECKBOX_INDETERMINATE:
                        eCheckBoxState = TreeNodeCheckBoxState.Indeterminate;
                        break;
                    default:
                        break;
                }
            }

            return eCheckBoxState;
        }

        /// <summary>
        /// Sets the flag to true only when fireEvent is false, then sets it to false after the
        /// write. So after any call the flag is false, whatever its earlier value.
        /// </summary>
        public void SetTreeNodeState(TreeNode objTreeNode, TreeNodeCheckBoxState eCheckBoxState, bool fireEvent)
        {
            if (!fireEvent)
            {
                _supressStatesChangeEvent = true;
            }

            SetTreeNodeState(objTreeNode, eCheckBoxState);

            _supressStatesChangeEvent = false;
        }

        #endregion
    }

    /// <summary>
    /// Holds the selected TreeNodes for one MultiSelectTreeView and paints each node as it enters
    /// or leaves: highlight or Control colors on add, the tree's own colors on remove or clear.
    /// </summary>
    public class TreeViewNodeCollection : CollectionBase
    {
        private MultiSelectTreeView cTree;

        /// <summary>
        /// Fills the scratch colors cBC and cFC from the focus state: Highlight colors when active,
        /// Control colors otherwise.
        /// </summary>
        private void PrepSelectColors(bool bActive)
        {
            //Work out whether we have the focus and adjust colors accordingly

            if (bActive)
            {
                cBC = SystemColors.Highlight;
                cFC = SystemColors.HighlightText;
            }
            else
            {
                cBC = SystemColors.Control;
                cFC = SystemColors.ControlText;
            }
        }

        private Color cBC;
        private Color cFC;

        private bool ControlActive()
        {
            return cTree.GetContainerControl().ActiveControl == cTree;
        }

        public void Add(TreeNode oNode)
        {
            // Null nodes and duplicates are ignored, so each node appears at most once; a new node
            // is colored by whether the tree is active at the moment it is added.
            if (oNode != null && !base.List.Contains(oNode))
            {
                base.List.Add(oNode);
                PrepSelectColors(ControlActive());
                oNode.BackColor = cBC;
                oNode.ForeColor = cFC;
            }
        }

        /// <summary>
        /// Hides CollectionBase.Clear, so only calls made through this type restore node colors
        /// before emptying the list.
        /// </summary>
        public new void Clear()
        {
            foreach (TreeNode node in this)
            {
                node.BackColor = cTree.BackColor;
                node.ForeColor = cTree.ForeColor;
            }
            base.Clear();
        }

        public bool Contains(TreeNode oNode)
        {
            return base.List.Contains(oNode);
        }

        public TreeViewNodeCollection(MultiSelectTreeView oTree)
        {
            cTree = oTree;
        }

        public TreeNode Node(long Index)
        {
            // An index at or beyond Count returns null instead of throwing. For example, Node(0)
            // on an empty set is null.
            if ((base.List.Count > Index))
            {
                return (TreeNode)base.List[(int)Index];
            }
            else
            {
                return null;
            }
        }

        public void Remove(TreeNode oNode)
        {
            // Removing a node that is not in the set does nothing, and its colors are left as they
            // are.
            if (this.Contains(oNode))
            {
                base.List.Remove(oNode);
                oNode.BackColor = cTree.BackColor;
                oNode.ForeColor = cTree.ForeColor;
            }
        }

        /// <summary>
        /// Repaints every node in the set with the focused or unfocused selection colors.
        /// </summary>
        public void SetSelectedNodeColors(bool bActive)
        {
            PrepSelectColors(bActive);
            foreach (TreeNode oNode in base.List)
            {
                oNode.BackColor = cBC;
                oNode.ForeColor = cFC;
            }
        }
    }
}
