/*
 * Contract to start, stop, force an immediate run, and report a PeriodicalTaskStatus.
 */
using GartaRa.Data.Remote;

namespace GartaRa.SnmpService.Manager
{
	public interface IPeriodicalScheduler
	{
		void Start();

		void Stop();

		void ForceNow();

		PeriodicalTaskStatus GetStatus();
	}
}
