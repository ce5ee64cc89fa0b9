/*
 * Sets up, once for every test in the "StandIns" collection, the printers and the agent server
 * process those tests talk to. The constructor starts printers only if none are running, copies
 * the server's data into a temporary folder, starts the server and waits until its HTTP endpoint
 * answers. Dispose stops the server's process tree, and stops the printers only if this fixture
 * started them. Tests use ReceivedDir to read uploaded reports and EditData to change server data
 * between requests.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;
using Xunit;

namespace GartaRa.Tests
{
    /// <summary>
    /// Starts, once for the tests of the "StandIns" collection, the stand-in printers
    /// (stubs/printers/start-printers.sh, 127.0.0.11 and 127.0.0.12) and the stand-in agent server
    /// on the addresses the agent's settings file names (localhost:5080, gRPC localhost:5001), on a
    /// copy of its data folder that a test may edit.
    /// </summary>
    public sealed class StandIns : IDisposable
    {
        /// <summary>
        /// The root is found by walking up from the test binaries' folder until a folder holds the
        /// solution file; all stub paths are built from it.
        /// </summary>
        public static readonly string Root = FindRoot();
        public static readonly Guid LocationId = Guid.Parse("5f0c8a4e-1d2b-4c3a-9e7f-0a1b2c3d4e5f");

        private readonly Process _server;
        private readonly bool _startedPrinters;

        public string DataDir { get; } = Directory.CreateTempSubdirectory("gartara-server-data").FullName;
        public string ReceivedDir { get; } = Directory.CreateTempSubdirectory("gartara-server-received").FullName;

        public StandIns()
        {
            // Printers already running (started by hand from the README) are used as they are.
            _startedPrinters = Run("-c \"kill -0 $(cat /tmp/gartara-printers/colour.pid)\"") != 0;
            if (_startedPrinters)
            {
                Assert.Equal(0, Run(Path.Combine(Root, "stubs/printers/start-printers.sh")));
            }
            // The server works on a copy of its data, so EditData changes only this run's files.
            foreach (var file in Directory.GetFiles(Path.Combine(Root, "stubs/AgentServer/data"), "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(DataDir, Path.GetRelativePath(Path.Combine(Root, "stubs/AgentServer/data"), file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            var dll = Path.Combine(Root, "stubs/AgentServer/bin/Debug/net10.0/AgentServer.dll");
            _server = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --data \"{DataDir}\" --received \"{ReceivedDir}\"") { UseShellExecute = false });
            using var http = new HttpClient();
            // The server is polled every 200 ms for up to 100 tries, about 20 seconds, and setup
            // fails at once if the process exits first.
            for (int i = 0; !Answers(http); i++)
            {
                Assert.True(i < 100 && !_server.HasExited, "the stand-in agent server did not start");
                Thread.Sleep(200);
            }
        }

        private static bool Answers(HttpClient http)
        {
            try
            {
                // Reading .Result wraps a refused connection in an AggregateException, which
                // counts as "not answering yet".
                return http.GetAsync("http://localhost:5080/autoupdate/version?locationId=" + LocationId).Result.IsSuccessStatusCode;
            }
            catch (AggregateException)
            {
                return false;
            }
        }

        /// <summary>Replaces text in one of the server's data files (read on every request).</summary>
        public void EditData(string file, string from, string to)
        {
            var path = Path.Combine(DataDir, file);
            var text = File.ReadAllText(path);
            Assert.Contains(from, text);
            // Assert.Contains first ensures the edit really changes something, so a mistyped
            // search text fails loudly instead of being ignored.
            File.WriteAllText(path, text.Replace(from, to));
        }

        public void Dispose()
        {
            // Kill(true) ends the whole process tree, and WaitForExit lets the server's ports be
            // released before another run.
            _server.Kill(true);
            _server.WaitForExit();
            if (_startedPrinters)
            {
                Run(Path.Combine(Root, "stubs/printers/start-printers.sh") + " stop");
            }
        }

        private static int Run(string bashArguments)
        {
            using var process = Process.Start(new ProcessStartInfo("bash", bashArguments) { RedirectStandardError = true });
            process.WaitForExit();
            return process.ExitCode;
        }

        private static string FindRoot()
        {
            var dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "GartaRa.slnx")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            return dir;
        }
    }

    [CollectionDefinition("StandIns")]
    public class StandInsCollection : ICollectionFixture<StandIns>
    {
    }
}
