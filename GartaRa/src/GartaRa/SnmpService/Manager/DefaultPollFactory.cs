/*
 * Hands out a new LoggingPoll on each CreatePoll call, every one constructed with the same
 * injected IDatabase.
 */
using GartaRa.Data.CollectedData;

namespace GartaRa.SnmpService.Manager
{
    public class DefaultPollFactory : IPollFactory {
        private readonly IDatabase _database;

        public DefaultPollFactory(IDatabase database) {
            _database = database;
        }

        public IPoll CreatePoll() {
            return new LoggingPoll(_database);
        }
    }
}
