/*
 * Data contract for a discovery schedule: per-weekday flags, an active window, a period in
 * minutes, and the IP ranges and DNS names to scan. It implements IPeriodicScheduleConfig by
 * deriving EnabledOnWeekdays and Frequency from the stored members. Those derived members and
 * ThreadCount are left out of serialization. Equals and GetHashCode give value semantics and treat
 * a null list like an empty one.
 */
namespace Server.Data.Dto
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    [DataContract(Namespace = "http://quaroren.dk/agent/v1/", Name = "DiscoverySettings")]
    public class DiscoverySettingsDto : IPeriodicScheduleConfig
    {
        [DataMember]
        public virtual bool EnabledMon { get; set; }
        [DataMember]
        public virtual bool EnabledTue { get; set; }
        [DataMember]
        public virtual bool EnabledWed { get; set; }
        [DataMember]
        public virtual bool EnabledThu { get; set; }
        [DataMember]
        public virtual bool EnabledFri { get; set; }
        [DataMember]
        public virtual bool EnabledSat { get; set; }
        [DataMember]
        public virtual bool EnabledSun { get; set; }
        [DataMember]
        public virtual DateTime ActiveFrom { get; set; }
        [DataMember]
        public virtual DateTime ActiveTo { get; set; }
        /// <summary>
        /// Interval length in minutes; Frequency turns it into a TimeSpan.
        /// </summary>
        [DataMember]
        public virtual int PeriodMin { get; set; }
        /// <summary>
        /// Order matters, because Equals compares this list element by element in sequence.
        /// </summary>
        [DataMember]
        public virtual List<IpRangeDto> ScannedIps { get; set; }
        [DataMember]
        public virtual List<string> ScannedDnsNames { get; set; }

        /// <summary>
        /// Builds a new array on each read, with index 0 for Monday through index 6 for Sunday.
        /// </summary>
        [IgnoreDataMember]
        public bool[] EnabledOnWeekdays => new[] { EnabledMon, EnabledTue, EnabledWed, EnabledThu, EnabledFri, EnabledSat, EnabledSun };

        /// <summary>
        /// Hours and seconds are zero, so minutes past 59 roll over into hours: PeriodMin 90 gives
        /// 01:30:00.
        /// </summary>
        [IgnoreDataMember]
        public TimeSpan Frequency => new TimeSpan(0, PeriodMin, 0);

        /// <summary>
        /// Fixed at 10 and not part of the contract, so serialized data cannot change it.
        /// </summary>
        [IgnoreDataMember]
        public uint ThreadCount => 10;

        protected bool Equals(DiscoverySettingsDto other)
        {
            // Each list is compared in order, and a null list is compared as an empty one, so null
            // and an empty list count as equal.
            return EnabledMon.Equals(other.EnabledMon) &&
                   EnabledTue.Equals(other.EnabledTue) &&
                   EnabledWed.Equals(other.EnabledWed) &&
                   EnabledThu.Equals(other.EnabledThu) &&
                   EnabledFri.Equals(other.EnabledFri) &&
                   EnabledSat.Equals(other.EnabledSat) &&
                   EnabledSun.Equals(other.EnabledSun) &&
                   ActiveFrom.Equals(other.ActiveFrom) &&
                   ActiveTo.Equals(other.ActiveTo) &&
                   PeriodMin == other.PeriodMin &&
                   (ScannedIps ?? new List<IpRangeDto>()).SequenceEqual(other.ScannedIps ?? new List<IpRangeDto>()) &&
                   (ScannedDnsNames ?? new List<string>()).SequenceEqual(other.ScannedDnsNames ?? new List<string>());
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

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((DiscoverySettingsDto)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Combines members with the 397 multiply-and-XOR pattern; unchecked lets the
                // product wrap on overflow instead of throwing.
                var hashCode = EnabledMon.GetHashCode();
                hashCode = (hashCode * 397) ^ EnabledTue.GetHashCode();
                hashCode = (hashCode * 397) ^ EnabledWed.GetHashCode();
                hashCode = (hashCode * 397) ^ EnabledThu.GetHashCode();
                hashCode = (hashCode * 397) ^ EnabledFri.GetHashCode();
                hashCode = (hashCode * 397) ^ EnabledSat.GetHashCode();
                hashCode = (hashCode * 397) ^ EnabledSun.GetHashCode();
                hashCode = (hashCode * 397) ^ ActiveFrom.GetHashCode();
                hashCode = (hashCode * 397) ^ ActiveTo.GetHashCode();
                hashCode = (hashCode * 397) ^ PeriodMin;
                // A null list adds nothing, the same as an empty list, which matches Equals.
                // ScannedDnsNames is not hashed; equal objects still get equal hashes because the
                // hash reads a subset of what Equals compares.
                if (ScannedIps != null)
                    foreach (var item in ScannedIps)
                    {
                        hashCode = (hashCode * 397) ^ item.GetHashCode();
                    }

                return hashCode;
            }
        }
    }
}
