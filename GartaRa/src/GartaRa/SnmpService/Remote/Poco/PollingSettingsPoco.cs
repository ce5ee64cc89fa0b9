/*
 * JSON shape of polling settings: weekday switches, an active window and a period in minutes, with
 * derived helpers.
 */
using System;

namespace GartaRa.SnmpService.Remote.Poco
{
    public class PollingSettingsPoco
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
        /// Minutes normalise into hours, so PeriodMin 90 gives 1:30:00; ThreadCount below is fixed
        /// at 10.
        /// </summary>
        public TimeSpan Frequency => new(0, PeriodMin, 0);
        public uint ThreadCount => 10;

        /// <summary>
        /// Monday-first order: index 0 is Monday and 6 is Sunday.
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
    }
}
