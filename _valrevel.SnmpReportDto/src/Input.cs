using System.Runtime.Serialization;

namespace _valrevel.SnmpReportDto
{
    /// <summary>
    /// One paper input (tray) of the device. Any field that was not read stays null and is omitted.
    /// </summary>
    [DataContract]
    public class Input
    {
        /// <summary>
        /// The index of the item within the device
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int? Index { get; set; }
        /// <summary>
        /// The type of Input
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public InputType? Type { get; set; }
        /// <summary>
        /// The level of the Input
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int? Level { get; set; }
        /// <summary>
        /// The maximum amount of pages this input can contain
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int? MaxCapacity { get; set; }
        /// <summary>
        /// The description of the input
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string Description { get; set; }
        /// <summary>
        /// The amount of paper that can fit this time in the the input.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int? CurrentCapacity { get; set; }
    }
}
