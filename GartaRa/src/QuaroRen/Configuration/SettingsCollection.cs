/*
 * Case-insensitive, read-only view over settings that subclasses fill through the protected
 * Settings dictionary. Lookups throw on a missing key, and Contains lets callers test first. The
 * two As methods copy the entries into new case-insensitive dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuaroRen.Configuration
{
	public class SettingsCollection<TSetting> : ISettingsCollection<TSetting>
	 where TSetting : ISetting
	{

		/// <summary>
		/// OrdinalIgnoreCase makes "Db" and "db" the same key for every lookup and insert.
		/// </summary>
		protected readonly Dictionary<String, TSetting> Settings = new Dictionary<String, TSetting>(StringComparer.OrdinalIgnoreCase);

		public TSetting this[String key]
		{
			get { return Get(key); }
		}

		public TSetting Get(String key)
		{
			TSetting value;
			// A missing key throws an ArgumentException that names the setting type and key, for
			// example "Unable to find AppSetting Foo in application configuration", instead of
			// returning a default.
			if (!Settings.TryGetValue(key, out value))
				throw new ArgumentException(String.Format("Unable to find {0} {1} in application configuration", typeof(TSetting).Name, key));

			return value;
		}

		public Boolean Contains(String key)
		{
			return Settings.ContainsKey(key);
		}

		public IDictionary<String, ISetting> AsDictionary()
		{
			// Returns a copy, so changes to the result never reach this collection. The outer
			// constructor restores the case-insensitive lookup that ToDictionary alone would drop.
			return new Dictionary<String, ISetting>(Settings.ToDictionary(x => x.Key, x => (ISetting)x.Value), StringComparer.OrdinalIgnoreCase);
		}

		public IDictionary<String, String> AsStringDictionary()
		{
			return new Dictionary<String, String>(Settings.ToDictionary(x => x.Key, x => x.Value.Value), StringComparer.OrdinalIgnoreCase);
		}
	}
}
