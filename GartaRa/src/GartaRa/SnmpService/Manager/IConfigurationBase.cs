/*
 * Base for IDiscoveryConfiguration and IPollingConfiguration: throughput usage, and the next run
 * time from an optional last run.
 */
using System;

using GartaRa.Data;
using Server.Data;

namespace GartaRa.SnmpService.Manager
{
	public interface IConfigurationBase
	{
		ThroughputUsage GetThroughputUsage();
		DateTime GetNextRunAt(DateTime? lastRunAt);
	}
}
