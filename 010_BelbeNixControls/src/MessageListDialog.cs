using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace BelbeNix.Controls.MessageList
{
	/// <summary>
	/// One entry of a MessageListDialog: what it is about, the message, and the icon shown by it.
	/// </summary>
	public class Message
	{
		public string Name;
		public string Text;
		/// <summary>
		/// Information is the default, and AddItems also shows a null icon as Information.
		/// </summary>
		public Icon Icon = SystemIcons.Information;

		public Message(string name, string text)
		{
			Name = name;
			Text = text;
		}

		public override string ToString()
		{
			return Name;
		}
	}
}

namespace BelbeNix.Controls
{
	/// <summary>
	/// Lists messages, such as the scripts that failed to load, each with its icon; the text of
	/// the selected one is shown below the list.
	/// </summary>
	public class MessageListDialog : Form
	{
		private Label lblTitle;
		private ListView lstMessages;
		private TextBox txtMessage;
		private Button cmdClose;
		private ImageList images;

		public MessageListDialog()
		{
			InitializeComponent();
			Themes.ApplyThemes(this);
		}

		public string Title
		{
			get { return lblTitle.Text; }
			set { lblTitle.Text = value; }
		}

		public void AddItems(ICollection messages)
		{
			// Every item must be a Message; any other object makes the cast in the loop throw.
			foreach (MessageList.Message message in messages)
			{
				images.Images.Add(message.Icon == null ? SystemIcons.Information : message.Icon);
				// The index is that of the image just added, so each item keeps its own icon;
				// images are never removed, so every call adds more.
				ListViewItem item = new ListViewItem(message.Name, images.Images.Count - 1);
				item.Tag = message;
				lstMessages.Items.Add(item);
			}
			if (lstMessages.Items.Count > 0)
				lstMessages.Items[0].Selected = true;
		}

		private void InitializeComponent()
		{
			this.lblTitle = new Label();
			this.lstMessages = new ListView();
			this.txtMessage = new TextBox();
			this.cmdClose = new Button();
			this.images = new ImageList();
			this.SuspendLayout();
			// 
			// lblTitle
			// 
			this.lblTitle.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.lblTitle.Location = new Point(8, 8);
			this.lblTitle.Size = new Size(384, 16);
			// 
			// lstMessages
			// 
			this.lstMessages.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.lstMessages.HideSelection = false;
			this.lstMessages.Location = new Point(8, 28);
			this.lstMessages.MultiSelect = false;
			this.lstMessages.Size = new Size(384, 140);
			this.lstMessages.SmallImageList = this.images;
			this.lstMessages.View = View.List;
			this.lstMessages.SelectedIndexChanged += new EventHandler(this.lstMessages_SelectedIndexChanged);
			// 
			// txtMessage
			// 
			this.txtMessage.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.txtMessage.Location = new Point(8, 176);
			this.txtMessage.Multiline = true;
			this.txtMessage.ReadOnly = true;
			this.txtMessage.ScrollBars = ScrollBars.Vertical;
			this.txtMessage.Size = new Size(384, 72);
			// 
			// cmdClose
			// 
			this.cmdClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.cmdClose.DialogResult = DialogResult.OK;
			this.cmdClose.Location = new Point(317, 256);
			this.cmdClose.Size = new Size(75, 23);
			this.cmdClose.Text = "Close";
			// 
			// MessageListDialog
			// 
			this.AcceptButton = this.cmdClose;
			this.CancelButton = this.cmdClose;
			this.ClientSize = new Size(400, 288);
			this.Controls.Add(this.lblTitle);
			this.Controls.Add(this.lstMessages);
			this.Controls.Add(this.txtMessage);
			this.Controls.Add(this.cmdClose);
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void lstMessages_SelectedIndexChanged(object sender, EventArgs e)
		{
			// When the selection is cleared the previous text stays shown.
			if (lstMessages.SelectedItems.Count > 0)
				txtMessage.Text = ((MessageList.Message) lstMessages.SelectedItems[0].Tag).Text;
		}
	}
}
