/*
 * Extends IConfigurationBase with poll task definitions for a printer key, sysObjectId, agent
 * version and data-collector id, plus a vendor dictionary and the LocationDto. GetReadersFor and
 * GetVendors match the IAgentConfigService operations of the same names, except that
 * dataCollectorId here is not nullable.
 */
using System;

using GartaRa.Data.CollectedData;

using QuaroRen.Monads;
using Server.Data.Dto;

namespace GartaRa.SnmpService.Manager
{
	public interface IPollingConfiguration : IConfigurationBase
	{
		System.Collections.Generic.List<Server.Data.PollTasks.PollTaskDefinition> GetReadersFor(string printerKey, string sysObjectId, string agentVersion, Guid dataCollectorId);
		System.Collections.Generic.Dictionary<string, string> GetVendors();

		LocationDto LocationConfig { get; }
	}
}
