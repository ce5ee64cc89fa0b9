using System;
using System.Collections.Generic;
using System.Linq;
using Server.Data.Dto;

namespace GartaRa.SnmpService.Manager
{
    /// <summary>
    /// Discovery settings for one location. The schedule and the scanned addresses come from the
    /// location's Discovery config.
    /// </summary>
    public class DiscoveryConfiguration : ConfigurationBase, IDiscoveryConfiguration
    {
        private static readonly char[] CommunitySeparators = { ',', ';', ' ', '\t', '\r', '\n' };

        private readonly bool _enableAutomaticDiscovery;
        private readonly IPeriodicScheduleTimeCalculator _scheduleTimeCalculator;

        public DiscoveryConfiguration(LocationDto location, bool enableAutomaticDiscovery, IPeriodicScheduleTimeCalculator scheduleTimeCalculator)
            : base(location)
        {
            _enableAutomaticDiscovery = enableAutomaticDiscovery;
            _scheduleTimeCalculator = scheduleTimeCalculator;
        }

        /// <summary>
        /// DateTime.MaxValue means "never run", as in PollingConfiguration.
        /// </summary>
        public override DateTime GetNextRunAt(DateTime? lastRunAt)
        {
            if (_enableAutomaticDiscovery)
            {
                return _scheduleTimeCalculator.GetNextTime(location.Discovery, lastRunAt) ?? DateTime.MaxValue;
            }
            return DateTime.MaxValue;
        }

        /// <summary>
        /// The configured ranges followed by the DNS entries. DNS names are resolved here, once
        /// per call; the cloud may leave either list null.
        /// </summary>
        public DiscoveryIpPool GetDiscoveryIps()
        {
            var ranges = (location.Discovery.ScannedIps ?? new List<IpRangeDto>())
                .Select(range => new IpPool(range.IpFrom.GetAddressBytes(), range.IpTo.GetAddressBytes()))
                .Concat(DiscoveryIpPool.QueryDns(location.Discovery.ScannedDnsNames ?? new List<string>()))
                .ToList();
            return new DiscoveryIpPool(ranges);
        }

        /// <summary>
        /// The location's communities followed by the local ones, each list separated by commas,
        /// semicolons or white space, without duplicates. "public" when both are empty.
        /// </summary>
        public string[] GetCommunities(string localCommunities)
        {
            var communities = (location.Communities ?? "").Split(CommunitySeparators, StringSplitOptions.RemoveEmptyEntries)
                .Concat((localCommunities ?? "").Split(CommunitySeparators, StringSplitOptions.RemoveEmptyEntries))
                .Select(community => community.Trim())
                .Where(community => community.Length > 0)
                .Distinct()
                .ToArray();
            return communities.Length > 0 ? communities : new[] { "public" };
        }

        public LocationDto Location
        {
            get { return location; }
        }
    }
}
