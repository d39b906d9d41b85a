/*
 * Wraps a Graphics surface with the options for one render pass (printing, image capture, control
 * drawing, colour or monochrome) and hands out pens, brushes and fonts that follow them. Colours
 * go through GetColor, which returns them unchanged in colour mode and turns them gray otherwise.
 * ContrastColor uses the same mode to pick black or white for a given background. Every DrawString
 * overload ends in the RectangleF form or the float/format form, and each paints a translucent
 * copy of the text in the background colour around the text before drawing the text itself.
 * Callers own and dispose the pens, brushes and fonts returned.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using BelbeNix.BullCharts.Common;
using BelbeNix.Data;
using BelbeNix.Utils;

namespace BelbeNix.Charts
{
    public class DrawInfo
    {
        Graphics _graphics;
        bool _printing;
        bool _drawControls = true;
        bool _imageCapture;
        bool _isColor = true;
        /// <summary>
        /// Width given to every pen created here; GetColor's printing case checks it for zero.
        /// </summary>
        float _penWidth;

        public Graphics Graphics
        {
            get { return _graphics; }
            set { _graphics = value; }
        }

        public bool Printing
        {
            get { return _printing; }
            set { _printing = value; }
        }

        public bool DrawControls
        {
            get { return _drawControls; }
            set { _drawControls = value; }
        }

        public bool ImageCapture
        {
            get { return _imageCapture; }
            set { _imageCapture = value; }
        }

        public bool IsColor
        {
            get { return _isColor; }
            set { _isColor = value; }
        }

        public DrawInfo(Graphics graphics)
        {
            Graphics = graphics;
        }
       
        public Pen CreatePen(Color color)
        {
            return new Pen(GetColor(color), _penWidth);
        }

        /// <summary>
        /// Pens 1 unit wide or thinner take the shared width instead. Colour is converted only in
        /// monochrome mode, because GetColor would return it unchanged otherwise.
        /// </summary>
        public Pen CreatePen(PenInfo penInfo)
        {
            Pen pen = penInfo.CreatePen();
            if (pen.Width <= 1)
                pen.Width = _penWidth;
            if (!IsColor)
                pen.Color = GetColor(pen.Color);
            return pen;
        }

        public Pen CreateHandlePen()
        {
            return new Pen(Color.Black, _penWidth);
        }

        public Pen CreateFramePen()
        {
            return new Pen(Color.Black, _penWidth);
        }

        public Pen CreateContrastPen(Color background)
        {
            return CreatePen(ContrastColor(background));
        }

        public Color GetColor(Color color)
        {
            if (IsColor)
                return color;
            // LightGray would otherwise map to 211 on each channel; when printing with a zero pen
            // width it is darkened to 96 instead, keeping its alpha.
            if (Printing && _penWidth == 0 && color == Color.LightGray)
                return Color.FromArgb(color.A, 96, 96, 96);
            // The gray level is the smallest of the three channels, so (200, 100, 50) becomes (50,
            // 50, 50).
            int gray = Math.Min(Math.Min(color.R, color.G), color.B);
            return Color.FromArgb(color.A, gray, gray, gray);
        }

        public static Color ContrastColorRaw(Color background)
        {
            // The weights 30/59/11 add up to 100, so the test is whether the weighted average is
            // above 127. White scores 25500 and gets black; pure red scores 7650 and gets white.
            if ((30 * background.R + 59 * background.G + 11 * background.B) > 12700)
                return Color.Black;
            else
                return Color.White;
        }

        public Color ContrastColor(Color background)
        {
            if (IsColor)
                return ContrastColorRaw(background);
            // In monochrome mode the background is first converted to gray, and any level above 96
            // gets black.
            if (GetColor(background).R > 96)
                return Color.Black;
            else
                return Color.White;
        }

        public Font CreateFont(FontInfo fontInfo)
        {
            return fontInfo.CreateFont();
        }

        public Font CreateFont(string family, float size)
        {
            return new Font(family, size);
        }

        public Brush CreateBrush(Color color)
        {
            return new SolidBrush(GetColor(color));
        }

        /// <summary>
        /// ContrastColor already returns black or white, so this brush skips GetColor.
        /// </summary>
        public Brush CreateContrastBrush(Color background)
        {
            return new SolidBrush(ContrastColor(background));
        }

        /// <summary>
        /// The Point overloads and the overloads without a format pass their coordinates to the
        /// float/format overload, using StringFormat.GenericDefault when no format is given.
        /// </summary>
        public void DrawString(string text, Font font, Brush brush, Point p, Color background)
        {
            DrawString(text, font, brush, p.X, p.Y, StringFormat.GenericDefault, background);
        }

        public void DrawString(string text, Font font, Brush brush, Point p, StringFormat format, Color background)
        {
            DrawString(text, font, brush, p.X, p.Y, format, background);
        }

        public void DrawString(string text, Font font, Brush brush, float x, float y, Color background)
        {
            DrawString(text, font, brush, x, y, StringFormat.GenericDefault, background);
        }

        public void DrawString(string text, Font font, Brush brush, RectangleF r, Color background)
        {
            // The background colour at alpha 192 is drawn at ten offsets: one pixel in any
            // direction, plus two pixels left and right on the same row. The centre and the (±2,
            // ±1) corners are skipped. The real text is drawn last, over this halo.
            using (Brush bgb = new SolidBrush(Color.FromArgb(192, background)))
            {
                for (int i = -2; i <= 2; i++)
                {
                    for (int j = -1; j <= 1; j++)
                    {
                        if (i == 0 && j == 0)
                            continue;
                        if (Math.Abs(i * j) >= 2)
                            continue;
                        RectangleF rr = r;
                        rr.Offset(i, j);
                        Graphics.DrawString(text, font, bgb, rr);

                    }
                }
            }
            Graphics.DrawString(text, font, brush, r);
        }

        public void DrawString(string text, Font font, Brush brush, float x, float y, StringFormat format, Color background)
        {
            // Same ten-offset halo as the RectangleF overload, here shifting the point instead of
            // the rectangle.
            using (Brush bgb = new SolidBrush(Color.FromArgb(192, background)))
            {
                for (int i = -2; i <= 2; i++)
                {
                    for (int j = -1; j <= 1; j++)
                    {
                        if (i == 0 && j == 0)
                            continue;
                        if (Math.Abs(i * j) >= 2)
                            continue;
                        Graphics.DrawString(text, font, bgb, x + i, y + j, format);

                    }
                }
            }
            Graphics.DrawString(text, font, brush, x, y, format);
        }
    }
}
