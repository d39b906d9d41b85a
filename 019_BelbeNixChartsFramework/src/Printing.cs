/*
 * Wraps the standard print, print preview and page setup dialogs around the PrintDocument of a
 * child window. Each one shows an exception in an error message box instead of letting it escape.
 * Page setup keeps the original margins so that a cancelled or failed dialog leaves them
 * unchanged.
 */
using System;
using System.Globalization;
using System.Drawing.Printing;
using BelbeNix.BullCharts.Common;
using System.Windows.Forms;
using BelbeNix.Controls;

namespace BelbeNix.ChartsFramework
{
	/// <summary> Misc utility functions + properties.
	/// </summary>
	public sealed class Printing
	{
    private Printing()
    {}

    public static void PromptPrint(IFormChild frm, bool allowSomePages)
    {
      // A child without a print document has nothing to print, so no dialog is shown.
      if (frm.PrintDocument == null)
        return;

      try
      {
        using (PrintDialog dlg = new PrintDialog())
        {
          dlg.AllowSomePages = allowSomePages;
          dlg.Document = frm.PrintDocument;
          // Printing happens only when the user confirms with OK.
          if (dlg.ShowDialog() == DialogResult.OK)
            frm.PrintDocument.Print();
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, Preferences.AppName + " - Print Problem", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    public static void PromptPrintPreview(IFormChild frm)
    {
      try
      {
        using (PrintPreviewDialog dlg = new PrintPreviewDialog())
        {
          dlg.Icon = Preferences.AppIcon;
          dlg.Document = frm.PrintDocument;
          dlg.ShowDialog();
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, Preferences.AppName + " - Print Problem", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    public static void PromptPageSetup(IFormChild frm)
    {
      // Save current page settings ie margins in case user cancels.
      PageSettings settings = frm.PrintDocument.DefaultPageSettings;
      // PrinterUnitConvert.Convert returns a new Margins object. This reference therefore still
      // holds the unconverted values for the restore steps below.
      Margins margins = settings.Margins;

      try
      {
        // Convert margins into multiples of 0.01 inch for page setup 
        // dialog.
        bool isMetric = RegionInfo.CurrentRegion.IsMetric;
        // On metric regions the margins are converted before the dialog opens. With these units a
        // margin of 100 becomes 254, because 100 thousandths of an inch is 2.54 mm.
        if (isMetric)
        {
          settings.Margins = PrinterUnitConvert.Convert(
            settings.Margins,
            PrinterUnit.ThousandthsOfAnInch,
            PrinterUnit.HundredthsOfAMillimeter);
        }

        using (PageSetupDialog dlg = new PageSetupDialog())
        {
          dlg.Document = frm.PrintDocument;
          // Cancel puts back the saved margins, which also undoes the metric conversion.
          if (dlg.ShowDialog() == DialogResult.Cancel)
            settings.Margins = margins;
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, Preferences.AppName + " - Print Problem", MessageBoxButtons.OK, MessageBoxIcon.Error);
        settings.Margins = margins;
      }
    }
  }
}
