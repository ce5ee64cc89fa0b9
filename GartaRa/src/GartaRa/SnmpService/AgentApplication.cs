using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using GartaRa.SnmpService.AutoUpdates;
using GartaRa.SnmpService.Configuration;
using GartaRa.SnmpService.Manager;
using GartaRa.SnmpService.Manager.Profiler;
using log4net;

namespace GartaRa.SnmpService
{
    /// <summary>
    /// Starts and stops the agent built by Bootstrapper. Discovery, polling and reporting are
    /// started by the config manager once it has fetched the location's settings.
    /// </summary>
    public class AgentApplication
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static readonly string DotTraceSnapshotDirectory = Path.Combine(Path.GetTempPath(), "GartaRa", "dotTrace");

        private readonly IEnvironmentSettings _environmentSettings;
        private readonly IConfigManager _configManager;
        private readonly IDatabase _database;
        private readonly IAutoUpdateManager _autoUpdateManager;
        private readonly Profiler _profiler;
        private readonly IDiscoverySchedulerContainer _discovery;
        private readonly IPollingSchedulerContainer _polling;

        /// <summary>
        /// reportsSender and discoveriesStorage serve a user interface, which this agent does not
        /// have; they are accepted and not used.
        /// </summary>
        public AgentApplication(IEnvironmentSettings environmentSettings, IConfigManager configManager, IDatabase database, IAutoUpdateManager autoUpdateManager, Profiler profiler, IReportsSender reportsSender, IDiscoveriesStorage discoveriesStorage, IDiscoverySchedulerContainer discovery, IPollingSchedulerContainer polling)
        {
            _environmentSettings = environmentSettings;
            _configManager = configManager;
            _database = database;
            _autoUpdateManager = autoUpdateManager;
            _profiler = profiler;
            _discovery = discovery;
            _polling = polling;
        }

        public void Start()
        {
            Log.Info("Starting agent");

            // Bootstrapper has read the settings once already (ForceTls12, which no migration
            // touches); Invalidate makes every later read see the migrated file.
            MigrateConfiguration();
            _environmentSettings.Invalidate();

            _database.Open();
            _profiler.Start();

            var settings = _environmentSettings.Settings;
            if (settings.EnableAutoUpdate)
            {
                _autoUpdateManager.Start();
            }

            if (settings.EnableDotTraceProfiler)
            {
                DottraceProfiler.Instance.StartProfiling(DotTraceSnapshotDirectory);
            }

            var locationId = settings.Connection.LocationId;
            if (locationId.HasValue)
            {
                _configManager.SetLocation(locationId.Value);
            }
            else
            {
                Log.Warn($"No location configured (LocationGuid in {SystemSettings.ConfigurationFilePath}); waiting for one");
            }

            _environmentSettings.LocationChanged += OnLocationChanged;
            _environmentSettings.SettingsChanged += OnSettingsChanged;

            Log.Info("Agent started");
        }

        /// <summary>
        /// Undoes Start in reverse. Each step is logged and a failing step does not keep the
        /// later ones from running.
        /// </summary>
        public void Stop()
        {
            Log.Info("Stopping agent");

            Try("Unsubscribing from settings changes", () =>
            {
                _environmentSettings.SettingsChanged -= OnSettingsChanged;
                _environmentSettings.LocationChanged -= OnLocationChanged;
            });
            Try("Stopping location settings reloads", () => _configManager.Dispose());
            Try("Stopping discovery", () => _discovery.GetCurrent().Stop());
            Try("Stopping polling", () =>
            {
                var polling = _polling.GetCurrent();
                polling.Stop();
                (polling as IDisposable)?.Dispose();
            });
            Try("Stopping DotTrace profiler", () => DottraceProfiler.Instance.StopProfiling());
            Try("Stopping auto update", () => _autoUpdateManager.Stop());
            Try("Stopping profiler", () => _profiler.Dispose());
            Try("Closing database", () => _database.Close());

            Log.Info("Agent stopped");
        }

        /// <summary>
        /// Brings the per-install settings file up to date: ConfigVersion first, then each
        /// versioned migration in version order.
        /// </summary>
        private static void MigrateConfiguration()
        {
            new ConfigurationMigrator(
                new LocationSpecificConfiguration(SystemSettings.ConfigurationFilePath),
                new CompositeConfigurationMigration(
                    new AddVersionToConfiguration(),
                    new DetermineSslSettings(new Version(1, 1, 0, 0)),
                    new DetermineApiKeyForExistingLocations(new Version(1, 2, 0, 0)),
                    new ConvertApiKeyToConfiguredFlag(new Version(1, 3, 0, 0)),
                    new ConvertProxyAuthenticationSettings(new Version(1, 4, 0, 0))
                )).EnsureUpToDate();
        }

        private Task OnLocationChanged()
        {
            _configManager.SetLocation(_environmentSettings.Settings.Connection.LocationId ?? Guid.Empty);
            return Task.CompletedTask;
        }

        private Task OnSettingsChanged()
        {
            var settings = _environmentSettings.Settings;
            if (settings.EnableAutoUpdate)
            {
                _autoUpdateManager.Start();
            }
            else
            {
                _autoUpdateManager.Stop();
            }

            if (settings.EnableDotTraceProfiler)
            {
                DottraceProfiler.Instance.StartProfiling(DotTraceSnapshotDirectory);
            }
            else
            {
                DottraceProfiler.Instance.StopProfiling();
            }

            return Task.CompletedTask;
        }

        private static void Try(string step, Action action)
        {
            Log.Info(step);
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Log.Error($"{step} failed", ex);
            }
        }
    }
}
