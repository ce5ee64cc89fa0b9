/*
 * Carries two nullable status values and eight boolean switches through data-contract
 * serialization; the class stores what callers set and applies none of the switches itself.
 */
using System.Runtime.Serialization;

namespace _valrevel.SnmpReportDto
{
    [DataContract]
    public class DevicePages
    {
        [DataMember(EmitDefaultValue = false)]
        public DeviceStatusType? DeviceStatus { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public DeviceStatusType? PrinterStatus { get; set; }
        /// <summary>
        /// With EmitDefaultValue false, a false flag is not written at all, so a reader finds the
        /// member missing and gets false back on deserialization; only true ever appears in the
        /// output.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public bool IncludeFaxBwInTotals { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public bool IncludeFaxColorInTotals { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public bool IncludeScanColorInTotals { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public bool IncludeScanBwInTotals { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public bool IncludeA3PrintBwInTotals { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public bool IncludeA3PrintColorInTotals { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public bool IncludeA3CopyBwInTotals { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public bool IncludeA3CopyColorInTotals { get; set; }
    }
}
