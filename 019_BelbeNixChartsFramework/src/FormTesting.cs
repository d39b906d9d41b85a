/*
 * A small testing dialog for the selected chart window. It copies that window's size into two text
 * boxes and lets the user resize it. It can also open every window through the MDI form and then
 * run the MdiWindowTile item, or request a live data snapshot. Every action reaches the rest of
 * the program through the static AppRoot.Root object. The only state kept here is the static
 * Counter, which is shown once when the form is built.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using DevComponents.DotNetBar;
using BelbeNix.Controls;
using BelbeNix.BullCharts.Common;

using System.Collections.Generic;

using BelbeNix.Agent;
using BelbeNix.Connections;
using System.Management;
using System.Runtime.Remoting.Services;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;

using Microsoft.Win32;


namespace BelbeNix.ChartsFramework
{
	public class FormTesting : System.Windows.Forms.Form
	{
    #region Data members

    /// <summary>
    /// Static, so one value is shared by all instances. The constructor copies it into lblCounter
    /// once, so an open form does not show later changes.
    /// </summary>
    public static int Counter = 0;

    private Button cmdClose;
    private Label label1;
    private TextBox txtWidth;
    private TextBox txtHeight;
    private Label label2;
    private Button cmdWindowSize;
    private Button cmdOpenAll;
    private Label lblCounter;
    private Button cmdLive;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

    #endregion Data members

    #region Constructors and destructors

    public FormTesting()
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
      Icon = Preferences.AppIcon;
      BelbeNix.Controls.Themes.ApplyThemes(this);

      lblCounter.Text = Counter.ToString();
      // The selected form may be null or not a Form. Any exception then leaves both text boxes
      // empty instead of stopping the dialog from opening.
      try
      {
        txtWidth.Text = ((Form)AppRoot.Root.SelectedForm).Width.ToString();
        txtHeight.Text = ((Form)AppRoot.Root.SelectedForm).Height.ToString();
      } catch {}
    }


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
    #endregion Constructors and destructors

    #region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
      this.cmdClose = new System.Windows.Forms.Button();
      this.label1 = new System.Windows.Forms.Label();
      this.txtWidth = new System.Windows.Forms.TextBox();
      this.txtHeight = new System.Windows.Forms.TextBox();
      this.label2 = new System.Windows.Forms.Label();
      this.cmdWindowSize = new System.Windows.Forms.Button();
      this.cmdOpenAll = new System.Windows.Forms.Button();
      this.lblCounter = new System.Windows.Forms.Label();
      this.cmdLive = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // cmdClose
      // 
      this.cmdClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.cmdClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.cmdClose.Location = new System.Drawing.Point(132, 100);
      this.cmdClose.Name = "cmdClose";
      this.cmdClose.Size = new System.Drawing.Size(80, 24);
      this.cmdClose.TabIndex = 1;
      this.cmdClose.Text = "Close";
      // 
      // label1
      // 
      this.label1.Location = new System.Drawing.Point(8, 8);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(144, 16);
      this.label1.TabIndex = 2;
      this.label1.Text = "Set window size";
      // 
      // txtWidth
      // 
      this.txtWidth.Location = new System.Drawing.Point(8, 24);
      this.txtWidth.Name = "txtWidth";
      this.txtWidth.Size = new System.Drawing.Size(64, 20);
      this.txtWidth.TabIndex = 3;
      this.txtWidth.Text = "";
      // 
      // txtHeight
      // 
      this.txtHeight.Location = new System.Drawing.Point(96, 24);
      this.txtHeight.Name = "txtHeight";
      this.txtHeight.Size = new System.Drawing.Size(64, 20);
      this.txtHeight.TabIndex = 4;
      this.txtHeight.Text = "";
      // 
      // label2
      // 
      this.label2.Location = new System.Drawing.Point(80, 24);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(40, 16);
      this.label2.TabIndex = 5;
      this.label2.Text = "x";
      // 
      // cmdWindowSize
      // 
      this.cmdWindowSize.Location = new System.Drawing.Point(176, 24);
      this.cmdWindowSize.Name = "cmdWindowSize";
      this.cmdWindowSize.Size = new System.Drawing.Size(40, 24);
      this.cmdWindowSize.TabIndex = 6;
      this.cmdWindowSize.Text = "Go";
      this.cmdWindowSize.Click += new System.EventHandler(this.cmdWindowSize_Click);
      // 
      // cmdOpenAll
      // 
      this.cmdOpenAll.Location = new System.Drawing.Point(8, 104);
      this.cmdOpenAll.Name = "cmdOpenAll";
      this.cmdOpenAll.Size = new System.Drawing.Size(72, 24);
      this.cmdOpenAll.TabIndex = 7;
      this.cmdOpenAll.Text = "Open All";
      this.cmdOpenAll.Click += new System.EventHandler(this.cmdOpenAll_Click);
      // 
      // lblCounter
      // 
      this.lblCounter.Location = new System.Drawing.Point(8, 64);
      this.lblCounter.Name = "lblCounter";
      this.lblCounter.Size = new System.Drawing.Size(144, 16);
      this.lblCounter.TabIndex = 8;
      this.lblCounter.Text = "label3";
      // 
      // cmdLive
      // 
      this.cmdLive.Location = new System.Drawing.Point(8, 80);
      this.cmdLive.Name = "cmdLive";
      this.cmdLive.Size = new System.Drawing.Size(72, 24);
      this.cmdLive.TabIndex = 9;
      this.cmdLive.Text = "Live";
      this.cmdLive.Click += new System.EventHandler(this.cmdLive_Click);
      // 
      // FormTesting
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.CancelButton = this.cmdClose;
      this.ClientSize = new System.Drawing.Size(224, 133);
      this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                  this.cmdLive,
                                                                  this.lblCounter,
                                                                  this.cmdOpenAll,
                                                                  this.cmdWindowSize,
                                                                  this.txtHeight,
                                                                  this.txtWidth,
                                                                  this.label1,
                                                                  this.cmdClose,
                                                                  this.label2});
      this.Name = "FormTesting";
      this.Text = "Testing";
      this.ResumeLayout(false);
    }
    #endregion Component Designer generated code

    private void cmdWindowSize_Click(object sender, System.EventArgs e)
    {
      // int.Parse throws on empty or non-numeric text, and the empty catch then skips the rest.
      // Example: width "800" and height "abc" sets the width to 800 and leaves the height
      // unchanged.
      try
      {
        ((Form)AppRoot.Root.SelectedForm).Width = int.Parse(txtWidth.Text);
        ((Form)AppRoot.Root.SelectedForm).Height = int.Parse(txtHeight.Text);
      } catch {}
    }

    private void cmdOpenAll_Click(object sender, System.EventArgs e)
    {
      // The windows are opened before the MdiWindowTile item runs, so that item acts on the full
      // set just opened.
      AppRoot.Root.FormMDI.TestingOpenAll(null);
      AppRoot.Root.FormMDI.ItemClick("MdiWindowTile");
    }
    
    private void cmdLive_Click(object sender, System.EventArgs e)
    {
      BelbeNix.DataManager.FormDataManager.CollectLiveSnapshot(false);
    }

	}
}
