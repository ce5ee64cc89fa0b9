using Server.Data.Dto;

namespace GartaRa.SnmpService.Manager
{
    /// <summary>
    /// Restarts the <see cref="DiscoveryScheduler"/> whenever
    /// location settings change.
    /// </summary>
    public class RestartDiscoveryWhenLocationsSettingsChanges : IWhenLocationSettingsChanged, IDiscoverySchedulerContainer
    {
        private readonly DiscoverySchedulerFactory _discoverySchedulerFactory;
        private IDiscoveryScheduler _discoveryScheduler;

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="RestartDiscoveryWhenLocationsSettingsChanges"/> class.
        /// </summary>
        /// <param name="discoverySchedulerFactory">Factory for creating discovery schedulers.</param>
        public RestartDiscoveryWhenLocationsSettingsChanges(DiscoverySchedulerFactory discoverySchedulerFactory)
        {
            _discoverySchedulerFactory = discoverySchedulerFactory;
        }

        /// <summary>
        /// Restarts the discovery scheduler based on new location settings.
        /// </summary>
        /// <param name="location">The updated location settings.</param>
        public void LocationSettingsChanged(LocationDto location)
        {
            if (_discoveryScheduler != null)
            {
                // The old scheduler is copied so the background task stops it, not the replacement
                // assigned below.
                var scheduler = _discoveryScheduler;
                // Stop runs in the background so the caller does not wait for it. Nothing orders
                // it against the new Start, so the old and new schedulers may briefly run
                // together.
                System.Threading.Tasks.Task.Factory.StartNew(scheduler.Stop);
            }

            _discoveryScheduler = _discoverySchedulerFactory.Create(location);
            _discoveryScheduler.Start();
        }

        /// <summary>
        /// Gets the current active discovery scheduler.
        /// If none is active, returns a <see cref="NullDiscoveryScheduler"/>.
        /// </summary>
        /// <returns>The current <see cref="IDiscoveryScheduler"/>.</returns>
        public IDiscoveryScheduler GetCurrent()
        {
            // When no scheduler exists, each call returns a fresh null scheduler, so callers must
            // not rely on getting the same instance back.
            return _discoveryScheduler != null ? _discoveryScheduler : new NullDiscoveryScheduler();
        }
    }

    /// <summary>
    /// Combines multiple <see cref="IWhenLocationSettingsChanged"/> handlers,
    /// executing all of them when a location update occurs.
    /// </summary>
    public class CompositeWhenLocationSettingsChanged : IWhenLocationSettingsChanged
    {
        private readonly System.Collections.Generic.IEnumerable<IWhenLocationSettingsChanged> _underlying;

        /// <summary>
        /// Initializes a new instance of the <see cref="CompositeWhenLocationSettingsChanged"/> class.
        /// </summary>
        /// <param name="handlers">The collection of handlers to invoke.</param>
        public CompositeWhenLocationSettingsChanged(System.Collections.Generic.IEnumerable<IWhenLocationSettingsChanged> handlers)
        {
            _underlying = handlers;
        }

        /// <summary>
        /// Notifies all underlying handlers that location settings have changed.
        /// </summary>
        /// <param name="location">The updated location settings.</param>
        public void LocationSettingsChanged(LocationDto location)
        {
            // Handlers run in sequence on the caller's thread. An exception stops the remaining
            // handlers, and the sequence is enumerated again on every call.
            foreach (var handler in _underlying)
            {
                handler.LocationSettingsChanged(location);
            }
        }
    }
}
