/*
 * Checks the auto-update manager end to end. With the served version file edited to 1.1.0, a
 * started manager must download the 1.1.0 package into the temp updates folder, and its bytes must
 * match the package under DataDir. Once the edit is reverted, a direct CheckForUpdates call must
 * not create a 1.0.0 folder. The config file is written first because the settings lambda reads
 * SystemSettings.ConfigurationFilePath each time it runs. The test shares the StandIns collection,
 * so its data edit is undone in finally.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using GartaRa.SnmpService;
using GartaRa.SnmpService.AutoUpdates;
using GartaRa.SnmpService.Manager;
using Xunit;

namespace GartaRa.Tests
{
    [Collection("StandIns")]
    public class AutoUpdateTests
    {
        private readonly StandIns _standIns;

        public AutoUpdateTests(StandIns standIns)
        {
            _standIns = standIns;
        }

        [Fact]
        public async Task ANewerVersionIsFetchedAndTheRunningOneIsNot()
        {
            // A new temp directory on each run, so no config file from an earlier run is read.
            var configFile = Path.Combine(Directory.CreateTempSubdirectory("gartara-autoupdate").FullName, "agent-config.json");
            // Without a DataCollectorId the location would be reset.
            File.WriteAllText(configFile, $"{{ \"DataCollectorId\": \"{Guid.NewGuid()}\", \"LocationGuid\": \"{StandIns.LocationId}\", \"UseSSL\": \"False\" }}");
            // This static is process-wide and the lambda below reads it lazily, so it must point
            // at this file whenever the settings load.
            SystemSettings.ConfigurationFilePath = configFile;
            // As Bootstrapper builds them; the interval only spaces the checks after the first.
            var environmentSettings = new EnvironmentSettings(new EnvironmentSettingsFileStorage(() => new LocationSpecificConfiguration(SystemSettings.ConfigurationFilePath)));
            var manager = new AutoUpdateManager(new DefaultAutoUpdaterFactory(environmentSettings), TimeSpan.FromMilliseconds(200));
            // This folder is shared across runs, so it is deleted first; otherwise a package left
            // by a previous run would end the wait below at once.
            var updates = Path.Combine(Path.GetTempPath(), "GartaRa", "updates");
            var fetched = Path.Combine(updates, "1.1.0", "GartaRa-1.1.0.package");
            if (Directory.Exists(updates))
            {
                Directory.Delete(updates, true);
            }

            _standIns.EditData("autoupdate.json", "\"1.0.0\"", "\"1.1.0\"");
            try
            {
                manager.Start();
                // Polls up to 50 times, 100 ms apart, so about 5 s, for the package to appear; if
                // it never does, the byte comparison below fails.
                for (int i = 0; !File.Exists(fetched) && i < 50; i++)
                {
                    Thread.Sleep(100);
                }
                // Stopping here makes the later CheckForUpdates call the only check that sees the
                // reverted 1.0.0.
                manager.Stop();

                Assert.Equal(File.ReadAllBytes(Path.Combine(_standIns.DataDir, "packages", "1.1.0.package")), File.ReadAllBytes(fetched));
            }
            finally
            {
                // This runs even if the wait or the comparison fails, so the shared data file is
                // back at 1.0.0 for the other tests in the collection.
                _standIns.EditData("autoupdate.json", "\"1.1.0\"", "\"1.0.0\"");
            }

            // The stand-in offers 1.0.0, the version the agent runs: nothing is fetched (there is
            // no 1.0.0 package, so a fetch would throw here).
            await manager.CheckForUpdates();
            Assert.False(Directory.Exists(Path.Combine(updates, "1.0.0")));
        }
    }
}
