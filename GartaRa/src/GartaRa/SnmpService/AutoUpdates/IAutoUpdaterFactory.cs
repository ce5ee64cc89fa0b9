/*
 * Contract with one method that returns a GartaRa.AutoUpdater.AutoUpdater instance.
 */
namespace GartaRa.SnmpService.AutoUpdates
{
	public interface IAutoUpdaterFactory
	{
		GartaRa.AutoUpdater.AutoUpdater CreateAutoUpdater();
	}
}
