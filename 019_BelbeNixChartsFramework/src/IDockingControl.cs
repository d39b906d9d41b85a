/*
 * Contract for docked panels: saved layout info, filling content, edit-menu refresh and button
 * clicks.
 */
using System.Windows.Forms;

using DevComponents.DotNetBar;

namespace BelbeNix.ChartsFramework {
  public interface IDockingControl {
    SerialiseInfo SerialiseInfo {
      get;
      set;
    }

    void Populate();
    void UpdateEditMenu();
    void ItemClick(ButtonItem item);
  }

}
