/*
 * Builds an updater from the environment settings as they are at call time. It takes the update
 * API endpoint, adjusts it for the SSL flag, and wraps it in an HTTP API client together with the
 * location id.
 */
using System;
using GartaRa.AutoUpdater;
using GartaRa.SnmpService.Manager;

namespace GartaRa.SnmpService.AutoUpdates
{
    public class DefaultAutoUpdaterFactory : IAutoUpdaterFactory
    {
        private readonly IEnvironmentSettings _settings;

        public DefaultAutoUpdaterFactory(IEnvironmentSettings settings)
        {
            _settings = settings;
        }

        public GartaRa.AutoUpdater.AutoUpdater CreateAutoUpdater()
        {
            var locationId = _settings.Settings?.Connection?.LocationId;
            // If Settings or Connection is missing, SSL stays on and locationId is null; only an
            // explicit UseSSL of false turns SSL off.
            var useSSL = _settings.Settings?.Connection == null || _settings.Settings.Connection.UseSSL;

            Uri autoUpdateUrl = GartaRa.AutoUpdater.SystemSettings.GetUrlWithCorrectSSLSetting(new Uri(GartaRa.AutoUpdater.SystemSettings.AutoUpdateApiEndpoint), useSSL);
            AutoUpdateUrls urls = new GartaRa.AutoUpdater.AutoUpdateUrls(autoUpdateUrl.ToString());

            var api = new HttpAutoUpdateApi(urls);
            return new GartaRa.AutoUpdater.AutoUpdater(api, locationId);
        }
    }
}
