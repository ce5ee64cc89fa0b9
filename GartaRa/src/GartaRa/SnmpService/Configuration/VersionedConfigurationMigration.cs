/*
 * Base for migrations that run once per target version. MigrateConfiguration skips when the stored
 * ConfigVersion is equal to or above the target. Otherwise it runs the subclass's
 * UpgradeConfiguration and then stores the target as the new ConfigVersion.
 */
using System;
using GartaRa.SnmpService.Manager;

namespace GartaRa.SnmpService.Configuration
{
    public abstract class VersionedConfigurationMigration : IConfigurationMigration
    {
        private readonly Version _targetVersion;

        protected VersionedConfigurationMigration(Version targetVersion)
        {
            _targetVersion = targetVersion;
        }

        protected Version ReadVersion(IKeyValueConfiguration configuration)
        {
            return configuration.Get<Version>("ConfigVersion");
        }

        public void MigrateConfiguration(IKeyValueConfiguration configuration)
        {
            if (IsNewerVersion(configuration))
            {
                return;
            }
            UpgradeConfiguration(configuration);

            configuration.Set("ConfigVersion", _targetVersion);
        }

        private bool IsNewerVersion(IKeyValueConfiguration configuration)
        {
            return ReadVersion(configuration).CompareTo(_targetVersion) >= 0;
        }

        protected abstract void UpgradeConfiguration(IKeyValueConfiguration configuration);
    }
}
