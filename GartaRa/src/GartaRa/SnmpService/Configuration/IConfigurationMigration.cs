/*
 * Contract with one method that takes an IKeyValueConfiguration and returns nothing.
 */
using GartaRa.SnmpService.Manager;

namespace GartaRa.SnmpService.Configuration
{
	public interface IConfigurationMigration
	{
		void MigrateConfiguration(IKeyValueConfiguration configuration);
	}
}
