/*
 * JSON shape of location settings as the cloud endpoint returns them. Each nested section may be
 * missing and is then mapped to null. SNMPv3 credentials arrive as hash and salt strings that are
 * passed on unchanged.
 */
using System;
using Server.Data;

namespace GartaRa.SnmpService.Remote.Poco
{
    public class LocationPoco
    {
        public string Name { get; set; }
        public Guid Identifier { get; set; }
        public CompanyPoco Company { get; set; }
        /// <summary>
        /// Mapped to the Pooling property of LocationDto.
        /// </summary>
        public PollingSettingsPoco Polling { get; set; }
        public DiscoverySettingsPoco Discovery { get; set; }
        public ReportingSettingsPoco Reporting { get; set; }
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
}
