/*
 * Gives profiler results for discovery, polling, report building and idle.
 */
namespace GartaRa.SnmpService.Manager.Profiler
{
	public interface IProfiler
	{
		DiscoveryProfilerResult Discovery { get; }
		PollingProfilerResult Polling { get; }
		ReportProfilerResult Report { get; }
		IdleProfilerResult Idle { get; }
	}
}
