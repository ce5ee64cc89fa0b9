/*
 * A versioned migration that turns the ProxyAuth string into a boolean
 * IsProxyAuthenticationEnabled and moves the proxy credentials to Proxy-prefixed keys. Nothing is
 * touched when ProxyAuth is absent.
 */
using System;
using GartaRa.SnmpService.Manager;
using ILog = log4net.ILog;
using LogManager = log4net.LogManager;

namespace GartaRa.SnmpService.Configuration
{
    public class ConvertProxyAuthenticationSettings : VersionedConfigurationMigration
    {
        public ConvertProxyAuthenticationSettings(Version targetVersion) : base(targetVersion)
        {
        }

        protected override void UpgradeConfiguration(IKeyValueConfiguration configuration)
        {
            var proxyAuthenticationType = configuration.Get<string>("ProxyAuth");
            if (proxyAuthenticationType != null)
            {
                // An exact, case-sensitive match: "HttpCredentials" gives true, and any other
                // value, such as "None" or "httpcredentials", gives false.
                var isProxyAuthenticationEnabled = proxyAuthenticationType == "HttpCredentials";
                configuration.Set("IsProxyAuthenticationEnabled", isProxyAuthenticationEnabled);
                configuration.Remove("ProxyAuth");

                MigrateValue(configuration, "Domain", "ProxyDomain");
                MigrateValue(configuration, "Username", "ProxyUsername");
                MigrateValue(configuration, "Password", "ProxyPassword");
            }
        }

        /// <summary>
        /// Moves one value to a new key by setting the new key and then removing the old one; a
        /// missing old key leaves the configuration as it is, so no Domain means no ProxyDomain is
        /// written.
        /// </summary>
        private static void MigrateValue(IKeyValueConfiguration configuration, string oldName, string newName)
        {
            var oldValue = configuration.Get(oldName);
            if (oldValue != null)
            {
                configuration.Set(newName, oldValue);
                configuration.Remove(oldName);
            }
        }
    }
}
