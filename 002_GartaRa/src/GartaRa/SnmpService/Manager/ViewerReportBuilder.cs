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
        private const string ReportType = "Snmp";
        private static readonly string AgentVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

        private readonly IPollingStorage _pollingStorage;
        private readonly IProfiler _profiler;
        private readonly IEnvironmentSettings _environmentSettings;
        private readonly bool _isStandalone;
        private readonly SqliteMibwalkResultsRepository _mibwalkResultsRepository;

        public ViewerReportBuilder(IPollingStorage pollingStorage, IProfiler profiler, IEnvironmentSettings environmentSettings, bool isStandalone, SqliteMibwalkResultsRepository mibwalkResultsRepository)
        {
            _pollingStorage = pollingStorage;
            _profiler = profiler;
            _environmentSettings = environmentSettings;
            _isStandalone = isStandalone;
            _mibwalkResultsRepository = mibwalkResultsRepository;
        }

        public _valrevel.SnmpReportDto.Report GenerateReport(Guid locationId, Poll to, DeviceReportDataFilter sensitiveDataFilter)
        {
            using (new ElapsedTimeProfiler(span => _profiler.Report.RenderTime.AddSample(new TimeSpanSample(span))))
            {
                var reportTime = DateTime.UtcNow;
                var printers = _pollingStorage.GetPolledPrinters(to.Id.Value).Select(p => ToPrinter(p, reportTime, sensitiveDataFilter)).ToList();
                var mibs = _mibwalkResultsRepository.GetPolledPrinters(to.Id.Value);
                if (sensitiveDataFilter.HasFlag(DeviceReportDataFilter.DeviceIp))
                {
                    mibs.ForEach(m => m.IpAddress = null);
                }
                _profiler.Report.Devices.AddSample(new NumberSample(printers.Count + mibs.Count));

                // The first interface that is up and not loopback stands for the agent. The gRPC
                // path rejects null strings, so a missing interface gives empty strings.
                var agentInterface = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Loopback);
                var settings = _environmentSettings.Settings;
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

        private static Printer ToPrinter(PrinterPollResult p, DateTime reportTime, DeviceReportDataFilter filter)
        {
            // Not mapped, for lack of a source: SystemDescription, DiscoveryTime and SiteLocation
            // (no such reading), the input tray index (not stored), Input.Type and Input.Level.
            return new Printer
            {
                DeviceReportId = Guid.NewGuid(),
                Name = filter.HasFlag(DeviceReportDataFilter.DeviceName) ? null : p.Name,
                Manufacturer = p.Manufacturer,
                Model = p.Model,
                ModelKey = p.PrinterKey,
                Color = p.IsColor,
                IPAddress = filter.HasFlag(DeviceReportDataFilter.DeviceIp) ? null : p.IpAddress?.ToString(),
                MacAddress = p.MacAddress?.ToString(),
                MacAddresses = p.MacAddresses,
                SysOid = p.SysObjectId,
                SerialNumber = p.SerialNumber,
                Firmware = p.Firmware,
                Location = filter.HasFlag(DeviceReportDataFilter.DeviceLocation) ? null : p.Location,
                PowerOnCount = p.PowerOnCount,
                SysUpTime = p.SysUptime,
                ReportTime = reportTime,
                MeterTime = p.MeterTime,
                MeterTimeUtc = p.MeterTime.ToUniversalTime(),
                DevicePages = new DevicePages
                {
                    DeviceStatus = Defined<DeviceStatusType>(p.DeviceStatus),
                    PrinterStatus = Defined<DeviceStatusType>(p.PrinterStatus),
                    IncludeFaxBwInTotals = p.FaxBwIncludedInTotals,
                    IncludeFaxColorInTotals = p.FaxColorIncludedInTotals,
                    IncludeScanColorInTotals = p.ScanColorIncludedInTotals,
                    IncludeScanBwInTotals = p.ScanBwIncludedInTotals,
                    IncludeA3PrintBwInTotals = p.A3PrintBwIncludedInTotals,
                    IncludeA3PrintColorInTotals = p.A3PrintColorIncludedInTotals,
                    IncludeA3CopyBwInTotals = p.A3CopyBwIncludedInTotals,
                    IncludeA3CopyColorInTotals = p.A3CopyColorIncludedInTotals
                },
                Alerts = p.Alerts.Select(a => new Alert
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
                Supplies = p.Supplies.Select(s => new Supply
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
                Inputs = p.InputTrays.Select(t => new Input
                {
                    MaxCapacity = t.MaxCapacity,
                    CurrentCapacity = t.CurrentCapacity,
                    Description = t.Description
                }).ToList(),
                Meters = ToMeters(p),
                Oids = new Oids
                {
                    TonerLevelBlack = p.TonerLevelBlack.Id.ToParsableStringOrNullIfEmpty(),
                    TonerLevelCyan = p.TonerLevelCyan.Id.ToParsableStringOrNullIfEmpty(),
                    TonerLevelMagenta = p.TonerLevelMagenta.Id.ToParsableStringOrNullIfEmpty(),
                    TonerLevelYellow = p.TonerLevelYellow.Id.ToParsableStringOrNullIfEmpty(),
                    TonerMaxCapacityBlack = p.TonerMaxCapacityBlack.Id.ToParsableStringOrNullIfEmpty(),
                    TonerMaxCapacityCyan = p.TonerMaxCapacityCyan.Id.ToParsableStringOrNullIfEmpty(),
                    TonerMaxCapacityMagenta = p.TonerMaxCapacityMagenta.Id.ToParsableStringOrNullIfEmpty(),
                    TonerMaxCapacityYellow = p.TonerMaxCapacityYellow.Id.ToParsableStringOrNullIfEmpty(),
                    TonerRemainingPagesBlack = p.TonerRemainingPagesBlack.Id.ToParsableStringOrNullIfEmpty(),
                    TonerRemainingPagesCyan = p.TonerRemainingPagesCyan.Id.ToParsableStringOrNullIfEmpty(),
                    TonerRemainingPagesMagenta = p.TonerRemainingPagesMagenta.Id.ToParsableStringOrNullIfEmpty(),
                    TonerRemainingPagesYellow = p.TonerRemainingPagesYellow.Id.ToParsableStringOrNullIfEmpty()
                }
            };
        }

        /// <summary>
        /// Not mapped, for lack of a source: the consumable members (TransferUnit, Fuser,
        /// OrganicPhotoConductor, Developer, WasteToner; they travel as Supplies), TotalLabelCount,
        /// the mileages and A4/A3 totals. PrintBwTotal and PrintColorTotal have no target.
        /// </summary>
        private static Meters ToMeters(PrinterPollResult p)
        {
            return new Meters
            {
                TotalBw = p.BwTotal,
                TotalColor = p.ColorTotal,
                PrintTotal = p.PrintTotal,
                PrintBW = p.PrintBw,
                PrintColor = p.PrintColor,
                CopyTotal = p.CopyTotal,
                CopyBW = p.CopyBw,
                CopyColor = p.CopyColor,
                ScanTotal = p.ScanTotal,
                ScanBW = p.ScanBw,
                ScanColor = p.ScanColor,
                FaxTotal = p.FaxTotal,
                FaxBW = p.FaxBw,
                FaxColor = p.FaxColor,
                TonerLevelBlack = p.TonerLevelBlack.Value,
                TonerLevelCyan = p.TonerLevelCyan.Value,
                TonerLevelMagenta = p.TonerLevelMagenta.Value,
                TonerLevelYellow = p.TonerLevelYellow.Value,
                TonerMaxCapacityBlack = p.TonerMaxCapacityBlack.Value,
                TonerMaxCapacityCyan = p.TonerMaxCapacityCyan.Value,
                TonerMaxCapacityMagenta = p.TonerMaxCapacityMagenta.Value,
                TonerMaxCapacityYellow = p.TonerMaxCapacityYellow.Value,
                TonerRemainingPagesBlack = p.TonerRemainingPagesBlack.Value,
                TonerRemainingPagesCyan = p.TonerRemainingPagesCyan.Value,
                TonerRemainingPagesMagenta = p.TonerRemainingPagesMagenta.Value,
                TonerRemainingPagesYellow = p.TonerRemainingPagesYellow.Value,
                LifecountA4 = p.LifeCountA4,
                LifecountA3 = p.LifeCountA3,
                DuplexTotal = p.DuplexTotal,
                DuplexBW = p.DuplexBw,
                DuplexColor = p.DuplexColor,
                A3PrintTotal = p.A3PrintTotal,
                A3PrintBW = p.A3PrintBw,
                A3PrintColor = p.A3PrintColor,
                A5Total = p.A5Total,
                A5BW = p.A5Bw,
                A5Color = p.A5Color,
                A3CopyTotal = p.A3CopyTotal,
                A3CopyBW = p.A3CopyBw,
                A3CopyColor = p.A3CopyColor,
                PageCount = p.PageCount,
                PrintBWImpressions = p.PrintBwImpressions,
                PrintImpressionsTotal = p.PrintImpressionsTotal,
                PrintColorLevel1 = p.PrintColorLevel1,
                PrintColorLevel2 = p.PrintColorLevel2,
                PrintColorLevel3 = p.PrintColorLevel3,
                A3FaxBw = p.A3FaxBw,
                A3FaxColor = p.A3FaxColor,
                A3FaxMonoOr2Color = p.A3FaxMonoOr2Color,
                A3ScanBw = p.A3ScanBw,
                A3ScanColor = p.A3ScanColor,
                A3ScanMonoOr2Color = p.A3ScanMonoOr2Color,
                A3CopyMonoOr2Color = p.A3CopyMonoOr2Color,
                A3PrintMonoOr2Color = p.A3PrintMonoOr2Color,
                ScanFaxBw = p.ScanFaxBw,
                ScanFaxColor = p.ScanFaxColor,
                ScanFaxMonoOr2Color = p.ScanFaxMonoOr2Color,
                PrintMonoOr2Color = p.PrintMonoOr2Color,
                CopyMonoOr2Color = p.CopyMonoOr2Color,
                FaxMonoOr2Color = p.FaxMonoOr2Color,
                ScanMonoOr2Color = p.ScanMonoOr2Color,
                Custom1Bw = p.Custom1Bw,
                Custom12Color = p.Custom12Color,
                Custom1Color = p.Custom1Color,
                Custom1Total = p.Custom1Total,
                Custom2Bw = p.Custom2Bw,
                Custom22Color = p.Custom22Color,
                Custom2Color = p.Custom2Color,
                Custom2Total = p.Custom2Total,
                A3DuplexBw = p.A3DuplexBw,
                A3DuplexColor = p.A3DuplexColor,
                FaxSent = p.FaxSent,
                PrintedAreaM2 = p.PrintedAreaM2,
                PrintedAreaIn2 = p.PrintedAreaIn2,
                A3SimplexBw = p.A3SimplexBw,
                A3SimplexColor = p.A3SimplexColor,
                A4SimplexBw = p.A4SimplexBw,
                A4SimplexColor = p.A4SimplexColor,
                A4DuplexBw = p.A4DuplexBw,
                A4DuplexColor = p.A4DuplexColor,
                EngineLifecount = p.EngineLifecount,
                EngineBw = p.EngineBw,
                EngineColor = p.EngineColor
            };
        }

        /// <summary>
        /// The data contract serializer cannot write an enum value without a member, so such
        /// readings are sent as null.
        /// </summary>
        private static T? Defined<T>(long? value) where T : struct, Enum
        {
            if (value == null)
            {
                return null;
            }
            var member = (T)Enum.ToObject(typeof(T), value.Value);
            return Enum.IsDefined(member) ? member : null;
        }
    }
}
