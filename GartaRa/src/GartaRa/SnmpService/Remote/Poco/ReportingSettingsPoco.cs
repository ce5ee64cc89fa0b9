/*
 * JSON shape of reporting settings, with helpers that turn the weekday switches and period into a
 * schedule array, a single day and a display label.
 */
using System;

namespace GartaRa.SnmpService.Remote.Poco
{
    public class ReportingSettingsPoco
    {
        public bool EnabledMon { get; set; }
        public bool EnabledTue { get; set; }
        public bool EnabledWed { get; set; }
        public bool EnabledThu { get; set; }
        public bool EnabledFri { get; set; }
        public bool EnabledSat { get; set; }
        public bool EnabledSun { get; set; }
        public DateTime ActiveFrom { get; set; }
        public DateTime ActiveTo { get; set; }
        public int PeriodMin { get; set; }

        /// <summary>
        /// Returns the first enabled day, checking Sunday, then Monday and on through Friday. For
        /// example, Tuesday and Thursday enabled gives Tuesday, and Saturday is returned when none
        /// of those six is enabled.
        /// </summary>
        public DayOfWeek LastActiveWeekDay()
        {
            if (EnabledSun) return DayOfWeek.Sunday;
            if (EnabledMon) return DayOfWeek.Monday;
            if (EnabledTue) return DayOfWeek.Tuesday;
            if (EnabledWed) return DayOfWeek.Wednesday;
            if (EnabledThu) return DayOfWeek.Thursday;
            if (EnabledFri) return DayOfWeek.Friday;
            return DayOfWeek.Saturday;
        }

        public TimeSpan Frequency => new(0, PeriodMin, 0);

        /// <summary>
        /// Monday-first, so index 6 is Sunday, unlike DayOfWeek.
        /// </summary>
        public bool[] EnabledOnWeekdays
        {
            get
            {
                return new[]
                {
                    EnabledMon,
                    EnabledTue,
                    EnabledWed,
                    EnabledThu,
                    EnabledFri,
                    EnabledSat,
                    EnabledSun
                };
            }
        }

        /// <summary>
        /// Picks the largest threshold not above PeriodMin: 90 gives Hourly, 1000 gives Every 12h,
        /// and anything under 30, zero or negative included, gives Every 15 min.
        /// </summary>
        public string IntervalName()
        {
            if (PeriodMin >= 1440)
            {
                return "Daily";
            }

            if (PeriodMin >= 720)
            {
                return "Every 12h";
            }

            if (PeriodMin >= 480)
            {
                return "Every 8h";
            }

            if (PeriodMin >= 240)
            {
                return "Every 4h";
            }

            if (PeriodMin >= 120)
            {
                return "Every 2h";
            }

            if (PeriodMin >= 60)
            {
                return "Hourly";
            }

            if (PeriodMin >= 30)
            {
                return "Every 30 min";
            }

            return "Every 15 min";
        }
    }
}
