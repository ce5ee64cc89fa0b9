/*
 * Checks agent start-up and settings behaviour that touches the process-wide configuration path.
 * One test builds the application with Bootstrapper, starts and stops it, then inspects the SQLite
 * tables, the profiler file and the migrated configuration file. Another shows that a profiler
 * unable to write its folder does not end the process. A third checks which change events
 * EnvironmentSettings raises, and in what order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using GartaRa.SnmpService;
using GartaRa.SnmpService.FeatureFlagging;
using GartaRa.SnmpService.Manager;
using GartaRa.SnmpService.Manager.Profiler;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GartaRa.Tests
{
    // In the stand-ins' collection because SystemSettings.ConfigurationFilePath is process-wide.
    [Collection("StandIns")]
    public class StartTests
    {
        [Fact]
        public void StartAndStopLeaveTheDatabaseTheProfilerFileAndAMigratedConfiguration()
        {
            var dataDirectory = Directory.CreateTempSubdirectory("gartara-start").FullName;
            // Each test points the shared configuration path at its own new folder before anything
            // reads settings.
            SystemSettings.ConfigurationFilePath = Path.Combine(dataDirectory, "agent-config.json");
            // An old configuration: no DataCollectorId (so no location either), the server URL
            // instead of UseSSL, an ApiKey and the old proxy authentication keys.
            File.WriteAllText(SystemSettings.ConfigurationFilePath, @"{ ""ConfigServerUrl"": ""http://localhost:5080/AgentConfigService.svc"", ""ApiKey"": ""old"",
                ""ProxyAuth"": ""HttpCredentials"", ""Domain"": ""CORP"", ""Username"": ""user"", ""Password"": ""secret"" }");
            // The profiler file name includes the current process id, so the test can predict it.
            var profilerFile = Path.Combine(dataDirectory, $"profiler_{Process.GetCurrentProcess().Id}.json");

            var application = new Bootstrapper(new StringFeatureProfile("")).BuildApplication(dataDirectory);
            application.Start();
            // The profiler writes its file asynchronously, so the test waits up to about five
            // seconds for it before stopping the application.
            for (int i = 0; !File.Exists(profilerFile) && i < 50; i++)
            {
                Thread.Sleep(100);
            }
            application.Stop();

            Assert.True(File.Exists(profilerFile));
            var tables = new List<string>();
            // Pooling is off so that closing the connection really releases the database file.
            using (var connection = new SqliteConnection($"Data Source={Path.Combine(dataDirectory, "poll.db")}; Pooling=False"))
            {
                connection.Open();
                using var reader = new SqliteCommand("SELECT name FROM sqlite_master WHERE type = 'table'", connection).ExecuteReader();
                while (reader.Read())
                {
                    tables.Add(reader.GetString(0));
                }
            }
            // Superset requires every listed table to exist and allows extra tables.
            Assert.Superset(new HashSet<string> { "Discovery", "Poll", "DiscoveredPrinter", "PolledPrinter", "Versions", "MibwalkResults" }, new HashSet<string>(tables));

            var configuration = JObject.Parse(File.ReadAllText(SystemSettings.ConfigurationFilePath));
            Assert.True(Guid.TryParse((string)configuration["DataCollectorId"], out _));
            // The old file had no version entry, so this value shows the migration ran through to
            // this configuration version.
            Assert.Equal("1.4.0.0", (string)configuration["ConfigVersion"]);
            Assert.Null(configuration["ConfigServerUrl"]);
            // The old server URL is removed and replaced by UseSSL; an http URL gives "False".
            Assert.Equal("False", (string)configuration["UseSSL"]);
            Assert.Null(configuration["ApiKey"]);
            Assert.Equal("True", (string)configuration["Configured"]);
            Assert.Null(configuration["ProxyAuth"]);
            Assert.Equal("True", (string)configuration["IsProxyAuthenticationEnabled"]);
            // The old Domain, Username and Password values move into the Proxy-prefixed keys, and
            // the old ProxyAuth value turns into a proxy-authentication flag.
            Assert.Equal(new[] { "CORP", "user", "secret" }, new[] { (string)configuration["ProxyDomain"], (string)configuration["ProxyUsername"], (string)configuration["ProxyPassword"] });
            Assert.Null(configuration["Username"]);
        }

        [Fact]
        public void AProfilerThatCannotSaveItsFileKeepsTheAgentRunning()
        {
            var missing = Path.Combine(Directory.CreateTempSubdirectory("gartara-profiler").FullName, "missing");
            using var profiler = new Profiler(missing, new AgentStatus());

            // The first save runs at once, on a timer thread.
            profiler.Start();
            Thread.Sleep(1000);

            // The folder is still absent, so the profiler did not create it; reaching this line
            // also shows the failed save on the timer thread did not end the process.
            Assert.False(Directory.Exists(missing));
        }

        [Fact]
        public async Task ChangingTheLocationOnTheSettingsObjectInUseRaisesBothEvents()
        {
            SystemSettings.ConfigurationFilePath = Path.Combine(Directory.CreateTempSubdirectory("gartara-settings").FullName, "agent-config.json");
            File.WriteAllText(SystemSettings.ConfigurationFilePath, $"{{ \"DataCollectorId\": \"{Guid.NewGuid()}\", \"LocationGuid\": \"{StandIns.LocationId}\" }}");
            // As Bootstrapper builds it.
            var environmentSettings = new EnvironmentSettings(new EnvironmentSettingsFileStorage(() => new LocationSpecificConfiguration(SystemSettings.ConfigurationFilePath)));
            var raised = new List<string>();
            environmentSettings.SettingsChanged += () => { raised.Add("settings"); return Task.CompletedTask; };
            // The handler reads the location from the settings when it runs, which shows whether
            // the new location is already in place.
            environmentSettings.LocationChanged += () => { raised.Add("location " + environmentSettings.Settings.Connection.LocationId); return Task.CompletedTask; };

            var settings = environmentSettings.Settings;
            var newLocation = Guid.NewGuid();
            // The change is made on the object returned by Settings and then passed back through
            // TryChangeSettings.
            settings.Connection.LocationId = newLocation;
            await environmentSettings.TryChangeSettings(settings);

            // SettingsChanged fires before LocationChanged, and by then the settings already hold
            // the new location.
            Assert.Equal(new[] { "settings", "location " + newLocation }, raised);
            settings = environmentSettings.Settings;
            settings.EnableAutoUpdate = false;
            await environmentSettings.TryChangeSettings(settings);
            // A change that leaves the location as it was raises only SettingsChanged.
            Assert.Equal(new[] { "settings", "location " + newLocation, "settings" }, raised);
        }
    }
}
