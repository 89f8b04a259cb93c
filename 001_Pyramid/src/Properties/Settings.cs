namespace Pyramid.Properties {
    using System.Collections.Specialized;
    using System.Configuration;

    /// <summary>Inställningarna i Web.config:s applicationSettings/Pyramid.Properties.Settings.</summary>
    internal sealed class Settings : ApplicationSettingsBase {
        /// <summary>
        /// Synchronized wraps the shared instance so that concurrent requests can read settings
        /// from it.
        /// </summary>
        private static Settings defaultInstance = (Settings) Synchronized(new Settings());

        public static Settings Default {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Application-scoped settings have no setters; they change only in Web.config.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("localhost")]
        public string WtsHostNameOrAddress {
            get { return (string) this["WtsHostNameOrAddress"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("8800")]
        public int WtsPort {
            get { return (int) this["WtsPort"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"Data Source=|DataDirectory|\log.sdf")]
        public string ConnectionString {
            get { return (string) this["ConnectionString"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("False")]
        public bool AllowFileTransfer {
            get { return (bool) this["AllowFileTransfer"]; }
        }

        /// <summary>
        /// By default only the local IPv4 and IPv6 loopback addresses may read the log; RequestLog
        /// also accepts a listed host name.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("<ArrayOfString><string>127.0.0.1</string><string>::1</string></ArrayOfString>")]
        public StringCollection AllowAccessToLog {
            get { return (StringCollection) this["AllowAccessToLog"]; }
        }
    }
}
