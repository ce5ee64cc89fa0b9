// Part of the agent server stand-in (see Program.cs): writes what the agent sends into the
// received folder, one file per report and one line per event in events.log.
using System;
using System.IO;
using System.Threading;

namespace AgentServer
{
    public class ReceivedStore
    {
        private readonly string _dir;
        private int _sequence;
        private readonly object _logLock = new();

        public ReceivedStore(string dir)
        {
            _dir = dir;
        }

        /// <summary>
        /// Writes e.g. received/20261213-151502-123-0001-dto-report-5f0c8a4e-....xml and returns its path.
        /// </summary>
        public string Save(string kind, string location, string extension, string content)
        {
            var name = $"{DateTime.Now:yyyyMMdd-HHmmss-fff}-{Interlocked.Increment(ref _sequence):D4}-{kind}-{location}.{extension}";
            var path = Path.Combine(_dir, name);
            File.WriteAllText(path, content);
            Log($"{kind} from {location} saved to {name}");
            return path;
        }

        public void Log(string line)
        {
            line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {line}";
            Console.WriteLine(line);
            lock (_logLock)
            {
                File.AppendAllText(Path.Combine(_dir, "events.log"), line + Environment.NewLine);
            }
        }
    }
}
