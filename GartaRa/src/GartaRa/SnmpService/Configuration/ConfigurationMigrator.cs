/*
 * Applies one migration to the configuration and then saves it, logging any failure and passing it
 * on to the caller.
 */
using System;
using System.Reflection;
using GartaRa.SnmpService.Manager;
using ILog = log4net.ILog;
using LogManager = log4net.LogManager;

namespace GartaRa.SnmpService.Configuration
{
    public class ConfigurationMigrator
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IKeyValueConfiguration _configuration;
        private readonly IConfigurationMigration _migration;

        public ConfigurationMigrator(IKeyValueConfiguration configuration, IConfigurationMigration migration)
        {
            _configuration = configuration;
            _migration = migration;
        }

        public void EnsureUpToDate()
        {
            try
            {
                // Save runs only after the whole migration has succeeded, so if a step throws, its
                // in-memory changes are not saved by this call.
                _migration.MigrateConfiguration(_configuration);
                _configuration.Save();
            }
            catch (Exception ex)
            {
                Log.Error("Error while migrating configuration file", ex);
                // throw; keeps the original stack trace, so the caller sees the same exception
                // that was logged here.
                throw;
            }
        }
    }
}
