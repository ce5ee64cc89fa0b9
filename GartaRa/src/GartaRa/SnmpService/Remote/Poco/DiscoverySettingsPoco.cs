/*
 * JSON shape of discovery settings: weekday switches, an active window, a period in minutes, and
 * the ranges and host names to scan.
 */
using System;
using System.Collections.Generic;

namespace GartaRa.SnmpService.Remote.Poco
{
    public class DiscoverySettingsPoco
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
        public List<IpRangePoco> ScannedIps { get; set; }
        public List<string> ScannedDnsNames { get; set; }
        
        /// <summary>
        /// Index 0 is Monday and 6 is Sunday, unlike DayOfWeek where Sunday is 0.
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
        /// TimeSpan normalises the minutes, e.g. PeriodMin 90 gives 1:30:00.
        /// </summary>
        public TimeSpan Frequency => new(0, PeriodMin, 0);
        /// <summary>
        /// Fixed at 10, not read from the response.
        /// </summary>
        public uint ThreadCount => 10;
    }
}
