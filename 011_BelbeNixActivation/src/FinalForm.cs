/*
 * Sends a product key and machine identifier to the activation web service, shows the outcome, and
 * exposes whether activation failed and the returned ticket. A one-shot timer starts the call
 * about a second after construction, on a thread-pool thread. After the reply it enables Finish,
 * and also Retry on failure; Retry makes the caller reopen key entry.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;

namespace BelbeNix.Controls.Activation
{
	public partial class FinalForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Starts as true, so closing the dialog before a reply arrives counts as not activated.
		/// </summary>
		private bool _failed = true;
		private string _ticket = "";
		private string _productName = "";
		private string _productKey = "";
		private string _clientUniqueID = "";

		private System.Threading.Timer _t;

		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Button finishButton;
		private System.Windows.Forms.Button retryButton;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label label1;
		private System.ComponentModel.Container components = null;

		public FinalForm(string productName, string productKey, string clientUniqueID)
		{
			InitializeComponent();

			_productName = productName;
			_productKey = productKey;
			_clientUniqueID = clientUniqueID;

			// A due time of 1000 ms with period -1 fires DelayStart exactly once.
			_t = new System.Threading.Timer(new TimerCallback(DelayStart), null, 1000, -1);
			finishButton.Enabled = false;
		}

		public bool Failed
		{
			get { return _failed; }
		}

		public string Ticket
		{
			get { return _ticket; }
		}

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

		private void retryButton_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Retry;		
		}

		private void finishButton_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.OK;
		}

		private void DelayStart(object o)
		{
			try
			{
				BelbeNix.Activation.WebActivationSystem.Activation activate = new BelbeNix.Activation.WebActivationSystem.Activation();
				string r = activate.Activate(_productName, _productKey, _clientUniqueID);
				// The reply is split on ':', with the ticket before the colon and the status after
				// it. A reply with no colon makes res[1] throw, which the catch below handles.
				string[] res = r.Split(new char[]{':'});
				if(res[1] == "OK")
				{
					label1.Text = "Thank you for activating BrariBex. Advanced data options are now available.";
					_failed = false;
					_ticket = res[0];
				}
				else
				{
					string info = "Click 'Retry' to re-enter the product key or contact BrariBex support on +61 2 5550 0100 or support@vendor.example.";
					label1.Text = String.Format("{0} {1}", res[1], info);
					_failed = true;
				}

				// Fills the %ProductName% placeholder in whichever message was set above.
				label1.Text = label1.Text.Replace("%ProductName%", _productName);
				// Retry is enabled only on failure, and focus goes to the button the user most
				// likely needs.
				retryButton.Enabled = _failed;
				finishButton.Enabled = true;
				if(retryButton.Enabled)
					retryButton.Select();
				else
					finishButton.Select();
			}
			catch(Exception e)
			{
				// Any exception, including network failures and malformed replies, leaves _failed
				// true and enables both buttons.
				label1.Text = String.Format("BrariBex could not be activated because it might not be connected to the Internet. Please connect to the Internet first and try again. \r\nError: \"{0}\"", e.Message);
				retryButton.Enabled = true;
				finishButton.Enabled = true;
				retryButton.Select();

			}
		}
	}
}
