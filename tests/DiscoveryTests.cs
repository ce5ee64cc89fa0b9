/*
 * Runs the agent's discovery against printers answering on loopback addresses and checks what it
 * stores. DiscoveryRun builds a fresh database, profiler, discovery storage, models registry and
 * scheduler factory for each test. A test edits the fetched LocationDto, calls Discover, which
 * blocks until AgentStatus raises DiscoveryFinished, and then reads the rows back from storage.
 * The tests cover the v2c community fallback and the hiding of stale or out-of-range rows, SNMPv3
 * mode detection, the blocking discoverer's target port, and the registration of a model the
 * directory lacks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GartaRa.Data.CollectedData;
using GartaRa.Data.Remote;
using GartaRa.SnmpService;
using GartaRa.SnmpService.Manager;
using GartaRa.SnmpService.Manager.Discoverer;
using GartaRa.SnmpService.Manager.Profiler;
using GartaRa.SnmpService.Remote;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using QuaroRen.Monads;
using Server.Data.Dto;
using Xunit;
using _valrevel.ModelsDirectory.Api.Client;

namespace GartaRa.Tests
{
    /// <summary>
    /// The agent's discovery as DiscoverySchedulerFactory builds it, run once against the stand-in
    /// printers and the stand-in agent server. Each sweep waits 2.5 s for late answers, so the
    /// locations are narrowed to the passes a test needs.
    /// </summary>
    [Collection("StandIns")]
    public class DiscoveryTests
    {
        /// <summary>
        /// These are the expected PrinterKey values, pairing the sysObjectID with the model name in
        /// the same form that AssertFound and the model lookup compare.
        /// </summary>
        private const string ColourKey = "(1.3.6.1.4.1.641.1.4100, Stand-in CX-4100 Colour Printer)";
        private const string MonoKey = "(1.3.6.1.4.1.2435.2.3.9.2200, Stand-in HL-2200 Mono Printer)";

        private readonly StandIns _standIns;

        public DiscoveryTests(StandIns standIns)
        {
            _standIns = standIns;
        }

        [Fact]
        public void V2cFindsBothPrintersWithTheCommunityThatAnswersAndHidesOutOfRangeAndOldRows()
        {
            using var run = new DiscoveryRun();
            var location = run.Location;
            // With v3 off only the v2c pass runs, which keeps the run short given the 2.5 s wait
            // per sweep.
            location.EnableSnmp3 = false;
            // The location's community finds nothing; the local one ("public") finds the printers.
            location.Communities = "wrong";
            // These rows exist only because they are seeded. The asserts below expect both in
            // storage next to the two printers found now, each hidden.
            run.Seed("127.0.0.50", DateTime.Now.AddDays(-1));
            run.Seed("127.0.0.13", DateTime.Now.AddDays(-40));

            run.Discover(location);

            // 127.0.0.10-13, 127.0.0.20-22 (no printer) and localhost: only the printers are added.
            var printers = run.Storage.GetAllPrinters();
            // The indexed asserts below depend on this address order.
            Assert.Equal(new[] { "127.0.0.11", "127.0.0.12", "127.0.0.13", "127.0.0.50" }, printers.Select(p => p.IpAddress.ToString()));
            // The discovery id is 2 because Seed's earlier discovery took row 1. Version 2 with
            // community "public" shows the local community answered.
            AssertFound(printers[0], 2, 1, "public", "1.3.6.1.4.1.641.1.4100", ColourKey, "001122AABB01");
            AssertFound(printers[1], 2, 1, "public", "1.3.6.1.4.1.2435.2.3.9.2200", MonoKey, "001122AABB02");
            // A v2c row carries no v3 auth protocol.
            Assert.Null(printers[0].Snmp3Auth);
            // In range but not found for 40 days; recent but out of range.
            Assert.True(printers[2].IsHidden);
            Assert.True(printers[3].IsHidden);

            // Only the run's own Discovery row gets an end date; the row Seed opened is never
            // completed.
            Assert.Equal(1L, run.Scalar("SELECT count(*) FROM Discovery WHERE endDate IS NOT NULL"));
            Assert.Contains("\"Min\": 8,", run.Profiler.Discovery.Devices.ToString());
            // Time and packet counts only have to be recorded at all, meaning they serialize to
            // something other than null.
            Assert.NotEqual("null", run.Profiler.Discovery.Time.ToString());
            Assert.NotEqual("null", run.Profiler.Discovery.PacketsReceived.ToString());
        }

        [Fact]
        public void V3FindsTheAuthAndPrivacyModesEachPrinterWasStartedWith()
        {
            using var run = new DiscoveryRun();
            var location = run.Location;
            // The location as fetched already has SNMPv3 on. The test only narrows the scan to the
            // two printers and clears the DNS names to shorten the run.
            Assert.True(location.EnableSnmp3);
            location.Discovery.ScannedIps = new List<IpRangeDto> { new IpRangeDto { IpFrom = IPAddress.Parse("127.0.0.11"), IpTo = IPAddress.Parse("127.0.0.12") } };
            location.Discovery.ScannedDnsNames = new List<string>();

            run.Discover(location);

            var printers = run.Storage.GetAllPrinters();
            Assert.Equal(2, printers.Count);
            // The discovery id is 1 because no earlier row was seeded, and v3 rows are stored with
            // an empty community.
            AssertFound(printers[0], 1, 3, "", "1.3.6.1.4.1.641.1.4100", ColourKey, "001122AABB01");
            Assert.Equal(Snmp3AuthProtocol.SHA1, printers[0].Snmp3Auth);
            Assert.Equal(Snmp3PrivProtocol.AES128, printers[0].Snmp3Priv);
            AssertFound(printers[1], 1, 3, "", "1.3.6.1.4.1.2435.2.3.9.2200", MonoKey, "001122AABB02");
            Assert.Equal(Snmp3AuthProtocol.MD5, printers[1].Snmp3Auth);
            Assert.Equal(Snmp3PrivProtocol.DES, printers[1].Snmp3Priv);
            Assert.Equal("", printers[1].ContextName);
        }

        [Fact]
        public void V3FindsAModeWithoutPrivacyAndOneWithoutAuthentication()
        {
            // The stand-in printers' users "gartaraauth" (auth, no privacy) and "gartaranone"
            // (neither), with the location's passwords.
            var location = new CloudMibwalkApi(SystemSettings.GetCloudMibwalkApiUrl(false).ToString(), new AgentProxySettings().CreateDefaultProxySettings()).GetLocationSettings(StandIns.LocationId);
            var mono = IPAddress.Parse("127.0.0.12");
            // The mono printer at .12 serves both users. Each one must resolve to its auth
            // protocol with no privacy.
            foreach (var (user, auth) in new[] { ("gartaraauth", Snmp3AuthProtocol.MD5), ("gartaranone", Snmp3AuthProtocol.No) })
            {
                // As PollingScanner builds a v3 printer's credentials.
                var report = Messenger.GetNextDiscovery(SnmpType.GetRequestPdu).GetResponse(2500, new IPEndPoint(mono, 161));
                var credentials = new SnmpCredentials(VersionCode.V3, null, mono, report);

                // The user name is the assert message, so a failure shows which user did not
                // resolve.
                Assert.True(credentials.FindAuthMode(user, location.UsmPrivPasswordHash, location.UsmAuthPasswordHash, location.UsmPrivPasswordSalt, location.UsmAuthPasswordSalt, null, null), user);
                Assert.Equal((auth, Snmp3PrivProtocol.None), (credentials.Snmp3Auth.Value, credentials.Snmp3Priv.Value));
            }
        }

        [Fact]
        public void TheDiscovererSendsToItsPort()
        {
            // Port 0 lets the OS pick a free port, which the next line reads back.
            using var listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            var port = ((IPEndPoint)listener.Client.LocalEndPoint).Port;

            // Nothing on the listener answers, so the test checks only that a datagram reached the
            // port.
            BlockingDiscoverer.Factory.Create(VersionCode.V2, "public", port, TimeSpan.Zero).Discover(new[] { IPAddress.Loopback }, CancellationToken.None);

            // Available is the count of bytes queued on the socket; above zero means something
            // arrived.
            Assert.True(listener.Available > 0, "nothing reached port " + port);
        }

        [Fact]
        public void AModelTheDirectoryLacksIsRegisteredThere()
        {
            var models = Path.Combine(_standIns.DataDir, "models.json");
            // The whole original text is kept so that finally can write it back directly, instead
            // of reverting through EditData.
            var original = File.ReadAllText(models);
            // Renaming the mono model's key in the directory data leaves that printer's model
            // absent, so the discovery has a model to register.
            _standIns.EditData("models.json", $"\"FullModelKey\": \"{MonoKey}\"", "\"FullModelKey\": \"(another model)\"");
            try
            {
                using var run = new DiscoveryRun();
                var location = run.Location;
                location.EnableSnmp3 = false;
                // Only the mono printer is scanned, and only over v2c.
                location.Discovery.ScannedIps = new List<IpRangeDto> { new IpRangeDto { IpFrom = IPAddress.Parse("127.0.0.12"), IpTo = IPAddress.Parse("127.0.0.12") } };
                location.Discovery.ScannedDnsNames = new List<string>();

                run.Discover(location);

                // Registered through the public directory (/models/), read back through the agent
                // server's mirror of it (/modelsDirectory/).
                var model = HttpModelsDirectoryApi.Create(SystemSettings.GetAgentServerApiEndpoint(false) + "modelsDirectory/").GetModel(2435, MonoKey).Result.Resolve(null);
                Assert.NotNull(model);
                Assert.Equal("Stand-in HL-2200 Mono Printer", model.ModelName);
                Assert.Equal("Stand-in Mono Laser HL-2200; firmware SI.2.3 (mono stand-in printer)", model.SysDescription);
            }
            finally
            {
                File.WriteAllText(models, original);
                // registered-models.json under ReceivedDir is deleted so later tests start without
                // this registration.
                File.Delete(Path.Combine(_standIns.ReceivedDir, "registered-models.json"));
            }
        }

        /// <summary>
        /// Checks a visible row with the given fields. The MAC is compared as uppercase hex digits
        /// with no separators, the form Convert.ToHexString produces.
        /// </summary>
        private static void AssertFound(DiscoveredPrinter printer, long discoveryId, int snmpVersion, string community, string sysObjectId, string printerKey, string mac)
        {
            Assert.False(printer.IsHidden);
            Assert.Equal(snmpVersion, printer.SnmpVersion);
            Assert.Equal(community, printer.Community);
            Assert.Equal(sysObjectId, printer.SysObjectId);
            Assert.Equal(printerKey, printer.PrinterKey);
            Assert.Equal(mac, Convert.ToHexString(printer.MacAddressData));
            Assert.Equal(discoveryId, printer.DiscoveryId);
        }

        /// <summary>
        /// A fresh data directory and settings file, with the discovery's parts built as
        /// Bootstrapper.BuildApplication builds them.
        /// </summary>
        private sealed class DiscoveryRun : IDisposable
        {
            private readonly Database _database;
            /// <summary>
            /// The profiler and the factory share this status, and Discover listens on its
            /// DiscoveryFinished event.
            /// </summary>
            private readonly AgentStatus _agentStatus = new AgentStatus();
            private readonly DiscoverySchedulerFactory _factory;
            /// <summary>
            /// Created by the first Seed call and reused, so every seeded row belongs to the same
            /// earlier Discovery row.
            /// </summary>
            private IDiscovery _earlier;

            public DiscoveryRun()
            {
                var dataDirectory = Directory.CreateTempSubdirectory("gartara-discovery").FullName;
                var configFile = Path.Combine(dataDirectory, "agent-config.json");
                // "public" is the local community list that the v2c test falls back on when the
                // location's own community gets no answer.
                File.WriteAllText(configFile, $"{{ \"DataCollectorId\": \"{Guid.NewGuid()}\", \"LocationGuid\": \"{StandIns.LocationId}\", \"UseSSL\": \"False\", \"Communities\": \"public\" }}");
                SystemSettings.ConfigurationFilePath = configFile;
                var environmentSettings = new EnvironmentSettings(new EnvironmentSettingsFileStorage(() => new LocationSpecificConfiguration(SystemSettings.ConfigurationFilePath)));

                _database = new Database(dataDirectory);
                // Must be opened before Storage, Seed or Scalar use the connection; Dispose closes
                // it.
                _database.Open();
                Profiler = new Profiler(dataDirectory, _agentStatus);
                Storage = new SqlLiteDiscoveriesStorage(_database);
                var proxy = environmentSettings.Settings.Connection.Proxy.CreateDefaultProxySettings();
                var modelsRegistry = new ModelsRegistry(new ModelsDirectoryApiMirroringClient(
                    () => HttpModelsDirectoryApi.Create(SystemSettings.ModelsDirectoryApiEndpoint, proxy),
                    () => HttpModelsDirectoryApi.Create(SystemSettings.GetAgentServerApiEndpoint(false) + "modelsDirectory/", proxy)));
                // Each Create builds a DiscoveryConfiguration from the location it is given, so
                // edits made to Location before Discover take effect.
                _factory = new DiscoverySchedulerFactory(location => new DiscoveryConfiguration(location, true, new PeriodicScheduleTimeCalculator()), new DefaultDiscoveryFactory(_database), Storage, Profiler, _agentStatus, modelsRegistry, environmentSettings);
                // The location as ConfigManager fetches it.
                Location = new CloudMibwalkApi(SystemSettings.GetCloudMibwalkApiUrl(false).ToString(), proxy).GetLocationSettings(StandIns.LocationId);
            }

            public LocationDto Location { get; }

            public Profiler Profiler { get; }

            public SqlLiteDiscoveriesStorage Storage { get; }

            /// <summary>
            /// A printer row of an earlier discovery (Discovery row 1).
            /// </summary>
            public void Seed(string ip, DateTime discoveryTime)
            {
                _earlier ??= new DefaultDiscoveryFactory(_database).Create();
                // Fields other than the IP, community and time are left empty; the tests only read
                // IsHidden from these rows.
                Storage.Save(new DiscoveredPrinter(null, IPAddress.Parse(ip), "public") { MacAddressData = new byte[0], DiscoveryTime = discoveryTime, SysObjectId = "", Description = "", PrinterKey = "", SnmpVersion = 1 }, _earlier);
            }

            /// <summary>
            /// Starts the scheduler (its first run is due at once) and stops it when the discovery
            /// raises DiscoveryFinished, the event that forces a poll.
            /// </summary>
            public void Discover(LocationDto location)
            {
                using var finished = new ManualResetEventSlim();
                // Subscribed before Start, so an event raised early in the run is not missed.
                _agentStatus.DiscoveryFinished += (sender, args) => finished.Set();
                var scheduler = _factory.Create(location);
                scheduler.Start();
                try
                {
                    // The 90 s limit turns a discovery that never finishes into a test failure
                    // rather than a hang.
                    Assert.True(finished.Wait(TimeSpan.FromSeconds(90)), "no DiscoveryFinished");
                }
                finally
                {
                    // Called in finally, so the scheduler stops even when the wait fails.
                    scheduler.Stop();
                }
            }

            public long Scalar(string sql)
            {
                using var command = _database.Connection.CreateCommand();
                command.CommandText = sql;
                // SQLite returns count(*) as a 64-bit integer, hence the cast to long.
                return (long)command.ExecuteScalar();
            }

            public void Dispose()
            {
                _database.Close();
            }
        }
    }
}
