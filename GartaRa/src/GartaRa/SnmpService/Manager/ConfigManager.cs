/*
 * Periodically fetches a location's settings from the cloud API, holds the last settings received,
 * and tells a callback when they change. SetLocation starts a timer that fires at once and then
 * repeats, every 30 seconds while no settings are held and every 10 minutes after that.
 * GetConfigurationStatus derives its answer from the location id, the held settings and whether
 * the last load succeeded. ForceReload runs a load on the caller's thread and applies the result
 * even when unchanged. Dispose stops the timer.
 */
using System;
using System.Threading;
using GartaRa.Data.Remote;
using GartaRa.SnmpService.Remote;
using Server.Data.Dto;

namespace GartaRa.SnmpService.Manager
{
    public class ConfigManager : IConfigManager, IConfigurationStatusTracker, IDisposable
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private readonly Func<IAgentConfigService> _agentConfigServiceFactory;
        private readonly Func<ICloudMibwalkApi> _cloudMibwalkApiFactory;
        private readonly IWhenLocationSettingsChanged _callback;
        private LocationDto _location;
        private Guid _locationId;
        private bool _isUpToDate;
        private Timer _locationTimer;

        // Location settings

        public LocationDto Location => _location;

        // IConfigurationStatusTracker

        public ConfigurationStatus GetConfigurationStatus()
        {
            // Checked in this order: without a location id the status is NoLocation even if
            // settings are still held.
            if (_locationId == Guid.Empty)
            {
                return ConfigurationStatus.NoLocation;
            }

            if (Location == null)
            {
                return ConfigurationStatus.NoConfiguration;
            }

            // Settings are held but the most recent load threw, so they may be stale.
            if (_isUpToDate == false)
            {
                return ConfigurationStatus.CachedConfiguration;
            }

            return ConfigurationStatus.UptodateConfiguration;
        }

        // End of IConfigurationStatusTracker

        public ConfigManager(Func<IAgentConfigService> agentConfigServiceFactory, IWhenLocationSettingsChanged callback, Func<ICloudMibwalkApi> cloudMibwalkApiFactory)
        {
            _agentConfigServiceFactory = agentConfigServiceFactory;
            _callback = callback;
            _cloudMibwalkApiFactory = cloudMibwalkApiFactory;
            _isUpToDate = false;
        }

        public void SetLocation(Guid locationId)
        {
            _locationId = locationId;
            // The old timer is disposed first so only one timer keeps reloading.
            _locationTimer?.Dispose();
            // The callback reads the _locationId field when it runs rather than this argument.
            _locationTimer = new Timer(_ => DoLoadConfig(_locationId), null, 0, GetDelayMilliseconds());
        }

        public void ForceReload()
        {
            DoLoadConfig(_locationId, true);
        }

        private int GetDelayMilliseconds()
        {
            // Example: id set and nothing loaded gives 30000 ms; once settings are held, or with
            // no id, 600000 ms.
            if (_locationId != Guid.Empty && Location == null)
            {
                // If location ID is known but we didn't receive the details, try again soon.
                return 30 * 1000;
            }
            else
            {
                return 10 * 60 * 1000;
            }
        }

        private void DoLoadConfig(Guid locationId, bool force = false)
        {
            try
            {
                Log.Info($"Loading location {locationId} settings");
                var upstreamLocation = _cloudMibwalkApiFactory().GetLocationSettings(locationId);
                // Applies settings when new ones differ from those held or none are held yet;
                // force applies whatever came back.
                if ((upstreamLocation != null && ((Location == null) || (upstreamLocation.Equals(Location) == false))) || force)
                {
                    // The handlers run first: when one throws, the old settings stay held, so the
                    // next reload sees the change again and retries them.
                    Log.Info($"Location {locationId} settings changed ({upstreamLocation?.Name}); restarting discovery, polling and reporting");
                    _callback.LocationSettingsChanged(upstreamLocation);
                    _location = upstreamLocation;
                    // Recomputes the period, so after the first successful load the timer moves
                    // from 30 seconds to 10 minutes.
                    _locationTimer.Change(GetDelayMilliseconds(), GetDelayMilliseconds());
                }

                _isUpToDate = true;
            }
            catch (Exception e)
            {
                Log.Error("Unable to load location settings. Continuing to use old settings if available", e);
                // _location is left untouched, so callers keep the last good settings.
                _isUpToDate = false;
            }
        }

        public void Dispose()
        {
            _locationTimer?.Dispose();
        }
    }
}
