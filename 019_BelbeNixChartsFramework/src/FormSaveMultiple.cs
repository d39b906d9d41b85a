using System;
using System.Drawing;
using System.Windows.Forms;

namespace BelbeNix.ChartsFramework
{
	/// <summary>
	/// The answer for several unsaved windows, as the closing code reads it: Yes asks for each
	/// window, No saves them all without asking, None closes them unsaved, Cancel stops closing.
	/// </summary>
	public enum SaveResult
	{
		Yes,
		No,
		None,
		Cancel
	}

	/// <summary>
	/// Asks once what to do with several unsaved windows.
	/// </summary>
	public sealed class FormSaveMultiple
	{
		private FormSaveMultiple() { }

		public static SaveResult ShowDialog(string caption)
		{
			using (Form form = new Form())
			{
				form.Text = caption;
				form.FormBorderStyle = FormBorderStyle.FixedDialog;
				form.StartPosition = FormStartPosition.CenterParent;
				form.MaximizeBox = form.MinimizeBox = form.ShowInTaskbar = false;
				form.ClientSize = new Size(420, 90);

				Label label = new Label();
				label.Text = "Several windows have unsaved changes.";
				label.SetBounds(12, 12, 396, 30);
				form.Controls.Add(label);

				string[] texts = { "&Ask for each", "&Save all", "&Don't save", "Cancel" };
				SaveResult[] answers = { SaveResult.Yes, SaveResult.No, SaveResult.None, SaveResult.Cancel };
				SaveResult answer = SaveResult.Cancel;
				for (int i = 0; i < texts.Length; i++)
				{
					Button button = new Button();
					button.Text = texts[i];
					button.SetBounds(12 + i * 100, 54, 95, 23);
					SaveResult buttonAnswer = answers[i];
					button.Click += delegate { answer = buttonAnswer; form.Close(); };
					form.Controls.Add(button);
				}
				form.ShowDialog();
				return answer;
			}
		}
	}
}
