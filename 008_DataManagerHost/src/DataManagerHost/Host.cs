/*
 * Runs the Data Manager form as the entry point and reports any exception in a message box.
 */
using System;
using System.Windows.Forms;
using BelbeNix.DataManager;

namespace DataManagerHost {
  public class Host {
    /// <summary>
    /// Windows Forms needs a single-threaded apartment.
    /// </summary>
    [STAThread()]
    static void Main() {
      try {
        Application.Run(new FormDataManager());
      }
      catch (Exception e) {
        MessageBox.Show("There was a problem starting the Data Manager:\r\n" + e.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
      }
    }

  }
}
