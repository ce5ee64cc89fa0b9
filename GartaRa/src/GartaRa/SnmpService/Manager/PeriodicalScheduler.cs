/*
 * Runs DoWork repeatedly on a long-running task, waiting between runs until a time the
 * configuration computes from the last completed run. Start launches MainLoop after stopping any
 * running loop, Stop cancels and waits for it, and ForceNow pulls the next run to the present.
 * Each iteration asks the subclass through TryStart whether it may begin, retrying every five
 * seconds, and calls OnScanFinished afterwards. GetStatus reads the loop's fields from other
 * threads without locking.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using GartaRa.Data;
using GartaRa.Data.Helpers;
using GartaRa.Data.Remote;
using log4net;

namespace GartaRa.SnmpService.Manager
{
    public abstract class PeriodicalScheduler : IPeriodicalScheduler, IDisposable
    {
        private Task _task;
        private CancellationTokenSource _cancellation;
        private DateTime? _mostRecentRun;
        private DateTime? _nextRun;
        private bool _working;
        private readonly IConfigurationBase _configuration;

        protected PeriodicalScheduler(IConfigurationBase configuration)
        {
            _configuration = configuration;
        }

        protected abstract ILog Log { get; }
        protected abstract bool TryStart();
        protected abstract void DoWork(CancellationToken token);
        protected abstract void OnScanFinished();
        protected abstract string GetStatusDescription();

        public void Start()
        {
            if (_task != null)
                Stop();
            _cancellation = new CancellationTokenSource();
            // MainLoop binds as Action<object>, so the token becomes its unused state argument.
            // The loop watches _cancellation directly, and cancelling ends the task faulted with
            // OperationCanceledException, which Stop filters out.
            _task = Task.Factory.StartNew(MainLoop, _cancellation.Token, TaskCreationOptions.LongRunning);
        }

        protected void MainLoop(object state)
        {
            try
            {
                while (!_cancellation.IsCancellationRequested)
                {
                    try
                    {
                        // nextRun - now shall be only in the future
                        ScheduleNextRun();
                        Log.Info($"Next run is at {_nextRun}, sleeping...");
                        // Sleeps in one-second steps, so ForceNow or cancellation is noticed
                        // within about a second; a null _nextRun compares as false and skips the
                        // wait.
                        while (DateTime.Now < _nextRun && !_cancellation.IsCancellationRequested)
                            Thread.Sleep(1000);

                        // Loop is cancellable only after this check
                        _cancellation.Token.ThrowIfCancellationRequested();

                        var retryAfter = TimeSpan.FromSeconds(5);
                        // Each refusal by TryStart pushes _nextRun five seconds later, so
                        // GetStatus shows the pending retry, then waits five seconds with
                        // cancellation as the wait's stop condition.
                        while (!_cancellation.IsCancellationRequested && !TryStart())
                        {
                            PostponeNextRun(retryAfter);
                            ((int)retryAfter.TotalMilliseconds).ThreadSleepWithCondition(() => _cancellation.IsCancellationRequested);
                        }
    
                        // Loop is cancellable only after this check
                        _cancellation.Token.ThrowIfCancellationRequested();

                        Log.Info($"Starting run...");
                        _working = true;
                        // _mostRecentRun changes only when DoWork returns normally, so a failed or
                        // cancelled run leaves the base for ScheduleNextRun unchanged.
                        DoWork(_cancellation.Token);
                        // NextRun shall not be here, because its value here would be arbitrary
                        _mostRecentRun = DateTime.Now;
                    }
                    catch (OperationCanceledException)
                    {
                        Log.Info("Task cancellation requested");
                        throw;
                    }
                    catch (ThreadAbortException)
                    {
                        Log.Info("Thread has been aborted");
                        throw;
                    }
                    catch (Exception e)
                    {
                        // After an unexpected error the loop waits 30 seconds; the postponed
                        // _nextRun is visible only during this wait, because the next iteration
                        // recomputes it.
                        var delay = TimeSpan.FromSeconds(30);
                        Log.Error($"There was a an unhandled problem in main loop. Sleeping for {delay}", e);
                        PostponeNextRun(delay);
                        ((int)delay.TotalMilliseconds).ThreadSleepWithCondition(() => _cancellation.IsCancellationRequested);
                    }
                    finally
                    {
                        // Runs on every iteration, including cancelled ones and those where DoWork
                        // never started.
                        _working = false;
                        OnScanFinished();
                        Log.Info("Ended");
                    }
                }
            }
            finally
            {
                Log.Info("Broke out of run loop");
            }
        }

        protected void PostponeNextRun(TimeSpan amount)
        {
            // Lifted nullable addition: a null _nextRun stays null.
            _nextRun = _nextRun + amount;
        }

        protected void ScheduleNextRun()
        {
            _nextRun = _configuration.GetNextRunAt(_mostRecentRun);
        }

        /// <summary>
        /// Waits for MainLoop to exit. Cancellation exceptions are swallowed, other inner
        /// exceptions are rethrown, and the fields are cleared either way so that Start can create
        /// new ones.
        /// </summary>
        public void Stop()
        {
            if (_task != null)
            {
                try
                {
                    _cancellation.Cancel();
                    _task.Wait();
                }
                catch (OperationCanceledException)
                {
                }
                catch (AggregateException ae)
                {
                    foreach (var innerException in ae.InnerExceptions)
                        if (!(innerException is OperationCanceledException)) throw innerException;
                }
                finally
                {
                    _cancellation = null;
                    _task = null;
                }
            }
        }

        public void ForceNow()
        {
            // Picked up by MainLoop's one-second wait; during a run it has no effect, because the
            // next iteration recomputes _nextRun.
            _nextRun = DateTime.Now;
        }

        public void Dispose()
        {
            Stop();
        }
        
        /// <summary>
        /// Status text comes from the subclass only while a run is in progress, and is null
        /// otherwise.
        /// </summary>
        public PeriodicalTaskStatus GetStatus()
        {
            return new PeriodicalTaskStatus
            {
                IsRunning = _working,
                NextRunAt = _nextRun,
                PreviousRunAt = _mostRecentRun,
                Status = _working ? GetStatusDescription() : null
            };
        }
    }
}
