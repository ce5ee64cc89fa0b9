/*
 * Runs a fixed list of migrations in argument order against one configuration, so each one sees
 * the changes made by those before it; an empty list does nothing, and an exception stops the
 * remaining migrations.
 */
using System.Collections.Generic;
using GartaRa.SnmpService.Manager;

namespace GartaRa.SnmpService.Configuration
{
    public class CompositeConfigurationMigration : IConfigurationMigration
    {
        private readonly IEnumerable<IConfigurationMigration> _underlying;

        public CompositeConfigurationMigration(params IConfigurationMigration[] underlying)
        {
            _underlying = underlying;
        }

        public void MigrateConfiguration(IKeyValueConfiguration configuration)
        {
            foreach (var migration in _underlying)
            {
                migration.MigrateConfiguration(configuration);
            }
        }
    }
}
