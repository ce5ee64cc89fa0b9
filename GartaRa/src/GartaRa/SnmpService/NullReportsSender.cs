/*
 * Stands in when no location is configured: a send does nothing and yields null, and the status
 * only says it is not busy.
 */
using System;
using System.Threading.Tasks;
using GartaRa.Data.Remote;
using GartaRa.SnmpService.Manager;

namespace GartaRa.SnmpService
{
    public class NullReportsSender : IReportsSender
    {
        public Task<ReportSendingResult> TrySendReport(DateTime reportDate, DeviceReportDataFilter sensitiveDataFilter)
        {
            return Task.FromResult<ReportSendingResult>(null);
        }

        public ReportingStatus GetStatus()
        {
            return new ReportingStatus
            {
                IsBusy = false,
            };
        }
    }
}
