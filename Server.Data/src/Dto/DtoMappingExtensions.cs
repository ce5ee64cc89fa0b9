/*
 * Converts the DiscoverySettings and IpRange entities into their data contracts. Scalar members
 * are copied, and fresh lists are built, so the result shares no list instance with the entity.
 */
namespace Server.Data.Dto
{
    using System.Linq;

    public static class DtoMappingExtensions
    {
        public static DiscoverySettingsDto ToDto(this DiscoverySettings settings)
        {
            // ScannedIps and ScannedDnsNames must be non-null. Each range goes through the IpRange
            // ToDto below, and ToList puts the names into a new list, so later changes on either
            // side do not show in the other.
            return new DiscoverySettingsDto
                {
                    ActiveFrom = settings.ActiveFrom,
                    ActiveTo = settings.ActiveTo,
                    EnabledFri = settings.EnabledFri,
                    EnabledMon = settings.EnabledMon,
                    EnabledSat = settings.EnabledSat,
                    EnabledSun = settings.EnabledSun,
                    EnabledThu = settings.EnabledThu,
                    EnabledTue = settings.EnabledTue,
                    EnabledWed = settings.EnabledWed,
                    ScannedIps = settings.ScannedIps.Select(x => x.ToDto()).ToList(),
                    ScannedDnsNames = settings.ScannedDnsNames.ToList(),
                    PeriodMin = settings.PeriodMin
                };
        }

        public static IpRangeDto ToDto(this IpRange range)
        {
            return new IpRangeDto()
                {
                    IpFrom = range.IpFrom,
                    IpTo = range.IpTo
                };
        }
    }
}
