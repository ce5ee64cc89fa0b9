/*
 * Data contract describing one location as sent over the wire: its identity, its company, its
 * polling, discovery and reporting settings, SNMP community and v3 credential fields, and a few
 * polling flags. The Location constructor copies an entity into this shape. It converts the
 * company and the discovery settings to their own contracts and passes the other objects through.
 * Members marked Obsolete stay in the contract, but Equals ignores them and compares the remaining
 * members.
 */
namespace Server.Data.Dto
{
    using System;
    using System.Runtime.Serialization;

    [DataContract(Namespace = "http://quaroren.dk/agent/v1/", Name = "Location")]
    public class LocationDto
    {
        [DataMember]
        public virtual string Name { get; set; }

        /// <summary>
        /// No use in v2 and 3 but it is not DataContract incompatible change
        /// </summary>
        [DataMember]
        [Obsolete("It's never used, so can be removed. It's just left because we need to make sure, that data contract isn't broken")]
        public virtual string ResellerCode { get; set; }

        /// <summary>
        /// Identifies the location; Equals compares it by value.
        /// </summary>
        [DataMember]
        public virtual Guid Identifier { get; set; }

        /// <summary>
        /// With EmitDefaultValue false, a null key is omitted from serialized output. The
        /// constructor fills it from the company rather than from the location.
        /// </summary>
        [Obsolete("No longer used in v2")]
        [DataMember(EmitDefaultValue = false)]
        public virtual string ApiKey { get; set; }

        /// <summary>
        /// Compared through CompanyDto's value equality, so a separately built copy still matches.
        /// </summary>
        [DataMember]
        public virtual CompanyDto Company { get; set; }

        /// <summary>
        /// Equals compares this through object.Equals, so the result depends on how PollingSettings
        /// defines equality.
        /// </summary>
        [DataMember]
        public virtual PollingSettings Pooling { get; set; }

        /// <summary>
        /// Compared through DiscoverySettingsDto's value equality, which includes list order.
        /// </summary>
        [DataMember]
        public virtual DiscoverySettingsDto Discovery { get; set; }

        /// <summary>
        /// No use in v2 and 3 but it is not DataContract incompatible change
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        [Obsolete("It's never used, so can be removed. It's just left because we need to make sure, that data contract isn't broken")]
        public virtual EmailSettings Email { get; set; }

        /// <summary>
        /// Compared like Pooling, through object.Equals.
        /// </summary>
        [DataMember]
        public virtual ReportingSettings Reporting { get; set; }

        /// <summary>
        /// No use in v2 and 3 but it is not DataContract incompatible change
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        [Obsolete("It's never used, so can be removed. It's just left because we need to make sure, that data contract isn't broken")]
        public virtual ContactInfo Contact { get; set; }

        /// <summary>
        /// No use in v2 and 3 but it is not DataContract incompatible change
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        [Obsolete("It's never used, so can be removed. It's just left because we need to make sure, that data contract isn't broken")]
        public virtual string SmtpServer { get; set; }

        /// <summary>
        /// No use in v2 and 3 but it is not DataContract incompatible change
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        [Obsolete("It's never used, so can be removed. It's just left because we need to make sure, that data contract isn't broken")]
        public virtual long SmtpPort { get; set; }

        /// <summary>
        /// An enum value; Equals uses ==, so only the numeric value matters.
        /// </summary>
        [DataMember]
        public virtual ThroughputUsage ThroughputUsage { get; set; }

        /// <summary>
        /// Held as a single string and compared ordinally in Equals.
        /// </summary>
        [DataMember]
        public virtual string Communities { get; set; }

        [DataMember]
        public virtual bool EnableTransactionalPolling { get; set; }

        [DataMember]
        public virtual bool UseTransactionalPollingResults { get; set; }

        /// <summary>
        /// Also a single string, compared ordinally in Equals.
        /// </summary>
        [DataMember]
        public virtual string CaptureMibDeviceIps { get; set; }

        /// <summary>
        /// Flag for the SNMP v3 fields that follow; those fields are carried and compared whether
        /// or not it is set.
        /// </summary>
        [DataMember]
        public virtual bool EnableSnmp3 { get; set; }

        [DataMember]
        public virtual string UsmUsername { get; set; }

        /// <summary>
        /// Hash and salt strings are passed through as given; nothing in this class computes or
        /// checks them.
        /// </summary>
        [DataMember]
        public virtual string UsmPasswordHash { get; set; }

        [DataMember]
        public string UsmPasswordSalt { get; set; }

        [DataMember]
        public virtual string UsmPrivPasswordSalt { get; set; }

        [DataMember]
        public string ContextName { get; set; }

        [DataMember]
        public string UsmAuthPasswordHash { get; set; }

        [DataMember]
        public string UsmPrivPasswordHash { get; set; }

        [DataMember]
        public string UsmAuthPasswordSalt { get; set; }

        /// <summary>
        /// Copied and compared like the other string members.
        /// </summary>
        [DataMember]
        public string SensitiveDataFilter { get; set; }


        /// <summary>
        /// Leaves every member at its default value.
        /// </summary>
        public LocationDto()
        {
        }

        /// <summary>
        /// location, location.Company and location.Discovery must be non-null, because they are
        /// dereferenced without checks. Pooling, Reporting, Email and Contact are assigned by reference,
        /// not copied.
        /// </summary>
        public LocationDto(Location location)
        {
            Name = location.Name;
            ResellerCode = location.ResellerCode;
            this.Identifier = location.Identifier;
            // Builds a new CompanyDto, so this contract holds its own copy of the company's Name
            // and Code.
            this.Company = new CompanyDto(location.Company);
            this.Pooling = location.Pooling;
            // ToDto creates new IP range and DNS name lists.
            this.Discovery = location.Discovery.ToDto();
            this.Email = location.Email;
            this.Reporting = location.Reporting;
            this.Contact = location.Contact;
            this.SmtpServer = location.SmtpServer;
            this.SmtpPort = location.SmtpPort;
            this.ThroughputUsage = location.ThroughputUsage;
            this.Communities = location.Communities;
            // Taken from the company, not from the location.
            this.ApiKey = location.Company.ApiKey;
            this.EnableTransactionalPolling = location.EnableTransactionalPolling;
            this.UseTransactionalPollingResults = location.UseTransactionalPollingResults;
            this.CaptureMibDeviceIps = location.CaptureMibDeviceIps;
            this.EnableSnmp3 = location.EnableSnmp3;
            this.UsmUsername = location.UsmUsername;
            this.UsmPasswordHash = location.UsmPasswordHash;
            this.UsmPasswordSalt = location.UsmPasswordSalt;
            this.UsmPrivPasswordSalt = location.UsmPrivPasswordSalt;
            this.UsmAuthPasswordSalt = location.UsmAuthPasswordSalt;
            this.ContextName = location.ContextName;
            this.UsmAuthPasswordHash = location.UsmAuthPasswordHash;
            this.UsmPrivPasswordHash = location.UsmPrivPasswordHash;
            this.SensitiveDataFilter = location.SensitiveDataFilter;
        }

        protected bool Equals(LocationDto other)
        {
            // Leaves out every Obsolete member, so instances that differ only there compare equal.
            // Strings use ordinal comparison, and two nulls count as equal.
            return string.Equals(Name, other.Name) && this.Identifier.Equals(other.Identifier) && Equals(this.Company, other.Company) && Equals(this.Pooling, other.Pooling) && Equals(this.Discovery, other.Discovery) && Equals(this.Reporting, other.Reporting) && this.ThroughputUsage == other.ThroughputUsage && string.Equals(this.Communities, other.Communities) && string.Equals(this.CaptureMibDeviceIps, other.CaptureMibDeviceIps) && this.EnableTransactionalPolling == other.EnableTransactionalPolling && this.UseTransactionalPollingResults == other.UseTransactionalPollingResults && this.EnableSnmp3 == other.EnableSnmp3 && this.UsmUsername == other.UsmUsername && this.UsmPasswordHash == other.UsmPasswordHash && this.UsmPasswordSalt == other.UsmPasswordSalt && this.UsmPrivPasswordSalt == other.UsmPrivPasswordSalt && this.ContextName == other.ContextName && this.UsmPrivPasswordHash == other.UsmPrivPasswordHash && this.UsmAuthPasswordHash == other.UsmAuthPasswordHash && this.UsmAuthPasswordSalt == other.UsmAuthPasswordSalt && this.SensitiveDataFilter == other.SensitiveDataFilter;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // As in the other contracts, the runtime types must match exactly.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((LocationDto)obj);
        }
    }
}
