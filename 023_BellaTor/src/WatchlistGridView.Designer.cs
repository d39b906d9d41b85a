namespace BellaTor
{
    partial class WatchlistGridView
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WatchlistGridView));
            this.watchlistGrid = new System.Windows.Forms.DataGridView();
            this.mnu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.CurrentViewItem = new System.Windows.Forms.ToolStripMenuItem();
            this.CurrentSchemeItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ApplyAsDefaultView = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.freezeColumnItem = new System.Windows.Forms.ToolStripMenuItem();
            this.flashOnChangesItem = new System.Windows.Forms.ToolStripMenuItem();
            this.DeleteSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.DeleteItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.NewsDiaryItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ExportItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.floatWindowItem = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.watchlistGrid)).BeginInit();
            this.mnu.SuspendLayout();
            this.SuspendLayout();
            // 
            // watchlistGrid
            // 
            this.watchlistGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.watchlistGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.watchlistGrid.Location = new System.Drawing.Point(0, 0);
            this.watchlistGrid.Name = "watchlistGrid";
            this.watchlistGrid.Size = new System.Drawing.Size(284, 261);
            this.watchlistGrid.TabIndex = 0;
            // 
            // mnu
            // 
            this.mnu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.CurrentViewItem,
            this.CurrentSchemeItem,
            this.ApplyAsDefaultView,
            this.toolStripSeparator1,
            this.freezeColumnItem,
            this.flashOnChangesItem,
            this.DeleteSeparator,
            this.DeleteItem,
            this.toolStripSeparator3,
            this.floatWindowItem,
            this.toolStripSeparator2,
            this.NewsDiaryItem,
            this.ExportItem});
            this.mnu.Name = "mnu";
            this.mnu.Size = new System.Drawing.Size(187, 248);
            // 
            // CurrentViewItem
            // 
            this.CurrentViewItem.Name = "CurrentViewItem";
            this.CurrentViewItem.Size = new System.Drawing.Size(186, 22);
            this.CurrentViewItem.Text = "Current View";
            // 
            // CurrentSchemeItem
            // 
            this.CurrentSchemeItem.Name = "CurrentSchemeItem";
            this.CurrentSchemeItem.Size = new System.Drawing.Size(186, 22);
            this.CurrentSchemeItem.Text = "Current Scheme";
            // 
            // ApplyAsDefaultView
            // 
            this.ApplyAsDefaultView.Name = "ApplyAsDefaultView";
            this.ApplyAsDefaultView.Size = new System.Drawing.Size(186, 22);
            this.ApplyAsDefaultView.Text = "Apply as default view";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(183, 6);
            // 
            // freezeColumnItem
            // 
            this.freezeColumnItem.CheckOnClick = true;
            this.freezeColumnItem.Name = "freezeColumnItem";
            this.freezeColumnItem.Size = new System.Drawing.Size(186, 22);
            this.freezeColumnItem.Text = "Freeze Column";
            // 
            // flashOnChangesItem
            // 
            this.flashOnChangesItem.CheckOnClick = true;
            this.flashOnChangesItem.Name = "flashOnChangesItem";
            this.flashOnChangesItem.Size = new System.Drawing.Size(186, 22);
            this.flashOnChangesItem.Text = "Flash on Changes";
            // 
            // DeleteSeparator
            // 
            this.DeleteSeparator.Name = "DeleteSeparator";
            this.DeleteSeparator.Size = new System.Drawing.Size(183, 6);
            // 
            // DeleteItem
            // 
            this.DeleteItem.Name = "DeleteItem";
            this.DeleteItem.Size = new System.Drawing.Size(186, 22);
            this.DeleteItem.Text = "Delete";
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(183, 6);
            // 
            // NewsDiaryItem
            // 
            this.NewsDiaryItem.Name = "NewsDiaryItem";
            this.NewsDiaryItem.Size = new System.Drawing.Size(186, 22);
            this.NewsDiaryItem.Text = "View NewsWatch";
            // 
            // ExportItem
            // 
            this.ExportItem.Name = "ExportItem";
            this.ExportItem.Size = new System.Drawing.Size(186, 22);
            this.ExportItem.Text = "Export...";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(183, 6);
            // 
            // floatWindowItem
            // 
            this.floatWindowItem.Name = "floatWindowItem";
            this.floatWindowItem.Size = new System.Drawing.Size(186, 22);
            this.floatWindowItem.Text = "Float Window";
            // 
            // WatchlistGridView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.Controls.Add(this.watchlistGrid);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "WatchlistGridView";
            this.Text = "WatchlistGridView";
            ((System.ComponentModel.ISupportInitialize)(this.watchlistGrid)).EndInit();
            this.mnu.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.DataGridView watchlistGrid;
        private System.Windows.Forms.ContextMenuStrip mnu;
        private System.Windows.Forms.ToolStripMenuItem CurrentViewItem;
        private System.Windows.Forms.ToolStripMenuItem CurrentSchemeItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem freezeColumnItem;
        private System.Windows.Forms.ToolStripMenuItem flashOnChangesItem;
        private System.Windows.Forms.ToolStripSeparator DeleteSeparator;
        private System.Windows.Forms.ToolStripMenuItem DeleteItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem ExportItem;
        private System.Windows.Forms.ToolStripMenuItem NewsDiaryItem;
        private System.Windows.Forms.ToolStripMenuItem ApplyAsDefaultView;
        private System.Windows.Forms.ToolStripMenuItem floatWindowItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
    }
}
