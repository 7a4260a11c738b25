/*
 * Holds the plugin's fixed identifiers and settings as one static class that other code reads by
 * name.
 */
namespace ConfigManager
{
    public static class Ci
    {
        public const int PluginLicenseModuleId = 21016318;
        public const string SentryDsn = "https://SENTRY_KEY_PLACEHOLDER@sentry.vendor.example/80";
        public const string ElkUrl = "https://crm4rest.elk.vendor.example";
        public const string ReleaseType = "dev";
        /// <summary>
        /// This is the one settable static property here. The other members are const, so their
        /// values are compiled into the code that uses them, while this one can be reassigned at
        /// run time.
        /// </summary>
        public static string ReleaseVersion { get; set; } = "1.1.0.551760467";
        public const string ProjectName = "iiko-auto-closing";
        public const string SourceName = "plugin";
        public const string PluginName = "AutoClosingPlugin";
        public const string IikoUserPin = "PIN_PLACEHOLDER";
        public const string AutoClosingTypesName = "AutoClosing";
    }
}
