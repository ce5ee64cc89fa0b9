/*
 * Outer sender that builds a location sender for each call from the current connection settings,
 * or a null sender when no location id is set. A job id under a lock rejects overlapping calls
 * with null. The agent status must also allow report sending before the inner sender runs. The
 * last non-null result is kept for GetStatus.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using GartaRa.Data.Remote;
using GartaRa.SnmpService.Manager;
using GartaRa.SnmpService.Manager.Profiler;
using log4net;

namespace GartaRa.SnmpService
{
    public class ReportsSenderFactory : IReportsSender
    {
        private readonly object _lockObj = new object();

        private readonly IEnvironmentSettings _environmentSettings;
        private readonly Func<IAgentConfigService> _agentConfigServiceFactory;
        private readonly IReportManager _reportManager;
        private readonly IPollingStorage _pollingStorage;
        private readonly IProfiler _profiler;

        private ReportSendingResult _sendingResult;
        private readonly IAgentStatus _agentStatus;
        private Guid? _reportingJobId;

        public ReportsSenderFactory(IEnvironmentSettings environmentSettings, Func<IAgentConfigService> agentConfigServiceFactory, IReportManager reportManager, IPollingStorage pollingStorage, IProfiler profiler, IAgentStatus agentStatus)
        {
            _environmentSettings = environmentSettings;
            _agentConfigServiceFactory = agentConfigServiceFactory;
            _reportManager = reportManager;
            _pollingStorage = pollingStorage;
            _profiler = profiler;
            _agentStatus = agentStatus;
        }

        public async Task<ReportSendingResult> TrySendReport(DateTime reportDate, DeviceReportDataFilter sensitiveDataFilter)
        {
            var reportingJobId = Guid.NewGuid();

            lock (_lockObj)
            {
                // Returns before the try, so the finally does not clear the running job's id or
                // finish its agent-status slot.
                if (_reportingJobId != null)
                {
                    return null;
                }
                _reportingJobId = reportingJobId;
            }

            // Built per call, so a new location id takes effect on the next send; the inner
            // sender's own guard and result start empty each time.
            var sender = GetReportsSender();
            try
            {
                // When the agent status refuses, the call returns null without sending.
                if (_agentStatus.TryStartingReportSending())
                {
                    var reportResult = await TaskExtentions.PreserveStackTrace(sender.TrySendReport(reportDate, sensitiveDataFilter));

                    if (reportResult != null)
                    {
                        _sendingResult = reportResult;
                    }

                    return reportResult;
                }

                return null;
            }
            finally
            {
                // Runs even when the start was refused or the send threw.
                _agentStatus.FinishReportSending();
                _reportingJobId = null;
            }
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

        private IReportsSender GetReportsSender()
        {
            var locationId = _environmentSettings.Settings.Connection.LocationId;
            if (locationId.HasValue)
            {
                return new LocationSpecificReportsSender(locationId.Value, _agentConfigServiceFactory.Invoke(), _reportManager, _pollingStorage, _profiler, _environmentSettings);
            }

            return new NullReportsSender();

        }

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
