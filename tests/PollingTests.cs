using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using GartaRa.Data.CollectedData;
using GartaRa.Data.Remote;
using GartaRa.SnmpService;
using GartaRa.SnmpService.Manager;
using GartaRa.SnmpService.Manager.Polling;
using GartaRa.SnmpService.Manager.Profiler;
using GartaRa.SnmpService.Remote;
using GartaRa.SnmpService.TransactionalPolling;
using _valrevel.ModelsDirectory.Api.Client;
using Lextm.SharpSnmpLib;
using Xunit;

namespace GartaRa.Tests
{
    [Collection("StandIns")]
    public class PollingTests
    {
        /// <summary>
        /// These are the addresses the v3 discovery finds; rows are saved and read back by them.
        /// </summary>
        private static readonly IPAddress Colour = IPAddress.Parse("127.0.0.11");
        private static readonly IPAddress Mono = IPAddress.Parse("127.0.0.12");

        private readonly StandIns _standIns;

        public PollingTests(StandIns standIns)
        {
            _standIns = standIns;
        }

        /// <summary>
        /// The storages of one finished poll, and the agent status it ran under.
        /// </summary>
        private sealed class PollRun
        {
            public SqlLitePollingStorage PollingStorage;
            public SqliteMibwalkResultsRepository MibwalkResults;
            public AgentStatus AgentStatus;
            public Profiler Profiler;
            /// <summary>
            /// Taken from the last poll before one minute from now, which is the poll that PollOnce
            /// just ran.
            /// </summary>
            public long PollId;

            /// <summary>The reading stored for the printer under this poll, or null.</summary>
            public PrinterPollResult Polled(IPAddress ip) => PollingStorage.GetPolledPrinters(PollId).SingleOrDefault(p => p.IpAddress.Equals(ip));
        }

        /// <summary>
        /// Builds polling as Bootstrapper.BuildApplication joins it, stores both stand-in printers
        /// as the v3 discovery stores them, runs the location's first scheduled poll and stops.
        /// </summary>
        private static PollRun PollOnce()
        {
            var dataDir = Directory.CreateTempSubdirectory("gartara-polling").FullName;
            // This is process-wide, so it is set before the file is written and before the
            // settings below read it.
            SystemSettings.ConfigurationFilePath = Path.Combine(dataDir, "agent-config.json");
            File.WriteAllText(SystemSettings.ConfigurationFilePath, $"{{ \"DataCollectorId\": \"{Guid.NewGuid()}\", \"LocationGuid\": \"{StandIns.LocationId}\", \"UseSSL\": \"False\" }}");
            var environmentSettings = new EnvironmentSettings(new EnvironmentSettingsFileStorage(() => new LocationSpecificConfiguration(SystemSettings.ConfigurationFilePath)));
            var database = new Database(dataDir);
            database.Open();
            var agentStatus = new AgentStatus();
            var profiler = new Profiler(dataDir, agentStatus);
            var discoveriesStorage = new SqlLiteDiscoveriesStorage(database);
            var pollingStorage = new SqlLitePollingStorage(database);
            var mibwalkResultsRepository = new SqliteMibwalkResultsRepository(database);
            var proxy = environmentSettings.Settings.Connection.Proxy.CreateDefaultProxySettings();
            var modelsRegistry = new ModelsRegistry(new ModelsDirectoryApiMirroringClient(
                () => HttpModelsDirectoryApi.Create(SystemSettings.ModelsDirectoryApiEndpoint, proxy),
                () => HttpModelsDirectoryApi.Create(SystemSettings.GetAgentServerApiEndpoint(false) + "modelsDirectory/", proxy)));
            // Poll tables come through a cache over a profiling source over the WCF source, so
            // fetching them is recorded in the profiler.
            var factory = new PollingScannerFactory(location => new PollingConfiguration(location, new CorrectlyClosingWcfAgentConfigServiceClient(() => false), true, new PeriodicScheduleTimeCalculator()),
                pollingStorage, discoveriesStorage, new DefaultPollFactory(database), profiler,
                () => new CachingPollTableSource(new ProfilingPollTableSource(profiler, new WcfPollTableSource(new CorrectlyClosingWcfAgentConfigServiceClient(() => false))), SystemSettings.GetPollTableCacheDuration()),
                agentStatus, modelsRegistry, "1.0.0.0", environmentSettings, mibwalkResultsRepository);

            // What the discovery stores for the two printers found with SNMPv3.
            var discovery = new DefaultDiscoveryFactory(database).Create();
            // Saved as v3 with the auth and privacy modes that the v3 discovery test finds on each
            // printer.
            discoveriesStorage.Save(Discovered(Colour, "001122AABB01", "1.3.6.1.4.1.641.1.4100", "(1.3.6.1.4.1.641.1.4100, Stand-in CX-4100 Colour Printer)", Snmp3AuthProtocol.SHA1, Snmp3PrivProtocol.AES128), discovery);
            discoveriesStorage.Save(Discovered(Mono, "001122AABB02", "1.3.6.1.4.1.2435.2.3.9.2200", "(1.3.6.1.4.1.2435.2.3.9.2200, Stand-in HL-2200 Mono Printer)", Snmp3AuthProtocol.MD5, Snmp3PrivProtocol.DES), discovery);
            discovery.Complete();

            var location = new CloudMibwalkApi(SystemSettings.GetCloudMibwalkApiUrl(false).ToString(), proxy).GetLocationSettings(StandIns.LocationId);
            var scheduler = factory.Create(location);
            scheduler.Start();
            // PreviousRunAt stays null until the first scheduled run ends. With 300 tries 100 ms
            // apart, the poll gets about 30 s.
            for (int i = 0; scheduler.GetStatus().PreviousRunAt == null; i++)
            {
                Assert.True(i < 300, "the poll did not finish");
                Thread.Sleep(100);
            }
            // Stopped straight after the first run, so the poll found below is that run's.
            scheduler.Stop();

            // Id.Value throws if the poll found has no id.
            return new PollRun
            {
                PollingStorage = pollingStorage,
                MibwalkResults = mibwalkResultsRepository,
                AgentStatus = agentStatus,
                Profiler = profiler,
                PollId = pollingStorage.GetLastPollBefore(DateTime.Now.AddMinutes(1)).Id.Value
            };
        }

        private static DiscoveredPrinter Discovered(IPAddress ip, string mac, string sysObjectId, string printerKey, Snmp3AuthProtocol auth, Snmp3PrivProtocol priv)
        {
            // The community is empty because v3 rows carry none, and the context name is empty as
            // in the v3 discovery test.
            return new DiscoveredPrinter(null, ip, "")
            {
                MacAddressData = PhysicalAddress.Parse(mac).GetAddressBytes(),
                DiscoveryTime = DateTime.Now,
                SysObjectId = sysObjectId,
                Description = "",
                PrinterKey = printerKey,
                SnmpVersion = 3,
                ContextName = "",
                Snmp3Auth = auth,
                Snmp3Priv = priv
            };
        }

        [Fact]
        public void APollStoresThePrintersReadingsAndTheirEvents()
        {
            var run = PollOnce();

            // Values of stubs/printers/colour/public.snmprec.
            var colour = run.Polled(Colour);
            Assert.Equal("Stand-in Colour", colour.Name);
            Assert.Equal("SIC0001234", colour.SerialNumber);
            Assert.Equal("Lexmark", colour.Manufacturer);
            Assert.Equal(PhysicalAddress.Parse("001122AABB01"), colour.MacAddress);
            Assert.Equal(48213, colour.PrintTotal);
            Assert.Equal(new int?[] { 64, 47, 9, 81 }, new[] { colour.TonerLevelCyan.Value, colour.TonerLevelMagenta.Value, colour.TonerLevelYellow.Value, colour.TonerLevelBlack.Value });
            // Four colorant supplies come first, then two with no colorant value, which show as an
            // empty prefix.
            Assert.Equal(new[] { "cyan:64", "magenta:47", "yellow:9", "black:81", ":41200", ":30" }, colour.Supplies.Select(s => $"{s.ColorantValue}:{s.Level}"));
            Assert.Equal(new[] { "Tray 1 description:120/250", "Multi-Purpose Feeder description:0/100" }, colour.InputTrays.Select(t => $"{t.Description}:{t.CurrentCapacity}/{t.MaxCapacity}"));
            Assert.Equal("Standard Bin description:150", Assert.Single(colour.OutputTrays).Description + ":" + colour.OutputTrays[0].MaxCapacity);
            Assert.Equal(new[] { "Front Cover", "Rear Door" }, colour.Covers.Select(c => c.Description));
            Assert.Equal(1104, Assert.Single(colour.Alerts).AlertCode);
            // The name meter's event records success along with the value it read.
            Assert.Contains(run.PollingStorage.GetEventsFor(colour.Id.Value), e => e.Name == "PrinterName" && e.Status == MeterStatus.Success && e.Details == "Value is Stand-in Colour");

            // The mono printer's file has no unindexed name and marker technology.
            var mono = run.Polled(Mono);
            Assert.Equal(91770, mono.PrintTotal);
            Assert.Equal(22, mono.TonerLevelBlack.Value);
            var monoEvents = run.PollingStorage.GetEventsFor(mono.Id.Value);
            // A missing name gives an Error event and missing technology only a Warning, yet the
            // reading is still stored.
            Assert.Contains(monoEvents, e => e.Name == "PrinterName" && e.Status == MeterStatus.Error);
            Assert.Contains(monoEvents, e => e.Name == "PrinterTechnology" && e.Status == MeterStatus.Warning);

            // A finished poll leaves IsFirstRun false.
            Assert.False(run.AgentStatus.IsFirstRun);
            // The poll's OID requests, summed over the printers.
            Assert.DoesNotContain("\"Max\": 0,", run.Profiler.Polling.OidRequests.ToString());
        }

        [Fact]
        public void AWalkEndsAtTheEndOfTheMibAndTheRecordingQueryRecordsEachAnswerOnce()
        {
            // The last subtree of the colour printer's MIB: the answer after its last OID repeats
            // that OID as the end of the MIB view.
            var tree = new ObjectIdentifier("1.3.6.1.4.1.641.99.4");
            var credentials = new SnmpCredentials(VersionCode.V2, "public", Colour, null);
            var recording = new MibRecordingSnmpQueryFactory(new QueryStatistics());
            // Both the plain printer query and the recording one must end the walk. Task.Run with
            // a 30 s wait turns an endless walk into a failure instead of a hang.
            foreach (var query in new[] { new PrinterSnmpQuery.PrinterQueryFactory(new QueryStatistics()).Create(credentials), recording.Create(credentials) })
            {
                var walk = Task.Run(() => query.QueryList(tree));
                Assert.True(walk.Wait(TimeSpan.FromSeconds(30)), "the walk did not end");
                // The list holds the four OIDs of the subtree; the end-of-MIB answer is not part
                // of it.
                Assert.Equal(4, walk.Result.Count);
            }

            // Created from the same factory, so this GET's answer is added to the same Result as
            // the walk's answers.
            recording.Create(credentials).Query(new ObjectIdentifier("1.3.6.1.2.1.1.5.0"));
            // The walk's four answers and the end of the MIB view, then the GET's answer.
            Assert.Equal(6, recording.Result.Count);
        }

        [Fact]
        public void TheTaskTypesOfThePollTableSumForceModifyAndFetchATree()
        {
            // EditData matches the JSON text including the newline and its indentation, so the
            // data file's layout must stay exactly as written for the edit to apply.
            _standIns.EditData("polltasks.json", "\"ForceValue\",\n            \"Value\": \"True\"", "\"ForceValue\",\n            \"Value\": \"False\"");
            // Changing the argument from 1 to 10 makes the modify task divide by 10.
            _standIns.EditData("polltasks.json", "\"ModifyArgumentValue\",\n            \"Value\": \"1\"", "\"ModifyArgumentValue\",\n            \"Value\": \"10\"");
            try
            {
                var run = PollOnce();
                var colour = run.Polled(Colour);
                var mono = run.Polled(Mono);

                // MeterFromMultiOidSum: the three vendor counters added up.
                Assert.Equal(30125 + 11800 + 6288, colour.LifeCountA4);
                // The colour sum, 30125 + 11800 + 6288 = 48213, equals its unmodified print total;
                // the mono sum is 72770.
                Assert.Equal(71020 + 1500 + 250, mono.LifeCountA4);
                // ForceValue wins over the four colorants the printer reports.
                Assert.False(colour.IsColor);
                // ModifyValue divides the meter read before it, dropping the remainder.
                Assert.Equal(4821, colour.PrintTotal);
                Assert.Equal(9177, mono.PrintTotal);
            }
            finally
            {
                _standIns.EditData("polltasks.json", "\"ForceValue\",\n            \"Value\": \"False\"", "\"ForceValue\",\n            \"Value\": \"True\"");
                _standIns.EditData("polltasks.json", "\"ModifyArgumentValue\",\n            \"Value\": \"10\"", "\"ModifyArgumentValue\",\n            \"Value\": \"1\"");
            }

            // FetchOidTree: in transactional polling the subtree under "1.3.6.1.4.1.641.99.4.*" is
            // recorded with the printer's other answers.
            _standIns.EditData("locations.json", "\"EnableTransactionalPolling\": false", "\"EnableTransactionalPolling\": true");
            try
            {
                var run = PollOnce();
                // MIB results hold the address as a string, unlike PrinterPollResult.
                var recorded = run.MibwalkResults.GetPolledPrinters(run.PollId).Single(r => r.IpAddress == "127.0.0.11");
                // Sorted by OID as strings; these are the same four values the direct walk test
                // returns for this subtree.
                Assert.Equal(new[] { "500", "75", "4711", "123456789012" },
                    recorded.Mib.Where(v => v.Oid.StartsWith("1.3.6.1.4.1.641.99.4.")).OrderBy(v => v.Oid).Select(v => v.Value));
            }
            finally
            {
                _standIns.EditData("locations.json", "\"EnableTransactionalPolling\": true", "\"EnableTransactionalPolling\": false");
            }
        }

        [Fact]
        public void TheMibOfAPrinterNamedForCaptureIsWalkedAndStoredForThePoll()
        {
            _standIns.EditData("locations.json", "\"EnableTransactionalPolling\": false", "\"EnableTransactionalPolling\": true");
            // Transactional polling and a capture list naming the colour printer are both switched
            // on, and finally reverts them in reverse order.
            _standIns.EditData("locations.json", "\"CaptureMibDeviceIps\": \"\"", "\"CaptureMibDeviceIps\": \"127.0.0.11\"");
            try
            {
                var run = PollOnce();

                var captured = run.MibwalkResults.GetPolledPrinters(run.PollId).Single(r => r.IpAddress == "127.0.0.11");
                Assert.True(captured.IsSuccess);
                Assert.Equal(run.PollId, captured.PollId);
                Assert.Equal("SIC0001234", captured.SerialNumber);
                // Every OID of the printer's data file, walked from 1.3.6.1 to the end of its MIB.
                var fileOids = File.ReadAllLines(Path.Combine(StandIns.Root, "stubs/printers/colour/public.snmprec")).Select(line => line.Split('|')[0]);
                // Both sides are sorted as strings, so the walked OIDs must match the file's
                // exactly, with the same count.
                Assert.Equal(fileOids.OrderBy(o => o), captured.Mib.Select(v => v.Oid).OrderBy(o => o));
                // MIB values are stored as text; 48213 is the same print total the plain poll
                // reads.
                Assert.Equal("48213", captured.Mib.Single(v => v.Oid == "1.3.6.1.2.1.43.10.2.1.4.1.1").Value);
                // In transactional polling the reading goes to the MIB results only.
                Assert.Null(run.Polled(Colour));
            }
            finally
            {
                _standIns.EditData("locations.json", "\"CaptureMibDeviceIps\": \"127.0.0.11\"", "\"CaptureMibDeviceIps\": \"\"");
                _standIns.EditData("locations.json", "\"EnableTransactionalPolling\": true", "\"EnableTransactionalPolling\": false");
            }
        }
    }
}
