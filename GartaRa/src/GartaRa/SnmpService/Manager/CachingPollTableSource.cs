/*
 * Wraps another poll table source and keeps each fetched table in a memory cache for a fixed
 * number of milliseconds; for example, an expiration of 60000 drops an entry one minute after it
 * was added.
 */
using System;
using System.Runtime.Caching;

namespace GartaRa.SnmpService.Manager
{
    public class CachingPollTableSource : IPollTableSource
    {
        private readonly IPollTableSource _underlying;
        private readonly int _expiration;
        readonly MemoryCache _cache = new("PollTables");

        public CachingPollTableSource(IPollTableSource underlying, int expiration)
        {
            _underlying = underlying;
            _expiration = expiration;
        }

        public PollTable GetPollTableFor(ModelDescriptor modelDescriptor, string agentVersion, Guid dataCollectorId)
        {
            // The key is the printer key alone, so a hit ignores agentVersion and dataCollectorId.
            var cachedValue = (PollTable) _cache.Get(modelDescriptor.PrinterKey);

            if (cachedValue != null)
            {
                return cachedValue;
            }

            var retrievedTable = _underlying.GetPollTableFor(modelDescriptor, agentVersion, dataCollectorId);

            // Add keeps an existing entry, so when two callers miss at once the first stored table
            // stays cached.
            _cache.Add(modelDescriptor.PrinterKey, retrievedTable, new CacheItemPolicy
            {
                AbsoluteExpiration = DateTimeOffset.Now.AddMilliseconds(_expiration)
            });

            return retrievedTable;
        }
    }
}
