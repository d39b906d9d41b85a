/*
 * A WinForms user control for choosing how a trade price is taken: one of Open, High, Low or
 * Close, or a BullScript expression, with an option to delay it by one bar. The TradePrice
 * property reads the child controls into a new TradePrice and writes one back into them. The
 * private PriceType property maps between the combo box text and the enum by name. Changes to the
 * combo box, checkbox or script text, and an OK from the script editor dialog, all go through
 * PropertyChanged to raise ValueChanged. The script panel is visible only while BullScript is
 * selected.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BelbeNix.BullScan.TradeSim
{
    /// <summary>
    /// Makes ValueChanged the event the Forms designer wires up when the control is double-clicked.
    /// </summary>
    [DefaultEvent("ValueChanged")]
    public class PriceEditor : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Indicates whether the price is the initial stop price
        /// </summary>
        public bool _isInitialStop;

        /// <summary>
        /// Underlying bullscript parser
        /// </summary>
        public BelbeNix.BullScript.Parser _parser;

        /// <summary>
        /// Also raised when TradePrice or DefaultScript is set in code, because those setters
        /// change child controls whose events feed PropertyChanged.
        /// </summary>
        public event EventHandler ValueChanged;

        private string _tradeLabel = "";
        private string _defaultScript = "(H+L)/2";
        private string _scriptValidationPrefix = "";

        private ComboBox cmbType;
        private CheckBox chkDelayOneBar;
        private Panel panelScript;
        private TextBox txtBullScript;
        private Button cmdEditor;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public PriceEditor()
        {
            // give this an initial script
            InitializeComponent();

            // Must follow InitializeComponent, which sets the textbox text to an empty string.
            this.txtBullScript.Text = _defaultScript;

            // Runs last so that every child control already exists when themes are applied.
            BelbeNix.Controls.Themes.ApplyThemes(this);
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.cmbType = new System.Windows.Forms.ComboBox();
            this.chkDelayOneBar = new System.Windows.Forms.CheckBox();
            this.panelScript = new System.Windows.Forms.Panel();
            this.cmdEditor = new System.Windows.Forms.Button();
            this.txtBullScript = new System.Windows.Forms.TextBox();
            this.panelScript.SuspendLayout();
            this.SuspendLayout();
            // 
            // cmbType
            // 
            this.cmbType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbType.Items.AddRange(new object[] {
            "Open",
            "High",
            "Low",
            "Close",
            "BullScript"});
            this.cmbType.Location = new System.Drawing.Point(0, 0);
            this.cmbType.Name = "cmbType";
            this.cmbType.Size = new System.Drawing.Size(104, 21);
            this.cmbType.TabIndex = 0;
            this.cmbType.TextChanged += new System.EventHandler(this.PropertyChanged);
            this.cmbType.SelectedIndexChanged += new System.EventHandler(this.cmbType_SelectedIndexChanged);
            // 
            // chkDelayOneBar
            // 
            this.chkDelayOneBar.Location = new System.Drawing.Point(0, 24);
            this.chkDelayOneBar.Name = "chkDelayOneBar";
            this.chkDelayOneBar.Size = new System.Drawing.Size(200, 16);
            this.chkDelayOneBar.TabIndex = 1;
            this.chkDelayOneBar.Text = "Delay by one bar";
            this.chkDelayOneBar.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // panelScript
            // 
            this.panelScript.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelScript.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.cmdEditor,
            this.txtBullScript});
            this.panelScript.Location = new System.Drawing.Point(112, 0);
            this.panelScript.Name = "panelScript";
            this.panelScript.Size = new System.Drawing.Size(240, 24);
            this.panelScript.TabIndex = 2;
            // 
            // cmdEditor
            // 
            this.cmdEditor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdEditor.Location = new System.Drawing.Point(176, 0);
            this.cmdEditor.Name = "cmdEditor";
            this.cmdEditor.Size = new System.Drawing.Size(64, 24);
            this.cmdEditor.TabIndex = 1;
            this.cmdEditor.Text = "Editor";
            this.cmdEditor.Click += new System.EventHandler(this.cmdEditor_Click);
            // 
            // txtBullScript
            // 
            this.txtBullScript.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtBullScript.Name = "txtBullScript";
            this.txtBullScript.Size = new System.Drawing.Size(168, 20);
            this.txtBullScript.TabIndex = 0;
            this.txtBullScript.Text = "";
            this.txtBullScript.TextChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // PriceEditor
            // 
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.panelScript,
            this.chkDelayOneBar,
            this.cmbType});
            this.Name = "PriceEditor";
            this.Size = new System.Drawing.Size(352, 40);
            this.panelScript.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// The red outline is drawn only in the designer, to show the control's bounds.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (DesignMode) 
            {
                e.Graphics.DrawRectangle(Pens.Red, 0, 0, Width - 1, Height - 1);
            }

            base.OnPaint (e);
        }

        [
        System.ComponentModel.Browsable(false),
        System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)
        ]
        public TradePrice TradePrice
        {
            get
            {
                // A new object is built on every read, so changing the returned TradePrice does
                // not change the control.
                TradePrice tradePrice = new TradePrice();

                tradePrice.PriceType = this.PriceType;
                // For an initial stop the delay is always false, even if the hidden checkbox is
                // still checked.
                tradePrice.DelayOneBar = chkDelayOneBar.Checked && !this._isInitialStop;

                // For any other price type, BullScript keeps whatever value a new TradePrice
                // starts with.
                if (tradePrice.PriceType == PriceType.BullScript)
                {
                    tradePrice.BullScript = this.txtBullScript.Text;
                }

                return tradePrice;
            }
            set 
            {
                if (value == null)
                {
                    throw new ArgumentNullException("TradePrice");
                }

                // Throws ApplicationException if the enum name is not one of the five combo items.
                this.PriceType = value.PriceType;
                this.chkDelayOneBar.Checked = value.DelayOneBar;

                bool isScript = value.PriceType == PriceType.BullScript;

                // For a non-script price the textbox keeps its old text, so switching back to
                // BullScript restores it.
                if (isScript)
                {
                    this.txtBullScript.Text = value.BullScript;
                }

                // Set here as well because cmbType_SelectedIndexChanged does not run when the
                // index is already the selected one.
                this.panelScript.Visible = isScript;
            }
        }

        public string DefaultScript
        {
            get { return _defaultScript; }
            set
            {
                // At runtime the textbox follows the new default only while it still holds the
                // previous default, so text the user entered is kept.
                if (DesignMode || txtBullScript.Text == _defaultScript)
                {
                    // At design time the text always follows the new default.
                    txtBullScript.Text = value;
                }
                _defaultScript = value;
            }
        }

        public string TradeLabel
        {
            get { return _tradeLabel; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("TradeLabel");
                }

                _tradeLabel = value;

                if (value.Length == 0)
                {
                    this.chkDelayOneBar.Text = "Delay by one bar";
                }
                else
                {
                    this.chkDelayOneBar.Text = "Delay " + this._tradeLabel + " by one bar";
                }
            }
        }

        private PriceType PriceType
        {
            get
            {
                // Parses the selected item's text as an enum name, so "Close" gives
                // PriceType.Close. It requires an item to be selected.
                return (PriceType) Enum.Parse(typeof(PriceType), this.cmbType.SelectedItem.ToString());
            }
            set
            {
                string val = Enum.GetName(typeof(PriceType), value);

                // IndexOf compares strings by value, so the enum name matches the item text
                // exactly.
                int index = this.cmbType.Items.IndexOf(val);

                if (index == -1)
                {
                    throw new ApplicationException("PriceType could not be found in list");
                }

                this.cmbType.SelectedIndex = index;
            }
        }

        [
        System.ComponentModel.Browsable(false),
        System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)
        ]
        public BelbeNix.BullScript.Parser Parser
        {
            get { return _parser; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Parser");
                }

                _parser = value;
            }
        }

        public bool IsInitialStop
        {
            get { return this._isInitialStop; }
            set
            {
                // Returns early when the value is unchanged, which skips a redundant visibility
                // update.
                if (this._isInitialStop == value)
                {
                    return;
                }

                this._isInitialStop = value;
                // Hides the checkbox for an initial stop, which matches the TradePrice getter
                // forcing DelayOneBar to false.
                this.chkDelayOneBar.Visible = !value;
            }
        }

        public string ScriptValidationPrefix
        {
            get { return _scriptValidationPrefix; }
            set { _scriptValidationPrefix = value; }
        }

        protected void OnValueChanged(EventArgs e)
        {
            // The delegate is null when nobody has subscribed.
            if (ValueChanged != null)
            {
                ValueChanged.Invoke(this, e);
            }
        }

        /// <summary>
        /// This parameterless form is for code inside the class; the overload below matches the
        /// EventHandler signature for child control events.
        /// </summary>
        private void PropertyChanged()
        {
            this.OnValueChanged(EventArgs.Empty);
        }

        private void PropertyChanged(object sender, EventArgs e)
        {
            this.PropertyChanged();
        }

        private void cmbType_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool isScript = this.PriceType == PriceType.BullScript;

            // Visibility changes only when the selected type has switched to or from BullScript.
            if (isScript != this.panelScript.Visible)
            {
                this.panelScript.Visible = isScript;
            }

            PropertyChanged();
        }

        private void cmdEditor_Click(object sender, EventArgs e)
        {
            // The using block disposes the dialog helper once it closes.
            using(BelbeNix.BullScript.ScriptHelper helper = new BelbeNix.BullScript.ScriptHelper())
            {
                helper.Script = this.txtBullScript.Text;
                helper.ShowName       = false;
                helper.WholeFormula   = false;
                helper.Parser         = this.Parser;
                // Parser and ScriptValidationPrefix are only passed through to the helper and are
                // not used anywhere else here.
                helper.ScriptValidationPrefix = this.ScriptValidationPrefix;

                // Only an OK result copies the edited script back into the textbox. On cancel, the
                // text is left as it was.
                if (helper.ShowDialog(this.ParentForm) == DialogResult.OK)
                {
                    this.txtBullScript.Text = helper.Script;
                    // Raises ValueChanged explicitly, even when the edited script is the same as
                    // before.
                    PropertyChanged();
                }
            }
        }
    }
}
