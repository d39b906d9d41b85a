/*
 * Static helpers for tree views whose node Tags hold SecurityGroup, WorkspaceTag or IIsFolder
 * objects. Collecting nodes walks the tree depth-first in display order and calls ExpandGroup on
 * each node before reading its children, so a group's children are loaded before they are listed.
 * AddDummyNode and HasDummyNode manage a single placeholder child tagged "dummy". Other helpers
 * make a node bold and insert nodes so folders stay ahead of other nodes.
 */
using System.Collections;
using System.Windows.Forms;

using BelbeNix.BullCharts.Common;
using System.Drawing;

namespace BelbeNix.ChartsFramework
{
    public class TreeHelper
    {
        #region Interface

        private TreeHelper() { }

        /// <summary>
        /// Flattens every root and all its descendants into one list, with the roots included.
        /// </summary>
        public static IList GetAllSubNodes(TreeView tree)
        {
            IList list = new ArrayList();

            foreach (TreeNode topNode in tree.Nodes)
            {
                IList sublist = GetAllSubNodes(topNode, true);

                foreach (TreeNode subnode in sublist)
                {
                    list.Add(subnode);
                }
            }
            return list;
        }

        /// <summary>
        /// Returns null for a null node; otherwise a pre-order list. For A with children B (which
        /// has child C) and D, it gives A, B, C, D, or B, C, D when includeTopNode is false.
        /// </summary>
        public static IList GetAllSubNodes(TreeNode topNode, bool includeTopNode)
        {
            if (topNode == null) return null;

            IList list = new ArrayList();

            if (includeTopNode) list.Add(topNode);

            // Load the child nodes for this group
            ExpandGroup(topNode);

            foreach (TreeNode node in topNode.Nodes)
            {
                GetAllSubNodes(list, node, true);
            }

            return list;
        }

        /// <summary>
        /// Recursive worker that appends into the caller's list instead of building a new one at
        /// each level.
        /// </summary>
        private static void GetAllSubNodes(IList list, TreeNode topNode, bool includeTopNode)
        {
            if (list == null || topNode == null)
                return;

            if (includeTopNode)
                list.Add(topNode);

            // Load the child nodes for this group
            ExpandGroup(topNode);

            foreach (TreeNode node in topNode.Nodes)
            {
                GetAllSubNodes(list, node, true);
            }
        }

        public static SecurityGroup GetGroup(TreeNode node)
        {
            if (node == null || node.Tag == null || !(node.Tag is SecurityGroup)) return null;

            return node.Tag as SecurityGroup;
        }

        public static void ExpandGroup(TreeNode node)
        {
            SecurityGroup group = GetGroup(node);

            if (group != null)
                group.OnExpandNode(node);
        }

        public static WorkspaceTag GetTag(TreeNode node)
        {
            if (node == null || node.Tag == null || !(node.Tag is WorkspaceTag)) return null;

            return node.Tag as WorkspaceTag;
        }

        public static IList GetAllCheckedNodes(TreeView tree)
        {
            IList list = GetAllSubNodes(tree);

            // Walks backwards so RemoveAt doesn't shift entries that have not been checked yet.
            for (int i = list.Count - 1; i > -1; i--)
                if (!((TreeNode)list[i]).Checked) list.RemoveAt(i);

            return list;
        }

        public static void SetTreeNodeBold(TreeNode node, bool bold)
        {
            if (node == null || node.TreeView == null)
                return;

            Font font;

            // The new font is based on the node's own font if set, otherwise on the tree's font.
            if (node.NodeFont != null)
                font = node.NodeFont;
            else
                font = node.TreeView.Font;

            if (font != null)
            {
                string s = node.Text;

                // Assigning the text again after the font change makes the TreeView re-measure the
                // node, so wider bold text isn't clipped to the old width.
                node.Text = s + "abc";

                node.NodeFont = new Font(font, bold ? FontStyle.Bold : FontStyle.Regular);

                node.Text = s;
            }
        }

        /// <summary>
        /// Adds the placeholder only to a node with no children, so it never goes in twice.
        /// </summary>
        public static void AddDummyNode(TreeNode node)
        {
            if (node.Nodes.Count == 0)
            {
                TreeNode dummy = new TreeNode();
                dummy.Tag = "dummy";
                node.Nodes.Add(dummy);
            }
        }

        /// <summary>
        /// True only when the placeholder is the node's sole child.
        /// </summary>
        public static bool HasDummyNode(TreeNode node)
        {
            return node.Nodes.Count == 1 && (node.Nodes[0].Tag as string) == "dummy";
        }

        public static void AddTreeNode(TreeNode parent, TreeNode newNode)
        {
            AddTreeNode(parent, newNode, false);
        }

        /// <summary>
        /// With atTop set, the node goes first whatever its type. A folder (Tag implements
        /// IIsFolder and IsFolder() is true) goes after the existing leading folders, and anything
        /// else is appended; for example, new folder F3 into [F1, F2, X] gives [F1, F2, F3, X].
        /// </summary>
        public static void AddTreeNode(TreeNode parent, TreeNode newNode, bool atTop)
        {
            if (atTop)
            {
                parent.Nodes.Insert(0, newNode);
                return;
            }

            if (newNode.Tag is IIsFolder && ((IIsFolder)newNode.Tag).IsFolder())
            {
                int i = 0;

                for (; i < parent.Nodes.Count; i++)
                {
                    if (!(parent.Nodes[i].Tag is IIsFolder) || !((IIsFolder)parent.Nodes[i].Tag).IsFolder())
                        break;
                }

                parent.Nodes.Insert(i, newNode);

            }
            else
                parent.Nodes.Add(newNode);
        }
        #endregion Interface
    }
}
