/*
 * Defines IF-MIB ifType codes 6 and 7, and a contract that reads interface MAC addresses over an
 * ISnmpChannel as a list, as the first one, or in a legacy form.
 */
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace GartaRa.SnmpService.Manager
{
	/// <summary>
	/// IF-MIB::ifType
	/// </summary>
	public enum NetworkInterfaceType
	{
		/// <summary>
		/// The values equal the IF-MIB ifType numbers, so a polled ifType integer can be cast and
		/// compared directly.
		/// </summary>
		EthernetCsmacd = 6,
		Iso88023Csmacd = 7
	}

	public interface INetworkInterfaceSnmpQuery
	{
		IList<PhysicalAddress> GetEthernetMacAddresses(ISnmpChannel snmpChannel);
		PhysicalAddress GetFirstMacAddress(ISnmpChannel snmpChannel);
		PhysicalAddress GetMacAddressForLegacy(ISnmpChannel snmpChannel);
	}
}
