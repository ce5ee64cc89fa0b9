using System;
using System.Runtime.Serialization;

namespace _valrevel.SnmpReportDto
{
    /// <summary>
    /// Marked obsolete, so any use raises a compiler warning. It stays a data contract so older
    /// serialized reports can still be read.
    /// </summary>
    [Obsolete]
    [DataContract]
    public class ContactInformation
    {
        /// <summary>
        /// The Company of the item where we send the report to.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string Company { get; set; }
        /// <summary>
        /// The Country code of where the device is located.
        /// </summary>
        /// <remarks>
        /// This item is injected if configured by an agent just before sending it to the SnmpReportDelegate
        /// </remarks>
        [DataMember(EmitDefaultValue = false)]
        public string CompanyCode { get; set; }
        /// <summary>
        /// The location of the device
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string Location { get; set; }
        /// <summary>
        /// The location's ID of where the device is located.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public Guid LocationCode { get; set; }
        /// <summary>
        /// The mac address of the device
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string MacAddress { get; set; }
        /// <summary>
        /// The contact person of the company for this item.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string Contact { get; set; }
        /// <summary>
        /// A telephone number to call for more information within the company where the device is located.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string Telephone { get; set; }
        /// <summary>
        /// An email address of someone within the company where the device is located.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string Email { get; set; }
        /// <summary>
        /// An extra description which places the device within a subsection of the location.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string Address { get; set; }
        /// <summary>
        /// The city where the device is located in.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string City { get; set; }
    }
}
