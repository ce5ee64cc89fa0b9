using System;
using Server.Data;
using Server.Data.Dto;

namespace GartaRa.SnmpService.Manager
{
    /// <summary>
    /// Shared part of the per-location configurations. Subclasses decide when the next run is.
    /// </summary>
    public abstract class ConfigurationBase : IConfigurationBase
    {
        protected readonly LocationDto location;

        protected ConfigurationBase(LocationDto location)
        {
            this.location = location;
        }

        public ThroughputUsage GetThroughputUsage()
        {
            return location.ThroughputUsage;
        }

        public abstract DateTime GetNextRunAt(DateTime? lastRunAt);
    }
}
