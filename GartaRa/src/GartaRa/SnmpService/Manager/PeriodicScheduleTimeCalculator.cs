using System;
using System.Linq;
using Server.Data;

namespace GartaRa.SnmpService.Manager
{
    /// <summary>
    /// Works out when the next poll for a weekly schedule with daily active hours should run.
    /// Returns null when the schedule can never fire.
    /// </summary>
    public class PeriodicScheduleTimeCalculator : IPeriodicScheduleTimeCalculator
    {
        public DateTime? GetNextTime(IPeriodicScheduleConfig config, DateTime? dateFrom)
        {
            // With no enabled weekday the weekday loop below could never end, so this check must
            // stay before it.
            if (config.EnabledOnWeekdays.All(x => x == false))
            {
                return null;
            }
            // A zero frequency would make every step land on the same time.
            if (config.Frequency == TimeSpan.Zero)
            {
                return null;
            }

            var now = DateTime.Now;
            // With no previous run, step from one period before now, so the candidate starts at
            // now and is then fitted into the window.
            if (dateFrom == null)
            {
                return GetNextTime(config, now - config.Frequency);
            }

            var next = dateFrom.Value + config.Frequency;

            DateTime nextStart = next.Date + config.ActiveFrom.TimeOfDay;
            DateTime nextEnds = next.Date + config.ActiveTo.TimeOfDay;

            // Example: frequency 1h, window 08:00-18:00. From Tue 17:30 the step gives 18:30,
            // which is past the end on the same date, so the result is Wed 08:00. A step that is
            // not after now (a daily step from one period before now, in the evening) has missed
            // that date's window too, so it also moves to the next day.
            if (next < nextStart)
            {
                next = nextStart;
            }
            else if (next > nextEnds)
            {
                if (next.Date == dateFrom.Value.Date || next <= now)
                    next = nextStart.AddDays(1);
                else
                    next = nextStart;
            }

            // Index 0 is Monday and 6 is Sunday: Monday (1+6)%7=0, Sunday (0+6)%7=6. This needs
            // seven entries and ends within seven days because one weekday is enabled.
            while (config.EnabledOnWeekdays[(int)(next.DayOfWeek + 6) % 7] == false)
            {
                next = next.Date.AddDays(1) + config.ActiveFrom.TimeOfDay;
            }

            // A result more than a second in the past is recomputed from now. Up to a second late
            // is still returned, so a run due right now is not pushed back.
            if (next < now)
            {
                if ((next - now).Duration() > TimeSpan.FromSeconds(1))
                {
                    return GetNextTime(config, now - config.Frequency);
                }
            }

            return next;
        }
    }
}
