/*
 * Builds a message dialog on a Form, with an optional system icon, an optional checkbox and
 * buttons laid out from the form's size. The constructor runs the designer setup first, then
 * creates the buttons, then fills in the title, text, checkbox and icon. renderButtons must follow
 * InitializeComponent because it reads Width and Height. Both button handlers turn the clicked
 * button's Name into a DialogResult and close the form. getCheckboxValue reports the checkbox
 * state to the caller afterwards.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BelbeNix.Controls
{
    public class BelbeNixMessageBox : Form
    {
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Receives the message text; the designer sets AutoSize, so its width follows the text.
        /// </summary>
        private Label MessageLbl;
        /// <summary>
        /// Holds the bitmap chosen by selectIcon, and is hidden when no icon applies.
        /// </summary>
        private PictureBox imgBox;
        /// <summary>
        /// Hidden when the constructor gets an empty caption; otherwise its state is read back
        /// through getCheckboxValue.
        /// </summary>
        private CheckBox chkbx;

        /// <summary>
        /// checkboxText must not be null, since its Length is read; an empty string hides the
        /// checkbox. Only OK, OKCancel and YesNo get buttons.
        /// </summary>
        public BelbeNixMessageBox(string title, string message, MessageBoxIcon icon, MessageBoxButtons buttonMode, string checkboxText)
        {
            // ControlBox is off so the dialog can only be closed with its buttons; renderButtons
            // turns it back on for a mode that has no buttons.
            this.ControlBox = false;
            // Must run before renderButtons, because the form size set here is what the button
            // positions are computed from.
            this.InitializeComponent();
            this.renderButtons(buttonMode);
            this.ShowIcon = false;
            // A fixed single border makes the form non-resizable.
            this.FormBorderStyle = FormBorderStyle.FixedSingle;

            if (checkboxText.Length == 0)
            {
                this.chkbx.Visible = false;
            }
            else
            {
                this.chkbx.Text = checkboxText;
            }

            this.Text = title;
            this.MessageLbl.Text = message;
            this.selectIcon(icon);
        }

        /// <summary>
        /// Return checkbox
        /// </summary>
        /// <returns></returns>
        public bool getCheckboxValue()
        {
            // Reads the live checkbox state. A form closed after ShowDialog is hidden rather than
            // disposed, so the value can still be read once ShowDialog returns.
            return this.chkbx.Checked;
        }

        /// <summary>
        /// Set the Ok/Cancel buttons
        /// </summary>
        /// <param name="buttonMode"></param>
        private void renderButtons(MessageBoxButtons buttonMode)
        {
            // Layout in pixels: buttons are 75 by 23, and the rightmost one sits 30 from the right
            // edge. Its top is two button heights plus 5 above the bottom edge, so y = Height -
            // 51.
            int unitR = 30; // the margin from the R
            int unitH = 10; // the distance between multiple buttons
            int unitB = 5;
            int buttonXPos = 0;   //pos is the Left bound of button
            int buttonYPos = 0; // buttonYPos is the top bound of button

            // Only OK, OKCancel and YesNo produce buttons; any other mode shows a dialog with no
            // button, so the control box is turned back on to close it.
            switch (buttonMode)
            {
                case MessageBoxButtons.OK:
                    Button okButton = new Button();
                    okButton.Size = new System.Drawing.Size(75, 23);
                    okButton.Name = "OK";
                    okButton.TabIndex = 2;
                    okButton.Text = "OK";
                    okButton.UseVisualStyleBackColor = true;

                    buttonXPos = this.Width - okButton.Width - unitR;
                    buttonYPos = this.Height - okButton.Height*2 - unitB;
                    okButton.Location = new Point(buttonXPos, buttonYPos);
                    okButton.Click += new System.EventHandler(this.okButton_Click);
                    this.Controls.Add(okButton);
                    break;

                case MessageBoxButtons.OKCancel:
                    Button cancelButton = new Button();
                    cancelButton.Size = new System.Drawing.Size(75, 23);
                    cancelButton.Name = "Cancel";
                    cancelButton.TabIndex = 3;
                    cancelButton.Text = "Cancel";
                    cancelButton.UseVisualStyleBackColor = true;

                    buttonXPos = this.Width - cancelButton.Width - unitR;
                    buttonYPos = this.Height - cancelButton.Height*2 - unitB;
                    cancelButton.Location = new Point(buttonXPos, buttonYPos);
                    cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
                    this.Controls.Add(cancelButton);

                    okButton = new Button();
                    okButton.Size = new System.Drawing.Size(75, 23);
                    okButton.Name = "OK";
                    okButton.TabIndex = 2;
                    okButton.Text = "OK";
                    okButton.UseVisualStyleBackColor = true;

                    // OK goes left of Cancel with a 10-pixel gap on the same row: x = Cancel.X -
                    // 75 - 10.
                    buttonXPos = cancelButton.Location.X - okButton.Width - unitH;
                    buttonYPos = cancelButton.Location.Y;
                    okButton.Location = new Point(buttonXPos, buttonYPos);
                    okButton.Click += new System.EventHandler(this.okButton_Click);
                    this.Controls.Add(okButton);
                    break;

                case MessageBoxButtons.YesNo:
                    Button noButton = new Button();
                    noButton.Size = new System.Drawing.Size(75, 23);
                    noButton.Name = "No";
                    noButton.TabIndex = 3;
                    noButton.Text = "No";
                    noButton.UseVisualStyleBackColor = true;

                    buttonXPos = this.Width - noButton.Width - unitR;
                    buttonYPos = this.Height - noButton.Height * 2 - unitB;
                    noButton.Location = new Point(buttonXPos, buttonYPos);
                    // No shares the cancel handler; its Name "No" is what makes that handler
                    // return DialogResult.No instead of Cancel.
                    noButton.Click += new System.EventHandler(this.cancelButton_Click);
                    this.Controls.Add(noButton);

                    okButton = new Button();
                    okButton.Size = new System.Drawing.Size(75, 23);
                    okButton.Name = "Yes";
                    okButton.TabIndex = 2;
                    okButton.Text = "Yes";
                    okButton.UseVisualStyleBackColor = true;

                    buttonXPos = noButton.Location.X - okButton.Width - unitH;
                    buttonYPos = noButton.Location.Y;
                    okButton.Location = new Point(buttonXPos, buttonYPos);
                    // Yes likewise shares the OK handler and is told apart by its Name.
                    okButton.Click += new System.EventHandler(this.okButton_Click);
                    this.Controls.Add(okButton);

                    break;
                default:
                    this.ControlBox = true;
                    break;
            } // end of switch
        } // end of RenderButton

        private void cancelButton_Click(object sender, System.EventArgs e)
        {
            // The lowercased Name picks the result: a button named No yields No, and any other
            // yields Cancel. The DialogResult set here is what ShowDialog hands back to the
            // caller.
            if (((Button)sender).Name.ToLower() == "no") 
                this.DialogResult = DialogResult.No;
            else 
                this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void okButton_Click(object sender, System.EventArgs e)
        {
            // Same rule: Yes gives DialogResult.Yes, and every other name gives OK.
            if (((Button)sender).Name.ToLower() == "yes")
                this.DialogResult = DialogResult.Yes;
            else 
                this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void selectIcon(MessageBoxIcon iconEnum)
        {
            Icon icon = null;
            // MessageBoxIcon.Error and Hand share Stop's value, Asterisk shares Information's and
            // Exclamation shares Warning's, so those aliases land in the same cases. A value
            // matching no case leaves icon null.
            switch (iconEnum)
            {
                case MessageBoxIcon.Warning:
                    icon = SystemIcons.Warning;
                    break;

                case MessageBoxIcon.Stop:
                    icon = SystemIcons.Error;
                    break;

                case MessageBoxIcon.Information:
                    icon = SystemIcons.Information;
                    break;

                case MessageBoxIcon.None:
                    icon = null;
                    break;

                case MessageBoxIcon.Question:
                    icon = SystemIcons.Question;
                    break;
            }
            // Without an icon the picture box is hidden, while the message label keeps its
            // designer position.
            if (icon != null)
            {
                this.imgBox.Image = icon.ToBitmap();
            }
            else
            {
                imgBox.Visible = false;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container only on an explicit Dispose; the base call then
            // releases the form itself.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


    #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.MessageLbl = new System.Windows.Forms.Label();
            this.imgBox = new System.Windows.Forms.PictureBox();
            this.chkbx = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.imgBox)).BeginInit();
            this.SuspendLayout();
            // 
            // MessageLbl
            // 
            this.MessageLbl.AutoSize = true;
            this.MessageLbl.Location = new System.Drawing.Point(54, 18);
            this.MessageLbl.Name = "MessageLbl";
            this.MessageLbl.Size = new System.Drawing.Size(35, 13);
            this.MessageLbl.TabIndex = 0;
            this.MessageLbl.Text = "label1";
            // 
            // imgBox
            // 
            this.imgBox.Location = new System.Drawing.Point(12, 22);
            this.imgBox.Name = "imgBox";
            this.imgBox.Size = new System.Drawing.Size(40, 42);
            this.imgBox.TabIndex = 1;
            this.imgBox.TabStop = false;
            // 
            // chkbx
            // 
            this.chkbx.AutoSize = true;
            this.chkbx.Location = new System.Drawing.Point(57, 73);
            this.chkbx.Name = "chkbx";
            this.chkbx.Size = new System.Drawing.Size(80, 17);
            this.chkbx.TabIndex = 2;
            this.chkbx.Text = "checkBox1";
            this.chkbx.UseVisualStyleBackColor = true;
            // 
            // BelbeNixMessageBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(348, 140);
            this.Controls.Add(this.chkbx);
            this.Controls.Add(this.imgBox);
            this.Controls.Add(this.MessageLbl);
            this.Name = "BelbeNixMessageBox";
            this.ShowInTaskbar = false;
            this.Text = "BelbeNixMessageBox";
            ((System.ComponentModel.ISupportInitialize)(this.imgBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }


    #endregion
    }

}
