using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using log4net;

namespace GartaRa.SnmpService
{
    /// <summary>
    /// Runs an asynchronous callback on the thread pool: once right after Start, then again one
    /// Interval after each run has finished, so runs never overlap. A failing run is logged and the
    /// timer goes on.
    /// </summary>
    public class AsyncTimer
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly Func<Task> _callback;
        private readonly TimeSpan _stopTimeout;
        private readonly object _lock = new object();
        private CancellationTokenSource _cancellation;
        private Task _loop;

        public AsyncTimer(Func<Task> callback, TimeSpan interval, TimeSpan stopTimeout)
        {
            _callback = callback;
            Interval = interval;
            _stopTimeout = stopTimeout;
        }

        public TimeSpan Interval { get; }

        public bool IsRunning { get; private set; }

        public void Start()
        {
            lock (_lock)
            {
                if (IsRunning)
                {
                    return;
                }

                _cancellation = new CancellationTokenSource();
                // A loop left over from a Stop that timed out is awaited first, so its last run
                // cannot overlap the first run of this one.
                var previous = _loop;
                var token = _cancellation.Token;
                _loop = Task.Run(() => RunLoop(previous, token));
                IsRunning = true;
            }
        }

        /// <summary>
        /// Cancels the wait for the next run and waits for a running callback to finish. Throws
        /// TimeoutException if it does not finish within the stop timeout; the timer counts as
        /// stopped either way.
        /// </summary>
        public void Stop()
        {
            Task loop;
            lock (_lock)
            {
                if (!IsRunning)
                {
                    return;
                }

                IsRunning = false;
                _cancellation.Cancel();
                loop = _loop;
            }

            if (!loop.Wait(_stopTimeout))
            {
                throw new TimeoutException($"The timer callback did not finish within {_stopTimeout}");
            }
        }

        private async Task RunLoop(Task previous, CancellationToken token)
        {
            if (previous != null)
            {
                await previous;
            }

            while (!token.IsCancellationRequested)
            {
                try
                {
                    await _callback();
                }
                catch (Exception e)
                {
                    Log.Error("Timer callback failed", e);
                }

                try
                {
                    await Task.Delay(Interval, token);
                }
                catch (OperationCanceledException)
                {
                    return;
                }
            }
        }
    }
}
