/*
 * Name and value pair stored on a poll task; null members are omitted when serialized.
 */
namespace Server.Data.PollTasks
{
    using System.Runtime.Serialization;

    [DataContract(Namespace = "http://quaroren.dk/agent/v1/", Name = "ConfigField")]
    public class ConfigField
    {
        [DataMember(EmitDefaultValue = false)]
        public virtual string Name { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public virtual string Value { get; set; }
    }
}
