namespace Server.Data
{
    using System;

    /// <summary>
    /// A schedule made of enabled weekdays, an active window and a run period.
    /// </summary>
    public interface IPeriodicScheduleConfig
    {
        /// <summary>
        /// A field representing the 7 weekdays and if they are enabled
        /// </summary>
        bool[] EnabledOnWeekdays { get; }

        /// <summary>
        /// Timestamp marking the date when the schedule is activated
        /// </summary>
        DateTime ActiveFrom { get; }

        /// <summary>
        /// Timestamp marking the date when the schedule is deactivated
        /// </summary>
        DateTime ActiveTo { get; }

        /// <summary>
        /// How often the schedule should run
        /// </summary>
        TimeSpan Frequency { get; }
    }

    /// <summary>
    /// Implicit values from 0 for Every10Min up to 9 for Weekly. Adding members anywhere but the
    /// end changes existing numbers.
    /// </summary>
    public enum ReportFrequency
    {
        Every10Min,
        Every15Min,
        Every30Min,
        Every1H,
        Every2H,
        Every3H,
        Every6H,
        Every12H,
        Daily,
        Weekly
    }
}
