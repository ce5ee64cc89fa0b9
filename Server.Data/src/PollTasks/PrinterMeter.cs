/*
 * Lists the printer readings a poll can report: meters, identity, status, alerts and supply
 * levels. It is an enum whose values count up from Model = 0, and no later member has an explicit
 * value. Since every value after Model is implicit, inserting, removing or reordering a member
 * shifts the number of each member after it. Appending at the end leaves all existing numbers
 * intact. The trailing numeric comments record some of those positions for quick lookup.
 */
namespace Server.Data.PollTasks
{
    public enum PrinterMeter
    {
        /// <summary>
        /// Only this member has an explicit value; each later member is the previous one plus one,
        /// so SerialNumber is 1 and Location is 2.
        /// </summary>
        Model = 0,
        SerialNumber,
        Location, // 2
        PrintTotal, // 3
        PrintBw, // 4
        PrintBwTotal,
        PrintColor, // 6
        PrintColorTotal,
        CopyTotal,
        CopyBw, // 9
        CopyColor, // 10
        BwTotal,
        ColorTotal,
        FaxTotal, // 13
        FaxBw,
        FaxColor,
        ScanTotal,
        ScanBw, // 17
        ScanColor, // 18
        TonerLevelBlack,
        TonerLevelCyan,
        TonerLevelMagenta,
        TonerLevelYellow, // 22
        Name,
        LifeCountA4, // 24
        DuplexTotal,
        DuplexBw,
        DuplexColor,
        A3PrintTotal, // 28
        A3PrintBw,
        A3PrintColor,
        A5,
        A5Bw,
        A5Color, // 33
        TonerMaxCapacityBlack, // 34
        TonerMaxCapacityCyan,
        TonerMaxCapacityMagenta,
        TonerMaxCapacityYellow, // 37
        TonerRemainingPagesBlack, // 38
        TonerRemainingPagesCyan,
        TonerRemainingPagesMagenta,
        TonerRemainingPagesYellow,
        A3CopyTotal, // 42
        A3CopyBw,
        A3CopyColor,
        A3FaxBw,
        A3FaxColor,
        A3FaxMonoOr2Color,
        A3ScanBw,
        A3ScanColor,
        A3ScanMonoOr2Color,
        A3CopyMonoOr2Color,
        A3PrintMonoOr2Color, // 52
        ScanFaxBw,
        ScanFaxColor,
        ScanFaxMonoOr2Color,
        PrintMonoOr2Color,
        CopyMonoOr2Color,
        FaxMonoOr2Color,
        ScanMonoOr2Color,
        Custom1Bw, // 60
        Custom12Color,
        Custom1Color,
        Custom1Total,
        Custom2Bw,
        Custom22Color,
        Custom2Color,
        Custom2Total,
        LifeCountA3, // 68
        MacAddress, // 69
        /// <summary>
        /// AlertSeverityLevel is 70, one past MacAddress at 69; IsColor at 82 and Firmware at 83
        /// follow by the same count.
        /// </summary>
        AlertSeverityLevel,
        AlertDescription,
        AlertGroup,
        PageCount,
        PowerOnCount,
        DeviceStatus,
        PrinterStatus,
        PrintBwImpressions,
        PrintColorLevel1,
        PrintColorLevel2,
        PrintColorLevel3,
        PrintImpressionsTotal,
        IsColor,
        Firmware,
        TransferUnitMaxCapacity,
        TransferUnitRemaining,
        TransferUnitLevel,
        FuserMaxCapacity,
        FuserRemaining,
        FuserLevel,
        OrganicPhotoConductorCyanMaxCapacity,
        OrganicPhotoConductorCyanRemaining,
        OrganicPhotoConductorCyanLevel,
        OrganicPhotoConductorMagentaMaxCapacity,
        OrganicPhotoConductorMagentaRemaining,
        OrganicPhotoConductorMagentaLevel,
        OrganicPhotoConductorYellowMaxCapacity,
        OrganicPhotoConductorYellowRemaining,
        OrganicPhotoConductorYellowLevel,
        OrganicPhotoConductorBlackMaxCapacity,
        OrganicPhotoConductorBlackRemaining,
        OrganicPhotoConductorBlackLevel,
        DeveloperMaxCapacity,
        DeveloperRemaining,
        DeveloperLevel,
        WasteTonerMaxCapacity,
        WasteTonerRemaining,
        WasteTonerLevel,
        /// <summary>
        /// The space before each comma here has no effect; RicohEngCounter, LexmarkStats and
        /// BrotherSupplies take 108, 109 and 110.
        /// </summary>
        RicohEngCounter ,
        LexmarkStats ,    
        BrotherSupplies,
        A3DuplexBw,
        A3DuplexColor,
        FaxSent,
        PrintedAreaM2,
        PrintedAreaIn2,
        A3SimplexBw,
        A3SimplexColor,
        A4SimplexBw,
        A4SimplexColor,
        A4DuplexBw,
        A4DuplexColor,
        /// <summary>
        /// Engine, label and mileage members run from EngineLifecount at 122 to LabelMileageM at
        /// 128.
        /// </summary>
        EngineLifecount,
        EngineBw,
        EngineColor,
        TotalLabelCount,
        MileageM,
        MileageCm,
        LabelMileageM,
        A4TotalBw,
        A4TotalColor,
        A3TotalBw,
        /// <summary>
        /// Value 132, the last of the original members; those appended below start at 133 and
        /// leave every existing value unchanged.
        /// </summary>
        A3TotalColor,
        /// <summary>
        /// Names the agent's poll queries accept that have no earlier counterpart. Appended here
        /// so no existing value changes. Each of these has a no-op setter.
        /// </summary>
        DeviceId, // 133
        Status,
        TotalReceiveSMB,
        /// <summary>
        /// ToString and Enum.Parse use member names exactly as written, so renaming this member
        /// changes text lookups while its value, 136, stays.
        /// </summary>
        RecieveSMBBlackAndWhite,
        ReceiveSMBColor,
        Life,
        MaintenanceCountA3,
        MaintenanceCountPrints,
        MaintenanceCountDeveloperUnit,
        MaintenanceCopiesCount,
        MaintenanceCopiesCountA3,
        MaintenanceFaxForwardCount,
        MaintenanceFaxTxCount,
        MaintenanceNetworkScanCount,
        /// <summary>
        /// Value 147, the highest; a member added after it would take 148 without shifting any
        /// existing value.
        /// </summary>
        MaintenanceUsbMemoryScanCount
    }

}
