/*
 * Returns a new LoggingDiscovery on every Create call, each one built with the same injected
 * IDatabase instance.
 */
using GartaRa.Data.CollectedData;

namespace GartaRa.SnmpService.Manager
{
    public class DefaultDiscoveryFactory : IDiscoveryFactory {
        private readonly IDatabase _database;

        public DefaultDiscoveryFactory(IDatabase database) {
            _database = database;
        }

        public IDiscovery Create() {
            return new LoggingDiscovery(_database);
        }
    }
}
