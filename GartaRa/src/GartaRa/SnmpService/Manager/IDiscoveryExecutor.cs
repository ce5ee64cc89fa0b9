/*
 * Contract that runs a scan honouring a CancellationToken and reports a status string.
 */
using System;
using System.Threading;

namespace GartaRa.SnmpService.Manager
{
	public interface IDiscoveryExecutor
	{
		void RunScan(CancellationToken cancellation);
		String GetStatus();
	}
}
