/*
 * Declares the saved user options as typed properties over ApplicationSettingsBase, each backed by
 * the settings store under a string key. Every property casts the stored object to its declared
 * type. A value not yet saved comes from its DefaultSettingValue text, converted to that type.
 * Default is the single shared instance, so all reads and writes through it see the same values,
 * and nothing is written back until Save is called on it.
 */
using System.Globalization;
using System.Configuration;

namespace SSDWidget.Properties
{
    /// <summary>
    /// The user's settings. MainWindow applies the portable provider to Default, so they are read
    /// from and saved to setting.config beside the program.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized returns a thread-safe wrapper, so threads other than the UI thread may also
        /// read and write it.
        /// </summary>
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("en-US")]
        public CultureInfo DefaultCulture
        {
            // The indexer key must equal the property name, because ApplicationSettingsBase finds
            // the setting by that name; a mismatch throws SettingsPropertyNotFoundException. The
            // "en-US" default is converted to a CultureInfo. CulturesHelper compares its
            // ToString() with "ja-JP", so any other culture loads English.
            get { return (CultureInfo)this["DefaultCulture"]; }
            set { this["DefaultCulture"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool InitialLanguage
        {
            get { return (bool)this["InitialLanguage"]; }
            set { this["InitialLanguage"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool isFirstStartupSetting
        {
            // This defaults to True, so a fresh setting.config reports a first start until False
            // is stored.
            get { return (bool)this["isFirstStartupSetting"]; }
            set { this["isFirstStartupSetting"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string IPSetting
        {
            get { return (string)this["IPSetting"]; }
            set { this["IPSetting"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string UserNameSetting
        {
            get { return (string)this["UserNameSetting"]; }
            set { this["UserNameSetting"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string PassowrdSetting
        {
            // The key keeps the property's spelling. Correcting only one of them breaks the
            // lookup, and correcting both leaves values saved under the old key unread.
            get { return (string)this["PassowrdSetting"]; }
            set { this["PassowrdSetting"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string PlatformSetting
        {
            get { return (string)this["PlatformSetting"]; }
            set { this["PlatformSetting"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string GroupSetting
        {
            get { return (string)this["GroupSetting"]; }
            set { this["GroupSetting"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int PortSetting
        {
            get { return (int)this["PortSetting"]; }
            set { this["PortSetting"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public int CheckStatusTimeSetting
        {
            get { return (int)this["CheckStatusTimeSetting"]; }
            set { this["CheckStatusTimeSetting"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool isStartupSetting
        {
            get { return (bool)this["isStartupSetting"]; }
            set { this["isStartupSetting"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool isMinimizeSetting
        {
            get { return (bool)this["isMinimizeSetting"]; }
            set { this["isMinimizeSetting"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool isConnectSetting
        {
            get { return (bool)this["isConnectSetting"]; }
            set { this["isConnectSetting"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LogPathSetting
        {
            get { return (string)this["LogPathSetting"]; }
            set { this["LogPathSetting"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool isCheckStatusSetting
        {
            get { return (bool)this["isCheckStatusSetting"]; }
            set { this["isCheckStatusSetting"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool isAutoSaveSetting
        {
            get { return (bool)this["isAutoSaveSetting"]; }
            set { this["isAutoSaveSetting"] = value; }
        }
    }
}
