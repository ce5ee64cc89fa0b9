/*
 * Marks a periodic scheduler as the one that runs discovery scans.
 */
namespace GartaRa.SnmpService.Manager
{
	public interface IDiscoveryScheduler : IPeriodicalScheduler
	{
	}
}
