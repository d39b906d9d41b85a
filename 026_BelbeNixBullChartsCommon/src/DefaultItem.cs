/*
 * Holds one user-adjustable setting with three values: the live value, the saved custom default
 * and the factory default. It moves values between them. SaveAsDefaultSettings writes the live
 * value to the current user's registry and to the shared cache in Defaults. RestoreDefaultSettings
 * removes both and falls back to the factory value, and LoadCustomDefaults copies the saved
 * default into the live value. ToString builds the label shown to the user, prefixed by Name when
 * Name is non-empty.
 */
namespace BelbeNix.BullCharts.Common {
    using System;

    public class DefaultItem {
        public string Name;
        public Setting Setting;
        /// <summary>
        /// CurrentValue is the value in effect now. CurrentDefault is the saved custom default, or
        /// the caller's default when nothing was saved. FactoryDefault is what
        /// RestoreDefaultSettings falls back to.
        /// </summary>
        public object CurrentValue;
        public object CurrentDefault;
        public object FactoryDefault;
        public Type Type;
        /// <summary>
        /// RegistryKey is the subkey under the current user's hive that holds the saved value.
        /// CacheKey, joined with the setting name, forms the key into the cache in Defaults.
        /// </summary>
        public string RegistryKey;
        public string CacheKey;
        public object CustomData;

        /// <summary>
        /// Delegates with an empty Name, so ToString adds no prefix.
        /// </summary>
        public DefaultItem(Setting setting, Type type, object current, object curDef, object factDef, string registryKey,
            string cacheKey) : this(string.Empty, setting, type, current, curDef, factDef, registryKey, cacheKey) {
        }

        public DefaultItem(string name, Setting setting, Type type, object current, object curDef, object factDef,
            string registryKey, string cacheKey) {
            Name = name;
            Setting = setting;
            CurrentValue = current;
            CurrentDefault = curDef;
            FactoryDefault = factDef;
            Type = type;
            RegistryKey = registryKey;
            CacheKey = cacheKey;
        }

        public override string ToString() {
            // Example: Name "Upper" with Setting.Opacity gives "Upper : Transparency".
            string prefix = Name == string.Empty ? string.Empty : (Name + " : ");

            switch (Setting) {
                case Setting.Opacity:
                    return prefix + "Transparency";
                case Setting.Interact:
                    return prefix + "Triangles interact";
                case Setting.LinRegFactor:
                    return prefix + "Std Devs";
                case Setting.MidCycle:
                    return prefix + "Show mid cycle";
                case Setting.TickType:
                    return prefix + "Counted by";
                case Setting.AlwaysSnap:
                    return prefix + "Snap to data";
                case Setting.MultiPane:
                    return prefix + "Show on all panes";
                case Setting.ExtendBackward:
                    return prefix + "Extend left";
                case Setting.ExtendForward:
                    return prefix + "Extend right";
                case Setting.PriceField:
                    return prefix + "Price Type";
                case Setting.AlertMethod:
                    return prefix + "Alert Method";
                case Setting.AlertSetting:
                    return prefix + "Alert Setting";
                case Setting.TriggeredColor:
                    return prefix + "Triggered Color";
                case Setting.TriggeredLineStyle:
                    return prefix + "Triggered LineStyle";
                case Setting.TriggeredThickness:
                    return prefix + "Triggered Thickness";
                case Setting.AnchorToDate:
                    return prefix + "Anchor to date";
                case Setting.PenInfoArrayXmlStr:
                    return prefix + "Line Styles";
                default:
                    // Other settings are labelled by splitting the enum name at capitals. Each
                    // capital after the first character gets a space and is lower-cased, so
                    // "LineStyle" becomes "Line style".
                    string result = string.Empty;
                    string name = Setting.ToString();

                    foreach (char c in name) {
                        char ch = c;
                        if (char.IsUpper(c) && result != string.Empty) {
                            result += " ";
                            ch = char.ToLower(c);
                        }
                        result += ch.ToString();
                    }

                    return prefix + result;
            }
        }

        public void LoadCustomDefaults() {
            CurrentValue = CurrentDefault;
        }

        public void SaveAsDefaultSettings() {
            string currentValue;

            // Colors are stored as their ARGB integer, so opaque red 0xFFFF0000 is saved as
            // "-65536", which Defaults.GetDefault reads back with Color.FromArgb. Other values use
            // ToString, so CurrentValue must not be null here.
            if (CurrentValue is System.Drawing.Color) {
                currentValue = ((System.Drawing.Color)CurrentValue).ToArgb().ToString();
            }
            else {
                currentValue = CurrentValue.ToString();
            }

            // The registry value name is the setting's enum name. Writing the same string to the
            // cache afterwards lets later Defaults lookups see the new value without reading the
            // registry again.
            BelbeNix.Controls.RegistryUtils.SetRegValue(Microsoft.Win32.Registry.CurrentUser, RegistryKey,
                Setting.ToString(), currentValue);

            Defaults.SetCachedValue(CacheKey, Setting, currentValue);
        }

        public void RestoreDefaultSettings() {
            BelbeNix.Controls.RegistryUtils.DeleteValue(Microsoft.Win32.Registry.CurrentUser, RegistryKey,
                Setting.ToString(), false);

            // Dropping the cache entry makes the next lookup read the registry again.
            // CurrentDefault is left unchanged by this method.
            Defaults.DeleteCachedValue(CacheKey, Setting);
            CurrentValue = FactoryDefault;
        }
    }
}
