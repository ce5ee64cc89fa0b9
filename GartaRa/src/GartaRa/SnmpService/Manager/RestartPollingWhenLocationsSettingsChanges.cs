using System;
using Server.Data.Dto;

namespace GartaRa.SnmpService.Manager
{
    /// <summary>
    /// Restarts the <see cref="PollingScheduler"/> whenever
    /// location settings change. Polling is also triggered 
    /// after a discovery run finishes.
    /// </summary>
    public class RestartPollingWhenLocationsSettingsChanges : IWhenLocationSettingsChanged, IPollingSchedulerContainer
    {
        private readonly PollingScannerFactory _pollingScannerFactory;
        private readonly IAgentStatus _agentStatus;
        private IPollingScheduler _pollingScheduler;
        private EventHandler<DiscoveryFinishedArgs> _handler;

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="RestartPollingWhenLocationsSettingsChanges"/> class.
        /// </summary>
        /// <param name="pollingScannerFactory">Factory for creating polling schedulers.</param>
        /// <param name="agentStatus">Agent status notifications (used to detect when discovery finishes).</param>
        public RestartPollingWhenLocationsSettingsChanges(PollingScannerFactory pollingScannerFactory, IAgentStatus agentStatus)
        {
            _pollingScannerFactory = pollingScannerFactory;
            _agentStatus = agentStatus;
        }

        /// <summary>
        /// Restarts the polling scheduler based on new location settings.
        /// </summary>
        /// <param name="location">The updated location settings.</param>
        public void LocationSettingsChanged(LocationDto location)
        {
            if (_pollingScheduler != null)
            {
                // Both are copied so the background task unsubscribes and disposes the old pair,
                // not the fields replaced below.
                var scheduler = _pollingScheduler;
                var handler = _handler;
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    scheduler.Stop();
                    if (handler != null)
                    {
                        // Unsubscribing happens only after the old Stop returns. Until then, the
                        // old handler still fires on DiscoveryFinished.
                        _agentStatus.DiscoveryFinished -= handler;
                    }

                    (scheduler as IDisposable)?.Dispose();
                });
            }

            _pollingScheduler = _pollingScannerFactory.Create(location);

            // The handler reads the field when it fires, not when it is created, so it always
            // forces whichever scheduler is current at that moment.
            _handler = (sender, args) => { _pollingScheduler.ForceNow(); };

            // Subscribing before Start means a discovery that finishes during startup still
            // triggers a forced poll.
            _agentStatus.DiscoveryFinished += _handler;

            _pollingScheduler.Start();
        }

        /// <summary>
        /// Gets the current active polling scheduler.
        /// If none is active, returns a <see cref="NullPollingScheduler"/>.
        /// </summary>
        /// <returns>The current <see cref="IPollingScheduler"/>.</returns>
        public IPollingScheduler GetCurrent()
        {
            // When no scheduler exists, each call returns a new null scheduler, so callers must
            // not rely on its identity.
            return _pollingScheduler != null ? _pollingScheduler : new NullPollingScheduler();
        }
    }
}
