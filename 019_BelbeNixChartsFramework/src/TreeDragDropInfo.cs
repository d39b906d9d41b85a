/*
 * Bundles the dragged tree node, the target node and the drag event arguments of a tree
 * drag-and-drop into one object.
 */
using System.Windows.Forms;

namespace BelbeNix.ChartsFramework
{
    public class TreeDragDropInfo
    {
        public TreeNode SourceNode;
        public TreeNode TargetNode;
        public DragEventArgs Args;
        public TreeDragDropInfo(TreeNode source, TreeNode target, DragEventArgs e)
        {
            this.SourceNode = source;
            this.TargetNode = target;
            this.Args = e;
        }
    }
}
