using System;
using System.Threading;

namespace GartaRa.SnmpService.Manager
{
	public interface IPollingScanner
	{
		void DoWork(CancellationToken token);
		String GetStatusDescription();
	}
}
