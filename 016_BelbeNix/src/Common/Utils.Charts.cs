using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace BelbeNix.Common
{
    /// <summary>
    /// The rest of the shared helpers: the ones the charts use for their title texts, colours and
    /// the saved training-mode settings.
    /// </summary>
    public sealed partial class Utils
    {
        /// <summary>
        /// Writes a trace line for the developer; nothing is shown to the user.
        /// </summary>
        public static void debug(string message)
        {
            System.Diagnostics.Debug.WriteLine(message);
        }

        /// <summary>
        /// The argument list of an indicator in brackets, with each word cut short, e.g.
        /// "14, 3, Simple" gives "(14,3,Sim)"; no arguments give "".
        /// </summary>
        public static string abbrevIndecatorParams(string arguments)
        {
            if (arguments == null || arguments.Trim().Length == 0)
                return "";
            List<string> parts = new List<string>();
            foreach (string part in arguments.Split(','))
            {
                string text = part.Trim();
                double number;
                if (text.Length > 0 && !double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    text = BelbeNix.Utils.StringTools.MakeAcronym(text, 4);
                parts.Add(text);
            }
            return "(" + string.Join(",", parts.ToArray()) + ")";
        }

        /// <summary>
        /// A fixed-point format with as many decimals as the value shows, at most maxDecimals:
        /// 12.5 gives "F1", 0.1234 with 3 gives "F3".
        /// </summary>
        public static string getNumberFormat(decimal value, int maxDecimals)
        {
            int decimals = 0;
            decimal rest = Math.Abs(value) - Math.Truncate(Math.Abs(value));
            while (rest != 0 && decimals < maxDecimals)
            {
                rest *= 10;
                rest -= Math.Truncate(rest);
                decimals++;
            }
            return "F" + decimals;
        }

        /// <summary>
        /// The colour as HTML hex text, "#RRGGBB".
        /// </summary>
        public static string getHexColor(Color color)
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
        }

        /// <summary>
        /// Splits text with &lt;font color="..."&gt;...&lt;/font&gt; tags into coloured pieces; text
        /// outside the tags takes the given colour.
        /// </summary>
        public static List<TxtColor> getTxtColorList(string text, Color foreColor, Font font)
        {
            List<TxtColor> list = new List<TxtColor>();
            Regex tag = new Regex("<font\\s+color\\s*=\\s*[\"']?([^\"'>\\s]+)[\"']?\\s*>(.*?)</font>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            int pos = 0;
            foreach (Match m in tag.Matches(text))
            {
                if (m.Index > pos)
                    list.Add(new TxtColor(text.Substring(pos, m.Index - pos), foreColor, font));
                Color color = foreColor;
                try
                {
                    color = ColorTranslator.FromHtml(m.Groups[1].Value);
                }
                catch (Exception)
                {
                }
                list.Add(new TxtColor(m.Groups[2].Value, color, font));
                pos = m.Index + m.Length;
            }
            if (pos < text.Length)
                list.Add(new TxtColor(text.Substring(pos), foreColor, font));
            return list;
        }

        /// <summary>
        /// The text with its first letter in upper case; null stays null.
        /// </summary>
        public static string FirstLetterToUpper(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            return char.ToUpper(text[0]) + text.Substring(1);
        }

        /// <summary>
        /// The saved settings of the key, read from the user's settings folder the first time.
        /// </summary>
        public static object getSettings(BCSettings key)
        {
            if (Settings.trainingModeSettings == null)
            {
                Settings.trainingModeSettings = new TrainingModeSettings();
                string file = SettingsFile(key);
                if (File.Exists(file))
                {
                    try
                    {
                        using (Stream stream = File.OpenRead(file))
                            Settings.trainingModeSettings = (TrainingModeSettings)new XmlSerializer(typeof(TrainingModeSettings)).Deserialize(stream);
                    }
                    catch (InvalidOperationException)
                    {
                    }
                }
            }
            return Settings.trainingModeSettings;
        }

        /// <summary>
        /// Saves the settings of the key to the user's settings folder.
        /// </summary>
        public static void setSettings(BCSettings key)
        {
            object settings = getSettings(key);
            Directory.CreateDirectory(defaultSettingPath);
            using (Stream stream = File.Create(SettingsFile(key)))
                new XmlSerializer(settings.GetType()).Serialize(stream, settings);
        }

        private static string SettingsFile(BCSettings key)
        {
            return Path.Combine(defaultSettingPath, "TrainingMode.xml");
        }
    }

    /// <summary>
    /// The settings kept for the user between runs (see Utils.getSettings).
    /// </summary>
    public sealed class Settings
    {
        private Settings() {}

        public static TrainingModeSettings trainingModeSettings;
    }

    /// <summary>
    /// Training mode: the colour that shades the bars after the practice date.
    /// </summary>
    public class TrainingModeSettings
    {
        public int BG_R = 128;
        public int BG_G = 128;
        public int BG_B = 128;
    }

    /// <summary>
    /// A piece of text with its colour and font.
    /// </summary>
    public class TxtColor
    {
        public string Text;
        public Color Color;
        public Font Font;

        public TxtColor(string text, Color color, Font font)
        {
            Text = text;
            Color = color;
            Font = font;
        }
    }
}
