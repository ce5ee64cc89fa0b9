using System;

namespace GartaRa.SnmpService
{
    /// <summary>
    /// The agent's process-wide settings, read from the application settings file
    /// (GartaRa.dll.config, shipped as GartaRa/App.config). A key that is absent falls back
    /// to the default given here. The per-install settings (location, UseSSL, proxy, ...) live in
    /// the file at ConfigurationFilePath instead.
    /// </summary>
    public class SystemSettings : GartaRa.AutoUpdater.SystemSettings
    {
        /// <summary>
        /// Milliseconds a poll table stays cached.
        /// </summary>
        public static int GetPollTableCacheDuration()
        {
            return GetInt("PollTableCacheDuration", 3600000);
        }

        public static string ModelsDirectoryApiEndpoint => Get("ModelsDirectoryApiEndpoint", "http://localhost:5080/models/");

        /// <summary>
        /// Ends with "/", so paths can be appended.
        /// </summary>
        public static string GetAgentServerApiEndpoint(bool useSsl)
        {
            return GetUrlWithCorrectSSLSetting(new Uri(Get("AgentServerApiEndpoint", "http://localhost:5080/")), useSsl).ToString();
        }

        /// <summary>
        /// Ends with "/"; CloudMibwalkApi appends "Settings/?locationId=...".
        /// </summary>
        public static Uri GetCloudMibwalkApiUrl(bool useSsl)
        {
            return GetUrlWithCorrectSSLSetting(new Uri(Get("CloudMibwalkApiUrl", "http://localhost:5080/cloud/")), useSsl);
        }

        public static Uri GetConfigServiceUri(bool useSsl)
        {
            return GetUrlWithCorrectSSLSetting(new Uri(Get("ConfigServiceUri", "http://localhost:5080/AgentConfigService.svc")), useSsl);
        }

        public static TimeSpan AutoUpdateCheckingInterval => GetTimeSpan("AutoUpdateCheckingInterval", TimeSpan.FromHours(1));

        /// <summary>
        /// The per-install settings file. A relative path in the settings file is resolved by
        /// Program against the data directory before anything reads it.
        /// </summary>
        public static string ConfigurationFilePath { get; set; } = Get("ConfigurationFilePath", "agent-config.json");

        /// <summary>
        /// Receiver of e-mailed reports when the per-install settings name none.
        /// </summary>
        public static string EmailReportsReceiver => Get("EmailReportsReceiver", "");

        /// <summary>
        /// Used by Program when the command line names no data directory.
        /// </summary>
        public static string DataDirectory => Get("DataDirectory", "data");
    }
}
