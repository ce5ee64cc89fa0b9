/*
 * Stores agent settings as flat key/value entries in a configuration that is requested from the
 * factory on every public call. Each public method takes one static lock, gets the configuration,
 * reads or writes keys, and calls Save after writing. Reading the data collector id can also
 * write: a missing or unparsable id is replaced with a new one, the location, account and
 * "Configured" keys are cleared, and the file is saved. LoadSettings returns AgentSettings.Default
 * on any exception, GetDataCollectorId and GetIsConfigured log and rethrow, and the save paths
 * swallow only FileNotFoundException.
 */
using System;
using System.IO;
using System.Reflection;
using GartaRa.AutoUpdater;
using GartaRa.Data.Remote;

namespace GartaRa.SnmpService.Manager
{
    /// <summary>
    /// File-based implementation of <see cref="IEnvironmentSettingsStorage"/>
    /// that reads and writes agent settings from a configuration file.
    /// </summary>
    public class EnvironmentSettingsFileStorage : IEnvironmentSettingsStorage
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// The lock is static, so it serializes every read-modify-save sequence across all
        /// instances in the process, not just within one instance.
        /// </summary>
        private static readonly object Lock = new();

        /// <summary>
        /// Invoked on every public call and never cached, so each operation works on whatever
        /// configuration the factory hands back at that moment.
        /// </summary>
        private readonly Func<IKeyValueConfiguration> _configurationFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="EnvironmentSettingsFileStorage"/> class.
        /// </summary>
        /// <param name="configurationFactory">
        /// A factory method that provides an <see cref="IKeyValueConfiguration"/> instance.
        /// </param>
        public EnvironmentSettingsFileStorage(Func<IKeyValueConfiguration> configurationFactory)
        {
            _configurationFactory = configurationFactory;
        }

        private IKeyValueConfiguration GetConfiguration()
        {
            return _configurationFactory.Invoke();
        }

        /// <summary>
        /// Gets the current DataCollector ID from configuration.
        /// Creates a new one if it doesn't exist or is invalid.
        /// </summary>
        /// <returns>The DataCollector <see cref="Guid"/>.</returns>
        public Guid GetDataCollectorId()
        {
            lock (Lock)
            {
                var configuration = GetConfiguration();
                try
                {
                    // This call can reset and save the id, so it is inside the same lock as any
                    // other writer.
                    return GetDataCollectorId(configuration);
                }
                catch (Exception ex)
                {
                    Log.Warn($"Error reading configuration file '{configuration}'", ex);
                    // The exception is rethrown after logging, so callers still see the failure.
                    throw;
                }
            }
        }

        /// <summary>
        /// An empty or unparsable value, such as "abc", makes TryParse fail. A new id is then
        /// written and saved, and read back from the configuration.
        /// </summary>
        private static Guid GetDataCollectorId(IKeyValueConfiguration config)
        {
            var guidAsString = config.Get<string>(nameof(AgentSettings.DataCollectorId));
            if (string.IsNullOrEmpty(guidAsString) || !Guid.TryParse(guidAsString, out Guid dataCollectorId))
            {
                // The reset also removes "LocationGuid", AccountId and "Configured", so a
                // regenerated id leaves the agent reading as unconfigured with no location or
                // account.
                ResetDataCollectorId(config);
                // Saving here means a plain read can rewrite the configuration file.
                config.Save();
                // The id is read back through the configuration rather than kept from the reset,
                // so it is parsed from whatever text Set stored.
                dataCollectorId = Guid.Parse(config.Get<string>(nameof(AgentSettings.DataCollectorId)));
            }

            return dataCollectorId;
        }

        /// <summary>
        /// Resets the DataCollector ID and clears configuration-related fields.
        /// </summary>
        public void ResetDataCollectorId()
        {
            lock (Lock)
            {
                var configuration = GetConfiguration();
                try
                {
                    ResetDataCollectorId(configuration);
                    configuration.Save();
                }
                catch (FileNotFoundException e)
                {
                    Log.Warn($"Error saving configuration file '{configuration}'", e);
                }
            }
        }

        /// <summary>
        /// These literal keys must match those read by ReadConnectionSettings and GetIsConfigured
        /// and written by SetConnectionSettings and SetIsConfigured.
        /// </summary>
        private static void ResetDataCollectorId(IKeyValueConfiguration config)
        {
            config.Set(nameof(AgentSettings.DataCollectorId), Guid.NewGuid().ToString());
            config.Remove("LocationGuid");
            config.Remove(nameof(AgentSettings.AccountId));
            config.Remove("Configured");
        }

        /// <summary>
        /// Loads the agent settings from configuration.
        /// </summary>
        /// <returns>The loaded <see cref="AgentSettings"/>.</returns>
        public AgentSettings LoadSettings()
        {
            lock (Lock)
            {
                var configuration = GetConfiguration();
                try
                {
                    // The id is read before "Configured" on purpose: if the id is regenerated,
                    // "Configured" has just been removed, so configured comes back false in the
                    // same load.
                    var id = GetDataCollectorId(configuration);
                    var configured = GetIsConfigured(configuration);
                    return new AgentSettings
                    {
                        Connection = ReadConnectionSettings(configuration),
                        DataCollectorId = id,
                        IsConfigured = configured,
                        AccountId = configuration.TryGetGuid(nameof(AgentSettings.AccountId)) ?? Guid.Empty,
                        EnableAutoUpdate = configuration.Get<bool>(nameof(AgentSettings.EnableAutoUpdate), true),
                        UiCultureCode = configuration.Get<string>("UiCulture", "en"),
                        Password = configuration.Get<string>(nameof(AgentSettings.Password), null),
                        ListenOnUrls = configuration.Get<string>(nameof(AgentSettings.ListenOnUrls), "http://0.0.0.0:36616"),
                        UsmUsername = configuration.Get<string>(nameof(AgentSettings.UsmUsername), null),
                        UsmPrivPasswordHash = configuration.Get<string>(nameof(AgentSettings.UsmPrivPasswordHash), null),
                        UsmAuthPasswordHash = configuration.Get<string>(nameof(AgentSettings.UsmAuthPasswordHash), null),
                        UsmPrivPasswordSalt = configuration.Get<string>(nameof(AgentSettings.UsmPrivPasswordSalt), null),
                        UsmAuthPasswordSalt = configuration.Get<string>(nameof(AgentSettings.UsmAuthPasswordSalt), null),
                        ContextName = configuration.Get<string>(nameof(AgentSettings.ContextName), null),
                        Communities = configuration.Get<string>(nameof(AgentSettings.Communities), null),
                        EnableDotTraceProfiler = configuration.Get<bool>(nameof(AgentSettings.EnableDotTraceProfiler), false)
                    };
                }
                catch (Exception ex)
                {
                    Log.Warn($"Error reading configuration file '{configuration}'", ex);
                    // Every read error, including a bad proxy type or URI, yields the default
                    // settings instead of an exception. A reset saved earlier in this call stays
                    // in the file.
                    return AgentSettings.Default;
                }
            }
        }

        private static AgentConnectionSettings ReadConnectionSettings(IKeyValueConfiguration config)
        {
            // The stored receiver wins; SystemSettings.EmailReportsReceiver is used only when the
            // key is absent.
            var emailReceiver = SystemSettings.EmailReportsReceiver;
            return new AgentConnectionSettings
            {
                LocationId = config.TryGetGuid("LocationGuid"),
                Proxy = ReadProxySettings(config),
                UseSSL = config.Get<bool>(nameof(AgentConnectionSettings.UseSSL), true),
                ForceTls12 = config.Get<bool>(nameof(AgentConnectionSettings.ForceTls12), false),
                EnableSmtpReports = config.Get<bool>(nameof(AgentConnectionSettings.EnableSmtpReports), false),
                EmailReportsReceiver = config.Get<string>(nameof(AgentConnectionSettings.EmailReportsReceiver), emailReceiver),
                UseGrpc = config.Get<bool>(nameof(AgentConnectionSettings.UseGrpc), false),
                Smtp = ReadSmtpSettings(config)
            };
        }

        private static AgentProxySettings ReadProxySettings(IKeyValueConfiguration config)
        {
            // A missing key defaults to "None". An unknown name makes Enum.Parse throw, and
            // LoadSettings then falls back to the default settings.
            var proxyType = (ProxyType)Enum.Parse(typeof(ProxyType), config.Get<string>(nameof(AgentProxySettings.ProxyType), ProxyType.None.ToString()));
            var agentProxySettings = new AgentProxySettings();
            // Only None and Http configure the object; any other enum value returns a new
            // AgentProxySettings untouched.
            switch (proxyType)
            {
                case ProxyType.None:
                    agentProxySettings.NoProxy();
                    break;
                case ProxyType.Http:
                    string proxyUri = config.Get<string>(nameof(AgentProxySettings.ProxyUri));
                    // ProxyUri is read without a default, so an Http type with no URI makes the
                    // Uri constructor throw, which again ends in the default settings.
                    agentProxySettings.HttpProxy(new Uri(proxyUri));
                    // The credentials are read only when the flag is set, so stored usernames and
                    // passwords are ignored otherwise.
                    if (config.Get<bool>("IsProxyAuthenticationEnabled", false))
                    {
                        agentProxySettings.WithAuthentication(
                            config.Get<string>("ProxyUsername"),
                            config.Get<string>("ProxyPassword"),
                            config.Get<string>("ProxyDomain"));
                    }

                    break;
            }

            return agentProxySettings;
        }

        private static AgentSmtpSettings ReadSmtpSettings(IKeyValueConfiguration config)
        {
            return new AgentSmtpSettings
            {
                SmtpServer = config.Get<string>(nameof(AgentSmtpSettings.SmtpServer)),
                SmtpPort = config.Get<int>(nameof(AgentSmtpSettings.SmtpPort), 25),
                User = config.Get<string>("SmtpUser"),
                Password = config.Get<string>("SmtpPassword"),
                UseSsl = config.Get<bool>("SmtpUseSsl", false),
                DefaultSender = config.Get<string>(nameof(AgentSmtpSettings.DefaultSender))
            };
        }

        /// <summary>
        /// Saves the provided settings to configuration.
        /// </summary>
        /// <param name="settings">The <see cref="AgentSettings"/> to save.</param>
        public void SaveSettings(AgentSettings settings)
        {
            lock (Lock)
            {
                var configuration = GetConfiguration();
                try
                {
                    // Connection, proxy and SMTP keys are set first, and the top-level keys
                    // follow. Nothing is persisted until the single Save at the end.
                    SetConnectionSettings(configuration, settings.Connection);
                    configuration.Set(nameof(AgentSettings.EnableAutoUpdate), settings.EnableAutoUpdate);
                    configuration.Set("UiCulture", settings.UiCultureCode);
                    // "Configured" is written from the settings object here. SetIsConfigured
                    // removes the key for false instead, and both read back as false.
                    configuration.Set("Configured", settings.IsConfigured);
                    configuration.Set(nameof(AgentSettings.AccountId), settings.AccountId);
                    configuration.Set(nameof(AgentSettings.Password), settings.Password);
                    configuration.Set(nameof(AgentSettings.ListenOnUrls), settings.ListenOnUrls);
                    configuration.Set(nameof(AgentSettings.UsmUsername), settings.UsmUsername);
                    configuration.Set(nameof(AgentSettings.ContextName), settings.ContextName);
                    configuration.Set(nameof(AgentSettings.Communities), settings.Communities);
                    configuration.Set(nameof(AgentSettings.UsmPrivPasswordHash), settings.UsmPrivPasswordHash);
                    configuration.Set(nameof(AgentSettings.UsmAuthPasswordHash), settings.UsmAuthPasswordHash);
                    configuration.Set(nameof(AgentSettings.UsmPrivPasswordSalt), settings.UsmPrivPasswordSalt);
                    configuration.Set(nameof(AgentSettings.UsmAuthPasswordSalt), settings.UsmAuthPasswordSalt);
                    configuration.Set(nameof(AgentSettings.EnableDotTraceProfiler), settings.EnableDotTraceProfiler);
                    configuration.Save();
                }
                catch (FileNotFoundException ex)
                {
                    Log.Warn($"Error saving configuration file '{configuration}'", ex);
                }
            }
        }

        /// <summary>
        /// Gets whether the agent has been configured.
        /// </summary>
        /// <returns><c>true</c> if configured; otherwise <c>false</c>.</returns>
        public bool GetIsConfigured()
        {
            lock (Lock)
            {
                var configuration = GetConfiguration();
                try
                {
                    return GetIsConfigured(configuration);
                }
                catch (Exception ex)
                {
                    Log.Warn($"Error reading configuration file '{configuration}'", ex);
                    // Unlike LoadSettings, this rethrows, so callers checking the configured state
                    // see read errors.
                    throw;
                }
            }
        }

        private bool GetIsConfigured(IKeyValueConfiguration config)
        {
            // An absent key reads as false, which is why clearing the flag can simply remove the
            // key.
            return config.Get<bool>("Configured", false);
        }

        /// <summary>
        /// Sets whether the agent has been configured.
        /// </summary>
        /// <param name="value"><c>true</c> if configured; otherwise <c>false</c>.</param>
        public void SetIsConfigured(bool value)
        {
            lock (Lock)
            {
                var configuration = GetConfiguration();
                try
                {
                    // False removes the key instead of storing false, and GetIsConfigured treats
                    // an absent key as false.
                    if (!value)
                    {
                        configuration.Remove("Configured");
                    }
                    else
                    {
                        configuration.Set("Configured", true);
                    }

                    configuration.Save();
                }
                catch (FileNotFoundException ex)
                {
                    Log.Warn($"Error saving configuration file '{configuration}'", ex);
                }
            }
        }

        private void SetConnectionSettings(IKeyValueConfiguration config, AgentConnectionSettings settings)
        {
            // A null location is written as an empty string, and TryGetGuid turns that back into
            // null on load, so the round trip keeps "no location".
            config.Set("LocationGuid", settings.LocationId?.ToString() ?? "");
            // These flags are stored as text such as "True" or "False" through string
            // interpolation.
            config.Set(nameof(AgentConnectionSettings.UseSSL), $"{settings.UseSSL}");
            config.Set(nameof(AgentConnectionSettings.ForceTls12), $"{settings.ForceTls12}");
            config.Set(nameof(AgentConnectionSettings.UseGrpc), $"{settings.UseGrpc}");
            // Only true is stored; false removes the key, which the reader defaults to false.
            if (settings.EnableSmtpReports)
            {
                config.Set(nameof(AgentConnectionSettings.EnableSmtpReports), settings.EnableSmtpReports);
            }
            else
            {
                config.Remove(nameof(AgentConnectionSettings.EnableSmtpReports));
            }
            // A blank receiver is neither written nor removed, so an earlier stored value survives
            // and is loaded again next time.
            if (!string.IsNullOrWhiteSpace(settings.EmailReportsReceiver))
            {
                config.Set(nameof(AgentConnectionSettings.EmailReportsReceiver), settings.EmailReportsReceiver);
            }
            SetProxySettings(settings.Proxy, config);
            SetSmtpSettings(settings.Smtp, config);
        }

        /// <summary>
        /// A null proxy resets to ProxyType None and removes every proxy key. A non-null proxy
        /// overwrites the type and auth flag, but writes the URI and credentials only when they are
        /// non-null, so older stored values remain otherwise.
        /// </summary>
        private static void SetProxySettings(AgentProxySettings proxySettings, IKeyValueConfiguration config)
        {
            if (proxySettings != null)
            {
                // ReadProxySettings parses this value back with Enum.Parse by member name, so the
                // stored text must be that name.
                config.Set(nameof(AgentProxySettings.ProxyType), proxySettings.ProxyType);
                if (proxySettings.ProxyUri != null)
                {
                    config.Set(nameof(AgentProxySettings.ProxyUri), proxySettings.ProxyUri);
                }

                // The auth flag is always written for a non-null proxy and decides on load whether
                // the credential keys are read at all.
                config.Set("IsProxyAuthenticationEnabled", proxySettings.IsAuthenticationEnabled);

                if (proxySettings.Username != null)
                {
                    config.Set("ProxyUsername", proxySettings.Username);
                }

                if (proxySettings.Domain != null)
                {
                    config.Set("ProxyDomain", proxySettings.Domain);
                }

                if (proxySettings.Password != null)
                {
                    config.Set("ProxyPassword", proxySettings.Password);
                }
            }
            else
            {
                config.Set(nameof(AgentProxySettings.ProxyType), ProxyType.None);
                config.Remove(nameof(AgentProxySettings.ProxyUri));
                config.Remove("IsProxyAuthenticationEnabled");
                config.Remove("ProxyUsername");
                config.Remove("ProxyDomain");
                config.Remove("ProxyPassword");
            }
        }

        /// <summary>
        /// Each SMTP field is either written or its key removed, so an empty or default value
        /// clears the stored entry rather than leaving an old one.
        /// </summary>
        private void SetSmtpSettings(AgentSmtpSettings smtpSettings, IKeyValueConfiguration config)
        {
            if (!string.IsNullOrEmpty(smtpSettings.SmtpServer))
            {
                config.Set(nameof(AgentSmtpSettings.SmtpServer), smtpSettings.SmtpServer);
            }
            else
            {
                config.Remove(nameof(AgentSmtpSettings.SmtpServer));
            }

            // A port of 587 is stored, while 25 or 0 removes the key. ReadSmtpSettings then
            // returns its default of 25 for both.
            if (smtpSettings.SmtpPort != 0 && smtpSettings.SmtpPort != 25)
            {
                config.Set(nameof(AgentSmtpSettings.SmtpPort), smtpSettings.SmtpPort);
            }
            else
            {
                config.Remove(nameof(AgentSmtpSettings.SmtpPort));
            }

            if (!string.IsNullOrEmpty(smtpSettings.User))
            {
                config.Set("SmtpUser", smtpSettings.User);
            }
            else
            {
                config.Remove("SmtpUser");
            }

            if (!string.IsNullOrEmpty(smtpSettings.Password))
            {
                config.Set("SmtpPassword", smtpSettings.Password);
            }
            else
            {
                config.Remove("SmtpPassword");
            }

            // Only true is stored; false removes the key, matching the false default used when
            // reading "SmtpUseSsl".
            if (smtpSettings.UseSsl)
            {
                config.Set("SmtpUseSsl", smtpSettings.UseSsl);
            }
            else
            {
                config.Remove("SmtpUseSsl");
            }

            if (!string.IsNullOrEmpty(smtpSettings.DefaultSender))
            {
                config.Set(nameof(AgentSmtpSettings.DefaultSender), smtpSettings.DefaultSender);
            }
            else
            {
                config.Remove(nameof(AgentSmtpSettings.DefaultSender));
            }
        }
    }
}
