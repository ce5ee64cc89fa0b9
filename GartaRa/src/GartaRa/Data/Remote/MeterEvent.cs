namespace GartaRa.Data.Remote
{
    /// <summary>
    /// Stored as an integer in PollingLog.status, so the values must not change.
    /// </summary>
    public enum MeterStatus
    {
        Success = 0,
        Warning = 1,
        Error = 2
    }

    /// <summary>
    /// One row of PollingLog: what happened while reading one meter of one polled printer.
    /// </summary>
    public class MeterEvent
    {
        public long Id { get; set; }

        public MeterStatus Status { get; set; }

        public string Type { get; set; }

        public string Name { get; set; }

        public string Oid { get; set; }

        public string Details { get; set; }
    }
}
