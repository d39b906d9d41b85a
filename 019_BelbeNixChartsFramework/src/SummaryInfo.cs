/*
 * A panel that shows a system summary, with buttons to copy it, email it or open a system details
 * view. The summary is built once per process and cached in a static field. Loading starts a
 * thread that builds the summary off the UI thread. The thread then returns to the UI thread
 * through BeginInvoke to fill the text box and enable Copy and Email, which stay disabled until
 * then.
 */
using System;
using System.Windows.Forms;

using System.Threading;

using BelbeNix.Controls;
using BelbeNix.Agent;
using BelbeNix.BullCharts.Common;
using BelbeNix.ChartsFramework.Data;
using BelbeNix.Common;
using BelbeNix.Connections;

namespace BelbeNix.ChartsFramework
{
	using Utils = BelbeNix.Common.Utils;
	public class SummaryInfo : System.Windows.Forms.UserControl
	{
    private static string _cachedSysInfo = null;
    /// <summary>
    /// Built on first read and reused by every instance afterwards. A null result is not cached, so
    /// the next read builds it again.
    /// </summary>
    public static string SysInfo
    {
      get
      {
        if (_cachedSysInfo == null)
          _cachedSysInfo = SystemSummary.GetSystemSummary();
        return _cachedSysInfo;
      }
    }


    #region Component Designer generated code
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.Button cmdEmail;
    private System.Windows.Forms.TextBox txtSysSummary;
    private System.Windows.Forms.Button cmdCopy;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Button cmdSystemInfo;
    #endregion

    public SummaryInfo()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
		}
    private void cmdCopy_Click(object sender, EventArgs e)
    {
      // Reads the field, not SysInfo, so a click before loading completes does nothing instead of
      // building the summary on the UI thread.
      if (_cachedSysInfo != null)
        Clipboard.SetDataObject(_cachedSysInfo + "\r\n");
    }

    private void cmdEmail_Click(object sender, EventArgs e)
    {
      // Object not ready yet!
      if (_cachedSysInfo == null)
        return;
      
      string name = "";
      try
      {
        // Any exception leaves name empty, so the subject is just "System details".
        if (SourceManager.Source == Source.CydeTo)
          name = " for " + DataAgent.RegistryUserID();
      }
      catch { }

      Utils.sendEmail("System details" + name, _cachedSysInfo, "");
    }

    #region Component Designer generated code
    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.panel1 = new System.Windows.Forms.Panel();
      this.cmdEmail = new System.Windows.Forms.Button();
      this.txtSysSummary = new System.Windows.Forms.TextBox();
      this.cmdCopy = new System.Windows.Forms.Button();
      this.label1 = new System.Windows.Forms.Label();
      this.cmdSystemInfo = new System.Windows.Forms.Button();
      this.panel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // panel1
      // 
      this.panel1.Controls.Add(this.cmdEmail);
      this.panel1.Controls.Add(this.txtSysSummary);
      this.panel1.Controls.Add(this.cmdCopy);
      this.panel1.Controls.Add(this.label1);
      this.panel1.Controls.Add(this.cmdSystemInfo);
      this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panel1.Location = new System.Drawing.Point(0, 0);
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size(360, 150);
      this.panel1.TabIndex = 28;
      // 
      // cmdEmail
      // 
      this.cmdEmail.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.cmdEmail.AutoSize = true;
      this.cmdEmail.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.cmdEmail.Location = new System.Drawing.Point(67, 124);
      this.cmdEmail.Name = "cmdEmail";
      this.cmdEmail.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
      this.cmdEmail.Size = new System.Drawing.Size(62, 23);
      this.cmdEmail.TabIndex = 22;
      this.cmdEmail.Text = "&Email";
      this.cmdEmail.Click += new System.EventHandler(this.cmdEmail_Click);
      // 
      // txtSysSummary
      // 
      this.txtSysSummary.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.txtSysSummary.Location = new System.Drawing.Point(0, 16);
      this.txtSysSummary.Multiline = true;
      this.txtSysSummary.Name = "txtSysSummary";
      this.txtSysSummary.ReadOnly = true;
      this.txtSysSummary.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
      this.txtSysSummary.Size = new System.Drawing.Size(360, 105);
      this.txtSysSummary.TabIndex = 21;
      this.txtSysSummary.Text = "Loading...";
      // 
      // cmdCopy
      // 
      this.cmdCopy.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.cmdCopy.AutoSize = true;
      this.cmdCopy.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.cmdCopy.Location = new System.Drawing.Point(0, 124);
      this.cmdCopy.Name = "cmdCopy";
      this.cmdCopy.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
      this.cmdCopy.Size = new System.Drawing.Size(61, 23);
      this.cmdCopy.TabIndex = 20;
      this.cmdCopy.Text = "&Copy";
      this.cmdCopy.Click += new System.EventHandler(this.cmdCopy_Click);
      // 
      // label1
      // 
      this.label1.Location = new System.Drawing.Point(0, 0);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(120, 16);
      this.label1.TabIndex = 19;
      this.label1.Text = "System Summary:";
      // 
      // cmdSystemInfo
      // 
      this.cmdSystemInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.cmdSystemInfo.AutoSize = true;
      this.cmdSystemInfo.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.cmdSystemInfo.Location = new System.Drawing.Point(271, 124);
      this.cmdSystemInfo.Name = "cmdSystemInfo";
      this.cmdSystemInfo.Size = new System.Drawing.Size(86, 23);
      this.cmdSystemInfo.TabIndex = 18;
      this.cmdSystemInfo.Text = "System Details";
      this.cmdSystemInfo.Click += new System.EventHandler(this.cmdSystemInfo_Click);
      // 
      // SummaryInfo
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.panel1);
      this.Name = "SummaryInfo";
      this.Size = new System.Drawing.Size(360, 150);
      this.Load += new System.EventHandler(this.SummaryInfo_Load);
      this.panel1.ResumeLayout(false);
      this.panel1.PerformLayout();
      this.ResumeLayout(false);

    }
    #endregion

    private void cmdSystemInfo_Click(object sender, EventArgs e)
    {
      SystemInfo.Show();
    }

    private void SummaryInfo_Load(object sender, EventArgs e)
    {
      LoadInfo();
    }

    public void LoadInfo()
    {
      // Both buttons stay disabled until ShowSystemSummary runs on the UI thread.
      cmdCopy.Enabled = cmdEmail.Enabled = false;
      
      Thread thread = new Thread(new ThreadStart(BuildSystemSummary));
      thread.Start();
      return;
    }


    private void BuildSystemSummary()
    {
      try
      {
        // Reading SysInfo here does the slow build on the worker thread. BeginInvoke throws if the
        // control has no window handle, and the catch swallows that.
        if (SysInfo != null)
          this.BeginInvoke(new MethodInvoker(ShowSystemSummary));
      } catch {}
    }


    private void ShowSystemSummary()
    {
      try
      {
        txtSysSummary.Text = SysInfo;
        cmdCopy.Enabled = true;
        cmdEmail.Enabled = true;
      } catch {}
    }

  }
}
