/*
 * Builds the update API's request URLs by appending a path and query to one base address, which
 * the constructor makes end with a slash.
 */
using System;

namespace GartaRa.AutoUpdater
{
    public class AutoUpdateUrls
    {
        private readonly string _baseUrl;

        public AutoUpdateUrls(string baseUrl)
        {
            // baseUrl must not be null. Without the added slash, a base ending in "autoupdate"
            // would run into "autoupdateversion". A base that already ends in "/" is kept as it
            // is.
            if (!baseUrl.EndsWith("/", StringComparison.OrdinalIgnoreCase))
            {
                baseUrl += "/";
            }
            _baseUrl = baseUrl;
        }

        /// <summary>
        /// Answers with the version this location should run, e.g. {"Version":"1.2.0"}.
        /// </summary>
        public string Version(Guid locationId)
        {
            return $"{_baseUrl}version?locationId={locationId}";
        }

        public string Package(Version version)
        {
            return $"{_baseUrl}package/{Uri.EscapeDataString(version.ToString())}";
        }

        public override string ToString()
        {
            return _baseUrl;
        }
    }
}
