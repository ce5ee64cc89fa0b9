/*
 * Profiles this process with the dotTrace self-profiling API on an hourly timer. Starting attaches
 * the profiler, with snapshots saved to the given folder. Each timer tick saves what was collected
 * since the previous tick and starts collecting again. Stopping halts the timer and detaches, and
 * the shared instance is created lazily on first use of Instance.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using JetBrains.Profiler.SelfApi;
using log4net;

namespace GartaRa.SnmpService;

public class DottraceProfiler
{
    public static DottraceProfiler Instance => Lazy.Value;
    /// <summary>
    /// The first tick has nothing to save, so it only starts collecting.
    /// </summary>
    private bool _firstTime = true;

    public DottraceProfiler()
    {
    }

    public void StartProfiling(string snapshotDir)
    {
        if (_isRunning)
        {
            Log.Info("Tried to start DotTrace profiler while it's already running. Skipping");
            return;
        }

        Log.Info($"Starting DotTrace profiler [ProfileInterval {ProfileInterval}]");
        try
        {
            DotTrace.Init();
            DotTrace.Attach(new DotTrace.Config().SaveToDir(snapshotDir));
            _timer = new AsyncTimer(ProfilerLoopHandler, ProfileInterval, TimeSpan.FromSeconds(30));
            _timer.Start();
        }
        catch (Exception ex)
        {
            // Not marked running, so StopProfiling has no timer to stop and a later start tries
            // again.
            Log.Error("DotTrace profiler failed to start", ex);
            return;
        }

        // Set only after the timer has started, so a failure above leaves the profiler marked as
        // stopped.
        _isRunning = true;

        Log.Info("DotTrace profiler started");
    }

    public void StopProfiling()
    {
        if (!_isRunning) return;
        Log.Info("Stopping DotTrace profiler");
        try
        {
            _timer.Stop();
        }
        catch (TimeoutException ex)
        {
            Log.Warn($"Got timeout while waiting for AutoUpdate manager top stop: {ex}");
        }

        // Detach and the flag reset also run when stopping the timer timed out.
        DotTrace.Detach();

        _isRunning = false;
        Log.Info("DotTrace profiler stopped");
    }

    private Task ProfilerLoopHandler()
    {
        if (!_firstTime)
        {
            // Saving before collection restarts makes each snapshot cover one interval, about an
            // hour.
            DotTrace.SaveData();
        }
        else
        {
            _firstTime = false;
        }

        DotTrace.StartCollectingData();

        return Task.CompletedTask;
    }

    private AsyncTimer _timer;
    private bool _isRunning;
    private static readonly Lazy<DottraceProfiler> Lazy = new(() => new DottraceProfiler());

    private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    private static readonly TimeSpan ProfileInterval = TimeSpan.FromHours(1);
}
