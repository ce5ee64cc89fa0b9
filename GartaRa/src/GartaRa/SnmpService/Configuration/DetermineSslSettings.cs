/*
 * A versioned migration that turns a stored ConfigServerUrl into a UseSSL flag and then removes
 * the URL.
 */
using System;
using GartaRa.SnmpService.Manager;
using ILog = log4net.ILog;
using LogManager = log4net.LogManager;

namespace GartaRa.SnmpService.Configuration
{
    public class DetermineSslSettings : VersionedConfigurationMigration
    {
        public DetermineSslSettings(Version targetVersion) : base(targetVersion) { }

        protected override void UpgradeConfiguration(IKeyValueConfiguration configuration)
        {
            string configServerUrl = configuration.Get("ConfigServerUrl");

            if (configServerUrl != null)
            {
                bool useSsl = !configServerUrl.StartsWith("http:", StringComparison.OrdinalIgnoreCase);
                configuration.Set("UseSSL", useSsl);
                configuration.Remove("ConfigServerUrl");
            }
        }
    }
}
