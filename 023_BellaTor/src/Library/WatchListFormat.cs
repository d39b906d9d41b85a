using System;
using System.Collections.Generic;
using System.Drawing;

namespace BellaTor.Library
{
    /// <summary>
    /// The saved settings of the dynamic watchlist window: size, font sizes, the chosen view and
    /// scheme, frozen columns ("|" separated), columns that do not flash (each preceded by ",")
    /// and the column widths.
    /// </summary>
    public class WatchListFormat
    {
        public int width = 600;
        public int hieght = 300;
        public float CellFontSize;
        public float HeaderFontSize;
        public string view = "default";
        public string scheme = "default";
        public string frozenColumns = "";
        public string NoFlashColumns = "";
        public List<Column> columns = new List<Column>();
    }

    /// <summary>
    /// A column's saved width.
    /// </summary>
    public class Column
    {
        public string name;
        public float width;
    }

    /// <summary>
    /// A named view: the displayed columns, comma separated, in display order.
    /// </summary>
    public class ViewFormat
    {
        public string displayedColumns = "";
    }

    /// <summary>
    /// A colour scheme of the grid; colours are kept as HTML colour text so that the scheme
    /// files stay readable.
    /// </summary>
    [Serializable]
    public class Scheme
    {
        public string fontColor = "Black";
        public string rowBackColor = "White";
        public string rowAltBackColor = "#F0F4FA";
        public string upFontColor = "Green";
        public string downFontColor = "Red";
        public string upBackColor = "#B4F0B4";
        public string downBackColor = "#F5B4B4";
        public string valueChangedBackColor = "#FFF5A0";
        public string freezeColor = "#E6E6E6";
        public string freezeAltColor = "#DCDCDC";

        public Color getFontColor() { return ColorTranslator.FromHtml(fontColor); }
        public Color getRowBackColor() { return ColorTranslator.FromHtml(rowBackColor); }
        public Color getRowAltBackColor() { return ColorTranslator.FromHtml(rowAltBackColor); }
        public Color getUpFontColor() { return ColorTranslator.FromHtml(upFontColor); }
        public Color getDownFontColor() { return ColorTranslator.FromHtml(downFontColor); }
        public Color getUpBackColor() { return ColorTranslator.FromHtml(upBackColor); }
        public Color getDownBackColor() { return ColorTranslator.FromHtml(downBackColor); }
        public Color getValueChangedBackColor() { return ColorTranslator.FromHtml(valueChangedBackColor); }
        public Color getFreezeColor() { return ColorTranslator.FromHtml(freezeColor); }
        public Color getFreezeAltColor() { return ColorTranslator.FromHtml(freezeAltColor); }
    }
}
