/*
 * Shows a collapsible heads-up panel over a chart pane, with a "primary" item for the price plot,
 * a "volume" item and one ChartHUD_Item for each other plot on the price pane, stacked top-down in
 * contentPanel above a caret button. The caret's ImageKey doubles as the open/closed state.
 * showOrHideHUD compares it with ShowHUD, builds items through generateHudItems when opening and
 * clears contentPanel when closing. The owner pushes cursor positions through updateHUD and drops
 * items with RemoveHudItemsWithPane or RemoveHudItemsWithPlot as panes and plots go away. Key
 * events reaching the control or its button are handed on to the pane's ChartControl.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System;
using BelbeNix.Charts.Widgets;
using DevComponents.DotNetBar;

namespace BelbeNix.Charts
{
    public class ChartHUDControl : UserControl
    {
        public string Symbol = "";
        public PeriodObj Period;
        public DateTime Date = DateTime.MinValue;

        /// <summary>
        /// Assigning this acts at once through showOrHideHUD. The caret check there makes a
        /// repeated assignment of the same value do nothing.
        /// </summary>
        public bool ShowHUD
        {
            get
            {
                return _showHUD;
            }
            set
            {
                _showHUD = value;
                showOrHideHUD();
            }
        }

        public string UpColor = "green";
        public string DownColor = "red";

        /// <summary>
        /// int.MinValue means no cursor position. updateHUD and clearHUD reset it to that value.
        /// </summary>
        public int CursorPosX = int.MinValue;

        /// <summary>
        /// Each item gets this value only when it is created, so changing it later does not affect
        /// items that already exist.
        /// </summary>
        public int FontSize = 14;

        private ChartPane chartPane;
        private bool _showHUD = false;

        private System.ComponentModel.IContainer components;
        private ImageList imageList;
        private FlowLayoutPanel mainPanel;
        private FlowLayoutPanel contentPanel;
        private Button showHideBtn;

        /// <summary>
        /// Looking up "primary" in contentPanel.Controls matches a child by its Name. The result is
        /// true only when that item exists with empty Text, as clearHUD leaves it. With the HUD
        /// collapsed there is no primary item, so the result is false.
        /// </summary>
        public bool noData
        {
            get {
                ChartHUD_Item item = (ChartHUD_Item)contentPanel.Controls["primary"];
                if (item != null && item.Text.Length == 0) return true;
                return false;
            }
        }

        private Dictionary<string, ButtonX> buttonDict = new Dictionary<string, ButtonX>();

        /// <summary>
        /// InitializeComponent must run before init and showOrHideHUD because both touch
        /// showHideBtn. The designer starts the caret at CaretDown and _showHUD is false, so the
        /// first showOrHideHUD matches neither branch and builds nothing. Clearing ActiveControl
        /// keeps the button from holding focus.
        /// </summary>
        public ChartHUDControl(ChartPane pane)
        {
            chartPane = pane;
            InitializeComponent();
            init();
            this.showOrHideHUD();
            this.ActiveControl = null;
        }

        /// <summary>
        /// Only two transitions act. An open caret (CaretUp) with ShowHUD false empties the panel.
        /// A closed caret (CaretDown) with ShowHUD true flips to CaretUp and builds items. Any
        /// other pairing is already consistent and is left alone.
        /// </summary>
        private void showOrHideHUD()
        {
            if (showHideBtn.ImageKey == "CaretUp" && !ShowHUD)
            {
                removeContents();
            }
            else if (showHideBtn.ImageKey == "CaretDown" && ShowHUD)
            {
                showHideBtn.ImageKey = "CaretUp";
                generateHudItems();
            }
        }

        private void removeContents()
        {
            showHideBtn.ImageKey = "CaretDown";
            contentPanel.Controls.Clear();
        }

        /// <summary>
        /// Matches by plot reference and returns null when no item is bound to that plot.
        /// </summary>
        private ChartHUD_Item getItemByPlot(Widgets.Plot plot)
        {
            foreach (Control c in contentPanel.Controls)
            {
                if (c is ChartHUD_Item)
                {
                    ChartHUD_Item i = (ChartHUD_Item)c;
                    if (i.plot == plot)
                    {
                        return i;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A plot whose ShortName is "volume" in any letter case is given the volume item type;
        /// others get an empty type. The item is added to the panel before UpdateValue, and the
        /// (MinValue, MinValue) point asks for an initial no-cursor display.
        /// </summary>
        private void generateHudItemForPlot(Pane pane, Widgets.Plot plot)
        {
            if (getItemByPlot(plot) == null)
            {
                string itemType = "";
                if (plot.ShortName.ToLower() == "volume") itemType = "volume";
                ChartHUD_Item item = new ChartHUD_Item(pane, plot, itemType, FontSize);
                item.ToHUD_ParentEvent += messageReceiveFromItem;
                contentPanel.Controls.Add(item);
                item.UpdateValue(new Point(int.MinValue, int.MinValue));
            }
        }

        /// <summary>
        /// The volume pane must be a ChartPane with at least one plot, since its first plot is
        /// bound to the item.
        /// </summary>
        private void generateHudItemVolume(Pane pane)
        {
            if(contentPanel.Controls["volume"] != null)
            {
                return;
            }

            ChartHUD_Item item = new ChartHUD_Item(pane, ((ChartPane)pane).Widgets.Plots[0], "volume", FontSize);
            item.ToHUD_ParentEvent += messageReceiveFromItem;
            contentPanel.Controls.Add(item);
            item.UpdateValue(new Point(int.MinValue, int.MinValue));
        }

        /// <summary>
        /// Returns the first PricePlot on the pane, or null if it has none.
        /// </summary>
        private Widgets.Plot getPricePlot(ChartPane pane)
        {
            foreach (Widgets.Plot p in pane.Widgets.Plots)
            {
                if (p is PricePlot)
                {
                    return p;
                }
            }
            return null;
        }

        /// <summary>
        /// The primary item is always bound to this control's own chartPane, not to whichever pane
        /// is being scanned.
        /// </summary>
        private void generateHudItemPrimary()
        {
            if (contentPanel.Controls["primary"] != null)
            {
                return;
            }
            Widgets.Plot plot = getPricePlot(chartPane);
            ChartHUD_Item item = new ChartHUD_Item(chartPane, plot, "primary", FontSize);
            item.ToHUD_ParentEvent += messageReceiveFromItem;
            contentPanel.Controls.Add(item);
            item.UpdateValue(new Point(int.MinValue, int.MinValue));
        }

        /// <summary>
        /// Only the "clearSelection" action is handled; other actions are ignored.
        /// </summary>
        private void messageReceiveFromItem(object sender, ToHUD_ParentEventArgs e)
        {
            if (e.action == "clearSelection")
            {
                clearSelection(e.senderName);
            }
        }

        /// <summary>
        /// Closes the selection on every item except the one named by the sender, so at most the
        /// sender keeps an open selection.
        /// </summary>
        private void clearSelection(string senderName)
        {
            foreach (Control c in contentPanel.Controls)
            {
                if (c is ChartHUD_Item)
                {
                    ChartHUD_Item i = (ChartHUD_Item)c;
                    if (i.Name != senderName)
                    {
                        i.closeSelection();
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing while the HUD is hidden; generateHudItems creates the item the next time
        /// the HUD is opened.
        /// </summary>
        public void createHUDItemIfNotExist(Pane pane, Widgets.Plot plot)
        {
            if (ShowHUD)
            {
                if (getItemByPlot(plot) == null)
                {
                    this.generateHudItemForPlot(pane, plot);
                }
            }
        }

        /// <summary>
        /// Walks a copied array so that removing and disposing items does not change the collection
        /// being enumerated.
        /// </summary>
        public void RemoveHudItemsWithPane(Pane pane)
        {
            Control[] controls = new Control[contentPanel.Controls.Count];
            contentPanel.Controls.CopyTo(controls, 0);
            foreach (Control c in controls)
            {
                if (c is ChartHUD_Item)
                {
                    ChartHUD_Item i = (ChartHUD_Item)c;
                    if (i.pane == pane)
                    {
                        contentPanel.Controls.Remove(i);
                        i.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Only Plot widgets have HUD items, so any other widget is ignored.
        /// </summary>
        public void RemoveHudItemsWithWidget(Widget widget)
        {
            if(widget is Plot)
            {
                RemoveHudItemsWithPlot((Plot)widget);
            }
        }

        public void RemoveHudItemsWithPlot(Plot plot)
        {
            foreach (Control c in contentPanel.Controls)
            {
                if (c is ChartHUD_Item)
                {
                    ChartHUD_Item i = (ChartHUD_Item)c;
                    if (i.plot == plot)
                    {
                        contentPanel.Controls.Remove(i);
                        i.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Arrow keys are forwarded from PreviewKeyDown because a button normally uses them for
        /// focus navigation instead of raising KeyDown.
        /// </summary>
        private void ShowHideBtn_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            Keys key = e.KeyCode;
            if (key == Keys.Left || key == Keys.Right || key == Keys.Up || key == Keys.Down)
            {
                KeyEventArgs arg = new KeyEventArgs(e.KeyData);
                chartPane.ChartControl.AcceptKeyDown(arg);
            }
        }

        /// <summary>
        /// The primary item is created first, so it sits at the top of the top-down flow. The price
        /// pane contributes every plot except its PricePlot. A pane named exactly "Volume" gets the
        /// volume item, and other panes get nothing.
        /// </summary>
        private void generateHudItems()
        {
            this.generateHudItemPrimary();
            foreach (Pane p in this.chartPane.Chart.Panes)
            {
                if (p == chartPane.Chart.PricePane)
                {
                    foreach (Plot plot in chartPane.Chart.PricePane.Widgets.Plots)
                    {
                        if (!(plot is PricePlot))
                        {
                            this.generateHudItemForPlot(p, plot);
                        }
                    }
                    continue;
                }

                if (p.Name == "Volume")
                {
                    this.generateHudItemVolume(p);
                }
            }
        }

        /// <summary>
        /// Ignored while hidden. CursorPosX first takes cursor.X and then falls back to
        /// int.MinValue if the primary item reports MinValue after updating. For example, a cursor
        /// at (250, 80) leaves 250 only if the primary item found a value there.
        /// </summary>
        public void updateHUD(Point cursor)
        {
            if (ShowHUD)
            {
                this.CursorPosX = cursor.X;

                foreach (Control c in contentPanel.Controls)
                {
                    if (c is ChartHUD_Item)
                    {
                        ChartHUD_Item item = (ChartHUD_Item)c;
                        item.UpdateValue(cursor);
                        if (item.Name == "primary" && item.CursorPosX == int.MinValue)
                        {
                            this.CursorPosX = int.MinValue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only the primary item's text is blanked, which makes noData true; the other items keep
        /// their last values.
        /// </summary>
        public void clearHUD()
        {
            this.CursorPosX = int.MinValue;
            if (contentPanel.Controls["primary"] != null)
            {
                ((ChartHUD_Item)contentPanel.Controls["primary"]).Text = "";
            }
        }

        /// <summary>
        /// Gives the caret a borderless transparent look. TabStop is turned off on both the button
        /// and the control so tabbing never lands inside the HUD.
        /// </summary>
        private void init()
        {
            this.showHideBtn.FlatStyle = FlatStyle.Flat;
            this.showHideBtn.FlatAppearance.BorderColor = Color.White;
            this.showHideBtn.FlatAppearance.BorderSize = 0;
            this.showHideBtn.BackColor = Color.Transparent;
            this.showHideBtn.TabStop = false;
            this.TabStop = false;
        }

        /// <summary>
        /// Decides from the caret image rather than from ShowHUD, so the click always reverses what
        /// is on screen.
        /// </summary>
        private void showHideBtn_Click(object sender, EventArgs e)
        {
            if (showHideBtn.ImageKey == "CaretUp")
            {
                ShowHUD = false;
                return;
            }

            if (showHideBtn.ImageKey == "CaretDown")
            {
                ShowHUD = true;
            }
        }

        private void mainPanel_MouseHover(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Uses strict comparisons, so a point on the left or top edge (X or Y of 0) counts as
        /// outside.
        /// </summary>
        public bool isMouseInThisControl()
        {
            Point p = this.PointToClient(MousePosition);
            if (p.X > 0 && p.X < this.Width && p.Y > 0 && p.Y < this.Height) return true;
            return false;
        }

        /// <summary>
        /// This and the three handlers after it pass keystrokes to the chart control, so typing
        /// still reaches the chart while the HUD has focus.
        /// </summary>
        private void ChartHUDControl_KeyDown(object sender, KeyEventArgs e)
        {
            this.chartPane.ChartControl.AcceptKeyDown(e);
        }

        private void showHideBtn_KeyDown(object sender, KeyEventArgs e)
        {
            this.chartPane.ChartControl.AcceptKeyDown(e);
        }

        private void showHideBtn_KeyPress(object sender, KeyPressEventArgs e)
        {
            this.chartPane.ChartControl.AcceptKeyPress(e);
        }

        private void ChartHUDControl_KeyPress(object sender, KeyPressEventArgs e)
        {
            this.chartPane.ChartControl.AcceptKeyPress(e);
        }

        /// <summary>
        /// components owns the image list; child controls are disposed by the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The image list keys CaretUp and CaretDown are the strings showOrHideHUD and the click
        /// handler compare against. The button starts at CaretDown, meaning collapsed.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChartHUDControl));
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.mainPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.contentPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.showHideBtn = new System.Windows.Forms.Button();
            this.mainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "CaretUp");
            this.imageList.Images.SetKeyName(1, "CaretDown");
            // 
            // mainPanel
            // 
            this.mainPanel.AutoSize = true;
            this.mainPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.mainPanel.Controls.Add(this.contentPanel);
            this.mainPanel.Controls.Add(this.showHideBtn);
            this.mainPanel.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.mainPanel.Location = new System.Drawing.Point(4, 0);
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.Size = new System.Drawing.Size(51, 31);
            this.mainPanel.TabIndex = 3;
            this.mainPanel.MouseHover += new System.EventHandler(this.mainPanel_MouseHover);
            // 
            // contentPanel
            // 
            this.contentPanel.AutoSize = true;
            this.contentPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.contentPanel.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.contentPanel.Location = new System.Drawing.Point(3, 3);
            this.contentPanel.Name = "contentPanel";
            this.contentPanel.Size = new System.Drawing.Size(0, 0);
            this.contentPanel.TabIndex = 0;
            // 
            // showHideBtn
            // 
            this.showHideBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.showHideBtn.AutoSize = true;
            this.showHideBtn.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.showHideBtn.BackColor = System.Drawing.Color.FromArgb(224, 224, 224);
            this.showHideBtn.ImageKey = "CaretDown";
            this.showHideBtn.ImageList = this.imageList;
            this.showHideBtn.Location = new System.Drawing.Point(6, 6);
            this.showHideBtn.Margin = new System.Windows.Forms.Padding(6, 0, 3, 3);
            this.showHideBtn.Name = "showHideBtn";
            this.showHideBtn.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
            this.showHideBtn.Size = new System.Drawing.Size(42, 22);
            this.showHideBtn.TabIndex = 0;
            this.showHideBtn.TabStop = false;
            this.showHideBtn.UseVisualStyleBackColor = false;
            this.showHideBtn.Click += new System.EventHandler(this.showHideBtn_Click);
            this.showHideBtn.KeyDown += new System.Windows.Forms.KeyEventHandler(this.showHideBtn_KeyDown);
            this.showHideBtn.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.showHideBtn_KeyPress);
            this.showHideBtn.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.ShowHideBtn_PreviewKeyDown);
            // 
            // ChartHUDControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.mainPanel);
            this.Name = "ChartHUDControl";
            this.Size = new System.Drawing.Size(58, 34);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ChartHUDControl_KeyDown);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ChartHUDControl_KeyPress);
            this.mainPanel.ResumeLayout(false);
            this.mainPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
