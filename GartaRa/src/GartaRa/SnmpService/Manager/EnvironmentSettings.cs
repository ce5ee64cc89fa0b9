using System;
using System.Threading.Tasks;
using GartaRa.Data.Remote;

namespace GartaRa.SnmpService.Manager
{
    /// <summary>
    /// The agent's per-install settings over a storage. Settings are loaded on first read and
    /// kept until they change or Invalidate is called, so every read sees the stored values.
    /// </summary>
    public class EnvironmentSettings : IEnvironmentSettings
    {
        private readonly IEnvironmentSettingsStorage _storage;
        private readonly object _lock = new object();
        private AgentSettings _settings;

        public EnvironmentSettings(IEnvironmentSettingsStorage storage)
        {
            _storage = storage;
        }

        public Guid DataCollectorId => _storage.GetDataCollectorId();

        public Guid AccountId => Settings.AccountId;

        public bool IsConfigured => _storage.GetIsConfigured();

        public void MarkAsConfigured()
        {
            _storage.SetIsConfigured(true);
            Invalidate();
        }

        public AgentSettings Settings
        {
            get
            {
                lock (_lock)
                {
                    return _settings ??= _storage.LoadSettings();
                }
            }
        }

        /// <summary>
        /// Saves the settings, then raises SettingsChanged and, when the stored location differs
        /// from the one before, LocationChanged. Each handler is awaited in turn.
        /// </summary>
        public async Task TryChangeSettings(AgentSettings settings)
        {
            // Read from the storage: a caller may have changed the cached Settings object itself.
            var previousLocationId = _storage.LoadSettings().Connection?.LocationId;

            _storage.SaveSettings(settings);
            Invalidate();

            await Raise(SettingsChanged);
            if (Settings.Connection?.LocationId != previousLocationId)
            {
                await Raise(LocationChanged);
            }
        }

        public event Func<Task> SettingsChanged;
        public event Func<Task> LocationChanged;

        public void Invalidate()
        {
            lock (_lock)
            {
                _settings = null;
            }
        }

        private static async Task Raise(Func<Task> handlers)
        {
            if (handlers == null)
            {
                return;
            }

            foreach (Func<Task> handler in handlers.GetInvocationList())
            {
                await handler();
            }
        }
    }
}
