/*
 * Modal dialog that moves the chart control's selected pane before another pane, or to the end.
 * UpdateUI fills the list with the panes the selected pane may be placed next to, followed by a
 * closing "(move to end)" entry. On OK, the chosen entry becomes the reference pane of a
 * MovePaneCommand, which runs through the chart. The dialog reads the chart's pane list and
 * selection from the ChartControl passed to the constructor.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Runtime.Remoting;

using BelbeNix.Data;
using BelbeNix.Charts.Properties;
using BelbeNix.Controls;
using BelbeNix.Collections;
using BelbeNix.Charts;
using BelbeNix.Charts.Data;
using BelbeNix.Utils;
using BelbeNix.Collections.Commands;
namespace BelbeNix.Charts
{
	public class MovePaneDialog : System.Windows.Forms.Form
	{
		#region Private Properties
		private ChartControl _chartCtl;
		#endregion

		#region Controls
		private System.Windows.Forms.Button cmdOk;
		private System.Windows.Forms.Button cmdCancel;
		private System.Windows.Forms.ListBox listBox;
		private System.Windows.Forms.Label lblInstructions;
		private System.ComponentModel.Container components = null;
		#endregion

		#region Construction
		/// <summary>
		/// The control must be stored before UpdateUI runs, because UpdateUI reads its chart and
		/// selected pane.
		/// </summary>
		public MovePaneDialog(ChartControl chartCtl)
		{
			InitializeComponent();
			Icon = Preferences.AppIcon;
			_chartCtl = chartCtl;
			UpdateUI();
			BelbeNix.Controls.Themes.ApplyThemes(this);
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
		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.cmdOk = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.lblInstructions = new System.Windows.Forms.Label();
			this.listBox = new System.Windows.Forms.ListBox();
			this.SuspendLayout();
			// 
			// cmdOk
			// 
			this.cmdOk.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.cmdOk.Location = new System.Drawing.Point(208, 40);
			this.cmdOk.Name = "cmdOk";
			this.cmdOk.Size = new System.Drawing.Size(72, 24);
			this.cmdOk.TabIndex = 2;
			this.cmdOk.Text = "OK";
			this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
			// 
			// cmdCancel
			// 
			this.cmdCancel.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.Location = new System.Drawing.Point(208, 72);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(72, 24);
			this.cmdCancel.TabIndex = 3;
			this.cmdCancel.Text = "Cancel";
			this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
			// 
			// lblInstructions
			// 
			this.lblInstructions.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.lblInstructions.Location = new System.Drawing.Point(8, 8);
			this.lblInstructions.Name = "lblInstructions";
			this.lblInstructions.Size = new System.Drawing.Size(272, 32);
			this.lblInstructions.TabIndex = 0;
			this.lblInstructions.Text = "&Move \"#PANE\" pane before selected pane:";
			// 
			// listBox
			// 
			this.listBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.listBox.Location = new System.Drawing.Point(8, 40);
			this.listBox.Name = "listBox";
			this.listBox.Size = new System.Drawing.Size(192, 108);
			this.listBox.TabIndex = 1;
			// 
			// MovePaneDialog
			// 
			this.AcceptButton = this.cmdOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(290, 167);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.cmdCancel,
																		  this.cmdOk,
																		  this.listBox,
																		  this.lblInstructions});
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(298, 194);
			this.Name = "MovePaneDialog";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Move";
			this.ResumeLayout(false);
		}
		#endregion
		#endregion

		#region Public Methods
		/// <summary>
		/// With no selected pane the list is left empty, so OK does nothing.
		/// </summary>
		public void UpdateUI()
		{
			Pane selPane = _chartCtl.SelectedPane;
			if (selPane == null)
				return;

			// If pane no longer on chart, close
			if (PaneIndex(selPane) == -1)
				Close();
			
			// When the bottom pane is a time axis pane, time axis panes are left out of the list,
			// so no pane can be placed after it.
			bool canMoveAfterTimeAxis = !(_chartCtl.Chart.Panes[_chartCtl.Chart.Panes.Count - 1] is TimeAxisPane);

			listBox.Items.Clear();
			foreach (Pane pane in _chartCtl.Chart.Panes)
			{
				// The selected pane cannot be its own reference, and tab strip panes are never
				// offered.
				if (pane == selPane || (!canMoveAfterTimeAxis && pane is TimeAxisPane) || pane is TabStripPane)
					continue;
				
				bool stackable = true;
				// In stacked indicator mode, a stackable pane may only move among stackable panes
				// and a non-stackable one among non-stackable panes.
				if (_chartCtl.Chart.IndicatorDisplayMode == IndicatorViewMode.Stacked)
					stackable = pane.Stackable == selPane.Stackable;

				if (stackable) listBox.Items.Add(pane);
			}
			// This string entry is always last; cmdOk_Click treats the last index as "after the
			// last listed pane".
			listBox.Items.Add("(move to end)");
			listBox.SelectedIndex = 0;
			// The "#PANE" placeholder in the designer text is replaced by the selected pane's
			// name.
			lblInstructions.Text = lblInstructions.Text.Replace("#PANE", selPane.ToString());
		}
		#endregion

		#region Event Handlers
		private void cmdCancel_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void cmdOk_Click(object sender, EventArgs e)
		{
			// At least one real pane plus the closing entry are needed; with only "(move to end)"
			// there is nothing to move next to.
			if (listBox.Items.Count < 2)
				return;
			
			// Determine which pane to move
			int count = listBox.Items.Count;
			MovePaneCommand command = new MovePaneCommand();
			command.Chart = _chartCtl.Chart;
			command.TargetPane = _chartCtl.SelectedPane;

			// Example: items [A, B, "(move to end)"], count 3; picking index 2 gives RefPane B
			// with position After, and picking index 0 gives RefPane A with position Before.
			command.RefPane = listBox.SelectedIndex == count -1 ? (Pane)listBox.Items[count -2]: (Pane)listBox.SelectedItem;
			command.Position = listBox.SelectedIndex == count -1 ? MovePosition.After : MovePosition.Before;
			_chartCtl.Chart.Run(command);
			Close();
		}
		#endregion

		#region Support Methods
		private int PaneIndex(Pane pane)
		{
			return _chartCtl.Chart.Panes.IndexOf(pane);
		}

		//Calculate the index that the target pane must be moved to.
		//Returns -1 when no move is allowed.
		private int GetToIndex(int fromIndex)
		{
			int toIndex = -1;

			if (listBox.SelectedIndex != listBox.Items.Count - 1)
				toIndex = PaneIndex((Pane)listBox.SelectedItem);

			else
			{
				Pane selPane = _chartCtl.SelectedPane;

				if (selPane == _chartCtl.Chart.TimePane)
				{
					// time axis pane must move to the base index
					toIndex = _chartCtl.Chart.Panes.Count;
				}
				else if (_chartCtl.Chart.IndicatorDisplayMode == IndicatorViewMode.Stacked && !selPane.Stackable)
				{
					// primary graph pane, move to before the last tile pane index
					toIndex = _chartCtl.Chart.Panes.LastTilePaneIndex();
				}
				else
				{
					// must be a tile pane, move to before the bottom index
					toIndex = _chartCtl.Chart.Panes.BottomIndexForInsert();
				}
			}

			// if target pane is above the selected pane then have to 
			// take into acconut that the target pane will be removed, 
			// thus affecting the location of the selected pane
			if (fromIndex < toIndex)
				toIndex--;

			return toIndex;
		}

		#endregion
	}
}
