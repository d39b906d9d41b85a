/*
 * A modal login dialog. The OK button carries DialogResult.OK and is the form's AcceptButton, so
 * pressing it or Enter closes the dialog after okBt_Click copies the trimmed user ID, the password
 * and the checkbox state into fields. Callers read the three properties after ShowDialog. Until OK
 * is clicked, the strings are null and the flag is false.
 */
using System;
using System.Windows.Forms;

namespace BelbeNix.Data.Downloader
{
    public partial class MiniLoginForm : Form
    {
        private string userId;
        private string password;
        private bool savePasswordBetweenSession;

        public MiniLoginForm()
        {
            InitializeComponent();
        }

        private void okBt_Click(object sender, EventArgs e)
        {
            userId = uidTb.Text.Trim();
            password = pwdTb.Text.Trim();
            savePasswordBetweenSession = savePwdBtwSessionsCkb.Checked;
        }

        public string UserId
        {
            get { return userId; }
        }

        public string Password
        {
            get { return password; }
        }

        public bool SavePasswordBetweenSessionEnabled
        {
            get { return savePasswordBetweenSession; }
        }

        private void MiniLoginForm_Load(object sender, EventArgs e)
        {
            uidTb.Focus();
        }
    }
}
