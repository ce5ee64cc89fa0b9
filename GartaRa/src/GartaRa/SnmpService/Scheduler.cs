/*
 * Runs a job repeatedly on a System.Timers.Timer, which raises Elapsed on a pool thread every
 * interval until stopped, so runs may overlap if the job outlasts the interval.
 */
using System;
using System.Timers;

namespace GartaRa.SnmpService
{
    public class Scheduler : IDisposable
    {
        private readonly Timer _timer;
        private bool _disposed;

        public Scheduler(Action periodicalJob, TimeSpan interval)
        {
            _timer = new Timer(interval.TotalMilliseconds);
            _timer.Elapsed += (sender, args) => periodicalJob();
            _timer.AutoReset = true;
        }

        public void Start()
        {
            _timer.Start();
        }

        public void Stop()
        {
            _timer.Stop();
        }

        public void Dispose()
        {
            // The flag makes a second Dispose call return without doing anything.
            if (_disposed) return;

            _disposed = true;
            _timer.Dispose();
        }
    }
}
