/*
 * Adds no members to IPeriodicalScheduler; a distinct type for polling.
 */
namespace GartaRa.SnmpService.Manager
{
	public interface IPollingScheduler : IPeriodicalScheduler
	{
	}
}
