/*
 * Merges IpPool ranges into one discovery set and builds those ranges from user strings. An
 * explicit range "a-b" or CIDR "a/n" becomes a single pool. Any other string is resolved through
 * DNS with a 10-second limit, and its first IPv4 address becomes a one-address pool. Entries that
 * fail to parse or resolve are skipped, so the result can hold fewer pools than inputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using GartaRa.Data.CollectedData;

namespace GartaRa.SnmpService.Manager
{
    public class DiscoveryIpPool
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Enumerated afresh by each method below.
        /// </summary>
        private readonly IEnumerable<IpPool> _ranges;

        public DiscoveryIpPool(IEnumerable<IpPool> ranges)
        {
            _ranges = ranges;
        }

        public bool Contain(IPAddress ip)
        {
            return _ranges.Any(r => r.Contain(ip));
        }

        public long GetSize()
        {
            // Sum of each pool's size, so an address in two overlapping pools counts twice.
            return _ranges.Sum(pool => pool.GetSize());
        }

        public IEnumerable<IPAddress> GetAddresses()
        {
            return _ranges.SelectMany(pool => pool);
        }

        // DNS Names in the format
        //  1)  x.x.x.x-x.x.x.x
        //  2)  x.x.x.x/24
        //  3)  Name or IP
        public static IEnumerable<IpPool> QueryDns(List<string> dnsNames)
        {
            var pools = new List<IpPool>();
            foreach (var dns in dnsNames)
            {
                try
                {
                    // range check explicit  1)
                    var match = Regex.Match(dns, @"^((?:(?:|\.)(?:2(?:5[0-5]|[0-4]\d)|1?\d?\d)){4})-((?:(?:|\.)(?:2(?:5[0-5]|[0-4]\d)|1?\d?\d)){4})$");
                    if (match.Success)
                    {
                        pools.Add(new IpPool(IPAddress.Parse(match.Groups[1].Value).GetAddressBytes(), IPAddress.Parse(match.Groups[2].Value).GetAddressBytes()));
                        continue;
                    }

                    // range check cidr notation 2)
                    match = Regex.Match(dns, @"^(([0-9]{1,3}\.){3}[0-9]{1,3})\/(([0-9]|[1-2][0-9]|3[0-2]))?$");
                    if (match.Success)
                    {
                        var ipAddressBytes = IPAddress.Parse(match.Groups[1].Value).GetAddressBytes();
                        var prefixLength = int.Parse(match.Groups[3].Value);
                        // Handled apart because C# masks a uint shift count to five bits, so
                        // shifting by 32 would leave all bits set and the mask would become zero.
                        if (prefixLength == 32)
                        {
                            pools.Add(new IpPool(ipAddressBytes, ipAddressBytes));
                            continue;
                        }

                        var byteBitMask = BitConverter.GetBytes(~(uint.MaxValue >> prefixLength)).Reverse().ToArray();
                        var byteRangeStart = new byte[ipAddressBytes.Length];
                        var byteRangeEnd = new byte[ipAddressBytes.Length];
                        for (var index = 0; index < ipAddressBytes.Length; ++index)
                        {
                            byteRangeStart[index] = (byte)(ipAddressBytes[index] & byteBitMask[index]);
                            byteRangeEnd[index] = (byte)(ipAddressBytes[index] | (byte)~((uint)byteBitMask[index]));
                        }

                        pools.Add(new IpPool(byteRangeStart, byteRangeEnd));
                        continue;
                    }

                    // hostname or IP
                    // Only the first resolved IPv4 address is used, as a one-address pool: discovery
                    // probes IPv4 addresses alone.
                    var addresses = GetHostAddressesTimed(dns, TimeSpan.FromSeconds(10)).Where(a => a.AddressFamily == AddressFamily.InterNetwork).ToArray();
                    // A name with no IPv4 result, or a lookup that timed out, adds nothing and
                    // logs nothing.
                    if (addresses.Any())
                    {
                        pools.Add(new IpPool(addresses.First().GetAddressBytes(), addresses.First().GetAddressBytes()));
                    }
                }
                catch (Exception e)
                {
                    Log.Warn($"DNS name '{dns}' could not be resolved", e);
                }
            }

            return pools;
        }
        
        private static IPAddress[] GetHostAddressesTimed(string host, TimeSpan timeout)
        {
            try
            {
                var task = System.Threading.Tasks.Task<IPAddress[]>.Factory.StartNew(() => Dns.GetHostAddresses(host));
                // A false result from Wait does not stop the lookup; it keeps running in the
                // background while an empty array is returned.
                if (task.Wait(timeout))
                {
                    return task.Result;
                }
            }
            catch (Exception)
            {
            }

            return Array.Empty<IPAddress>();
        }
    }
}
