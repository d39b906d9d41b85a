/*
 * Reads saved setting values from the current user's registry through an in-memory string cache
 * and converts them to the type the caller asks for. Cache keys are the cache key plus "|" plus
 * the setting name. A lookup that misses reads the registry once and caches the result, including
 * null for a missing value. DefaultItem calls SetCachedValue and DeleteCachedValue to keep the
 * cache in step with its registry writes and deletes.
 */
namespace BelbeNix.BullCharts.Common {
    using System;
    using System.Collections.Specialized;
    using System.Drawing;

    using BelbeNix.Controls;
    using BelbeNix.Data;
    using BelbeNix.Utils;

    public sealed class Defaults {

        /// <summary>
        /// StringDictionary treats keys case-insensitively. A stored null marks a value already
        /// known to be absent from the registry.
        /// </summary>
        private static StringDictionary _regCache = new StringDictionary();

        private Defaults() {
        }

        public static object GetDefault(string registryKey, string cacheKey, Setting setting, Type type, object defaultValue) {
            return GetDefault(registryKey, cacheKey, setting, type, false, defaultValue);
        }

        /// <summary>
        /// Any failure falls through to return defaultValue: a missing value, a parse error, or an
        /// unlisted type. The empty catch also swallows the ApplicationException thrown for
        /// unhandled types. With forceFactoryDefault set, neither the cache nor the registry is
        /// consulted.
        /// </summary>
        public static object GetDefault(string registryKey, string cacheKey, Setting setting, Type type,
            bool forceFactoryDefault, object defaultValue) {

            if (!forceFactoryDefault) {
                string value = GetCachedValue(registryKey, cacheKey, setting);

                if (value != null) {
                    try {
                        // Enum types are parsed here by name, ignoring case, before any of the
                        // type checks below are reached.
                        if (type.IsEnum) {
                            return Enum.Parse(type, value, true);
                        }

                        if (type == typeof(string)) {
                            return value;
                        }

                        if (type == typeof(float)) {
                            return float.Parse(value);
                        }

                        if (type == typeof(double)) {
                            return double.Parse(value);
                        }

                        if (type == typeof(Dash)) {
                            return Dash.Parse(value);
                        }

                        if (type == typeof(FontInfo)) {
                            return FontInfo.Parse(value);
                        }

                        if (type == typeof(int)) {
                            return int.Parse(value);
                        }

                        if (type == typeof(bool)) {
                            return bool.Parse(value);
                        }

                        // Colors come back from the ARGB integer written by
                        // DefaultItem.SaveAsDefaultSettings, so "-65536" yields opaque red, and
                        // ChangeToKnownColor is then applied.
                        if (type == typeof(Color)) {
                            return ColorUtils.ChangeToKnownColor(Color.FromArgb(int.Parse(value)));
                        }

                        if (type == typeof(Period)) {
                            return Enum.Parse(typeof(Period), value);
                        }

                        if (type == typeof(System.Windows.Forms.SortOrder)) {
                            return Enum.Parse(typeof(System.Windows.Forms.SortOrder), value);
                        }

                        if (type == typeof(PriceField)) {
                            return Enum.Parse(typeof(PriceField), value);
                        }

                        if (type == typeof(AlertSetting)) {
                            return EnumUtils.ParseAlertSetting(value);
                        }

                        if (type == typeof(AlertMethod)) {
                            return EnumUtils.ParseAlertMethod(value);
                        }

                        if (type == typeof(AlertDataSource)) {
                            return EnumUtils.ParseAlertDataSource(value);
                        }

                        if (type == typeof(ConditionType)) {
                            return EnumUtils.ParseConditionType(value);
                        }

                        throw new ApplicationException("Unhandled type");
                    }
                    catch {
                    }
                }
            }

            return defaultValue;
        }

        public static void DeleteCachedValue(string cacheKey, Setting setting) {
            string key = cacheKey + "|" + setting.ToString();

            if (_regCache.ContainsKey(key)) {
                _regCache.Remove(key);
            }
        }

        public static void SetCachedValue(string cacheKey, Setting setting, object value) {
            string key = cacheKey + "|" + setting.ToString();

            if (value == null) {
                _regCache[key] = null;
            }
            else {
                _regCache[key] = value.ToString();
            }
        }

        public static string GetCachedValue(string registryKey, string cacheKey, Setting setting) {
            // For IndicatorPlot, the whole registry key becomes the cache key unless its last
            // segment is already IndicatorPlot. Example: "A\IndicatorPlot" keeps
            // "IndicatorPlot|Color", while "A\Rsi" caches under "A\Rsi|Color". Plots stored under
            // different keys therefore do not share an entry.
            if (cacheKey == "IndicatorPlot") {
                string[] pieces = registryKey.Split('\\');
                if (pieces[pieces.Length - 1] != cacheKey) {
                    cacheKey = registryKey;
                }
            }

            string key = cacheKey + "|" + setting.ToString();

            // On a miss the registry is read and the result cached even when it is null. An absent
            // value is then not looked up again until DeleteCachedValue removes the entry.
            if (!_regCache.ContainsKey(key)) {
                string value = BelbeNix.Controls.RegistryUtils.GetRegValue(Microsoft.Win32.Registry.CurrentUser,
                    registryKey, setting.ToString(), null) as string;

                _regCache[key] = value;

                return value;
            }

            return _regCache[key];
        }
    }
}
