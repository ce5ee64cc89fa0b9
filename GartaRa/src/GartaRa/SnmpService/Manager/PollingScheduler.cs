/*
 * Plugs polling into the PeriodicalScheduler base, which is given the polling configuration, by
 * forwarding each hook. TryStart asks the agent status whether polling may start, and DoWork runs
 * one scanner pass with the cancellation token. OnScanFinished tells the agent status that polling
 * ended, and the status text comes from the scanner.
 */
using System.Threading;
using log4net;

namespace GartaRa.SnmpService.Manager
{
    public class PollingScheduler : PeriodicalScheduler, IPollingScheduler
    {
        private static readonly ILog TypeLog = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IPollingScanner _pollingScanner;
        private readonly IAgentStatus _agentStatus;

        /// <summary>
        /// Lets the base class log under this type's logger rather than its own.
        /// </summary>
        protected override ILog Log
        {
            get { return TypeLog; }
        }

        public PollingScheduler(IPollingScanner pollingScanner, IPollingConfiguration configuration, IAgentStatus agentStatus)
            : base(configuration)
        {
            _pollingScanner = pollingScanner;
            _agentStatus = agentStatus;
        }

        protected override bool TryStart()
        {
            return _agentStatus.TryStartingPolling();
        }

        protected override void DoWork(CancellationToken token)
        {
            _pollingScanner.DoWork(token);
        }

        protected override void OnScanFinished()
        {
            _agentStatus.FinishPolling();
        }

        protected override string GetStatusDescription()
        {
            return _pollingScanner.GetStatusDescription();
        }
    }
}
