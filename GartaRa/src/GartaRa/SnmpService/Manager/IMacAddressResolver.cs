/*
 * Contract that reads pairs of PhysicalAddress and string through an ISnmpChannel.
 */
using System;
using System.Net.NetworkInformation;

namespace GartaRa.SnmpService.Manager
{
	public interface IMacAddressResolver
	{
		Tuple<PhysicalAddress, string>[] Resolve(ISnmpChannel snmpChannel);
	}
}
