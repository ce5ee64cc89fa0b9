/*
 * Contract that pairs TryStarting and Finish methods for discovery, polling and report sending,
 * and adds a first-run flag and a DiscoveryFinished event. Only discovery and polling expose Is
 * properties.
 */
using System;

namespace GartaRa.SnmpService.Manager
{
	public interface IAgentStatus
	{
		Boolean IsDiscovering { get; }
		Boolean IsPolling { get; }

		Boolean TryStartingDiscovery();
		Boolean TryStartingPolling();
		Boolean TryStartingReportSending();

		void FinishDiscovery();
		void FinishPolling();
		void FinishReportSending();

		Boolean IsFirstRun { get; }
		void ResetFirstRunFlag();

		event EventHandler<DiscoveryFinishedArgs> DiscoveryFinished;
	}
}
