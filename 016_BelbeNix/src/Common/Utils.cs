using System;
using System.Globalization;
using System.IO;
using System.Threading;

namespace BelbeNix.Common
{
    /// <summary>
    /// Shared helpers: screen scale, settings folder, number parsing and file clean-up.
    /// </summary>
    public sealed partial class Utils
    {
        private Utils() {}

        /// <summary>
        /// Factor for sizes drawn in pixels; the main window sets it at start-up, 1 means 96 DPI.
        /// </summary>
        public static float dpiScale = 1;

        /// <summary>
        /// Whether daily data fills weekdays with no trading (holidays) with the previous close;
        /// the active chart sets it from its time axis.
        /// </summary>
        public static bool ShowHolidays = true;

        /// <summary>
        /// The first Monday-to-Friday day after the date; Friday gives the next Monday.
        /// </summary>
        public static DateTime getNextWeekDay(DateTime date)
        {
            date = date.AddDays(1);
            while (date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday)
                date = date.AddDays(1);
            return date;
        }

        /// <summary>
        /// The folder that holds the user's settings files, such as the grids' column widths.
        /// </summary>
        public static string defaultSettingPath
        {
            get { return System.Windows.Forms.Application.UserAppDataPath; }
        }

        /// <summary>
        /// Reads a whole number from text; text that is not one gives 0.
        /// </summary>
        public static int getInt(string value)
        {
            int result;
            if (value == null || !int.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
                return 0;
            return result;
        }

        /// <summary>
        /// Reads a decimal from a value of any kind (text, number, JSON value); anything that is
        /// not a number gives 0.
        /// </summary>
        public static decimal getDecimal(object value)
        {
            decimal result;
            if (value == null || !decimal.TryParse(value.ToString().Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out result))
                return 0;
            return result;
        }

        /// <summary>
        /// Writes a large number in short form with the given decimals: K for thousands, M for
        /// millions, B for billions (1234567 with one decimal gives "1.2M").
        /// </summary>
        public static string AbbrevNumber(decimal value, int decimals)
        {
            string[] suffixes = { "", "K", "M", "B", "T" };
            int i = 0;
            while (Math.Abs(value) >= 1000 && i < suffixes.Length - 1)
            {
                value /= 1000;
                i++;
            }
            return Math.Round(value, decimals).ToString("N" + decimals, CultureInfo.InvariantCulture) + suffixes[i];
        }

        /// <summary>
        /// Turns a JSON reply into an object read with dynamic member and index access: an
        /// object, an array of objects, or a plain value.
        /// </summary>
        public static object ConvertJsonStringToDynamic(string json)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject(json);
        }

        /// <summary>
        /// Makes the thread's number format use '.' for decimals and ',' for thousands, so the
        /// comma only ever separates place values in numbers written afterwards.
        /// </summary>
        public static void CommaIsPlaceValue()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            if (culture.NumberFormat.NumberDecimalSeparator == "." && culture.NumberFormat.NumberGroupSeparator == ",")
                return;
            culture = (CultureInfo)culture.Clone();
            culture.NumberFormat.NumberDecimalSeparator = ".";
            culture.NumberFormat.NumberGroupSeparator = ",";
            culture.NumberFormat.CurrencyDecimalSeparator = ".";
            culture.NumberFormat.CurrencyGroupSeparator = ",";
            Thread.CurrentThread.CurrentCulture = culture;
        }

        /// <summary>
        /// Deletes a folder with everything in it, read-only files included.
        /// </summary>
        public static void DeleteDirectory(string path)
        {
            foreach (string file in Directory.GetFiles(path))
            {
                File.SetAttributes(file, FileAttributes.Normal);
                File.Delete(file);
            }
            foreach (string folder in Directory.GetDirectories(path))
                DeleteDirectory(folder);
            Directory.Delete(path, false);
        }

        /// <summary>
        /// A copy of the image list with its images drawn at the given size (for high-DPI screens).
        /// </summary>
        public static System.Windows.Forms.ImageList resizeImagelist(System.Windows.Forms.ImageList images, System.Drawing.Size size)
        {
            System.Windows.Forms.ImageList result = new System.Windows.Forms.ImageList();
            result.ColorDepth = images.ColorDepth;
            result.TransparentColor = images.TransparentColor;
            result.ImageSize = size;
            foreach (System.Drawing.Image image in images.Images)
                result.Images.Add(new System.Drawing.Bitmap(image, size));
            return result;
        }

        /// <summary>
        /// Text colour that reads on the background: dark on light colours, light on dark ones;
        /// selected text is set a little apart (grey 90 or white instead of black or grey 200).
        /// </summary>
        public static System.Drawing.Color ContrastColor(System.Drawing.Color background, bool selected)
        {
            double darkness = 1 - (0.299 * background.R + 0.587 * background.G + 0.114 * background.B) / 255;
            int value = darkness < 0.5 ? (selected ? 90 : 0) : (selected ? 255 : 200);
            return System.Drawing.Color.FromArgb(value, value, value);
        }
    }
}
