using System;
using System.Linq;
using Server.Data.PollTasks;

namespace GartaRa.SnmpService.Manager
{
    /// <summary>
    /// Fetches a model's poll table from the agent config service. Unlike
    /// PollingConfiguration.GetReadersFor, service errors reach the caller, so a cache above this
    /// source never stores an empty table for a failed request.
    /// </summary>
    public class WcfPollTableSource : IPollTableSource
    {
        private readonly IAgentConfigService _agentConfigService;

        public WcfPollTableSource(IAgentConfigService agentConfigService)
        {
            _agentConfigService = agentConfigService;
        }

        public PollTable GetPollTableFor(ModelDescriptor modelDescriptor, string agentVersion, Guid dataCollectorId)
        {
            var readers = _agentConfigService.GetReadersFor(modelDescriptor.PrinterKey, modelDescriptor.SysObjectId?.ToStringWithoutLeadingDot(), agentVersion, dataCollectorId);
            return new PollTable(modelDescriptor.PrinterKey, readers ?? Enumerable.Empty<PollTaskDefinition>());
        }
    }
}
