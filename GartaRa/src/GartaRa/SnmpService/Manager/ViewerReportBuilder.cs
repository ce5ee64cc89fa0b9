/*
 * GenerateReport reads two stores for the same poll id: printer poll results from the polling
 * storage, each turned into a Printer by ToPrinter, and MIB-walk results from the SQLite
 * repository, which are passed through almost as they are. The filter flags decide which printer
 * fields and MIB addresses are blanked. Around these lists it adds the agent's own network
 * identity, its runtime description and two values from the environment settings. The whole build
 * runs inside one ElapsedTimeProfiler scope, and the device count goes to the profiler too.
 * ToPrinter hands the counters to ToMeters and every enum-typed reading to Defined, and neither of
 * them keeps any state between calls.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using _valrevel.SnmpReportDto;
using GartaRa.Data.CollectedData;
using GartaRa.SnmpService.Manager.Polling;
using GartaRa.SnmpService.Manager.Profiler;
using GartaRa.SnmpService.TransactionalPolling;

namespace GartaRa.SnmpService.Manager
{
    /// <summary>
    /// Builds the WCF report of one poll: the printers stored for it, with their alerts, supplies
    /// and input trays, and the MIB walks stored for it. The sensitive data filter takes out device
    /// IPs, names and locations. Report times are UTC, as the gRPC path needs.
    /// </summary>
    public class ViewerReportBuilder
    {
        /// <summary>
        /// Written unchanged into the ReportType of every report.
        /// </summary>
        private const string ReportType = "Snmp";
        /// <summary>
        /// Read once per process from the version of the assembly that holds this class, and sent
        /// as AgentVersion.
        /// </summary>
        private static readonly string AgentVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

        /// <summary>
        /// Source of the printer poll results for the given poll id.
        /// </summary>
        private readonly IPollingStorage _pollingStorage;
        /// <summary>
        /// Receives the render time and device count samples of each report.
        /// </summary>
        private readonly IProfiler _profiler;
        /// <summary>
        /// Supplies EnableAutoUpdate and the connection's UseSSL.
        /// </summary>
        private readonly IEnvironmentSettings _environmentSettings;
        /// <summary>
        /// Copied to IsStandalone, and when true it forces AutoUpdateEnabled to false whatever the
        /// settings say.
        /// </summary>
        private readonly bool _isStandalone;
        /// <summary>
        /// Source of the MIB-walk entries, keyed by the same poll id as the printers.
        /// </summary>
        private readonly SqliteMibwalkResultsRepository _mibwalkResultsRepository;

        /// <summary>
        /// Only stores its collaborators; nothing is read until GenerateReport.
        /// </summary>
        public ViewerReportBuilder(IPollingStorage pollingStorage, IProfiler profiler, IEnvironmentSettings environmentSettings, bool isStandalone, SqliteMibwalkResultsRepository mibwalkResultsRepository)
        {
            _pollingStorage = pollingStorage;
            _profiler = profiler;
            _environmentSettings = environmentSettings;
            _isStandalone = isStandalone;
            _mibwalkResultsRepository = mibwalkResultsRepository;
        }

        /// <summary>
        /// The poll must carry an id, because Id.Value is read for both stores. The filter is a
        /// flags value, so any mix of DeviceIp, DeviceName and DeviceLocation can apply at once.
        /// </summary>
        public _valrevel.SnmpReportDto.Report GenerateReport(Guid locationId, Poll to, DeviceReportDataFilter sensitiveDataFilter)
        {
            // The timed scope spans the storage reads, the mapping and the interface lookup, and
            // the span handed to the callback becomes one RenderTime sample.
            using (new ElapsedTimeProfiler(span => _profiler.Report.RenderTime.AddSample(new TimeSpanSample(span))))
            {
                // Taken once, so every printer's ReportTime equals the report's ReportEndTime
                // exactly.
                var reportTime = DateTime.UtcNow;
                // ToList runs the mapping now, inside the timed scope, and gives the count used
                // for the Devices sample.
                var printers = _pollingStorage.GetPolledPrinters(to.Id.Value).Select(p => ToPrinter(p, reportTime, sensitiveDataFilter)).ToList();
                // The entries are edited in place below and then sent as the report's Mibs.
                var mibs = _mibwalkResultsRepository.GetPolledPrinters(to.Id.Value);
                // Of the three flags only DeviceIp touches MIB entries; their names and locations
                // are not filtered here.
                if (sensitiveDataFilter.HasFlag(DeviceReportDataFilter.DeviceIp))
                {
                    mibs.ForEach(m => m.IpAddress = null);
                }
                // Counts printers and MIB entries together; for example 3 printers and 2 MIB walks
                // give one sample of 5.
                _profiler.Report.Devices.AddSample(new NumberSample(printers.Count + mibs.Count));

                // The first interface that is up and not loopback stands for the agent. The gRPC
                // path rejects null strings, so a missing interface gives empty strings.
                var agentInterface = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Loopback);
                // Read once so that auto-update and SSL come from the same settings object;
                // EnvironmentSettings loads it from storage on first read or after Invalidate.
                var settings = _environmentSettings.Settings;
                // Each call makes a new report Id, so two reports for the same poll never share
                // one. The agent IP is the interface's first IPv4 unicast address, so an IPv6-only
                // interface gives an empty string. AutoUpdateEnabled is true only when the setting
                // is on and the agent is not standalone. InstalledNetFrameworks lists just the
                // running framework.
                return new _valrevel.SnmpReportDto.Report
                {
                    Id = Guid.NewGuid(),
                    LocationId = locationId,
                    AgentMacAddress = agentInterface?.GetPhysicalAddress().ToString() ?? "",
                    AgentIpAddress = agentInterface?.GetIPProperties().UnicastAddresses.FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork)?.Address.ToString() ?? "",
                    AgentVersion = AgentVersion,
                    ReportType = ReportType,
                    ReportEndTime = reportTime,
                    CLRVersion = Environment.Version.ToString(),
                    OperatingSystem = RuntimeInformation.OSDescription,
                    InstalledNetFrameworks = new[] { RuntimeInformation.FrameworkDescription },
                    AutoUpdateEnabled = settings.EnableAutoUpdate && !_isStandalone,
                    IsStandalone = _isStandalone,
                    UseSSL = settings.Connection.UseSSL,
                    Printers = printers,
                    Mibs = mibs
                };
            }
        }

        /// <summary>
        /// The three filter flags null out Name, IPAddress and Location independently, while
        /// MacAddress and MacAddresses are always sent. Alerts, Supplies and InputTrays must be
        /// non-null, since Select runs on each. Each toner reading is split in two: its Id goes to
        /// Oids and its Value to Meters. MeterTimeUtc is MeterTime passed through ToUniversalTime,
        /// while MeterTime keeps its stored form. Every printer gets a fresh DeviceReportId.
        /// </summary>
        private static Printer ToPrinter(PrinterPollResult pollResult, DateTime reportTime, DeviceReportDataFilter filter)
        {
            // Not mapped, for lack of a source: SystemDescription, DiscoveryTime and SiteLocation
            // (no such reading), the input tray index (not stored), Input.Type and Input.Level.
            return new Printer
            {
                DeviceReportId = Guid.NewGuid(),
                Name = filter.HasFlag(DeviceReportDataFilter.DeviceName) ? null : pollResult.Name,
                Manufacturer = pollResult.Manufacturer,
                Model = pollResult.Model,
                ModelKey = pollResult.PrinterKey,
                Color = pollResult.IsColor,
                IPAddress = filter.HasFlag(DeviceReportDataFilter.DeviceIp) ? null : pollResult.IpAddress?.ToString(),
                MacAddress = pollResult.MacAddress?.ToString(),
                MacAddresses = pollResult.MacAddresses,
                SysOid = pollResult.SysObjectId,
                SerialNumber = pollResult.SerialNumber,
                Firmware = pollResult.Firmware,
                Location = filter.HasFlag(DeviceReportDataFilter.DeviceLocation) ? null : pollResult.Location,
                PowerOnCount = pollResult.PowerOnCount,
                SysUpTime = pollResult.SysUptime,
                ReportTime = reportTime,
                MeterTime = pollResult.MeterTime,
                MeterTimeUtc = pollResult.MeterTime.ToUniversalTime(),
                DevicePages = new DevicePages
                {
                    DeviceStatus = Defined<DeviceStatusType>(pollResult.DeviceStatus),
                    PrinterStatus = Defined<DeviceStatusType>(pollResult.PrinterStatus),
                    IncludeFaxBwInTotals = pollResult.FaxBwIncludedInTotals,
                    IncludeFaxColorInTotals = pollResult.FaxColorIncludedInTotals,
                    IncludeScanColorInTotals = pollResult.ScanColorIncludedInTotals,
                    IncludeScanBwInTotals = pollResult.ScanBwIncludedInTotals,
                    IncludeA3PrintBwInTotals = pollResult.A3PrintBwIncludedInTotals,
                    IncludeA3PrintColorInTotals = pollResult.A3PrintColorIncludedInTotals,
                    IncludeA3CopyBwInTotals = pollResult.A3CopyBwIncludedInTotals,
                    IncludeA3CopyColorInTotals = pollResult.A3CopyColorIncludedInTotals
                },
                Alerts = pollResult.Alerts.Select(a => new Alert
                {
                    Index = a.AlertIndex,
                    SeverityLevel = a.SeverityLevel,
                    TrainingLevel = a.TrainingLevel,
                    Group = a.AlertGroup,
                    GroupIndex = a.AlertGroupIndex,
                    Location = a.AlertLocation,
                    Code = a.AlertCode,
                    Description = a.Description,
                    Time = a.AlertTime
                }).ToList(),
                Supplies = pollResult.Supplies.Select(s => new Supply
                {
                    Index = s.Index,
                    MarkerIndex = s.MarkerIndex,
                    ColorantIndex = s.ColorantIndex,
                    ColorantValue = s.ColorantValue,
                    Class = s.Class,
                    Type = Defined<ConsumableType>(s.Type),
                    Units = Defined<UnitsType>(s.Units),
                    Level = s.Level,
                    MaxCapacity = s.MaxCapacity,
                    Description = s.Description
                }).ToList(),
                Inputs = pollResult.InputTrays.Select(t => new Input
                {
                    MaxCapacity = t.MaxCapacity,
                    CurrentCapacity = t.CurrentCapacity,
                    Description = t.Description
                }).ToList(),
                Meters = ToMeters(pollResult),
                Oids = new Oids
                {
                    TonerLevelBlack = pollResult.TonerLevelBlack.Id.ToParsableStringOrNullIfEmpty(),
                    TonerLevelCyan = pollResult.TonerLevelCyan.Id.ToParsableStringOrNullIfEmpty(),
                    TonerLevelMagenta = pollResult.TonerLevelMagenta.Id.ToParsableStringOrNullIfEmpty(),
                    TonerLevelYellow = pollResult.TonerLevelYellow.Id.ToParsableStringOrNullIfEmpty(),
                    TonerMaxCapacityBlack = pollResult.TonerMaxCapacityBlack.Id.ToParsableStringOrNullIfEmpty(),
                    TonerMaxCapacityCyan = pollResult.TonerMaxCapacityCyan.Id.ToParsableStringOrNullIfEmpty(),
                    TonerMaxCapacityMagenta = pollResult.TonerMaxCapacityMagenta.Id.ToParsableStringOrNullIfEmpty(),
                    TonerMaxCapacityYellow = pollResult.TonerMaxCapacityYellow.Id.ToParsableStringOrNullIfEmpty(),
                    TonerRemainingPagesBlack = pollResult.TonerRemainingPagesBlack.Id.ToParsableStringOrNullIfEmpty(),
                    TonerRemainingPagesCyan = pollResult.TonerRemainingPagesCyan.Id.ToParsableStringOrNullIfEmpty(),
                    TonerRemainingPagesMagenta = pollResult.TonerRemainingPagesMagenta.Id.ToParsableStringOrNullIfEmpty(),
                    TonerRemainingPagesYellow = pollResult.TonerRemainingPagesYellow.Id.ToParsableStringOrNullIfEmpty()
                }
            };
        }

        /// <summary>
        /// Not mapped, for lack of a source: the consumable members (TransferUnit, Fuser,
        /// OrganicPhotoConductor, Developer, WasteToner; they travel as Supplies), TotalLabelCount,
        /// the mileages and A4/A3 totals. PrintBwTotal and PrintColorTotal have no target.
        /// </summary>
        private static Meters ToMeters(PrinterPollResult pollResult)
        {
            // A one-to-one copy in which source and target names often differ only in case or word
            // order (BwTotal to TotalBw, PrintBw to PrintBW, LifeCountA4 to LifecountA4), so check
            // both names when adding a counter.
            return new Meters
            {
                TotalBw = pollResult.BwTotal,
                TotalColor = pollResult.ColorTotal,
                PrintTotal = pollResult.PrintTotal,
                PrintBW = pollResult.PrintBw,
                PrintColor = pollResult.PrintColor,
                CopyTotal = pollResult.CopyTotal,
                CopyBW = pollResult.CopyBw,
                CopyColor = pollResult.CopyColor,
                ScanTotal = pollResult.ScanTotal,
                ScanBW = pollResult.ScanBw,
                ScanColor = pollResult.ScanColor,
                FaxTotal = pollResult.FaxTotal,
                FaxBW = pollResult.FaxBw,
                FaxColor = pollResult.FaxColor,
                TonerLevelBlack = pollResult.TonerLevelBlack.Value,
                TonerLevelCyan = pollResult.TonerLevelCyan.Value,
                TonerLevelMagenta = pollResult.TonerLevelMagenta.Value,
                TonerLevelYellow = pollResult.TonerLevelYellow.Value,
                TonerMaxCapacityBlack = pollResult.TonerMaxCapacityBlack.Value,
                TonerMaxCapacityCyan = pollResult.TonerMaxCapacityCyan.Value,
                TonerMaxCapacityMagenta = pollResult.TonerMaxCapacityMagenta.Value,
                TonerMaxCapacityYellow = pollResult.TonerMaxCapacityYellow.Value,
                TonerRemainingPagesBlack = pollResult.TonerRemainingPagesBlack.Value,
                TonerRemainingPagesCyan = pollResult.TonerRemainingPagesCyan.Value,
                TonerRemainingPagesMagenta = pollResult.TonerRemainingPagesMagenta.Value,
                TonerRemainingPagesYellow = pollResult.TonerRemainingPagesYellow.Value,
                LifecountA4 = pollResult.LifeCountA4,
                LifecountA3 = pollResult.LifeCountA3,
                DuplexTotal = pollResult.DuplexTotal,
                DuplexBW = pollResult.DuplexBw,
                DuplexColor = pollResult.DuplexColor,
                A3PrintTotal = pollResult.A3PrintTotal,
                A3PrintBW = pollResult.A3PrintBw,
                A3PrintColor = pollResult.A3PrintColor,
                A5Total = pollResult.A5Total,
                A5BW = pollResult.A5Bw,
                A5Color = pollResult.A5Color,
                A3CopyTotal = pollResult.A3CopyTotal,
                A3CopyBW = pollResult.A3CopyBw,
                A3CopyColor = pollResult.A3CopyColor,
                PageCount = pollResult.PageCount,
                PrintBWImpressions = pollResult.PrintBwImpressions,
                PrintImpressionsTotal = pollResult.PrintImpressionsTotal,
                PrintColorLevel1 = pollResult.PrintColorLevel1,
                PrintColorLevel2 = pollResult.PrintColorLevel2,
                PrintColorLevel3 = pollResult.PrintColorLevel3,
                A3FaxBw = pollResult.A3FaxBw,
                A3FaxColor = pollResult.A3FaxColor,
                A3FaxMonoOr2Color = pollResult.A3FaxMonoOr2Color,
                A3ScanBw = pollResult.A3ScanBw,
                A3ScanColor = pollResult.A3ScanColor,
                A3ScanMonoOr2Color = pollResult.A3ScanMonoOr2Color,
                A3CopyMonoOr2Color = pollResult.A3CopyMonoOr2Color,
                A3PrintMonoOr2Color = pollResult.A3PrintMonoOr2Color,
                ScanFaxBw = pollResult.ScanFaxBw,
                ScanFaxColor = pollResult.ScanFaxColor,
                ScanFaxMonoOr2Color = pollResult.ScanFaxMonoOr2Color,
                PrintMonoOr2Color = pollResult.PrintMonoOr2Color,
                CopyMonoOr2Color = pollResult.CopyMonoOr2Color,
                FaxMonoOr2Color = pollResult.FaxMonoOr2Color,
                ScanMonoOr2Color = pollResult.ScanMonoOr2Color,
                Custom1Bw = pollResult.Custom1Bw,
                Custom12Color = pollResult.Custom12Color,
                Custom1Color = pollResult.Custom1Color,
                Custom1Total = pollResult.Custom1Total,
                Custom2Bw = pollResult.Custom2Bw,
                Custom22Color = pollResult.Custom22Color,
                Custom2Color = pollResult.Custom2Color,
                Custom2Total = pollResult.Custom2Total,
                A3DuplexBw = pollResult.A3DuplexBw,
                A3DuplexColor = pollResult.A3DuplexColor,
                FaxSent = pollResult.FaxSent,
                PrintedAreaM2 = pollResult.PrintedAreaM2,
                PrintedAreaIn2 = pollResult.PrintedAreaIn2,
                A3SimplexBw = pollResult.A3SimplexBw,
                A3SimplexColor = pollResult.A3SimplexColor,
                A4SimplexBw = pollResult.A4SimplexBw,
                A4SimplexColor = pollResult.A4SimplexColor,
                A4DuplexBw = pollResult.A4DuplexBw,
                A4DuplexColor = pollResult.A4DuplexColor,
                EngineLifecount = pollResult.EngineLifecount,
                EngineBw = pollResult.EngineBw,
                EngineColor = pollResult.EngineColor
            };
        }

        /// <summary>
        /// The data contract serializer cannot write an enum value without a member, so such
        /// readings are sent as null.
        /// </summary>
        private static T? Defined<T>(long? value) where T : struct, Enum
        {
            // A missing reading stays null without any conversion.
            if (value == null)
            {
                return null;
            }
            // ToObject makes a T from any number, named or not; for example a value with no
            // matching member still yields a T, which the next line rejects.
            var member = (T)Enum.ToObject(typeof(T), value.Value);
            // A value that is not itself a declared member returns null, and for flag enums this
            // also covers combinations of declared members.
            return Enum.IsDefined(member) ? member : null;
        }
    }
}
