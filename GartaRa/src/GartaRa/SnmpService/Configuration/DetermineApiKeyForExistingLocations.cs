/*
 * A versioned migration whose upgrade step is empty, so its only effect is raising ConfigVersion
 * to its target when the stored version is lower.
 */
using System;
using GartaRa.SnmpService.Manager;
using ILog = log4net.ILog;
using LogManager = log4net.LogManager;

namespace GartaRa.SnmpService.Configuration
{
    public class DetermineApiKeyForExistingLocations : VersionedConfigurationMigration
    {
        public DetermineApiKeyForExistingLocations(Version version) : base(version) { }

        protected override void UpgradeConfiguration(IKeyValueConfiguration configuration) { }
    }
}
