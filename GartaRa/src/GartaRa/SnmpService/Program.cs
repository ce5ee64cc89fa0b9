/*
 * Main parses the arguments into a data directory and a list of feature words, and makes sure that
 * directory exists. It then points both logging and the settings file into it. It registers SIGINT
 * and SIGTERM handlers that only set an event, builds and starts the application, and blocks until
 * one of those signals arrives before stopping the application. Any exception from building,
 * starting or stopping is logged as fatal and gives exit code 1. A clean stop gives 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using GartaRa.SnmpService.FeatureFlagging;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;

namespace GartaRa.SnmpService
{
    /// <summary>
    /// Runs the agent until Ctrl+C or SIGTERM.
    /// Command line: [data directory | --data-dir DIR] [feature ...], e.g. "data Standalone".
    /// The data directory is the first word that is not a feature name; without one, DataDirectory
    /// from the application settings file is used.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Words that match these are treated as features, not as the data directory.
        /// </summary>
        private static readonly Feature[] KnownFeatures = { Features.CreateAccount, Features.Standalone, Features.Setup, Features.LocationId };

        public static int Main(string[] args)
        {
            string dataDirectory = null;
            var features = new List<string>();
            for (var i = 0; i < args.Length; i++)
            {
                // A later --data-dir replaces a directory taken from an earlier word. Once a
                // directory is set, unknown words go to the feature list too.
                if (args[i] == "--data-dir" && i + 1 < args.Length)
                {
                    dataDirectory = args[++i];
                }
                else if (dataDirectory == null && !KnownFeatures.Contains(new Feature(args[i])))
                {
                    dataDirectory = args[i];
                }
                else
                {
                    features.Add(args[i]);
                }
            }

            // A relative path resolves against the working directory. The directory is created
            // before logging, because agent.log is written there.
            dataDirectory = Path.GetFullPath(dataDirectory ?? SystemSettings.DataDirectory);
            Directory.CreateDirectory(dataDirectory);
            ConfigureLogging(dataDirectory);
            var log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

            // A relative per-install settings file lives in the data directory.
            SystemSettings.ConfigurationFilePath = Path.Combine(dataDirectory, SystemSettings.ConfigurationFilePath);
            log.Info($"Data directory {dataDirectory}, settings {SystemSettings.ConfigurationFilePath}, features [{string.Join(",", features)}]");

            // Set by the signal handler; Main waits on it between Start and Stop.
            using var stopRequested = new ManualResetEventSlim();
            void OnSignal(PosixSignalContext context)
            {
                // Cancelling the default termination lets Main call Stop and return 0 instead of
                // the process ending at once.
                context.Cancel = true;
                stopRequested.Set();
            }
            using var sigint = PosixSignalRegistration.Create(PosixSignal.SIGINT, OnSignal);
            using var sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, OnSignal);

            try
            {
                // The feature words reach the profile as one comma-joined string, which is empty
                // when there are none.
                var application = new Bootstrapper(new StringFeatureProfile(string.Join(",", features))).BuildApplication(dataDirectory);
                application.Start();
                stopRequested.Wait();
                application.Stop();
                return 0;
            }
            catch (Exception ex)
            {
                log.Fatal("Agent failed", ex);
                return 1;
            }
        }

        /// <summary>
        /// Logs to the console and to agent.log in the data directory with one layout, appending
        /// across runs. Each part is activated before the repository is configured.
        /// </summary>
        private static void ConfigureLogging(string dataDirectory)
        {
            var layout = new PatternLayout("%date [%thread] %-5level %logger - %message%newline");
            layout.ActivateOptions();
            var console = new ConsoleAppender { Layout = layout };
            console.ActivateOptions();
            var file = new FileAppender { File = Path.Combine(dataDirectory, "agent.log"), AppendToFile = true, Layout = layout };
            file.ActivateOptions();
            BasicConfigurator.Configure(LogManager.GetRepository(typeof(Program).Assembly), console, file);
        }
    }
}
