using System;

namespace GartaRa.Data.Remote
{
    /// <summary>
    /// The agent's own settings. Property names are the keys of the settings file.
    /// </summary>
    public class AgentSettings
    {
        /// <summary>
        /// The settings used when the settings file cannot be read: the same defaults as for
        /// missing keys, a new instance on every call.
        /// </summary>
        public static AgentSettings Default => new AgentSettings
        {
            Connection = new AgentConnectionSettings
            {
                Proxy = new AgentProxySettings(),
                UseSSL = true,
                Smtp = new AgentSmtpSettings { SmtpPort = 25 }
            },
            EnableAutoUpdate = true,
            UiCultureCode = "en",
            ListenOnUrls = "http://0.0.0.0:36616"
        };

        public AgentConnectionSettings Connection { get; set; }

        public Guid DataCollectorId { get; set; }

        public bool IsConfigured { get; set; }

        public Guid AccountId { get; set; }

        public bool EnableAutoUpdate { get; set; }

        public string UiCultureCode { get; set; }

        public string Password { get; set; }

        public string ListenOnUrls { get; set; }

        public string UsmUsername { get; set; }

        public string UsmPrivPasswordHash { get; set; }

        public string UsmAuthPasswordHash { get; set; }

        public string UsmPrivPasswordSalt { get; set; }

        public string UsmAuthPasswordSalt { get; set; }

        public string ContextName { get; set; }

        public string Communities { get; set; }

        public bool EnableDotTraceProfiler { get; set; }
    }

    public class AgentConnectionSettings
    {
        public Guid? LocationId { get; set; }

        public AgentProxySettings Proxy { get; set; }

        public bool UseSSL { get; set; }

        public bool ForceTls12 { get; set; }

        public bool EnableSmtpReports { get; set; }

        public string EmailReportsReceiver { get; set; }

        public bool UseGrpc { get; set; }

        public AgentSmtpSettings Smtp { get; set; }
    }

    public class AgentSmtpSettings
    {
        public string SmtpServer { get; set; }

        public int SmtpPort { get; set; }

        /// <summary>
        /// DOMAIN\user or user.
        /// </summary>
        public string User { get; set; }

        public string Password { get; set; }

        public bool UseSsl { get; set; }

        public string DefaultSender { get; set; }
    }
}
