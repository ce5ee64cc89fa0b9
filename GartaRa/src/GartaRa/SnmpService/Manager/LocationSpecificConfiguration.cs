using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json.Linq;
using JObject = Newtonsoft.Json.Linq.JObject;

namespace GartaRa.SnmpService.Manager
{
    /// <summary>
    /// An <see cref="IKeyValueConfiguration"/> implementation that stores and manages
    /// configuration data in a JSON file, supporting typed retrieval of values.
    /// </summary>
    public class LocationSpecificConfiguration : IKeyValueConfiguration
    {
        private readonly string _configurationFileName;
        private readonly IConfiguration _config;

        private static readonly Dictionary<Type, ISettingAccessor> SettingAccessors;

        static LocationSpecificConfiguration()
        {
            // Only these four types can be read; any other type throws in AccessorFor. GUIDs are
            // therefore read as strings and parsed by the caller.
            SettingAccessors = new Dictionary<Type, ISettingAccessor>
            {
                { typeof(int), new Int32SettingAccessor() },
                { typeof(bool), new BoolSettingAccessor() },
                { typeof(string), new StringSettingAccessor() },
                { typeof(Version), new VersionSettingAccessor() },
            };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LocationSpecificConfiguration"/> class.
        /// </summary>
        /// <param name="configurationFileName">
        /// The full path to the JSON configuration file.
        /// </param>
        public LocationSpecificConfiguration(string configurationFileName)
        {
            _configurationFileName = configurationFileName;

            var dirName = Path.GetDirectoryName(configurationFileName);
            // The path must include a directory part; for a bare file name GetDirectoryName yields
            // an empty string, which CreateDirectory rejects.
            if (!Directory.Exists(dirName))
            {
                Directory.CreateDirectory(dirName);
            }

            if (!File.Exists(configurationFileName))
            {
                // The file is seeded with an empty JSON object because AddJsonFile throws on a
                // missing non-optional file.
                File.WriteAllText(configurationFileName, @"{}");
            }

            var configBuilder = new ConfigurationBuilder();
            configBuilder.SetBasePath(Path.GetFullPath(dirName));
            // The file is read once here and reloadOnChange is off. Later edits to the file are
            // not seen, and Set and Remove change only memory until Save.
            configBuilder.AddJsonFile(Path.GetFullPath(configurationFileName));
            _config = configBuilder.Build();
        }

        /// <summary>
        /// Adds or updates a configuration value.
        /// </summary>
        /// <typeparam name="TValueType">The value type to store.</typeparam>
        /// <param name="key">The configuration key.</param>
        /// <param name="value">The value to set.</param>
        public void Set<TValueType>(string key, TValueType value)
        {
            // Null values are ignored, so Set never clears a key; use Remove for that. A bool is
            // stored as "True" or "False" through ToString.
            if (value != null)
            {
                _config[key] = value.ToString();
            }
        }

        /// <summary>
        /// Gets a configuration value as a string.
        /// </summary>
        /// <param name="key">The configuration key.</param>
        /// <returns>The configuration value or <c>null</c>.</returns>
        public string Get(string key)
        {
            return Get<string>(key);
        }

        private ISettingAccessor AccessorFor<TValueType>()
        {
            if (!SettingAccessors.TryGetValue(typeof(TValueType), out var accessor))
            {
                throw new InvalidOperationException($"Accessing configuration value of type {typeof(TValueType)} is not supported.");
            }

            return accessor;
        }

        /// <summary>
        /// Gets a configuration value of the specified type.
        /// </summary>
        /// <typeparam name="TValueType">The value type to retrieve.</typeparam>
        /// <param name="key">The configuration key.</param>
        /// <returns>The configuration value or <c>default</c> if not found.</returns>
        public TValueType Get<TValueType>(string key)
        {
            // Without a default, a missing int or bool throws, because the parse receives null;
            // missing strings and Versions return null.
            return (TValueType)AccessorFor<TValueType>().Read(_config, key);
        }

        /// <summary>
        /// Gets a configuration value of the specified type, or returns a fallback.
        /// </summary>
        /// <typeparam name="TValueType">The value type to retrieve.</typeparam>
        /// <param name="key">The configuration key.</param>
        /// <param name="defaultValue">The fallback value if not found.</param>
        /// <returns>The configuration value or the specified default.</returns>
        public TValueType Get<TValueType>(string key, TValueType defaultValue)
        {
            return (TValueType)AccessorFor<TValueType>().Read(_config, key, defaultValue);
        }

        /// <summary>
        /// Removes a configuration entry.
        /// </summary>
        /// <param name="key">The configuration key.</param>
        public void Remove(string key)
        {
            // A null value makes reads treat the key as absent, and Save skips nulls, so the key
            // disappears from the file.
            _config[key] = null;
        }

        /// <summary>
        /// Persists the current configuration values to the JSON file.
        /// </summary>
        public void Save()
        {
            var json = new JObject();
            // AsEnumerable flattens nested sections into colon-joined keys and gives the section
            // entries null values. A nested {"A":{"B":1}} is therefore written back flat as
            // {"A:B":"1"}, and every value becomes a JSON string.
            foreach (var configValue in _config.AsEnumerable())
            {
                if (configValue.Value != null)
                {
                    json.Add(configValue.Key, configValue.Value);
                }
            }

            File.WriteAllText(_configurationFileName, json.ToString());
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return $"NiniKeyValueConfiguration({_configurationFileName})";
        }

        private class Int32SettingAccessor : ISettingAccessor
        {
            public object Read(IConfiguration config, string key)
            {
                return int.Parse(config[key]);
            }

            public object Read(IConfiguration config, string key, object defaultValue)
            {
                // Only a missing key falls back to the default; an empty or malformed value still
                // throws FormatException.
                if (config[key] == null)
                {
                    return defaultValue;
                }

                return int.Parse(config[key]);
            }
        }

        private class BoolSettingAccessor : ISettingAccessor
        {
            public object Read(IConfiguration config, string key)
            {
                return bool.Parse(config[key]);
            }

            public object Read(IConfiguration config, string key, object defaultValue)
            {
                if (config[key] == null)
                {
                    return defaultValue;
                }

                return bool.Parse(config[key]);
            }
        }

        private class StringSettingAccessor : ISettingAccessor
        {
            public object Read(IConfiguration config, string key)
            {
                return config[key];
            }

            public object Read(IConfiguration config, string key, object defaultValue)
            {
                // An empty string is returned as stored; only a missing key yields the default.
                return config[key] ?? defaultValue;
            }
        }

        private class VersionSettingAccessor : ISettingAccessor
        {
            public object Read(IConfiguration config, string key)
            {
                // Unlike int and bool, a missing Version returns null here instead of throwing.
                if (config[key] == null)
                {
                    return null;
                }

                return Version.Parse(config[key]);
            }

            public object Read(IConfiguration config, string key, object defaultValue)
            {
                if (config[key] == null)
                {
                    return defaultValue;
                }

                return Version.Parse(config[key]);
            }
        }

        private interface ISettingAccessor
        {
            object Read(IConfiguration config, string key);
            object Read(IConfiguration config, string key, object defaultValue);
        }
    }
}
