/*
 * Holds one scanned range's ids and its bounds as unparsed strings.
 */
using System;
namespace GartaRa.SnmpService.Manager
{
    public class IpRange
    {
        public Guid Id { get; set; }
        public Guid DataCollectorId { get; set; }
        public string RangeFrom { get; set; }
        public string RangeTo { get; set; }
    }
}
