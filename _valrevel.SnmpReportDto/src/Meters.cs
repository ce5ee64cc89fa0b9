/*
 * Groups a device's usage counters and consumable readings into one data-contract object for
 * serialization. Page and area counters are nullable long, while toner, transfer unit, fuser,
 * photoconductor, developer and waste toner readings are nullable int. Every member is
 * independent: no total is derived from its parts and no value is checked, so the object carries
 * exactly what the caller assigned, and a null leaves that reading out of the output.
 */
using System.Runtime.Serialization;

namespace _valrevel.SnmpReportDto
{
    /// <summary>
    /// No DataMember sets Name or Order, so each element name equals the property name and
    /// data-contract serializers write the members in alphabetical order, not declaration order;
    /// renaming a property changes the serialized contract, while reordering lines does not.
    /// </summary>
    [DataContract]
    public class Meters
    {
        /// <summary>
        /// EmitDefaultValue false on a nullable member drops only null; a reading of 0 is still
        /// written, so 0 and an unset reading stay distinguishable for every member of this class.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public long? TotalBw { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? TotalColor { get; set; }

        /// <summary>
        /// PrintTotal is not computed from PrintBW and PrintColor: with PrintBW 1200 and PrintColor
        /// 300 set and PrintTotal left null, PrintTotal stays null and is omitted rather than
        /// becoming 1500.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public long? PrintTotal { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? PrintBW { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? PrintColor { get; set; }

        /// <summary>
        /// The copy, scan and fax groups below follow the same Total, BW and Color pattern, and
        /// each of their members is likewise set and serialized on its own.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public long? CopyTotal { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? CopyBW { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? CopyColor { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public long? ScanTotal { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? ScanBW { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? ScanColor { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public long? FaxTotal { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? FaxBW { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? FaxColor { get; set; }

        /// <summary>
        /// The toner members switch to int?, whose range tops out at 2,147,483,647; a long reading
        /// must be converted by the caller before it can be stored here, unlike the long? page
        /// counters above.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int? TonerLevelBlack { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int? TonerLevelCyan { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int? TonerLevelMagenta { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int? TonerLevelYellow { get; set; }

        /// <summary>
        /// Nothing ties a level to its max capacity: TonerLevelBlack may be set while
        /// TonerMaxCapacityBlack stays null, and the level is not bounded by the capacity.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int? TonerMaxCapacityBlack { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int? TonerMaxCapacityCyan { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int? TonerMaxCapacityMagenta { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int? TonerMaxCapacityYellow { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public int? TonerRemainingPagesBlack { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int? TonerRemainingPagesCyan { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int? TonerRemainingPagesMagenta { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int? TonerRemainingPagesYellow { get; set; }

        /// <summary>
        /// The transfer unit, fuser, photoconductor, developer and waste toner groups each repeat a
        /// MaxCapacity, Remaining and Level triple of int? members, with no relation enforced among
        /// the three.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int? TransferUnitMaxCapacity { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int? TransferUnitRemaining { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int? TransferUnitLevel { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public int? FuserMaxCapacity { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int? FuserRemaining { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int? FuserLevel { get; set; }

        /// <summary>
        /// The photoconductor triples are declared cyan, magenta, yellow, black, unlike the
        /// black-first toner order above; in the serialized output the alphabetical member order
        /// applies either way.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int? OrganicPhotoConductorCyanMaxCapacity { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int? OrganicPhotoConductorCyanRemaining { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int? OrganicPhotoConductorCyanLevel { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public int? OrganicPhotoConductorMagentaMaxCapacity { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int? OrganicPhotoConductorMagentaRemaining { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int? OrganicPhotoConductorMagentaLevel { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public int? OrganicPhotoConductorYellowMaxCapacity { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int? OrganicPhotoConductorYellowRemaining { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int? OrganicPhotoConductorYellowLevel { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public int? OrganicPhotoConductorBlackMaxCapacity { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int? OrganicPhotoConductorBlackRemaining { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int? OrganicPhotoConductorBlackLevel { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public int? DeveloperMaxCapacity { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int? DeveloperRemaining { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int? DeveloperLevel { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public int? WasteTonerMaxCapacity { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int? WasteTonerRemaining { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int? WasteTonerLevel { get; set; }

        /// <summary>
        /// From LifecountA4 to the end every member is long? again, so these counters can hold
        /// values beyond the int range, and none of them, LifecountA4 and LifecountA3 included, is
        /// summed into another.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public long? LifecountA4 { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public long? LifecountA3 { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public long? DuplexTotal { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? DuplexBW { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? DuplexColor { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public long? A3PrintTotal { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? A3PrintBW { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? A3PrintColor { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public long? A5Total { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? A5BW { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? A5Color { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public long? A3CopyTotal { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? A3CopyBW { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? A3CopyColor { get; set; }

        /// <summary>
        /// PageCount stands alone and is not derived from any of the print, copy, scan, fax or
        /// lifecount members.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public long? PageCount { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public long? PrintBWImpressions { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? PrintImpressionsTotal { get; set; }
        /// <summary>
        /// The three PrintColorLevel members are separate counters with no relation enforced
        /// between them or to PrintImpressionsTotal.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public long? PrintColorLevel1 { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? PrintColorLevel2 { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? PrintColorLevel3 { get; set; }

        /// <summary>
        /// The MonoOr2Color members from here onward form a third variant beside Bw and Color in
        /// their groups, and like the rest they are never folded into any total.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public long? A3FaxBw { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? A3FaxColor { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? A3FaxMonoOr2Color { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public long? A3ScanBw { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? A3ScanColor { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? A3ScanMonoOr2Color { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public long? A3CopyMonoOr2Color { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public long? A3PrintMonoOr2Color { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public long? ScanFaxBw { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? ScanFaxColor { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? ScanFaxMonoOr2Color { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public long? PrintMonoOr2Color { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? CopyMonoOr2Color { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? FaxMonoOr2Color { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? ScanMonoOr2Color { get; set; }

        /// <summary>
        /// Each Custom group holds four independent counters; Custom12Color and Custom22Color are
        /// separate members from Custom1Color and Custom2Color, so setting one leaves the other
        /// unchanged and, if null, omitted.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public long? Custom1Bw { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? Custom12Color { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? Custom1Color { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? Custom1Total { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public long? Custom2Bw { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? Custom22Color { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? Custom2Color { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? Custom2Total { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public long? A3DuplexBw { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? A3DuplexColor { get; set; }

        /// <summary>
        /// FaxSent is a single counter kept apart from the FaxTotal group.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public long? FaxSent { get; set; }

        /// <summary>
        /// PrintedAreaM2 and PrintedAreaIn2 are stored as whole numbers in long?, so no fractional
        /// area can be held, and neither value is converted from the other.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public long? PrintedAreaM2 { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public long? PrintedAreaIn2 { get; set; }

        /// <summary>
        /// The simplex and duplex counters for A3 and A4 are separate members; no A4 total is
        /// computed from A4SimplexBw plus A4DuplexBw.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public long? A3SimplexBw { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? A3SimplexColor { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public long? A4SimplexBw { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? A4SimplexColor { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public long? A4DuplexBw { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? A4DuplexColor { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public long? EngineLifecount { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? EngineBw { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? EngineColor { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public long? TotalLabelCount { get; set; }

        /// <summary>
        /// MileageM and MileageCm are two separate members; setting one does not fill the other, so
        /// a caller that has only centimetres leaves MileageM null and omitted.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public long? MileageM { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? MileageCm { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? LabelMileageM { get; set; }

        /// <summary>
        /// The closing size-split totals follow the rule of the whole class: A4TotalBw and
        /// A3TotalBw are not summed into TotalBw, which stays whatever the caller set.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public long? A4TotalBw { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? A4TotalColor { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? A3TotalBw { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long? A3TotalColor { get; set; }
    }
}
