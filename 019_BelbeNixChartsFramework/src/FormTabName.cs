using System;
using System.Drawing;
using System.Windows.Forms;

using BelbeNix.BullCharts.Common;

namespace BelbeNix.ChartsFramework
{
	/// <summary>
	/// Renames the tab of a window; the text may hold the window's formatters (such as $symbol),
	/// which are listed under the box.
	/// </summary>
	public class FormTabName : Form
	{
		private IFormChild _tabForm;
		private TextBox txtName;
		private Label lblFormatters;

		public FormTabName()
		{
			DialogHelper.SetUp(this, "Rename Tab", 320, 170);

			txtName = new TextBox();
			txtName.SetBounds(12, 12, 296, 20);
			lblFormatters = new Label();
			lblFormatters.SetBounds(12, 40, 296, 90);
			Controls.AddRange(new Control[] { txtName, lblFormatters });
			DialogHelper.AddOkCancel(this, new EventHandler(btnOK_Click), true);
		}

		/// <summary>
		/// The window whose tab is renamed.
		/// </summary>
		public IFormChild TabForm
		{
			get { return _tabForm; }
			set
			{
				_tabForm = value;
				txtName.Text = value.TabName;
				lblFormatters.Text = value.TabNameFormatters;
			}
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			_tabForm.TabName = txtName.Text;
			DialogResult = DialogResult.OK;
		}
	}
}
