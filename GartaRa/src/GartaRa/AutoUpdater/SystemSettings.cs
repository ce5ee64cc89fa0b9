using System;
using System.Globalization;
using QuaroRen.Configuration;

namespace GartaRa.AutoUpdater
{
    /// <summary>
    /// Process-wide settings read from the application settings file (GartaRa.dll.config). A key
    /// that is absent falls back to the default given at its member.
    /// </summary>
    public class SystemSettings
    {
        public static string AutoUpdateApiEndpoint => Get("AutoUpdateApiEndpoint", "http://localhost:5080/autoupdate/");

        /// <summary>
        /// Sets the scheme to https when useSsl is true and to http otherwise. An explicit port is
        /// kept; a default port follows the new scheme.
        /// </summary>
        public static Uri GetUrlWithCorrectSSLSetting(Uri url, bool useSsl)
        {
            var builder = new UriBuilder(url);
            var isDefaultPort = url.IsDefaultPort;
            builder.Scheme = useSsl ? Uri.UriSchemeHttps : Uri.UriSchemeHttp;
            if (isDefaultPort)
            {
                builder.Port = -1;
            }

            return builder.Uri;
        }

        protected static string Get(string key, string defaultValue)
        {
            return ApplicationConfiguration.AppSettings.Contains(key) ? ApplicationConfiguration.AppSettings[key].Value : defaultValue;
        }

        protected static int GetInt(string key, int defaultValue)
        {
            return int.Parse(Get(key, defaultValue.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
        }

        protected static TimeSpan GetTimeSpan(string key, TimeSpan defaultValue)
        {
            return TimeSpan.Parse(Get(key, defaultValue.ToString("c")), CultureInfo.InvariantCulture);
        }
    }
}
