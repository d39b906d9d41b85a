/*
 * Small helpers: a fixed lookup of index symbols, and an adjustment of file names that match
 * reserved device names.
 */
namespace BelbeNix.BullCharts.Common {

    public sealed class Misc {
        private Misc() {
        }

        public static bool IsIndex(string symbol) {
            string[] indexes = new string[] {
                "XAO", "XDJ", "XEJ", "XFJ", "XFL", "XHJ", "XIJ", "XJO", "XKO", "XMD",
                "XMJ", "XNJ", "XPJ", "XSJ", "XSO", "XTJ", "XTL", "XTO", "XUJ", "XXJ"};

            // Exact, case-sensitive comparison against a list of twenty codes.
            foreach (string str in indexes) {
                if (str == symbol) {
                    return true;
                }
            }

            return false;
        }

        public static string MakeValidIntelliChartsFileName(string fileName) {
            if (fileName == null || fileName.Trim().Length == 0) {
                return "Untitled";
            }

            string result = fileName;
            string upperFileName = result.ToUpper();

            if (result.Length == 0) {
                result = "Untitled";
            }

            // Compared in upper case, so "con" becomes "con_Z".
            if (upperFileName == "AUX" || upperFileName == "PRN" || upperFileName == "NUL" || upperFileName == "CON") {
                result += "_Z";
            }

            // This check uses result itself, so only upper-case prefixes match. "COM1" becomes
            // "COM1_Z", while "COM12" is left alone.
            if (result.StartsWith("LPT") || result.StartsWith("COM")) {
                if (result.Length == 4 && char.IsDigit(result, 3)) {
                    result += "_Z";
                }
            }

            return result;
        }
    }
}
