/*
 * Contract that looks up a PollTable for a ModelDescriptor, an agent version and a data-collector
 * id.
 */
using System;

namespace GartaRa.SnmpService.Manager
{
	public interface IPollTableSource
	{
		PollTable GetPollTableFor(ModelDescriptor modelDescriptor, string agentVersion, Guid dataCollectorId);
	}
}
