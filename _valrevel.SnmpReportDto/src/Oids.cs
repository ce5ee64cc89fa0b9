/*
 * Mirrors the twelve toner member names of Meters, black, cyan, magenta and yellow for level, max
 * capacity and remaining pages, with a string in place of each number; the class only stores and
 * serializes these strings and does not read or parse them.
 */
using System.Runtime.Serialization;

namespace _valrevel.SnmpReportDto
{
    [DataContract]
    public class Oids
    {
        /// <summary>
        /// A null string is left out of the output, and setting a member here has no effect on the
        /// matching Meters member, since nothing in either class links the two.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string TonerLevelBlack { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string TonerLevelCyan { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string TonerLevelMagenta { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string TonerLevelYellow { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string TonerMaxCapacityBlack { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string TonerMaxCapacityCyan { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string TonerMaxCapacityMagenta { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string TonerMaxCapacityYellow { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string TonerRemainingPagesBlack { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string TonerRemainingPagesCyan { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string TonerRemainingPagesMagenta { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string TonerRemainingPagesYellow { get; set; }
    }
}
