/*
 * Read-only modal dialog that shows a script in a SyntaxTextBox with Help, Copy and Close buttons;
 * ShowScript creates it, fills it, shows it and disposes it in one call.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using BelbeNix.Controls;

namespace BelbeNix.BullScript
{
public class ScriptViewer : Form
{
  private SyntaxTextBox rtfScript;
  private System.Windows.Forms.Button cmdHelp;
  private System.Windows.Forms.Button cmpCopy;

  private System.Windows.Forms.Button cmdClose;
  /// <summary> Required designer variable. </summary>
  private System.ComponentModel.Container components = null;

  public ScriptViewer()
  {
    InitializeComponent();
    this.Icon = Preferences.AppIcon;
    Themes.ApplyThemes(this);
  }

  /// <summary> Clean up any resources being used. </summary>
  protected override void Dispose( bool disposing )
  {
    if( disposing )
    {
      if( components != null )
      {
        components.Dispose();
      }
    }
    base.Dispose( disposing );
  }

  private void InitializeComponent()
  {
    this.rtfScript = new BelbeNix.BullScript.SyntaxTextBox();
    this.cmdClose = new System.Windows.Forms.Button();
    this.cmdHelp = new System.Windows.Forms.Button();
    this.cmpCopy = new System.Windows.Forms.Button();
    this.SuspendLayout();
    // 
    // rtfScript
    // 
    this.rtfScript.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
        | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right;
    this.rtfScript.BackColor = System.Drawing.SystemColors.Control;
    this.rtfScript.DetectUrls = false;
    this.rtfScript.Font = new System.Drawing.Font("Courier New", 11F);
    this.rtfScript.Location = new System.Drawing.Point(8, 8);
    this.rtfScript.Name = "rtfScript";
    this.rtfScript.ReadOnly = true;
    this.rtfScript.Size = new System.Drawing.Size(528, 360);
    this.rtfScript.TabIndex = 4;
    this.rtfScript.Text = "";
    // 
    // cmdClose
    // 
    this.cmdClose.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
    this.cmdClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
    this.cmdClose.Location = new System.Drawing.Point(456, 376);
    this.cmdClose.Name = "cmdClose";
    this.cmdClose.Size = new System.Drawing.Size(80, 24);
    this.cmdClose.TabIndex = 5;
    this.cmdClose.Text = "Close";
    this.cmdClose.Click += new System.EventHandler(this.cmdClose_Click);
    // 
    // cmdHelp
    // 
    this.cmdHelp.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
    this.cmdHelp.Location = new System.Drawing.Point(8, 376);
    this.cmdHelp.Name = "cmdHelp";
    this.cmdHelp.Size = new System.Drawing.Size(80, 24);
    this.cmdHelp.TabIndex = 6;
    this.cmdHelp.Text = "&Help";
    this.cmdHelp.Click += new System.EventHandler(this.cmdHelp_Click);
    // 
    // cmpCopy
    // 
    this.cmpCopy.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
    this.cmpCopy.Location = new System.Drawing.Point(368, 376);
    this.cmpCopy.Name = "cmpCopy";
    this.cmpCopy.Size = new System.Drawing.Size(80, 24);
    this.cmpCopy.TabIndex = 7;
    this.cmpCopy.Text = "&Copy";
    this.cmpCopy.Click += new System.EventHandler(this.cmpCopy_Click);
    // 
    // ScriptViewer
    // 
    this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
    this.CancelButton = this.cmdClose;
    this.ClientSize = new System.Drawing.Size(544, 405);
    this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                this.cmpCopy,
                                                                this.cmdHelp,
                                                                this.cmdClose,
                                                                this.rtfScript});
    this.Name = "ScriptViewer";
    this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
    this.Text = "Script Viewer";
    this.ResumeLayout(false);

  }

  private void cmdHelp_Click(object sender, System.EventArgs e)
  {
    this.rtfScript.ShowHelp();
  }

  public string Script
  {
    // Reads through SyntaxTextBox.Text, so line breaks come back as CRLF.
    get { return this.rtfScript.Text; }
    // Setting the text makes the box run its highlighting again.
    set { this.rtfScript.Text = value; }
  }

  public static void ShowScript( string script, IWin32Window owner )
  {
    // The using block disposes the form once ShowDialog returns, so each call builds a fresh
    // viewer.
    using ( ScriptViewer sv = new ScriptViewer() )
    {
      sv.Script = script;
      sv.ShowDialog( owner );
    }
  }

  private void cmpCopy_Click(object sender, System.EventArgs e)
  {
    // Copies the whole script as returned by Script, not just the selection.
    System.Windows.Forms.Clipboard.SetDataObject( this.Script );
  }

  private void cmdClose_Click(object sender, System.EventArgs e)
  {
    this.Close();
  }
}
}
