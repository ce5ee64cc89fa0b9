/*
 * Runs a Tasklist's work objects on a fixed number of thread-pool workers, under a dedicated
 * manager thread. RunWork starts the manager. The manager sets the pool limit and queues
 * NumThreads workers that share one enumerator over WorkObjects. It then waits for every worker's
 * event, calls OnListFinished, clears the queue and sets Done. Each worker takes items under a
 * lock on the enumerator and waits up to two minutes for the task that OnItemArrived returns.
 * Terminate and WaitUntilDone check the Terminating and Done flags every 50 ms to stay in step
 * with the manager from other threads.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using log4net;
using MethodBase=System.Reflection.MethodBase;

namespace GartaRa.SnmpService.Manager.Tasks
{
    public class ThreadedTasklist
    {
        /// <summary>
        /// The defaults are a pool limit of 64 and 20 workers. The setters ignore out-of-range
        /// values instead of throwing.
        /// </summary>
        private int _maxThreads = 64;
        private int _numThreads = 20;

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public volatile bool Terminating = false;
        public volatile bool Done = false;
        
        private ManualResetEvent[] _resetEvents;
        private Thread _managerThread;
        private IEnumerator<object> _iter;
        private Tasklist _tasks;

        protected int MaxThreads
        {
            get { return _maxThreads; }
            set
            {
                // Accepts only 1 to 63, so 64 is possible only as the default.
                if (value > 0 && value < 64)
                {
                    _maxThreads = value;
                }
            }
        }

        public int NumThreads
        {
            get { return _numThreads; }
            set
            {
                // The value must be below the current MaxThreads: with MaxThreads 64, 63 is kept
                // and 64 is ignored. Lowering MaxThreads later does not shrink a NumThreads
                // already set.
                if (value > 0 && value < MaxThreads)
                {
                    _numThreads = value;
                }
            }
        }

        /// <summary>
        /// True from RunWork until the manager sets Done, and false before the first run.
        /// </summary>
        public bool IsWorking => _managerThread != null && !Done;

        public void Terminate()
        {
            if (_managerThread != null)
            {
                // Only wait if the thread is running.
                if (_managerThread.ThreadState == ThreadState.Running || 
                    _managerThread.ThreadState == ThreadState.WaitSleepJoin)
                {
                    // RunTasks clears this flag only after every worker has stopped and
                    // OnListFinished has run, which ends the spin below. A manager thread already
                    // past that point ends it by setting Done; the flag is cleared here then.
                    Terminating = true;
                    Log.Debug("Closing taskmgr threads...");
                    while (Terminating && !Done)
                    {
                        Thread.Sleep(50);
                    }
                    Terminating = false;
                    Log.Debug("Closed taskmgr threads...");
                }
            }
            
           // OnListTerminated runs on the caller's thread after the wait, whether or not the
           // manager thread was running; before any tasklist has started there is none to call.
           if (_tasks?.OnListTerminated != null)
           {
               Log.Debug("onTerminated()...");
               _tasks.OnListTerminated();
           }
            Log.Debug("Terminate() done.");
        }
        
        public void RunWork(Tasklist tasks)
        {
            // Done is cleared before the thread starts, so IsWorking is already true when RunWork
            // returns.
            Done = false;
            _managerThread = new Thread(RunTasks);
            _managerThread.Start(tasks);
        }
        
        public void RunTasks(object tasklist)
        {
            try
            {
                _tasks = (Tasklist)tasklist;
                Log.Info("Started running tasklist");
                _resetEvents = new ManualResetEvent[NumThreads];
                // This sets the limit for the whole process's thread pool, not only for these
                // workers.
                ThreadPool.SetMaxThreads(MaxThreads, MaxThreads);
                _iter = _tasks.WorkObjects.GetEnumerator();

                int i;
                for (i = 0; i < NumThreads; i++)
                {
                    _resetEvents[i] = new ManualResetEvent(false);
                    // Each worker gets its index, which selects the event it sets when it stops.
                    ThreadPool.QueueUserWorkItem(WorkItemsMainLoop, i);
                }
                ManualResetEvent[] resetEvents = _resetEvents;
                // WaitHandle.WaitAll takes at most 64 handles, and a NumThreads below 64 stays
                // within that.
                WaitHandle.WaitAll(resetEvents);
                // Every worker has set its event, so none is used again.
                Array.ForEach(resetEvents, e => e.Dispose());

                _iter = null;
                Log.Info("Finished running tasklist");

                // Report the end of the work queue.
                if (_tasks.OnListFinished != null)
                {
                    _tasks.OnListFinished();

                }

                if (Terminating) {
                    Terminating = false;
                }
                
                Log.Info("Done running tasks");
                // The list is replaced with an empty one, so running the same Tasklist again
                // processes nothing until new items are set.
                _tasks.WorkObjects = new List<object>();		// Reset queue
                // Done is set last, after OnListFinished, so WaitUntilDone returns only once that
                // callback has run.
                Done = true;
            }
            catch (Exception e)
            {
                Log.Fatal("Error running tasks", e);
                throw;
            }
        }

        private bool TryGetNextWorkItem(out object workItem)
        {
            // The lock makes MoveNext and Current one step across workers, so each item goes to
            // exactly one worker.
            lock (_iter)
            {
                workItem = null;
                if (_iter.MoveNext())
                {
                    workItem = _iter.Current;
                    return true;
                }
                return false;
            }
        }

        private void WorkItemsMainLoop(object threadIdx)
        {
            var workerIndex = (int)threadIdx;
            object workItem;
            // The item is taken before Terminating is checked, so on termination each worker draws
            // one more item and drops it without processing.
            while (TryGetNextWorkItem(out workItem) && !Terminating)
            {
                if (_tasks.OnItemArrived == null)
                {
                    // With no handler set, items are still drained one by one and nothing runs.
                    continue;
                }

                if (workItem != null)
                {
                    try
                    {
                        var task = _tasks.OnItemArrived(workItem);
                        var cts = new CancellationTokenSource();

                        // The wait lasts at most 120000 ms. On timeout the worker logs and takes
                        // the next item. A failing task surfaces from Wait as an exception, is
                        // logged below, and the worker goes on.
                        if(!task.Wait(120000, cts.Token))
                        {
                            cts.Cancel();
                            Log.Error($"Polling thread [{workerIndex}] timed out");
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Error($"Error executing work item: {workItem}", e);
                    }
                }
                else
                {
                    Log.Warn("null queue item!");
                }
            }

            // The event is set once the loop ends, whether the items ran out or termination began;
            // RunTasks waits for all of them.
            _resetEvents[workerIndex].Set();            
        }

        public void WaitUntilDone(CancellationToken token)
        {
            // Checks every 50 ms. Cancellation throws OperationCanceledException to this caller
            // only and does not stop the manager or the workers.
            while(IsWorking)
            {
                token.ThrowIfCancellationRequested();
                Thread.Sleep(50);
            }
        }
    }
}
