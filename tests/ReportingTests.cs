/*
 * Runs the agent's reporting against a real per-test SQLite database and checks what the StandIns
 * server or an SMTP sink receives. BuildReportsSender must run first: it writes the configuration,
 * opens the database and fills the storage fields that StorePoll and the asserts use. StorePoll
 * then records one completed poll inside the agent status's polling window. TrySendReport sends
 * that poll over SOAP, gRPC or mail, depending on the extra settings. ReceivedFile picks this
 * test's report out of the folder shared by the whole collection, matching on the serial that only
 * the first printer carries.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using GartaRa.Data.CollectedData;
using GartaRa.SnmpService;
using GartaRa.SnmpService.Manager;
using GartaRa.SnmpService.Manager.Profiler;
using GartaRa.SnmpService.TransactionalPolling;
using _valrevel.SnmpReportDto;
using Xunit;

namespace GartaRa.Tests
{
    /// <summary>
    /// The agent's reporting as Bootstrapper joins it (ReportsSenderFactory over the composite
    /// config service client, ReportManager and ViewerReportBuilder on the real storage), sending a
    /// stored poll to the stand-in agent server (SOAP, gRPC) or to an SMTP sink.
    /// </summary>
    [Collection("StandIns")]
    public class ReportingTests
    {
        private readonly StandIns _standIns;
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder holding its
        /// configuration file, poll database and profiler data.
        /// </summary>
        private readonly string _dataDir = Directory.CreateTempSubdirectory("gartara-reporting").FullName;
        // Tells this test's report apart from the others' in the shared received folder.
        private readonly string _serial = "SN-" + Guid.NewGuid().ToString("N");

        /// <summary>
        /// These four fields are set only by BuildReportsSender, so StorePoll and the storage
        /// asserts must come after it.
        /// </summary>
        private Database _database;
        private AgentStatus _agentStatus;
        private SqlLitePollingStorage _pollingStorage;
        private SqliteMibwalkResultsRepository _mibwalkResults;

        public ReportingTests(StandIns standIns)
        {
            _standIns = standIns;
        }

        [Fact]
        public async Task TheSoapUploadCarriesThePollsPrintersAndThePollIsMarkedSent()
        {
            // An empty extra-settings string leaves only the three base entries, so the report
            // goes by the default SOAP upload.
            var sender = BuildReportsSender("");
            // No report goes before the agent's first poll has ended.
            Assert.Null(await sender.TrySendReport(DateTime.Now, DeviceReportDataFilter.None));
            // StorePoll opens and closes the agent status's polling window, so from here a
            // finished poll exists and TrySendReport has something to send.
            var poll = StorePoll(withMibCapture: false);

            // The report time is one second later than now, which places it after the poll that
            // was just stored.
            var result = await sender.TrySendReport(DateTime.Now.AddSeconds(1), DeviceReportDataFilter.None);

            Assert.True(result.IsSuccess, result.Message);
            // Both printers must appear in one file, because ReceivedFile returns only the single
            // report that holds the first printer's serial.
            var report = ReceivedFile("dto-report");
            Assert.Contains("<a:IPAddress>127.0.0.11</a:IPAddress>", report);
            Assert.Contains("<a:IPAddress>127.0.0.12</a:IPAddress>", report);
            Assert.Contains("<a:PrintTotal>48213</a:PrintTotal>", report);
            // A ReportDate on the stored poll is how the storage marks the poll as sent; it is
            // read back from the database, not from the object in memory.
            Assert.NotNull(_pollingStorage.GetPollById(poll.Id.Value).ReportDate);
        }

        [Fact]
        public async Task WithSmtpReportsTheReportGoesByMailAsAGzippedXmlAttachment()
        {
            // The sink gets a port the OS has just handed out, so it does not clash with the
            // server's fixed ports.
            var port = FreePort();
            var mailbox = Path.Combine(_dataDir, "mail");
            // The Python SMTP server runs as a separate process and stores each message it
            // receives as a file under the mailbox folder.
            using var sink = Process.Start(new ProcessStartInfo("/usr/bin/python3", $"-m aiosmtpd -n -l 127.0.0.1:{port} -c aiosmtpd.handlers.Mailbox \"{mailbox}\"") { RedirectStandardError = true });
            try
            {
                // The sink process needs time to bind its port; sending before it listens would
                // make the report fail.
                WaitForPort(port);
                var sender = BuildReportsSender($"\"EnableSmtpReports\": \"True\", \"SmtpServer\": \"127.0.0.1\", \"SmtpPort\": \"{port}\", \"DefaultSender\": \"agent@example.com\", \"EmailReportsReceiver\": \"reports@example.com\",");
                StorePoll(withMibCapture: false);

                var result = await sender.TrySendReport(DateTime.Now.AddSeconds(1), DeviceReportDataFilter.None);

                Assert.True(result.IsSuccess, result.Message);
                // Single asserts that exactly one message arrived. CRLF is turned into LF so that
                // the blank-line and boundary searches below only have to look for "\n".
                var message = File.ReadAllText(Directory.GetFiles(Path.Combine(mailbox, "new")).Single()).Replace("\r\n", "\n");
                Assert.Contains("To: reports@example.com", message);
                // The attachment: its part's headers, a blank line, base64 lines up to the boundary.
                var part = message.Substring(message.IndexOf("Content-Disposition: attachment", StringComparison.Ordinal));
                // For example, "headers\n\nQUJD\nREVG\n--boundary" yields "\nQUJD\nREVG". The
                // part's headers end at the first blank line, and the base64 text ends where the
                // next MIME boundary line starts.
                var base64 = part.Substring(part.IndexOf("\n\n", StringComparison.Ordinal)).Split("\n--")[0];
                // Line breaks are removed before base64 decoding; the decoded bytes are then
                // gunzipped to recover the XML text of the report.
                using var xml = new StreamReader(new GZipStream(new MemoryStream(Convert.FromBase64String(base64.Replace("\n", ""))), CompressionMode.Decompress));
                var report = xml.ReadToEnd();
                Assert.StartsWith("<?xml", report);
                Assert.Contains(_serial, report);
            }
            finally
            {
                // The sink is killed in finally, so it does not outlive a failed assertion or keep
                // its port.
                sink.Kill();
            }
        }

        [Fact]
        public async Task WithGrpcTheReportIsPushedAndThenUploaded()
        {
            // The entry ends with a comma so that it can be placed in front of the base entries in
            // the JSON object.
            var sender = BuildReportsSender("\"UseGrpc\": \"True\",");
            // The capture carries the nulls a successful walk leaves (Errors, Base64Value of a
            // non-string value), which protobuf strings refuse.
            StorePoll(withMibCapture: true);

            var result = await sender.TrySendReport(DateTime.Now.AddSeconds(1), DeviceReportDataFilter.None);

            Assert.True(result.IsSuccess, result.Message);
            // The gRPC push is saved as JSON, so the MIB variable and the printer address are
            // matched in JSON form.
            var pushed = ReceivedFile("grpc-report");
            Assert.Contains("\"Oid\": \"1.3.6.1.2.1.1.3.0\"", pushed);
            Assert.Contains("\"IpAddress\": \"127.0.0.11\"", pushed);
            // Finding the same serial in a SOAP dto-report shows the gRPC push was followed by the
            // regular upload.
            Assert.Contains(_serial, ReceivedFile("dto-report"));
        }

        [Fact]
        public async Task TheSensitiveDataFilterTakesOutTheDeviceIpsAndNames()
        {
            var sender = BuildReportsSender("");
            StorePoll(withMibCapture: true);

            // The two filter flags are combined with a bitwise OR, so both the device IPs and the
            // device names are removed in one report.
            var result = await sender.TrySendReport(DateTime.Now.AddSeconds(1), DeviceReportDataFilter.DeviceIp | DeviceReportDataFilter.DeviceName);

            Assert.True(result.IsSuccess, result.Message);
            var report = ReceivedFile("dto-report");
            Assert.DoesNotContain("127.0.0.1", report);
            // "Office Printer" is part of both printer names, so it is absent only if both names
            // were removed.
            Assert.DoesNotContain("Office Printer", report);
            Assert.Contains("<a:Manufacturer>Lexmark</a:Manufacturer>", report);
            // The filtered IP is sent as an explicit nil element rather than left out, while
            // fields outside the filter, such as the manufacturer, are kept.
            Assert.Contains("<a:IpAddress i:nil=\"true\" />", report);
        }

        /// <summary>
        /// As Bootstrapper.BuildApplication builds the reporting, on a per-install configuration
        /// for the stand-in location with the given extra entries.
        /// </summary>
        private ReportsSenderFactory BuildReportsSender(string extraSettings)
        {
            // Each call overwrites the same file, so the last call in a test decides which
            // settings are used.
            var configFile = Path.Combine(_dataDir, "agent-config.json");
            // Doubled braces produce literal JSON braces. The extra settings are placed first and
            // must end with a comma; an empty string leaves a valid three-entry object.
            File.WriteAllText(configFile, $"{{ {extraSettings} \"DataCollectorId\": \"{Guid.NewGuid()}\", \"LocationGuid\": \"{StandIns.LocationId}\", \"UseSSL\": \"False\" }}");
            // This path is process-wide, which is why all tests that set it share the StandIns
            // collection and so never run in parallel with each other.
            SystemSettings.ConfigurationFilePath = configFile;
            var environmentSettings = new EnvironmentSettings(new EnvironmentSettingsFileStorage(() => new LocationSpecificConfiguration(SystemSettings.ConfigurationFilePath)));
            // Loaded now, before another test points the path elsewhere.
            Assert.Equal(StandIns.LocationId, environmentSettings.Settings.Connection.LocationId);
            // The database, profiler and storages all live in this test's own folder, so polls
            // from other tests never reach this sender.
            _database = new Database(_dataDir);
            // AgentApplication.Start opens it.
            _database.Open();
            _agentStatus = new AgentStatus();
            var profiler = new Profiler(_dataDir, _agentStatus);
            _pollingStorage = new SqlLitePollingStorage(_database);
            _mibwalkResults = new SqliteMibwalkResultsRepository(_database);
            // The config service client is created through a factory lambda, so every call gets a
            // client built from the current connection settings.
            return new ReportsSenderFactory(environmentSettings, () => new CompositeAgentConfigServiceClient(environmentSettings.Settings.Connection), new ReportManager(new ViewerReportBuilder(_pollingStorage, profiler, environmentSettings, false, _mibwalkResults), profiler), _pollingStorage, profiler, _agentStatus);
        }

        /// <summary>
        /// A completed poll of the two stand-in printers, and optionally a MIB capture of the first,
        /// stored between the agent status' start and end of polling, as the polling scheduler does.
        /// </summary>
        private IPoll StorePoll(bool withMibCapture)
        {
            // This fails if the polling window is already open, which would happen if StorePoll
            // were called twice without the window being closed.
            Assert.True(_agentStatus.TryStartingPolling());
            var poll = new DefaultPollFactory(_database).CreatePoll();
            // Only this printer gets the test's serial. The second printer has none, so each
            // received report can be matched to this test through the first printer alone.
            var colour = new PrinterPollResult(poll.Id.Value, Discovered("127.0.0.11"), IPAddress.Parse("127.0.0.11"), "public")
            {
                SysObjectId = "1.3.6.1.4.1.641.1.4100", PrinterKey = "colour", Name = "Front Office Printer", Manufacturer = "Lexmark", SerialNumber = _serial, IsColor = true,
                MacAddress = PhysicalAddress.Parse("00-11-22-AA-BB-01"), MacAddresses = new[] { "001122AABB01" },
                MeterTime = DateTime.Now, PrintTotal = 48213
            };
            var mono = new PrinterPollResult(poll.Id.Value, Discovered("127.0.0.12"), IPAddress.Parse("127.0.0.12"), "public")
            {
                SysObjectId = "1.3.6.1.4.1.2435.2.3.9.2200", PrinterKey = "mono", Name = "Back Office Printer", Manufacturer = "Brother", MacAddress = PhysicalAddress.Parse("00-11-22-AA-BB-02"),
                MacAddresses = new[] { "001122AABB02" }, MeterTime = DateTime.Now, PrintTotal = 91770
            };
            // Each printer is saved with an empty meter-event array, so the report contains only
            // the printer data and counters.
            _pollingStorage.Save(poll, colour, new GartaRa.Data.Remote.MeterEvent[0]);
            _pollingStorage.Save(poll, mono, new GartaRa.Data.Remote.MeterEvent[0]);
            if (withMibCapture)
            {
                // The capture belongs to the same poll and to the first printer's address, which
                // is why gRPC and the filter test see it next to that printer.
                _mibwalkResults.Save(poll, new MibReportDto
                {
                    Id = Guid.NewGuid(), PollId = poll.Id.Value, IsSuccess = true, IpAddress = "127.0.0.11", Community = "public",
                    SerialNumber = _serial, MacAddress = "001122AABB01", MacAddresses = new[] { "001122AABB01" },
                    SysObjectId = "1.3.6.1.4.1.641.1.4100", PrinterKey = "key", ModelName = "Stand-in CX-4100",
                    StartedAt = DateTime.UtcNow, FinishedAt = DateTime.UtcNow, Size = 1,
                    Mib = new List<VariableDto> { new VariableDto { Oid = "1.3.6.1.2.1.1.3.0", Type = 67, Value = "12345" } }
                });
            }
            // The poll is completed before the polling window is closed, the same order the
            // scheduler uses, so the sender finds a finished poll once polling has ended.
            poll.Complete();
            _agentStatus.FinishPolling();
            return poll;
        }

        /// <summary>
        /// Stores a discovered printer (a polled printer refers to one) and returns its id.
        /// </summary>
        private long Discovered(string ip)
        {
            var printer = new DiscoveredPrinter(null, IPAddress.Parse(ip), "public")
            {
                MacAddressData = new byte[6], DiscoveryTime = DateTime.Now, SysObjectId = "1.3.6.1.4.1.641", Description = "printer", PrinterKey = "key", SnmpVersion = 1
            };
            new SqlLiteDiscoveriesStorage(_database).Save(printer, new DefaultDiscoveryFactory(_database).Create());
            // printer.Id is read only after Save, which stores the printer under a new discovery;
            // the polled printer results then refer to this id.
            return printer.Id.Value;
        }

        /// <summary>
        /// The one file of the given kind in the server's received folder that holds this test's
        /// serial number.
        /// </summary>
        private string ReceivedFile(string kind)
        {
            // Single throws if no file or more than one file of this kind holds the serial, so a
            // missing report or a duplicate upload fails the test.
            return Directory.GetFiles(_standIns.ReceivedDir, $"*-{kind}-*").Select(File.ReadAllText).Single(text => text.Contains(_serial));
        }

        private static int FreePort()
        {
            // Binding to port 0 makes the OS choose a free port; the listener is then stopped so
            // the sink can bind to that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static void WaitForPort(int port)
        {
            // The loop tries a connection every 100 ms. After 50 failed tries the exception filter
            // no longer matches, so the 51st SocketException escapes and fails the test after
            // about five seconds.
            for (int i = 0; ; i++)
            {
                try
                {
                    using var client = new TcpClient("127.0.0.1", port);
                    return;
                }
                catch (SocketException) when (i < 50)
                {
                    Thread.Sleep(100);
                }
            }
        }
    }
}
