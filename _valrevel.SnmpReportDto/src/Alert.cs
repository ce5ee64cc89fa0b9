using System.Runtime.Serialization;

namespace _valrevel.SnmpReportDto
{
    /// <summary>
    /// All members are nullable, so a value the device never reported stays null and is left out of
    /// the serialized form instead of being sent as 0.
    /// </summary>
    [DataContract]
    public class Alert
    {
        /// <summary>
        /// The index of the alert.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int? Index { get; set; }

        /// <summary>
        /// Severity level of the alert.
        /// </summary>
        /// <seealso cref="https://tools.ietf.org/html/rfc3805#appendix-A.7.2"/>
        [DataMember(EmitDefaultValue = false)]
        public int? SeverityLevel { get; set; }

        /// <summary>
        /// Training Level of the alert.
        /// </summary>
        /// <seealso cref="https://tools.ietf.org/html/rfc3805#appendix-A.7.3"/>
        [DataMember(EmitDefaultValue = false)]
        public int? TrainingLevel { get; set; }
        /// <summary>
        /// Group level of the alert.
        /// </summary>
        /// <seealso cref="https://tools.ietf.org/html/rfc3805#appendix-A.7.1"/>
        [DataMember(EmitDefaultValue = false)]
        public int? Group { get; set; }
        /// <summary>
        /// The index in the group.
        /// </summary>
        /// <seealso cref="https://tools.ietf.org/html/rfc3805#appendix-A.7.4"/>
        [DataMember(EmitDefaultValue = false)]
        public int? GroupIndex { get; set; }

        /// <summary>
        /// The location of the issue. 
        /// </summary>
        /// <seealso cref="https://tools.ietf.org/html/rfc3805#appendix-A.8"/>
        [DataMember(EmitDefaultValue = false)]
        public int? Location { get; set; }
        /// <summary>
        /// The code of the alert.
        /// </summary>
        /// <seealso cref="https://tools.ietf.org/html/rfc3805#appendix-A.10"/>
        [DataMember(EmitDefaultValue = false)]
        public int? Code { get; set; }

        /// <summary>
        /// The description of the alert.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string Description { get; set; }
        /// <summary>
        /// The time of the alert.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public long? Time { get; set; }
    }
}
