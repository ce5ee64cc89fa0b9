// Part of the agent server stand-in (see Program.cs): the data files it serves, read on every
// request so that edits apply at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Server.Data;
using Server.Data.Dto;
using Server.Data.PollTasks;

namespace AgentServer
{
    public class DataStore
    {
        /// <summary>
        /// What goes out: member names as declared (PascalCase), enums as numbers.
        /// </summary>
        public static readonly JsonSerializerOptions WireJson = new() { WriteIndented = true };

        /// <summary>
        /// What the data files and requests may hold: any case, enums by name or number.
        /// </summary>
        public static readonly JsonSerializerOptions ReadJson = new()
        {
            PropertyNameCaseInsensitive = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true,
            WriteIndented = true,
            Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            Converters = { new JsonStringEnumConverter() }
        };

        private readonly string _dir;
        private readonly string _registeredModelsPath;
        private readonly object _modelsLock = new();

        /// <summary>
        /// Models the agent registers are kept in the received folder; the data folder is only read.
        /// </summary>
        public DataStore(string dir, string receivedDir)
        {
            _dir = dir;
            _registeredModelsPath = Path.Combine(receivedDir, "registered-models.json");
        }

        private T Read<T>(string file)
        {
            return JsonSerializer.Deserialize<T>(File.ReadAllText(Path.Combine(_dir, file)), ReadJson);
        }

        public LocationJson FindLocation(Guid id)
        {
            return Read<List<LocationJson>>("locations.json").FirstOrDefault(location => location.Identifier == id);
        }

        /// <summary>
        /// The SOAP form of a location, through the server-side mapping LocationDto(Location).
        /// </summary>
        public LocationDto FindLocationDto(Guid id)
        {
            var location = FindLocation(id);
            if (location == null)
                return null;
            var dto = new LocationDto(new Location
            {
                Name = location.Name,
                Identifier = location.Identifier,
                Company = new Company { Name = location.Company?.Name, Code = location.Company?.Code },
                Pooling = location.Polling?.ToPollingSettings(),
                Reporting = location.Reporting?.ToReportingSettings(),
                Discovery = location.Discovery == null ? new DiscoverySettings { ScannedIps = new List<IpRange>(), ScannedDnsNames = new List<string>() } : location.Discovery.ToDiscoverySettings(),
                ThroughputUsage = location.ThroughputUsage,
                Communities = location.Communities,
                EnableTransactionalPolling = location.EnableTransactionalPolling,
                UseTransactionalPollingResults = location.UseTransactionalPollingResults,
                CaptureMibDeviceIps = location.CaptureMibDeviceIps,
                EnableSnmp3 = location.EnableSnmp3,
                UsmUsername = location.UsmUsername,
                UsmPasswordHash = location.UsmPasswordHash,
                UsmPasswordSalt = location.UsmPasswordSalt,
                UsmAuthPasswordHash = location.UsmAuthPasswordHash,
                UsmAuthPasswordSalt = location.UsmAuthPasswordSalt,
                UsmPrivPasswordHash = location.UsmPrivPasswordHash,
                UsmPrivPasswordSalt = location.UsmPrivPasswordSalt,
                ContextName = location.ContextName,
                SensitiveDataFilter = location.SensitiveDataFilter,
            });
            // IpRangeDto holds IPAddress, which DataContractSerializer on .NET cannot write, nor can
            // the agent's WCF client read it; the agent takes the ranges from /cloud/Settings.
            dto.Discovery.ScannedIps = null;
            return dto;
        }

        /// <summary>
        /// Tasks of the first entry whose printer keys hold the key exactly or one of whose
        /// sysObjectIds equals the printer's or is an arc prefix of it; none when nothing matches.
        /// </summary>
        public List<PollTaskDefinition> GetReadersFor(string printerKey, string sysObjectId)
        {
            var oid = (sysObjectId ?? "").TrimStart('.');
            var entry = Read<List<PollTableJson>>("polltasks.json").FirstOrDefault(e =>
                (e.PrinterKeys ?? new List<string>()).Contains(printerKey) ||
                (e.SysObjectIds ?? new List<string>()).Any(s => oid == s || oid.StartsWith(s + ".")));
            return entry?.Tasks ?? new List<PollTaskDefinition>();
        }

        public Dictionary<string, string> GetVendors()
        {
            return Read<Dictionary<string, string>>("vendors.json");
        }

        public object[] GetManufacturers(bool availableForAgentOnly)
        {
            return Read<ModelsJson>("models.json").Manufacturers
                .Where(m => !availableForAgentOnly || m.AvailableForAgent)
                .Select(m => new { m.Id, m.Name, m.ShortName })
                .ToArray<object>();
        }

        public ModelEntry FindModel(int manufacturerId, string modelKey)
        {
            lock (_modelsLock)
            {
                return RegisteredModels().Concat(Read<ModelsJson>("models.json").Models).FirstOrDefault(IsModel(manufacturerId, modelKey));
            }
        }

        private static Func<ModelEntry, bool> IsModel(int manufacturerId, string modelKey)
        {
            return m => m.ManufacturerId == manufacturerId && m.FullModelKey == modelKey;
        }

        private List<ModelEntry> RegisteredModels()
        {
            return File.Exists(_registeredModelsPath)
                ? JsonSerializer.Deserialize<List<ModelEntry>>(File.ReadAllText(_registeredModelsPath), ReadJson)
                : new List<ModelEntry>();
        }

        /// <summary>
        /// Adds the model to the registered ones or updates its descriptive fields there; the tasks
        /// of a known model stay.
        /// </summary>
        public void SaveModel(int manufacturerId, string modelKey, ModelEntry request)
        {
            lock (_modelsLock)
            {
                var models = RegisteredModels();
                var model = models.FirstOrDefault(IsModel(manufacturerId, modelKey));
                if (model == null)
                {
                    model = Read<ModelsJson>("models.json").Models.FirstOrDefault(IsModel(manufacturerId, modelKey))
                        ?? new ModelEntry { ManufacturerId = manufacturerId, FullModelKey = modelKey, Tasks = new JsonArray() };
                    models.Add(model);
                }
                model.ModelName = request.ModelName ?? model.ModelName;
                model.SysObjectId = request.SysObjectId ?? model.SysObjectId;
                model.SysDescription = request.SysDescription ?? model.SysDescription;
                model.HrDeviceId = request.HrDeviceId ?? model.HrDeviceId;
                model.HrDeviceDescription = request.HrDeviceDescription ?? model.HrDeviceDescription;
                File.WriteAllText(_registeredModelsPath, JsonSerializer.Serialize(models, ReadJson));
            }
        }

        public static object ToOidModel(ModelEntry model)
        {
            return new { model.ManufacturerId, model.FullModelKey, model.ModelName, model.SysObjectId, model.SysDescription, model.HrDeviceId, model.HrDeviceDescription };
        }

        public string GetVersionFor(Guid locationId)
        {
            var versions = Read<AutoUpdateJson>("autoupdate.json");
            return versions.Locations != null && versions.Locations.TryGetValue(locationId.ToString(), out var version) ? version : versions.DefaultVersion;
        }

        public string GetPackagePath(string version)
        {
            var path = Path.Combine(_dir, "packages", Path.GetFileName(version) + ".package");
            return File.Exists(path) ? path : null;
        }
    }

    /// <summary>
    /// A location in the shape of the agent's LocationPoco (the cloud settings JSON).
    /// </summary>
    public class LocationJson
    {
        public string Name { get; set; }
        public Guid Identifier { get; set; }
        public CompanyJson Company { get; set; }
        public ScheduleJson Polling { get; set; }
        public DiscoveryJson Discovery { get; set; }
        public ScheduleJson Reporting { get; set; }
        public ThroughputUsage ThroughputUsage { get; set; }
        public string Communities { get; set; }
        public bool EnableTransactionalPolling { get; set; }
        public bool UseTransactionalPollingResults { get; set; }
        public string CaptureMibDeviceIps { get; set; }
        public bool EnableSnmp3 { get; set; }
        public string UsmUsername { get; set; }
        public string UsmPasswordHash { get; set; }
        public string UsmPasswordSalt { get; set; }
        public string UsmPrivPasswordSalt { get; set; }
        public string ContextName { get; set; }
        public string UsmAuthPasswordHash { get; set; }
        public string UsmPrivPasswordHash { get; set; }
        public string UsmAuthPasswordSalt { get; set; }
        public string SensitiveDataFilter { get; set; }
    }

    public class CompanyJson
    {
        public string Name { get; set; }
        public string Code { get; set; }
    }

    public class ScheduleJson
    {
        public bool EnabledMon { get; set; }
        public bool EnabledTue { get; set; }
        public bool EnabledWed { get; set; }
        public bool EnabledThu { get; set; }
        public bool EnabledFri { get; set; }
        public bool EnabledSat { get; set; }
        public bool EnabledSun { get; set; }
        public DateTime ActiveFrom { get; set; }
        public DateTime ActiveTo { get; set; }
        public int PeriodMin { get; set; }

        public PollingSettings ToPollingSettings()
        {
            return new PollingSettings
            {
                EnabledMon = EnabledMon, EnabledTue = EnabledTue, EnabledWed = EnabledWed, EnabledThu = EnabledThu,
                EnabledFri = EnabledFri, EnabledSat = EnabledSat, EnabledSun = EnabledSun,
                ActiveFrom = ActiveFrom, ActiveTo = ActiveTo, PeriodMin = PeriodMin,
            };
        }

        public ReportingSettings ToReportingSettings()
        {
            return new ReportingSettings
            {
                EnabledMon = EnabledMon, EnabledTue = EnabledTue, EnabledWed = EnabledWed, EnabledThu = EnabledThu,
                EnabledFri = EnabledFri, EnabledSat = EnabledSat, EnabledSun = EnabledSun,
                ActiveFrom = ActiveFrom, ActiveTo = ActiveTo, PeriodMin = PeriodMin,
            };
        }
    }

    public class DiscoveryJson : ScheduleJson
    {
        public List<IpRangeJson> ScannedIps { get; set; }
        public List<string> ScannedDnsNames { get; set; }

        public DiscoverySettings ToDiscoverySettings()
        {
            return new DiscoverySettings
            {
                EnabledMon = EnabledMon, EnabledTue = EnabledTue, EnabledWed = EnabledWed, EnabledThu = EnabledThu,
                EnabledFri = EnabledFri, EnabledSat = EnabledSat, EnabledSun = EnabledSun,
                ActiveFrom = ActiveFrom, ActiveTo = ActiveTo, PeriodMin = PeriodMin,
                ScannedIps = (ScannedIps ?? new List<IpRangeJson>()).Select(r => new IpRange { IpFrom = IPAddress.Parse(r.IpFrom), IpTo = IPAddress.Parse(r.IpTo) }).ToList(),
                ScannedDnsNames = ScannedDnsNames ?? new List<string>(),
            };
        }
    }

    public class IpRangeJson
    {
        public string IpFrom { get; set; }
        public string IpTo { get; set; }
    }

    /// <summary>
    /// One model's poll table for GetReadersFor.
    /// </summary>
    public class PollTableJson
    {
        public string Model { get; set; }
        public List<string> PrinterKeys { get; set; }
        public List<string> SysObjectIds { get; set; }
        public List<PollTaskDefinition> Tasks { get; set; }
    }

    public class ModelsJson
    {
        public List<ManufacturerJson> Manufacturers { get; set; }
        public List<ModelEntry> Models { get; set; }
    }

    public class ManufacturerJson
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
        public bool AvailableForAgent { get; set; }
    }

    /// <summary>
    /// A model of the models directory (OidModel and OidModelSaveRequest fields) with its tasks
    /// in the directory's PollTask JSON shape.
    /// </summary>
    public class ModelEntry
    {
        public int ManufacturerId { get; set; }
        public string FullModelKey { get; set; }
        public string ModelName { get; set; }
        public string SysObjectId { get; set; }
        public string SysDescription { get; set; }
        public string HrDeviceId { get; set; }
        public string HrDeviceDescription { get; set; }
        public JsonArray Tasks { get; set; }
    }

    public class AutoUpdateJson
    {
        public string DefaultVersion { get; set; }
        public Dictionary<string, string> Locations { get; set; }
    }
}
