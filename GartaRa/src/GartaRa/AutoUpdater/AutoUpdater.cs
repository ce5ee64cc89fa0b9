using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using log4net;

namespace GartaRa.AutoUpdater
{
    /// <summary>
    /// One update check: asks the update API which agent version this location should run and,
    /// when that is newer than the running one, downloads its package into a folder under the
    /// temp directory. No installer is run; the download is logged for whoever installs it.
    /// </summary>
    public class AutoUpdater
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static readonly Version RunningVersion = typeof(AutoUpdater).Assembly.GetName().Version;

        private readonly HttpAutoUpdateApi _api;
        private readonly Guid? _locationId;

        public AutoUpdater(HttpAutoUpdateApi api, Guid? locationId)
        {
            _api = api;
            _locationId = locationId;
        }

        /// <summary>
        /// Throws CannotConnectToTheServerException when the update server cannot be reached; the
        /// timer running the check logs it and tries again at the next interval.
        /// </summary>
        public async Task TryUpdate()
        {
            if (_locationId == null)
            {
                Log.Info("No location configured, so no update is looked for");
                return;
            }

            var version = await _api.GetVersion(_locationId.Value);
            if (Normalize(version).CompareTo(Normalize(RunningVersion)) <= 0)
            {
                Log.Info($"Agent is up to date [running {RunningVersion}, location's version {version}]");
                return;
            }

            Log.Info($"New agent version {version} available [running {RunningVersion}], downloading it");
            var package = await _api.GetPackage(version);

            var directory = Path.Combine(Path.GetTempPath(), "GartaRa", "updates", version.ToString());
            Directory.CreateDirectory(directory);
            var path = Path.Combine(directory, $"GartaRa-{version}.package");
            await File.WriteAllBytesAsync(path, package);

            Log.Info($"Agent version {version} downloaded to {path} ({package.Length} bytes); it is not installed automatically");
        }

        /// <summary>
        /// Missing parts count as 0, so "1.2" and "1.2.0.0" are the same version.
        /// </summary>
        private static Version Normalize(Version version)
        {
            return new Version(version.Major, version.Minor, Math.Max(version.Build, 0), Math.Max(version.Revision, 0));
        }

        public override string ToString()
        {
            return $"[Location {(_locationId?.ToString() ?? "none")}, RunningVersion {RunningVersion}, Api {_api}]";
        }
    }
}
