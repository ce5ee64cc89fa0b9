/*
 * A versioned migration that replaces an existing ApiKey entry with Configured = true; when there
 * is no ApiKey it changes nothing except the version stamp the base class writes.
 */
using System;
using GartaRa.SnmpService.Manager;
using ILog = log4net.ILog;
using LogManager = log4net.LogManager;

namespace GartaRa.SnmpService.Configuration
{
    public class ConvertApiKeyToConfiguredFlag : VersionedConfigurationMigration
    {
        public ConvertApiKeyToConfiguredFlag(Version version) : base(version) { }

        protected override void UpgradeConfiguration(IKeyValueConfiguration configuration)
        {
            if (configuration.Get("ApiKey") != null)
            {
                configuration.Set("Configured", true);
                configuration.Remove("ApiKey");
            }
        }
    }
}
