/*
 * Loads each connectionStrings entry into a case-insensitive SettingsCollection keyed by entry
 * name, and keeps the provider name beside the connection string. ConnectionString extends
 * DefaultSetting, so Value holds the connection string and the implicit conversion to String
 * yields it.
 */
using System;
using System.Configuration;

namespace QuaroRen.Configuration
{
	public class ConnectionStrings : SettingsCollection<ConnectionString>
	{
		public ConnectionStrings(System.Configuration.Configuration config)
		{
			for (var i = 0; i < config.ConnectionStrings.ConnectionStrings.Count; i++)
			{
				var connection = config.ConnectionStrings.ConnectionStrings[i];
				// Assignment through the indexer means a later entry with the same name, in any
				// casing, replaces an earlier one.
				Settings[connection.Name] = new ConnectionString(connection.Name, connection.ConnectionString, connection.ProviderName);
			}
		}
	}

	public class ConnectionString : DefaultSetting
	{
		private readonly String _provider;

		public ConnectionString(String key, String value, String provider)
			: base(key, value)
		{
			_provider = provider;
		}

		public String Provider
		{
			get { return _provider; }
		}
	}
}
