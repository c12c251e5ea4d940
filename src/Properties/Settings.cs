using System.Configuration;

namespace SolraRia.Properties
{
    /// <summary>
    /// The program's settings: the proxy list the fetchers read on every request, saved per user,
    /// and the address the update check asks.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// Proxies as host:port, one a line; empty connects directly.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string proxylist
        {
            get { return (string)this["proxylist"]; }
            set { this["proxylist"] = value; }
        }

        /// <summary>
        /// Answers with the newest version on its first line and the address of its file on the
        /// second.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("http://www.vendor.example/update/version.txt")]
        public string updateurl
        {
            get { return (string)this["updateurl"]; }
        }
    }
}
