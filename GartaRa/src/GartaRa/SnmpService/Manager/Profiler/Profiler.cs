/*
 * Gathers process statistics into per-phase result objects and writes them to a JSON-like file in
 * the data directory. Start launches two timers. Every 10 seconds EnvironmentPoll takes CPU time,
 * working set and thread counts and adds them to Discovery, Polling or Idle, depending on the
 * agent status. Every 300 seconds Save overwrites a file named after the process id. The other
 * aggregates, including all of Report, are filled by callers through the getters. Building an
 * instance also publishes it as Current, and Dispose stops both timers.
 */
using System;
using System.Diagnostics;
using System.IO;
using Path = System.IO.Path;
using Timer = System.Threading.Timer;
using TimerCallback = System.Threading.TimerCallback;
using Environment = System.Environment;
using ThreadPool = System.Threading.ThreadPool;

namespace GartaRa.SnmpService.Manager.Profiler
{
    public class Profiler : IProfiler, IDisposable
    {
        private readonly string _dataDir;
        private readonly IAgentStatus _agentStatus;
        private bool _started;
        private TimeSpan _previousCpuReading;
        private Timer _saveTimer;
        private Timer _environmentPollTimer;

        /// <summary>
        /// Points at the most recently built Profiler; each new instance replaces it, and it is
        /// null until one is built.
        /// </summary>
        public static IProfiler Current = null;

        public Profiler(string dataDir, IAgentStatus agentStatus)
        {
            _dataDir = dataDir;
            _agentStatus = agentStatus;
            Discovery = new DiscoveryProfilerResult();
            Polling = new PollingProfilerResult();
            Report = new ReportProfilerResult();
            Idle = new IdleProfilerResult();

            Current = this;
        }

        public DiscoveryProfilerResult Discovery { get; }
        public PollingProfilerResult Polling { get; }
        public ReportProfilerResult Report { get; }
        public IdleProfilerResult Idle { get; }

        public void Start()
        {
            // Repeat calls do nothing, even after Dispose, because _started is never cleared.
            if (_started)
            {
                return;
            }

            // A due time of 0 runs the first save and the first poll at once on timer threads, and
            // then every 300 s and every 10 s.
            _saveTimer = new Timer(state => Save(), null, 0, 300 * 1000);

            _environmentPollTimer = new Timer(state => EnvironmentPoll(), null, 0, 10 * 1000);

            _started = true;
        }

        private void Save()
        {
            // Process 1234 writes profiler_1234.json. Each save overwrites it with all aggregates
            // gathered since the process started.
            var path = Path.Combine(_dataDir, $@"profiler_{Environment.ProcessId}.json");

            // Runs on a timer thread, where an exception would end the process: a data directory
            // that cannot be written skips this save, and the next tick tries again.
            try
            {
                File.WriteAllText(path, ToString());
            }
            catch (Exception)
            {
            }
        }

        private void EnvironmentPoll()
        {
            try
            {
                using var process = Process.GetCurrentProcess();
                var currentTime = process.TotalProcessorTime;
                // _previousCpuReading starts at zero, so the first sample holds all CPU time since
                // the process started. Later samples hold only about 10 s worth each.
                var usedCpuTime = currentTime - _previousCpuReading;

                _previousCpuReading = currentTime;

                var workingSet = Environment.WorkingSet;
                ThreadPool.GetAvailableThreads(out var availableThreads, out _);
                ThreadPool.GetMaxThreads(out var maxThreads, out _);
                // With a pool maximum of 64 and 60 threads available, 4 count as in use.
                // ThreadedTasklist.RunTasks changes that maximum, which shifts this difference.
                var usedThreads = maxThreads - availableThreads;
                var processThreadCount = process.Threads.Count;

                // Discovering takes priority when both flags are set, so each reading goes to
                // exactly one result object.
                if (_agentStatus.IsDiscovering)
                {
                    Discovery.Cpu.AddSample(new TimeSpanSample(usedCpuTime));
                    Discovery.Memory.AddSample(new NumberSample(workingSet));
                    Discovery.ThreadPool.AddSample(new NumberSample(usedThreads));
                    Discovery.Threads.AddSample(new NumberSample(processThreadCount));
                }
                else if (_agentStatus.IsPolling)
                {
                    Polling.Cpu.AddSample(new TimeSpanSample(usedCpuTime));
                    Polling.Memory.AddSample(new NumberSample(workingSet));
                    Polling.ThreadPool.AddSample(new NumberSample(usedThreads));
                    Polling.Threads.AddSample(new NumberSample(processThreadCount));
                }
                else
                {
                    Idle.Cpu.AddSample(new TimeSpanSample(usedCpuTime));
                    Idle.Memory.AddSample(new NumberSample(workingSet));
                    Idle.ThreadPool.AddSample(new NumberSample(usedThreads));
                    Idle.Threads.AddSample(new NumberSample(processThreadCount));
                }
            }
            catch (Exception)
            {
            }
        }

        public override string ToString()
        {
            return $"{{ \"Discovery\": {Discovery}, \"Polling\": {Polling}, \"Report\": {Report}, \"Idle\": {Idle} }}";
        }

        public void Dispose()
        {
            // Null-conditional because the timers exist only if Start ran.
            _saveTimer?.Dispose();
            _environmentPollTimer?.Dispose();
        }
    }
}
