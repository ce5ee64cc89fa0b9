using System;
using System.Threading.Tasks;

using GartaRa.Data.CollectedData;
using GartaRa.SnmpService.Manager;
using GartaRa.Data.Remote;

namespace GartaRa.SnmpService
{
	/// <summary>
	/// sensitiveDataFilter is a flags value and can combine several fields.
	/// </summary>
	public interface IReportsSender
	{
		Task<ReportSendingResult> TrySendReport(DateTime reportDate, DeviceReportDataFilter sensitiveDataFilter);
		ReportingStatus GetStatus();
	}
}
