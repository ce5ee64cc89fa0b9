/*
 * Data contract holding the first and last address of an IP range, with value equality over both
 * addresses.
 */
namespace Server.Data.Dto
{
    using System.Net;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    [DataContract(Namespace = "http://quaroren.dk/agent/v1/", Name = "IpRange")]
    public class IpRangeDto
    {
        [DataMember]
        public virtual IPAddress IpFrom { get; set; }
        [DataMember]
        public virtual IPAddress IpTo { get; set; }

        protected bool Equals(IpRangeDto other)
        {
            // Uses static object.Equals, so two null addresses match; otherwise IPAddress's own
            // Equals decides.
            return Equals(IpFrom, other.IpFrom) && Equals(IpTo, other.IpTo);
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

            return Equals((IpRangeDto)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null address contributes 0. Multiplying IpFrom by 397 before the XOR with IpTo
                // means swapping the two addresses usually changes the hash.
                return ((IpFrom != null ? IpFrom.GetHashCode() : 0) * 397) ^ (IpTo != null ? IpTo.GetHashCode() : 0);
            }
        }
    }
}
