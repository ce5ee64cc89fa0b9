/*
 * Defines the data contracts for a printer-monitoring report and the code tables its fields use. A
 * Report carries agent and host details and two lists: Printer entries, each with its supplies,
 * meters, alerts and inputs, and MibReportDto entries, each with raw variables as VariableDto.
 * Most members use EmitDefaultValue = false, so a default value such as null, Guid.Empty or
 * DateTime.MinValue is left out of the serialized output. Members marked only [DataMember] are
 * always written, even when null. The enums give fixed numeric codes, and each member has a
 * Description attribute with display text.
 */
namespace _valrevel.SnmpReportDto
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.Serialization;

    #region Printer

    /// <summary>
    /// Each scalar here is omitted from output when it holds its default value. A nullable such as
    /// Color is left out only when null, so Color = false is still written.
    /// </summary>
    [DataContract]
    public class Printer
    {
        /// <summary>
        /// When this is Guid.Empty, the serializer leaves it out, so receivers cannot tell "no id"
        /// from an empty id.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public Guid DeviceReportId { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Name { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Manufacturer { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Model { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string ModelKey { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public bool? Color { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string IPAddress { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string MacAddress { get; set; }

        /// <summary>
        /// This holds all the addresses the device reports, alongside the single MacAddress above;
        /// the code does not check that the two agree.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string[] MacAddresses { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string SysOid { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string SerialNumber { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Firmware { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string SystemDescription { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Location { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string SiteLocation { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public DateTime? DiscoveryTime { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public long? PowerOnCount { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public long? SysUpTime { get; set; }

        /// <summary>
        /// This is a non-nullable DateTime, so an unset value is DateTime.MinValue and is omitted
        /// from output instead of being sent as a zero date.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public DateTime ReportTime { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public DateTime MeterTime { get; set; }

        /// <summary>
        /// Kept nullable beside MeterTime, so a printer with no UTC reading simply omits this
        /// member.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public DateTime? MeterTimeUtc { get; set; }

        /// <summary>
        /// Unlike the scalars above, this and the collections below are written even when null, so
        /// the output shows them as explicit nulls.
        /// </summary>
        [DataMember]
        public DevicePages DevicePages { get; set; }

        [DataMember]
        public ICollection<Alert> Alerts { get; set; }

        [DataMember]
        public ICollection<Supply> Supplies { get; set; }

        [DataMember]
        public Meters Meters { get; set; }

        /// <summary>
        /// The only complex member that is left out when null.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public Oids Oids { get; set; }

        [DataMember]
        public ICollection<Input> Inputs { get; set; }

        /// <summary>
        /// Gives a short log-friendly identity line. A null string property shows as an empty
        /// segment, for example "SerialNumber: ," when no serial was read.
        /// </summary>
        public override string ToString()
        {
            return $"DeviceReportId: {this.DeviceReportId}, SerialNumber: {this.SerialNumber}, MacAddress: {this.MacAddress}, " +
                $"IPAddress: {this.IPAddress}, MeterTime: {this.MeterTime}, ReportTime: {this.ReportTime}";
        }
    }

    #endregion

    #region Report

    /// <summary>
    /// The top-level payload: one agent's report with its printers and any raw MIB captures.
    /// </summary>
    [DataContract]
    public class Report
    {
        [DataMember(EmitDefaultValue = false)]
        public Guid Id { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public Guid LocationId { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string AgentMacAddress { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string AgentIpAddress { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string AgentVersion { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string ReportType { get; set; }

        /// <summary>
        /// Always serialized, so an unset value goes out as DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime ReportEndTime { get; set; }

        [DataMember]
        public string CLRVersion { get; set; }

        [DataMember]
        public string OperatingSystem { get; set; }

        [DataMember]
        public string[] InstalledNetFrameworks { get; set; }

        /// <summary>
        /// Written even when null, unlike UseSSL below, which is dropped when null.
        /// </summary>
        [DataMember]
        public bool? AutoUpdateEnabled { get; set; }

        [DataMember]
        public bool? IsStandalone { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public bool? UseSSL { get; set; }

        /// <summary>
        /// Marked Obsolete, so code that uses it gets a compiler warning, but it is still
        /// serialized whenever it is non-null.
        /// </summary>
        [Obsolete]
        [DataMember(EmitDefaultValue = false)]
        public ContactInformation ContactInformation { get; set; }

        [DataMember]
        public List<Printer> Printers { get; set; }

        [DataMember]
        public List<MibReportDto> Mibs { get; set; }

        /// <summary>
        /// TotalDevices falls back to 0 when Printers is null, so this method never throws for a
        /// missing list.
        /// </summary>
        public override string ToString()
        {
            return $"Id: {this.Id}, LocationId: {this.LocationId}, AgentMacAddress: {this.AgentMacAddress}, AgentVersion: {this.AgentVersion}, TotalDevices: {this.Printers?.Count ?? 0}";
        }
    }

    #endregion

    /// <summary>
    /// Describes one consumable of a printer. Every member is nullable and omitted when null, so a
    /// device that reports only some values yields a partly filled entry.
    /// </summary>
    [DataContract]
    public class Supply
    {
        [DataMember(EmitDefaultValue = false)]
        public int? Index { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public int? MarkerIndex { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public int? ColorantIndex { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string ColorantValue { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public int? Class { get; set; }

        /// <summary>
        /// Holds a ConsumableType code; the nullable wrapper separates "not reported" from any
        /// defined code.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public ConsumableType? Type { get; set; }

        /// <summary>
        /// Uses the UnitsType codes, which start at 3; a cast from a code that has no member still
        /// stores the number, but Enum.IsDefined returns false for it.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public UnitsType? Units { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public int? Level { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public int? MaxCapacity { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Description { get; set; }
    }

    /// <summary>
    /// Holds one raw variable from a MIB capture. Every member is always written, so absent values
    /// appear as null and Type appears as 0.
    /// </summary>
    [DataContract]
    public class VariableDto
    {
        [DataMember]
        public string Oid { get; set; }

        [DataMember]
        public int Type { get; set; }

        [DataMember]
        public string Value { get; set; }

        /// <summary>
        /// Carried beside Value as a separate string; the code here does not fill in or check
        /// either one.
        /// </summary>
        [DataMember]
        public string Base64Value { get; set; }
    }

    /// <summary>
    /// Describes one polling run against a device. No member uses EmitDefaultValue = false, so the
    /// output always has every field, including Guid.Empty ids and false for IsSuccess.
    /// </summary>
    [DataContract]
    public class MibReportDto
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public long PollId { get; set; }

        [DataMember]
        public string SerialNumber { get; set; }

        [DataMember]
        public string MacAddress { get; set; }

        [DataMember]
        public string[] MacAddresses { get; set; }

        [DataMember]
        public Guid AccountId { get; set; }

        [DataMember]
        public Guid DataCollectorId { get; set; }

        [DataMember]
        public DateTime StartedAt { get; set; }

        [DataMember]
        public DateTime FinishedAt { get; set; }

        [DataMember]
        public bool IsSuccess { get; set; }

        /// <summary>
        /// Errors is a single string, not a list, so any number of errors must fit in this one text
        /// value.
        /// </summary>
        [DataMember]
        public string Errors { get; set; }

        /// <summary>
        /// An int; nothing here ties it to the count of entries in Mib.
        /// </summary>
        [DataMember]
        public int Size { get; set; }

        [DataMember]
        public string IpAddress { get; set; }

        [DataMember]
        public string SysObjectId { get; set; }

        [DataMember]
        public string PrinterKey { get; set; }

        [DataMember]
        public string ModelName { get; set; }

        [DataMember]
        public string Community { get; set; }

        /// <summary>
        /// The raw variables from the run, in list order; null is serialized as an explicit null.
        /// </summary>
        [DataMember]
        public List<VariableDto> Mib { get; set; }
    }

    #region Enums

    /// <summary>
    /// http://www.ietf.org/rfc/rfc3805.txt
    /// </summary>
    public enum ConsumableType
    {
        /// <summary>
        /// The codes run from 1 to 34 in one unbroken block, so any integer in that range casts to
        /// a named member.
        /// </summary>
        [Description("Other")]
        Other = 1,

        [Description("Unknown")]
        Unknown = 2,

        [Description("Toner")]
        Toner = 3,

        [Description("Waste Toner")]
        WasteToner = 4,

        [Description("Ink")]
        Ink = 5,

        [Description("Ink Cartridge")]
        InkCartridge = 6,

        [Description("Ink Ribbon")]
        InkRibbon = 7,

        [Description("Waste Ink")]
        WasteInk = 8,

        [Description("Organic Photo Conductor")]
        OrganicPhotoConductor = 9,

        [Description("Developer")]
        Developer = 10,

        [Description("Fuser Oil")]
        FuserOil = 11,

        [Description("Solid Wax")]
        SolidWax = 12,

        [Description("Ribbon Wax")]
        RibbonWax = 13,

        [Description("Waste Wax")]
        WasteWax = 14,

        [Description("Fuser")]
        Fuser = 15,

        [Description("Corona Wire")]
        CoronaWire = 16,

        [Description("Fuser Oil Wick")]
        FuserOilWick = 17,

        [Description("Cleaner Unit")]
        CleanerUnit = 18,

        [Description("Fuser Cleaning Pad")]
        FuserCleaningPad = 19,

        [Description("Transfer Unit")]
        TransferUnit = 20,

        [Description("Toner Cartridge")]
        TonerCartridge = 21,

        [Description("Fuser Oiler")]
        FuserOiler = 22,

        [Description("Water")]
        Water = 23,

        [Description("Waste Water")]
        WasteWater = 24,

        [Description("Glue Water Additive")]
        GlueWaterAdditive = 25,

        [Description("Waste Paper")]
        WastePaper = 26,

        [Description("Binding Supply")]
        BindingSupply = 27,

        [Description("Banding Supply")]
        BandingSupply = 28,

        [Description("Stitching Wire")]
        StitchingWire = 29,

        [Description("Shrink Wrap")]
        ShrinkWrap = 30,

        [Description("PaperWrap")]
        PaperWrap = 31,

        [Description("Staples")]
        Staples = 32,

        [Description("Inserts")]
        Inserts = 33,

        [Description("Covers")]
        Covers = 34
    }

    /// <summary>
    /// http://www.ietf.org/rfc/rfc3805.txt
    /// </summary>
    public enum DeviceStatusType : long
    {
        /// <summary>
        /// Only the first member has an explicit value; the others count up from it, so Unknown =
        /// 2, Idle = 3, Printing = 4 and Warmup = 5. The enum is based on long, so wide integer
        /// codes can be cast to it directly.
        /// </summary>
        [Description("other")]
        Other = 1,

        [Description("unknown")]
        Unknown,

        [Description("idle")]
        Idle,

        [Description("printing")]
        Printing,

        [Description("warmup")]
        Warmup
    }

    /// <summary>
    /// http://www.ietf.org/rfc/rfc3805.txt
    /// </summary>
    public enum InputType
    {
        /// <summary>
        /// The trailing comma after the last member is allowed in C# and has no effect.
        /// </summary>
        [Description("Other")]
        Other = 1,

        [Description("Unknown")]
        Unknown = 2,

        [Description("SheetFeedAutoRemovableTray")]
        SheetFeedAutoRemovableTray = 3,

        [Description("SheetFeedAutoNonRemovableTray")]
        SheetFeedAutoNonRemovableTray = 4,

        [Description("SheetFeedManual")]
        SheetFeedManual = 5,

        [Description("ContinuousRoll")]
        ContinuousRoll = 6,

        [Description("ContinuousFanFold")]
        ContinuousFanFold = 7,
    }

    /// <summary>
    /// The numbering starts at 3 and skips 10, so casting 1, 2 or 10 gives a value with no member
    /// and no Description.
    /// </summary>
    public enum UnitsType
    {
        /// <summary>
        /// The Description holds the unit text to display, here fractions of an inch; the member
        /// names encode the same scale, such as In00001 for 0.0001 in.
        /// </summary>
        [Description("0.0001 in")]
        In00001 = 3,

        [Description("micrometers")]
        Micrometers = 4,

        [Description("characters")]
        Characters = 5,

        [Description("lines")]
        Lines = 6,

        [Description("impressions")]
        Impressions = 7,

        [Description("sheets")]
        Sheets = 8,

        [Description("dot rows")]
        DotRows = 9,

        [Description("hours")]
        Hours = 11,

        /// <summary>
        /// Mass and volume units keep their scale in the Description text, so a reader must apply
        /// that factor to get whole ounces, grams or millilitres.
        /// </summary>
        [Description("0.001 oz")]
        Oz0001 = 12,

        [Description("0.1 g")]
        G01 = 13,

        [Description("0.01 fl oz")]
        FlOz001 = 14,

        [Description("0.1 ml")]
        Ml01 = 15,

        [Description("feet")]
        Feet = 16,

        [Description("meters")]
        Meters = 17,

        [Description("items")]
        Items = 18,

        /// <summary>
        /// The last and highest code; no member is defined above 19.
        /// </summary>
        [Description("percent")]
        Percent = 19
    }

    #endregion
}
