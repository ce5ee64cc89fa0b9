// Stand-in for JetBrains.Profiler.SelfApi (dotTrace self-profiling), written from this project's
// only caller, SnmpService/DottraceProfiler.cs. It does not profile: it records the snapshot folder
// given to Attach, tracks whether collection is on, and SaveData writes a small text snapshot file
// into that folder.
using System;
using System.Globalization;
using System.IO;

namespace JetBrains.Profiler.SelfApi
{
    public static class DotTrace
    {
        private static readonly object Lock = new object();
        private static Config _config;
        private static DateTime? _collectingSince;

        /// <summary>
        /// Snapshot settings passed to Attach.
        /// </summary>
        public sealed class Config
        {
            internal string SnapshotDir { get; private set; }

            public Config SaveToDir(string dir)
            {
                SnapshotDir = dir;
                return this;
            }
        }

        /// <summary>
        /// The real tool downloads and prepares the profiler here; the stand-in has nothing to do.
        /// </summary>
        public static void Init()
        {
        }

        public static void Attach(Config config)
        {
            lock (Lock)
            {
                _config = config ?? throw new ArgumentNullException(nameof(config));
                _collectingSince = null;
            }
        }

        public static void Detach()
        {
            lock (Lock)
            {
                _config = null;
                _collectingSince = null;
            }
        }

        public static void StartCollectingData()
        {
            lock (Lock)
            {
                EnsureAttached();
                _collectingSince = DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Ends the current collection and writes a snapshot file named after the process and the
        /// time into the configured folder. Collection stays off until StartCollectingData.
        /// </summary>
        public static void SaveData()
        {
            lock (Lock)
            {
                EnsureAttached();
                if (_collectingSince == null)
                {
                    throw new InvalidOperationException("No data is being collected.");
                }

                var now = DateTime.UtcNow;
                var dir = _config.SnapshotDir ?? Directory.GetCurrentDirectory();
                Directory.CreateDirectory(dir);
                var pid = Environment.ProcessId;
                var path = Path.Combine(dir, $"snapshot_{pid}_{now.ToString("yyyyMMdd'T'HHmmss", CultureInfo.InvariantCulture)}.txt");
                File.WriteAllText(path, string.Format(CultureInfo.InvariantCulture,
                    "stand-in snapshot{0}process {1}{0}from {2:o}{0}to {3:o}{0}",
                    Environment.NewLine, pid, _collectingSince.Value, now));
                _collectingSince = null;
            }
        }

        private static void EnsureAttached()
        {
            if (_config == null)
            {
                throw new InvalidOperationException("The profiler is not attached.");
            }
        }
    }
}
