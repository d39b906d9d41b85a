using System;
using System.ComponentModel;
using System.Drawing;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;

namespace InstdApp
{
	/// <summary>
	/// MainForm が表示されると、MD5ハッシュ関数を使って日付(YYYYMMDD形式)を計算し、
	/// レジストリ(HKLM/SOFTWARE/ELROMEX/BCINSTD)が存在するかどうかを確認します。
	/// 存在しない場合はレジストリキーを作成し、日付ハッシュ文字列を格納します。
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button displayBT;
		private System.ComponentModel.Container components = null;
		private string _regValue;
		private System.Threading.Timer _t;

		/// <summary>
		/// フォーム初期化
		/// </summary>
		/// <param name="regValue"></param>
		public MainForm(string regValue)
		{
			InitializeComponent();

			_regValue = regValue;
		}

		/// <summary>
		/// フォーム読み込み後にタイマから呼ばれる処理
		/// </summary>
		/// <param name="o"></param>
		void DelayStart(object o)
		{
			// The finally closes the form even if reporting the error throws.
			try
			{
				RegistryKey regKey;

				try
				{
					// レジストリキー作成
					regKey = Registry.LocalMachine.CreateSubKey("SOFTWARE\\ELROMEX");
					object value = regKey.GetValue(_regValue);
					// Only a missing value is written, so the first run's date hash is kept and
					// later runs leave it unchanged.
					if (value == null)
					{
						// The local date, e.g. "20240131", is hashed rather than stored as plain
						// text.
						string valueHash = RunHash(System.DateTime.Today.ToString("yyyyMMdd"));
						regKey.SetValue(_regValue, valueHash);
					}
				} 
				catch (Exception ex)
				{
					string errMessage = string.Format("Failed to initialize registry.({0})", ex.Message + ex.StackTrace);
					MessageBox.Show(errMessage, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}

			}
			finally
			{
				// フォームを閉じる
				this.BeginInvoke(new MethodInvoker(this.Close));
			}
		}

		#region Hashing

		/// <summary>
		/// MD5ハッシュ値UpperCaseハッシュを計算
		/// </summary>
		/// <param name="input">データ文字列</param>
		/// <returns>MD5ハッシュ値UpperCaseハッシュ</returns>
		private static string RunHash(string input)
		{
			// byte[]に変換
			byte[] data = System.Text.Encoding.UTF8.GetBytes(input);

			// MD5ハッシュ値を計算
			HashAlgorithm algorithm = new MD5CryptoServiceProvider();
			byte[] sum = algorithm.ComputeHash(data);

			// byte[]を文字列に変換する
			StringBuilder builder = new StringBuilder();
			foreach (byte b in sum)
			{
				// "X2" gives two uppercase hex digits per byte, so the 16-byte MD5 becomes a
				// 32-character string.
				builder.Append(b.ToString("X2"));
			}
			return builder.ToString();
		}

		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing && (components != null) )
			{
				components.Dispose();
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
			this.displayBT = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// displayBT
			// 
			this.displayBT.Name = "displayBT";
			this.displayBT.Size = new System.Drawing.Size(280, 72);
			this.displayBT.TabIndex = 0;
			this.displayBT.Text = "Checking system registry...";
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(280, 72);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.displayBT});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "MainForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.TopMost = true;
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The main entry point for the application
		/// </summary>
		[STAThread]
		static void Main()
		{
			// "BCINSTD" becomes the value name inside SOFTWARE\ELROMEX.
			Application.Run(new MainForm("BCINSTD"));
		}

		private void MainForm_Load(object sender, System.EventArgs e)
		{
			// Fires once after 100 ms (an infinite period means no repeat); the field keeps the
			// timer referenced until then.
			_t = new System.Threading.Timer(DelayStart, 
				null, 100, System.Threading.Timeout.Infinite);
		}
	}
}
