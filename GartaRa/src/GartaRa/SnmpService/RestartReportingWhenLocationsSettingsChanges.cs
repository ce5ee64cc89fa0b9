/*
 * Rebuilds periodic report sending whenever a location's settings change. Each call hands the
 * current PeriodicalReportsSender to a background task that stops and disposes it, then at once
 * creates and starts a replacement, so the two may briefly overlap. GetNextReportDate reads from
 * whichever sender is current and returns null until the first change arrives.
 */
using System;
using System.Threading.Tasks;
using GartaRa.SnmpService.Manager;
using Server.Data.Dto;

namespace GartaRa.SnmpService
{
    public class RestartReportingWhenLocationsSettingsChanges : IWhenLocationSettingsChanged
    {
        private readonly IReportsSender _reportsSender;
        private readonly bool _enableAutomaticReportsSending;
        private readonly IPeriodicScheduleTimeCalculator _scheduleTimeCalculator;
        private PeriodicalReportsSender _periodicalReportsSender;

        public RestartReportingWhenLocationsSettingsChanges(IReportsSender reportsSender, bool enableAutomaticReportsSending, IPeriodicScheduleTimeCalculator scheduleTimeCalculator)
        {
            _reportsSender = reportsSender;
            _enableAutomaticReportsSending = enableAutomaticReportsSending;
            _scheduleTimeCalculator = scheduleTimeCalculator;
        }

        public void LocationSettingsChanged(LocationDto location)
        {
            if (_periodicalReportsSender != null)
            {
                // Captured in a local so the background task stops and disposes this sender, not
                // the replacement assigned below.
                var previousSender = _periodicalReportsSender;

                Task.Factory.StartNew(() => { 
                    previousSender.Stop();
                    previousSender?.Dispose(); 
                });
            }

            IReportingSchedule schedule = !_enableAutomaticReportsSending ? new NeverReportingSchedule() : new ReportingSchedule(location.Reporting, _scheduleTimeCalculator);
            // Enum.Parse matches the filter name case-sensitively and throws ArgumentException for
            // an unknown name; by then the old sender has already been handed to the background
            // task.
            _periodicalReportsSender = new PeriodicalReportsSender(schedule, _reportsSender, (DeviceReportDataFilter)Enum.Parse(typeof(DeviceReportDataFilter), location.SensitiveDataFilter));

            _periodicalReportsSender?.Start();
        }

        public DateTime? GetNextReportDate()
        {
            return _periodicalReportsSender?.NextReportAt;
        }
    }
}
