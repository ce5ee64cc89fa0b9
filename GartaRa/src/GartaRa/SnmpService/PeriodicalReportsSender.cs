/*
 * Sends reports on a schedule through a Scheduler built with SendReportIfNeeded and a ten-second
 * span. Each run asks the reporting schedule for the next time, based on the last success and
 * failure dates, and sends once that time has come. Results move those dates, so the next run sees
 * the newest outcome. After Stop the cancellation source stays cancelled, so Start throws on that
 * instance.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using GartaRa.SnmpService.Manager;

namespace GartaRa.SnmpService
{
    public class PeriodicalReportsSender : IPeriodicalReportsSender
    {
        private readonly IReportingSchedule _sendingSchedule;
        private readonly IReportsSender _reportsSender;

        private readonly DeviceReportDataFilter _sensitiveDataFilter;
        private readonly Scheduler _scheduler;

        private DateTime? _reportSuccessfullySentAt;
        private DateTime? _failedSendingReportAt;
        private readonly CancellationTokenSource _cancellationTokenSource;
        private bool _disposed;
        private DateTime? _nextReportAt;

        public PeriodicalReportsSender(IReportingSchedule schedule, IReportsSender reportsSender, DeviceReportDataFilter sensitiveDataFilter)
        {
            _sendingSchedule = schedule;
            _reportsSender = reportsSender;
            _sensitiveDataFilter = sensitiveDataFilter;

            _scheduler = new Scheduler(SendReportIfNeeded, TimeSpan.FromSeconds(10));
            _cancellationTokenSource = new CancellationTokenSource();
        }

        public void Start()
        {
            if (_cancellationTokenSource.IsCancellationRequested)
            {
                throw new InvalidOperationException("Cannot start periodical reports sender after it has been stopped. Use new instance of it.");
            }

            _scheduler.Start();
        }

        private void SendReport(DateTime reportDate)
        {
            // Blocks until the send ends; after Stop, Wait throws OperationCanceledException while
            // the send itself keeps running.
            SendReportAsync(reportDate).Wait(_cancellationTokenSource.Token);
        }

        private async Task SendReportAsync(DateTime reportDate)
        {
            try
            {
                var sendingResult = await TaskExtentions.PreserveStackTrace(_reportsSender.TrySendReport(reportDate, _sensitiveDataFilter));
                // Null means the sender was busy or skipped, and neither date moves.
                if (sendingResult != null)
                {
                    if (sendingResult.IsSuccess)
                    {
                        _reportSuccessfullySentAt = sendingResult.Date;
                    }
                    else
                    {
                        _failedSendingReportAt = sendingResult.Date;
                    }
                }
            }
            catch (Exception)
            {
                // An exception counts as a failure at the current time, so the two-hour retry cap
                // starts from now.
                _failedSendingReportAt = DateTime.Now;
            }
        }

        private void SendReportIfNeeded()
        {
            // For example, a failure at 10:00 newer than any success gives a time no later than
            // 12:00; NextReportAt exposes this value.
            _nextReportAt = _sendingSchedule.GetNext(_reportSuccessfullySentAt, _failedSendingReportAt);

            // DateTime.MaxValue, meaning no schedule, never passes this check.
            if (_nextReportAt.Value <= DateTime.Now)
            {
                SendReport(_nextReportAt.Value);
            }
        }

        public DateTime? NextReportAt => _nextReportAt;

        public void Stop()
        {
            _scheduler.Stop();
            // Cancelled after the scheduler stops; Start throws from this point on.
            _cancellationTokenSource.Cancel();
        }

        public void Dispose()
        {
            if (!_disposed)
            {
                _scheduler.Dispose();
                _cancellationTokenSource.Dispose();
                _disposed = true;
            }
        }
    }
}
