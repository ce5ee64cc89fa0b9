using System.Threading;
using log4net;

namespace GartaRa.SnmpService.Manager
{
    /// <summary>
    /// Connects the discovery executor to the periodic scheduler.
    /// </summary>
    public class DiscoveryScheduler : PeriodicalScheduler, IDiscoveryScheduler
    {
        private static readonly ILog TypeLog = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IDiscoveryExecutor _discoveryExecutor;
        private readonly IAgentStatus _agentStatus;
        private bool _discovering;

        protected override ILog Log
        {
            get { return TypeLog; }
        }

        public DiscoveryScheduler(IDiscoveryExecutor discoveryExecutor, IDiscoveryConfiguration configuration, IAgentStatus agentStatus)
            : base(configuration)
        {
            _discoveryExecutor = discoveryExecutor;
            _agentStatus = agentStatus;
        }

        /// <summary>
        /// Discovery starts only if the agent status accepts it, so it never overlaps polling.
        /// </summary>
        protected override bool TryStart()
        {
            _discovering = _agentStatus.TryStartingDiscovery();
            return _discovering;
        }

        protected override void DoWork(CancellationToken token)
        {
            _discoveryExecutor.RunScan(token);
        }

        /// <summary>
        /// FinishDiscovery hands the agent back and raises DiscoveryFinished, which forces a poll.
        /// The base class calls this after every pass, also when TryStart never succeeded (for
        /// example a Stop during the sleep); only a started discovery is finished, as IAgentStatus
        /// requires.
        /// </summary>
        protected override void OnScanFinished()
        {
            if (_discovering)
            {
                _discovering = false;
                _agentStatus.FinishDiscovery();
            }
        }

        protected override string GetStatusDescription()
        {
            return _discoveryExecutor.GetStatus();
        }
    }
}
