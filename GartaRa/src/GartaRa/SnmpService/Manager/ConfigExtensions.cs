using System;

namespace GartaRa.SnmpService.Manager
{
    /// <summary>
    /// Provides extension methods for the <see cref="IKeyValueConfiguration"/> interface
    /// to simplify reading configuration values.
    /// </summary>
    public static class ConfigExtensions
    {
        /// <summary>
        /// Tries to get a GUID value from the configuration using the specified key.
        /// </summary>
        /// <param name="cfg">The configuration instance.</param>
        /// <param name="key">The key to retrieve the GUID value for.</param>
        /// <returns>
        /// A <see cref="Guid"/> if the key exists and the value is valid; otherwise, <c>null</c>.
        /// </returns>
        public static Guid? TryGetGuid(this IKeyValueConfiguration cfg, string key)
        {
            // Guid.TryParse returns false for null, so a missing key and a malformed value both
            // yield null instead of throwing.
            if (Guid.TryParse(cfg.Get<string>(key), out Guid result))
                return result;

            return null;
        }
    }
}
