namespace GartaRa.Data.CollectedData
{
    /// <summary>
    /// One row of PrinterSupply (prtMarkerSuppliesTable). Index is stored in supplyIndex.
    /// </summary>
    public class PrinterSupply
    {
        public long Id { get; set; }

        public int Index { get; set; }

        public int MarkerIndex { get; set; }

        public int ColorantIndex { get; set; }

        public string ColorantValue { get; set; }

        public int Class { get; set; }

        public int Type { get; set; }

        public string Description { get; set; }

        public int Units { get; set; }

        public int MaxCapacity { get; set; }

        public int Level { get; set; }
    }

    /// <summary>
    /// One row of PrinterAlerts (prtAlertTable). Every field may be missing from the device.
    /// </summary>
    public class PrinterAlert
    {
        public long Id { get; set; }

        public int? AlertIndex { get; set; }

        public int? SeverityLevel { get; set; }

        public int? TrainingLevel { get; set; }

        public int? AlertGroup { get; set; }

        public int? AlertGroupIndex { get; set; }

        public int? AlertLocation { get; set; }

        public int? AlertCode { get; set; }

        public string Description { get; set; }

        public long? AlertTime { get; set; }
    }

    /// <summary>
    /// One row of PrinterInputTray (prtInputTable). Index is not stored.
    /// </summary>
    public class PrinterInputTray
    {
        public long Id { get; set; }

        public int Index { get; set; }

        public int Unit { get; set; }

        public int Status { get; set; }

        public int CurrentCapacity { get; set; }

        public int MaxCapacity { get; set; }

        public string MediaName { get; set; }

        public string Description { get; set; }
    }

    /// <summary>
    /// One row of PrinterOutputTray (prtOutputTable).
    /// </summary>
    public class PrinterOutputTray
    {
        public long Id { get; set; }

        public int Unit { get; set; }

        public int Status { get; set; }

        public int RemainingCapacity { get; set; }

        public int MaxCapacity { get; set; }

        public string Description { get; set; }
    }

    /// <summary>
    /// One row of PrinterCover (prtCoverTable).
    /// </summary>
    public class PrinterCover
    {
        public long Id { get; set; }

        public int Status { get; set; }

        public string Description { get; set; }
    }

    /// <summary>
    /// One colorant of a marker (prtMarkerColorantTable); not stored.
    /// </summary>
    public class PrinterMarkerColorant
    {
        public int MarkerIndex { get; set; }

        public string Value { get; set; }
    }
}
