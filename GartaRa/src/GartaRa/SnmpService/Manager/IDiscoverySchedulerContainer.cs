/*
 * Contract with one method that returns the IDiscoveryScheduler it treats as current.
 */
namespace GartaRa.SnmpService.Manager
{
	public interface IDiscoverySchedulerContainer
	{
		IDiscoveryScheduler GetCurrent();
	}
}
