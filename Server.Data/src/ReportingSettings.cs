/*
 * Carries a location's report sending schedule over a data contract as seven weekday switches, an
 * active window and a period in minutes. EnabledOnWeekdays and Frequency are worked out from those
 * members on each read, and IgnoreDataMember keeps them out of the serialized form. Equality and
 * hashing both cover exactly the ten serialized members, so the two stay consistent when instances
 * are stored in sets or used as dictionary keys.
 */
namespace Server.Data
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Wire form of a location's report sending schedule, sent as LocationDto.Reporting. Equal by
    /// value, so a reloaded location with the same schedule does not count as a change.
    /// </summary>
    [DataContract(Namespace = "http://quaroren.dk/agent/v1/", Name = "ReportingSettings")]
    public class ReportingSettings : IPeriodicScheduleConfig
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
        [DataMember]
        public virtual int PeriodMin { get; set; }

        /// <summary>
        /// Monday first, Sunday last.
        /// </summary>
        [IgnoreDataMember]
        public bool[] EnabledOnWeekdays => new[] { EnabledMon, EnabledTue, EnabledWed, EnabledThu, EnabledFri, EnabledSat, EnabledSun };

        /// <summary>
        /// Minutes past 59 roll into hours, so a PeriodMin of 1440 gives a span of exactly one day,
        /// and 0 gives TimeSpan.Zero.
        /// </summary>
        [IgnoreDataMember]
        public TimeSpan Frequency => new TimeSpan(0, PeriodMin, 0);

        /// <summary>
        /// This is reached only through Equals(object), which has already ruled out null and
        /// foreign types. The active window is compared by DateTime ticks, with Kind ignored.
        /// </summary>
        protected bool Equals(ReportingSettings other)
        {
            return EnabledMon == other.EnabledMon &&
                   EnabledTue == other.EnabledTue &&
                   EnabledWed == other.EnabledWed &&
                   EnabledThu == other.EnabledThu &&
                   EnabledFri == other.EnabledFri &&
                   EnabledSat == other.EnabledSat &&
                   EnabledSun == other.EnabledSun &&
                   ActiveFrom.Equals(other.ActiveFrom) &&
                   ActiveTo.Equals(other.ActiveTo) &&
                   PeriodMin == other.PeriodMin;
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

            // An exact type match, so instances of a derived type and of this type never compare
            // equal in either direction.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((ReportingSettings)obj);
        }

        public override int GetHashCode()
        {
            // Overflow from the multiply-by-397 chain wraps silently here even if the project
            // enables checked arithmetic.
            unchecked
            {
                // Hashes the same fields Equals compares, so equal settings hash alike.
                var hashCode = EnabledMon.GetHashCode();
                // Worked start: if all days are off, every step stays 0 until ActiveFrom; with
                // only Monday on, this line gives 1 * 397 ^ 0 = 397.
                hashCode = (hashCode * 397) ^ EnabledTue.GetHashCode();
                hashCode = (hashCode * 397) ^ EnabledWed.GetHashCode();
                hashCode = (hashCode * 397) ^ EnabledThu.GetHashCode();
                hashCode = (hashCode * 397) ^ EnabledFri.GetHashCode();
                hashCode = (hashCode * 397) ^ EnabledSat.GetHashCode();
                hashCode = (hashCode * 397) ^ EnabledSun.GetHashCode();
                hashCode = (hashCode * 397) ^ ActiveFrom.GetHashCode();
                hashCode = (hashCode * 397) ^ ActiveTo.GetHashCode();
                // PeriodMin is XORed in as it is, since an int's hash code is the value itself.
                hashCode = (hashCode * 397) ^ PeriodMin;
                return hashCode;
            }
        }
    }
}
