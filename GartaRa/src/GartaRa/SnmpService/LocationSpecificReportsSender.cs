/*
 * Sends one location's report, built from the latest poll before a given date, over WCF or over a
 * gRPC push followed by a WCF upload, as the UseGrpc setting chooses. A job id under a lock lets
 * only one send run, and an overlapping call returns null at once. A successful upload marks the
 * poll as sent. Each non-null outcome is kept for GetStatus, and timings of the whole send and of
 * the upload go to the profiler.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using GartaRa.Data.CollectedData;
using GartaRa.Data.Remote;
using GartaRa.SnmpService.Manager;
using GartaRa.SnmpService.Manager.Profiler;
using GartaRa.SnmpService.SnmpReportDto;
using log4net;

namespace GartaRa.SnmpService
{
    public class LocationSpecificReportsSender : IReportsSender
    {
        private readonly Guid _locationId;
        private readonly IAgentConfigService _agentConfigService;
        private readonly IReportManager _reportManager;
        private readonly object _lockObj = new object();
        private readonly IPollingStorage _pollingStorage;
        private readonly IProfiler _profiler;
        /// <summary>
        /// Non-null while a send runs; set under the lock and cleared in finally.
        /// </summary>
        private Guid? _reportingJobId;
        /// <summary>
        /// Holds the last completed outcome; until one exists, GetStatus shows no date and no
        /// success.
        /// </summary>
        private ReportSendingResult _sendingResult;
        private readonly IEnvironmentSettings _environmentSettings;

        public LocationSpecificReportsSender(Guid locationId, IAgentConfigService agentConfigService, IReportManager reportManager, IPollingStorage pollingStorage, IProfiler profiler, IEnvironmentSettings environmentSettings)
        {
            _locationId = locationId;
            _agentConfigService = agentConfigService;
            _reportManager = reportManager;
            _pollingStorage = pollingStorage;
            _profiler = profiler;
            _environmentSettings = environmentSettings;
        }

        public async Task<ReportSendingResult> TrySendReport(DateTime reportDate, DeviceReportDataFilter sensitiveDataFilter)
        {
            // Read before the task starts, so a setting change during a send does not switch
            // transport.
            var useGrpc = _environmentSettings.Settings.Connection.UseGrpc;
            // Storage access and uploads are synchronous, so the work runs as a task. A null
            // result from the busy check keeps the running send's status in _sendingResult.
            var sendingResult = await TaskExtentions.PreserveStackTrace(Task.Factory.StartNew(() =>
            {
                var reportingJobId = Guid.NewGuid();

                lock (_lockObj)
                {
                    // The busy return happens before the try, so the finally cannot clear the
                    // running send's id.
                    if (_reportingJobId != null)
                    {
                        return null;
                    }

                    _reportingJobId = reportingJobId;
                }

                try
                {
                    Log.Info("Report sending start");
                    // Null when nothing has been collected before reportDate.
                    var lastPoll = _pollingStorage.GetLastPollBefore(reportDate);
                    if (lastPoll != null)
                    {
                        SendReport(lastPoll, useGrpc, sensitiveDataFilter);
                        // The result date is the poll's ReportDate, or the current time when that
                        // is unset.
                        return new ReportSendingResult(true, "Report sent successfully",
                            lastPoll.ReportDate ?? DateTime.Now);
                    }

                    Log.Warn("No data collected for poll");
                    return new ReportSendingResult(false, "No data collected yet", reportDate);
                }
                catch (Exception e)
                {
                    Log.Error("Error sending report", e);
                    // The caller gets only a generic message, and the exception goes to the log.
                    return new ReportSendingResult(false, "Error sending report", reportDate);
                }
                finally
                {
                    // Frees the slot whether the report was sent, missing or failed.
                    _reportingJobId = null;
                    Log.Info("Report sending end");
                }
            }));
            // A null result means another send was running, and the previous outcome stays in
            // place.
            _sendingResult = sendingResult ?? _sendingResult;
            return sendingResult;
        }

        public ReportingStatus GetStatus()
        {
            return new ReportingStatus
            {
                IsBusy = _reportingJobId != null,
                LastReportAt = _sendingResult?.Date,
                NextAt = null,
                PreviousReportSuccess = _sendingResult?.IsSuccess ?? false,
                PreviousReportStatus = _sendingResult?.Message,
            };
        }

        private void SendReport(Poll lastPoll, bool useGrpc, DeviceReportDataFilter sensitiveDataFilter)
        {
            // This sample covers report generation, upload and marking the poll.
            using (new ElapsedTimeProfiler(result => { _profiler.Report.Time.AddSample(new TimeSpanSample(result)); }))
            {
                if (!useGrpc)
                {
                    DoSendReport(lastPoll, sensitiveDataFilter);
                }
                else
                {
                    DoSendReportGrpc(lastPoll, sensitiveDataFilter);
                }
                // Reached only when the upload did not throw, so a failed send leaves the poll
                // unmarked.
                _pollingStorage.MarkAsSent(lastPoll);
            }
        }

        private void DoSendReport(Poll lastPoll, DeviceReportDataFilter sensitiveDataFilter)
        {
            var report = _reportManager.GenerateDtoReportUntil(_locationId, lastPoll, sensitiveDataFilter);

            using (new ElapsedTimeProfiler(span => { _profiler.Report.WcfTime.AddSample(new TimeSpanSample(span)); }))
            {
                _agentConfigService.UploadLocationDtoReport(_locationId, report);
            }
        }

        private void DoSendReportGrpc(Poll lastPoll, DeviceReportDataFilter sensitiveDataFilter)
        {
            var report = _reportManager.GenerateDtoReportUntil(_locationId, lastPoll, sensitiveDataFilter);

            using (new ElapsedTimeProfiler(span => { _profiler.Report.WcfTime.AddSample(new TimeSpanSample(span)); }))
            {
                // A new channel is opened on every send, to a fixed local address, and disposed
                // after it.
                using var channel = Grpc.Net.Client.GrpcChannel.ForAddress("http://localhost:5001/report");
                var client = new CloudMibwalk.CloudMibwalkClient(channel);

                // Copies the DTO into the protobuf message, replacing null Errors, Base64Value and
                // IpAddress with empty strings because protobuf string fields reject null.
                // Variables are sorted numerically by OID, so 1.3.6.1.2.1.1.2 comes before
                // 1.3.6.1.2.1.1.10. Timestamp.FromDateTime accepts only UTC values, so a non-UTC
                // time throws and the send ends as an error.
                var grpcReport = new Report
                {
                    Id = report.Id.ToString(),
                    Mibs =
                    {
                        report.Mibs.Select(x => new Report.Types.MibReportDto()
                        {
                            Community = x.Community,
                            Errors = x.Errors ?? "",
                            Id = x.Id.ToString(),
                            Mib = {x.Mib.Select(y => new Report.Types.VariableDto()
                            {
                                Oid = y.Oid,
                                Type = y.Type,
                                Value = y.Value,
                                Base64Value = y.Base64Value ?? ""
                            }).OrderBy(m => new Lextm.SharpSnmpLib.ObjectIdentifier(m.Oid))},
                            Size = x.Size,
                            AccountId = x.AccountId.ToString(),
                            FinishedAt = Google.Protobuf.WellKnownTypes.Timestamp.FromDateTime(x.FinishedAt),
                            IpAddress = x.IpAddress ?? "",
                            IsSuccess = x.IsSuccess,
                            MacAddress = x.MacAddress,
                            MacAddresses = {x.MacAddresses},
                            ModelName = x.ModelName,
                            PollId = x.PollId,
                            PrinterKey = x.PrinterKey,
                            SerialNumber = x.SerialNumber,
                            StartedAt = Google.Protobuf.WellKnownTypes.Timestamp.FromDateTime(x.StartedAt),
                            DataCollectorId = x.DataCollectorId.ToString(),
                            SysObjectId = x.SysObjectId,
                        })
                    },
                    AgentVersion = report.AgentVersion,
                    LocationId = report.LocationId.ToString(),
                    OperatingSystem = report.OperatingSystem,
                    ReportType = report.ReportType,
                    AgentIpAddress = report.AgentIpAddress,
                    AgentMacAddress = report.AgentMacAddress,
                    InstalledNetFrameworks = {report.InstalledNetFrameworks},
                    ReportEndTime = Google.Protobuf.WellKnownTypes.Timestamp.FromDateTime(report.ReportEndTime),
                    CLRVersion = report.CLRVersion
                };

                // Optional flags are set only when present, leaving protobuf defaults otherwise.
                if (report.IsStandalone.HasValue)
                {
                    grpcReport.IsStandalone = report.IsStandalone.Value;
                }

                if (report.AutoUpdateEnabled.HasValue)
                {
                    grpcReport.AutoUpdateEnabled = report.AutoUpdateEnabled.Value;
                }

                if (report.UseSSL.HasValue)
                {
                    grpcReport.UseSSL = report.UseSSL.Value;
                }

                // The push comes first and the same report is then uploaded over WCF, so both must
                // succeed before the poll is marked sent.
                client.PushReport(grpcReport);
                _agentConfigService.UploadLocationDtoReport(_locationId, report);
            }
        }

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
