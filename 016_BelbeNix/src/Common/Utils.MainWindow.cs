using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using BelbeNix.ChartsFramework;

namespace BelbeNix.Common
{
    /// <summary>
    /// The helpers the main window uses: sizes of its icons and texts, the colours of added
    /// securities, e-mail, and what it keeps for the other parts at start-up.
    /// </summary>
    public sealed partial class Utils
    {
        /// <summary>
        /// Most securities that are added to one chart at a time.
        /// </summary>
        public static int maxSecAddedToChart = 20;

        /// <summary>
        /// The main window's AppRoot, set once the window is built.
        /// </summary>
        public static object AppRoot;

        /// <summary>
        /// The securities of the MetaStock folders, filled when the MetaStock source loads.
        /// </summary>
        public static List<MetaStockMetaData> MetaStockMetaDataList = new List<MetaStockMetaData>();

        /// <summary>
        /// Colour of a sector index drawn on a chart.
        /// </summary>
        public static Color sectorColor = Color.DarkOrange;

        private static readonly Color[] _colors =
        {
            Color.Blue, Color.Red, Color.Green, Color.DarkOrange, Color.Purple, Color.Teal, Color.Brown,
            Color.Magenta, Color.Olive, Color.Navy, Color.Maroon, Color.DarkCyan, Color.Goldenrod,
            Color.SlateGray, Color.DeepPink, Color.ForestGreen, Color.Chocolate, Color.RoyalBlue,
            Color.Crimson, Color.DarkViolet
        };

        /// <summary>
        /// Number of colours in the palette of added securities.
        /// </summary>
        public static int totalColors()
        {
            return _colors.Length;
        }

        /// <summary>
        /// The palette colour of the n-th added security; the palette repeats.
        /// </summary>
        public static Color getColorByIndex(int index)
        {
            return _colors[Math.Abs(index) % _colors.Length];
        }

        /// <summary>
        /// Height in pixels of icons and rows sized to the screen's text.
        /// </summary>
        public static int FontSize()
        {
            return (int)(16 * dpiScale);
        }

        /// <summary>
        /// Size of the images of the menu and tool bar items.
        /// </summary>
        public static Size imageFixedSize
        {
            get { return new Size(FontSize(), FontSize()); }
        }

        /// <summary>
        /// Size of the text drawn in the default font.
        /// </summary>
        public static Size getFontSizeOfTxt(string text)
        {
            return TextRenderer.MeasureText(text, SystemFonts.DefaultFont);
        }

        /// <summary>
        /// Whether the program runs as a 64-bit process.
        /// </summary>
        public static bool is64Bit()
        {
            return IntPtr.Size == 8;
        }

        /// <summary>
        /// Whether PDF news reports open in the user's own PDF reader (the "PdfReader" setting).
        /// </summary>
        public static bool openPdfOutside
        {
            get
            {
                try
                {
                    using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\CydeTo\BullCharts"))
                    {
                        object value = key == null ? null : key.GetValue("PdfReader");
                        bool result;
                        return value != null && bool.TryParse(value.ToString(), out result) && result;
                    }
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Makes sure the settings folder exists before the windows read their settings from it.
        /// </summary>
        public static void HouseWorkDuringStartUpProcess()
        {
            try
            {
                System.IO.Directory.CreateDirectory(defaultSettingPath);
            }
            catch { }
        }

        /// <summary>
        /// Whether the text has the form name@domain.tld.
        /// </summary>
        public static bool IsEmailValid(string email)
        {
            return email != null && Regex.IsMatch(email.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        /// <summary>
        /// Drops the characters XML 1.0 does not allow, so a file with them can still be parsed.
        /// </summary>
        public static string removeInvalidXmlCharacter(string text)
        {
            StringBuilder sb = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                if (c == 0x9 || c == 0xA || c == 0xD || (c >= 0x20 && c <= 0xD7FF) || (c >= 0xE000 && c <= 0xFFFD) || char.IsSurrogate(c))
                    sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Opens a new message in the user's e-mail program with the subject and text; a file to
        /// send is named in the text for the user to attach.
        /// </summary>
        public static void sendEmail(string subject, string body, string attachment)
        {
            if (!string.IsNullOrEmpty(attachment))
                body += "\r\n\r\nAttachment: " + attachment;
            string mailto = "mailto:?subject=" + Uri.EscapeDataString(subject) + "&body=" + Uri.EscapeDataString(body);
            try
            {
                Process.Start(mailto);
            }
            catch (Exception e)
            {
                MessageBox.Show("Could not open the e-mail program: " + e.Message, subject, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }
}
