namespace Server.Data
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Obsolete contact details of a location. The agent sends and reads no members; the type stays
    /// only so the Location contract keeps its Contact member.
    /// </summary>
    [DataContract(Namespace = "http://quaroren.dk/agent/v1/", Name = "ContactInfo")]
    public class ContactInfo
    {
    }
}
