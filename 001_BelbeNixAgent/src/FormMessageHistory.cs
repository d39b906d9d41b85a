/*
 * Shows the agent's message history. The constructor copies the stored entries once, AddMessage
 * appends new ones as they arrive, and Clear empties both the agent's history and the list.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace BelbeNix.Agent
{
	/// <summary>
	/// Lists the server messages kept in the agent's message history, newest added at the end.
	/// </summary>
	public class FormMessageHistory : System.Windows.Forms.Form
	{
		private DataAgent _agent;
		private System.Windows.Forms.ListBox lstMessages;
		private System.Windows.Forms.Button cmdClear;
		private System.Windows.Forms.Button cmdClose;

		public FormMessageHistory(DataAgent agent)
		{
			InitializeComponent();
			_agent = agent;
			foreach (DictionaryEntry e in _agent.HistoricalMessageList)
			{
				// Each entry's key is formatted with G, the general date and long time, and its
				// value follows after two spaces.
				lstMessages.Items.Add(String.Format("{0:G}  {1}", e.Key, e.Value));
			}
		}

		private void InitializeComponent()
		{
			this.lstMessages = new System.Windows.Forms.ListBox();
			this.cmdClear = new System.Windows.Forms.Button();
			this.cmdClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.lstMessages.Location = new System.Drawing.Point(12, 12);
			this.lstMessages.Size = new System.Drawing.Size(460, 238);
			this.lstMessages.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.cmdClear.Location = new System.Drawing.Point(316, 260);
			this.cmdClear.Size = new System.Drawing.Size(75, 23);
			this.cmdClear.Text = "Clear";
			this.cmdClear.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.cmdClear.Click += new System.EventHandler(this.cmdClear_Click);
			this.cmdClose.Location = new System.Drawing.Point(397, 260);
			this.cmdClose.Size = new System.Drawing.Size(75, 23);
			this.cmdClose.Text = "Close";
			this.cmdClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.cmdClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelButton = this.cmdClose;
			this.ClientSize = new System.Drawing.Size(484, 295);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.lstMessages, this.cmdClear, this.cmdClose});
			this.Name = "FormMessageHistory";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Message History";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Called from the agent's dispatcher thread when a message arrives while the form is open.
		/// </summary>
		public void AddMessage(string message)
		{
			// When called from another thread, BeginInvoke queues the call on the form's UI thread
			// and returns at once without waiting for the line to be added.
			if (InvokeRequired)
			{
				BeginInvoke(new Action<string>(AddMessage), message);
				return;
			}
			lstMessages.Items.Add(String.Format("{0:G}  {1}", DateTime.Now, message));
		}

		private void cmdClear_Click(object sender, EventArgs e)
		{
			// The agent's history is cleared first, so the next time this form opens it starts
			// empty too.
			_agent.ClearMessageHistory();
			lstMessages.Items.Clear();
		}
	}
}
