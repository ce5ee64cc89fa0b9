namespace Server.Data
{
    using System.Net;

    /// <summary>
    /// Server-side address range entity, mapped to IpRangeDto by DtoMappingExtensions.ToDto.
    /// </summary>
    public class IpRange
    {
        public virtual IPAddress IpFrom { get; set; }

        public virtual IPAddress IpTo { get; set; }
    }
}
