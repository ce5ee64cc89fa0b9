/*
 * Builds a polling scheduler for one location by combining shared services held by the factory
 * with parts made fresh on each call. Create calls the configuration factory for the location and
 * the poll table source factory, then makes a new SNMP channel factory that both the model
 * descriptor resolver and the scanner use. The same configuration object goes to both the scanner
 * and the scheduler, so the scheduler and the scanner read the same location settings.
 */
using System;
using Server.Data.Dto;
using GartaRa.SnmpService.Manager.Polling;
using GartaRa.SnmpService.Manager.Profiler;
using GartaRa.SnmpService.TransactionalPolling;

namespace GartaRa.SnmpService.Manager
{
    public class PollingScannerFactory
    {
        /// <summary>
        /// Invoked once per Create, so each location gets its own configuration object.
        /// </summary>
        private readonly Func<LocationDto, IPollingConfiguration> _pollingConfigurationFactory;
        private readonly IPollingStorage _pollingStorage;
        private readonly IDiscoveriesStorage _discoveriesStorage;
        private readonly IPollFactory _pollFactory;
        private readonly IProfiler _profiler;
        /// <summary>
        /// This is held as a factory rather than an instance, so each created scanner gets its own
        /// poll table source.
        /// </summary>
        private readonly Func<IPollTableSource> _pollTableSourceFactory;
        private readonly IAgentStatus _agentStatus;
        private readonly ModelsRegistry _modelsRegistry;
        private readonly string _agentVersion;
        private readonly IEnvironmentSettings _environmentSettings;
        private readonly SqliteMibwalkResultsRepository _mibwalkResultsRepository;

        public PollingScannerFactory(
            Func<LocationDto, IPollingConfiguration> pollingConfigurationFactory,
            IPollingStorage pollingStorage,
            IDiscoveriesStorage discoveriesStorage,
            IPollFactory pollFactory,
            IProfiler profiler,
            Func<IPollTableSource> pollTableSourceFactory,
            IAgentStatus agentStatus,
            ModelsRegistry modelsRegistry,
            string agentVersion,
            IEnvironmentSettings environmentSettings,
            SqliteMibwalkResultsRepository mibwalkResultsRepository)
        {
            _pollingConfigurationFactory = pollingConfigurationFactory;
            _pollingStorage = pollingStorage;
            _discoveriesStorage = discoveriesStorage;
            _pollFactory = pollFactory;
            _profiler = profiler;
            _pollTableSourceFactory = pollTableSourceFactory;
            _agentStatus = agentStatus;
            _modelsRegistry = modelsRegistry;
            _agentVersion = agentVersion;
            _environmentSettings = environmentSettings;
            _mibwalkResultsRepository = mibwalkResultsRepository;
        }

        public IPollingScheduler Create(LocationDto location)
        {
            IPollingConfiguration configuration = _pollingConfigurationFactory.Invoke(location);
            var pollTableSource = _pollTableSourceFactory.Invoke();

            var channelFactory = new SnmpChannelFactory();

            // The scanner gets a fresh MAC address resolver over a new network-interface query, so
            // nothing from these two objects is shared between schedulers.
            return new PollingScheduler(
                new PollingScanner(
                    _pollingStorage,
                    _pollFactory,
                    _discoveriesStorage,
                    configuration,
                    pollTableSource,
                    _profiler,
                    new MacAddressResolver(new NetworkInterfaceSnmpQuery()),
                    new ModelDescriptorResolver(channelFactory),
                    channelFactory,
                    _modelsRegistry,
                    _agentVersion,
                    _environmentSettings,
                    _mibwalkResultsRepository),
                configuration,
                _agentStatus);
        }
    }
}
