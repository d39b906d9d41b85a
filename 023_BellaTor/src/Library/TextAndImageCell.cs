/*
 * TextAndImageColumn gives each new cell a TextAndImageCell through its CellTemplate. When a cell
 * has an Image, Paint widens the style's left padding by PaddingX plus the image width, so the
 * base class draws the text clear of the image. The image is then drawn on top, vertically
 * centred.
 */
using System.Drawing;
using System.Windows.Forms;

namespace BellaTor.Library
{
    /// <summary>
    /// A text cell that draws an image (an arrow or news icon) PaddingX pixels from its left
    /// edge, with the text after it.
    /// </summary>
    public class TextAndImageCell : DataGridViewTextBoxCell
    {
        public Image Image;
        public int PaddingX;

        public override object Clone()
        {
            // base.Clone does not copy these fields, and the grid creates new cells by cloning the
            // template. Without copying them here, Image and PaddingX would be lost; the image
            // object itself is shared.
            TextAndImageCell cell = (TextAndImageCell)base.Clone();
            cell.Image = Image;
            cell.PaddingX = PaddingX;
            return cell;
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
            DataGridViewElementStates cellState, object value, object formattedValue, string errorText,
            DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            if (Image != null)
            {
                Padding padding = cellStyle.Padding;
                // The style is copied so that the wider padding does not change a style shared
                // with other cells. For example, left padding 2, PaddingX 4 and a 16-pixel image
                // give a left padding of 22.
                cellStyle = new DataGridViewCellStyle(cellStyle);
                cellStyle.Padding = new Padding(padding.Left + PaddingX + Image.Width, padding.Top, padding.Right, padding.Bottom);
            }
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
            if (Image != null)
            {
                // The image is drawn after base.Paint so the background does not cover it. A cell
                // 24 high with a 16-high image draws it at Y + 4.
                graphics.DrawImage(Image, cellBounds.X + PaddingX, cellBounds.Y + (cellBounds.Height - Image.Height) / 2, Image.Width, Image.Height);
            }
        }
    }

    public class TextAndImageColumn : DataGridViewTextBoxColumn
    {
        public TextAndImageColumn()
        {
            CellTemplate = new TextAndImageCell();
        }
    }
}
