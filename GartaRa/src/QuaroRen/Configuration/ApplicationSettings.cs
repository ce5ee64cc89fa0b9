/*
 * Loads every appSettings key of a System.Configuration.Configuration into a SettingsCollection as
 * immutable key and value pairs. AppSetting adds nothing to DefaultSetting, which stores the pair,
 * prints it as "key = value", and converts implicitly to its value string.
 */
using System;
using System.Configuration;

namespace QuaroRen.Configuration
{
	public class ApplicationSettings : SettingsCollection<AppSetting>
	{
		public ApplicationSettings(System.Configuration.Configuration config)
		{
			// Assignment through the indexer overwrites an existing entry instead of throwing on a
			// repeated key.
			foreach (var key in config.AppSettings.Settings.AllKeys)
				Settings[key] = new AppSetting(key, config.AppSettings.Settings[key].Value);
		}
	}

	public class AppSetting : DefaultSetting
	{
		public AppSetting(String key, String value)
			: base(key, value)
		{
		}
	}

	public abstract class DefaultSetting : ISetting
	{
		private readonly String _key;
		private readonly String _value;

		protected DefaultSetting(String key, String value)
		{
			_key = key;
			_value = value;
		}

		public String Key
		{
			get { return _key; }
		}

		public String Value
		{
			get { return _value; }
		}

		public override String ToString()
		{
			return String.Format("{0} = {1}", _key, _value);
		}

		/// <summary>
		/// Lets a setting be passed wherever a String is expected; a null setting throws
		/// NullReferenceException here.
		/// </summary>
		public static implicit operator String(DefaultSetting setting)
		{
			return setting.Value;
		}
	}
}
