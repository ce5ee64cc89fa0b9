/*
 * Holds a location's server-side data: its names and identifier, its company, the polling,
 * discovery and reporting schedules, mail server details, SNMP communities, transactional-polling
 * switches, and SNMP v3 user, context and filter strings. Every member is a virtual auto-property
 * with no logic and no default values. Apart from Company and Discovery, whose need is stated
 * above, any member may be left null.
 */
namespace Server.Data
{
    using System;

    /// <summary>
    /// Server-side location entity. LocationDto(Location) copies it into the wire form; Company
    /// and Discovery must be set, because that copy dereferences them.
    /// </summary>
    public class Location
    {
        public virtual string Name { get; set; }

        public virtual string ResellerCode { get; set; }

        public virtual Guid Identifier { get; set; }

        public virtual Company Company { get; set; }

        /// <summary>
        /// Holds the polling schedule as a PollingSettings value.
        /// </summary>
        public virtual PollingSettings Pooling { get; set; }

        public virtual DiscoverySettings Discovery { get; set; }

        public virtual EmailSettings Email { get; set; }

        public virtual ReportingSettings Reporting { get; set; }

        public virtual ContactInfo Contact { get; set; }

        public virtual string SmtpServer { get; set; }

        public virtual long SmtpPort { get; set; }

        public virtual ThroughputUsage ThroughputUsage { get; set; }

        public virtual string Communities { get; set; }

        public virtual bool EnableTransactionalPolling { get; set; }

        public virtual bool UseTransactionalPollingResults { get; set; }

        public virtual string CaptureMibDeviceIps { get; set; }

        public virtual bool EnableSnmp3 { get; set; }

        public virtual string UsmUsername { get; set; }

        /// <summary>
        /// Each USM password is kept only as separate hash and salt strings, and this type does no
        /// hashing or checking of its own.
        /// </summary>
        public virtual string UsmPasswordHash { get; set; }

        public virtual string UsmPasswordSalt { get; set; }

        public virtual string UsmPrivPasswordSalt { get; set; }

        public virtual string UsmAuthPasswordSalt { get; set; }

        public virtual string ContextName { get; set; }

        public virtual string UsmAuthPasswordHash { get; set; }

        public virtual string UsmPrivPasswordHash { get; set; }

        public virtual string SensitiveDataFilter { get; set; }
    }
}
