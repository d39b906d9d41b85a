/*
 * Converts between strings and the alert, condition and drawing types used in settings. The alert
 * and condition Parse methods fall back to a fixed value instead of throwing. The display helpers
 * fall back to the enum name. The attribute parsers accept loose text, such as hatch names with
 * spaces and colors as hex, CSS rgb() or names, and return a default when the text is not
 * understood.
 */
namespace BelbeNix.BullCharts.Common {
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Globalization;

    using BelbeNix.Controls;

    public class EnumUtils {

        private EnumUtils() {
        }

        /// <summary>
        /// Parsing is by exact, case-sensitive name. Null, empty or unknown text gives AlertOnce.
        /// </summary>
        public static AlertSetting ParseAlertSetting(string value) {
            try {
                return (AlertSetting)Enum.Parse(typeof(AlertSetting), value);
            }
            catch {
                return AlertSetting.AlertOnce;
            }
        }

        /// <summary>
        /// Unknown or empty text gives EOD.
        /// </summary>
        public static AlertDataSource ParseAlertDataSource(string value) {
            try {
                return (AlertDataSource)Enum.Parse(typeof(AlertDataSource), value);
            }
            catch {
                return AlertDataSource.EOD;
            }
        }

        /// <summary>
        /// Unknown or empty text gives None.
        /// </summary>
        public static AlertMethod ParseAlertMethod(string value) {
            try {
                return (AlertMethod)Enum.Parse(typeof(AlertMethod), value);
            }
            catch {
                return AlertMethod.None;
            }
        }

        /// <summary>
        /// Unknown or empty text gives GreaterThan.
        /// </summary>
        public static ConditionType ParseConditionType(string value) {
            try {
                return (ConditionType)Enum.Parse(typeof(ConditionType), value);
            }
            catch {
                return ConditionType.GreaterThan;
            }
        }

        /// <summary>
        /// Enum values without a case here are shown by their name.
        /// </summary>
        public static string GetConditionSymbol(ConditionType condition) {
            switch (condition) {
                case ConditionType.Equal:
                    return "=";
                case ConditionType.GreaterEqual:
                    return ">=";
                case ConditionType.GreaterThan:
                    return ">";
                case ConditionType.LessEqual:
                    return "<=";
                case ConditionType.LessThan:
                    return "<";
                case ConditionType.NotEqual:
                    return "!=";
                default:
                    return condition.ToString();
            }
        }

        public static string GetAlertSettingString(AlertSetting alertSetting) {
            switch (alertSetting) {
                case AlertSetting.AlertOnce:
                    return "Once";
                case AlertSetting.AlertEverytime:
                    return "Everytime";
                default:
                    return alertSetting.ToString();
            }
        }

        #region Parsing Set Attribute

        public static HatchStyle ParseHatchAttribute(string hatch) {

            // Spaces are removed and case is ignored, so "Diagonal Cross" parses to
            // HatchStyle.DiagonalCross. "solid" and any unknown text give Cross.
            hatch = hatch.Replace(" ", "").ToLower();
            if (hatch == "solid") {
                return HatchStyle.Cross;
            }

            try {
                return (HatchStyle)Enum.Parse(typeof(HatchStyle), hatch, true);
            }
            catch {
                // Not a HatchStyle
            }

            return HatchStyle.Cross;
        }

        public static Color ParseColorAttribute(string color, Color defColor) {

            if (color == null) {
                return defColor;
            }

            Color parsedColor = Color.Empty;
            // Spaces are stripped and the text lower-cased before it is matched against any of the
            // three forms.
            color = color.Replace(" ", "").ToLower();

            if (color.Length > 0 && color.Substring(0, 1) == "#") {

                // Possiblly RGB Hex
                try {
                    color = color.Substring(1);

                    // Three-digit hex doubles each digit, so "#f0a" becomes "ff00aa", giving (255,
                    // 0, 170). Any other length under six makes Substring throw, which leaves the
                    // default. Digits past the sixth are ignored.
                    if (color.Length == 3) {
                        color = string.Format("{0}{0}{1}{1}{2}{2}", color[0], color[1], color[2]);
                    }

                    int red = int.Parse(color.Substring(0, 2), NumberStyles.HexNumber);
                    int green = int.Parse(color.Substring(2, 2), NumberStyles.HexNumber);
                    int blue = int.Parse(color.Substring(4, 2), NumberStyles.HexNumber);

                    parsedColor = Color.FromArgb(red, green, blue);
                }
                catch {
                    // Not Hex RGB
                }
            }
            else if (color.Length > 10 && color.Substring(0, 4) == "rgb(" && color.Split(',').Length == 3) {

                // Possibly RGB CSS
                try {
                    string[] rgb = color.Substring(4, color.Length - 5).Split(',');

                    int red = int.Parse(rgb[0]);
                    int green = int.Parse(rgb[1]);
                    int blue = int.Parse(rgb[2]);

                    // Components outside 0 to 255 make FromArgb throw, which leaves the default.
                    parsedColor = Color.FromArgb(red, green, blue);
                }
                catch {
                    // Not CSS RGB
                }
            }
            else {

                // Possibly Color name
                Color parsedNamedColor = Color.FromName(color);

                if (parsedNamedColor.A != 0) {
                    parsedColor = parsedNamedColor;
                }
            }

            if (parsedColor == Color.Empty) {
                parsedColor = defColor;
            }

            return parsedColor;
        }

        /// <summary>
        /// Parses the ARGB integer form used for saved settings. Unlike ParseColorAttribute, it
        /// returns Color.Empty on failure instead of a caller-supplied default.
        /// </summary>
        public static Color ParseColorSetting(string colorString) {
            try {
                return ColorUtils.ChangeToKnownColor(Color.FromArgb(int.Parse(colorString)));
            }
            catch {
                return Color.Empty;
            }
        }
        #endregion
    }
}
