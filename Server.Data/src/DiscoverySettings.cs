namespace Server.Data
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Server-side discovery schedule and scan targets of a location, mapped to
    /// DiscoverySettingsDto by DtoMappingExtensions.ToDto.
    /// </summary>
    public class DiscoverySettings
    {
        public virtual bool EnabledMon { get; set; }
        public virtual bool EnabledTue { get; set; }
        public virtual bool EnabledWed { get; set; }
        public virtual bool EnabledThu { get; set; }
        public virtual bool EnabledFri { get; set; }
        public virtual bool EnabledSat { get; set; }
        public virtual bool EnabledSun { get; set; }
        public virtual DateTime ActiveFrom { get; set; }
        public virtual DateTime ActiveTo { get; set; }
        /// <summary>
        /// Minutes between runs.
        /// </summary>
        public virtual int PeriodMin { get; set; }
        public virtual IList<IpRange> ScannedIps { get; set; }
        public virtual IList<string> ScannedDnsNames { get; set; }
    }
}
