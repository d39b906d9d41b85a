using System;
using System.Windows.Forms;

namespace BullCharts.BullTools
{
    /// <summary>
    /// Entrance class for calling BullCharts tool directly
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Visual styles must be enabled before any control is created, so this runs before
            // FormTools is built.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // The form is the whole tool: closing it ends the application.
            Application.Run(new FormTools());
        }
    }
}
