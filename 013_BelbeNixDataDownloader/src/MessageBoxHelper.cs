/*
 * Static shortcuts for modal message boxes owned by a given window, each with a fixed caption and
 * icon: Information, Error or Warning.
 */
using System.Windows.Forms;

namespace BelbeNix.Data.Downloader
{
    public static class MessageBoxHelper
    {
        public static bool ShowYesNoDecisionInfo(IWin32Window owner, string message)
        {
            DialogResult result = MessageBox.Show(owner, message, "Information", MessageBoxButtons.YesNo,
                MessageBoxIcon.Information);

            // Returns true only when the user picks Yes, and false for No.
            return result == DialogResult.Yes;
        }

        public static void ShowInfo(IWin32Window owner, string message)
        {
            MessageBox.Show(owner, message, "Information", MessageBoxButtons.OK,
                MessageBoxIcon.Information);
        }

        public static void ShowError(IWin32Window owner, string message)
        {
            MessageBox.Show(owner, message, "Error", MessageBoxButtons.OK,
                MessageBoxIcon.Error);
        }

        public static void ShowWarning(IWin32Window owner, string message)
        {
            MessageBox.Show(owner, message, "Warning", MessageBoxButtons.OK,
                MessageBoxIcon.Warning);
        }
    }
}
