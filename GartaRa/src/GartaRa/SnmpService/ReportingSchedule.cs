/*
 * Works out when the next report is due. With no history the answer is now. When the latest
 * outcome is a failure, the next scheduled time after it is used, capped at two hours after the
 * failure; otherwise the answer is the next scheduled time after the last success.
 * NeverReportingSchedule answers DateTime.MaxValue, so a periodic sender using it never sends.
 */
using System;
using GartaRa.SnmpService.Manager;
using Server.Data;

namespace GartaRa.SnmpService
{
    public class ReportingSchedule : IReportingSchedule
    {
        private readonly ReportingSettings _reportingSettings;
        private readonly IPeriodicScheduleTimeCalculator _scheduleTimeCalculator;

        public ReportingSchedule(ReportingSettings reportingSettings, IPeriodicScheduleTimeCalculator scheduleTimeCalculator)
        {
            _reportingSettings = reportingSettings;
            _scheduleTimeCalculator = scheduleTimeCalculator;
        }

        public DateTime GetNext(DateTime? lastSuccessfulReportAt, DateTime? lastFailedReportAt)
        {
            if (!lastSuccessfulReportAt.HasValue && !lastFailedReportAt.HasValue)
            {
                return DateTime.Now;
            }

            // The comparison is strict, so a failure and a success at the same instant count as a
            // success.
            if (lastFailedReportAt.HasValue
                && (!lastSuccessfulReportAt.HasValue
                    || lastFailedReportAt.Value > lastSuccessfulReportAt.Value))
            {
                return GetRepeatTimeForFailedReport(lastFailedReportAt.Value);
            }

            // With no next time from the calculator the result is MaxValue, meaning never.
            return _scheduleTimeCalculator.GetNextTime(_reportingSettings, lastSuccessfulReportAt) ?? DateTime.MaxValue;
        }

        private DateTime GetRepeatTimeForFailedReport(DateTime lastFailedReportAt)
        {
            DateTime nextReportAt;

            DateTime? nextPossibleReportAt = _scheduleTimeCalculator.GetNextTime(_reportingSettings, lastFailedReportAt);
            nextReportAt = nextPossibleReportAt ?? DateTime.MaxValue;
            // Example: a failure at 10:00 with the next scheduled run at 18:00 gives 12:00, while
            // a next run at 11:00 stays 11:00.
            if (nextReportAt > lastFailedReportAt.AddHours(2))
            {
                nextReportAt = lastFailedReportAt.AddHours(2);
            }

            return nextReportAt;
        }
    }

    public class NeverReportingSchedule : IReportingSchedule
    {
        public DateTime GetNext(DateTime? lastSuccessfulReportAt, DateTime? lastFailedReportAt)
        {
            return DateTime.MaxValue;
        }
    }
}
