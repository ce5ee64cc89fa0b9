/*
 * Checks two scheduling edge cases: the next run time of a daily schedule whose window for today
 * has already passed, and stopping a threaded task list that never started.
 */
using System;
using GartaRa.SnmpService.Manager;
using GartaRa.SnmpService.Manager.Tasks;
using Server.Data;
using Xunit;

namespace GartaRa.Tests
{
    public class ScheduleTests
    {
        [Fact]
        public void ADailyScheduleWhoseWindowHasEndedTodayFirstRunsInTomorrowsWindow()
        {
            // The window is the first instant of each day, so today's has ended.
            var config = new PollingSettings { EnabledMon = true, EnabledTue = true, EnabledWed = true, EnabledThu = true, EnabledFri = true, EnabledSat = true, EnabledSun = true, ActiveFrom = DateTime.Today, ActiveTo = DateTime.Today, PeriodMin = 24 * 60 };

            // With no previous run (null), the calculator skips today's window, which is already
            // over, and returns the start of tomorrow's window.
            Assert.Equal(DateTime.Today.AddDays(1), new PeriodicScheduleTimeCalculator().GetNextTime(config, null));
        }

        [Fact]
        public void ATasklistTerminatedBeforeItRanEndsAtOnce()
        {
            var tasklist = new ThreadedTasklist();

            // Terminate is called before anything has run, and IsWorking must already be false
            // when it returns.
            tasklist.Terminate();

            Assert.False(tasklist.IsWorking);
        }
    }
}
