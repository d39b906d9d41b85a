/*
 * Draws shaded rectangles on a time chart over runs of rows flagged by an in-box column, lets the
 * user edit their colour, fill alpha and border, and stores those settings. BoxPlot scans rows in
 * time order. It opens a box at the x of the first flagged row and closes it at the row where the
 * flag drops or an end flag is set, taking the box's vertical span from two value columns of that
 * closing row. HitTestIndex repeats the same scan to find the box under a point. BoxPlotInfo holds
 * an editable copy of the pen, alpha and border switch, writes them back to the plot in Apply, and
 * reads and writes them as XML. BoxPlotProps binds its controls to one info and pushes each change
 * to every info in the current apply list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Xml;
using BelbeNix.Charts.Data;
using BelbeNix.Controls;
using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{
    /// <summary>
    /// Takes four column indexes. The first two give the y values that bound each box, the third
    /// marks rows inside a box and the fourth marks rows that end one. A flag counts as set only
    /// when its cell is a nonzero double.
    /// </summary>
    [Serializable]
    public class BoxPlot : Plot, ISerializable
    {
        private DataSet _dataSet;
        private int _dataCol2;
        private int _dataColInBox;
        private int _dataColEnd;
        /// <summary>
        /// Alpha of the fill colour, so larger values give a more opaque fill. At 0 the fill is
        /// invisible and clicks inside a box no longer count as hits. Values outside 0–255 make
        /// Color.FromArgb throw when painting.
        /// </summary>
        private int _transparency = 32;
        /// <summary>
        /// When false, no outline is drawn and only the fill can be hit.
        /// </summary>
        private bool _showBorder = true;

        public BoxPlot(DataSet dataSet, int column1, int column2, int column3, int column4)
        {
            _dataSet = dataSet;
            // The first value column is kept in the base class's data column field; the second has
            // its own field.
            _dataCol = column1;
            _dataCol2 = column2;
            _dataColInBox = column3;
            _dataColEnd = column4;
        }

        public override void FlagRequiredColumns(DataSet ds, bool[] columns)
        {
            // Columns are flagged only when the caller asks about this plot's own data set.
            if (ds == _dataSet)
            {
                FlagColumn(columns, _dataCol);
                FlagColumn(columns, _dataCol2);
                FlagColumn(columns, _dataColInBox);
                FlagColumn(columns, _dataColEnd);
            }
        }

        #region Serialization
        protected BoxPlot(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // The base class restores its state first in the constructor chain, then the shared
            // helper restores the fields declared on BoxPlot.
            Serialization.DeSerialize(this, info, context, typeof(BoxPlot));
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Base state is written before this type's fields, in the same order the deserializing
            // constructor reads them back.
            base.GetObjectData(info, context);
            Serialization.Serialize(this, info, context, typeof(BoxPlot));
        }
        #endregion Serialization

        public override DataSet DataSet
        {
            get { return _dataSet; }
        }

        public int Transparency
        {
            get { return _transparency; }
            set { _transparency = value; }
        }

        public bool ShowBorder
        {
            get { return _showBorder; }
            set { _showBorder = value; }
        }

        public override AxisTagCollection AxisTags
        {
            get
            {
                return null;
            }
        }

        public override TitleInfoPointCollection TitleInfo
        {
            get { return null; }
        }

        protected override void OnPaint(DrawInfo di)
        {
            Graphics g = di.Graphics;
            _dataSet.PrepareData();
            // Widens the visible row range by one row on each side, unless it already starts at
            // row 0 or ends at Count.
            int start = _start == 0 ? _start : _start - 1;
            int end = _end == _dataSet.Count ? _end : _end + 1;

            // inBox carries the previous row's in-box flag. inBoxStart holds the pixel x where the
            // open box began, and int.MinValue means no box is open.
            bool inBox = false;
            int inBoxStart = int.MinValue;
            int i = _dataSet.Count - 1;
            // An empty data set draws nothing; i is also reused below as the index of the last
            // row.
            if (i == -1) { return; }

            // The fill is the pen colour with its alpha replaced by Transparency.
            using (Pen pen = di.CreatePen(Pen))
            using (Brush brush = di.CreateBrush(Color.FromArgb(_transparency, Pen.Color)))
            {
                // The loop keeps going past the visible end while a box is still open, so the box
                // is closed at its real end row, but it never passes the last row.
                for (int j = start; (j < end || inBoxStart != int.MinValue) && j <= i; j++)
                {
                    bool _inBox = IsTrue(_dataColInBox, j);
                    bool inBoxEnds = IsTrue(_dataColEnd, j);
                    // A row opens a box when it is flagged in-box and either the previous row was
                    // not, or it also carries the end flag. A row with both flags therefore closes
                    // the running box and opens the next one at the same x. Example: in-box flags
                    // 0,1,1,0 on rows 0–3 open a box at row 1 and close it at row 3.
                    bool inBoxStarts = _inBox && (!inBox || inBoxEnds);
                    // A box closes when the previous row was inside one and this row either
                    // carries the end flag or is no longer flagged.
                    bool boxEnded = inBox && (inBoxEnds || !_inBox);
                    inBox = _inBox;
                    if (boxEnded && inBoxStart > int.MinValue)
                    {
                        // The right edge and both y values come from the closing row, not from the
                        // last flagged row. If either value is null nothing is drawn, but the box
                        // is still discarded.
                        DateTime t1 = (DateTime)_dataSet[j, _timeCol];
                        int xp1 = TimeAxis.TransformTime(t1);
                        object v1 = _dataSet[j, _dataCol];
                        object v2 = _dataSet[j, _dataCol2];
                        if (v1 != null && v2 != null)
                        {
                            int yp1 = ValueAxis.TransformValue((double)v1);
                            int yp2 = ValueAxis.TransformValue((double)v2);
                            Rectangle box = Geometry.MakeRect(inBoxStart, yp1, xp1, yp2);

                            g.FillRectangle(brush, box);
                            if (ShowBorder)
                            {
                                g.DrawRectangle(pen, box);
                            }
                        }

                        inBoxStart = int.MinValue;
                    }
                    // This runs after the close check, so a row that both ends and starts a box
                    // begins the new one with a fresh left edge.
                    if (inBoxStarts)
                    {
                        DateTime t1 = (DateTime)_dataSet[j, _timeCol];
                        inBoxStart = TimeAxis.TransformTime(t1);
                    }
                }

                // Draw the last box, but don't cut off the last bit if partially filled.
                if (inBoxStart != int.MinValue)
                {
                    // A box still open here reached the last row, so it is closed at the last
                    // row's x and with that row's values.
                    DateTime t1 = (DateTime)_dataSet[i, _timeCol];
                    int xp1 = TimeAxis.TransformTime(t1);
                    object v1 = _dataSet[i, _dataCol];
                    object v2 = _dataSet[i, _dataCol2];
                    if (v1 != null && v2 != null)
                    {
                        int yp1 = ValueAxis.TransformValue((double)v1);
                        int yp2 = ValueAxis.TransformValue((double)v2);
                        Rectangle box = Geometry.MakeRect(inBoxStart, yp1, xp1, yp2);

                        g.FillRectangle(brush, box);
                        if (ShowBorder)
                        {
                            // With the border on, the top, bottom and left edges are drawn as
                            // lines before the full outline.
                            g.DrawLine(pen, inBoxStart, yp1, xp1, yp1);
                            g.DrawLine(pen, inBoxStart, yp2, xp1, yp2);
                            g.DrawLine(pen, inBoxStart, yp1, inBoxStart, yp2);
                            g.DrawRectangle(pen, box);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Repeats OnPaint's row scan and box geometry. For the first box whose fill (when alpha is
        /// nonzero) or outline (when shown) is within reach, it returns the row FindTime gives for
        /// the time under the point's x, searching at or after it. Returns -1 when nothing is hit
        /// or the data set is empty.
        /// </summary>
        public override int HitTestIndex(Point testPoint, int hitRadius)
        {
            _dataSet.PrepareData();
            int start = _start == 0 ? _start : _start - 1;
            int end = _end == _dataSet.Count ? _end : _end + 1;

            bool inBox = false;
            int inBoxStart = int.MinValue;
            int i = _dataSet.Count - 1;
            if (i == -1) { return -1; }

            for (int j = start; (j < end || inBoxStart != int.MinValue) && j <= i; j++)
            {
                bool _inBox = IsTrue(_dataColInBox, j);
                bool inBoxEnds = IsTrue(_dataColEnd, j);
                bool inBoxStarts = _inBox && (!inBox || inBoxEnds);
                bool boxEnded = inBox && (inBoxEnds || !_inBox);
                inBox = _inBox;
                if (boxEnded && inBoxStart > int.MinValue)
                {
                    DateTime t1 = (DateTime)_dataSet[j, _timeCol];
                    int xp1 = TimeAxis.TransformTime(t1);
                    object v1 = _dataSet[j, _dataCol];
                    object v2 = _dataSet[j, _dataCol2];
                    if (v1 != null && v2 != null)
                    {
                        int yp1 = ValueAxis.TransformValue((double)v1);
                        int yp2 = ValueAxis.TransformValue((double)v2);
                        Rectangle box = Geometry.MakeRect(inBoxStart, yp1, xp1, yp2);


                        if (box.Contains(testPoint) && Transparency > 0)
                        {
                            // The result is the row at the clicked time, not the row where the box
                            // starts or ends.
                            return _dataSet.FindTime(TimeAxis.TransformPosition(testPoint.X), FindMode.AtOrAfter);
                        }
                        if (ShowBorder && Geometry.PointNearRect(box, testPoint, hitRadius))
                        {
                            return _dataSet.FindTime(TimeAxis.TransformPosition(testPoint.X), FindMode.AtOrAfter);
                        }
                    }
                    inBoxStart = int.MinValue;
                }
                if (inBoxStarts)
                {
                    DateTime t1 = (DateTime)_dataSet[j, _timeCol];
                    inBoxStart = TimeAxis.TransformTime(t1);
                }
            }

            // Test the last box, which may be partially filled.
            if (inBoxStart != int.MinValue)
            {
                DateTime t1 = (DateTime)_dataSet[i, _timeCol];
                int xp1 = TimeAxis.TransformTime(t1);
                object v1 = _dataSet[i, _dataCol];
                object v2 = _dataSet[i, _dataCol2];
                if (v1 != null && v2 != null)
                {
                    int yp1 = ValueAxis.TransformValue((double)v1);
                    int yp2 = ValueAxis.TransformValue((double)v2);
                    Rectangle box = Geometry.MakeRect(inBoxStart, yp1, xp1, yp2);

                    if (box.Contains(testPoint) && Transparency > 0)
                    {
                        return _dataSet.FindTime(TimeAxis.TransformPosition(testPoint.X), FindMode.AtOrAfter);
                    }
                    // For the final open box only the top, bottom and left edges are tested, not
                    // the right one.
                    if (ShowBorder)
                    {
                        if (Geometry.PointNearHLine(box.Left, box.Right, box.Top, testPoint, hitRadius) ||
                            Geometry.PointNearHLine(box.Left, box.Right, box.Bottom, testPoint, hitRadius) ||
                            Geometry.PointNearVLine(box.Left, box.Top, box.Bottom, testPoint, hitRadius))
                        {
                            return _dataSet.FindTime(TimeAxis.TransformPosition(testPoint.X), FindMode.AtOrAfter);
                        }
                    }
                }
            }
            return -1;
        }

        private bool IsTrue(int column, int index)
        {
            // A null data set, an index outside 0..Count-1, a missing or non-double cell and a 0.0
            // cell all read as false; any other double reads as true.
            if (_dataSet == null)
            {
                return false;
            }

            // Check its in bounds.
            if (index < 0 || index >= _dataSet.Count)
            {
                return false;
            }

            object v = _dataSet[index, column];

            // Check its a 'double' type and is true.
            if (!(v is double) || (double)v == 0)
            {
                return false;
            }
            return true;
        }

        public override PlotInfo CreatePlotInfo()
        {
            // Gives the editor a copy of the pen, alpha and border settings; nothing reaches the
            // plot until that copy's Apply runs.
            return new BoxPlotInfo(this);
        }
    }

    /// <summary>
    /// Editable copy of a BoxPlot's appearance, used by the property page and saved as XML
    /// attributes plus a Pen child node.
    /// </summary>
    public class BoxPlotInfo : PlotInfo
    {
        private BoxPlot _plot;
        private PenInfo _pen;
        private int _transparency;
        private bool _showBorder;

        public BoxPlotInfo(BoxPlot plot) : base(plot)
        {
            _plot = plot;
            // The pen is cloned so edits made here leave the plot's pen alone until Apply.
            Pen = plot.Pen.Clone();
            Transparency = plot.Transparency;
            ShowBorder = plot.ShowBorder;
        }

        public override object Clone()
        {
            BoxPlotInfo i = (BoxPlotInfo)MemberwiseClone();
            // MemberwiseClone would share the pen object, so the pen is cloned again and each copy
            // can be edited on its own.
            i._pen = _pen.Clone();
            return i;
        }

        public override string InfoTypePlural
        {
            get { return "boxes"; }
        }

        public override PlotProps CreatePropertyEditor()
        {
            return new BoxPlotProps() { BoxPlotInfo = this };
        }

        public override Plot Plot
        {
            get { return _plot; }
        }

        public PenInfo Pen
        {
            get { return _pen; }
            set { _pen = value; }
        }

        public int Transparency
        {
            get { return _transparency; }
            set { _transparency = value; }
        }

        public bool ShowBorder
        {
            get { return _showBorder; }
            set { _showBorder = value; }
        }

        public override void Apply()
        {
            // Copies the three settings back to the plot, then runs the base class's apply.
            _plot.Pen = Pen;
            _plot.Transparency = Transparency;
            _plot.ShowBorder = ShowBorder;
            base.Apply();
        }

        public override void DrawListItem(CheckedListBoxEx.CheckedDrawItemEventArgs e, Rectangle bounds, bool selected)
        {
            base.DrawListItem(e, bounds, selected);
            Graphics g = e.Graphics;
            // Draws a 10 by 10 swatch centred in the item bounds, filled with the pen colour at
            // the chosen alpha and outlined in the solid pen colour.
            int x = bounds.X + bounds.Width / 2;
            int y = bounds.Y + bounds.Height / 2;
            using (Pen edgePen = new Pen(Pen.Color))
            using (Brush fillBrush = new SolidBrush(Color.FromArgb(Transparency, Pen.Color)))
            {
                g.FillRectangle(fillBrush, x - 5, y - 5, 10, 10);
                g.DrawRectangle(edgePen, x - 5, y - 5, 10, 10);
            }
            e.DrawFocusRectangle();
        }

        protected override void WriteNodes(XmlWriter writer)
        {
            Pen.Serialize(writer);
        }

        protected override void WriteAttributes(XmlWriter writer)
        {
            writer.WriteAttributeString("showBorder", XmlConvert.ToString(ShowBorder));
            writer.WriteAttributeString("transparency", XmlConvert.ToString(Transparency));
            base.WriteAttributes(writer);
        }

        protected override void ReadAttribute(string name, string value)
        {
            // Only showBorder and transparency are handled here; every other attribute name goes
            // to the base class.
            switch (name)
            {
                case "showBorder":
                    ShowBorder = XmlConvert.ToBoolean(value);
                    break;
                case "transparency":
                    Transparency = XmlConvert.ToInt32(value);
                    break;
                default:
                    base.ReadAttribute(name, value);
                    break;
            }
        }

        protected override void ReadNodes(XmlReader reader)
        {
            XmlHelper helper = new XmlHelper(reader);
            // Walks child elements at this level and acts only on ones named Pen, so a later Pen
            // element replaces an earlier one and other elements are ignored here.
            while (helper.ReadThisLevel(true))
            {
                if (reader.Name == "Pen")
                {
                    Pen = PenInfo.Deserialize(reader);
                }
            }
        }
    }

    /// <summary>
    /// Property page for BoxPlotInfo. The BoxPlotInfo setter loads the controls, and each control
    /// event writes its value into every info in CurrentApplyList and then raises OnPlotChanged.
    /// </summary>
    public class BoxPlotProps : PlotProps
    {
        private BoxPlotInfo plotInfo;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TrackBar transparencyTrackBar;
        private System.Windows.Forms.Label lblTransparency;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.CheckBox chkShowBorder;
        private BelbeNix.Controls.ColorBox plotColorBox;
        private System.Windows.Forms.Panel panelBorder;
        private BelbeNix.Controls.ThicknessBox plotWidthBox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private BelbeNix.Controls.DashStyleBox plotStyleBox;
        private System.ComponentModel.IContainer components;

        public BoxPlotProps()
        {
            InitializeComponent();

            // Themes are applied after InitializeComponent, once all controls exist.
            BelbeNix.Controls.Themes.ApplyThemes(this);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.plotColorBox = new BelbeNix.Controls.ColorBox();
            this.lblTransparency = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.transparencyTrackBar = new System.Windows.Forms.TrackBar();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.chkShowBorder = new System.Windows.Forms.CheckBox();
            this.panelBorder = new System.Windows.Forms.Panel();
            this.plotStyleBox = new BelbeNix.Controls.DashStyleBox();
            this.plotWidthBox = new BelbeNix.Controls.ThicknessBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.transparencyTrackBar)).BeginInit();
            this.panelBorder.SuspendLayout();
            this.SuspendLayout();
            // 
            // plotColorBox
            // 
            this.plotColorBox.Color = System.Drawing.SystemColors.WindowText;
            this.plotColorBox.Location = new System.Drawing.Point(72, 0);
            this.plotColorBox.Name = "plotColorBox";
            this.plotColorBox.Size = new System.Drawing.Size(104, 24);
            this.plotColorBox.TabIndex = 24;
            this.toolTip.SetToolTip(this.plotColorBox, "Colour of fill when first line exceeds second line.");
            this.plotColorBox.ColorChanged += new System.EventHandler(this.plotColorBox_ColorChanged);
            // 
            // lblTransparency
            // 
            this.lblTransparency.Location = new System.Drawing.Point(0, 32);
            this.lblTransparency.Name = "lblTransparency";
            this.lblTransparency.Size = new System.Drawing.Size(80, 16);
            this.lblTransparency.TabIndex = 22;
            this.lblTransparency.Text = "Transparency:";
            // 
            // label1
            // 
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(80, 16);
            this.label1.TabIndex = 21;
            this.label1.Text = "Colour:";
            // 
            // transparencyTrackBar
            // 
            this.transparencyTrackBar.Location = new System.Drawing.Point(72, 32);
            this.transparencyTrackBar.Maximum = 255;
            this.transparencyTrackBar.Name = "transparencyTrackBar";
            this.transparencyTrackBar.Size = new System.Drawing.Size(104, 45);
            this.transparencyTrackBar.TabIndex = 28;
            this.transparencyTrackBar.TickFrequency = 32;
            this.toolTip.SetToolTip(this.transparencyTrackBar, "Transparency of the fill.");
            this.transparencyTrackBar.Scroll += new System.EventHandler(this.transparencyTrackBar_Scroll);
            // 
            // chkShowBorder
            // 
            this.chkShowBorder.Location = new System.Drawing.Point(0, 88);
            this.chkShowBorder.Name = "chkShowBorder";
            this.chkShowBorder.Size = new System.Drawing.Size(104, 16);
            this.chkShowBorder.TabIndex = 29;
            this.chkShowBorder.Text = "Show Border";
            this.chkShowBorder.CheckedChanged += new System.EventHandler(this.chkShowBorder_CheckedChanged);
            // 
            // panelBorder
            // 
            this.panelBorder.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.plotStyleBox,
            this.plotWidthBox,
            this.label3,
            this.label2});
            this.panelBorder.Location = new System.Drawing.Point(0, 96);
            this.panelBorder.Name = "panelBorder";
            this.panelBorder.Size = new System.Drawing.Size(176, 80);
            this.panelBorder.TabIndex = 30;
            // 
            // plotWidthBox
            // 
            this.plotWidthBox.Location = new System.Drawing.Point(72, 44);
            this.plotWidthBox.Name = "plotWidthBox";
            this.plotWidthBox.Size = new System.Drawing.Size(104, 24);
            this.plotWidthBox.TabIndex = 37;
            this.plotWidthBox.Thickness = 1;
            this.plotWidthBox.ThicknessChanged += new System.EventHandler(this.plotWidthBox_ThicknessChanged);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(0, 44);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(104, 16);
            this.label3.TabIndex = 35;
            this.label3.Text = "Thickness:";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(0, 12);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(80, 16);
            this.label2.TabIndex = 34;
            this.label2.Text = "Style:";
            // 
            // plotStyleBox
            // 
            this.plotStyleBox.LineWidth = 2;
            this.plotStyleBox.Location = new System.Drawing.Point(72, 8);
            this.plotStyleBox.Name = "plotStyleBox";
            this.plotStyleBox.Size = new System.Drawing.Size(104, 24);
            this.plotStyleBox.TabIndex = 38;
            this.plotStyleBox.DashStyleChanged += new System.EventHandler(this.plotStyleBox_DashStyleChanged);
            // 
            // BoxPlotProps
            // 
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.chkShowBorder,
            this.panelBorder,
            this.transparencyTrackBar,
            this.plotColorBox,
            this.label1,
            this.lblTransparency});
            this.Name = "BoxPlotProps";
            ((System.ComponentModel.ISupportInitialize)(this.transparencyTrackBar)).EndInit();
            this.panelBorder.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        public override PlotInfo PlotInfo
        {
            get { return plotInfo; }
        }

        public BoxPlotInfo BoxPlotInfo
        {
            get { return plotInfo; }
            set
            {
                plotInfo = value;
                plotColorBox.Color = plotInfo.Pen.Color;
                transparencyTrackBar.Value = plotInfo.Transparency;
                // Setting Checked raises CheckedChanged when the value changes, which runs
                // chkShowBorder_CheckedChanged during loading. TrackBar.Value above throws for
                // values outside the 0–255 range set in InitializeComponent.
                chkShowBorder.Checked = plotInfo.ShowBorder;
                plotStyleBox.Dash = new Dash(plotInfo.Pen.DashStyle, plotInfo.Pen.DashPattern);
                // The pen width is truncated to an int, so a width of 1.5 shows as 1.
                plotWidthBox.Thickness = (int)plotInfo.Pen.Width;
                // The style and thickness controls only affect the border, so they are disabled
                // while it is hidden.
                panelBorder.Enabled = chkShowBorder.Checked;
            }
        }

        private void plotColorBox_ColorChanged(object sender, EventArgs e)
        {
            // CurrentApplyList is cast item by item to BoxPlotInfo.
            foreach (BoxPlotInfo i in CurrentApplyList)
            {
                i.Pen.Color = plotColorBox.Color;
            }
            OnPlotChanged(EventArgs.Empty);
        }

        private void transparencyTrackBar_Scroll(object sender, EventArgs e)
        {
            foreach (BoxPlotInfo i in CurrentApplyList)
            {
                i.Transparency = transparencyTrackBar.Value;
            }
            OnPlotChanged(EventArgs.Empty);
        }

        private void chkShowBorder_CheckedChanged(object sender, EventArgs e)
        {
            foreach (BoxPlotInfo i in CurrentApplyList)
            {
                i.ShowBorder = chkShowBorder.Checked;
            }
            // Keeps the border controls enabled only while the border is shown, matching the
            // loading rule in the BoxPlotInfo setter.
            panelBorder.Enabled = chkShowBorder.Checked;
            OnPlotChanged(EventArgs.Empty);
        }

        private void plotWidthBox_ThicknessChanged(object sender, EventArgs e)
        {
            foreach (BoxPlotInfo i in CurrentApplyList)
            {
                i.Pen.Width = plotWidthBox.Thickness;
            }
            OnPlotChanged(EventArgs.Empty);
        }

        private void plotStyleBox_DashStyleChanged(object sender, EventArgs e)
        {
            foreach (BoxPlotInfo i in CurrentApplyList)
            {
                i.Pen.DashStyle = plotStyleBox.Dash.DashStyle;
                i.Pen.DashPattern = plotStyleBox.Dash.DashPattern;
            }
            OnPlotChanged(EventArgs.Empty);
        }
    }
}
