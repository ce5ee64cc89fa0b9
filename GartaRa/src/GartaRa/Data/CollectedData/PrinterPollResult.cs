/*
 * Holds what one poll learned about one printer: identity text, a marker technology code, flags
 * for which counters are included in totals, twelve toner readings, nullable page and status
 * counters, and lists of alert, supply, tray and cover rows. The first constructor fixes the poll,
 * printer, address and community, and gives each toner reading an empty reading and each list an
 * empty list. The second constructor runs the first, then overwrites those values with values from
 * an earlier result, so any field not set afterwards keeps the earlier figure. TechnologyText
 * turns the numeric technology code into a name through a fixed table.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;

namespace GartaRa.Data.CollectedData
{
    /// <summary>
    /// The result of polling one printer in one poll: one row of PolledPrinter and its child rows
    /// (alerts, supplies, trays and covers). Counters are null when the printer did not report them.
    /// </summary>
    public class PrinterPollResult
    {
        /// <summary>
        /// prtMarkerMarkTech names (RFC 3805, PrtMarkerMarkTechTC), indexed by value - 1.
        /// </summary>
        private static readonly string[] TechnologyNames =
        {
            "other", "unknown", "electrophotographicLED", "electrophotographicLaser",
            "electrophotographicOther", "impactMovingHeadDotMatrix9pin", "impactMovingHeadDotMatrix24pin", "impactMovingHeadDotMatrixOther",
            "impactMovingHeadFullyFormed", "impactBand", "impactOther", "inkjetAqueous",
            "inkjetSolid", "inkjetOther", "pen", "thermalTransfer",
            "thermalSensitive", "thermalDiffusion", "thermalOther", "electroerosion",
            "electrostatic", "photographicMicrofiche", "photographicImagesetter", "photographicOther",
            "ionDeposition", "eBeam", "typesetter",
        };

        /// <summary>
        /// PollId, PrinterId, IpAddress and Community are get-only, so this is the only place they
        /// are set. A fresh result has Id, every counter and IsColor null, Technology 0, MeterTime
        /// at DateTime.MinValue and every IncludedInTotals flag false.
        /// </summary>
        public PrinterPollResult(long pollId, long printerId, IPAddress ipAddress, string community)
        {
            PollId = pollId;
            PrinterId = printerId;
            IpAddress = ipAddress;
            Community = community;

            // Saving reads every toner reading and iterates every list, so none may be null.
            TonerLevelBlack = EmptyReading();
            TonerLevelCyan = EmptyReading();
            TonerLevelMagenta = EmptyReading();
            TonerLevelYellow = EmptyReading();
            TonerMaxCapacityBlack = EmptyReading();
            TonerMaxCapacityCyan = EmptyReading();
            TonerMaxCapacityMagenta = EmptyReading();
            TonerMaxCapacityYellow = EmptyReading();
            TonerRemainingPagesBlack = EmptyReading();
            TonerRemainingPagesCyan = EmptyReading();
            TonerRemainingPagesMagenta = EmptyReading();
            TonerRemainingPagesYellow = EmptyReading();

            // Each list is a separate new instance, so two fresh results never share a list.
            Alerts = new List<PrinterAlert>();
            Supplies = new List<PrinterSupply>();
            InputTrays = new List<PrinterInputTray>();
            OutputTrays = new List<PrinterOutputTray>();
            Covers = new List<PrinterCover>();
        }

        /// <summary>
        /// Carries the last stored reading into a new poll: every meter, identity field, toner
        /// reading and child list is copied. Id is not, so the copy is saved as a new row.
        /// </summary>
        public PrinterPollResult(long pollId, long printerId, IPAddress ip, string community, PrinterPollResult copyFrom)
            : this(pollId, printerId, ip, community)
        {
            // copyFrom must not be null, or this first read throws NullReferenceException. PollId,
            // PrinterId, IpAddress and Community come from the parameters, not from copyFrom, so
            // the copy belongs to the new poll even when the address or community has changed.
            SysObjectId = copyFrom.SysObjectId;
            PrinterKey = copyFrom.PrinterKey;
            SerialNumber = copyFrom.SerialNumber;
            Name = copyFrom.Name;
            Manufacturer = copyFrom.Manufacturer;
            Model = copyFrom.Model;
            Firmware = copyFrom.Firmware;
            Location = copyFrom.Location;
            MacAddress = copyFrom.MacAddress;
            // MacAddress and the MacAddresses array are assigned by reference, so the copy and
            // copyFrom share the same objects, and changing an element of the array shows in both.
            MacAddresses = copyFrom.MacAddresses;
            // MeterTime is taken over unchanged, so unless it is set again the copy carries the
            // time of the earlier reading.
            MeterTime = copyFrom.MeterTime;
            Technology = copyFrom.Technology;
            IsColor = copyFrom.IsColor;
            FaxBwIncludedInTotals = copyFrom.FaxBwIncludedInTotals;
            FaxColorIncludedInTotals = copyFrom.FaxColorIncludedInTotals;
            ScanColorIncludedInTotals = copyFrom.ScanColorIncludedInTotals;
            ScanBwIncludedInTotals = copyFrom.ScanBwIncludedInTotals;
            A3PrintBwIncludedInTotals = copyFrom.A3PrintBwIncludedInTotals;
            A3PrintColorIncludedInTotals = copyFrom.A3PrintColorIncludedInTotals;
            A3CopyColorIncludedInTotals = copyFrom.A3CopyColorIncludedInTotals;
            A3CopyBwIncludedInTotals = copyFrom.A3CopyBwIncludedInTotals;
            // MeterReading exposes only getters, so these shared instances get replaced rather
            // than edited: setting a toner property on the copy leaves copyFrom's reading as it
            // was. A null reading on copyFrom comes across as null and replaces the empty reading
            // the chained constructor set.
            TonerLevelBlack = copyFrom.TonerLevelBlack;
            TonerLevelCyan = copyFrom.TonerLevelCyan;
            TonerLevelMagenta = copyFrom.TonerLevelMagenta;
            TonerLevelYellow = copyFrom.TonerLevelYellow;
            TonerMaxCapacityBlack = copyFrom.TonerMaxCapacityBlack;
            TonerMaxCapacityCyan = copyFrom.TonerMaxCapacityCyan;
            TonerMaxCapacityMagenta = copyFrom.TonerMaxCapacityMagenta;
            TonerMaxCapacityYellow = copyFrom.TonerMaxCapacityYellow;
            TonerRemainingPagesBlack = copyFrom.TonerRemainingPagesBlack;
            TonerRemainingPagesCyan = copyFrom.TonerRemainingPagesCyan;
            TonerRemainingPagesMagenta = copyFrom.TonerRemainingPagesMagenta;
            TonerRemainingPagesYellow = copyFrom.TonerRemainingPagesYellow;

            // Null counters stay null and a reported 0 stays 0, so a counter the earlier poll did
            // not report is still unreported in the copy.
            PrintTotal = copyFrom.PrintTotal;
            BwTotal = copyFrom.BwTotal;
            ColorTotal = copyFrom.ColorTotal;
            PrintColor = copyFrom.PrintColor;
            PrintBwImpressions = copyFrom.PrintBwImpressions;
            PrintImpressionsTotal = copyFrom.PrintImpressionsTotal;
            PrintColorLevel1 = copyFrom.PrintColorLevel1;
            PrintColorLevel2 = copyFrom.PrintColorLevel2;
            PrintColorLevel3 = copyFrom.PrintColorLevel3;
            PrintBw = copyFrom.PrintBw;
            PrintBwTotal = copyFrom.PrintBwTotal;
            PrintColorTotal = copyFrom.PrintColorTotal;
            CopyTotal = copyFrom.CopyTotal;
            CopyColor = copyFrom.CopyColor;
            CopyBw = copyFrom.CopyBw;
            FaxTotal = copyFrom.FaxTotal;
            FaxColor = copyFrom.FaxColor;
            FaxBw = copyFrom.FaxBw;
            ScanTotal = copyFrom.ScanTotal;
            ScanColor = copyFrom.ScanColor;
            ScanBw = copyFrom.ScanBw;
            LifeCountA4 = copyFrom.LifeCountA4;
            LifeCountA3 = copyFrom.LifeCountA3;
            DuplexTotal = copyFrom.DuplexTotal;
            DuplexBw = copyFrom.DuplexBw;
            DuplexColor = copyFrom.DuplexColor;
            A3PrintTotal = copyFrom.A3PrintTotal;
            A3PrintBw = copyFrom.A3PrintBw;
            A3PrintColor = copyFrom.A3PrintColor;
            A3CopyTotal = copyFrom.A3CopyTotal;
            A3CopyBw = copyFrom.A3CopyBw;
            A3CopyColor = copyFrom.A3CopyColor;
            A5Total = copyFrom.A5Total;
            A5Bw = copyFrom.A5Bw;
            A5Color = copyFrom.A5Color;
            PageCount = copyFrom.PageCount;
            PowerOnCount = copyFrom.PowerOnCount;
            DeviceStatus = copyFrom.DeviceStatus;
            PrinterStatus = copyFrom.PrinterStatus;
            SysUptime = copyFrom.SysUptime;
            A3FaxBw = copyFrom.A3FaxBw;
            A3FaxColor = copyFrom.A3FaxColor;
            A3FaxMonoOr2Color = copyFrom.A3FaxMonoOr2Color;
            A3ScanBw = copyFrom.A3ScanBw;
            A3ScanColor = copyFrom.A3ScanColor;
            A3ScanMonoOr2Color = copyFrom.A3ScanMonoOr2Color;
            A3CopyMonoOr2Color = copyFrom.A3CopyMonoOr2Color;
            A3PrintMonoOr2Color = copyFrom.A3PrintMonoOr2Color;
            ScanFaxBw = copyFrom.ScanFaxBw;
            ScanFaxColor = copyFrom.ScanFaxColor;
            ScanFaxMonoOr2Color = copyFrom.ScanFaxMonoOr2Color;
            PrintMonoOr2Color = copyFrom.PrintMonoOr2Color;
            CopyMonoOr2Color = copyFrom.CopyMonoOr2Color;
            FaxMonoOr2Color = copyFrom.FaxMonoOr2Color;
            ScanMonoOr2Color = copyFrom.ScanMonoOr2Color;
            Custom1Bw = copyFrom.Custom1Bw;
            Custom12Color = copyFrom.Custom12Color;
            Custom1Color = copyFrom.Custom1Color;
            Custom1Total = copyFrom.Custom1Total;
            Custom2Bw = copyFrom.Custom2Bw;
            Custom22Color = copyFrom.Custom22Color;
            Custom2Color = copyFrom.Custom2Color;
            Custom2Total = copyFrom.Custom2Total;
            A3DuplexBw = copyFrom.A3DuplexBw;
            A3DuplexColor = copyFrom.A3DuplexColor;
            FaxSent = copyFrom.FaxSent;
            PrintedAreaM2 = copyFrom.PrintedAreaM2;
            PrintedAreaIn2 = copyFrom.PrintedAreaIn2;
            A3SimplexBw = copyFrom.A3SimplexBw;
            A3SimplexColor = copyFrom.A3SimplexColor;
            A4SimplexBw = copyFrom.A4SimplexBw;
            A4SimplexColor = copyFrom.A4SimplexColor;
            A4DuplexBw = copyFrom.A4DuplexBw;
            A4DuplexColor = copyFrom.A4DuplexColor;
            EngineLifecount = copyFrom.EngineLifecount;
            EngineBw = copyFrom.EngineBw;
            EngineColor = copyFrom.EngineColor;

            // Each list is a new List over copyFrom's items. Adding or removing rows on the copy
            // leaves copyFrom's lists alone, but the alert, supply, tray and cover objects are the
            // same instances in both, so editing a row's fields shows in both results. A null list
            // on copyFrom makes the List constructor throw ArgumentNullException.
            Alerts = new List<PrinterAlert>(copyFrom.Alerts);
            Supplies = new List<PrinterSupply>(copyFrom.Supplies);
            InputTrays = new List<PrinterInputTray>(copyFrom.InputTrays);
            OutputTrays = new List<PrinterOutputTray>(copyFrom.OutputTrays);
            Covers = new List<PrinterCover>(copyFrom.Covers);
        }

        /// <summary>
        /// Starts null from both constructors; only this setter gives it a value.
        /// </summary>
        public long? Id { get; set; }

        /// <summary>
        /// Together with PrinterId, IpAddress and Community, fixed at construction; there is no
        /// setter to move a result to another poll or printer.
        /// </summary>
        public long PollId { get; }

        public long PrinterId { get; }

        public IPAddress IpAddress { get; }

        public string Community { get; }

        public string SysObjectId { get; set; }

        public string PrinterKey { get; set; }

        public string SerialNumber { get; set; }

        public string Name { get; set; }

        public string Manufacturer { get; set; }

        public string Model { get; set; }

        public string Firmware { get; set; }

        /// <summary>
        /// Not stored.
        /// </summary>
        public string Location { get; set; }

        public PhysicalAddress MacAddress { get; set; }

        public string[] MacAddresses { get; set; }

        public DateTime MeterTime { get; set; }

        /// <summary>
        /// prtMarkerMarkTech of the printer, or -1 when it could not be read.
        /// </summary>
        public int Technology { get; set; }

        /// <summary>
        /// Technology is 1-based, hence the - 1. For example, 4 gives TechnologyNames[3],
        /// "electrophotographicLaser", and 27 gives "typesetter". Anything outside 1 to 27 falls
        /// back to "unknown" instead of indexing out of range. That covers -1 for an unread value,
        /// 0 for a fresh result, and 28. The value 2 also gives "unknown", because the table itself
        /// holds that name.
        /// </summary>
        public string TechnologyText => Technology >= 1 && Technology <= TechnologyNames.Length ? TechnologyNames[Technology - 1] : "unknown";

        /// <summary>
        /// Nullable, unlike the IncludedInTotals flags below, so a fresh result starts with null
        /// rather than false.
        /// </summary>
        public bool? IsColor { get; set; }

        /// <summary>
        /// These plain bools default to false in a fresh result, so "not included" and "never set"
        /// look the same. Of the two constructors, only the copy constructor fills them, from
        /// copyFrom.
        /// </summary>
        public bool FaxBwIncludedInTotals { get; set; }

        public bool FaxColorIncludedInTotals { get; set; }

        public bool ScanColorIncludedInTotals { get; set; }

        public bool ScanBwIncludedInTotals { get; set; }

        public bool A3PrintBwIncludedInTotals { get; set; }

        public bool A3PrintColorIncludedInTotals { get; set; }

        public bool A3CopyColorIncludedInTotals { get; set; }

        public bool A3CopyBwIncludedInTotals { get; set; }

        /// <summary>
        /// Holds an empty or copied MeterReading after either constructor, unless copyFrom held
        /// null; the setter can still put null here.
        /// </summary>
        public MeterReading<int> TonerLevelBlack { get; set; }

        public MeterReading<int> TonerLevelCyan { get; set; }

        public MeterReading<int> TonerLevelMagenta { get; set; }

        public MeterReading<int> TonerLevelYellow { get; set; }

        public MeterReading<int> TonerMaxCapacityBlack { get; set; }

        public MeterReading<int> TonerMaxCapacityCyan { get; set; }

        public MeterReading<int> TonerMaxCapacityMagenta { get; set; }

        public MeterReading<int> TonerMaxCapacityYellow { get; set; }

        public MeterReading<int> TonerRemainingPagesBlack { get; set; }

        public MeterReading<int> TonerRemainingPagesCyan { get; set; }

        public MeterReading<int> TonerRemainingPagesMagenta { get; set; }

        public MeterReading<int> TonerRemainingPagesYellow { get; set; }

        /// <summary>
        /// Settable, so a caller can swap in a whole new list; a fresh result starts with an empty
        /// one.
        /// </summary>
        public List<PrinterAlert> Alerts { get; set; }

        public List<PrinterSupply> Supplies { get; set; }

        public List<PrinterInputTray> InputTrays { get; set; }

        public List<PrinterOutputTray> OutputTrays { get; set; }

        public List<PrinterCover> Covers { get; set; }

        public long? PrintTotal { get; set; }

        public long? BwTotal { get; set; }

        public long? ColorTotal { get; set; }

        public long? PrintColor { get; set; }

        public long? PrintBwImpressions { get; set; }

        public long? PrintImpressionsTotal { get; set; }

        public long? PrintColorLevel1 { get; set; }

        public long? PrintColorLevel2 { get; set; }

        public long? PrintColorLevel3 { get; set; }

        public long? PrintBw { get; set; }

        /// <summary>
        /// Not stored.
        /// </summary>
        public long? PrintBwTotal { get; set; }

        /// <summary>
        /// Not stored.
        /// </summary>
        public long? PrintColorTotal { get; set; }

        public long? CopyTotal { get; set; }

        public long? CopyColor { get; set; }

        public long? CopyBw { get; set; }

        public long? FaxTotal { get; set; }

        public long? FaxColor { get; set; }

        public long? FaxBw { get; set; }

        public long? ScanTotal { get; set; }

        public long? ScanColor { get; set; }

        public long? ScanBw { get; set; }

        public long? LifeCountA4 { get; set; }

        public long? LifeCountA3 { get; set; }

        public long? DuplexTotal { get; set; }

        public long? DuplexBw { get; set; }

        public long? DuplexColor { get; set; }

        public long? A3PrintTotal { get; set; }

        public long? A3PrintBw { get; set; }

        public long? A3PrintColor { get; set; }

        public long? A3CopyTotal { get; set; }

        public long? A3CopyBw { get; set; }

        public long? A3CopyColor { get; set; }

        public long? A5Total { get; set; }

        public long? A5Bw { get; set; }

        public long? A5Color { get; set; }

        public long? PageCount { get; set; }

        public long? PowerOnCount { get; set; }

        public long? DeviceStatus { get; set; }

        public long? PrinterStatus { get; set; }

        /// <summary>
        /// Stored in the column SysUpTime.
        /// </summary>
        public long? SysUptime { get; set; }

        public long? A3FaxBw { get; set; }

        public long? A3FaxColor { get; set; }

        public long? A3FaxMonoOr2Color { get; set; }

        public long? A3ScanBw { get; set; }

        public long? A3ScanColor { get; set; }

        public long? A3ScanMonoOr2Color { get; set; }

        public long? A3CopyMonoOr2Color { get; set; }

        public long? A3PrintMonoOr2Color { get; set; }

        public long? ScanFaxBw { get; set; }

        public long? ScanFaxColor { get; set; }

        public long? ScanFaxMonoOr2Color { get; set; }

        public long? PrintMonoOr2Color { get; set; }

        public long? CopyMonoOr2Color { get; set; }

        public long? FaxMonoOr2Color { get; set; }

        public long? ScanMonoOr2Color { get; set; }

        public long? Custom1Bw { get; set; }

        public long? Custom12Color { get; set; }

        public long? Custom1Color { get; set; }

        public long? Custom1Total { get; set; }

        public long? Custom2Bw { get; set; }

        public long? Custom22Color { get; set; }

        public long? Custom2Color { get; set; }

        public long? Custom2Total { get; set; }

        public long? A3DuplexBw { get; set; }

        public long? A3DuplexColor { get; set; }

        public long? FaxSent { get; set; }

        public long? PrintedAreaM2 { get; set; }

        public long? PrintedAreaIn2 { get; set; }

        public long? A3SimplexBw { get; set; }

        public long? A3SimplexColor { get; set; }

        public long? A4SimplexBw { get; set; }

        public long? A4SimplexColor { get; set; }

        public long? A4DuplexBw { get; set; }

        public long? A4DuplexColor { get; set; }

        public long? EngineLifecount { get; set; }

        public long? EngineBw { get; set; }

        public long? EngineColor { get; set; }

        /// <summary>
        /// Builds the placeholder the first constructor uses: OID text "0.0", which MeterReading
        /// treats as no OID, and a null value. Each call makes a new instance, so the twelve toner
        /// properties do not share one object.
        /// </summary>
        private static MeterReading<int> EmptyReading()
        {
            return new MeterReading<int>("0.0", null);
        }
    }
}
