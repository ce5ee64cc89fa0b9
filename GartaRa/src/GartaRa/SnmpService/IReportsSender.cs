/*
 * Defines the report-sending contract and its result: success, a message and the date the result
 * refers to. The senders in these files return a null result when no send took place, and
 * GetStatus reports whether a send is running along with the last outcome.
 */
using System;
using System.Threading.Tasks;
using GartaRa.Data.Remote;
using GartaRa.Data.CollectedData;
using GartaRa.SnmpService.Manager;

namespace GartaRa.SnmpService
{
    public class ReportSendingResult
    {
        public string Message { get; private set; }
        public bool IsSuccess { get; private set; }
        public DateTime Date { get; private set; }

        public ReportSendingResult(bool success, string message, DateTime date)
        {
            Message = message;
            Date = date;
            IsSuccess = success;
        }
    }

    public interface IReportsSender
    {
        Task<ReportSendingResult> TrySendReport(DateTime reportDate, DeviceReportDataFilter sensitiveDataFilter);
        ReportingStatus GetStatus();
    }
}
