/*
 * Shows the Defaults dialog, where the user picks one of three actions for a set of settings: save
 * the current values as their defaults, reapply their saved defaults, or restore the factory
 * defaults. The caller assigns IDefaults, which sets the title, and DefaultList, which fills the
 * list view, before showing the form. On OK, entries whose list row is unticked are removed from
 * DefaultList, and the chosen action is then run on the remaining entries. ReplaceCurrentSettings
 * tells the caller afterwards whether current values were overwritten. The Advanced button shows
 * or hides the tick list by changing the form height.
 */
namespace BelbeNix.BullCharts.Common;
// * Class Name  : BelbeNix.BullCharts.Common.FormDefaults
// *      The form utilised for 'Defaults' ..
public class FormDefaults : System.Windows.Forms.Form
{
    private System.Windows.Forms.Button cmdCancel;
    private System.Windows.Forms.Button cmdOk;
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.RadioButton radioRestoreFactory;
    private System.Windows.Forms.RadioButton radioSaveAsDefault;
    private System.Windows.Forms.Panel panelAdvanced;
    private System.Windows.Forms.ListView listView;
    private System.Windows.Forms.ColumnHeader colSetting;
    private System.Windows.Forms.ColumnHeader colCurrent;
    private System.Windows.Forms.ColumnHeader colDefault;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Button cmdShowDetails;
    private System.Windows.Forms.RadioButton radioLoadCustomDefault;

    /// <summary>
    /// Supplies the dialog title through its Name; the setter rejects null.
    /// </summary>
    private IDefaultSettings _idefaults;
    /// <summary>
    /// Starts false and becomes true only through LoadCustomDefaults or RestoreDefaultSettings,
    /// never through saving.
    /// </summary>
    private bool _replaceCurrentSettings;
    private DefaultList _defaultList;
    /// <summary>
    /// Zero means the collapsed height has not yet been measured; HideDetails fills it in on its
    /// first call.
    /// </summary>
    private int heightWhenDetailsHidden;
    private int fontHeight;

    public FormDefaults()
    {
        fontHeight = System.Windows.Forms.TextRenderer.MeasureText("Q",new System.Drawing.Font("Arial", 8.5f)).Height * 11;
        InitializeComponent();
        Icon = BelbeNix.Controls.Preferences.AppIcon;
        BelbeNix.Controls.Themes.ApplyThemes(this);
        // this panel shows the advanced defaults
        HideDetails();
    }
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
    }
    /// <summary>
    /// Lays out a 386 by 328 client area in which panelAdvanced sits at y 114 and is 176 high;
    /// HideDetails removes exactly that 176 on its first call.
    /// </summary>
    private void InitializeComponent()
    {
        this.cmdCancel = new System.Windows.Forms.Button();
        this.cmdOk = new System.Windows.Forms.Button();
        this.groupBox1 = new System.Windows.Forms.GroupBox();
        this.panel1 = new System.Windows.Forms.Panel();
        this.radioLoadCustomDefault = new System.Windows.Forms.RadioButton();
        this.radioRestoreFactory = new System.Windows.Forms.RadioButton();
        this.radioSaveAsDefault = new System.Windows.Forms.RadioButton();
        this.panelAdvanced = new System.Windows.Forms.Panel();
        this.listView = new System.Windows.Forms.ListView();
        this.colSetting = new System.Windows.Forms.ColumnHeader();
        this.colCurrent = new System.Windows.Forms.ColumnHeader();
        this.colDefault = new System.Windows.Forms.ColumnHeader();
        this.label2 = new System.Windows.Forms.Label();
        this.cmdShowDetails = new System.Windows.Forms.Button();
        this.groupBox1.SuspendLayout();
        this.panel1.SuspendLayout();
        this.panelAdvanced.SuspendLayout();
        this.SuspendLayout();
        // 
        // cmdCancel
        // 
        this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
        this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.cmdCancel.Location = new System.Drawing.Point(298, 298);
        this.cmdCancel.Name = "cmdCancel";
        this.cmdCancel.Size = new System.Drawing.Size(72, 24);
        this.cmdCancel.TabIndex = 5;
        this.cmdCancel.Text = "Cancel";
        this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
        // 
        // cmdOk
        // 
        this.cmdOk.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
        this.cmdOk.Location = new System.Drawing.Point(218, 298);
        this.cmdOk.Name = "cmdOk";
        this.cmdOk.Size = new System.Drawing.Size(72, 24);
        this.cmdOk.TabIndex = 4;
        this.cmdOk.Text = "OK";
        this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
        // 
        // groupBox1
        // 
        this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.groupBox1.Controls.Add(this.panel1);
        this.groupBox1.Location = new System.Drawing.Point(16, 16);
        this.groupBox1.Name = "groupBox1";
        this.groupBox1.Size = new System.Drawing.Size(354, 98);
        this.groupBox1.TabIndex = 6;
        this.groupBox1.TabStop = false;
        this.groupBox1.Text = "Action";
        // 
        // panel1
        // 
        this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                    | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.panel1.Controls.Add(this.radioLoadCustomDefault);
        this.panel1.Controls.Add(this.radioRestoreFactory);
        this.panel1.Controls.Add(this.radioSaveAsDefault);
        this.panel1.Location = new System.Drawing.Point(8, 24);
        this.panel1.Name = "panel1";
        this.panel1.Size = new System.Drawing.Size(336, 72);
        this.panel1.TabIndex = 1;
        // 
        // radioLoadCustomDefault
        // 
        this.radioLoadCustomDefault.Location = new System.Drawing.Point(8, 24);
        this.radioLoadCustomDefault.Name = "radioLoadCustomDefault";
        this.radioLoadCustomDefault.Size = new System.Drawing.Size(184, 16);
        this.radioLoadCustomDefault.TabIndex = 3;
        this.radioLoadCustomDefault.Text = "Reapply my defaults";
        // 
        // radioRestoreFactory
        // 
        this.radioRestoreFactory.Location = new System.Drawing.Point(8, 48);
        this.radioRestoreFactory.Name = "radioRestoreFactory";
        this.radioRestoreFactory.Size = new System.Drawing.Size(192, 16);
        this.radioRestoreFactory.TabIndex = 2;
        this.radioRestoreFactory.Text = "Restore factory defaults";
        // 
        // radioSaveAsDefault
        // 
        this.radioSaveAsDefault.Checked = true;
        this.radioSaveAsDefault.Location = new System.Drawing.Point(8, 0);
        this.radioSaveAsDefault.Name = "radioSaveAsDefault";
        this.radioSaveAsDefault.Size = new System.Drawing.Size(176, 16);
        this.radioSaveAsDefault.TabIndex = 0;
        this.radioSaveAsDefault.TabStop = true;
        this.radioSaveAsDefault.Text = "Set as my defaults";
        // 
        // panelAdvanced
        // 
        this.panelAdvanced.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.panelAdvanced.Controls.Add(this.listView);
        this.panelAdvanced.Controls.Add(this.label2);
        this.panelAdvanced.Location = new System.Drawing.Point(16, 114);
        this.panelAdvanced.Name = "panelAdvanced";
        this.panelAdvanced.Size = new System.Drawing.Size(354, 176);
        this.panelAdvanced.TabIndex = 7;
        // 
        // listView
        // 
        this.listView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                    | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.listView.CheckBoxes = true;
        this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colSetting,
            this.colCurrent,
            this.colDefault});
        this.listView.LabelWrap = false;
        this.listView.Location = new System.Drawing.Point(0, 32);
        this.listView.Name = "listView";
        this.listView.Size = new System.Drawing.Size(354, 144);
        this.listView.TabIndex = 9;
        this.listView.UseCompatibleStateImageBehavior = false;
        this.listView.View = System.Windows.Forms.View.Details;
        // 
        // colSetting
        // 
        this.colSetting.Text = "Setting";
        this.colSetting.Width = 150;
        // 
        // colCurrent
        // 
        this.colCurrent.Text = "Current";
        this.colCurrent.Width = 90;
        // 
        // colDefault
        // 
        this.colDefault.Text = "Default";
        this.colDefault.Width = 90;
        // 
        // label2
        // 
        this.label2.Location = new System.Drawing.Point(0, 16);
        this.label2.Name = "label2";
        this.label2.Size = new System.Drawing.Size(136, 16);
        this.label2.TabIndex = 8;
        this.label2.Text = "Apply to ticked settings:";
        // 
        // cmdShowDetails
        // 
        this.cmdShowDetails.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
        this.cmdShowDetails.Location = new System.Drawing.Point(16, 298);
        this.cmdShowDetails.Name = "cmdShowDetails";
        this.cmdShowDetails.Size = new System.Drawing.Size(96, 24);
        this.cmdShowDetails.TabIndex = 8;
        this.cmdShowDetails.Text = "Advanced";
        this.cmdShowDetails.Click += new System.EventHandler(this.cmdShowDetails_Click);
        // 
        // FormDefaults
        // 
        this.AcceptButton = this.cmdOk;
        this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
        this.CancelButton = this.cmdCancel;
        this.ClientSize = new System.Drawing.Size(386, 328);
        this.Controls.Add(this.cmdShowDetails);
        this.Controls.Add(this.panelAdvanced);
        this.Controls.Add(this.groupBox1);
        this.Controls.Add(this.cmdCancel);
        this.Controls.Add(this.cmdOk);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "WidgetDefaults";
        this.ShowInTaskbar = false;
        this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = "Defaults";
        this.groupBox1.ResumeLayout(false);
        this.panel1.ResumeLayout(false);
        this.panelAdvanced.ResumeLayout(false);
        this.ResumeLayout(false);

    }
    public IDefaultSettings IDefaults
    {
        get
        {
            return _idefaults;
        }
        set
        {
            if (value == null)
            {
                throw new System.ArgumentNullException("Widget");
            }
            _idefaults = value;
            // For example, a Name of "Chart" gives the title "Chart Defaults".
            Text = value.Name + " Defaults";
        }
    }
    public bool CanSaveSettings
    {
        get
        {
            return radioSaveAsDefault.Enabled;
        }
        set
        {
            // When saving is turned off, the check moves to "Reapply my defaults" so that the
            // disabled option is not left selected.
            radioSaveAsDefault.Enabled = value;
            if (value)
            {
                radioSaveAsDefault.Checked = true;
            }
            else
            {
                radioLoadCustomDefault.Checked = true;
            }
        }
    }
    public bool ReplaceCurrentSettings
    {
        get
        {
            return _replaceCurrentSettings;
        }
    }
    public DefaultList DefaultList
    {
        get
        {
            return _defaultList;
        }
        set
        {
            _defaultList = value;
            // Fills the list view from the list, so the rows follow the list's index order, which
            // cmdOk_Click depends on.
            _defaultList.PopulateListView(listView, true);
        }
    }
    private void cmdCancel_Click(object sender, System.EventArgs e)
    {
        DialogResult = System.Windows.Forms.DialogResult.Cancel;
        Close();
    }
    private void cmdOk_Click(object sender, System.EventArgs e)
    {
        // Walks backwards so that each RemoveAt does not shift the indexes still to be visited;
        // row i of the list view is taken to be entry i of _defaultList.
        for (int i = _defaultList.Count - 1; i >= 0; --i)
        {
            if (!listView.Items[i].Checked)
            {
                _defaultList.RemoveAt(i);
            }
        }
        // Radio buttons that share panel1 allow only one to be checked, so at most one action
        // runs.
        if (radioSaveAsDefault.Checked)
        {
            SaveAsDefaultSettings();
        }
        else if (radioLoadCustomDefault.Checked)
        {
            LoadCustomDefaults();
        }
        else if (radioRestoreFactory.Checked)
        {
            RestoreDefaultSettings();
        }
        DialogResult = System.Windows.Forms.DialogResult.OK;
        Close();
    }
    public void LoadCustomDefaults()
    {
        // Set before the list acts, so the flag already reports replacement if the list call
        // throws.
        _replaceCurrentSettings = true;
        _defaultList.LoadCustomDefaults();
    }
    public void SaveAsDefaultSettings()
    {
        _defaultList.SaveAsDefaultSettings();
    }
    public void RestoreDefaultSettings()
    {
        _replaceCurrentSettings = true;
        _defaultList.RestoreDefaultSettings();
    }
    private void cmdShowDetails_Click(object sender, System.EventArgs e)
    {
        if (panelAdvanced.Visible)
        {
            HideDetails();
        }
        else
        {
            ShowDetails();
        }
    }
    /// <summary>
    /// The first call shrinks the designer height by the panel's 176 and records the result, so a
    /// 366-high window becomes 190. Later calls return to the height that ShowDetails recorded.
    /// </summary>
    private void HideDetails()
    {
        panelAdvanced.Visible = false;
        if (heightWhenDetailsHidden == 0)
        {
            Size = new System.Drawing.Size(Size.Width, Size.Height - 176);
            heightWhenDetailsHidden = Size.Height;
        }
        else
        {
            Size = new System.Drawing.Size(Size.Width, heightWhenDetailsHidden);
        }
        cmdShowDetails.Text = "Advanced";
    }
    private void ShowDetails()
    {
        panelAdvanced.Visible = true;
        // Records the collapsed height before growing, so HideDetails can return to it exactly.
        heightWhenDetailsHidden = Size.Height;
        Size = new System.Drawing.Size(Size.Width, Size.Height + panelAdvanced.Size.Height);
        cmdShowDetails.Text = "Hide Advanced";
    }
}
