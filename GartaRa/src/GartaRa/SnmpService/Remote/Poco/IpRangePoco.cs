/*
 * JSON shape of one scanned range; each bound is parsed as an IP address when mapped.
 */
namespace GartaRa.SnmpService.Remote.Poco
{
    public class IpRangePoco
    {
        public string IpFrom { get; set; }
        public string IpTo { get; set; }
    }
}
