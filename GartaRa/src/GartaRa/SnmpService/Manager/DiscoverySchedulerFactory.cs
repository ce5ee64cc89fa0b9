using System;
using Server.Data.Dto;
using GartaRa.SnmpService.Manager.Profiler;

namespace GartaRa.SnmpService.Manager
{
    /// <summary>
    /// Builds one discovery scheduler per location.
    /// </summary>
    public class DiscoverySchedulerFactory
    {
        private readonly Func<LocationDto, IDiscoveryConfiguration> _configurationFactory;
        private readonly IDiscoveryFactory _discoveryFactory;
        private readonly IDiscoveriesStorage _discoveriesStorage;
        private readonly IProfiler _profiler;
        private readonly IAgentStatus _agentStatus;
        private readonly ModelsRegistry _modelsRegistry;
        private readonly IEnvironmentSettings _environmentSettings;

        public DiscoverySchedulerFactory(
            Func<LocationDto, IDiscoveryConfiguration> configurationFactory,
            IDiscoveryFactory discoveryFactory,
            IDiscoveriesStorage discoveriesStorage,
            IProfiler profiler,
            IAgentStatus agentStatus,
            ModelsRegistry modelsRegistry,
            IEnvironmentSettings environmentSettings)
        {
            _configurationFactory = configurationFactory;
            _discoveryFactory = discoveryFactory;
            _discoveriesStorage = discoveriesStorage;
            _profiler = profiler;
            _agentStatus = agentStatus;
            _modelsRegistry = modelsRegistry;
            _environmentSettings = environmentSettings;
        }

        public IDiscoveryScheduler Create(LocationDto location)
        {
            // The same configuration goes to the executor and the scheduler, so the schedule and
            // the scanned addresses always belong to the same location settings.
            IDiscoveryConfiguration configuration = _configurationFactory.Invoke(location);

            // One channel factory per location, shared by the model descriptor resolver and the
            // MAC address reads.
            var channelFactory = new SnmpChannelFactory();

            return new DiscoveryScheduler(
                new DiscoveryExecutor(
                    configuration,
                    _discoveryFactory,
                    _discoveriesStorage,
                    _profiler,
                    new ModelDescriptorResolver(channelFactory),
                    new MacAddressResolver(new NetworkInterfaceSnmpQuery()),
                    channelFactory,
                    _modelsRegistry,
                    _environmentSettings),
                configuration,
                _agentStatus);
        }
    }
}
