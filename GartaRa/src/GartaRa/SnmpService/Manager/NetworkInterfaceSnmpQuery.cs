/*
 * Finds MAC addresses by reading the interface type and physical address columns of a device's
 * interface table over SNMP. Rows are matched by the interface index, which is the last
 * sub-identifier of each OID. GetEthernetMacAddresses and GetMacAddressForLegacy both keep only
 * Ethernet-type interfaces. GetFirstMacAddress takes the first usable address of any interface.
 * Failed lookups become None through the Maybe chain, and each method turns them into an empty
 * result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using QuaroRen.Monads;
using Lextm.SharpSnmpLib;

namespace GartaRa.SnmpService.Manager
{
    public class NetworkInterfaceSnmpQuery : INetworkInterfaceSnmpQuery
    {
        // ReSharper disable InconsistentNaming
        private readonly ObjectIdentifier _interfaceTypeOid = new ObjectIdentifier("1.3.6.1.2.1.2.2.1.3");
        private readonly ObjectIdentifier _interfacePhysicalAddressOid = new ObjectIdentifier("1.3.6.1.2.1.2.2.1.6");
        // ReSharper restore InconsistentNaming

        private bool IsEthernetType(ISnmpData data)
        {
            // The cast throws InvalidCastException for any value that is not Integer32.
            // GetEthernetMacAddresses calls this without checking the type, while the legacy path
            // checks TypeCode first.
            int type = ((Integer32)data).ToInt32();
            return type == (int)NetworkInterfaceType.EthernetCsmacd || type == (int)NetworkInterfaceType.Iso88023Csmacd;
        }

        private Maybe<PhysicalAddress> ToPhysicalAddress(ISnmpData data)
        {
            try
            {
                // A null result is turned into PhysicalAddress.None, so null, None and any
                // exception, such as a value that is not an OctetString, all end up as Maybe.None.
                var value = ((OctetString)data).ToPhysicalAddress() ?? PhysicalAddress.None;
                return value.Equals(PhysicalAddress.None) ? Maybe.None<PhysicalAddress>() : Maybe.Some(value);
            }
            catch
            {
                return Maybe.None<PhysicalAddress>();
            }
        }

        private Maybe<IList<Variable>> GetInterfaceTypes(ISnmpChannel snmpChannel)
        {
            // The scan runs only when GetSubtree succeeds with an empty list. If GetSubtree itself
            // gives None, Bind passes that None on and no scan is tried.
            return snmpChannel.GetSubtree(_interfaceTypeOid).Bind(list =>
                                                                  list.Any()
                                                                      ? Maybe.Some(list)
                                                                      : snmpChannel.ScanSubtree(_interfaceTypeOid, 10));
        }

        /// <summary>
        /// An interface is dropped if it is not Ethernet, if its address Get fails, or if its
        /// address does not convert. If the type lookup gives None, the result is an empty array.
        /// </summary>
        public IList<PhysicalAddress> GetEthernetMacAddresses(ISnmpChannel snmpChannel)
        {
            return GetInterfaceTypes(snmpChannel)
                .BindElement(variable =>
                             {
                                 if (!IsEthernetType(variable.Data))
                                 {
                                     return Maybe.None<Variable>();
                                 }

                                 // For a type OID ending in .3, the index is 3, and appending it
                                 // to the address column OID reads the same interface's row.
                                 uint index = variable.Id.ToNumerical().Last();
                                 var physicalAddressOid = _interfacePhysicalAddressOid.Append(new[] { index });
                                 return snmpChannel.Get(physicalAddressOid);
                             })
                .BindElement(variable => ToPhysicalAddress(variable.Data))
                .Resolve(new PhysicalAddress[] { });
        }

        /// <summary>
        /// Uses the same GetSubtree-then-scan fallback, then returns the first address that
        /// converts, or PhysicalAddress.None if there is none.
        /// </summary>
        public PhysicalAddress GetFirstMacAddress(ISnmpChannel snmpChannel)
        {
            return snmpChannel.GetSubtree(_interfacePhysicalAddressOid).Bind(list =>
                                                 list.Any()
                                                     ? Maybe.Some(list)
                                                     : snmpChannel.ScanSubtree(_interfacePhysicalAddressOid, 10))
                              .BindElement(variable => ToPhysicalAddress(variable.Data))
                              .Bind(list => list.Any() ? Maybe.Some(list.First()) : Maybe.None<PhysicalAddress>())
                              .Resolve(PhysicalAddress.None);
        }

        /// <summary>
        /// Walks the type rows in reverse order and returns the first Ethernet interface whose
        /// address reads as a non-null PhysicalAddress, or null if there is none. Unlike the other
        /// methods it has no ScanSubtree fallback.
        /// </summary>
        public PhysicalAddress GetMacAddressForLegacy(ISnmpChannel snmpChannel)
        {
            PhysicalAddress physicalAddress = null;

            var result = snmpChannel.GetSubtree(_interfaceTypeOid).Resolve(new Variable[] { });
            foreach (var pair in result.Reverse())
            {
                // As in GetEthernetMacAddresses, the ifIndex is the last sub-identifier of the
                // ifType OID, so rows need not be numbered 1..n.
                uint index = pair.Id.ToNumerical().Last();
                ISnmpData data = pair.Data;
                // Checking TypeCode first keeps the cast in IsEthernetType from throwing on other
                // data types.
                if (data.TypeCode == SnmpType.Integer32 && IsEthernetType(data))
                {
                    var oid = _interfacePhysicalAddressOid.Append(new[] { index });
                    snmpChannel
                        .Get(oid)
                        .MatchWith(macVariable =>
                                   {
                                       PhysicalAddress macAddress;
                                       try
                                       {
                                           // Only a cast failure is caught here, and any non-null
                                           // result is taken as it is, with no comparison against
                                           // PhysicalAddress.None.
                                           macAddress = ((OctetString)macVariable.Data).ToPhysicalAddress();
                                       }
                                       catch (InvalidCastException)
                                       {
                                           macAddress = null;
                                       }
                                       if (macAddress != null)
                                       {
                                           physicalAddress = macAddress;
                                       }
                                   });
                    // The loop stops at the first interface that gave an address.
                    if (physicalAddress != null)
                    {
                        break;
                    }
                }
            }

            return physicalAddress;
        }
    }
}
