/*
 * Runs update checks on a repeating AsyncTimer whose callback is CheckForUpdates. Each check gets
 * a fresh updater from the factory and awaits its TryUpdate. Start and Stop only start or stop
 * that timer, and IsRunning reports the timer's state. NullAutoUpdateManager is a no-op
 * implementation whose IsRunning is always false.
 */
using System;
using System.Reflection;
using GartaRa.SnmpService.Manager;
using ILog = log4net.ILog;
using LogManager = log4net.LogManager;

namespace GartaRa.SnmpService.AutoUpdates
{
    public class NullAutoUpdateManager : IAutoUpdateManager
    {
        public void Start()
        {
        }

        public void Stop()
        {
        }

        public bool IsRunning => false;
    }

    public class AutoUpdateManager : IAutoUpdateManager
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IAutoUpdaterFactory _autoUpdaterFactory;
        private readonly AsyncTimer _asyncTimer;

        public AutoUpdateManager(IAutoUpdaterFactory autoUpdaterFactory, TimeSpan intervalDuration)
        {
            _autoUpdaterFactory = autoUpdaterFactory;
            _asyncTimer = new AsyncTimer(CheckForUpdates, intervalDuration, TimeSpan.FromSeconds(30));
        }

        public bool IsRunning
        {
            get { return _asyncTimer.IsRunning; }
        }

        public async System.Threading.Tasks.Task CheckForUpdates()
        {
            // A new updater is built for every check, so DefaultAutoUpdaterFactory reads the
            // connection settings again on each tick.
            var autoUpdater = _autoUpdaterFactory.CreateAutoUpdater();

            Log.Debug($"Checking for new updates {autoUpdater}");

            await autoUpdater.TryUpdate();
        }

        public void Start()
        {
            // A second Start while the timer runs returns at once, so the timer is started only
            // once and nothing is logged.
            if (_asyncTimer.IsRunning)
            {
                return;
            }

            Log.Info($"Starting auto update manager [CheckInterval {_asyncTimer.Interval}]");

            _asyncTimer.Start();

            Log.Info("Auto update manager started");
        }

        public void Stop()
        {
            if (!_asyncTimer.IsRunning)
            {
                return;
            }

            Log.Info("Stopping auto update manager");

            // A TimeoutException from stopping the timer is logged as a warning and not rethrown,
            // so Stop still logs that it stopped; other exceptions propagate.
            try
            {
                _asyncTimer.Stop();
            }
            catch (TimeoutException ex)
            {
                Log.Warn($"Got timeout while waiting for AutoUpdate manager top stop: {ex}");
            }
            
            Log.Info("Auto update manager stopped");
        }
    }
}
