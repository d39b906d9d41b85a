using Microsoft.Win32;

namespace BelbeNix.Controls {
    /// <summary>
    /// Reads, writes and deletes single registry values below a hive, by key path and value name.
    /// </summary>
    public class RegistryUtils {

        /// <summary>
        /// Returns the value, or defaultValue when the key or the value is absent.
        /// </summary>
        public static object GetRegValue(RegistryKey hive, string path, string name, object defaultValue) {
            using (RegistryKey key = hive.OpenSubKey(path)) {
                if (key == null)
                    return defaultValue;
                return key.GetValue(name, defaultValue);
            }
        }

        /// <summary>
        /// Writes the value, creating the key when it is absent.
        /// </summary>
        public static void SetRegValue(RegistryKey hive, string path, string name, object value) {
            using (RegistryKey key = hive.CreateSubKey(path)) {
                key.SetValue(name, value);
            }
        }

        /// <summary>
        /// Deletes the value; a missing key or value throws only when throwOnMissingValue is set.
        /// </summary>
        public static void DeleteValue(RegistryKey hive, string path, string name, bool throwOnMissingValue) {
            using (RegistryKey key = hive.OpenSubKey(path, true)) {
                if (key == null) {
                    if (throwOnMissingValue)
                        throw new System.ArgumentException("Registry key not found: " + path);
                    return;
                }
                key.DeleteValue(name, throwOnMissingValue);
            }
        }
    }
}
