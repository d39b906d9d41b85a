using System.Windows.Forms;

namespace BelbeNix.BullCharts.Common
{
    /// <summary>
    /// Interface for groups that want to be notified when a parent
    /// group changes path
    /// </summary>
    public interface IPathedGroup
    {
        /// <summary>
        /// Called to notify a child group that its parent path has changed
        /// </summary>
        /// <param name="node"></param>
        /// <param name="oldPrefix"></param>
        /// <param name="newPrefix"></param>
        void PathUpdated(TreeNode node, string oldPrefix, string newPrefix);
    }
}
