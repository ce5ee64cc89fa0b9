using GartaRa.SnmpService.Manager;

namespace GartaRa.SnmpService.Configuration
{
    public class AddVersionToConfiguration : IConfigurationMigration
    {
        public void MigrateConfiguration(IKeyValueConfiguration configuration)
        {
            if (configuration.Get("ConfigVersion") == null)
            {
                configuration.Set("ConfigVersion", "1.0.0.0");
            }

        }
        
    }
}
