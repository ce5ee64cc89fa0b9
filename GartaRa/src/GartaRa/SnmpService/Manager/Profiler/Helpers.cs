/*
 * Two disposable scopes report a measurement to a callback when they are disposed.
 * ElapsedTimeProfiler measures the time from construction to Dispose, and CounterProfiler reports
 * how many times Increment was called. In a using block the callback runs once, at the end of the
 * block. Each Dispose call runs the callback again, so disposing twice reports twice.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace GartaRa.SnmpService.Manager.Profiler
{
    public class ElapsedTimeProfiler : IDisposable
    {
        private readonly Action<TimeSpan> _action;
        private readonly Stopwatch _stopWatch;

        public ElapsedTimeProfiler(Action<TimeSpan> action)
        {
            _action = action;
            _stopWatch = new Stopwatch();
            _stopWatch.Start();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Dispose()
        {
            _stopWatch.Stop();
            _action(_stopWatch.Elapsed);
        }
    }

    public class CounterProfiler : IDisposable
    {
        private readonly Action<int> _action;
        private int _count;

        public CounterProfiler(Action<int> action)
        {
            _action = action;
            _count = 0;
        }

        public void Increment()
        {
            _count++;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Dispose()
        {
            _action(_count);
        }
    }
}
