using System;

namespace GartaRa.Data.Remote
{
    public class ReportingStatus
    {
        public bool IsBusy { get; set; }

        public DateTime? LastReportAt { get; set; }

        public DateTime? NextAt { get; set; }

        public bool PreviousReportSuccess { get; set; }

        public string PreviousReportStatus { get; set; }
    }

    public class PeriodicalTaskStatus
    {
        public bool IsRunning { get; set; }

        public DateTime? NextRunAt { get; set; }

        public DateTime? PreviousRunAt { get; set; }

        public string Status { get; set; }
    }

    public enum ConfigurationStatus
    {
        NoLocation,
        NoConfiguration,
        CachedConfiguration,
        UptodateConfiguration
    }

    public interface IConfigurationStatusTracker
    {
        ConfigurationStatus GetConfigurationStatus();
    }
}
