/*
 * Drives ConfigManager as the bootstrapper builds it, with one recording Handler and a
 * CountingApi. CountingApi wraps the real location client and bumps the test's _fetches counter
 * after every fetch, whether it returns or throws. Fetch calls SetLocation, waits for that counter
 * to move, then sleeps while the handlers run. The tests can then check, in order, what the
 * handler received and which configuration status is reported. The last test checks
 * UnauthorizedLocationsService.ValidateConnection and the SOAP client's salt field against the
 * served locations data.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using GartaRa.Data.Remote;
using GartaRa.SnmpService;
using GartaRa.SnmpService.Manager;
using GartaRa.SnmpService.Remote;
using Server.Data.Dto;
using Xunit;

namespace GartaRa.Tests
{
    [Collection("StandIns")]
    public class LocationSettingsTests
    {
        private readonly StandIns _standIns;
        /// <summary>
        /// CountingApi increments this from a pool thread through Interlocked, and Fetch reads it
        /// to see that a fetch has ended.
        /// </summary>
        private int _fetches;

        public LocationSettingsTests(StandIns standIns)
        {
            _standIns = standIns;
        }

        /// <summary>
        /// Records the settings the config manager hands to its location-changed handlers; throws
        /// on the first call when asked to.
        /// </summary>
        private sealed class Handler : IWhenLocationSettingsChanged
        {
            public readonly List<LocationDto> Locations = new();
            /// <summary>
            /// Cleared at the first throw, so only one call fails and later calls are recorded.
            /// </summary>
            public bool ThrowOnce;

            public void LocationSettingsChanged(LocationDto location)
            {
                if (ThrowOnce)
                {
                    ThrowOnce = false;
                    throw new InvalidOperationException("handler failed");
                }
                Locations.Add(location);
            }
        }

        /// <summary>Counts the fetches that have returned or failed.</summary>
        private sealed class CountingApi : ICloudMibwalkApi
        {
            private readonly ICloudMibwalkApi _api;
            private readonly LocationSettingsTests _test;

            public CountingApi(ICloudMibwalkApi api, LocationSettingsTests test)
            {
                _api = api;
                _test = test;
            }

            public LocationDto GetLocationSettings(Guid locationId)
            {
                try
                {
                    return _api.GetLocationSettings(locationId);
                }
                finally
                {
                    // The increment sits in finally so that a failed fetch, such as the 404 for an
                    // unknown id, still counts; otherwise Fetch would wait out its full timeout
                    // and fail.
                    Interlocked.Increment(ref _test._fetches);
                }
            }
        }

        /// <summary>As Bootstrapper.BuildConfigManager builds it (the config service factory is not used by it).</summary>
        private ConfigManager BuildConfigManager(Handler handler)
        {
            // The manager calls the lambda whenever it needs a client, so each client it gets is a
            // CountingApi tied to this test instance.
            return new ConfigManager(null, new CompositeWhenLocationSettingsChanged(new IWhenLocationSettingsChanged[] { handler }),
                () => new CountingApi(new CloudMibwalkApi(SystemSettings.GetCloudMibwalkApiUrl(false).ToString(), new AgentProxySettings().CreateDefaultProxySettings()), this));
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Checks up to 100 times, 100 ms apart, so about 10 s; the final assert then reports a
            // condition that is still false.
            for (int i = 0; !condition() && i < 100; i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(condition());
        }

        /// <summary>SetLocation fetches at once on a pool thread; this waits until that fetch has been handled.</summary>
        private void Fetch(ConfigManager manager, Guid locationId)
        {
            // The count is taken before SetLocation, so only a fetch that ends after this call
            // satisfies the wait.
            var fetches = _fetches;
            manager.SetLocation(locationId);
            WaitFor(() => _fetches > fetches);
            // The handlers run right after the fetch returns, on the same thread.
            Thread.Sleep(200);
        }

        [Fact]
        public void AChangedLocationRestartsTheHandlersAnEqualOneDoesNotAnUnknownOneKeepsTheOld()
        {
            var handler = new Handler();
            using var manager = BuildConfigManager(handler);

            Fetch(manager, StandIns.LocationId);
            Assert.Equal("Stand-in Office", Assert.Single(handler.Locations).Name);
            Assert.Equal(ConfigurationStatus.UptodateConfiguration, manager.GetConfigurationStatus());

            // The same location with unchanged data must not reach the handler a second time.
            Fetch(manager, StandIns.LocationId);
            Assert.Single(handler.Locations);

            // Changing PeriodMin from 3 to 4 makes the served settings differ, so the next fetch
            // must reach the handler.
            _standIns.EditData("locations.json", "\"PeriodMin\": 3", "\"PeriodMin\": 4");
            try
            {
                Fetch(manager, StandIns.LocationId);
            }
            finally
            {
                _standIns.EditData("locations.json", "\"PeriodMin\": 4", "\"PeriodMin\": 3");
            }
            // The two recorded locations map to their PeriodMin: 3 from the first fetch and 4 from
            // the edited one.
            Assert.Equal(new[] { 3, 4 }, handler.Locations.ConvertAll(location => location.Pooling.PeriodMin));

            // The server answers 404: the held settings stay and are reported as cached.
            Fetch(manager, Guid.NewGuid());
            Assert.Equal(2, handler.Locations.Count);
            Assert.Equal(ConfigurationStatus.CachedConfiguration, manager.GetConfigurationStatus());
        }

        [Fact]
        public void SettingsAHandlerFailedOnAreHandedOutAgainOnTheNextFetch()
        {
            var handler = new Handler { ThrowOnce = true };
            using var manager = BuildConfigManager(handler);

            Fetch(manager, StandIns.LocationId);
            Assert.Empty(handler.Locations);
            // The failed handler leaves no held settings, so the status is NoConfiguration rather
            // than cached.
            Assert.Equal(ConfigurationStatus.NoConfiguration, manager.GetConfigurationStatus());

            // The data is unchanged, yet the settings are handed out again because the first
            // hand-out failed.
            Fetch(manager, StandIns.LocationId);
            Assert.Equal("Stand-in Office", Assert.Single(handler.Locations).Name);
        }

        [Fact]
        public void ValidateConnectionNamesAKnownLocationAndRejectsAnUnknownOrMissingId()
        {
            var service = new UnauthorizedLocationsService();

            // UseSSL is false here, as in the config files the other tests write.
            var info = service.ValidateConnection(new AgentConnectionSettings { LocationId = StandIns.LocationId, UseSSL = false, Proxy = new AgentProxySettings() });

            Assert.Equal((StandIns.LocationId, "Stand-in Office", "Stand-in Company"), (info.Id, info.Name, info.CompanyName));
            Assert.Throws<ProvidedLocationIdIsInvalid>(() => service.ValidateConnection(new AgentConnectionSettings { LocationId = Guid.NewGuid(), UseSSL = false, Proxy = new AgentProxySettings() }));
            // A default AgentConnectionSettings carries no location id.
            Assert.Throws<LocationIdHasNotBeenSpecified>(() => service.ValidateConnection(new AgentConnectionSettings()));

            // The SOAP form of the location (the server's LocationDto(Location)) carries its salt.
            _standIns.EditData("locations.json", "\"UsmPasswordSalt\": null", "\"UsmPasswordSalt\": \"c2FsdA==\"");
            try
            {
                Assert.Equal("c2FsdA==", new CorrectlyClosingWcfAgentConfigServiceClient(() => false).GetLocationSettings(StandIns.LocationId).UsmPasswordSalt);
            }
            finally
            {
                // Restored in finally so the null salt is back for other tests.
                _standIns.EditData("locations.json", "\"UsmPasswordSalt\": \"c2FsdA==\"", "\"UsmPasswordSalt\": null");
            }
        }
    }
}
