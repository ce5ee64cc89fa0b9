namespace Server.Data
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Obsolete mail settings of a location. The agent sends and reads no members; the type stays
    /// only so the Location contract keeps its Email member.
    /// </summary>
    [DataContract(Namespace = "http://quaroren.dk/agent/v1/", Name = "EmailSettings")]
    public class EmailSettings
    {
    }
}
