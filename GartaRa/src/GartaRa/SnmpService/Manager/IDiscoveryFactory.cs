/*
 * Contract that returns an IDiscovery from a parameterless Create call.
 */
using GartaRa.Data.CollectedData;

namespace GartaRa.SnmpService.Manager
{
	public interface IDiscoveryFactory
	{
		IDiscovery Create();
	}
}
