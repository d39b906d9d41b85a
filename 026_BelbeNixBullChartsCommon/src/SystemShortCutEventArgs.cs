using System.Windows.Forms;

namespace BelbeNix.BullCharts.Common
{
    /// <summary>
    /// Event handler for a secondary form that needs to pass some basic keystroke
    /// handling back to the main window for consistent handling
    /// </summary>
    public delegate void SystemShortCutKeyEventHandler(object sender, ShortCutKeyEventArgs e);
}
