/*
 * Entry point that starts the Controller form in a message loop. If
 * ApplicationManager.AllocateMutex returns true, it exits without showing any UI. Any exception
 * during startup or from the loop is shown in a message box.
 */
using System;
using System.Windows.Forms;

namespace BelbeNix.Data.Downloader
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            try
            {
                if (ApplicationManager.AllocateMutex())
                {
                    return;
                }
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new Controller());
            }
            catch (Exception ex)
            {
                MessageBox.Show("ERROR: " + ex.ToString());
            }
        }
    }
}
