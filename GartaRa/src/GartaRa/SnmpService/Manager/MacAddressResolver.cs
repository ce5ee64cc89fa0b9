/*
 * Gathers candidate MAC addresses for one device from three SNMP queries in a fixed order. Each
 * result is tagged with the marker of its source, "l", "e" or "n", so the array holds the legacy
 * result first, then the Ethernet interfaces, then the fallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace GartaRa.SnmpService.Manager
{
    public class MacAddressResolver : IMacAddressResolver
    {
        private readonly INetworkInterfaceSnmpQuery _networkInterfaceSnmpQuery;

        public MacAddressResolver(INetworkInterfaceSnmpQuery networkInterfaceSnmpQuery)
        {
            _networkInterfaceSnmpQuery = networkInterfaceSnmpQuery;
        }

        public Tuple<PhysicalAddress, string>[] Resolve(ISnmpChannel snmpChannel)
        {
            var result = new List<Tuple<PhysicalAddress, string>>();

            // Semi legacy
            var macAddress = _networkInterfaceSnmpQuery.GetMacAddressForLegacy(snmpChannel);
            // The legacy query returns null when it finds nothing, and it is not wrapped in try,
            // so its exceptions reach the caller.
            if (macAddress != null)
            {
                result.Add(Tuple.Create(macAddress, "l"));
            }

            // Failures in the next two queries are swallowed, so whatever was found up to that
            // point is still returned.
            try
            {
                var macAddresses = _networkInterfaceSnmpQuery.GetEthernetMacAddresses(snmpChannel);
                result.AddRange(macAddresses.Select(address => Tuple.Create(address, "e")));
            }
            catch
            {
                // ignored
            }

            try
            {
                PhysicalAddress fallbackAddress = _networkInterfaceSnmpQuery.GetFirstMacAddress(snmpChannel);
                // GetFirstMacAddress returns PhysicalAddress.None rather than null when nothing is
                // found, so an "n" entry is added unless the call throws.
                result.Add(Tuple.Create(fallbackAddress, "n"));
            }
            catch
            {
                // ignored
            }

            return result.ToArray();
        }
    }
}
