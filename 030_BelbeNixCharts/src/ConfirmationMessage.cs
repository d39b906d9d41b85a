/*
 * Modal confirm/cancel dialog whose "don't ask again" choice is remembered per key in a small text
 * file under the application's temp folder. A caller sets the title and message, calls
 * setCookieFile (which loads the stored choices) and setCookieKey, then calls
 * OpenWithCheckingCookie and reads Confirm. If the stored value for the key is "False", the dialog
 * is skipped and Confirm becomes true at once. Ticking or clearing the checkbox rewrites the file
 * immediately, before OK or Cancel is pressed.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

namespace BelbeNix.Charts
{
	public class ConfirmationMessage : System.Windows.Forms.Form
	{
		#region members

        /// <summary>
        /// Set true only by OK or by a skipped dialog; Cancel or closing the window leaves it
        /// false.
        /// </summary>
        public bool Confirm = false;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.CheckBox chbxDoNotShow;
		private string mainPath = AppDomain.CurrentDomain.BaseDirectory + "\\temp\\";
		private string cookieFile = "";
		private string cookieKey = "";
        private System.Windows.Forms.Label lblMessage;
		private Dictionary<string, string> dict = new Dictionary<string, string>();

		#endregion

		#region Functions

		public ConfirmationMessage()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Moves OK into Cancel's place on the right and hides Cancel, leaving a single
		/// acknowledgement button.
		/// </summary>
		public void removeCancelBtn() 
		{
			btnOK.Location = btnCancel.Location;
			btnCancel.Visible = false;
		}

		public void setTitle(string txt) 
		{
			this.Text = txt;
		}

		public void setDontAskMessage(string txt) 
		{
			chbxDoNotShow.Text = txt;
		}

		public void OpenWithCheckingCookie() 
		{
			if ( this.doesOpenDialog ) 
			{
				// The checkbox appears only when a key has been set, since its choice is stored
				// under that key.
				chbxDoNotShow.Visible = cookieKey.Length > 0;
				ShowDialog();
			}
			else 
			{
				Confirm = true;
			}
		}

		private bool doesOpenDialog 
		{
			get 
			{
				// The dialog shows when the file is missing or when the key's stored value is
				// anything but "False"; for example, a file holding "exit,False" with key "exit"
				// skips the dialog.
				return !System.IO.File.Exists( mainPath + cookieFile )
					|| cookieKey.Length < 0 
						|| getOpenDialogOrNotFromCookie() ;
			}
		}

		public void setMessage(string txt) 
		{
			lblMessage.Text = txt;
			// The label autosizes, so its Width already reflects the new text; the form is widened
			// to keep the same left margin on both sides, so X 27 with a 400-wide label gives 454.
			if ( lblMessage.Width > this.Width ) 
			{
				this.Width = lblMessage.Location.X * 2 + lblMessage.Width;
			}
			// Stacking trace: label at Y 19 with height 16 puts the buttons at Y 45; OK height 23
			// puts the checkbox at Y 68; checkbox height 17 makes the form 85 + 50 = 135 high.
			int y = lblMessage.Location.Y + lblMessage.Height;

			int diff = 10;
			btnOK.Location = new System.Drawing.Point(btnOK.Location.X, y + diff);
			btnCancel.Location = new System.Drawing.Point(btnCancel.Location.X, y + diff);

			y = btnOK.Location.Y + btnOK.Height;

			chbxDoNotShow.Location = new System.Drawing.Point(chbxDoNotShow.Location.X, y);

			y = chbxDoNotShow.Location.Y + chbxDoNotShow.Height;
			diff = 50;

			this.Height = y + diff;
		}

		public void setCookieFile(string path) 
		{
			this.cookieFile = path;
			// Must run before OpenWithCheckingCookie, because the show-or-skip decision reads the
			// dictionary loaded here.
			loadDict();
		}

		public void setCookieKey(string value)
		{
			this.cookieKey = value;
		}

		#endregion

		#region Button Functions

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			Confirm = true;
			this.Close();
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void chbxDoNotShow_CheckedChanged(object sender, System.EventArgs e)
		{
			saveState();
		}

		#endregion

		#region Data Functions

		private void saveState() 
		{
			string path = mainPath + cookieFile;
			if ( !System.IO.Directory.Exists( mainPath ) ) 
			{
				System.IO.Directory.CreateDirectory( mainPath );
			}

			string val = "";
			
			if ( dict.ContainsKey( cookieKey ) )
			{
				// The stored value is the inverse of the checkbox: ticked stores "False", meaning
				// do not show again.
				dict[cookieKey] = (!chbxDoNotShow.Checked).ToString();
			}
			else 
			{
				dict.Add( cookieKey, (!chbxDoNotShow.Checked).ToString() );
			}

			string x = "";
			// Writes every key in the dictionary, not just this one, so choices for other keys in
			// the same file survive; the format is "key,value" joined by "|", for example
			// "a,True|b,False".
			foreach ( string key in dict.Keys ) 
			{
				val += x + key + "," + dict[key];

				if ( x.Length == 0 ) 
				{
					x = "|";
				}
			}
			using ( System.IO.StreamWriter w = new System.IO.StreamWriter( mainPath + cookieFile ) ) 
			{
				w.Write( val );
			}
		}

		private void loadDict() 
		{
			string path = mainPath + cookieFile;
			if ( System.IO.File.Exists( path ) ) 
			{
				string[] items = System.IO.File.ReadAllText( path ).Split('|');
				foreach ( string item in items ) 
				{
					// Items that do not split into exactly two parts, such as the single empty
					// item from an empty file, are skipped.
					string[] kv = item.Split(',');
					if ( kv.Length == 2 ) 
					{
						dict.Add(kv[0], kv[1]);
					}
				}
			}
		}

		private bool getOpenDialogOrNotFromCookie() 
		{
			// A key absent from the file counts as "show the dialog".
			if ( dict.ContainsKey( cookieKey ) && dict[cookieKey] == "False" ) 
			{
				return false;
			}
			return true;
		}

		#endregion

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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.chbxDoNotShow = new System.Windows.Forms.CheckBox();
            this.lblMessage = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(169, 107);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(259, 107);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // chbxDoNotShow
            // 
            this.chbxDoNotShow.AutoSize = true;
            this.chbxDoNotShow.Location = new System.Drawing.Point(27, 129);
            this.chbxDoNotShow.Name = "chbxDoNotShow";
            this.chbxDoNotShow.Size = new System.Drawing.Size(136, 17);
            this.chbxDoNotShow.TabIndex = 2;
            this.chbxDoNotShow.Text = "Don\'t ask me this again";
            this.chbxDoNotShow.UseVisualStyleBackColor = true;
            this.chbxDoNotShow.CheckedChanged += new System.EventHandler(this.chbxDoNotShow_CheckedChanged);
            // 
            // lblMessage
            // 
            this.lblMessage.AutoSize = true;
            this.lblMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMessage.Location = new System.Drawing.Point(27, 19);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(29, 16);
            this.lblMessage.TabIndex = 3;
            this.lblMessage.Text = "test";
            this.lblMessage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ConfirmationMessage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(346, 149);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.chbxDoNotShow);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfirmationMessage";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "ConfirmationMessage";
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
