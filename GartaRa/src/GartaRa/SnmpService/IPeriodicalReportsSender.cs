/*
 * Contract that exposes only Start and Stop, with no way to query state.
 */
namespace GartaRa.SnmpService
{
	public interface IPeriodicalReportsSender
	{
		void Start();
		void Stop();
	}
}
