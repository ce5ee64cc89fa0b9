/*
 * Builds the agent's object graph from one database in the given data directory and the
 * environment settings read from the configuration file. That database backs the storages, the
 * mibwalk repository and the discovery and polling factories. Three location-settings handlers
 * wrap the discovery, polling and reporting factories and go to the config manager inside one
 * composite handler. The standalone feature inverts the server flag passed to configurations and
 * schedules, and it swaps the auto-update manager for a null one. The finished pieces are passed
 * to the AgentApplication that BuildApplication returns.
 */
using System;
using System.Net;
using GartaRa.AutoUpdater;
using GartaRa.Data.CollectedData;
using GartaRa.SnmpService.AutoUpdates;
using GartaRa.SnmpService.FeatureFlagging;
using GartaRa.SnmpService.Manager;
using GartaRa.SnmpService.Manager.Profiler;
using GartaRa.SnmpService.Remote;
using GartaRa.SnmpService.TransactionalPolling;
using _valrevel.ModelsDirectory.Api.Client;

namespace GartaRa.SnmpService
{
    public class Bootstrapper
    {
        /// <summary>
        /// Read once per process from the executing assembly and passed to the polling scanner
        /// factory.
        /// </summary>
        private static readonly string AgentVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

        private readonly IFeatureProfile _featureProfile;

        public Bootstrapper(IFeatureProfile featureProfile)
        {
            _featureProfile = featureProfile;
        }

        public AgentApplication BuildApplication(string dataDirectory)
        {
            // Captured in the poll-table lambda below, so every cache built by that lambda uses
            // this one value.
            int pollTableCacheDuration = SystemSettings.GetPollTableCacheDuration();
            EnvironmentSettings environmentSettings = BuildEnvironmentSettings();
            // ServicePointManager is process-wide, so this affects every later connection in the
            // process; when the flag is false the current setting is left as it is.
            if (environmentSettings.Settings.Connection.ForceTls12)
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            }

            bool isStandalone = _featureProfile.HasFeature(Features.Standalone);
            // A single instance is shared by both storages, the mibwalk repository, both default
            // factories and the application.
            var database = new Database(dataDirectory);
            var agentStatus = new AgentStatus();

            var profiler = new Profiler(dataDirectory, agentStatus);
            var discoveriesStorage = new SqlLiteDiscoveriesStorage(database);
            var pollingStorage = new SqlLitePollingStorage(database);
            var mibwalkResultsRepository = new SqliteMibwalkResultsRepository(database);

            // The client gets two factories, one for the models directory endpoint and one for the
            // agent server's modelsDirectory/ path; each reads the proxy settings when it is
            // invoked.
            var modelsRegistry = new ModelsRegistry(new ModelsDirectoryApiMirroringClient(
                () => HttpModelsDirectoryApi.Create(
                    SystemSettings.ModelsDirectoryApiEndpoint,
                    environmentSettings.Settings.Connection.Proxy.CreateDefaultProxySettings()
                ),
                () => HttpModelsDirectoryApi.Create(
                    SystemSettings.GetAgentServerApiEndpoint(environmentSettings.Settings.Connection.UseSSL) + "modelsDirectory/",
                    environmentSettings.Settings.Connection.Proxy.CreateDefaultProxySettings()
                )
            ));

            // One calculator is shared by discovery, polling and reporting.
            var periodicScheduleTimeCalculator = new PeriodicScheduleTimeCalculator();

            var discoveryFactory = new DiscoverySchedulerFactory(location => new DiscoveryConfiguration(location, !isStandalone, periodicScheduleTimeCalculator), new DefaultDiscoveryFactory(database), discoveriesStorage, profiler, agentStatus, modelsRegistry, environmentSettings);
            // Poll tables come from a chain: the WCF source is wrapped in profiling and then in a
            // cache held for pollTableCacheDuration. Each invocation of the lambda builds a new
            // chain and a new config service, so separate chains share no cached entries.
            var pollingScannerFactory = new PollingScannerFactory(location => new PollingConfiguration(location, BuildAgentConfigService(environmentSettings), !isStandalone, periodicScheduleTimeCalculator), pollingStorage, discoveriesStorage, new DefaultPollFactory(database), profiler, () => new CachingPollTableSource(new ProfilingPollTableSource(profiler, new WcfPollTableSource(BuildAgentConfigService(environmentSettings))), pollTableCacheDuration), agentStatus, modelsRegistry, AgentVersion, environmentSettings, mibwalkResultsRepository);
            // The config service client is made by a lambda, which the factory invokes once for
            // each send.
            var reportsSenderFactory = new ReportsSenderFactory(environmentSettings, () => new CompositeAgentConfigServiceClient(environmentSettings.Settings.Connection), new ReportManager(new ViewerReportBuilder(pollingStorage, profiler, environmentSettings, isStandalone, mibwalkResultsRepository), profiler), pollingStorage, profiler, agentStatus);

            var restartDiscoveryWhenLocationsSettingsChanges = new RestartDiscoveryWhenLocationsSettingsChanges(discoveryFactory);
            var restartPollingWhenLocationsSettingsChanges = new RestartPollingWhenLocationsSettingsChanges(pollingScannerFactory, agentStatus);
            var restartReportingWhenLocationsSettingsChanges = new RestartReportingWhenLocationsSettingsChanges(reportsSenderFactory, !isStandalone, periodicScheduleTimeCalculator);

            var agentConfigManager = BuildConfigManager(environmentSettings, restartDiscoveryWhenLocationsSettingsChanges, restartPollingWhenLocationsSettingsChanges, restartReportingWhenLocationsSettingsChanges);

            // The cast gives the conditional expression a type that both branches share.
            var autoUpdateManager = !isStandalone ? (IAutoUpdateManager)new AutoUpdateManager(new DefaultAutoUpdaterFactory(environmentSettings), SystemSettings.AutoUpdateCheckingInterval) : new NullAutoUpdateManager();

            return new AgentApplication(environmentSettings, agentConfigManager, database, autoUpdateManager, profiler, reportsSenderFactory, discoveriesStorage, restartDiscoveryWhenLocationsSettingsChanges, restartPollingWhenLocationsSettingsChanges);
        }

        private static EnvironmentSettings BuildEnvironmentSettings()
        {
            // The storage takes a factory, so the configuration object is created when the storage
            // invokes it, not here.
            return new EnvironmentSettings(new EnvironmentSettingsFileStorage(() => new LocationSpecificConfiguration(SystemSettings.ConfigurationFilePath)));
        }

        private ConfigManager BuildConfigManager(IEnvironmentSettings environmentSettings, params IWhenLocationSettingsChanged[] whenLocationSettingsHandlers)
        {
            // Both clients come from factories, so each call can build a fresh config service
            // client and a fresh mibwalk API. The API's URL depends on UseSSL, and it uses the
            // configured proxy.
            return new ConfigManager(() => new CompositeAgentConfigServiceClient(environmentSettings.Settings.Connection), new CompositeWhenLocationSettingsChanged(whenLocationSettingsHandlers), () => new CloudMibwalkApi(SystemSettings.GetCloudMibwalkApiUrl(environmentSettings.Settings.Connection.UseSSL).ToString(), environmentSettings.Settings.Connection.Proxy.CreateDefaultProxySettings()));
        }

        private static IAgentConfigService BuildAgentConfigService(IEnvironmentSettings environmentSettings)
        {
            // UseSSL is read through a lambda, so the client uses the value current when it asks.
            return new CorrectlyClosingWcfAgentConfigServiceClient(() => environmentSettings.Settings.Connection.UseSSL);
        }
    }
}
