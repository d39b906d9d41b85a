// Stands in for Xceed.Grid.Reporting: prints or previews a grid's rows as a plain table under a
// page header, through System.Drawing.Printing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;

namespace Xceed.Grid.Reporting
{
    public enum ColumnLayout
    {
        Default,
        RepeatRowsVertically
    }

    public enum ReportLineThickness
    {
        None,
        OneHalf,
        Triple
    }

    public class ReportSettings
    {
        public string Title { get; set; }
        public ColumnLayout ColumnLayout { get; set; }
        public bool Landscape { get; set; }
        public Margins Margins { get; set; } = new Margins(100, 100, 100, 100);
    }

    public class ReportBorder
    {
        public ReportLineThickness Thickness { get; set; }

        internal float Width
        {
            get { return Thickness == ReportLineThickness.Triple ? 3f : Thickness == ReportLineThickness.OneHalf ? 1.5f : 0f; }
        }
    }

    public class ReportElement
    {
        public string TextFormat { get; set; }
    }

    public class PageHeaderStyle
    {
        public Font Font { get; set; }
        public ReportBorder BottomBorder { get; private set; } = new ReportBorder();
        public ReportElement LeftElement { get; private set; } = new ReportElement();
    }

    public class RowReportStyle
    {
        public ReportBorder TopBorder { get; private set; } = new ReportBorder();
        public ReportBorder BottomBorder { get; private set; } = new ReportBorder();
    }

    public class ReportStyle
    {
    }

    public class GroupReportStyle : ReportStyle
    {
        public RowReportStyle SummaryRow { get; private set; } = new RowReportStyle();
    }

    public class ReportStyleSheet
    {
        public PageHeaderStyle PageHeader { get; private set; } = new PageHeaderStyle();
        public ReportStyle Grid { get; private set; } = new GroupReportStyle();
    }

    public class Report
    {
        private readonly GridControl grid;
        private int nextRow;

        public Report(GridControl grid)
        {
            this.grid = grid;
            ReportStyleSheet = new ReportStyleSheet();
        }

        public ReportStyleSheet ReportStyleSheet { get; private set; }

        public void PrintPreview()
        {
            using (PrintPreviewDialog dialog = new PrintPreviewDialog())
            {
                dialog.Document = CreateDocument();
                dialog.ShowDialog();
            }
        }

        public void Print(bool showPrintDialog)
        {
            PrintDocument document = CreateDocument();
            if (showPrintDialog)
            {
                using (PrintDialog dialog = new PrintDialog())
                {
                    dialog.Document = document;
                    if (dialog.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }
                }
            }
            document.Print();
        }

        private PrintDocument CreateDocument()
        {
            PrintDocument document = new PrintDocument();
            document.DefaultPageSettings.Landscape = grid.ReportSettings.Landscape;
            document.DefaultPageSettings.Margins = grid.ReportSettings.Margins;
            document.DocumentName = grid.ReportSettings.Title ?? "";
            document.BeginPrint += delegate { nextRow = 0; };
            document.PrintPage += PrintPage;
            return document;
        }

        /// <summary>
        /// The printed rows: the header rows, the data rows in grid order and the footer rows.
        /// </summary>
        private List<Row> Rows
        {
            get { return grid.FixedHeaderRows.Concat(grid.BodyRows).Concat(grid.FixedFooterRows).Where(r => r.Visible).ToList(); }
        }

        private void PrintPage(object sender, PrintPageEventArgs e)
        {
            Rectangle area = e.MarginBounds;
            PageHeaderStyle header = ReportStyleSheet.PageHeader;
            Font headerFont = header.Font ?? grid.Font;
            string title = (header.LeftElement.TextFormat ?? "").Replace("%Title%", grid.ReportSettings.Title ?? "");
            e.Graphics.DrawString(title, headerFont, Brushes.Black, area.Left, area.Top);
            float y = area.Top + headerFont.GetHeight(e.Graphics) + 2;
            if (header.BottomBorder.Width > 0)
            {
                using (Pen pen = new Pen(Color.Black, header.BottomBorder.Width))
                {
                    e.Graphics.DrawLine(pen, area.Left, y, area.Right, y);
                }
            }
            y += 6;

            List<Column> columns = grid.VisibleColumns;
            float scale = Math.Min(1f, area.Width / (float)Math.Max(1, columns.Sum(c => c.Width)));
            float lineHeight = grid.Font.GetHeight(e.Graphics) + 2;
            List<Row> rows = Rows;
            RowReportStyle summaryStyle = ((GroupReportStyle)ReportStyleSheet.Grid).SummaryRow;
            while (nextRow < rows.Count && y + lineHeight <= area.Bottom)
            {
                Row row = rows[nextRow++];
                float x = area.Left;
                if (row is GroupManagerRow)
                {
                    e.Graphics.DrawString(((GroupManagerRow)row).Title, grid.Font, Brushes.Black, x, y);
                }
                else
                {
                    foreach (Column column in columns)
                    {
                        Cell cell = row.Cells[column.FieldName];
                        string text = cell == null ? "" : cell.Text;
                        RectangleF bounds = new RectangleF(x, y, column.Width * scale, lineHeight);
                        e.Graphics.DrawString(text, row.Font ?? grid.Font, Brushes.Black, bounds);
                        x += column.Width * scale;
                    }
                }
                if (row is SummaryRow)
                {
                    DrawBorder(e.Graphics, summaryStyle.TopBorder, area, y);
                    DrawBorder(e.Graphics, summaryStyle.BottomBorder, area, y + lineHeight);
                }
                y += lineHeight;
            }
            e.HasMorePages = nextRow < rows.Count;
        }

        private static void DrawBorder(Graphics g, ReportBorder border, Rectangle area, float y)
        {
            if (border.Width > 0)
            {
                using (Pen pen = new Pen(Color.Black, border.Width))
                {
                    g.DrawLine(pen, area.Left, y, area.Right, y);
                }
            }
        }
    }
}
